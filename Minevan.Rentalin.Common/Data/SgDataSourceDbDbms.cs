/*
 * Database engines a data source can use. Base members take the values 0 to 9 in declaration
 * order, and each alias below reuses one of them, so inserting a base member shifts every later
 * value.
 */
namespace Minevan.Rentalin.Common.Data
{
	public enum SgDataSourceDbDbms
	{
		MySql,
		Informix,
		SqlServer,
		Access,
		NotDbDbms,
		PostgreSql,
		Oracle,
		Texto,

		// Meanings the callers use that had no member
		MsOlap,
		DB2,

		// Other spellings used by the callers
		DbDmsMySql = MySql,
		MYSQL = MySql,
		MySQL = MySql,
		Mysql = MySql,
		Dbms_Informix = Informix,
		INFORMIX = Informix,
		DbDmsSQLServer = SqlServer,
		MSSQLSERVER = SqlServer,
		MsSql = SqlServer,
		SQLSERVER = SqlServer,
		SQL_SERVER = SqlServer,
		/// <summary>
		/// MySqlServer maps to SqlServer (2), not to MySql (0).
		/// </summary>
		MySqlServer = SqlServer,
		Dbms_Access = Access,
		None = NotDbDbms,
		DbmsPostgreSQL = PostgreSql,
		Dbms_Postgresql = PostgreSql,
		POSTGRES = PostgreSql,
		POSTGRESQL = PostgreSql,
		PostgreSQL = PostgreSql,
		Postgres = PostgreSql,
		ORACLE = Oracle,
		DbDmsTxt = Texto,
		Dbms_Text = Texto,
		TEXT = Texto,
		Text = Texto,
		/// <summary>
		/// OLAP, OfflineCube and SgDataSource_DATABASE_MSOLAP all equal MsOlap (8).
		/// </summary>
		OLAP = MsOlap,
		OfflineCube = MsOlap,
		SgDataSource_DATABASE_MSOLAP = MsOlap
	}
}
