/*
 * Manages job records in the job database table and maps rows and XML elements to SgJobModel. On
 * construction it loads every job and sets any job not in the Stoped state to Stoped, saving each
 * change through UpdateModel, so every job starts out stopped. It also lists the jobs of one data
 * mart with a direct query. For search, it builds a job's path from the names of its data mart and
 * of the folders above it.
 */
using System.Collections;
using System.Data;
using System.Xml;

using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvJobModelManager : SgSrvModelManager, ISgJobModelManager
	{
		#region Constructors
		//--------------------------------------------------------------------------------------------------
		// Constructor
		//--------------------------------------------------------------------------------------------------	
		public SgSrvJobModelManager()
		{
			//criado este codigo para corrigir falha que quando servidor cai, um job processa e morre, o job fica marcado como processando para sempre
			// alterando todos q estao como processando para parados
			IList zModels = GetModels();
			// A null or empty list leaves nothing to reset.
			if(zModels == null) return;
			if(zModels.Count > 0)
			{
				foreach(SgJobModel zModel in zModels)
				{
					if(zModel.State != SgJobState.Stoped)
					{
						zModel.State = SgJobState.Stoped;
						// Each changed job is saved on its own; jobs already stopped are not
						// written.
						UpdateModel(zModel);
					}
				}
			}
		}
		#endregion

		#region Identity
		//------------------------------------------------------------
		// Identity
		//------------------------------------------------------------
		public override string ModelManagerSerializableName
		{
			get	{return "Jobs";}
		}
		public override string ModelSerializableName
		{
			get	{return "Job";}
		}
		public override string DbTableName
		{
			get	{return "job";}
		}
		#endregion
		
		#region Serialization
		//------------------------------------------------------------
		// Serialization
		//------------------------------------------------------------
		public override DxModel GetModelFromDataRow(DataRow aRow)
		{
			return new SgJobModel(aRow);
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgJobModel(aElement,null);
		}
		#endregion
		
		#region Retrieve Models Methods
		//------------------------------------------------------------
		// Retrieve Models Methods
		//------------------------------------------------------------	
		public IList GetModelsByDataMartID(int aID)
		{
			string zQueryString = "";
			// The table name is wrapped in the connector's enclosing character; aID is an int, so
			// it is written straight into the WHERE clause.
			zQueryString = "SELECT * FROM " + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + " WHERE datamartid = " + aID;
			DataSet zDataSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(zQueryString);
			if(zDataSet.Tables.Count == 0)
				return null;

			int zTableIndex = 0;
			// When the query returns more than one table, the rows are taken from the second one.
			if(zDataSet.Tables.Count > 1)
				zTableIndex++;

			int zRecordCount = zDataSet.Tables[zTableIndex].Rows.Count;
			// Returns null rather than an empty list when there is no table or no matching row, so
			// callers must check for null.
			if(zRecordCount == 0)
				return null;

			ArrayList zModels = new ArrayList();
			for(int i = 0; i < zRecordCount; i++)
			{
				DataRow zDataRow = zDataSet.Tables[zTableIndex].Rows[i];
				zModels.Add(GetModelFromDataRow(zDataRow));
			}

			return zModels;
		}
		#endregion
		
		#region SgSearch
		//------------------------------------------------------------
		// SgSearch
		//------------------------------------------------------------
		public override SgSearchItemType SearchItemType{get{return SgSearchItemType.Job;}}		
		public override string GetObjectPath(int aID)
		{
			string zString = "";

			SgJobModel zJobModel = (SgJobModel)GetModelByID(aID);
			if(zJobModel == null)
			{
				SgSrvApplication.Application.Log.Write(this,"Null job model founded with ID:" + aID,Minevan.Core.App.DxLogLevel.Error);
				// A missing job or data mart is logged and gives an empty path.
				return zString;
			}
			SgDataMartModel zDataMartModel = (SgDataMartModel)SgSrvMainModel.MainModel.DataMartModelManager.GetModelByID(zJobModel.DataMartID);
			if(zDataMartModel == null)
			{
				SgSrvApplication.Application.Log.Write(this,"Null datamart model founded with ID:" + zJobModel.DataMartID,Minevan.Core.App.DxLogLevel.Error);
				return zString;
			}
			
			zString = zDataMartModel.Name;
			int zFolderID = zDataMartModel.FolderID;
			// Walks up from the data mart's folder, putting each folder name in front with a
			// backslash. For example, data mart Sales in folder Reports, whose parent Main has
			// parent 0, gives Main\Reports\Sales. A missing folder is logged and ends the walk
			// with the path built so far.
			while(zFolderID != 0)
			{
				SgFolderModel zFolderModel = (SgFolderModel)SgSrvMainModel.MainModel.FolderModelManager.GetModelByID(zFolderID);
				if(zFolderModel == null)
				{
					SgSrvApplication.Application.Log.Write(this,"Null folder model founded with ID:" + zFolderID,Minevan.Core.App.DxLogLevel.Error);
					break;
				}
				zString = zFolderModel.Name + @"\" + zString;

				if(zFolderModel.ParentFolderID == 0)
					break;
				zFolderID = zFolderModel.ParentFolderID;
			}

			return zString;
		}
		#endregion
	}
}
