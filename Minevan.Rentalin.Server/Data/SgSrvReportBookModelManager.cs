	/*
	 * Server-side manager for report books. It maps the reportbook table and its XML names to
	 * SgReportBookModel, queries books by folder with an optional access-level filter, rewrites a
	 * book's report style, and builds a display path for search results. Each query is assembled
	 * as SQL text using the connector's identifier and string quote characters, then run through
	 * the application's database manager. GetObjectPath reads folders through the shared
	 * SgSrvMainModel.MainModel, so that static instance must exist before paths are requested.
	 */
	using System;
	using System.Xml;
	using System.Data;
	using System.Collections;

	using Minevan.Rentalin.Common.Data;
	using Minevan.Rentalin.Common.Tools;
	using Minevan.Rentalin.Server.App;

	namespace Minevan.Rentalin.Server.Data
	{
		/// <summary>
		/// Descripción breve de SgSrvReportBookModelManager.
		/// </summary>
		public class SgSrvReportBookModelManager : SgSrvModelManager,
			ISgReportBookModelManager
		{
			public SgSrvReportBookModelManager() : base()
			{
			}

			#region IDxModelManager Members
			public override String  ModelManagerSerializableName 
			{
				get { return "ReportBooks"; }
			}

			public override String  ModelSerializableName 
			{
				get { return "ReportBook"; }
			}

			public override String DbTableName
			{
				get { return "reportbook"; }	
			}

			public override Core.Data.DxModel GetModelFromDataRow(System.Data.DataRow aRow)
			{
				return new SgReportBookModel(aRow);
			}

			#endregion

			#region ISgReportBookModelManager Members
			/// <summary>
			/// Returns every book whose folderid matches; when nothing matches, the result is an
			/// empty list rather than null.
			/// </summary>
			public virtual IList GetReportBooksByFolderID( int aID )
			{
				// Primero obtener los datos generales del modelo
				IList lReportBooks = new ArrayList();
				char    lIdentifierQuote = SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar;
				System.String lSql = "SELECT * FROM " + lIdentifierQuote + "reportbook" + lIdentifierQuote + " WHERE folderid = " + aID;
				System.Data.DataSet  lRs = SgSrvApplication.Application.DatabaseManager.ExecuteQuery( lSql );
				
				if( lRs.Tables.Count == 0 ) return lReportBooks;
				int lTableIndex = 0;
				// A single result table is read at index 0; with more than one, index 1 is used.
				if( lRs.Tables.Count > 1 )// Sql Server
					lTableIndex++;

				int lNrows = lRs.Tables[lTableIndex].Rows.Count;
				if( lNrows == 0 ) return lReportBooks;

				for( int lRow = 0; lRow < lNrows; lRow++ )
				{
					DataRow lDataRow = lRs.Tables[lTableIndex].Rows[ lRow ];
					lReportBooks.Add( this.GetModelFromDataRow( lDataRow ) );
				}
				return lReportBooks;
			}

			/// <summary>
			/// Works like the folder-only overload, but also filters on accesslevel. That column is
			/// compared with the enum member's name inside the string quote character, e.g.
			/// accesslevel = 'Publico' when that character is a single quote.
			/// </summary>
			public virtual IList GetReportBooksByFolderID( int aID , SgAccessLevel aAccessLevel )
			{
				// Primero obtener los datos generales del modelo
				IList lReportBooks = new ArrayList();

				char    lIdentifierQuote = SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar;
				char    lQuote   = SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar;

				System.String lSql = "SELECT * FROM " + lIdentifierQuote + "reportbook" + lIdentifierQuote + " WHERE folderid = " + aID + " AND accesslevel = " + lQuote + aAccessLevel.ToString() + lQuote;
				System.Data.DataSet     lRs = SgSrvApplication.Application.DatabaseManager.ExecuteQuery( lSql );
				
				if( lRs.Tables.Count == 0 ) return lReportBooks;
				int lTableIndex = 0;
				if(lRs.Tables.Count>1)// Sql Server
					lTableIndex++;

				int lNrows = lRs.Tables[lTableIndex].Rows.Count;
				if( lNrows == 0 ) return lReportBooks;

				for( int lRow = 0; lRow < lNrows;lRow++ )
				{
					DataRow lDataRow = lRs.Tables[lTableIndex].Rows[ lRow ];
					lReportBooks.Add( this.GetModelFromDataRow( lDataRow ) );
				}
				return lReportBooks;
			}


			/// <summary>
			/// Actualiza el reportstyle
			/// </summary>
			public virtual void UpdateReportBookReportStyle(int aReportBookID,SgReportStyle aReportStyle)
			{
				string lSqlUpdate = "";

				lSqlUpdate = "UPDATE " + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + 
					this.DbTableName + 
					SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + " SET reportstyle =" + 
					SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar +
					aReportStyle + 
					SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar +
					" WHERE id = " + aReportBookID;

				SgSrvApplication.Application.DatabaseManager.ExecuteNonQuery(lSqlUpdate);
			}

			public override SgModel GetModelFromXmlElement(XmlElement aElement)
			{
				return new SgReportBookModel(aElement);
			}
			#endregion

			#region ISgSearchObjectManager
			public override SgSearchItemType SearchItemType
			{
				get{ return SgSearchItemType.ReportBook; }
			}

			/// <summary>
			/// Builds a backslash-separated path of folder names from outermost to innermost, each
			/// followed by a backslash, and prefixes a label chosen by the book's access level. The
			/// book's own name is not added. Example: a public book in folder 5 (Ventas), whose
			/// parent is folder 2 (Anual, parent 0), gives "Reportes públicos\Anual\Ventas\".
			/// </summary>
			public override string GetObjectPath(int aID)
			{
				string lPath = "";
				SgReportBookModel lReportBookModel = (SgReportBookModel)GetModelByID(aID);
				if(lReportBookModel == null)
				{
					SgSrvApplication.Application.Log.Write(this, "Null reportbook model founded with ID:" + aID, Core.App.DxLogLevel.LogLevelInformacion);
					// An unknown book id yields an empty string after an informational log entry,
					// rather than an exception.
					return lPath;
				}
				int lParentFolderID = lReportBookModel.FolderID; 
				// The walk ends at folder id 0 or at a folder that cannot be loaded; in the second
				// case the partial path gathered so far is kept.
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
				// An access level not listed in these cases leaves the path without a label
				// prefix.
				switch(lReportBookModel.AccessLevel)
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
