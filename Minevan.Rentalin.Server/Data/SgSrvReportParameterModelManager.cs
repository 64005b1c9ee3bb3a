	/*
	 * Server-side manager for report parameters. It maps the reportparameter table and XML names
	 * to SgReportParameterModel and loads the parameters of one report, keyed by parameter name.
	 * Rows are fetched through the application's database manager and converted with
	 * GetModelFromDataRow.
	 */
	using System;
	using System.Collections;
	using System.Data;
	using System.Xml;

	using Minevan.Rentalin.Common.Tools;
	using Minevan.Rentalin.Common.Data;
	using Minevan.Rentalin.Server.App;
	
	namespace Minevan.Rentalin.Server.Data
	{
		/// <summary>
		/// Descripción breve de SgSrvReportParameterModelManager.
		/// </summary>
		public class SgSrvReportParameterModelManager : SgSrvModelManager,
			ISgReportParameterModelManager
		{
			public SgSrvReportParameterModelManager() : base()
			{
			}

			#region IDxModelManager Members
			public override String  ModelManagerSerializableName 
			{
				get { return "ReportParameters"; }
			}

			public override String  ModelSerializableName 
			{
				get { return "ReportParameter"; }
			}

			public override String DbTableName
			{
				get { return "reportparameter"; }	
			}

			public override Core.Data.DxModel GetModelFromDataRow(System.Data.DataRow aRow)
			{				
				return new SgReportParameterModel( aRow );
			}
			#endregion

			#region ISgReportParameterModelManager Members
			/// <summary>
			/// Returns null, not an empty table, when the query gives no tables or no rows, so
			/// callers must test for null.
			/// </summary>
			public virtual Hashtable GetReportParameters(int aID)
			{
				string lSql = "SELECT * FROM " + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + "reportparameter" + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + " WHERE reportid = " + aID;
				System.Data.DataSet lRs = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSql);
				if(lRs.Tables.Count == 0)
					return null;
				
				int lTableIndex = 0;
				if(lRs.Tables.Count > 1)// Sql Server
					lTableIndex ++;

				int lNrows = lRs.Tables[lTableIndex].Rows.Count;
				if(lNrows == 0)
					return null;
				
				Hashtable lReportParameters = new Hashtable();
				for(int lRow = 0; lRow < lNrows; lRow++)
				{
					DataRow lDataRow = lRs.Tables[lTableIndex].Rows[lRow];					
					SgReportParameterModel lModel  = (SgReportParameterModel)this.GetModelFromDataRow(lDataRow);
					// Each model is stored under its Name. Hashtable.Add throws ArgumentException
					// if two rows share a name, and ArgumentNullException if Name is null.
					lReportParameters.Add(lModel.Name, lModel);
				}
				return lReportParameters;
			}

			public override SgModel GetModelFromXmlElement(XmlElement aElement)
			{
				return new SgReportParameterModel(aElement);
			}
			#endregion
		}
	}
