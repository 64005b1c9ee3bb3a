// Stand-in for the Minevan.XTral ETL engine (a separate product no registry serves): only the members the server calls.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;

namespace Minevan.XTral.DataBase
{
	/// <summary>
	/// Connection to one repository database: runs statements, fills data sets and reads table metadata
	/// from information_schema. Every call opens a pooled connection and closes it again.
	/// </summary>
	public abstract class AXTConnectionManager
	{
		#region fields
		protected string mServer;
		protected string mDataBase;
		protected string mUser;
		protected string mPassword;
		protected int mPort;
		protected int mTimeout = 15;
		#endregion

		#region constructor
		/// <summary>aServer may carry the port as "host:port" or "host,port".</summary>
		protected AXTConnectionManager(string aServer, string aDataBase, string aUser, string aPassword, int aDefaultPort)
		{
			mServer = (aServer == null || aServer.Trim() == "") ? "localhost" : aServer.Trim();
			mDataBase = aDataBase;
			mUser = aUser;
			mPassword = aPassword == null ? "" : aPassword;
			mPort = aDefaultPort;
			int lSeparator = mServer.IndexOf(',') > 0 ? mServer.IndexOf(',') : mServer.IndexOf(':');
			int lPort;
			if (lSeparator > 0 && mServer.IndexOf(':', lSeparator + 1) < 0 && int.TryParse(mServer.Substring(lSeparator + 1).Trim(), out lPort))
			{
				mPort = lPort;
				mServer = mServer.Substring(0, lSeparator).Trim();
			}
		}
		#endregion

		#region vendor specific
		/// <summary>A new, not yet opened connection.</summary>
		protected abstract DbConnection CreateConnection();

		/// <summary>A data adapter that fills from aCommand.</summary>
		protected abstract DbDataAdapter CreateDataAdapter(DbCommand aCommand);

		/// <summary>Columns query over information_schema; parameters @table (and @schema when aWithSchema).
		/// Result: schema, table, column, data type, char length, precision, scale, is key, is autoincrement.</summary>
		protected abstract string GetMetaDataSql(bool aWithSchema);

		/// <summary>Quotes one identifier exactly as given.</summary>
		internal abstract string QuoteIdentifier(string aName);

		/// <summary>SQL expression that reads aExpression as text (for LIKE filters).</summary>
		internal abstract string TextExpression(string aExpression);

		/// <summary>Prepares a connection that runs statements written by the query builders.</summary>
		protected virtual void PrepareStatementSession(DbConnection aConnection)
		{
		}
		#endregion

		#region properties
		/// <summary>Port of the server (the PORT repository parameter).</summary>
		internal int Port
		{
			get { return mPort; }
			set { if (value > 0) mPort = value; }
		}

		/// <summary>Connection timeout in seconds (the TIMEOUT repository parameter).</summary>
		internal int Timeout
		{
			get { return mTimeout; }
			set { if (value > 0) mTimeout = Math.Min(value, 1024); }
		}
		#endregion

		#region public methods
		/// <summary>Runs one statement (DDL or DML).</summary>
		public void ExecuteStatement(string aStatement)
		{
			using (DbConnection lConnection = OpenConnection())
			using (DbCommand lCommand = lConnection.CreateCommand())
			{
				PrepareStatementSession(lConnection);
				lCommand.CommandText = aStatement;
				lCommand.CommandTimeout = 0;
				XtralLog.Write(XtralLog.LogLevel.Debug, "Executing: " + aStatement);
				lCommand.ExecuteNonQuery();
			}
		}

		/// <summary>Runs a query and returns its rows.</summary>
		public XTDataSet CreateDataSet(string aSql)
		{
			DataSet lDataSet = new DataSet();
			using (DbConnection lConnection = OpenConnection())
			using (DbCommand lCommand = lConnection.CreateCommand())
			{
				PrepareStatementSession(lConnection);
				lCommand.CommandText = aSql;
				lCommand.CommandTimeout = 0;
				XtralLog.Write(XtralLog.LogLevel.Debug, "Querying: " + aSql);
				DbDataAdapter lAdapter = CreateDataAdapter(lCommand);
				lAdapter.Fill(lDataSet);
			}
			return new XTDataSet(lDataSet);
		}

		/// <summary>Columns of a table ("table" or "schema.table"), matched case-insensitively;
		/// an empty metadata (Exists false) when there is no such table.</summary>
		public XTTableMetaData GetTableMetaData(string aTable)
		{
			string lSchema = null;
			string lTable = aTable.Replace("\"", "").Replace("`", "").Trim();
			int lDot = lTable.IndexOf('.');
			if (lDot > 0)
			{
				lSchema = lTable.Substring(0, lDot);
				lTable = lTable.Substring(lDot + 1);
			}
			ArrayList lRows = new ArrayList();
			using (DbConnection lConnection = OpenConnection())
			using (DbCommand lCommand = lConnection.CreateCommand())
			{
				lCommand.CommandText = GetMetaDataSql(lSchema != null);
				AddParameter(lCommand, "@table", lTable);
				if (lSchema != null)
					AddParameter(lCommand, "@schema", lSchema);
				using (DbDataReader lReader = lCommand.ExecuteReader())
				{
					while (lReader.Read())
					{
						object[] lValues = new object[9];
						lReader.GetValues(lValues);
						for (int i = 0; i < 4; i++)
							lValues[i] = lValues[i] is byte[] ? Encoding.UTF8.GetString((byte[])lValues[i]) : Convert.ToString(lValues[i]);
						lRows.Add(lValues);
					}
				}
			}
			// Several tables may match case-insensitively: the exact name wins, else the first one found.
			string lFoundSchema = null, lFoundTable = null;
			foreach (object[] lRow in lRows)
			{
				if (lFoundTable == null || (string)lRow[1] == lTable && lFoundTable != lTable)
				{
					lFoundSchema = (string)lRow[0];
					lFoundTable = (string)lRow[1];
				}
			}
			XTTableMetaData lMetaData = new XTTableMetaData(lFoundSchema, lFoundTable == null ? lTable : lFoundTable);
			foreach (object[] lRow in lRows)
			{
				if ((string)lRow[0] != lFoundSchema || (string)lRow[1] != lFoundTable)
					continue;
				string lSqlType = Convert.ToString(lRow[3]);
				int lSize = ToInt(lRow[4]);
				if (lSize == 0)
					lSize = ToInt(lRow[5]);
				lMetaData.Add(new XTColumnMetaData((string)lRow[2], lSqlType, MapSqlType(lSqlType), lSize, ToInt(lRow[6]), ToBool(lRow[7]), ToBool(lRow[8])));
			}
			return lMetaData;
		}
		#endregion

		#region internal helpers
		/// <summary>An open connection (caller disposes it).</summary>
		internal DbConnection OpenConnection()
		{
			DbConnection lConnection = CreateConnection();
			lConnection.Open();
			return lConnection;
		}

		/// <summary>The quoted, schema-qualified name of a table.</summary>
		internal string QualifiedName(XTTableMetaData aTable)
		{
			return (aTable.Schema == null ? "" : QuoteIdentifier(aTable.Schema) + ".") + QuoteIdentifier(aTable.Name);
		}

		internal static DbParameter AddParameter(DbCommand aCommand, string aName, object aValue)
		{
			DbParameter lParameter = aCommand.CreateParameter();
			lParameter.ParameterName = aName;
			lParameter.Value = aValue == null ? DBNull.Value : aValue;
			aCommand.Parameters.Add(lParameter);
			return lParameter;
		}

		/// <summary>.NET type for a PostgreSQL or MySQL information_schema data type.</summary>
		internal static Type MapSqlType(string aSqlType)
		{
			string lType = aSqlType.ToLowerInvariant().Trim();
			switch (lType)
			{
				case "smallint": case "int2": case "tinyint": return typeof(short);
				case "integer": case "int": case "int4": case "mediumint": case "year": return typeof(int);
				case "bigint": case "int8": return typeof(long);
				case "numeric": case "decimal": case "money": return typeof(decimal);
				case "real": case "float4": case "float": return typeof(float);
				case "double precision": case "double": case "float8": return typeof(double);
				case "boolean": case "bool": return typeof(bool);
				case "date": case "datetime": return typeof(DateTime);
				case "interval": return typeof(TimeSpan);
				case "bytea": case "blob": case "tinyblob": case "mediumblob": case "longblob": case "binary": case "varbinary": return typeof(byte[]);
			}
			if (lType.StartsWith("timestamp"))
				return typeof(DateTime);
			if (lType.StartsWith("time"))
				return typeof(TimeSpan);
			return typeof(string);
		}

		/// <summary>aValue as the column type aType (strings parsed with the invariant culture;
		/// empty strings are NULL for non-text columns).</summary>
		internal static object ConvertValue(object aValue, Type aType)
		{
			if (aValue == null || aValue is DBNull)
				return DBNull.Value;
			if (aType == null || aType.IsInstanceOfType(aValue))
				return aValue;
			if (aType == typeof(string))
				return ToText(aValue);
			CultureInfo lInvariant = CultureInfo.InvariantCulture;
			string lText = aValue as string;
			if (lText == null)
				return Convert.ChangeType(aValue, aType, lInvariant);
			lText = lText.Trim();
			if (lText.Length == 0)
				return DBNull.Value;
			if (aType == typeof(DateTime))
				return ParseDate(lText);
			if (aType == typeof(TimeSpan))
				return TimeSpan.Parse(lText, lInvariant);
			if (aType == typeof(bool))
				return ParseBool(lText);
			if (aType == typeof(byte[]))
				return Encoding.UTF8.GetBytes(lText);
			if (lText.IndexOf(',') >= 0 && lText.IndexOf('.') < 0)
				lText = lText.Replace(',', '.');
			decimal lDecimal;
			if (decimal.TryParse(lText, NumberStyles.Float, lInvariant, out lDecimal))
				return Convert.ChangeType(lDecimal, aType, lInvariant);
			return Convert.ChangeType(double.Parse(lText, NumberStyles.Float, lInvariant), aType, lInvariant);
		}

		/// <summary>Invariant text of a value (dates as ISO).</summary>
		internal static string ToText(object aValue)
		{
			if (aValue is DateTime)
			{
				DateTime lDate = (DateTime)aValue;
				return lDate.TimeOfDay == TimeSpan.Zero ? lDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
					: lDate.ToString("yyyy-MM-dd HH:mm:ss.FFFFFF", CultureInfo.InvariantCulture).TrimEnd('.');
			}
			if (aValue is byte[])
				return Convert.ToBase64String((byte[])aValue);
			IFormattable lFormattable = aValue as IFormattable;
			return lFormattable != null ? lFormattable.ToString(null, CultureInfo.InvariantCulture) : aValue.ToString();
		}

		private static readonly string[] mDateFormats = new string[] {
			"yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF",
			"yyyyMMdd", "d/M/yyyy", "d/M/yyyy H:mm", "d/M/yyyy H:mm:ss", "d-M-yyyy", "d-M-yyyy H:mm:ss" };

		/// <summary>ISO dates first, then day/month/year (as written in Spanish), then the invariant culture.</summary>
		internal static DateTime ParseDate(string aText)
		{
			DateTime lDate;
			if (DateTime.TryParseExact(aText, mDateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out lDate))
				return lDate;
			return DateTime.Parse(aText, CultureInfo.InvariantCulture);
		}

		internal static bool ParseBool(string aText)
		{
			switch (aText.Trim().ToLowerInvariant())
			{
				case "1": case "t": case "true": case "s": case "si": case "sí": case "y": case "yes": return true;
				case "0": case "f": case "false": case "n": case "no": return false;
			}
			throw new FormatException("Not a boolean value: " + aText);
		}

		private static int ToInt(object aValue)
		{
			if (aValue == null || aValue is DBNull)
				return 0;
			long lValue = Convert.ToInt64(aValue, CultureInfo.InvariantCulture);
			return lValue > int.MaxValue ? int.MaxValue : (int)lValue;
		}

		private static bool ToBool(object aValue)
		{
			if (aValue == null || aValue is DBNull)
				return false;
			if (aValue is bool)
				return (bool)aValue;
			return Convert.ToInt64(aValue, CultureInfo.InvariantCulture) != 0;
		}
		#endregion
	}

	/// <summary>Result of AXTConnectionManager.CreateDataSet.</summary>
	public class XTDataSet
	{
		private DataSet mDataSet;

		public XTDataSet(DataSet aDataSet)
		{
			mDataSet = aDataSet;
		}

		/// <summary>The rows read.</summary>
		public DataSet DataSet
		{
			get { return mDataSet; }
		}
	}

	/// <summary>Columns of one table, in table order.</summary>
	public class XTTableMetaData
	{
		private string mSchema;
		private string mName;
		private ArrayList mColumns = new ArrayList();

		public XTTableMetaData(string aSchema, string aName)
		{
			mSchema = aSchema;
			mName = aName;
		}

		/// <summary>Schema of the table (null when not found).</summary>
		public string Schema { get { return mSchema; } }

		/// <summary>Name of the table as the database stores it.</summary>
		public string Name { get { return mName; } }

		/// <summary>XTColumnMetaData items in table order.</summary>
		public IList Columns { get { return mColumns; } }

		/// <summary>True when the table was found.</summary>
		public bool Exists { get { return mColumns.Count > 0; } }

		internal void Add(XTColumnMetaData aColumn)
		{
			mColumns.Add(aColumn);
		}

		/// <summary>The column named aColumn (exact name first, then ignoring case); null if none.</summary>
		public XTColumnMetaData GetColumnMetadata(string aColumn)
		{
			XTColumnMetaData lFound = null;
			foreach (XTColumnMetaData lColumn in mColumns)
			{
				if (lColumn.ColumnName == aColumn)
					return lColumn;
				if (lFound == null && string.Compare(lColumn.ColumnName, aColumn, StringComparison.OrdinalIgnoreCase) == 0)
					lFound = lColumn;
			}
			return lFound;
		}
	}

	/// <summary>Type, size, key and autoincrement of one column.</summary>
	public class XTColumnMetaData
	{
		private string mColumnName;
		private string mSqlType;
		private Type mDataType;
		private int mColumnSize;
		private int mScale;
		private bool mIsKey;
		private bool mIsAutoIncrement;

		public XTColumnMetaData(string aColumnName, string aSqlType, Type aDataType, int aColumnSize, int aScale, bool aIsKey, bool aIsAutoIncrement)
		{
			mColumnName = aColumnName;
			mSqlType = aSqlType;
			mDataType = aDataType;
			mColumnSize = aColumnSize;
			mScale = aScale;
			mIsKey = aIsKey;
			mIsAutoIncrement = aIsAutoIncrement;
		}

		public string ColumnName { get { return mColumnName; } }
		/// <summary>Data type as information_schema names it.</summary>
		public string SqlType { get { return mSqlType; } }
		/// <summary>.NET type of the values.</summary>
		public Type DataType { get { return mDataType; } }
		/// <summary>Character length, or numeric precision, or 0.</summary>
		public int ColumnSize { get { return mColumnSize; } }
		/// <summary>Numeric scale, or 0.</summary>
		public int Scale { get { return mScale; } }
		/// <summary>Part of the primary key.</summary>
		public bool IsKey { get { return mIsKey; } }
		/// <summary>Filled by a sequence, identity or auto_increment.</summary>
		public bool IsAutoIncrement { get { return mIsAutoIncrement; } }
	}
}
