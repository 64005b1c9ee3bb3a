	/*
	 * Server-side manager for reports. It maps the report table and XML names to SgReportModel,
	 * lists reports by report book, collects the report ids tied to a cube, and builds a search
	 * path. GetReportIDsByCubeID joins report, datasource and cube. For each hit, it also pulls in
	 * the reports whose datasourcereportid points at that report, through
	 * GetReportIDsByReportDataSourceID. GetObjectPath reaches the report book and folder managers
	 * through SgSrvMainModel.MainModel and joins folder names, the book name and an access-level
	 * label.
	 */
	using System;
	using System.Xml;
	using System.Collections;
	using System.Data;

	using Minevan.Rentalin.Common.Data;
	using Minevan.Rentalin.Common.Tools;
	using Minevan.Rentalin.Server.App;

	namespace Minevan.Rentalin.Server.Data
	{
		/// <summary>
		/// Descripción breve de SgSrvReportModelManager.
		/// </summary>
		public class SgSrvReportModelManager : SgSrvModelManager,
			ISgReportModelManager
		{
			public SgSrvReportModelManager() : base()
			{
			}

			#region IDxModelManager Members
			public override String  ModelManagerSerializableName 
			{
				get { return "Reports"; }
			}

			public override String  ModelSerializableName 
			{
				get { return "Report"; }
			}

			public override String DbTableName
			{
				get { return "report"; }	
			}

			public override Core.Data.DxModel GetModelFromDataRow(System.Data.DataRow aRow)
			{				
				return new SgReportModel( aRow );
			}
			#endregion

			#region ISgReportModelManager Members
			/// <summary>
			/// Rows come from table 1 when several tables return, otherwise from table 0. Each row
			/// becomes an SgReportModel, and zero rows give an empty list.
			/// </summary>
			public virtual IList GetReportsByReportBookID( int aID )
			{
				string    lSql = "SELECT * FROM " + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + " WHERE reportbookid = " + aID;
				System.Data.DataSet  lRs = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSql);
				int lTableIndex = 0;
				if(lRs.Tables.Count>1)// Sql Server
					lTableIndex++;

				int      lNrows = lRs.Tables[lTableIndex].Rows.Count;				
				ArrayList lReports = new ArrayList();
				for( int lRow = 0; lRow < lNrows; lRow++ )
				{
					DataRow lDataRow = lRs.Tables[lTableIndex].Rows[ lRow ];					
					lReports.Add( this.GetModelFromDataRow( lDataRow ) );
				}
				return lReports;
			}

			/// <summary>
			/// Returns the ids of reports whose data source belongs to cube aCubeID, each followed
			/// by the ids of reports that use it as their data source report. Example: cube 3
			/// reached by report 10, with reports 21 and 22 having datasourcereportid 10, gives
			/// [10, 21, 22]. The expansion goes one level deep, and no duplicates are removed, so
			/// an id reached twice appears twice.
			/// </summary>
			public virtual IList GetReportIDsByCubeID(int aCubeID)
			{
				// Because the WHERE clause tests c.id, rows without a matching data source or cube
				// drop out, so these LEFT JOINs behave like inner joins.
				string lCadena = string.Format("SELECT r.id as reportId " +
					"FROM report r " +
					"LEFT JOIN datasource ds " +
					" ON r.datasourceid = ds.id " +
					"LEFT JOIN cube c " +
					" ON ds.cubeid = c.id " +
					"WHERE  c.id = {0}", aCubeID);
				
				System.Data.DataSet rs = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lCadena);
				int mtIndex = 0;
				//Sql Server
				if (rs.Tables.Count > 1)
				{
					mtIndex++;
				}

				int cont = rs.Tables[mtIndex].Rows.Count;				
				System.Collections.ArrayList reportIDs = new System.Collections.ArrayList();
				
				for (int x = 0; x < cont; x++)
				{
					// The unboxing cast needs the reportId column to arrive as a 32-bit integer;
					// any other boxed numeric type throws InvalidCastException.
					int reportId = (int)rs.Tables[mtIndex].Rows[x]["reportId"];
					reportIDs.Add(reportId);

					System.Collections.IList reportDsRelateds = this.GetReportIDsByReportDataSourceID(reportId);
					foreach(int idReportDS in reportDsRelateds) {
						reportIDs.Add(idReportDS);
					}
				}
				return reportIDs;
			}

			/// <summary>
			/// Adds the raw id column values without casting them; GetReportIDsByCubeID enumerates
			/// them with foreach (int …), which unboxes each one.
			/// </summary>
			public virtual IList GetReportIDsByReportDataSourceID(int aReportDataSourceID)
			{				
				string    lSql = "SELECT id FROM " + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + " WHERE datasourcereportid = " + aReportDataSourceID;
				System.Data.DataSet  lRs = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSql);
				int lTableIndex = 0;
				if(lRs.Tables.Count>1)// Sql Server
					lTableIndex++;

				int      lNrows = lRs.Tables[lTableIndex].Rows.Count;				
				ArrayList lReportIDs = new ArrayList();
				for( int lRow = 0; lRow < lNrows; lRow++ )
				{
					lReportIDs.Add(lRs.Tables[lTableIndex].Rows[lRow]["id"]);
				}
				return lReportIDs;
			}

			public override SgModel GetModelFromXmlElement(XmlElement aElement)
			{
				return new SgReportModel(aElement);
			}

			#endregion

			#region ISgSearchObjectManager
			public override SgSearchItemType SearchItemType
			{
				get{ return SgSearchItemType.Report; }
			}

			/// <summary>
			/// Produces the folder names, then the book name, under a label for the report's own
			/// access level. Example: a private report in book Libro1, inside folder Ventas under
			/// Anual, gives "Reportes privados\Anual\Ventas\Libro1". Unlike the report book path,
			/// this one has no trailing backslash and does not contain the report's name.
			/// </summary>
			public override string GetObjectPath(int aID)
			{
				string lPath = "";
				SgReportModel lReportModel = (SgReportModel)GetModelByID(aID);
				if(lReportModel == null)
				{
					SgSrvApplication.Application.Log.Write(this, "Null report model founded with ID:" + aID, Core.App.DxLogLevel.LogLevelInformacion);
					return lPath;
				}
				//--- Path logic
				//--- Add report book
				SgReportBookModel lReportBookModel = (SgReportBookModel)SgSrvMainModel.MainModel.ReportBookModelManager.GetModelByID(lReportModel.ReportBookID);
				if(lReportBookModel == null)
				{
					SgSrvApplication.Application.Log.Write(this, "Null reportbook model founded with ID:" + lReportModel.ReportBookID, Core.App.DxLogLevel.LogLevelInformacion);
					// An unknown report book stops path building and returns an empty string.
					return lPath;
				}
				lPath = lReportBookModel.Name;
				//--- Add folders
				int lParentFolderID = lReportBookModel.FolderID; 
				while(lParentFolderID != 0)
				{
					SgFolderModel lFolderModel = (SgFolderModel)SgSrvMainModel.MainModel.FolderModelManager.GetModelByID(lParentFolderID);
					if(lFolderModel == null)
					{
						SgSrvApplication.Application.Log.Write(this, "Null folder model founded with ID:" + lParentFolderID, Core.App.DxLogLevel.LogLevelInformacion);
						break;
					}
					lPath = lFolderModel.Name + "\\" + lPath;
					if(lFolderModel.ParentFolderID == 0)
						break;
					lParentFolderID = lFolderModel.ParentFolderID;
				}
				//--- End path logic
				switch(lReportModel.AccessLevel)
				{
					case SgAccessLevel.Publico:
						lPath = "Reportes públicos\\" + lPath;
						break;
					case SgAccessLevel.Privado:
						lPath = "Reportes privados\\" + lPath;
						break;
					case SgAccessLevel.SPIM:
						lPath = "Reportes SPIM\\" + lPath;
						break;
					case SgAccessLevel.Sistema:
						lPath = "Reportes\\" + lPath;
						break;
				}
				return lPath;
			}
			#endregion
		}
	}
