	/*
	 * Server-side manager for repositories. Besides mapping the repository table and XML names to
	 * SgRepositoryModel, it selects repositories by data mart or by folder and builds connection
	 * strings by database type. It also produces an XML parameter document pairing a job's source
	 * and target repositories, and builds folder paths for search. Lookups by id go through
	 * GetModelByID, while data mart and job models are read via
	 * SgSrvApplication.Application.SrvMainModel. GetADOConnectionString dispatches on the
	 * repository type to private builders that read server, port, database and credentials from
	 * the model.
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
		/// Descripción breve de SgSrvRepositoryModelManager.
		/// </summary>
		public class SgSrvRepositoryModelManager : SgSrvModelManager,
			ISgRepositoryModelManager
		{
			public SgSrvRepositoryModelManager()
			{
			}

			#region IDxModelManager Members
			public override String  ModelManagerSerializableName 
			{
				get { return "Repositories"; }
			}

			public override String  ModelSerializableName 
			{
				get { return "Repository"; }
			}

			public override String DbTableName
			{
				get { return "repository"; }	
			}

			public override Core.Data.DxModel GetModelFromDataRow(System.Data.DataRow aRow)
			{		
				return new SgRepositoryModel( aRow );
			}

			public override SgModel GetModelFromXmlElement(XmlElement aElement)
			{
				return new SgRepositoryModel(aElement);
			}
			#endregion

			#region ISgDataMartModelManager Members

			/// <summary>
			/// Filters the full list from GetModels in memory, keeping repositories whose ID
			/// appears in the data mart's SourceRepositoryIDs; the order follows GetModels.
			/// </summary>
			public IList GetModelsByDataMartID( int aDataMartID )
			{
				SgDataMartModel lDataMartModel = (SgDataMartModel)SgSrvApplication.Application.SrvMainModel.DataMartModelManager.GetModelByID( aDataMartID );
				ArrayList lRepositoryModels = new ArrayList();

				IList lRepositories = this.GetModels();
				int lNRepositories = lRepositories.Count;
				for( int lRep=0; lRep<lNRepositories; lRep++ )
				{
					SgRepositoryModel lRepModel = (SgRepositoryModel)lRepositories[lRep];
					if( lDataMartModel.SourceRepositoryIDs.Contains(lRepModel.ID) )
						lRepositoryModels.Add( lRepModel );
				}
				return lRepositoryModels;
			}	
			#endregion

			#region ISgRepositoryModelManager Members
			/// <summary>
			/// Repositories kept in the folder aID.
			/// </summary>
			public virtual IList GetModelsByFolderID(int aID)
			{
				ArrayList lModels = new ArrayList();
				string lSQL = "SELECT * FROM " + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + " WHERE folderid = " + aID;
				DataSet lSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSQL);
				// No result tables give an empty list; with several tables, the second one is
				// read.
				if (lSet.Tables.Count == 0) return lModels;
				int i = 0;
				if (lSet.Tables.Count > 1) i++;
				foreach (DataRow lRow in lSet.Tables[i].Rows)
				{
					lModels.Add(GetModelFromDataRow(lRow));
				}
				return lModels;
			}
			#endregion

			#region SgRepositoryModelManager
			/// <summary>
			/// Returns null for an unknown repository id and throws for any type other than the
			/// four listed cases. The Informix case yields an empty string.
			/// </summary>
			public string GetADOConnectionString(int aRepositoryID)
			{
				SgRepositoryModel lSourceRepositoryModel = (SgRepositoryModel)this.GetModelByID( aRepositoryID);
				if(lSourceRepositoryModel == null)
					return null;
				switch ( lSourceRepositoryModel.Type )
				{				
					case SgDataSourceDbDbms.MySql:
						return this.GetMYSQLConnectionString( lSourceRepositoryModel );
					case SgDataSourceDbDbms.Informix:
						return this.GetINFORMIXConnectionString( lSourceRepositoryModel );
					case SgDataSourceDbDbms.PostgreSQL:
						return this.GetPOSTGRESQLConnectionString( lSourceRepositoryModel );
					case SgDataSourceDbDbms.Text:
						return this.GetTEXTConnectionString( lSourceRepositoryModel );
				}				
				throw new Exception( "ADO connection string for the repository model " + lSourceRepositoryModel.Name + " del tipo " + lSourceRepositoryModel.Type.ToString() + " no ha sido implementado aun" );//No lo puede encontrar
			}
			#endregion

			/// <summary>
			/// The job id leads to its DataMartID, and the data mart gives TargetRepositoryID. Both
			/// repositories' ModelParameters go to XTXmlParameterBuilder.RootXmlDocument, and the
			/// document's OuterXml is returned.
			/// </summary>
			public string GetXtralSourceTarget(int sourceRepositoryID, int jobID)
			{
				SgRepositoryModel sourceRepositoryModel = (SgRepositoryModel)this.GetModelByID(sourceRepositoryID);
				
				SgRepositoryModel targetRepositoryModel = null;

				//Obtengo el TargetRepositoryID desde el DataMartModel
				int idDataMart = ((SgJobModel)SgSrvApplication.Application.SrvMainModel.JobModelManager.GetModelByID(jobID)).DataMartID;

				//Obtengo el datamarthmodel por medio del jobID
				SgDataMartModel dataMartModel = (SgDataMartModel)SgSrvApplication.Application.SrvMainModel.DataMartModelManager.GetModelByID( idDataMart );
				targetRepositoryModel = (SgRepositoryModel)this.GetModelByID(dataMartModel.TargetRepositoryID);
		
				System.Xml.XmlDocument xmlParameterDoc = null;
				xmlParameterDoc = Minevan.XTral.DataBase.XTXmlParameterBuilder.RootXmlDocument(sourceRepositoryModel.ModelParameters,targetRepositoryModel.ModelParameters);
				return xmlParameterDoc.OuterXml;
			}

			#region Funciones Privadas
			private string GetMYSQLConnectionString(SgRepositoryModel aRepositoryModel)
			{
				// Builds DRIVER={fixed driver name};SERVER=s;PORT=p;OPTION=3;DATABASE=d;USER=u,
				// with no trailing separator so the optional password can follow.
				string lConnectionString = "DRIVER=";
				string lMySQLProvider = "MySQL ODBC 3.51 Driver";
				lConnectionString += "{" + lMySQLProvider + "};";
				lConnectionString += "SERVER=" + aRepositoryModel.Server + ";";
				lConnectionString += "PORT=" + aRepositoryModel.Port + ";";
				lConnectionString += "OPTION=3;";
				lConnectionString += "DATABASE=" + aRepositoryModel.DbName + ";";				
				lConnectionString += "USER=" + aRepositoryModel.UserName + "";
				// The password is appended only when it is not empty.
				if( !aRepositoryModel.UserPassword.Equals( "" ) )
					lConnectionString += ";PASSWORD=" + aRepositoryModel.UserPassword + "";
				return lConnectionString;
			}

			private string GetINFORMIXConnectionString(SgRepositoryModel aRepositoryModel)
			{
				return "";
			}

			/// <summary>
			/// Data Source takes the part of DbName before its first semicolon. The header flag
			/// comes from the last semicolon-separated part of UserName: exactly "TRUE" gives
			/// HDR=YES and anything else gives HDR=NO. For example, "x;TRUE" gives YES and "x;true"
			/// gives NO.
			/// </summary>
			private string GetTEXTConnectionString(SgRepositoryModel aRepositoryModel)
			{
				string lConnectionString = "";
				lConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;";
				lConnectionString += "Data Source=" + aRepositoryModel.DbName.Split(';')[0] + ";";
				string lParsingHeader = null;
				String[] lHeaderParameterSplitted = aRepositoryModel.UserName.Split(';');
				if( lHeaderParameterSplitted[lHeaderParameterSplitted.Length-1] == "TRUE" )
					lParsingHeader = "YES";
				else
					lParsingHeader = "NO";

				
				// The escaped literal puts two double-quote characters on each side of the
				// property list.
				lConnectionString += "Extended Properties=\"\"text;HDR=" + lParsingHeader + ";FMT=Delimited\"\"";
				return lConnectionString;
			}

			/// <summary>
			/// Starts from DRIVER={PostgreSQL}. When installed ODBC drivers are listed, it prefers
			/// the first whose lower-cased name contains "postgresql ansi", then the first
			/// containing "postgresql". Example: ["PostgreSQL Unicode", "PostgreSQL ANSI"] gives
			/// DRIVER={PostgreSQL ANSI}. Unlike the MySQL string, PWD is always appended, even when
			/// empty.
			/// </summary>
			private string GetPOSTGRESQLConnectionString(SgRepositoryModel aRepositoryModel)
			{
				string lConnectionString = "DRIVER={PostgreSQL}";
				System.Collections.ArrayList lOdbcProvider = Minevan.Rentalin.Common.Tools.SgOdbcProviders.GetOdbcProviders();
				if(lOdbcProvider.Count > 0)
				{
					bool lPSQLFound = false;
					foreach (string lDriver in lOdbcProvider)
					{
						if((lDriver.ToLower().IndexOf("postgresql ansi") >= 0) )
						{
							lConnectionString = "DRIVER={" + lDriver + "}";
							lPSQLFound = true;
							break;
						}
					}
					if(!lPSQLFound)
					{
						foreach (string lDriver in lOdbcProvider)
						{
							if((lDriver.ToLower().IndexOf("postgresql") >= 0))
							{
								lConnectionString = "DRIVER={" + lDriver + "}";
								lPSQLFound = true;
								break;
							}
						}
					}
				}			
				lConnectionString += ";SERVER=" + aRepositoryModel.Server;
				lConnectionString += ";PORT=" + aRepositoryModel.Port;
				lConnectionString += ";DATABASE=" + aRepositoryModel.DbName;
				lConnectionString += ";UID=" + aRepositoryModel.UserName;
				lConnectionString += ";PWD=" + aRepositoryModel.UserPassword;
				lConnectionString += ";UseDeclareFetch=1";
				lConnectionString += ";ReadOnly=1";
				return lConnectionString;
			}
			#endregion

			#region ISgSearchObjectManager
			public override SgSearchItemType SearchItemType
			{
				get{ return SgSearchItemType.Repository; }
			}

			/// <summary>
			/// Uses the same folder walk as the report book path, but with no access-level prefix.
			/// A repository in folder 5 (Ventas) under folder 2 (Anual) gives "Anual\Ventas\", and
			/// folder id 0 gives an empty string.
			/// </summary>
			public override string GetObjectPath(int aID)
			{
				string lPath = "";
				SgRepositoryModel lRepositoryModel = (SgRepositoryModel)GetModelByID(aID);
				if(lRepositoryModel == null)
				{
					SgSrvApplication.Application.Log.Write(this, "Null repository model founded with ID:" + aID, Core.App.DxLogLevel.LogLevelInformacion);
					return lPath;
				}
				int lParentFolderID = lRepositoryModel.FolderID; 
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
				return lPath;
			}
			#endregion
		}
	}
