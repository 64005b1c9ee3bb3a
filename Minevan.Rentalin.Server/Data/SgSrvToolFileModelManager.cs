/*
 * Maps tool file records between the toolfile table, ToolFile XML elements and SgToolFileModel
 * objects, and adds a query that loads every tool file row belonging to one tool.
 */
using System;using System.Collections;using System.Data;using System.Xml;using Minevan.Core.Data;using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvToolFileModelManager : SgSrvModelManager, ISgToolFileModelManager
	{
		public SgSrvToolFileModelManager()
		{
		}

		public override string ModelManagerSerializableName
		{
			get{ return "ToolFiles"; }
		}

		public override string ModelSerializableName
		{
			get{ return "ToolFile"; }
		}

		public override string DbTableName
		{
			get{ return "toolfile"; }
		}

		public override DxModel GetModelFromDataRow(DataRow aRow)
		{
			return new SgToolFileModel(aRow);
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgToolFileModel(aElement);		
		}

		public IList GetToolFileModelByToolID(int aID)
		{
			ArrayList oList=new ArrayList();	
			string cQuery;
			// The table name is wrapped on both sides in the connector's ParameterEnclosingChar,
			// and the tool ID is appended as a plain integer.
			cQuery="SELECT * FROM "+SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+DbTableName+SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+" WHERE toolid="+aID;
			DataSet oDataSet=SgSrvApplication.Application.DatabaseManager.ExecuteQuery(cQuery);

			if(oDataSet.Tables.Count==0) return oList;
			
			DataRow oRow;
			int tabnum;
			
			tabnum=0;
			// When the query returns more than one table, the rows are taken from the second one,
			// index 1; no table or no rows gives an empty list.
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

		public override SgSearchItemType SearchItemType
		{
			get
			{
				return SgSearchItemType.ToolFile;
			}
		}
	}
}
