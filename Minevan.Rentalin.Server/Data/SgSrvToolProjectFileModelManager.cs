/*
 * Maps tool project file records to SgToolProjectFileModel objects, loads them per tool project,
 * and creates them from a project's tool files. Creating one both registers a new model and copies
 * the tool's installed file from under the configured ToolsDir into a folder for that model under
 * the configured ToolsWorkingDir.
 */
using System;using System.Collections;using System.Data;using System.IO;using System.Xml;using Minevan.Core.Data;using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvToolProjectFileModelManager : SgSrvModelManager, ISgToolProjectFileModelManager
	{
		public SgSrvToolProjectFileModelManager()
		{
		}

		public override string ModelManagerSerializableName
		{
			get{ return "ToolProjectFiles"; }
		}

		public override string ModelSerializableName
		{
			get{ return "ToolProjectFile"; }
		}

		public override string DbTableName
		{
			get{ return "toolprojectfile"; }
		}

		public override DxModel GetModelFromDataRow(DataRow aRow)
		{
			return new SgToolProjectFileModel(aRow);
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgToolProjectFileModel(aElement);		
		}

		public IList GetProjectFileModelsByProjectID(int aProjectID)
		{
			ArrayList oList=new ArrayList();	
			string cQuery;
			cQuery="SELECT * FROM "+SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+DbTableName+SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+" WHERE toolprojectid = "+aProjectID;
			DataSet oDataSet=SgSrvApplication.Application.DatabaseManager.ExecuteQuery(cQuery);

			if(oDataSet.Tables.Count==0) return oList;
			
			DataRow oRow;
			int tabnum;
			
			tabnum=0;
			// As in the other per-parent queries, rows come from the second table when more than
			// one table is returned.
			if(oDataSet.Tables.Count>1) tabnum++;
			
			int recCount;
			recCount=oDataSet.Tables[tabnum].Rows.Count;
			if(recCount==0) return oList;
			
			for(int i=0;i<recCount;i++)
			{
				oRow=oDataSet.Tables[tabnum].Rows[i];
				oList.Add(this.GetModelFromDataRow(oRow));
			}			
			return oList;
		}

		private string GetToolsWorkingDir()
		{
			string path;
			path=SgSrvApplication.Application.ConfigurationReader["ToolsWorkingDir"];
			//Path Yoksa Oluştur
			if (!Directory.Exists(path)) Directory.CreateDirectory(path);
			return path;
		}

		private string GetToolsDir()
		{
			return SgSrvApplication.Application.ConfigurationReader["ToolsDir"];
		}

		public IList CreateToolFileProjects(IList toolFileModelList, SgToolProjectModel aToolProjectModel)
		{
			int id;
			ArrayList oList=new ArrayList();	
			for(int i=0; i<toolFileModelList.Count;i++) 
			{ 
				// Each file gets its own new ID from the table. The creation and change stamps,
				// creator and name are copied from the project, while Description and
				// LocalFilePath start empty.
				id=SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable(this.DbTableName);
				SgToolFileModel toolFileModel=(SgToolFileModel) toolFileModelList[i];
				SgToolProjectFileModel model=new SgToolProjectFileModel(id);
				model.CreationDate=aToolProjectModel.CreationDate;
				model.CreationTime=aToolProjectModel.CreationTime;
				model.CreationUserID=aToolProjectModel.CreationUserID;
				model.LastChangeDate=aToolProjectModel.LastChangeDate;
				model.LastChangeTime=aToolProjectModel.LastChangeTime;
				model.Name=aToolProjectModel.Name;
				model.Description="";
				model.ToolProjectID=aToolProjectModel.ID;
				model.FilePath=toolFileModel.FilePath;
				model.LocalFilePath="";
				// The model is added before its file is copied, so an exception from the copy ends
				// the loop with that model already added.
				this.AddModel(model);
				oList.Add(model);

				//Dosyayı Çalışma dizinine taşı
				string workingDir,installDir;
				string sourcePath;
				string targetPath;
				//Application config dosyasından aktif çalışma dizini (gerekirse oluşturuluyor.)
				workingDir=GetToolsWorkingDir();
				//Application config dosyasından kurulu toolların dizini
				installDir=GetToolsDir();
				// For example, tool 7 with FilePath a.cfg and new model ID 12 copies
				// <ToolsDir>\7\a.cfg to <ToolsWorkingDir>\12\a.cfg; the folder for the model ID is
				// created first.
				sourcePath=installDir+@"\"+toolFileModel.ToolID+@"\"+toolFileModel.FilePath;
				targetPath=workingDir+@"\"+model.ID+@"\";
				if(!Directory.Exists(targetPath)) Directory.CreateDirectory(targetPath);
				targetPath=targetPath+model.FilePath;
				// Passing false makes File.Copy throw if the target file already exists, instead
				// of overwriting it.
				File.Copy(sourcePath,targetPath,false);
			}
			return oList;
		}

	}
}
