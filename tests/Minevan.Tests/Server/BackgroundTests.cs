/*
 * Integration tests that drive a running test server the way a client does and then check the
 * effects in real PostgreSQL databases. Warehouse creates, queries and drops the throwaway
 * databases that the server reads from and writes to. BackgroundServer is a server built with
 * settings of its own, including a remote-ETL source database it creates first and drops when
 * disposed. BackgroundTests shares one such server across its tests. Each test logs in, creates
 * repositories, data marts, jobs, tasks, cubes or reports through server actions, and then polls
 * the server's metadata tables or files until the background work shows up. Its finally blocks log
 * out and drop the databases the test made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Npgsql;
using Xunit;

namespace Minevan.Tests.Server
{
	/// <summary>
	/// Warehouse databases of the tests (the repositories' databases, not the server's metadata database).
	/// </summary>
	public static class Warehouse
	{
		/// <summary>
		/// Counter shared by every Create call in the process, raised with Interlocked so that
		/// parallel tests never get the same suffix.
		/// </summary>
		private static int mCount;

		/// <summary>Creates a fresh PostgreSQL database holding aSql; returns its name.</summary>
		public static string Create(string aPrefix, string aSql)
		{
			// For example, prefix "retl", process id 4321 and the first call give
			// minevan_retl_4321_1.
			string lName = "minevan_" + aPrefix + "_" + Process.GetCurrentProcess().Id + "_" + Interlocked.Increment(ref mCount);
			// A database left over under the same name is dropped first, with FORCE ending any
			// sessions still on it.
			Run("postgres", "DROP DATABASE IF EXISTS " + lName + " WITH (FORCE)");
			Run("postgres", "CREATE DATABASE " + lName);
			// A null aSql leaves the database empty, for tests whose target tables the server
			// creates itself.
			if (aSql != null)
				Run(lName, aSql);
			return lName;
		}

		public static void Drop(string aName)
		{
			Run("postgres", "DROP DATABASE IF EXISTS " + aName + " WITH (FORCE)");
		}

		public static void Run(string aDatabase, string aSql)
		{
			// Each call opens its own connection and closes it on return; several statements
			// separated by semicolons run as one command.
			using (NpgsqlConnection lConnection = new NpgsqlConnection(ConnectionString(aDatabase)))
			{
				lConnection.Open();
				using (NpgsqlCommand lCommand = new NpgsqlCommand(aSql, lConnection))
					lCommand.ExecuteNonQuery();
			}
		}

		public static DataTable Query(string aDatabase, string aSql)
		{
			// The adapter opens and closes its own connection around Fill.
			using (NpgsqlDataAdapter lAdapter = new NpgsqlDataAdapter(aSql, ConnectionString(aDatabase)))
			{
				DataTable lTable = new DataTable();
				lAdapter.Fill(lTable);
				return lTable;
			}
		}

		/// <summary>Whether aTable exists in aDatabase.</summary>
		public static bool HasTable(string aDatabase, string aTable)
		{
			// Matches a table of that name in any schema of aDatabase.
			return Query(aDatabase, "SELECT 1 FROM information_schema.tables WHERE table_name='" + aTable + "'").Rows.Count > 0;
		}

		private static string ConnectionString(string aDatabase)
		{
			// Pooling is off, so no idle connection stays on a database after use and later drops
			// find no pooled sessions.
			return "Host=127.0.0.1;Port=5432;Username=minevan;Password=minevan;Database=" + aDatabase + ";Pooling=false";
		}
	}

	/// <summary>
	/// A server of the background tests' own (no other test's session holds its indexers back), whose indexers
	/// look at their queues every second and whose remote-ETL source (RETLDB* keys) is a warehouse made here.
	/// </summary>
	public class BackgroundServer : TestServer, IDisposable
	{
		/// <summary>
		/// BackgroundSettings runs before the base constructor, so the source database and
		/// RetlSource exist before the server starts.
		/// </summary>
		public BackgroundServer() : base(BackgroundSettings())
		{
		}

		/// <summary>The remote-ETL source warehouse: table clientes with two rows made in 2010.</summary>
		public static string RetlSource { get; private set; }

		private static Dictionary<string, string> BackgroundSettings()
		{
			// The rows' creation and modification dates are in 2010, after the 2000-01-01 last
			// update that NewDataMart gives every data mart, so the first remote-ETL pass finds
			// both.
			RetlSource = Warehouse.Create("retl",
				"CREATE TABLE clientes (id int PRIMARY KEY, nombre varchar(40) NOT NULL, fecha_creacion date NOT NULL, fecha_modificacion date NOT NULL);" +
				"INSERT INTO clientes VALUES (1, 'Ana', '2010-01-01', '2010-01-01'), (2, 'Luis', '2010-02-01', '2010-02-01');");
			Dictionary<string, string> lSettings = new Dictionary<string, string>();
			// The indexers check their queues every second, so the indexing tests do not wait
			// long.
			lSettings["QueueProccessingSecondsInterval"] = "1";
			lSettings["RETLDBVendor"] = "POSTGRESQL";
			lSettings["RETLDBServerName"] = "127.0.0.1";
			lSettings["RETLDBName"] = RetlSource;
			lSettings["RETLDBUserName"] = "minevan";
			// The password is stored in its encrypted form, as produced by SgCryptographyTools.
			lSettings["RETLDBPassword"] = SgCryptographyTools.EncryptText("minevan");
			lSettings["RETLDBTimeOut"] = "30";
			return lSettings;
		}

		/// <summary>
		/// Because the class lists IDisposable itself, interface calls reach this method, so
		/// xUnit's fixture disposal drops the source database after the base server is disposed.
		/// </summary>
		public new void Dispose()
		{
			base.Dispose();
			Warehouse.Drop(RetlSource);
		}
	}

	/// <summary>
	/// What the server does by itself or in the background: scheduled jobs, ETL and remote ETL tasks, cube builds
	/// through the local-cube stand-in, the Lucene models index; all reached as the client reaches them.
	/// </summary>
	public class BackgroundTests : IClassFixture<BackgroundServer>
	{
		/// <summary>
		/// One server per test class, created and disposed by xUnit through IClassFixture and
		/// shared by every test here.
		/// </summary>
		private readonly BackgroundServer mServer;

		public BackgroundTests(BackgroundServer aServer)
		{
			mServer = aServer;
		}

		#region Tests

		[Fact]
		public void ScheduledJobRunsItsTaskAndRecordsItsHistory()
		{
			string lSource = Warehouse.Create("sched_src", "CREATE TABLE productos (id int PRIMARY KEY, nombre varchar(40)); INSERT INTO productos VALUES (1, 'Pan'), (2, 'Vino');");
			string lTarget = Warehouse.Create("sched_tgt", null);
			SgSessionModel lSession = mServer.Login();
			try
			{
				SgDataMartModel lMart = NewDataMart(lSession, NewRepository(lSession, lTarget).ID);
				// Six seconds ahead leaves time to create the job and its task before the one-time
				// schedule comes due.
				DateTime lStart = DateTime.Now.AddSeconds(6);
				SgJobModel lJob = NewJob(lSession, lMart.ID, SgScheduleType.Unica, lStart);
				SgTaskModel lTask = NewEtlTask(lSession, lJob.ID, NewRepository(lSession, lSource).ID,
					"<Transformation><Table source=\"productos\" create=\"true\"/></Transformation>", "");

				// Polls for up to 90 seconds until the task has a history row whose state parses
				// to Ended.
				DataTable lHistory = WaitFor(() => mServer.Query("SELECT * FROM taskhistory WHERE taskid=" + lTask.ID), 90,
					t => t.Rows.Count > 0 && State(t.Rows[0]["taskstate"]) == SgTaskState.Ended);

				// The task ran at the job's time (yyyymmdd hhmmss), once.
				Assert.Single(lHistory.Rows);
				DataRow lRun = lHistory.Rows[0];
				// Date and time combine into one yyyymmddhhmmss number so the two compare in a
				// single step: 20300101 and 83000 give 20300101083000.
				Assert.True((int)lRun["creationdate"] * 1000000L + (int)lRun["creationtime"] >= lJob.StartDate * 1000000L + lJob.StartTime);
				Assert.Equal(2, Warehouse.Query(lTarget, "SELECT * FROM productos").Rows.Count);
				DataTable lJobRow = WaitFor(() => mServer.Query("SELECT state FROM job WHERE id=" + lJob.ID), 30,
					t => (SgJobState)Enum.Parse(typeof(SgJobState), (string)t.Rows[0][0]) == SgJobState.FINISHED);
				Assert.Single(lJobRow.Rows);
			}
			finally
			{
				Logout(lSession);
				Warehouse.Drop(lSource);
				Warehouse.Drop(lTarget);
			}
		}

		[Fact]
		public void EtlTaskRunNowCopiesTheRowsItsFilterLets()
		{
			string lSource = Warehouse.Create("etl_src", "CREATE TABLE ventas (id int PRIMARY KEY, producto varchar(40), monto int);" +
				"INSERT INTO ventas VALUES (1, 'Pan', 10), (2, 'Leche', 20), (3, 'Vino', 30);");
			string lTarget = Warehouse.Create("etl_tgt", null);
			SgSessionModel lSession = mServer.Login();
			try
			{
				SgDataMartModel lMart = NewDataMart(lSession, NewRepository(lSession, lTarget).ID);
				// Nunca keeps the job from firing by itself, so only the run-now request below
				// starts the task.
				SgJobModel lJob = NewJob(lSession, lMart.ID, SgScheduleType.Nunca, DateTime.Now);
				SgTaskModel lTask = NewEtlTask(lSession, lJob.ID, NewRepository(lSession, lSource).ID,
					"<Transformation><Table source=\"ventas\" create=\"true\" clear=\"true\"/></Transformation>",
					"<Filters><Filter table=\"ventas\" column=\"monto\" operator=\"&lt;\" value=\"25\"/></Filters>");

				// Run now: through the shared task queue, in the background.
				mServer.Execute(lSession.ID, SgActionName.TaskExecuteNow, lTask);
				WaitFor(() => mServer.Query("SELECT * FROM taskhistory WHERE taskid=" + lTask.ID), 90,
					t => t.Rows.Count > 0 && State(t.Rows[0]["taskstate"]) == SgTaskState.Ended);

				DataTable lRows = Warehouse.Query(lTarget, "SELECT producto FROM ventas ORDER BY id");
				Assert.Equal(new object[] { "Pan", "Leche" }, new object[] { lRows.Rows[0][0], lRows.Rows[1][0] });
				Assert.Equal(2, lRows.Rows.Count);
			}
			finally
			{
				Logout(lSession);
				Warehouse.Drop(lSource);
				Warehouse.Drop(lTarget);
			}
		}

		[Fact]
		public void RemoteEtlStatementsCreateInsertIntoAndUpdateATable()
		{
			string lTarget = Warehouse.Create("retl_tgt", null);
			string lDirectory = Path.Combine(mServer.DataFolder, "retl");
			Directory.CreateDirectory(lDirectory);
			SgSessionModel lSession = mServer.Login();
			try
			{
				SgDataMartModel lMart = NewDataMart(lSession, NewRepository(lSession, lTarget).ID);
				// Inserted straight into the server's metadata so that the data mart lists
				// clientes as one of its tables.
				mServer.Query("INSERT INTO datamarttable (datamartid, datamarttablename) VALUES (" + lMart.ID + ", 'clientes')");
				SgJobModel lJob = NewJob(lSession, lMart.ID, SgScheduleType.Nunca, DateTime.Now);
				SgTaskModel lTask = new SgTaskModel(0);
				ClientModels.Stamp(lTask, lSession);
				lTask.Name = "Carga remota";
				lTask.Description = "";
				lTask.Type = SgTaskType.RETL;
				lTask.JobID = lJob.ID;
				lTask.Parameters["Directory"] = lDirectory;
				// The Directory parameter is the folder where RetrieveUpdatesInto writes the
				// update files this task loads.
				mServer.Execute(lSession.ID, SgActionName.TaskNew, lTask);

				// First pass: the rows made since the data mart's last update (2000-01-01) go out as INSERTs.
				RetrieveUpdatesInto(lSession, lMart.ID, lDirectory);
				mServer.Execute(lSession.ID, SgActionName.JobExecuteNow, lJob);
				// Checked right after JobExecuteNow, so the test relies on that action finishing
				// the load before it returns.
				Assert.Equal(2, Warehouse.Query(lTarget, "SELECT * FROM clientes").Rows.Count);

				// Second pass: a row modified since the last update goes as an UPDATE, a new one as an INSERT.
				Warehouse.Run(BackgroundServer.RetlSource, "UPDATE clientes SET nombre='Ana María', fecha_modificacion=CURRENT_DATE + 1 WHERE id=1;" +
					"INSERT INTO clientes VALUES (3, 'Eva', CURRENT_DATE + 1, CURRENT_DATE + 1);");
				// The data mart is fetched again inside RetrieveUpdatesInto, so this pass uses the
				// date the first run set.
				RetrieveUpdatesInto(lSession, lMart.ID, lDirectory);
				mServer.Execute(lSession.ID, SgActionName.JobExecuteNow, lJob);

				DataTable lRows = Warehouse.Query(lTarget, "SELECT nombre FROM clientes ORDER BY id");
				// Rows come back by id: the updated name replaces Ana, Luis is untouched and Eva
				// is new.
				Assert.Equal(new object[] { "Ana María", "Luis", "Eva" }, new object[] { lRows.Rows[0][0], lRows.Rows[1][0], lRows.Rows[2][0] });
			}
			finally
			{
				Logout(lSession);
				Warehouse.Drop(lTarget);
			}
		}

		[Fact]
		public void CubeBuildGivesADownloadableDxc()
		{
			string lWarehouse = Warehouse.Create("cube", "CREATE TABLE hechos (producto varchar(40), monto int);" +
				"INSERT INTO hechos VALUES ('Pan', 10), ('Leche', 20), ('Pan', 5);");
			SgSessionModel lSession = mServer.Login();
			try
			{
				SgCubeModel lCube = BuildCube(lSession, lWarehouse, "DIMENSION [Producto], LEVEL [Producto], MEASURE [Monto] FUNCTION SUM,",
					"[Producto].[Producto], [Measures].[Monto],", "SELECT producto, monto FROM hechos");
				// The model returned by the build step carries the resulting state.
				Assert.Equal(SgCubeState.OK, lCube.CubeState);

				SgBlockInfoModel lBlock = new SgBlockInfoModel(mServer.Execute(lSession.ID, SgActionName.CubeGetPhysicalCube, lCube).DocumentElement, null);
				// The zip password is the MD5 of the cube's ID followed by its name: ID 4 with
				// name Ventas encodes the text 4Ventas.
				string lCubeXml = ReadZipEntry(ReadBlocks(lSession, lBlock), "Ventas.cub", SgMD5Encrypter.Encode(lCube.ID + lCube.Name));
				XmlDocument lDocument = new XmlDocument();
				lDocument.LoadXml(lCubeXml);
				// Pan appears twice in hechos, but only two members are expected, in the order Pan
				// then Leche.
				XmlNodeList lMembers = lDocument.SelectNodes("/LocalCube/Cube[@Name='Ventas']/Dimension[@Name='Producto']//Level[@Name='Producto']/Member/@Name");
				Assert.Equal(new string[] { "Pan", "Leche" }, new string[] { lMembers[0].Value, lMembers[1].Value });
				Assert.NotNull(lDocument.SelectSingleNode("/LocalCube/Cube/Measure[@Name='Monto']"));
			}
			finally
			{
				Logout(lSession);
				Warehouse.Drop(lWarehouse);
			}
		}

		/// <summary>
		/// The encrypted dimension tables are read through the decrypting views the build makes, also when one table's
		/// name begins another's (dim_cuenta_financiera, dim_cuenta_financiera_estrat).
		/// </summary>
		[Fact]
		public void CubeBuildReadsDimensionTablesThroughTheirViews()
		{
			string lColumns = "nombre bytea, fecha_creacion date, fecha_modificacion date);";
			// pgcrypto is installed and the name columns are bytea, so the dimension data is
			// stored as encrypted bytes.
			string lWarehouse = Warehouse.Create("cubeviews", "CREATE EXTENSION pgcrypto; CREATE TABLE dim_calificacion (nombre bytea);" +
				"CREATE TABLE dim_cuenta_financiera (id_cuenta_financiera int, id_scbm int, parent_level_0 bytea, parent_level_1 bytea, parent_level_2 bytea, parent_level_3 bytea, " + lColumns +
				"CREATE TABLE dim_cuenta_financiera_estrat (id_cuenta_financiera_estrat int, level_0 bytea, level_1 bytea, level_2 bytea, level_3 bytea, " + lColumns +
				"INSERT INTO dim_cuenta_financiera (id_cuenta_financiera, id_scbm) VALUES (1, 10); INSERT INTO dim_cuenta_financiera_estrat (id_cuenta_financiera_estrat) VALUES (7);");
			SgSessionModel lSession = mServer.Login();
			try
			{
				SgCubeModel lCube = BuildCube(lSession, lWarehouse, "DIMENSION [Cuenta], LEVEL [Cuenta], MEASURE [Estrato] FUNCTION SUM,", "[Cuenta].[Cuenta], [Measures].[Estrato],",
					"SELECT dim_cuenta_financiera.id_scbm, dim_cuenta_financiera_estrat.id_cuenta_financiera_estrat FROM dim_cuenta_financiera, dim_cuenta_financiera_estrat");
				// Only the build state is checked: the build must not fail on the two tables whose
				// names share a prefix.
				Assert.Equal(SgCubeState.OK, lCube.CubeState);
			}
			finally
			{
				Logout(lSession);
				Warehouse.Drop(lWarehouse);
			}
		}

		[Fact]
		public void ModelsIndexFindsANewReport()
		{
			SgSessionModel lSession = mServer.Login();
			// Declared outside the try so that its ID can be compared with the search hit after
			// logging out.
			SgReportModel lReport;
			try
			{
				SgFolderModel lFolder = ClientModels.NewFolder(mServer, lSession, "Indexados", SgFolderType.Report);
				SgReportBookModel lBook = ClientModels.NewReportBook(mServer, lSession, "Libro indexado", lFolder.ID);
				lReport = ClientModels.NewReport(mServer, lSession, ClientModels.Report(lSession, "Margenzanahoria", lBook, SgReportDataSourceType.Fuente, 0));
			}
			finally
			{
				// The indexer waits while an administrator is logged in.
				Logout(lSession);
			}

			string lZip = Path.Combine(mServer.DataFolder, "modelsindex", "ModelsIndex.zip");
			// Yields an empty array while the zip is missing, so the wait keeps polling for up to
			// 120 seconds until the index has been written and finds the report.
			WaitFor(() => File.Exists(lZip) ? Search(File.ReadAllBytes(lZip), "Margenzanahoria") : new string[0], 120, r => r.Length > 0);

			// A session asks for the index: it comes as blocks.
			lSession = mServer.Login();
			try
			{
				// The request puts the index file in the session's queue; ServerGetUpdates then
				// hands back its BlockInfo.
				mServer.Execute(lSession.ID, SgActionName.ApplicationGetModelsIndexFile, (string)null);
				XmlDocument lUpdates = mServer.Execute(lSession.ID, SgActionName.ServerGetUpdates, (string)null);
				SgBlockInfoModel lBlock = new SgBlockInfoModel((XmlElement)lUpdates.SelectSingleNode("//BlockInfo"), null);
				Assert.Equal(new string[] { lReport.ID.ToString() }, Search(ReadBlocks(lSession, lBlock), "Margenzanahoria"));
				string lStates = mServer.Execute(lSession.ID, SgActionName.ApplicationGetIndexesState, (string)null).DocumentElement.GetAttribute("name");
				// The state text holds three entries separated by semicolons, none of them
				// Desactivado.
				Assert.Equal(3, lStates.Split(';').Length);
				Assert.DoesNotContain("Desactivado", lStates);
			}
			finally
			{
				Logout(lSession);
			}
		}

		#endregion

		#region Helpers

		private SgRepositoryModel NewRepository(SgSessionModel aSession, string aDatabase)
		{
			SgRepositoryModel lRepository = new SgRepositoryModel(0);
			ClientModels.Stamp(lRepository, aSession);
			lRepository.Name = aDatabase;
			lRepository.Description = "";
			lRepository.Type = SgDataSourceDbDbms.PostgreSql;
			lRepository.Server = "127.0.0.1";
			lRepository.Port = "5432";
			lRepository.DbName = aDatabase;
			lRepository.UserName = "minevan";
			lRepository.UserPassword = "minevan";
			lRepository.Timeout = 30;
			// The object returned is rebuilt from the server's reply, so it carries the ID the
			// server assigned.
			return new SgRepositoryModel(mServer.Execute(aSession.ID, SgActionName.RepositoryNew, lRepository).DocumentElement, null);
		}

		private SgDataMartModel NewDataMart(SgSessionModel aSession, int aTargetRepositoryID)
		{
			SgDataMartModel lMart = new SgDataMartModel(0);
			ClientModels.Stamp(lMart, aSession);
			lMart.Name = "Mart " + aTargetRepositoryID;
			lMart.Description = "";
			lMart.TargetRepositoryID = aTargetRepositoryID;
			// The last update is set to 2000-01-01 (yyyymmdd), before every row the tests create,
			// so the first update retrieval takes all of them.
			lMart.LastDataMartUpdateDate = 20000101;
			return new SgDataMartModel(mServer.Execute(aSession.ID, SgActionName.DataMartNew, lMart).DocumentElement, null);
		}

		/// <summary>A cube named Ventas on a data mart over aWarehouse, stored and then built by the server.</summary>
		private SgCubeModel BuildCube(SgSessionModel aSession, string aWarehouse, string aCreate, string aInsert, string aSelect)
		{
			SgCubeModel lCube = new SgCubeModel(0);
			ClientModels.Stamp(lCube, aSession);
			lCube.Name = "Ventas";
			lCube.Description = "";
			lCube.CubeName = "Ventas";
			lCube.DataMartID = NewDataMart(aSession, NewRepository(aSession, aWarehouse).ID).ID;
			lCube.Code = "code";
			lCube.CreateCubeStatement = aCreate;
			lCube.InsertIntoStatement = aInsert;
			lCube.SelectFromStatement = aSelect;
			lCube = new SgCubeModel(mServer.Execute(aSession.ID, SgActionName.CubeNew, lCube).DocumentElement, null);
			// CubeNew stores the cube first; CubeCreatePhysical needs that stored copy, with its
			// ID, to build it.
			return new SgCubeModel(mServer.Execute(aSession.ID, SgActionName.CubeCreatePhysical, lCube).DocumentElement, null);
		}

		private SgJobModel NewJob(SgSessionModel aSession, int aDataMartID, SgScheduleType aSchedule, DateTime aStart)
		{
			SgJobModel lJob = new SgJobModel(0);
			ClientModels.Stamp(lJob, aSession);
			lJob.Name = "Job " + aDataMartID;
			lJob.Description = "";
			lJob.DataMartID = aDataMartID;
			lJob.ScheduleType = aSchedule;
			lJob.StartDate = aStart.ToIntDate();
			lJob.StartTime = aStart.ToIntTime();
			lJob.Frequency = 1;
			// The day and month lists and the monthly day are set empty, so only the schedule type
			// and the start decide when the job runs.
			lJob.Days = new ArrayList();
			lJob.Months = new ArrayList();
			lJob.MonthlyDay = "";
			lJob.State = SgJobState.Stopped;
			return new SgJobModel(mServer.Execute(aSession.ID, SgActionName.JobNew, lJob).DocumentElement, null);
		}

		/// <summary>An ETL task as the client's task wizard sends it (TaskNew of type ETL).</summary>
		private SgTaskModel NewEtlTask(SgSessionModel aSession, int aJobID, int aSourceRepositoryID, string aTransformation, string aFilter)
		{
			SgTaskModel lTask = new SgTaskModel(0);
			ClientModels.Stamp(lTask, aSession);
			lTask.Name = "Copia " + aJobID;
			lTask.Description = "";
			lTask.Type = SgTaskType.ETL;
			lTask.JobID = aJobID;
			lTask.Parameters["SourceRepositoryID"] = aSourceRepositoryID.ToString();
			lTask.Parameters["TransformationXML"] = aTransformation;
			lTask.Parameters["FilterXML"] = aFilter;
			// The reply is read as an SgETLTaskModel, the ETL-specific model type.
			return new SgETLTaskModel(mServer.Execute(aSession.ID, SgActionName.TaskNew, lTask).DocumentElement, null);
		}

		/// <summary>DataMartRetrieveUpdates for the data mart as the server now has it; its update file goes into aDirectory.</summary>
		private void RetrieveUpdatesInto(SgSessionModel aSession, int aDataMartID, string aDirectory)
		{
			// Re-read from the server on every call, so the last-update date is the current one
			// rather than the one held at creation.
			SgDataMartModel lMart = new SgDataMartModel(mServer.GetModel(aSession.ID, "DataMart", aDataMartID), null);
			SgBlockInfoModel lBlock = new SgBlockInfoModel(mServer.Execute(aSession.ID, SgActionName.DataMartRetrieveUpdates, lMart).DocumentElement, null);
			// Ticks in the file name keep the files from the two passes apart in the same folder.
			File.WriteAllBytes(Path.Combine(aDirectory, "update_" + DateTime.Now.Ticks + ".xml"), ReadBlocks(aSession, lBlock));
		}

		/// <summary>Pulls a file offered to the session block by block (ServerGetBlock, base64), then drops it.</summary>
		private byte[] ReadBlocks(SgSessionModel aSession, SgBlockInfoModel aBlock)
		{
			MemoryStream lData = new MemoryStream();
			for (int i = 0; i < aBlock.BlockCount; i++)
			{
				// Blocks are asked for one index at a time through the raw connector, and each
				// reply is base64 appended in order; with zero blocks the result is empty, but the
				// block is still removed.
				aBlock.CurrentIndex = i;
				byte[] lBytes = Convert.FromBase64String(mServer.Connector.ExecuteAction(aSession.ID, SgActionName.ServerGetBlock, aBlock.Serialize().OuterXml));
				lData.Write(lBytes, 0, lBytes.Length);
			}
			// Frees the file on the server once every block has been read.
			mServer.Execute(aSession.ID, SgActionName.ServerRemoveBlock, aBlock);
			return lData.ToArray();
		}

		private static string ReadZipEntry(byte[] aZip, string aEntry, string aPassword)
		{
			using (ZipFile lZip = new ZipFile(new MemoryStream(aZip)))
			{
				// The password is set before the entry's stream is opened, so the entry is read
				// decrypted.
				lZip.Password = aPassword;
				using (StreamReader lReader = new StreamReader(lZip.GetInputStream(lZip.GetEntry(aEntry))))
					return lReader.ReadToEnd();
			}
		}

		/// <summary>The ids of the models whose name matches aWord in a zipped models index.</summary>
		private static string[] Search(byte[] aZip, string aWord)
		{
			// A fresh temporary folder per call, deleted in the finally whether or not the search
			// succeeds.
			string lDirectory = Path.Combine(Path.GetTempPath(), "minevan-index-" + Guid.NewGuid().ToString("N"));
			try
			{
				new FastZip().ExtractZip(new MemoryStream(aZip), lDirectory, FastZip.Overwrite.Always, null, "", "", true, true);
				// The Lucene index sits in the Busqueda folder inside the zip.
				IndexSearcher lSearcher = new IndexSearcher(Path.Combine(lDirectory, "Busqueda"));
				// Queries the name field with StandardAnalyzer and returns each hit's stored id,
				// in hit order.
				Hits lHits = lSearcher.Search(new QueryParser("name", new StandardAnalyzer()).Parse(aWord));
				string[] lIds = new string[lHits.Length()];
				for (int i = 0; i < lIds.Length; i++)
					lIds[i] = lHits.Doc(i).Get("id");
				lSearcher.Close();
				return lIds;
			}
			finally
			{
				if (Directory.Exists(lDirectory))
					Directory.Delete(lDirectory, true);
			}
		}

		private void Logout(SgSessionModel aSession)
		{
			mServer.Execute(aSession.ID, SgActionName.ApplicationExit, (string)null);
		}

		private static SgTaskState State(object aValue)
		{
			return (SgTaskState)Enum.Parse(typeof(SgTaskState), (string)aValue);
		}

		/// <summary>Calls aRead until aDone holds (every half second, at most aSeconds); returns the last value.</summary>
		private T WaitFor<T>(Func<T> aRead, int aSeconds, Func<T, bool> aDone)
		{
			DateTime lDeadline = DateTime.Now.AddSeconds(aSeconds);
			// The first read happens before any check, and the deadline is tested only after a
			// failed check, so a slow first read still gets one evaluation.
			T lValue = aRead();
			while (!aDone(lValue))
			{
				if (DateTime.Now > lDeadline)
					throw new TimeoutException("Not done in " + aSeconds + " s; server log:\n" + mServer.Log);
				Thread.Sleep(500);
				lValue = aRead();
			}
			return lValue;
		}

		#endregion
	}
}
