	/*
	 * Server-side manager for permission records. It supplies the table and serialized element
	 * names and builds SgPermissionModel objects from database rows or XML elements. It also loads
	 * every permission belonging to one permission group. That query runs through the
	 * application's database manager, with the table name quoted by the connector's identifier
	 * character, and each row is converted by GetModelFromDataRow.
	 */
	using System;
	using System.Xml;
	using System.Data;
	using System.Collections;
	
	using Minevan.Rentalin.Common.Data;
	using Minevan.Rentalin.Server.App;
	using Minevan.Core.App;

	namespace Minevan.Rentalin.Server.Data
	{
		/// <summary>
		/// Descripción breve de SgSrvPermissionModelManager.
		/// </summary>
		public class SgSrvPermissionModelManager : SgSrvModelManager,
			ISgPermissionModelManager
		{
			public SgSrvPermissionModelManager() : base()
			{
			}

			#region IDxModelManager Members
			public override String  ModelManagerSerializableName 
			{
				get { return "Permissions"; }
			}

			public override String  ModelSerializableName 
			{
				get { return "Permission"; }
			}

			public override String DbTableName
			{
				get { return "permission"; }
			}

			public override Core.Data.DxModel GetModelFromDataRow(System.Data.DataRow aRow)
			{
				return new SgPermissionModel(aRow);
			}

			public override SgModel GetModelFromXmlElement(XmlElement aElement)
			{
				return new SgPermissionModel(aElement);
			}
			#endregion

			#region ISgPermissionModelManager Members

			/// <summary>
			/// Returns an empty list, not null, when the query yields no table or no rows, so
			/// callers can iterate the result directly.
			/// </summary>
			public IList GetPermissionsListForGroupID(int aUserRolePermissionGroupId)
			{
				ArrayList lPermissionModelList = new ArrayList();
				// With a double quote as the enclosing character and group 7, the text becomes
				// SELECT * FROM "permission" WHERE userrolepermissiongroupid=7.
				string lSQLQuery = "SELECT * FROM " + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + "permission" + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + " WHERE userrolepermissiongroupid=" + aUserRolePermissionGroupId + "";
				DataSet lRs = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSQLQuery);
				if(lRs.Tables.Count == 0)
					return lPermissionModelList;
				
				int lTableIndex = 0;
				// With several result tables, rows are read from index 1 and any later tables are
				// ignored.
				if(lRs.Tables.Count>1)// Sql Server
					lTableIndex++;

				int lNrows = lRs.Tables[lTableIndex].Rows.Count;
				if(lNrows==0)
					return lPermissionModelList;

				for(int lRow=0;lRow<lNrows;lRow++)
				{
					DataRow lDataRow = lRs.Tables[lTableIndex].Rows[lRow];
					lPermissionModelList.Add(this.GetModelFromDataRow(lDataRow));
				}
				return lPermissionModelList;
			}
			#endregion
		}
	}
