/*
 * Maps modification records of tool project files between the toolprojectfilemodification table,
 * XML elements and SgToolProjectFileModificationModel objects, and loads all modifications
 * recorded for one project file.
 */
using System;using System.Collections;using System.Data;using System.Xml;using Minevan.Core.Data;using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvToolProjectFileModificationModelManager : SgSrvModelManager, ISgToolProjectFileModificationModelManager
	{
		public SgSrvToolProjectFileModificationModelManager()
		{
		}

		public override string ModelManagerSerializableName
		{
			get{ return "ToolProjectFileModifications"; }
		}

		public override string ModelSerializableName
		{
			get{ return "ToolProjectFileModification"; }
		}

		public override string DbTableName
		{
			get{ return "toolprojectfilemodification"; }
		}

		public override DxModel GetModelFromDataRow(DataRow aRow)
		{
			return new SgToolProjectFileModificationModel(aRow);
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgToolProjectFileModificationModel(aElement);		
		}
		
		public IList GetProjectFileModificationModelsByProjectFileID(int aProjectFileID)
		{
			ArrayList oList=new ArrayList();	
			string cQuery;
			// Only rows whose toolprojectfileid equals the given ID are selected, and the table
			// name is wrapped in the connector's ParameterEnclosingChar.
			cQuery="SELECT * FROM "+SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+DbTableName+SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+" WHERE toolprojectfileid = "+aProjectFileID;
			DataSet oDataSet=SgSrvApplication.Application.DatabaseManager.ExecuteQuery(cQuery);

			if(oDataSet.Tables.Count==0) return oList;
			
			DataRow oRow;
			int tabnum;
			
			tabnum=0;
			// When there are several result tables the second one is read; an empty result set or
			// an empty table returns the empty list.
			if(oDataSet.Tables.Count>1) tabnum++;
			
			int recCount;
			recCount=oDataSet.Tables[tabnum].Rows.Count;
			if(recCount==0) return oList;
			
			for(int i=0;i<recCount;i++)
			{
				oRow=oDataSet.Tables[tabnum].Rows[i];
				// Each row becomes a model through GetModelFromDataRow, in the order the query
				// returned them.
				oList.Add(this.GetModelFromDataRow(oRow));
			}			
			return oList;
		}
	}
}
