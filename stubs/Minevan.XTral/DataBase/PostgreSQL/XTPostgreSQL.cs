// Stand-in for the Minevan.XTral ETL engine (a separate product no registry serves): only the members the server calls.
using System;
using System.Data.Common;
using Npgsql;

namespace Minevan.XTral.DataBase.PostgreSQL
{
	/// <summary>Connection manager for PostgreSQL (Npgsql).</summary>
	public class XTPostgreSQLConnectionManager : AXTConnectionManager
	{
		#region constructor
		public XTPostgreSQLConnectionManager(string aServer, string aDataBase, string aUser, string aPassword)
			: base(aServer, aDataBase, aUser, aPassword, 5432)
		{
		}
		#endregion

		#region AXTConnectionManager
		protected override DbConnection CreateConnection()
		{
			NpgsqlConnectionStringBuilder lBuilder = new NpgsqlConnectionStringBuilder();
			lBuilder.Host = mServer;
			lBuilder.Port = mPort;
			lBuilder.Database = mDataBase;
			if (mUser != null && mUser != "")
				lBuilder.Username = mUser;
			lBuilder.Password = mPassword;
			lBuilder.Timeout = mTimeout;
			lBuilder.CommandTimeout = 0;
			return new NpgsqlConnection(lBuilder.ConnectionString);
		}

		protected override DbDataAdapter CreateDataAdapter(DbCommand aCommand)
		{
			return new NpgsqlDataAdapter((NpgsqlCommand)aCommand);
		}

		protected override string GetMetaDataSql(bool aWithSchema)
		{
			return "SELECT c.table_schema::text, c.table_name::text, c.column_name::text, c.data_type::text, " +
				"c.character_maximum_length::int, c.numeric_precision::int, c.numeric_scale::int, " +
				"EXISTS (SELECT 1 FROM information_schema.table_constraints tc JOIN information_schema.key_column_usage k " +
				"ON k.constraint_schema = tc.constraint_schema AND k.constraint_name = tc.constraint_name " +
				"WHERE tc.constraint_type = 'PRIMARY KEY' AND tc.table_schema = c.table_schema AND tc.table_name = c.table_name " +
				"AND k.column_name = c.column_name), " +
				"(COALESCE(c.column_default, '') LIKE 'nextval(%' OR c.is_identity = 'YES') " +
				"FROM information_schema.columns c WHERE lower(c.table_name) = lower(@table) AND " +
				(aWithSchema ? "lower(c.table_schema) = lower(@schema) ORDER BY 1, 2, c.ordinal_position"
					: "c.table_schema::text = ANY (current_schemas(false)::text[]) " +
					"ORDER BY array_position(current_schemas(false)::text[], c.table_schema::text), 2, c.ordinal_position");
		}

		internal override string QuoteIdentifier(string aName)
		{
			return "\"" + aName.Replace("\"", "\"\"") + "\"";
		}

		internal override string TextExpression(string aExpression)
		{
			return "CAST(" + aExpression + " AS TEXT)";
		}
		#endregion
	}

	/// <summary>PostgreSQL database: gives its column builder.</summary>
	public class XTPostgreSQLDataBase : AXTDataBase
	{
		public override AXTColumnBuilder GetColumnBuilder()
		{
			return new XTPostgreSQLColumnBuilder();
		}
	}

	/// <summary>Builds columns typed for PostgreSQL.</summary>
	public class XTPostgreSQLColumnBuilder : AXTColumnBuilder
	{
		public override AXTColumn CreateColumn(string aName, Type aDataType)
		{
			XTColumn lColumn = new XTColumn();
			lColumn.Column = aName;
			lColumn.ValueType = aDataType;
			lColumn.DataType = XTPostgreSQLDataType.FromType(aDataType, null, 0, 0);
			return lColumn;
		}
	}

	/// <summary>Column data type in a CREATE TABLE statement (the SQL also suits MySQL/MariaDB).</summary>
	public class XTPostgreSQLDataType
	{
		/// <summary>The kinds of column.</summary>
		public enum DataType { Date, Char, Smallint, Integer, BigInt, Text, Numeric, Real, Double, Boolean, Timestamp, Time }

		#region fields
		private DataType mKind;
		private int mDataTypeSize;
		private int mDataTypeScale;
		#endregion

		public XTPostgreSQLDataType(DataType aKind)
		{
			mKind = aKind;
		}

		#region properties
		public DataType Kind { get { return mKind; } }

		/// <summary>Length of a Char column, precision of a Numeric one (0: none).</summary>
		public int DataTypeSize
		{
			get { return mDataTypeSize; }
			set { mDataTypeSize = value; }
		}

		/// <summary>Scale of a Numeric column.</summary>
		public int DataTypeScale
		{
			get { return mDataTypeScale; }
			set { mDataTypeScale = value; }
		}

		/// <summary>.NET type of the values of this kind.</summary>
		public Type ValueType
		{
			get
			{
				switch (mKind)
				{
					case DataType.Date: case DataType.Timestamp: return typeof(DateTime);
					case DataType.Smallint: return typeof(short);
					case DataType.Integer: return typeof(int);
					case DataType.BigInt: return typeof(long);
					case DataType.Numeric: return typeof(decimal);
					case DataType.Real: return typeof(float);
					case DataType.Double: return typeof(double);
					case DataType.Boolean: return typeof(bool);
					case DataType.Time: return typeof(TimeSpan);
					default: return typeof(string);
				}
			}
		}
		#endregion

		#region methods
		/// <summary>SQL text of the type. Char is written VARCHAR (no blank padding of copied text).</summary>
		public string GetStatement()
		{
			switch (mKind)
			{
				case DataType.Date: return "DATE";
				case DataType.Char: return mDataTypeSize > 0 && mDataTypeSize <= 65535 ? "VARCHAR(" + mDataTypeSize + ")" : "TEXT";
				case DataType.Smallint: return "SMALLINT";
				case DataType.Integer: return "INTEGER";
				case DataType.BigInt: return "BIGINT";
				case DataType.Numeric:
					return mDataTypeSize > 0 && mDataTypeSize <= 65 ? "NUMERIC(" + mDataTypeSize + "," + Math.Min(mDataTypeScale, Math.Min(30, mDataTypeSize)) + ")" : "NUMERIC(38,10)";
				case DataType.Real: return "REAL";
				case DataType.Double: return "DOUBLE PRECISION";
				case DataType.Boolean: return "BOOLEAN";
				case DataType.Timestamp: return "TIMESTAMP";
				case DataType.Time: return "TIME";
				default: return "TEXT";
			}
		}

		/// <summary>The kind for a .NET type (aSqlType tells DATE from TIMESTAMP).</summary>
		internal static XTPostgreSQLDataType FromType(Type aType, string aSqlType, int aSize, int aScale)
		{
			DataType lKind = DataType.Text;
			if (aType == typeof(DateTime))
				lKind = aSqlType != null && aSqlType.ToLowerInvariant() == "date" ? DataType.Date : DataType.Timestamp;
			else if (aType == typeof(string))
				lKind = aSize > 0 ? DataType.Char : DataType.Text;
			else if (aType == typeof(short) || aType == typeof(byte) || aType == typeof(sbyte))
				lKind = DataType.Smallint;
			else if (aType == typeof(int) || aType == typeof(ushort))
				lKind = DataType.Integer;
			else if (aType == typeof(long) || aType == typeof(uint))
				lKind = DataType.BigInt;
			else if (aType == typeof(decimal) || aType == typeof(ulong))
				lKind = DataType.Numeric;
			else if (aType == typeof(float))
				lKind = DataType.Real;
			else if (aType == typeof(double))
				lKind = DataType.Double;
			else if (aType == typeof(bool))
				lKind = DataType.Boolean;
			else if (aType == typeof(TimeSpan))
				lKind = DataType.Time;
			XTPostgreSQLDataType lDataType = new XTPostgreSQLDataType(lKind);
			lDataType.DataTypeSize = aSize;
			lDataType.DataTypeScale = aScale;
			return lDataType;
		}
		#endregion
	}
}
