/*
 * Starts the server on a MariaDB database, then on a SQLite file. Each test logs in as the admin,
 * creates a folder through the same action the client sends, and checks that the row landed in
 * that database. Each test builds its database from the project's SQL script, which Schema finds
 * by walking up from the test assembly, and removes it in a finally block. Database and file names
 * include the process id so that concurrent runs on one machine don't collide.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using Finisar.SQLite;
using Minevan.Rentalin.Common.Data;
using MySql.Data.MySqlClient;
using Xunit;

namespace Minevan.Tests.Server
{
	/// <summary>
	/// The server on the other metadata databases it codes: DBVendor=MYSQL on MariaDB (127.0.0.1:3306, user
	/// minevan, scripts/setup.sh) with Minevan.Rentalin.Server/sql/mysql.sql, and DBVendor=SQLITE with Minevan.Rentalin.Server/sql/sqlite.sql.
	/// </summary>
	public class BackEndTests
	{
		/// <summary>A server with other appSettings (the database it is given is made by the test).</summary>
		private class BackEndServer : TestServer
		{
			/// <summary>
			/// Only passes the settings on to TestServer's constructor.
			/// </summary>
			public BackEndServer(IDictionary<string, string> aSettings) : base(aSettings)
			{
			}
		}

		[Fact]
		public void ServerStartsLogsInAndStoresOnMariaDb()
		{
			string lDatabase = "minevan_test_my_" + Process.GetCurrentProcess().Id;
			const string lServer = "Server=127.0.0.1;Port=3306;User Id=minevan;Password=minevan;";
			// Dropping first clears any database already there with the same name.
			RunMySql(lServer, "DROP DATABASE IF EXISTS " + lDatabase + "; CREATE DATABASE " + lDatabase);
			try
			{
				// The schema script runs against the new database, not the server-level connection
				// used above.
				RunMySql(lServer + "Database=" + lDatabase, File.ReadAllText(Schema("mysql.sql")));
				Dictionary<string, string> lSettings = new Dictionary<string, string>();
				lSettings["DBVendor"] = "MYSQL";
				lSettings["DBName"] = lDatabase;
				DataTable lFolders = new DataTable();
				using (BackEndServer lTestServer = new BackEndServer(lSettings))
				{
					SgSessionModel lSession = lTestServer.Login();
					Assert.Equal(TestServer.AdminID, lSession.UserID);
					SgFolderModel lFolder = ClientModels.NewFolder(lTestServer, lSession, "Carpeta en MariaDB", SgFolderType.Report);
					// The folder is read straight from MariaDB over a separate connection,
					// bypassing the server, while the server is still running.
					using (MySqlDataAdapter lAdapter = new MySqlDataAdapter("SELECT name FROM folder WHERE id=" + lFolder.ID, lServer + "Database=" + lDatabase))
						lAdapter.Fill(lFolders);
				}
				Assert.Equal("Carpeta en MariaDB", lFolders.Rows[0][0]);
			}
			finally
			{
				// Runs whether or not the test failed, so no test database is left behind.
				RunMySql(lServer, "DROP DATABASE IF EXISTS " + lDatabase);
			}
		}

		[Fact]
		public void ServerStartsLogsInAndStoresOnSqlite()
		{
			string lFile = Path.Combine(Path.GetTempPath(), "minevan-test-" + Process.GetCurrentProcess().Id + ".db");
			if (File.Exists(lFile))
				File.Delete(lFile);
			try
			{
				// New=True has the provider create the file; the schema script then creates the
				// tables.
				using (SQLiteConnection lConnection = new SQLiteConnection("Data Source=" + lFile + ";Version=3;New=True"))
				{
					lConnection.Open();
					using (SQLiteCommand lCommand = new SQLiteCommand(File.ReadAllText(Schema("sqlite.sql")), lConnection))
						lCommand.ExecuteNonQuery();
				}
				Dictionary<string, string> lSettings = new Dictionary<string, string>();
				lSettings["DBVendor"] = "SQLITE";
				lSettings["DBName"] = lFile;
				DataSet lFolders = new DataSet();
				using (BackEndServer lTestServer = new BackEndServer(lSettings))
				{
					SgSessionModel lSession = lTestServer.Login();
					Assert.Equal(TestServer.AdminID, lSession.UserID);
					SgFolderModel lFolder = ClientModels.NewFolder(lTestServer, lSession, "Carpeta en SQLite", SgFolderType.Report);
					// A second connection without New=True opens the existing file to read the
					// folder back.
					using (SQLiteConnection lConnection = new SQLiteConnection("Data Source=" + lFile + ";Version=3"))
					using (SQLiteDataAdapter lAdapter = new SQLiteDataAdapter("SELECT name FROM folder WHERE id=" + lFolder.ID, lConnection))
						lAdapter.Fill(lFolders);
				}
				Assert.Equal("Carpeta en SQLite", lFolders.Tables[0].Rows[0][0]);
			}
			finally
			{
				// The file is removed even when the test fails.
				if (File.Exists(lFile))
					File.Delete(lFile);
			}
		}

		private static void RunMySql(string aConnectionString, string aSql)
		{
			using (MySqlConnection lConnection = new MySqlConnection(aConnectionString))
			{
				lConnection.Open();
				using (MySqlCommand lCommand = new MySqlCommand(aSql, lConnection))
					lCommand.ExecuteNonQuery();
			}
		}

		/// <summary>A schema file of Minevan.Rentalin.Server/sql, found above the test assembly.</summary>
		private static string Schema(string aName)
		{
			// CodeBase is a URI; LocalPath turns it into a file path, and that file's directory is
			// where the search starts.
			string lDir = Path.GetDirectoryName(new Uri(typeof(BackEndTests).Assembly.CodeBase).LocalPath);
			// Climbs one parent at a time; GetDirectoryName returns null above the root, which
			// ends the loop.
			while (lDir != null && !File.Exists(Path.Combine(lDir, "Minevan.Rentalin.Server", "sql", aName)))
				lDir = Path.GetDirectoryName(lDir);
			if (lDir == null)
				throw new FileNotFoundException("Minevan.Rentalin.Server/sql/" + aName + " not found above the test assembly");
			return Path.Combine(lDir, "Minevan.Rentalin.Server", "sql", aName);
		}
	}
}
