// Stand-in for the Minevan.XTral ETL engine (a separate product no registry serves): only the members the server calls.
using System;
using System.Data.Common;
using MySql.Data.MySqlClient;

namespace Minevan.XTral.DataBase.MySQL
{
	/// <summary>Connection manager for MySQL and MariaDB (MySql.Data).</summary>
	public class XTMySQLConnectionManager : AXTConnectionManager
	{
		#region constructor
		public XTMySQLConnectionManager(string aServer, string aDataBase, string aUser, string aPassword)
			: base(aServer, aDataBase, aUser, aPassword, 3306)
		{
		}
		#endregion

		#region AXTConnectionManager
		protected override DbConnection CreateConnection()
		{
			MySqlConnectionStringBuilder lBuilder = new MySqlConnectionStringBuilder();
			lBuilder.Server = mServer;
			lBuilder.Port = (uint)mPort;
			lBuilder.Database = mDataBase;
			lBuilder.UserID = mUser;
			lBuilder.Password = mPassword;
			lBuilder.ConnectionTimeout = (uint)mTimeout;
			lBuilder.DefaultCommandTimeout = 0;
			lBuilder.ConvertZeroDateTime = true;
			lBuilder.AllowUserVariables = true;
			return new MySqlConnection(lBuilder.ConnectionString);
		}

		protected override DbDataAdapter CreateDataAdapter(DbCommand aCommand)
		{
			return new MySqlDataAdapter((MySqlCommand)aCommand);
		}

		/// <summary>The query builders write PostgreSQL-style SQL ("names", '' inside strings):
		/// ANSI_QUOTES and NO_BACKSLASH_ESCAPES make MySQL/MariaDB read it the same way.</summary>
		protected override void PrepareStatementSession(DbConnection aConnection)
		{
			using (DbCommand lCommand = aConnection.CreateCommand())
			{
				lCommand.CommandText = "SET SESSION sql_mode = CONCAT_WS(',', NULLIF(@@SESSION.sql_mode, ''), 'ANSI_QUOTES', 'NO_BACKSLASH_ESCAPES')";
				lCommand.ExecuteNonQuery();
			}
		}

		protected override string GetMetaDataSql(bool aWithSchema)
		{
			return "SELECT TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE, " +
				"COLUMN_KEY = 'PRI', EXTRA LIKE '%auto_increment%' FROM information_schema.COLUMNS " +
				"WHERE LOWER(TABLE_NAME) = LOWER(@table) AND " + (aWithSchema ? "LOWER(TABLE_SCHEMA) = LOWER(@schema)" : "TABLE_SCHEMA = DATABASE()") +
				" ORDER BY TABLE_SCHEMA, TABLE_NAME, ORDINAL_POSITION";
		}

		internal override string QuoteIdentifier(string aName)
		{
			return "`" + aName.Replace("`", "``") + "`";
		}

		internal override string TextExpression(string aExpression)
		{
			return "CAST(" + aExpression + " AS CHAR)";
		}
		#endregion
	}
}
