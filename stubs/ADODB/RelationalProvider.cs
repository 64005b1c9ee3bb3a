// Stand-in for the ADODB interop (ADO, COM; not served by any registry): the OLE DB providers behind a
// relational connection are replaced by ADO.NET ones: PostgreSQL -> Npgsql, MySQL -> MySql.Data,
// SQL Server (SQLOLEDB) -> System.Data.SqlClient, Jet text files -> TextProvider.
using System;
using System.Data.Common;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using Npgsql;

namespace ADODB
{
	/// <summary>
	/// Opens the ADO.NET connection matching an OLE DB / ODBC connection string.
	/// </summary>
	internal static class RelationalProvider
	{
		/// <summary>
		/// Opens the database named by aParts (Provider=MSDASQL with the ODBC string in Extended Properties,
		/// a bare ODBC string, or Provider=SQLOLEDB). aProvider is the provider when the string names none.
		/// </summary>
		public static DbConnection Open(ConnectionStringParts aParts, string aProvider, string aUserID, string aPassword, int aTimeout)
		{
			string lProvider = aParts.Get("Provider") ?? aProvider ?? "";
			string lExtended = aParts.Get("Extended Properties") ?? "";
			if (lProvider.StartsWith("Microsoft.Jet", StringComparison.OrdinalIgnoreCase) && lExtended.StartsWith("text", StringComparison.OrdinalIgnoreCase))
				return TextProvider.Open(aParts.Get("Data Source"), lExtended.IndexOf("HDR=YES", StringComparison.OrdinalIgnoreCase) >= 0);
			string lKind = ((aParts.Get("DRIVER") ?? "") + " " + lProvider).ToLowerInvariant();
			string lServer = aParts.Get("SERVER", "HOST", "Data Source") ?? "localhost";
			string lPort = aParts.Get("PORT");
			string lDatabase = aParts.Get("DATABASE", "DB", "Initial Catalog");
			string lUser = aParts.Get("UID", "USER", "User ID", "Username") ?? aUserID ?? "";
			string lPassword = aParts.Get("PWD", "PASSWORD") ?? aPassword ?? "";
			int lTimeout = aTimeout <= 0 ? 15 : Math.Min(aTimeout, 1024);

			DbConnection lConnection;
			if (lKind.Contains("postgres"))
			{
				NpgsqlConnectionStringBuilder lBuilder = new NpgsqlConnectionStringBuilder();
				lBuilder.Host = lServer;
				lBuilder.Port = lPort == null ? 5432 : int.Parse(lPort);
				lBuilder.Database = lDatabase ?? "postgres";
				lBuilder.Username = lUser;
				lBuilder.Password = lPassword;
				lBuilder.Timeout = lTimeout;
				lConnection = new NpgsqlConnection(lBuilder.ConnectionString);
			}
			else if (lKind.Contains("mysql"))
			{
				MySqlConnectionStringBuilder lBuilder = new MySqlConnectionStringBuilder();
				lBuilder.Server = lServer;
				lBuilder.Port = lPort == null ? 3306u : uint.Parse(lPort);
				if (lDatabase != null)
					lBuilder.Database = lDatabase;
				lBuilder.UserID = lUser;
				lBuilder.Password = lPassword;
				lBuilder.ConnectionTimeout = (uint)lTimeout;
				lConnection = new MySqlConnection(lBuilder.ConnectionString);
			}
			else if (lProvider.StartsWith("SQLOLEDB", StringComparison.OrdinalIgnoreCase))
			{
				SqlConnectionStringBuilder lBuilder = new SqlConnectionStringBuilder();
				lBuilder.DataSource = lServer;
				if (lDatabase != null)
					lBuilder.InitialCatalog = lDatabase;
				if (aParts.Get("Integrated Security", "Trusted_Connection") != null)
					lBuilder.IntegratedSecurity = true;
				else
				{
					lBuilder.UserID = lUser;
					lBuilder.Password = lPassword;
				}
				lBuilder.ConnectTimeout = lTimeout;
				lConnection = new SqlConnection(lBuilder.ConnectionString);
			}
			else
				throw new NotSupportedException("ADODB: no data provider on this system for '" + lProvider + " " + aParts.Get("DRIVER") + "'.");
			lConnection.Open();
			return lConnection;
		}

		/// <summary>The query listing the databases of a server, as a CATALOG_NAME column.</summary>
		public static string CatalogQuery(DbConnection aConnection)
		{
			if (aConnection is NpgsqlConnection)
				return "SELECT datname AS \"CATALOG_NAME\" FROM pg_database WHERE NOT datistemplate ORDER BY datname";
			if (aConnection is MySqlConnection)
				return "SELECT SCHEMA_NAME AS CATALOG_NAME FROM information_schema.SCHEMATA ORDER BY SCHEMA_NAME";
			return "SELECT name AS CATALOG_NAME FROM master.dbo.sysdatabases ORDER BY name";
		}
	}
}
