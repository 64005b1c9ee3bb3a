/*
 * Handles server-side data mart actions. Each Execute method takes an XmlDocument, rebuilds a data
 * mart model from its root element, changes the server's in-memory model managers and queues a
 * matching notification in the UpdateManager. Deleting a data mart first sends delete actions for
 * its jobs and cubes through the ActionController. Retrieving updates reads the tables listed for
 * the data mart. For each table it queries a PostgreSQL database set up under the RETLDB
 * configuration keys and turns the rows into INSERT, UPDATE and CREATE TABLE statement text. The
 * statements are serialized, written to a temporary file and handed to the calling session as a
 * block.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Collections;
using Minevan.Core.Data;
using Minevan.XTral.QueryBuilder;
using Minevan.XTral.QueryBuilderPostgreSQL;
using Minevan.XTral.DataBase;
using Minevan.XTral.DataBase.PostgreSQL;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Server.App;
using System.Globalization;

namespace Minevan.Rentalin.Server.Actions
{

	/// <summary>
	/// Overrides the data mart action hooks with server behaviour. All state it reads or changes
	/// lives in SgSrvApplication.Application, none in instance fields.
	/// </summary>
	public class SgSrvDataMartAction : SgDataMartAction
	{

		public SgSrvDataMartAction(SgActionName aActionName)
			: base(aActionName)
		{
		}

		/// <summary>
		/// Removes a data mart after its dependents. It returns the model parsed from the request,
		/// or null with nothing changed when no data mart with that ID is registered.
		/// </summary>
		protected override object ExecuteDelete(object aSource, object aData)
		{
			XmlDocument xmlDocument = (XmlDocument)aData;
			SgDataMartModel dataMartModel = new SgDataMartModel(xmlDocument.DocumentElement, null);
			if (SgSrvApplication.Application.SrvMainModel.DataMartModelManager.GetModelByID(dataMartModel.ID) == null)
			{
				return null;
			}
			// Both dependent lists are fetched before any deletion is sent, so they reflect the
			// state on entry.
			IList jobsInDataMart = SgSrvApplication.Application.SrvMainModel.JobModelManager.GetModelsByDataMartID(dataMartModel.ID);
			IList cubesInDataMart = SgSrvApplication.Application.SrvMainModel.CubeModelManager.GetModelsByDataMartID(dataMartModel.ID);

			if (jobsInDataMart != null && jobsInDataMart.Count > 0)
			{
				// Each job is deleted through the ActionController rather than directly, so the
				// job delete action runs its own steps and notifications. The model travels as
				// serialized XML text.
				foreach (SgJobModel aJobModel in jobsInDataMart)
				{
					SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.Delete, aJobModel.Serialize().OuterXml);
				}
			}

			if (cubesInDataMart != null && cubesInDataMart.Count > 0)
			{
				foreach (SgCubeModel aCubeModel in cubesInDataMart)
				{
					// Cubes follow the same route, using the CubeDelete action.
					SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.CubeDelete, aCubeModel.Serialize().OuterXml);
				}
			}

			// The data mart itself is removed only after its jobs and cubes have been dispatched.
			// The deletion notification is queued last.
			SgSrvApplication.Application.SrvMainModel.DataMartModelManager.RemoveModel(dataMartModel.ID);

			SgSrvApplication.Application.UpdateManager.Add(SgActionName.DataMartDelete, dataMartModel);

			return dataMartModel;
		}

		/// <summary>
		/// Any ID in the incoming XML is overwritten by a fresh one from the "datamart" table
		/// before the model is registered, so the caller learns the assigned ID from the returned
		/// model.
		/// </summary>
		protected override object ExecuteNew(object aSource, object aData)
		{
			XmlDocument xmlDocument = (XmlDocument)aData;
			SgDataMartModel dataMartModel = new SgDataMartModel(xmlDocument.DocumentElement, null);
			int newID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("datamart");
			dataMartModel.ID = newID;
			SgSrvApplication.Application.SrvMainModel.DataMartModelManager.AddModel(dataMartModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.DataMartNew, dataMartModel);
			return dataMartModel;
		}

		protected override object ExecuteProperties(object aSource, object aData)
		{
			XmlDocument xmlDocument = (XmlDocument)aData;
			SgDataMartModel dataMartModel = new SgDataMartModel(xmlDocument.DocumentElement, null);
			if (SgSrvApplication.Application.SrvMainModel.DataMartModelManager.GetModelByID(dataMartModel.ID) == null)
			{
				return null;
			}
			// The parsed model replaces the stored one as a whole rather than merging fields.
			SgSrvApplication.Application.SrvMainModel.DataMartModelManager.UpdateModel(dataMartModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.DataMartProperties, dataMartModel);
			return dataMartModel;
		}

		/// <summary>
		/// Builds a snapshot of changes for the data mart and returns it as a block attached to the
		/// calling session. aSource must be the session ID as a boxed int, because it is cast to
		/// int for the session lookup.
		/// </summary>
		protected override object ExecuteRetrieveUpdates(object aSource, object aData)
		{	
			XmlDocument xmlDocument = (XmlDocument)aData;
			SgDataMartModel dataMartModel = new SgDataMartModel(xmlDocument.DocumentElement, null);
			// The data mart ID comes from the request XML. Each returned row names one source
			// table in its datamarttablename column.
			DataSet dataMartTables = SgSrvApplication.Application.DatabaseManager.ExecuteQuery("Select * from datamarttable where datamartid = " + dataMartModel.ID);
			int tableIndex = 0;
			// When the query yields more than one table, the second one (index 1) is used,
			// otherwise the first. The helpers below repeat this pattern.
			if (dataMartTables.Tables.Count > 1)
			{
				tableIndex++;
			}
			DataTable table = dataMartTables.Tables[tableIndex];
			int rowCount = table.Rows.Count;
			string aDBVendor = SgSrvApplication.Application.ConfigurationReader["RETLDBVendor"];
			string aServerName = SgSrvApplication.Application.ConfigurationReader["RETLDBServerName"];
			string aBDName = SgSrvApplication.Application.ConfigurationReader["RETLDBName"];
			string aUserName = SgSrvApplication.Application.ConfigurationReader["RETLDBUserName"];
			string aPassWord = SgSrvApplication.Application.ConfigurationReader["RETLDBPassword"];
			// int.Parse throws if RETLDBTimeOut is missing or not an integer, which stops the
			// action before any connection is made.
			int aTimeout = int.Parse(SgSrvApplication.Application.ConfigurationReader["RETLDBTimeOut"]);			
			// The configured password is stored encrypted and is decrypted before it is given to
			// the connection manager.
			aPassWord = SgCryptographyTools.DecryptText(aPassWord);
			DateTime dateTimeNow = DateTime.Now;
			XTPostgreSQLConnectionManager dataMartConnectionManager = new XTPostgreSQLConnectionManager(aServerName,aBDName,aUserName,aPassWord);

			// The update model starts with ID 0. Its date and time stamp both come from the single
			// DateTime.Now taken above, converted to the integer forms used by SgDateTimeTools.
			SgDataMartUpdateModel dataMartUpdateModel = new SgDataMartUpdateModel(0);
			dataMartUpdateModel.DataMartID = dataMartModel.ID;			
			dataMartUpdateModel.LastDataMartUpdateDate = SgDateTimeTools.ToIntDate(dateTimeNow);
			dataMartUpdateModel.LastDataMartUpdateTime = SgDateTimeTools.ToIntTime(dateTimeNow);
			
			dataMartUpdateModel.Name = "";
			dataMartUpdateModel.Description = "";
			dataMartUpdateModel.LastChangeDate = 0;
			dataMartUpdateModel.LastChangeTime = 0;
			SgSessionModel aSessionModel = (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID((int)aSource);
			SgDataBufferModel aDataBufferModel = new SgDataBufferModel(15);
			// For each table the statements are appended in the order insert, update, then create
			// table. Inserts and updates go to Statements, and the create-table text goes to
			// CreateTableStatements.
			for (int i = 0; i < rowCount; i++)
			{
				AddInsertStatements(dataMartModel,table.Rows[i]["datamarttablename"].ToString() , dataMartUpdateModel, dataMartConnectionManager);
				AddUpdateStatements(dataMartModel, table.Rows[i]["datamarttablename"].ToString(), dataMartUpdateModel, dataMartConnectionManager);
				AddCreateTableStatements(dataMartModel, table.Rows[i]["datamarttablename"].ToString(), dataMartUpdateModel, dataMartConnectionManager);
			}
			XmlDocument dataMartUpdatemodelSerialize = dataMartUpdateModel.Serialize();
			// The file name is the temp directory followed by the current tick count cast to int.
			String tempFile = Path.GetTempPath() + (int)DateTime.Now.Ticks;
			FileStream outputFileStream;
			outputFileStream = File.OpenWrite(tempFile);
			// The XML is written as UTF-8 bytes; Encoding.UTF8.GetBytes adds no byte-order mark.
			byte[] byteData = System.Text.Encoding.UTF8.GetBytes(dataMartUpdatemodelSerialize.OuterXml);
			outputFileStream.Write(byteData, 0, byteData.Length); 
			outputFileStream.Close();
		
			//BLOCK 			
			SgBlockInfoModel blockModel = SgBlockInfoModel.CreateInstance(tempFile, tempFile, tempFile, dataMartUpdateModel);	
			// The same temp path is passed for all three path arguments, and the block is tagged
			// "TEMP" before it joins the session's block list.
			blockModel.Description = "TEMP";
			aSessionModel.AddIntoBlockList(blockModel);
			
			// Logs the incoming request XML at debug level after the block is in place.
			SgSrvApplication.Application.Log.Write("Remote Server", "The following data has been received:" + xmlDocument.OuterXml, DxLogLevel.DxLogLevelDebug);
			return blockModel;
		}
	
		/// <summary>
		/// Emits one UPDATE per row that was created before the data mart's last update but
		/// modified on or after it.
		/// </summary>
		protected void AddUpdateStatements(SgDataMartModel dataMartModel, string aTableName, SgDataMartUpdateModel dataMartUpdateModel, AXTConnectionManager connectionManager)
		{			
			IFormatProvider lFormat = new CultureInfo("");			
			AXTDataBase dataBase = new XTPostgreSQLDataBase();			
			AXTColumnBuilder aColumnBuilder = dataBase.GetColumnBuilder();
			XTConditionBuilder aConditionBuilder;
			XTUpdateStatement anUpdateStatement;
			XTDataSet resultSet;
			DataTable dataMartResultValues;
			AXTColumn aColumn;
			// The last-update moment is rebuilt from the model's integer date and time, but only
			// its yyyy-MM-dd part reaches the query. The cut therefore falls at the start of that
			// day: a row created earlier on the same day matches AddInsertStatements, not this
			// method.
			System.DateTime ultimaFechaActualizacion = SgDateTimeTools.ToDateTime(dataMartModel.LastDataMartUpdateDate, dataMartModel.LastDataMartUpdateTime);
			string queryToRun = "";
			int j = 0;		
			// The table name goes through QuoteTableName. The date literal is compared against the
			// fecha_creacion and fecha_modificacion columns, which every listed table must have.
			queryToRun = "SELECT * from "+QuoteTableName(aTableName) +" WHERE fecha_creacion < '"+ultimaFechaActualizacion.ToString("yyyy-MM-dd")+"' AND fecha_modificacion >='"+ultimaFechaActualizacion.ToString("yyyy-MM-dd") + "'";
			SgSrvApplication.Application.Log.Write("Remote Server", "This is SELECT statement:"+queryToRun, DxLogLevel.DxLogLevelDebug);
			resultSet = connectionManager.CreateDataSet(queryToRun);
			int tableIndex = 0;
			if (resultSet.DataSet.Tables.Count > 1)
			{
				tableIndex++;
			}
			// Column metadata is looked up by each result column's name. It decides both the
			// column type and whether the column is a key.
			XTTableMetaData aTableMetadata = connectionManager.GetTableMetaData(aTableName);
			dataMartResultValues = resultSet.DataSet.Tables[tableIndex];
			int rowCount = resultSet.DataSet.Tables[tableIndex].Rows.Count;
			for (j = 0; j < dataMartResultValues.Rows.Count; j++)
			{
				anUpdateStatement = new XTUpdateStatement(new XTPostgreSQLSymbol());
				anUpdateStatement.Table = aTableName;
				aConditionBuilder = new XTConditionBuilder();
				for (int i = 0; i < resultSet.DataSet.Tables[tableIndex].Columns.Count; i++)
				{
					aColumn = aColumnBuilder.CreateColumn(dataMartResultValues.Columns[i].ColumnName, aTableMetadata.GetColumnMetadata(dataMartResultValues.Columns[i].ColumnName).DataType);
					XTColumnMetaData columnMetaData = aTableMetadata.GetColumnMetadata(dataMartResultValues.Columns[i].ColumnName);
					// Key and auto-increment columns become equality conditions that identify the
					// row. All other columns become SET values.
					if (columnMetaData.IsKey || columnMetaData.IsAutoIncrement)
					{
						XTCondition aCondition = new XTCondition();
						aCondition.AddColumn(aColumn);
						aCondition.AddValue(dataMartResultValues.Rows[j][i]);
						aCondition.Type = XTCondition.ConditionType.Equal;
						aConditionBuilder.AddCondition(aCondition);
					}
					else
					{
						// Non-null DateTime values are written as yyyy-MM-dd, which drops the time
						// of day. Every other value, nulls included, is converted with the
						// invariant culture from CultureInfo(""), so decimals use a period.
						if (aTableMetadata.GetColumnMetadata(dataMartResultValues.Columns[i].ColumnName).DataType == typeof(System.DateTime) && dataMartResultValues.Rows[j][i] != DBNull.Value)
						{							
							DateTime aValue = (DateTime)dataMartResultValues.Rows[j][i];
							anUpdateStatement.AddColumn(aColumn, aValue.ToString("yyyy-MM-dd"));
						} 
						else {							
							anUpdateStatement.AddColumn(aColumn, Convert.ToString(dataMartResultValues.Rows[j][i], lFormat));
						}
					}
					SgSrvApplication.Application.Log.Write("Remote Server", "This is the value:" + dataMartResultValues.Rows[j][i], DxLogLevel.DxLogLevelDebug);
				}

				anUpdateStatement.ConditionBuilder = aConditionBuilder;
				
				// GetStatement renders the statement to text, and only that text is kept in the
				// update model.
				dataMartUpdateModel.Statements.Add(anUpdateStatement.GetStatement());
			}
		}

		/// <summary>
		/// Emits one INSERT per row created on or after the day of the data mart's last update.
		/// Each INSERT carries every column, keys included.
		/// </summary>
		protected void AddInsertStatements(SgDataMartModel dataMartModel,string aTableName, SgDataMartUpdateModel dataMartUpdateModel, AXTConnectionManager connectionManager)
		{
			
			IFormatProvider lFormat = new CultureInfo("");
			
			AXTDataBase dataBase = new XTPostgreSQLDataBase();
			
			AXTColumnBuilder aColumnBuilder = dataBase.GetColumnBuilder();
			
			XTInsertStatement anInsertStatement;
			XTDataSet resultSet;
			string queryToRun = "";
			DataTable dataMartResultValues;
			AXTColumn aColumn;
			System.DateTime ultimaFechaActualizacion = SgDateTimeTools.ToDateTime(dataMartModel.LastDataMartUpdateDate, dataMartModel.LastDataMartUpdateTime);
			// Uses the same day-only cut as AddUpdateStatements, with >= here and < there on
			// fecha_creacion, so a row lands in at most one of the two sets.
			queryToRun = "SELECT * from "+QuoteTableName(aTableName) +" WHERE fecha_creacion>= '"+ultimaFechaActualizacion.ToString("yyyy-MM-dd")+"'";
			SgSrvApplication.Application.Log.Write("Remote Server", "This is SELECT statement:"+queryToRun, DxLogLevel.DxLogLevelDebug);
			resultSet = connectionManager.CreateDataSet(queryToRun);	
			XTTableMetaData aTableMetadata = connectionManager.GetTableMetaData(aTableName);
			int tableIndex = 0;
			if (resultSet.DataSet.Tables.Count > 1)
			{
				tableIndex++;
			}
			dataMartResultValues = resultSet.DataSet.Tables[tableIndex];
			int rowCount = resultSet.DataSet.Tables[tableIndex].Rows.Count;
			for (int j = 0; j < dataMartResultValues.Rows.Count; j++)
			{
				anInsertStatement = new XTInsertStatement(new XTPostgreSQLSymbol());
				anInsertStatement.Table = aTableName;
				XTConditionBuilder aConditionBuilder = new XTConditionBuilder();
				for (int i = 0; i < resultSet.DataSet.Tables[tableIndex].Columns.Count; i++)
				{
					aColumn = aColumnBuilder.CreateColumn(dataMartResultValues.Columns[i].ColumnName, aTableMetadata.GetColumnMetadata(dataMartResultValues.Columns[i].ColumnName).DataType);
					XTColumnMetaData columnMetaData = aTableMetadata.GetColumnMetadata(dataMartResultValues.Columns[i].ColumnName);
					
					// Formats values the same way as the update helper: dates as yyyy-MM-dd and
					// other values through the invariant culture.
					if (aTableMetadata.GetColumnMetadata(dataMartResultValues.Columns[i].ColumnName).DataType == typeof(System.DateTime) && dataMartResultValues.Rows[j][i] != DBNull.Value)
					{							
						DateTime aValue = (DateTime)dataMartResultValues.Rows[j][i];
						anInsertStatement.AddColumn(aColumn, aValue.ToString("yyyy-MM-dd"));
					} 
					else {							
						anInsertStatement.AddColumn(aColumn, Convert.ToString(dataMartResultValues.Rows[j][i], lFormat));
					}
				SgSrvApplication.Application.Log.Write("Remote Server", "This is the value:"+dataMartResultValues.Rows[j][i], DxLogLevel.DxLogLevelDebug);
				}

				dataMartUpdateModel.Statements.Add(anInsertStatement.GetStatement());
			}
		}
		/// <summary>
		/// Builds CREATE TABLE text for one source table from its column metadata.
		/// </summary>
		protected void AddCreateTableStatements(SgDataMartModel dataMartModel, string aTableName, SgDataMartUpdateModel dataMartUpdateModel, AXTConnectionManager connectionManager)
		{			
			XTCreateStatement aCreateStatement = new XTCreateStatement();			
			AXTDataBase dataBase = new XTPostgreSQLDataBase();			
			AXTColumnBuilder aColumnBuilder = dataBase.GetColumnBuilder();
			string queryToRun = "";
			XTDataSet resultSet;
			// WHERE 1=0 returns no rows, only the result columns, so the loop below reads column
			// names and order without fetching data.
			queryToRun = "SELECT * from "+QuoteTableName(aTableName)+" WHERE 1=0";
			SgSrvApplication.Application.Log.Write("Remote Server", "This is SELECT statement:"+queryToRun, DxLogLevel.DxLogLevelDebug);
			resultSet = connectionManager.CreateDataSet(queryToRun);
			XTTableMetaData aTableMetadata = connectionManager.GetTableMetaData(aTableName);
			aCreateStatement.Table = aTableName;
			int tableIndex = 0;
			if (resultSet.DataSet.Tables.Count > 1)
			{
				tableIndex++;
			}
			int columnCount = resultSet.DataSet.Tables[tableIndex].Columns.Count;
			string aColumnName;
			XTColumn aColumn;
			for (int i = 0; i < columnCount; i++)
			{
				aColumnName = resultSet.DataSet.Tables[tableIndex].Columns[i].ColumnName;
				aColumn =  new XTColumn();
				aColumn.Column = aColumnName;
				XTColumnMetaData columnMetadata = aTableMetadata.GetColumnMetadata(aColumnName);			
				SgSrvApplication.Application.Log.Write("Remote Server: Create Statement", "columnMetadata.DataType:"+ columnMetadata.DataType, DxLogLevel.DxLogLevelDebug);
				SgSrvApplication.Application.Log.Write("Remote Server: Create Statement", "columnMetadata.ColumnSize:"+ columnMetadata.ColumnSize, DxLogLevel.DxLogLevelDebug);
				// Maps by .NET type name: DateTime to Date, String to Char of size 255, and Int16,
				// Int32 and Int64 to Smallint, Integer and BigInt. Any other type becomes Text; a
				// Decimal column, for example, becomes Text.
				switch (columnMetadata.DataType.ToString())
				{
					case "System.DateTime" :
						aColumn.DataType = new XTPostgreSQLDataType(XTPostgreSQLDataType.DataType.Date);																	
						break;
					case "System.String" :
						aColumn.DataType = new XTPostgreSQLDataType(XTPostgreSQLDataType.DataType.Char);
						aColumn.DataType.DataTypeSize = 255;
						break;
					case "System.Int16" :
						aColumn.DataType = new XTPostgreSQLDataType(XTPostgreSQLDataType.DataType.Smallint);
						break;
					case "System.Int32" :
						aColumn.DataType = new XTPostgreSQLDataType(XTPostgreSQLDataType.DataType.Integer);
						break;
					case "System.Int64" :
						aColumn.DataType = new XTPostgreSQLDataType(XTPostgreSQLDataType.DataType.BigInt);
						break;
					default :
						aColumn.DataType = new XTPostgreSQLDataType(XTPostgreSQLDataType.DataType.Text);
						break;
				}
				aCreateStatement.addColumn(aColumn);
				// Each key column gets its own PrimaryKey function on the statement, so a
				// two-column key yields two separate functions.
				if (columnMetadata.IsKey)
				{
					XTPostgreSQLCreateTableFunction aFunction = new XTPostgreSQLCreateTableFunction(XTPostgreSQLCreateTableFunction.FunctionType.PrimaryKey);
					aFunction.addColumn(aColumn);
					aCreateStatement.AddFunction(aFunction);
				}
			}			 
			// The entry is keyed by the unquoted table name as it appears in datamarttable.
			dataMartUpdateModel.CreateTableStatements.Add(aTableName,aCreateStatement.GetStatement());
		}

		/// <summary>
		/// Splits on '.', lower-cases ASCII A to Z in each part, doubles any double quote and wraps
		/// each part in double quotes. Example: Sales.Order"X becomes "sales"."order""x".
		/// PostgreSQL folds unquoted identifiers to lower case, so this matches names created
		/// without quotes. Non-ASCII letters are left unchanged.
		/// </summary>
		private static string QuoteTableName(string aTableName)
		{
			string[] parts = aTableName.Split('.');
			for (int i = 0; i < parts.Length; i++)
			{
				char[] chars = parts[i].ToCharArray();
				for (int k = 0; k < chars.Length; k++)
				{
					if (chars[k] >= 'A' && chars[k] <= 'Z')
					{
						chars[k] = (char)(chars[k] + ('a' - 'A'));
					}
				}
				parts[i] = "\"" + new string(chars).Replace("\"", "\"\"") + "\"";
			}
			return string.Join(".", parts);
		}

		/// <summary>
		/// Saving data does nothing on the server and returns null.
		/// </summary>
		protected override object ExecuteSaveData(object aSource, object aData)
		{			
			return null;
		}

		/// <summary>
		/// Reuses ExecuteRetrieveUpdates, so this action also needs the session ID in aSource and
		/// returns the block.
		/// </summary>
		protected override object ExecuteCreateUpdateXML(object aSource, object aData)
		{
			return ExecuteRetrieveUpdates(aSource, aData);
		}
	}
}
