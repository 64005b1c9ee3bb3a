/*
 * Drives the client's data source and repository dialogs from end to end, then checks the rows the
 * server stored. Each test prepares a folder or stored model directly on the server and calls
 * RunJob, which starts a fresh client in its own AppDomain on an STA thread. Once the main form is
 * shown, it runs the named static method of DataSourceRepositoryJobs through reflection. A job
 * queues form handlers with Expect and message-box answers with Answer, then clicks a tree's
 * context menu; DataSourceRepositoryDialogs polls the open forms on a UI timer and hands each
 * dialog to its handler. The job's log comes back through a MarshalByRefObject runner, RunJob
 * fails on any "error|" line, and Row finds the stored record by its suffixed name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Crownwood.Magic.Collections;
using Crownwood.Magic.Menus;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Tests.Server;
using Xunit;

namespace Minevan.Tests.Client
{
	/// <summary>
	/// Data sources and repositories through the client's own trees, actions and forms:
	/// the client runs in its own AppDomain against the test server, a job clicks the tree's context menu and
	/// fills the wizard or properties dialog it opens, as a user would. Connection tests and catalog lists reach
	/// the PostgreSQL and MariaDB of scripts/setup.sh (127.0.0.1, minevan/minevan) through the ADODB stand-in.
	/// The data source and repository jobs are gated on the edition, which each job sets by its own call.
	/// </summary>
	[Collection(TestServer.Collection)]
	public class DataSourceRepositoryTests
	{
		/// <summary>
		/// The shared fixture of the TestServer collection: one server for every test class in that
		/// collection.
		/// </summary>
		private readonly TestServer mServer;
		private readonly SgSessionModel mSession;
		/// <summary>
		/// Computed per instance, and xUnit builds a new instance for each test, so every name a
		/// test stores ends in its own tick count. "Fuentes" + " 123" gives "Fuentes 123"; file
		/// names use the trimmed form "123".
		/// </summary>
		private readonly string mSuffix = " " + DateTime.Now.Ticks;

		public DataSourceRepositoryTests(TestServer aServer)
		{
			mServer = aServer;
			// The session for direct server calls (folders, stored models); the client logs in by
			// itself inside its own domain.
			mSession = aServer.Login();
		}

		#region Data sources

		[Fact]
		public void NewRelationalDataSourceOnPostgreSql()
		{
			// Created before the client starts, so the client's main model already holds the
			// folder when the job looks it up by ID.
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Fuentes" + mSuffix, SgFolderType.DataSource);
			// The arguments become the job's aArgs in this order: folder ID, data source name,
			// database name.
			string[] lLog = RunJob("NewPostgreSqlDataSource", lFolder.ID.ToString(), "Carpetas" + mSuffix, mServer.DatabaseName);

			DataRow lRow = Row("datasource", "Carpetas" + mSuffix, lLog);
			Assert.Equal(lFolder.ID, (int)lRow["folderid"]);
			Assert.Equal(SgDataSourceDbDbms.PostgreSql, Parse<SgDataSourceDbDbms>(lRow["dbdbms"]));
			Assert.Equal(SgDataSourceDbType.RDbms, Parse<SgDataSourceDbType>(lRow["dbtype"]));
			Assert.Equal(mServer.DatabaseName, lRow["dbname"]);
			Assert.Equal("SELECT id, name FROM folder", lRow["cscommandtext"]);
			// The wizard's connection string must name the chosen database as DATABASE=.
			Assert.Contains("DATABASE=" + mServer.DatabaseName, (string)lRow["csconnectionstring"]);
		}

		[Fact]
		public void NewOlapCubeDataSource()
		{
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Cubos" + mSuffix, SgFolderType.DataSource);
			// Built before the job, so the wizard's Conectarse finds a real cube file.
			string lCube = BuildLocalCube("Ventas");
			string[] lLog = RunJob("NewOlapCubeDataSource", lFolder.ID.ToString(), "Olap" + mSuffix, lCube);

			DataRow lRow = Row("datasource", "Olap" + mSuffix, lLog);
			Assert.Equal(SgDataSourceDbType.OLAP, Parse<SgDataSourceDbType>(lRow["dbtype"]));
			// The cube file's path, with its '\' separators, is what the "Servidor:" field stores.
			Assert.Equal(lCube, lRow["dbipaddress"]);
			Assert.Equal("Ventas", lRow["dbcatalog"]);
			// Separators are turned back to '/' so that Path can split the name:
			// "\tmp\minevan-cube123-Ventas.cub" becomes "/tmp/minevan-cube123-Ventas.cub", giving
			// "minevan-cube123-Ventas".
			Assert.Equal(Path.GetFileNameWithoutExtension(lCube.Replace('\\', '/')), lRow["dbname"]);

			// renamed in its properties, it stays a cube of an OLAP server
			lLog = RunJob("RenameDataSource", lRow["id"].ToString(), "OlapNuevo" + mSuffix);
			Assert.Equal(SgDataSourceDbType.OLAP, Parse<SgDataSourceDbType>(Row("datasource", "OlapNuevo" + mSuffix, lLog)["dbtype"]));
		}

		[Fact]
		public void NewOfflineCubeDataSource()
		{
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Cubos" + mSuffix, SgFolderType.DataSource);
			string lCube = BuildLocalCube("Compras");
			string[] lLog = RunJob("NewOfflineCubeDataSource", lFolder.ID.ToString(), "Offline" + mSuffix, lCube);

			DataRow lRow = Row("datasource", "Offline" + mSuffix, lLog);
			Assert.Equal(SgDataSourceDbType.OlapCube, Parse<SgDataSourceDbType>(lRow["dbtype"]));
			// Concatenating the two columns accepts the cube name in either one.
			Assert.Contains("Compras", (string)lRow["csdatamember"] + (string)lRow["dbcatalog"]);
			Assert.Contains(Path.GetFileName(lCube.Replace('\\', '/')), (string)lRow["csconnectionstring"]);
		}

		[Fact]
		public void NewTextFileDataSource()
		{
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Textos" + mSuffix, SgFolderType.DataSource);
			// The test folder holds ventas.csv; the wizard receives the file's path with '\'
			// separators.
			string lDirectory = SalesTextFolder("minevan-texto");
			// The file as the wizard holds it on Windows; its query preview reads the file (the wizard needs it to finish)
			string[] lLog = RunJob("NewTextDataSource", lFolder.ID.ToString(), "Texto" + mSuffix, lDirectory.Replace('/', '\\') + "\\ventas.csv");

			DataRow lRow = Row("datasource", "Texto" + mSuffix, lLog);
			Assert.Equal(SgDataSourceDbDbms.Text, Parse<SgDataSourceDbDbms>(lRow["dbdbms"]));
			Assert.Equal("SELECT id, monto FROM ventas.csv", lRow["cscommandtext"]);
			Assert.Contains("text;HDR=YES", (string)lRow["csconnectionstring"]);
		}

		[Fact]
		public void NewTextFileDataSourceChosenWithBuscar()
		{
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Textos" + mSuffix, SgFolderType.DataSource);
			string lDirectory = SalesTextFolder("minevan-buscar");
			// the file dialog of this system answers the path with '/'
			string[] lLog = RunJob("NewTextDataSource", lFolder.ID.ToString(), "Buscado" + mSuffix, Path.Combine(lDirectory, "ventas.csv"), "Buscar");

			DataRow lRow = Row("datasource", "Buscado" + mSuffix, lLog);
			// The folder is stored with a trailing '/' and the file name is stored on its own.
			Assert.Equal(lDirectory + "/", lRow["dbname"]);
			Assert.Equal("ventas.csv", lRow["dbcatalog"]);
		}

		[Fact]
		public void DataSourcePropertiesChangeTheConnectionToMariaDb()
		{
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Fuentes" + mSuffix, SgFolderType.DataSource);
			// Stored through the server action rather than the wizard, so only the properties job
			// exercises the client.
			SgDataSourceModel lSource = StoredPostgreSqlDataSource(lFolder.ID, "Antes" + mSuffix);
			string[] lLog = RunJob("ChangeDataSourceConnection", lSource.ID.ToString(), "Despues" + mSuffix);

			DataRow lRow = Row("datasource", "Despues" + mSuffix, lLog);
			// Same ID: the properties dialog edits the row in place rather than creating a new
			// one.
			Assert.Equal(lSource.ID, (int)lRow["id"]);
			Assert.Equal(SgDataSourceDbDbms.MySql, Parse<SgDataSourceDbDbms>(lRow["dbdbms"]));
			Assert.Equal("information_schema", lRow["dbname"]);
			Assert.Equal("SELECT SCHEMA_NAME FROM SCHEMATA", lRow["cscommandtext"]);
		}

		[Fact]
		public void DeleteDataSource()
		{
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Fuentes" + mSuffix, SgFolderType.DataSource);
			SgDataSourceModel lSource = StoredPostgreSqlDataSource(lFolder.ID, "Borrar" + mSuffix);
			string[] lLog = RunJob("DeleteDataSource", lSource.ID.ToString());

			// The confirmation text, logged by AnswerMessageBox; the job queued Yes for it.
			Assert.Contains("msg|¿Está seguro de que desea eliminar \"Borrar" + mSuffix + "\"?", lLog);
			Assert.Equal(0, mServer.Query("SELECT id FROM datasource WHERE id=" + lSource.ID).Rows.Count);
		}

		[Fact]
		public void DataSourceWizardRefusesAFailedConnection()
		{
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Fuentes" + mSuffix, SgFolderType.DataSource);
			string[] lLog = RunJob("FailedDataSourceConnection", lFolder.ID.ToString(), "Fallida" + mSuffix, mServer.DatabaseName);

			// The wizard's refusal of the failed connection is logged as a message box.
			Assert.Contains("msg|Datos de la fuente incorrectos", lLog);
			Assert.Contains(lLog, delegate(string aLine) { return aLine.StartsWith("msg|") && aLine.Contains("Vista preliminar"); });
			// Nothing is stored under the name once the wizard is cancelled.
			Assert.Equal(0, mServer.Query("SELECT id FROM datasource WHERE name='Fallida" + mSuffix + "'").Rows.Count);
		}

		#endregion

		#region Repositories

		[Fact]
		public void NewPostgreSqlRepository()
		{
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Repositorios" + mSuffix, SgFolderType.Repository);
			string[] lLog = RunJob("NewPostgreSqlRepository", lFolder.ID.ToString(), "Almacen" + mSuffix, mServer.DatabaseName);

			DataRow lRow = Row("repository", "Almacen" + mSuffix, lLog);
			Assert.Equal(lFolder.ID, (int)lRow["folderid"]);
			// The repository's type column holds the DBMS enum name.
			Assert.Equal(SgDataSourceDbDbms.PostgreSql, Parse<SgDataSourceDbDbms>(lRow["type"]));
			Assert.Equal("127.0.0.1", lRow["server"]);
			// The port column holds text, so the comparison uses "5432", not a number.
			Assert.Equal("5432", lRow["port"]);
			Assert.Equal(mServer.DatabaseName, lRow["dbname"]);
			Assert.Equal("minevan", lRow["username"]);
		}

		[Fact]
		public void NewMySqlRepositoryListsTheMariaDbCatalogs()
		{
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Repositorios" + mSuffix, SgFolderType.Repository);
			string[] lLog = RunJob("NewMySqlRepository", lFolder.ID.ToString(), "Mysql" + mSuffix);

			DataRow lRow = Row("repository", "Mysql" + mSuffix, lLog);
			Assert.Equal(SgDataSourceDbDbms.MySql, Parse<SgDataSourceDbDbms>(lRow["type"]));
			Assert.Equal("information_schema", lRow["dbname"]);
			Assert.Equal("3306", lRow["port"]);
		}

		[Fact]
		public void NewInformixRepository()
		{
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Repositorios" + mSuffix, SgFolderType.Repository);
			string[] lLog = RunJob("NewInformixRepository", lFolder.ID.ToString(), "Informix" + mSuffix);

			DataRow lRow = Row("repository", "Informix" + mSuffix, lLog);
			Assert.Equal(SgDataSourceDbDbms.Informix, Parse<SgDataSourceDbDbms>(lRow["type"]));
			// Informix stores the instance and the address together as "instance;address".
			Assert.Equal("ids_local;127.0.0.1", lRow["server"]);
			Assert.Equal("9088", lRow["port"]);
			Assert.Equal("ventas", lRow["dbname"]);
		}

		[Fact]
		public void NewTextRepository()
		{
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Repositorios" + mSuffix, SgFolderType.Repository);
			string lFile = Path.Combine(Path.GetTempPath(), "ventas" + mSuffix.Trim() + ".csv");
			// A '|'-delimited file with a header and one row, matching the delimiter the job
			// chooses.
			File.WriteAllText(lFile, "id|nombre\n1|uno\n");
			string[] lLog = RunJob("NewTextRepository", lFolder.ID.ToString(), "Texto" + mSuffix, lFile);

			DataRow lRow = Row("repository", "Texto" + mSuffix, lLog);
			Assert.Equal(SgDataSourceDbDbms.Texto, Parse<SgDataSourceDbDbms>(lRow["type"]));
			// The directory with '/' appended, ';', then the file name, e.g.
			// "/tmp/;ventas123.csv".
			Assert.Equal(Path.GetDirectoryName(lFile) + "/;" + Path.GetFileName(lFile), lRow["dbname"]);
			// The username column holds the delimiter settings: the "Propio" kind, the '|'
			// character and the header flag.
			Assert.Equal("Propio;|;TRUE", lRow["username"]);
		}

		[Fact]
		public void RepositoryProperties()
		{
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Repositorios" + mSuffix, SgFolderType.Repository);
			SgRepositoryModel lRepository = StoredPostgreSqlRepository(lFolder.ID, "Viejo" + mSuffix);
			string[] lLog = RunJob("RepositoryProperties", lRepository.ID.ToString(), "Nuevo" + mSuffix);

			DataRow lRow = Row("repository", "Nuevo" + mSuffix, lLog);
			Assert.Equal(lRepository.ID, (int)lRow["id"]);
			Assert.Equal("Descripción nueva", lRow["description"]);
			Assert.Equal("localhost", lRow["server"]);
		}

		[Fact]
		public void MySqlRepositoryPropertiesKeepTheStoredDatabase()
		{
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Repositorios" + mSuffix, SgFolderType.Repository);
			// The MySQL repository is stored on the "mysql" database; both property runs must keep
			// it, as the job re-saves twice.
			SgRepositoryModel lRepository = StoredRepository(lFolder.ID, "Mysql" + mSuffix, SgDataSourceDbDbms.MySql, "3306", "mysql");
			string[] lLog = RunJob("MySqlRepositoryProperties", lRepository.ID.ToString(), "Renombrado" + mSuffix);

			DataRow lRow = Row("repository", "Renombrado" + mSuffix, lLog);
			Assert.Equal("mysql", lRow["dbname"]);
		}

		[Fact]
		public void DeleteRepository()
		{
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Repositorios" + mSuffix, SgFolderType.Repository);
			SgRepositoryModel lRepository = StoredPostgreSqlRepository(lFolder.ID, "Borrar" + mSuffix);
			string[] lLog = RunJob("DeleteRepository", lRepository.ID.ToString());

			// Only the start of the confirmation is compared; the full text is checked in
			// DeleteDataSource.
			Assert.Contains(lLog, delegate(string aLine) { return aLine.StartsWith("msg|¿Está seguro de que desea eliminar"); });
			Assert.Equal(0, mServer.Query("SELECT id FROM repository WHERE id=" + lRepository.ID).Rows.Count);
		}

		[Fact]
		public void RepositoryWizardChecksItsFields()
		{
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Repositorios" + mSuffix, SgFolderType.Repository);
			string[] lLog = RunJob("RepositoryWizardChecks", lFolder.ID.ToString(), "Incompleto" + mSuffix);

			// The empty-name refusal, then the failed connection test, then the missing database
			// on Finish, each logged as a message.
			Assert.Contains(lLog, delegate(string aLine) { return aLine.StartsWith("msg|") && aLine.Contains("Nombre es obligatorio"); });
			Assert.Contains("msg|Datos incorrectos", lLog);
			Assert.Contains(lLog, delegate(string aLine) { return aLine.StartsWith("msg|") && aLine.Contains("Base de Datos es obligatorio"); });
			Assert.Equal(0, mServer.Query("SELECT id FROM repository WHERE name='Incompleto" + mSuffix + "'").Rows.Count);
		}

		#endregion

		#region Helpers

		/// <summary>The row of aTable named aName (the job's log in the failure message).</summary>
		private DataRow Row(string aTable, string aName, string[] aLog)
		{
			DataTable lRows = mServer.Query("SELECT * FROM " + aTable + " WHERE name='" + aName + "'");
			// Exactly one row is required; a missing row reports the whole client log, which holds
			// the wizard's message boxes.
			Assert.True(lRows.Rows.Count == 1, aTable + " '" + aName + "' not stored; client log:\n" + string.Join("\n", aLog));
			return lRows.Rows[0];
		}

		/// <summary>An enum stored by name (any of its spellings).</summary>
		private static T Parse<T>(object aValue)
		{
			// Enum.Parse also accepts a numeric string as that value; an unknown name throws
			// ArgumentException and fails the test.
			return (T)Enum.Parse(typeof(T), (string)aValue);
		}

		/// <summary>
		/// A local cube file with one cube, built through the ADODB stand-in as the server builds cubes; its path is
		/// written as the client's users write it, with '\' (the fields refuse '/'; MONO_IOMAP maps it).
		/// </summary>
		private string BuildLocalCube(string aCubeName)
		{
			// Slashes become '\', as a user types the path, so the client's fields accept it.
			string lFile = Path.Combine(Path.GetTempPath(), "minevan-cube" + mSuffix.Trim() + "-" + aCubeName + ".cub").Replace('/', '\\');
			ADODB.Connection lConnection = new ADODB.Connection();
			// Opening with CREATECUBE writes the cube file: one dimension with an all-level and a
			// year level, and one SUM measure.
			lConnection.Open("Provider=MSOLAP;LOCATION=" + lFile + ";CREATECUBE=CREATE CUBE [" + aCubeName + "] (DIMENSION [Tiempo], LEVEL [Todo] TYPE ALL, LEVEL [Anio], MEASURE [Monto] FUNCTION SUM)", "", "", -1);
			lConnection.Close();
			return lFile;
		}

		/// <summary>A data source on the server's own database, stored as the wizard stores one.</summary>
		private SgDataSourceModel StoredPostgreSqlDataSource(int aFolderID, string aName)
		{
			// ID 0 for a new model; the server assigns the real ID on insert.
			SgDataSourceModel lSource = new SgDataSourceModel(0);
			ClientModels.Stamp(lSource, mSession);
			lSource.FolderID = aFolderID;
			lSource.Name = aName;
			lSource.Description = "";
			lSource.DbType = SgDataSourceDbType.RDbms;
			lSource.DbDbms = SgDataSourceDbDbms.PostgreSql;
			lSource.DbIPAddress = "127.0.0.1";
			lSource.DbPort = 5432;
			lSource.DbName = mServer.DatabaseName;
			lSource.DbCatalog = "";
			lSource.DbUserName = "minevan";
			lSource.DbUserPassword = "minevan";
			lSource.DbPassword = "";
			lSource.CsCommandText = "SELECT id, name FROM folder";
			lSource.CsDataMember = "";
			lSource.CsConnectionString = "DRIVER={PostgreSQL};SERVER=127.0.0.1;PORT=5432;DATABASE=" + mServer.DatabaseName + ";UID=minevan;PWD=minevan";
			lSource.CsProvider = "PostgreSQL";
			// Rebuilt from the XML the server returns, so the model carries its stored ID.
			return new SgDataSourceModel(mServer.Execute(mSession.ID, SgActionName.InsertDataSource, lSource).DocumentElement, null);
		}

		/// <summary>A new folder under the temp path holding ventas.csv (id, monto: two rows), for the Jet text driver.</summary>
		private string SalesTextFolder(string aName)
		{
			string lDirectory = Path.Combine(Path.GetTempPath(), aName + mSuffix.Trim());
			Directory.CreateDirectory(lDirectory);
			// Header "id,monto" and two data rows, comma-delimited as NewTextDataSource declares.
			File.WriteAllText(Path.Combine(lDirectory, "ventas.csv"), "id,monto\n1,10\n2,20\n");
			return lDirectory;
		}

		/// <summary>A PostgreSQL repository on the test server's database, stored as the wizard stores one.</summary>
		private SgRepositoryModel StoredPostgreSqlRepository(int aFolderID, string aName)
		{
			return StoredRepository(aFolderID, aName, SgDataSourceDbDbms.PostgreSql, "5432", mServer.DatabaseName);
		}

		/// <summary>A repository (MySQL: on the MariaDB of setup.sh), stored as the wizard stores one.</summary>
		private SgRepositoryModel StoredRepository(int aFolderID, string aName, SgDataSourceDbDbms aType, string aPort, string aDbName)
		{
			SgRepositoryModel lRepository = new SgRepositoryModel(0);
			ClientModels.Stamp(lRepository, mSession);
			lRepository.FolderID = aFolderID;
			lRepository.Name = aName;
			lRepository.Description = "";
			lRepository.Type = aType;
			lRepository.Server = "127.0.0.1";
			lRepository.Port = aPort;
			lRepository.DbName = aDbName;
			lRepository.UserName = "minevan";
			lRepository.UserPassword = "minevan";
			lRepository.Timeout = 30;
			return new SgRepositoryModel(mServer.Execute(mSession.ID, SgActionName.REPOSITORY_NEW, lRepository).DocumentElement, null);
		}

		/// <summary>
		/// Starts the client against the test server in its own AppDomain and runs one job of
		/// DataSourceRepositoryJobs in it once the main form is shown; returns the job's log.
		/// </summary>
		private string[] RunJob(string aJob, params string[] aArgs)
		{
			// A separate folder per job and test for the client's log, cube, index and image
			// paths.
			string lFolder = Path.Combine(Path.GetTempPath(), "minevan-client-" + aJob + mSuffix.Trim());
			AppDomainSetup lSetup = new AppDomainSetup();
			// The test assembly's own directory, so the new domain loads the same client and test
			// assemblies.
			lSetup.ApplicationBase = Path.GetDirectoryName(new Uri(typeof(DataSourceRepositoryTests).Assembly.CodeBase).LocalPath);
			lSetup.ConfigurationFile = WriteConfig(lFolder);
			// A fresh domain per job, so the static fields of DataSourceRepositoryClient and
			// DataSourceRepositoryDialogs start empty each run.
			AppDomain lDomain = AppDomain.CreateDomain("client-" + aJob, null, lSetup);
			try
			{
				// The runner lives in the new domain; this is a proxy, so Run executes there and
				// its string[] result is copied back.
				DataSourceRepositoryRunner lRunner = (DataSourceRepositoryRunner)lDomain.CreateInstanceAndUnwrap(
					typeof(DataSourceRepositoryRunner).Assembly.FullName, typeof(DataSourceRepositoryRunner).FullName);
				string[] lLog = null;
				Thread lThread = new Thread(delegate() { lLog = lRunner.Run(aJob, aArgs); });
				// Windows Forms and the COM-based ADODB calls need a single-threaded apartment.
				lThread.SetApartmentState(ApartmentState.STA);
				// A background thread, so a job that never ends cannot keep the test process
				// alive.
				lThread.IsBackground = true;
				lThread.Start();
				Assert.True(lThread.Join(TimeSpan.FromMinutes(3)), "the job " + aJob + " did not end");
				// Log stays null when the client ends before its Shown handler runs.
				Assert.True(lLog != null, "the client stopped before its main form");
				// Any "error|" line fails the test: a job exception, an unshown expected dialog,
				// or a form left open.
				Assert.DoesNotContain(lLog, delegate(string aLine) { return aLine.StartsWith("error|"); });
				return lLog;
			}
			finally
			{
				// not unloaded: Mono may still run thread-pool work of an unloaded domain and abort
			}
		}

		/// <summary>The client's appSettings (as its App.config) with the server's port and folders under aFolder.</summary>
		private string WriteConfig(string aFolder)
		{
			// The folders must exist before the client starts, since its settings point at them.
			foreach (string lName in new string[] { "log", "cubes", "cubesdata", "index", "images" })
				Directory.CreateDirectory(Path.Combine(aFolder, lName));
			string[,] lSettings = {
				{ "LogPath", Path.Combine(aFolder, "log") }, { "LogLevel", "4" }, { "DataPath", aFolder }, { "Protocol", "TCP" },
				{ "IPAddress", "127.0.0.1" }, { "Port", mServer.TcpPort.ToString() }, { "WorkingOffline", "False" },
				{ "UpdateInterval", "10" }, { "MaximumFileDownloads", "2" }, { "CubesDir", Path.Combine(aFolder, "cubes") },
				{ "CubesDataDir", Path.Combine(aFolder, "cubesdata") }, { "IndexDir", Path.Combine(aFolder, "index") },
				{ "ImagesPath", Path.Combine(aFolder, "images") }, { "Minevan", "false" }, { "FirstTimeExecuted", "false" } };
			XmlDocument lDocument = new XmlDocument();
			lDocument.LoadXml("<configuration><appSettings/></configuration>");
			// Each row becomes <add key= value=/> under appSettings, the root element's only
			// child.
			for (int i = 0; i < lSettings.GetLength(0); i++)
			{
				XmlElement lAdd = lDocument.CreateElement("add");
				lAdd.SetAttribute("key", lSettings[i, 0]);
				lAdd.SetAttribute("value", lSettings[i, 1]);
				lDocument.DocumentElement.FirstChild.AppendChild(lAdd);
			}
			// Named as the client executable's config file; the domain setup reads it from this
			// path.
			string lPath = Path.Combine(aFolder, "Minevan.Rentalin.Client.exe.config");
			lDocument.Save(lPath);
			return lPath;
		}

		#endregion
	}

	/// <summary>Runs the client and one job in the AppDomain it is created in.</summary>
	public class DataSourceRepositoryRunner : MarshalByRefObject
	{
		public string[] Run(string aJob, string[] aArgs)
		{
			// Static, because the client is built inside the framework's start-up; they must be
			// set before construction, as the Shown handler reads them.
			DataSourceRepositoryClient.Job = aJob;
			DataSourceRepositoryClient.Args = aArgs;
			new DataSourceRepositoryClient();
			// The log is set only at the end of the Shown handler, so null here means the job
			// never ran.
			return DataSourceRepositoryClient.Log == null ? null : DataSourceRepositoryClient.Log.ToArray();
		}
	}

	/// <summary>The client whose main form, once shown, runs the job with the full edition and closes.</summary>
	public class DataSourceRepositoryClient : SgClApplication
	{
		public static string Job;
		public static string[] Args;
		public static List<string> Log;

		public override string Name
		{
			get { return "Minevan.Rentalin.Client.Tests"; }
		}

		public override SgClSplashForm GetSplashForm()
		{
			return new SgClSplashForm();
		}

		protected override SgClMainForm GetMainForm()
		{
			SgClMainForm lForm = new SgClMainForm();
			// Runs on the UI thread once the main form is visible, so the trees and menus exist
			// before the job clicks them.
			lForm.Shown += delegate(object aSender, EventArgs aEvent)
			{
				List<string> lLog = new List<string>();
				try
				{
					// The edition gate of the data source and repository actions: the test's own call.
					typeof(SgClApplication).GetField("mEdition", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, SgEdition.Professional);
					// Started before the job, so the timer is already ticking when the job's click
					// opens a modal dialog.
					DataSourceRepositoryDialogs.Start(lForm, lLog);
					// Job must name a public static method taking (SgClMainForm, string[]); Invoke
					// wraps what it throws in a TargetInvocationException, which is why the catch
					// logs the inner exception.
					typeof(DataSourceRepositoryJobs).GetMethod(Job).Invoke(null, new object[] { lForm, Args });
				}
				catch (Exception lException)
				{
					lLog.Add("error|" + (lException.InnerException ?? lException));
				}
				finally
				{
					// Appends one error line for each expected dialog that never showed.
					lLog.AddRange(DataSourceRepositoryDialogs.Stop());
				}
				// Set before closing the form, so the runner finds it once the client returns.
				Log = lLog;
				lForm.Close();
			};
			return lForm;
		}
	}

	/// <summary>
	/// Answers the dialogs a job opens, from a timer of the UI thread (it ticks inside their modal loops):
	/// each expected form is handed to its handler once shown; message boxes are logged ("msg|text") and
	/// answered with the next queued answer (OK when none).
	/// </summary>
	public static class DataSourceRepositoryDialogs
	{
		/// <summary>
		/// A Windows Forms timer ticks on the UI thread, and keeps ticking inside the modal loops
		/// of the dialogs a job opens.
		/// </summary>
		private static System.Windows.Forms.Timer mTimer;
		private static Form mMainForm;
		private static List<string> mLog;
		/// <summary>
		/// First in, first out: only the head handler is compared with open forms, so dialogs must
		/// appear in the order of the Expect calls.
		/// </summary>
		private static readonly Queue<KeyValuePair<Type, Action<Form>>> mHandlers = new Queue<KeyValuePair<Type, Action<Form>>>();
		/// <summary>
		/// Consumed one per message box in the order the boxes appear; once empty, boxes get OK.
		/// </summary>
		private static readonly Queue<DialogResult> mAnswers = new Queue<DialogResult>();
		/// <summary>
		/// Forms already dispatched; a dialog stays visible over many ticks but is handed on only
		/// once.
		/// </summary>
		private static readonly List<Form> mSeen = new List<Form>();

		public static void Start(Form aMainForm, List<string> aLog)
		{
			mMainForm = aMainForm;
			mLog = aLog;
			mTimer = new System.Windows.Forms.Timer();
			// Polls every 100 ms.
			mTimer.Interval = 100;
			mTimer.Tick += ProcessTick;
			mTimer.Start();
		}

		/// <summary>Stops answering; returns the expected dialogs that never showed.</summary>
		public static List<string> Stop()
		{
			mTimer.Stop();
			List<string> lMissed = new List<string>();
			foreach (KeyValuePair<Type, Action<Form>> lHandler in mHandlers)
				lMissed.Add("error|" + lHandler.Key.Name + " was not shown");
			// Cleared so that a later Start begins with no stale handlers or answers.
			mHandlers.Clear();
			mAnswers.Clear();
			return lMissed;
		}

		/// <summary>Hands the next form of type T that shows to aHandler.</summary>
		public static void Expect<T>(Action<T> aHandler) where T : Form
		{
			mHandlers.Enqueue(new KeyValuePair<Type, Action<Form>>(typeof(T), delegate(Form aForm) { aHandler((T)aForm); }));
		}

		/// <summary>Answers the next message box with aAnswer.</summary>
		public static void Answer(DialogResult aAnswer)
		{
			mAnswers.Enqueue(aAnswer);
		}

		private static void ProcessTick(object aSender, EventArgs aEvent)
		{
			List<Form> lForms = new List<Form>();
			// Copied first, because handlers open and close forms, which changes OpenForms during
			// the walk.
			foreach (Form lForm in Application.OpenForms)
				lForms.Add(lForm);
			foreach (Form lForm in lForms)
			{
				if (lForm == mMainForm || !lForm.Visible || mSeen.Contains(lForm))
					continue;
				// Mono's message box class; it is matched by name, since the type is not public.
				if (lForm.GetType().Name == "MessageBoxForm")
				{
					mSeen.Add(lForm);
					Form lBox = lForm;
					// Posted to the main form's queue and answered outside the tick, as with the
					// handlers below.
					mMainForm.BeginInvoke((MethodInvoker)delegate() { AnswerMessageBox(lBox); });
				}
				else if (mHandlers.Count > 0 && mHandlers.Peek().Key.IsInstanceOfType(lForm))
				{
					mSeen.Add(lForm);
					Action<Form> lHandler = mHandlers.Dequeue().Value;
					Form lShown = lForm;
					// run from the message queue, not from the tick: Mono does not tick a timer whose Tick is
					// still running, and the handler may open nested dialogs
					mMainForm.BeginInvoke((MethodInvoker)delegate()
					{
						try
						{
							lHandler(lShown);
							// A handler must close its form itself, through OK, Finish or Cancel;
							// one still visible is logged and closed.
							if (lShown.Visible)
							{
								mLog.Add("error|" + lShown.GetType().Name + " was left open");
								lShown.Close();
							}
						}
						catch (Exception lException)
						{
							// A failing assertion inside a handler lands here, is logged, and the
							// form is closed so the job can go on.
							mLog.Add("error|" + lShown.GetType().Name + ": " + lException);
							lShown.Close();
						}
					});
				}
			}
		}

		private static void AnswerMessageBox(Form aForm)
		{
			// The text comes from the box's private msgbox_text field and is logged as "msg|text".
			mLog.Add("msg|" + aForm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(aForm));
			DialogResult lAnswer = mAnswers.Count > 0 ? mAnswers.Dequeue() : DialogResult.OK;
			// Mono's message box keeps its buttons in the order of MessageBoxButtons, without DialogResults
			MessageBoxButtons lKind = (MessageBoxButtons)aForm.GetType().GetField("msgbox_buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(aForm);
			Button[] lButtons = (Button[])aForm.GetType().GetField("buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(aForm);
			DialogResult[] lOrder;
			switch (lKind)
			{
				case MessageBoxButtons.OKCancel: lOrder = new DialogResult[] { DialogResult.OK, DialogResult.Cancel }; break;
				case MessageBoxButtons.YesNo: lOrder = new DialogResult[] { DialogResult.Yes, DialogResult.No }; break;
				case MessageBoxButtons.YesNoCancel: lOrder = new DialogResult[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
				default: lOrder = new DialogResult[] { DialogResult.OK }; break;
			}
			// For YesNo with Yes queued, the index is 0, so the first button is clicked; an answer
			// the box does not offer, such as OK on YesNo, gives -1 and the box is closed instead.
			int lIndex = Array.IndexOf(lOrder, lAnswer);
			if (lIndex >= 0 && lIndex < lButtons.Length && lButtons[lIndex] != null)
				lButtons[lIndex].PerformClick();
			else
				aForm.Close();
		}

		#region Form helpers

		/// <summary>Clicks an enabled button as the user does.</summary>
		public static void Click(Button aButton)
		{
			// Fails the test rather than clicking a disabled or hidden button, which a user could
			// not do.
			Assert.True(aButton.Enabled && aButton.Visible, "button '" + aButton.Text + "' cannot be clicked");
			aButton.PerformClick();
		}

		/// <summary>The button with aText under aRoot (on the page shown).</summary>
		public static Button Button(Control aRoot, string aText)
		{
			// The first visible button with exactly this text, searched depth-first.
			Button lButton = Find<Button>(aRoot, delegate(Button aButton) { return aButton.Text == aText && aButton.Visible; });
			Assert.True(lButton != null, "no button '" + aText + "'");
			return lButton;
		}

		/// <summary>The field to the right of the label (or radio button) aLabel (on the page shown).</summary>
		public static T Field<T>(Control aRoot, string aLabel) where T : Control
		{
			// The exact text, colon included, on a visible label or radio button.
			Control lLabel = Find<Control>(aRoot, delegate(Control aCandidate) { return (aCandidate is Label || aCandidate is RadioButton) && aCandidate.Text == aLabel && aCandidate.Visible; });
			Assert.True(lLabel != null, "no label '" + aLabel + "'");
			T lField = null;
			foreach (Control lControl in lLabel.Parent.Controls)
			{
				T lCandidate = lControl as T;
				// A candidate must be a sibling at the same Top to the right of the label, and the
				// nearest one wins. Labels and every ButtonBase are skipped: for "Servidor:" at
				// Left 8, the text box at 128 is chosen over a button further right.
				if (lCandidate != null && !(lControl is Label) && !(lControl is ButtonBase) && lControl.Top == lLabel.Top && lControl.Left > lLabel.Left
					&& (lField == null || lControl.Left < lField.Left))
					lField = lCandidate;
			}
			Assert.True(lField != null, "no field next to '" + aLabel + "'");
			return lField;
		}

		/// <summary>Types aText in the text box next to aLabel.</summary>
		public static void Type(Control aRoot, string aLabel, string aText)
		{
			// Sets Text directly, with no key events; TextBoxBase covers both text boxes and text
			// areas.
			Field<TextBoxBase>(aRoot, aLabel).Text = aText;
		}

		/// <summary>Checks the check box or radio button aText.</summary>
		public static void Check(Control aRoot, string aText)
		{
			// The first visible control with this exact text, of any kind; the assertion rejects
			// anything other than a check box or radio button.
			Control lBox = Find<Control>(aRoot, delegate(Control aCandidate) { return aCandidate.Text == aText && aCandidate.Visible; });
			Assert.True(lBox is CheckBox || lBox is RadioButton, "no check box '" + aText + "'");
			if (lBox is CheckBox)
				((CheckBox)lBox).Checked = true;
			else
				((RadioButton)lBox).Checked = true;
		}

		/// <summary>Chooses aItem in the combo box next to aLabel.</summary>
		public static void Choose(Control aRoot, string aLabel, object aItem)
		{
			ComboBox lComboBox = Field<ComboBox>(aRoot, aLabel);
			// Items.Contains compares with Equals, so a string item matches the same string.
			Assert.True(lComboBox.Items.Contains(aItem), "'" + aLabel + "' does not offer " + aItem);
			// Raises the combo's selection events, as a user's choice does.
			lComboBox.SelectedItem = aItem;
		}

		/// <summary>
		/// Depth-first in control order; returns the first match or null.
		/// </summary>
		private static T Find<T>(Control aRoot, Predicate<T> aMatch) where T : Control
		{
			foreach (Control lControl in aRoot.Controls)
			{
				T lFound = lControl as T;
				if (lFound != null && aMatch(lFound))
					return lFound;
				lFound = Find<T>(lControl, aMatch);
				if (lFound != null)
					return lFound;
			}
			return null;
		}

		#endregion
	}

	/// <summary>The jobs, run on the client's UI thread with the main form shown.</summary>
	public static class DataSourceRepositoryJobs
	{
		#region Data sources

		public static void NewPostgreSqlDataSource(SgClMainForm aMainForm, string[] aArgs)
		{
			// The handler is queued before the menu click that opens the wizard, so it is waiting
			// when the timer finds the wizard.
			DataSourceRepositoryDialogs.Expect<SgClDataSourceWizardForm>(delegate(SgClDataSourceWizardForm aWizard)
			{
				StartDataSourceWizard(aWizard, aArgs[1], "Relacional", "PostgreSql");
				// Fills the connection fields on the parameters page, where StartDataSourceWizard
				// leaves the wizard.
				FillPostgreSql(aWizard.WizardControl.SelectedPage, aArgs[2], "minevan");
				Next(aWizard);
				Control lPage = aWizard.WizardControl.SelectedPage;
				// The query is set straight on the consult page; Conectarse then previews it, as
				// the wizard requires before Finish.
				aWizard.WizardControl.DataSourceConsultWizardPage.QueryText.Text = "SELECT id, name FROM folder";
				DataSourceRepositoryDialogs.Click(DataSourceRepositoryDialogs.Button(lPage, "Conectarse"));
				DataSourceRepositoryDialogs.Click(aWizard.ButtonPanel.FinishButton);
			});
			ClickTreeMenu(aMainForm.DataSourceDockablePane.DataSourceTreeView, Folder(aArgs[0]), "Nuevo", "Fuente de datos");
		}

		public static void NewTextDataSource(SgClMainForm aMainForm, string[] aArgs)
		{
			DataSourceRepositoryDialogs.Expect<SgClDataSourceWizardForm>(delegate(SgClDataSourceWizardForm aWizard)
			{
				StartDataSourceWizard(aWizard, aArgs[1], "Relacional", "Texto");
				Control lPage = aWizard.WizardControl.SelectedPage;
				// A fourth argument means choosing the file through Buscar instead of typing it.
				if (aArgs.Length > 3)
				{
					// Queued inside the wizard's handler, after it has been taken off the queue,
					// so it matches the next form shown: the file dialog Buscar opens.
					DataSourceRepositoryDialogs.Expect<Form>(delegate(Form aDialog) { ChooseFile(aDialog, aArgs[2]); });
					DataSourceRepositoryDialogs.Click(DataSourceRepositoryDialogs.Button(lPage, "Buscar"));
				}
				else
					DataSourceRepositoryDialogs.Type(lPage, "Archivo de texto:", aArgs[2]);
				DataSourceRepositoryDialogs.Type(lPage, "Delimitador", ",");
				DataSourceRepositoryDialogs.Check(lPage, "Tiene Cabecera");
				Next(aWizard);
				lPage = aWizard.WizardControl.SelectedPage;
				aWizard.WizardControl.DataSourceConsultWizardPage.QueryText.Text = "SELECT id, monto FROM ventas.csv";
				DataSourceRepositoryDialogs.Click(DataSourceRepositoryDialogs.Button(lPage, "Conectarse"));
				DataSourceRepositoryDialogs.Click(aWizard.ButtonPanel.FinishButton);
			});
			ClickTreeMenu(aMainForm.DataSourceDockablePane.DataSourceTreeView, Folder(aArgs[0]), "Nuevo", "Fuente de datos");
		}

		public static void NewOlapCubeDataSource(SgClMainForm aMainForm, string[] aArgs)
		{
			DataSourceRepositoryDialogs.Expect<SgClDataSourceWizardForm>(delegate(SgClDataSourceWizardForm aWizard)
			{
				StartDataSourceWizard(aWizard, aArgs[1], "Cubo", "Cubo OLAP");
				Control lPage = aWizard.WizardControl.SelectedPage;
				// The cube file's path is typed into the server field.
				DataSourceRepositoryDialogs.Type(lPage, "Servidor:", aArgs[2]);
				DataSourceRepositoryDialogs.Click(DataSourceRepositoryDialogs.Button(lPage, "Conectarse"));
				DataSourceRepositoryDialogs.Click(aWizard.ButtonPanel.FinishButton);
			});
			ClickTreeMenu(aMainForm.DataSourceDockablePane.DataSourceTreeView, Folder(aArgs[0]), "Nuevo", "Fuente de datos");
		}

		public static void NewOfflineCubeDataSource(SgClMainForm aMainForm, string[] aArgs)
		{
			DataSourceRepositoryDialogs.Expect<SgClDataSourceWizardForm>(delegate(SgClDataSourceWizardForm aWizard)
			{
				StartDataSourceWizard(aWizard, aArgs[1], "Cubo", "Cubo Offline");
				Control lPage = aWizard.WizardControl.SelectedPage;
				DataSourceRepositoryDialogs.Type(lPage, "Archivo del cubo:", aArgs[2]);
				DataSourceRepositoryDialogs.Click(DataSourceRepositoryDialogs.Button(lPage, "Conectarse"));
				DataSourceRepositoryDialogs.Click(aWizard.ButtonPanel.FinishButton);
			});
			ClickTreeMenu(aMainForm.DataSourceDockablePane.DataSourceTreeView, Folder(aArgs[0]), "Nuevo", "Fuente de datos");
		}

		public static void ChangeDataSourceConnection(SgClMainForm aMainForm, string[] aArgs)
		{
			DataSourceRepositoryDialogs.Expect<SgClDataSourcePropertiesForm>(delegate(SgClDataSourcePropertiesForm aForm)
			{
				// "Cambiar tipo de fuente" opens the connection wizard, answered by the next handler
				aForm.TabControl.SelectedTab = aForm.DataSourceParametersTabPage;
				DataSourceRepositoryDialogs.Click(DataSourceRepositoryDialogs.Button(aForm.DataSourceParametersTabPage, "Cambiar tipo de fuente"));
				aForm.TabControl.SelectedTab = aForm.GeneralTabPage;
				aForm.GeneralTabPage.NameTextBox.Text = aArgs[1];
				DataSourceRepositoryDialogs.Click(aForm.ButtonPanel.OkButton);
			});
			// Runs while the properties handler waits on its "Cambiar tipo de fuente" click, since
			// the timer ticks inside the wizard's modal loop.
			DataSourceRepositoryDialogs.Expect<SgClDataSourceWizardForm>(delegate(SgClDataSourceWizardForm aWizard)
			{
				Control lPage = aWizard.WizardControl.SelectedPage;
				DataSourceRepositoryDialogs.Choose(lPage, "Tipo de fuente de datos:", "Relacional");
				DataSourceRepositoryDialogs.Choose(lPage, "Manejador de Base de Datos:", "MySql");
				Next(aWizard);
				lPage = aWizard.WizardControl.SelectedPage;
				DataSourceRepositoryDialogs.Type(lPage, "Servidor:", "127.0.0.1");
				DataSourceRepositoryDialogs.Type(lPage, "Puerto:", "3306");
				DataSourceRepositoryDialogs.Type(lPage, "Usuario:", "minevan");
				DataSourceRepositoryDialogs.Type(lPage, "Contraseña:", "minevan");
				DataSourceRepositoryDialogs.Click(DataSourceRepositoryDialogs.Button(lPage, "Conectarse"));
				// Chosen only after Conectarse, which fills the list of databases.
				DataSourceRepositoryDialogs.Choose(lPage, "Base de Datos:", "information_schema");
				Next(aWizard);
				lPage = aWizard.WizardControl.SelectedPage;
				aWizard.WizardControl.DataSourceConsultWizardPage.QueryText.Text = "SELECT SCHEMA_NAME FROM SCHEMATA";
				DataSourceRepositoryDialogs.Click(DataSourceRepositoryDialogs.Button(lPage, "Conectarse"));
				DataSourceRepositoryDialogs.Click(aWizard.ButtonPanel.FinishButton);
			});
			ClickTreeMenu(aMainForm.DataSourceDockablePane.DataSourceTreeView, DataSource(aArgs[0]), "Propiedades");
		}

		public static void RenameDataSource(SgClMainForm aMainForm, string[] aArgs)
		{
			DataSourceRepositoryDialogs.Expect<SgClDataSourcePropertiesForm>(delegate(SgClDataSourcePropertiesForm aForm)
			{
				aForm.GeneralTabPage.NameTextBox.Text = aArgs[1];
				DataSourceRepositoryDialogs.Click(aForm.ButtonPanel.OkButton);
			});
			ClickTreeMenu(aMainForm.DataSourceDockablePane.DataSourceTreeView, DataSource(aArgs[0]), "Propiedades");
		}

		public static void DeleteDataSource(SgClMainForm aMainForm, string[] aArgs)
		{
			// Queued before the click, so the confirmation box takes Yes rather than the default
			// OK.
			DataSourceRepositoryDialogs.Answer(DialogResult.Yes);
			ClickTreeMenu(aMainForm.DataSourceDockablePane.DataSourceTreeView, DataSource(aArgs[0]), "Eliminar");
		}

		public static void FailedDataSourceConnection(SgClMainForm aMainForm, string[] aArgs)
		{
			DataSourceRepositoryDialogs.Expect<SgClDataSourceWizardForm>(delegate(SgClDataSourceWizardForm aWizard)
			{
				StartDataSourceWizard(aWizard, aArgs[1], "Relacional", "PostgreSql");
				// A database name the server does not have, so the connection test fails.
				FillPostgreSql(aWizard.WizardControl.SelectedPage, aArgs[2] + "_no_existe", "minevan");
				Next(aWizard);
				Control lPage = aWizard.WizardControl.SelectedPage;
				aWizard.WizardControl.DataSourceConsultWizardPage.QueryText.Text = "SELECT id, name FROM folder";
				DataSourceRepositoryDialogs.Click(DataSourceRepositoryDialogs.Button(lPage, "Conectarse"));
				DataSourceRepositoryDialogs.Click(aWizard.ButtonPanel.FinishButton);
				// Finish must have been refused; Cancel then closes the wizard, so the handler
				// does not leave it open.
				Assert.False(aWizard.OkPressed);
				DataSourceRepositoryDialogs.Click(aWizard.ButtonPanel.CancelButton);
			});
			ClickTreeMenu(aMainForm.DataSourceDockablePane.DataSourceTreeView, Folder(aArgs[0]), "Nuevo", "Fuente de datos");
		}

		/// <summary>Overview, name, connection type: leaves the wizard on the parameters page.</summary>
		private static void StartDataSourceWizard(SgClDataSourceWizardForm aWizard, string aName, string aType, string aDbms)
		{
			// The first Next leaves the overview page; each Next asserts that the page advanced.
			Next(aWizard);
			aWizard.WizardControl.NamePage.NameTextBox.Text = aName;
			aWizard.WizardControl.NamePage.DescriptionTextArea.Text = "Creada por la prueba";
			Next(aWizard);
			Control lPage = aWizard.WizardControl.SelectedPage;
			DataSourceRepositoryDialogs.Choose(lPage, "Tipo de fuente de datos:", aType);
			DataSourceRepositoryDialogs.Choose(lPage, "Manejador de Base de Datos:", aDbms);
			// The third Next lands on the parameters page for the chosen connection type.
			Next(aWizard);
		}

		private static void FillPostgreSql(Control aPage, string aDatabase, string aPassword)
		{
			DataSourceRepositoryDialogs.Type(aPage, "Servidor:", "127.0.0.1");
			DataSourceRepositoryDialogs.Type(aPage, "Puerto:", "5432");
			DataSourceRepositoryDialogs.Type(aPage, "Usuario:", "minevan");
			DataSourceRepositoryDialogs.Type(aPage, "Contraseña:", aPassword);
			DataSourceRepositoryDialogs.Type(aPage, "Base de Datos:", aDatabase);
		}

		#endregion

		#region Repositories

		public static void NewPostgreSqlRepository(SgClMainForm aMainForm, string[] aArgs)
		{
			DataSourceRepositoryDialogs.Expect<SgClRepositoryWizardForm>(delegate(SgClRepositoryWizardForm aWizard)
			{
				Control lPage = StartRepositoryWizard(aWizard, aArgs[1], "PostgreSQL");
				DataSourceRepositoryDialogs.Type(lPage, "Servidor:", "127.0.0.1");
				DataSourceRepositoryDialogs.Type(lPage, "Puerto:", "5432");
				DataSourceRepositoryDialogs.Type(lPage, "Usuario:", "minevan");
				DataSourceRepositoryDialogs.Type(lPage, "Contraseña:", "minevan");
				DataSourceRepositoryDialogs.Type(lPage, "Base de Datos:", aArgs[2]);
				DataSourceRepositoryDialogs.Click(aWizard.ButtonPanel.FinishButton);
			});
			ClickTreeMenu(aMainForm.RepositoryDockablePane.RepositoryTreeView, Folder(aArgs[0]), "Nuevo", "Repositorio");
		}

		public static void NewMySqlRepository(SgClMainForm aMainForm, string[] aArgs)
		{
			DataSourceRepositoryDialogs.Expect<SgClRepositoryWizardForm>(delegate(SgClRepositoryWizardForm aWizard)
			{
				Control lPage = StartRepositoryWizard(aWizard, aArgs[1], "MySQL");
				FillMySql(lPage, "minevan");
				DataSourceRepositoryDialogs.Click(DataSourceRepositoryDialogs.Button(lPage, "Conectarse"));
				DataSourceRepositoryDialogs.Choose(lPage, "Base de Datos:", "information_schema");
				DataSourceRepositoryDialogs.Click(aWizard.ButtonPanel.FinishButton);
			});
			ClickTreeMenu(aMainForm.RepositoryDockablePane.RepositoryTreeView, Folder(aArgs[0]), "Nuevo", "Repositorio");
		}

		public static void NewInformixRepository(SgClMainForm aMainForm, string[] aArgs)
		{
			DataSourceRepositoryDialogs.Expect<SgClRepositoryWizardForm>(delegate(SgClRepositoryWizardForm aWizard)
			{
				Control lPage = StartRepositoryWizard(aWizard, aArgs[1], "Informix");
				DataSourceRepositoryDialogs.Type(lPage, "IP del Servidor:", "127.0.0.1");
				DataSourceRepositoryDialogs.Type(lPage, "Instancia del Servidor:", "ids_local");
				// Checked first, then its numeric field is set; the value is stored as the text
				// "9088".
				DataSourceRepositoryDialogs.Check(lPage, "Puerto:");
				Field<NumericUpDown>(lPage, "Puerto:").Value = 9088;
				DataSourceRepositoryDialogs.Type(lPage, "Base de Datos:", "ventas");
				DataSourceRepositoryDialogs.Type(lPage, "Usuario:", "informix");
				DataSourceRepositoryDialogs.Type(lPage, "Contraseña:", "informix");
				DataSourceRepositoryDialogs.Click(aWizard.ButtonPanel.FinishButton);
			});
			ClickTreeMenu(aMainForm.RepositoryDockablePane.RepositoryTreeView, Folder(aArgs[0]), "Nuevo", "Repositorio");
		}

		public static void NewTextRepository(SgClMainForm aMainForm, string[] aArgs)
		{
			DataSourceRepositoryDialogs.Expect<SgClRepositoryWizardForm>(delegate(SgClRepositoryWizardForm aWizard)
			{
				Control lPage = StartRepositoryWizard(aWizard, aArgs[1], "Texto");
				// The full path of the CSV the test wrote, typed directly.
				DataSourceRepositoryDialogs.Type(lPage, "Archivo de texto:", aArgs[2]);
				DataSourceRepositoryDialogs.Choose(lPage, "Tipo de delimitador:", "Propio");
				DataSourceRepositoryDialogs.Type(lPage, "Delimitador:", "|");
				DataSourceRepositoryDialogs.Check(lPage, "Tiene Cabecera");
				DataSourceRepositoryDialogs.Click(aWizard.ButtonPanel.FinishButton);
			});
			ClickTreeMenu(aMainForm.RepositoryDockablePane.RepositoryTreeView, Folder(aArgs[0]), "Nuevo", "Repositorio");
		}

		public static void RepositoryProperties(SgClMainForm aMainForm, string[] aArgs)
		{
			DataSourceRepositoryDialogs.Expect<SgClRepositoryPropertiesForm>(delegate(SgClRepositoryPropertiesForm aForm)
			{
				aForm.GeneralTabPage.NameTextBox.Text = aArgs[1];
				aForm.GeneralTabPage.DescriptionTextArea.Text = "Descripción nueva";
				aForm.TabControl.SelectedTab = aForm.PropertiesTabPage;
				// On the properties tab, which must be selected so that its fields count as
				// visible.
				DataSourceRepositoryDialogs.Type(aForm.PropertiesTabPage, "Servidor:", "localhost");
				DataSourceRepositoryDialogs.Click(aForm.ButtonPanel.OkButton);
			});
			ClickTreeMenu(aMainForm.RepositoryDockablePane.RepositoryTreeView, Repository(aArgs[0]), "Propiedades");
		}

		/// <summary>Propiedades with the connection unchanged: renamed and accepted; again with Conectarse.</summary>
		public static void MySqlRepositoryProperties(SgClMainForm aMainForm, string[] aArgs)
		{
			DataSourceRepositoryDialogs.Expect<SgClRepositoryPropertiesForm>(delegate(SgClRepositoryPropertiesForm aForm)
			{
				aForm.GeneralTabPage.NameTextBox.Text = aArgs[1];
				DataSourceRepositoryDialogs.Click(aForm.ButtonPanel.OkButton);
			});
			ClickTreeMenu(aMainForm.RepositoryDockablePane.RepositoryTreeView, Repository(aArgs[0]), "Propiedades");
			// Queued only after the first click returns, since each properties form is handled by
			// the handler at the head of the queue.
			DataSourceRepositoryDialogs.Expect<SgClRepositoryPropertiesForm>(delegate(SgClRepositoryPropertiesForm aForm)
			{
				aForm.GeneralTabPage.NameTextBox.Text = aArgs[1];
				aForm.TabControl.SelectedTab = aForm.PropertiesTabPage;
				// The second run tests the connection again before accepting, which refills the
				// database list.
				DataSourceRepositoryDialogs.Click(DataSourceRepositoryDialogs.Button(aForm.PropertiesTabPage, "Conectarse"));
				DataSourceRepositoryDialogs.Click(aForm.ButtonPanel.OkButton);
			});
			ClickTreeMenu(aMainForm.RepositoryDockablePane.RepositoryTreeView, Repository(aArgs[0]), "Propiedades");
		}

		public static void DeleteRepository(SgClMainForm aMainForm, string[] aArgs)
		{
			DataSourceRepositoryDialogs.Answer(DialogResult.Yes);
			ClickTreeMenu(aMainForm.RepositoryDockablePane.RepositoryTreeView, Repository(aArgs[0]), "Eliminar");
		}

		public static void RepositoryWizardChecks(SgClMainForm aMainForm, string[] aArgs)
		{
			DataSourceRepositoryDialogs.Expect<SgClRepositoryWizardForm>(delegate(SgClRepositoryWizardForm aWizard)
			{
				Next(aWizard);
				// the name is mandatory: the wizard stays on the name page
				DataSourceRepositoryDialogs.Click(aWizard.ButtonPanel.NextButton);
				// Index 1 is the name page, the one after the overview.
				Assert.Equal(1, aWizard.WizardControl.SelectedPageIndex);
				aWizard.WizardControl.NamePage.NameTextBox.Text = aArgs[1];
				Next(aWizard);
				DataSourceRepositoryDialogs.Choose(aWizard.WizardControl.SelectedPage, "Manejador de Base de Datos:", "MySQL");
				Next(aWizard);
				// a failed connection test leaves no database to choose, so the wizard cannot finish
				Control lPage = aWizard.WizardControl.SelectedPage;
				// A wrong password, so the connection test fails and no database can be chosen.
				FillMySql(lPage, "contraseña-incorrecta");
				DataSourceRepositoryDialogs.Click(DataSourceRepositoryDialogs.Button(lPage, "Conectarse"));
				DataSourceRepositoryDialogs.Click(aWizard.ButtonPanel.FinishButton);
				Assert.False(aWizard.OkPressed);
				DataSourceRepositoryDialogs.Click(aWizard.ButtonPanel.CancelButton);
			});
			ClickTreeMenu(aMainForm.RepositoryDockablePane.RepositoryTreeView, Folder(aArgs[0]), "Nuevo", "Repositorio");
		}

		/// <summary>Overview, name, DBMS: leaves the wizard on the parameters page, which it returns.</summary>
		private static Control StartRepositoryWizard(SgClRepositoryWizardForm aWizard, string aName, string aDbms)
		{
			Next(aWizard);
			aWizard.WizardControl.NamePage.NameTextBox.Text = aName;
			Next(aWizard);
			DataSourceRepositoryDialogs.Choose(aWizard.WizardControl.SelectedPage, "Manejador de Base de Datos:", aDbms);
			Next(aWizard);
			return aWizard.WizardControl.SelectedPage;
		}

		private static void FillMySql(Control aPage, string aPassword)
		{
			DataSourceRepositoryDialogs.Type(aPage, "Servidor:", "127.0.0.1");
			DataSourceRepositoryDialogs.Type(aPage, "Puerto:", "3306");
			DataSourceRepositoryDialogs.Type(aPage, "Usuario:", "minevan");
			DataSourceRepositoryDialogs.Type(aPage, "Contraseña:", aPassword);
		}

		#endregion

		#region Helpers

		private static T Field<T>(Control aRoot, string aLabel) where T : Control
		{
			return DataSourceRepositoryDialogs.Field<T>(aRoot, aLabel);
		}

		/// <summary>Mono's file dialog: the file's path typed in its name box and Abrir pressed.</summary>
		private static void ChooseFile(Form aDialog, string aFile)
		{
			// Mono's file dialog form keeps its FileDialog in the private field "owner"; the name
			// box and the open button are private fields of FileDialog.
			object lFileDialog = aDialog.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(aDialog);
			((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lFileDialog)).Text = aFile;
			((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lFileDialog)).PerformClick();
			// Abrir only sets the result; the modal loop ends the dialog later
			Assert.Equal(DialogResult.OK, aDialog.DialogResult);
			aDialog.Close();
		}

		/// <summary>"Siguiente &gt;", which must move to the next page.</summary>
		private static void Next(Form aWizard)
		{
			// Accepts only the two wizard forms; any other form throws InvalidCastException.
			DxWizardControl lControl = aWizard is SgClDataSourceWizardForm ? (DxWizardControl)((SgClDataSourceWizardForm)aWizard).WizardControl
				: ((SgClRepositoryWizardForm)aWizard).WizardControl;
			DxButtonPanel lButtons = aWizard is SgClDataSourceWizardForm ? ((SgClDataSourceWizardForm)aWizard).ButtonPanel
				: ((SgClRepositoryWizardForm)aWizard).ButtonPanel;
			int lIndex = lControl.SelectedPageIndex;
			DataSourceRepositoryDialogs.Click(lButtons.NextButton);
			// Fails when validation kept the wizard on the same page, naming that page's index.
			Assert.True(lControl.SelectedPageIndex == lIndex + 1, "the wizard stayed on page " + lIndex);
		}

		private static SgFolderModel Folder(string aID)
		{
			// Looked up in the client's own main model, which is loaded from the server; it
			// returns null when the model is missing, which ClickTreeMenu reports.
			return (SgFolderModel)SgMainModel.MainModel.FolderModelManager.GetModelByID(int.Parse(aID));
		}

		private static SgDataSourceModel DataSource(string aID)
		{
			return (SgDataSourceModel)SgMainModel.MainModel.DataSourceModelManager.GetModelByID(int.Parse(aID));
		}

		private static SgRepositoryModel Repository(string aID)
		{
			return (SgRepositoryModel)SgMainModel.MainModel.RepositoryModelManager.GetModelByID(int.Parse(aID));
		}

		/// <summary>Right-click on aModel's node of aTree, then the menu item at aPath.</summary>
		private static void ClickTreeMenu(DxTreeView aTree, object aModel, params string[] aPath)
		{
			Assert.True(aModel != null, "the model is not in the client's main model");
			// The tree finds the node whose Tag is this model instance.
			TreeNode lNode = aTree.GetNodeByTag(aModel);
			Assert.True(lNode != null, "no node for " + aModel + " in " + aTree.GetType().Name);
			aTree.SelectedNode = lNode;
			aTree.Focus();
			// The tree builds its context menu through a private GetContextMenu method, called by
			// reflection without showing the menu.
			DxContextMenu lMenu = (DxContextMenu)aTree.GetType().GetMethod("GetContextMenu", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(aTree, null);
			MenuCommandCollection lItems = lMenu.MenuItems;
			MenuCommand lItem = null;
			// Walks the path level by level: "Nuevo", then "Fuente de datos" among its submenu
			// items. When two items share a text, the last one wins.
			foreach (string lText in aPath)
			{
				lItem = null;
				foreach (MenuCommand lCandidate in lItems)
					if (lCandidate.Text == lText)
						lItem = lCandidate;
				Assert.True(lItem != null && lItem.Enabled, "no enabled menu item '" + lText + "'");
				lItems = lItem.MenuCommands;
			}
			// Raises the item's click as if chosen; any dialog it opens is handled by the queued
			// handlers.
			lItem.OnClick(EventArgs.Empty);
		}

		#endregion
	}
}
