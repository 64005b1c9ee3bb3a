using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.CubeWizard.CubeWizardPanels;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Tests.Server;
using Xunit;

namespace Minevan.Tests.Client
{
	/// <summary>
	/// Data marts, cubes, jobs and tasks through the client's own actions and forms: each test starts the client
	/// in its own AppDomain against the test server (edition set by the test's main form), runs one scenario on
	/// the client's UI thread (the scenario fills the dialogs the action opens and confirms them) and checks what
	/// the server then holds.
	/// </summary>
	[Collection(DataMartServer.Collection)]
	public class DataMartTests : IDisposable
	{
		private readonly TestServer mServer;
		private readonly SgSessionModel mSession;
		private readonly List<string> mWarehouses = new List<string>();
		/// <summary>
		/// Ticks make the names and temp paths of each test instance distinct, so tests sharing one
		/// server and one client do not see each other's folders, marts or jobs. The leading space
		/// is trimmed wherever the suffix goes into a file name.
		/// </summary>
		private readonly string mSuffix = " " + DateTime.Now.Ticks;
		private SgFolderModel mRepositoryFolder;
		/// <summary>One client for all the tests of a server (Mono does not take WinForms domains being unloaded one after another).</summary>
		private static DataMartClientRunner sRunner;
		private static int sPort;

		public DataMartTests(DataMartServer aServer)
		{
			mServer = aServer;
			// Each test logs in again, because xUnit makes a new instance per test.
			mSession = mServer.Login();
		}

		public void Dispose()
		{
			// Drops only the warehouses this test made; the RETL source belongs to the fixture.
			foreach (string lName in mWarehouses)
				Warehouse.Drop(lName);
		}

		#region Tests

		[Fact]
		public void NewDataMartTakesItsSourcesTargetAndParameters()
		{
			SgRepositoryModel lTarget = NewRepository("tgt", null);
			SgRepositoryModel lSource = NewRepository("src", null);
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Modulos" + mSuffix, SgFolderType.DataMart);
			Run("NewDataMart", lFolder.ID.ToString(), "Ventas" + mSuffix, lSource.Name, lTarget.Name);

			DataTable lRows = mServer.Query("SELECT * FROM datamart WHERE name='Ventas" + mSuffix + "'");
			Assert.Single(lRows.Rows);
			Assert.Equal(lTarget.ID, Convert.ToInt32(lRows.Rows[0]["targetrepositoryid"]));
			Assert.Equal(lFolder.ID, Convert.ToInt32(lRows.Rows[0]["folderid"]));
		}

		[Fact]
		public void DataMartWizardRefusesADuplicateNameAndAParameterTwice()
		{
			SgRepositoryModel lTarget = NewRepository("tgt", null);
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Modulos" + mSuffix, SgFolderType.DataMart);
			SgDataMartModel lMart = NewDataMart(lFolder.ID, lTarget.ID, "Existente" + mSuffix);
			string lShown = Run("DataMartChecks", lFolder.ID.ToString(), lMart.Name, lMart.ID.ToString());
			Assert.Contains("Ya existe un módulo de información con ese nombre", lShown);
			Assert.Contains("Parámetro ya existente", lShown);
			Assert.Single(mServer.Query("SELECT * FROM datamart WHERE name='" + lMart.Name + "'").Rows);
		}

		[Fact]
		public void DataMartPropertiesChangeItsNameAndTarget()
		{
			SgRepositoryModel lTarget = NewRepository("tgt", null);
			SgRepositoryModel lOther = NewRepository("otro", null);
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Modulos" + mSuffix, SgFolderType.DataMart);
			SgRepositoryModel lSource = NewRepository("src", null);
			SgDataMartModel lMart = NewDataMart(lFolder.ID, lTarget.ID, "Mart" + mSuffix);
			Run("DataMartProperties", lMart.ID.ToString(), "Renombrado" + mSuffix, lOther.Name, lSource.Name);

			DataTable lRows = mServer.Query("SELECT * FROM datamart WHERE id=" + lMart.ID);
			Assert.Equal("Renombrado" + mSuffix, lRows.Rows[0]["name"]);
			Assert.Equal(lOther.ID, Convert.ToInt32(lRows.Rows[0]["targetrepositoryid"]));
			Assert.Contains(lSource.ID.ToString(), (string)lRows.Rows[0]["sourcerepositoryids"]);
		}

		[Fact]
		public void DataMartDeleteRemovesIt()
		{
			SgRepositoryModel lTarget = NewRepository("tgt", null);
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Modulos" + mSuffix, SgFolderType.DataMart);
			SgDataMartModel lMart = NewDataMart(lFolder.ID, lTarget.ID, "Borrar" + mSuffix);
			Run("DeleteDataMart", lMart.ID.ToString());
			Assert.Empty(mServer.Query("SELECT * FROM datamart WHERE id=" + lMart.ID).Rows);
		}

		[Fact]
		public void NewCubeKeepsItsDimensionsFactsAndSuggestions()
		{
			SgRepositoryModel lTarget = NewRepository("cube", "CREATE TABLE hechos (producto varchar(40), monto int);");
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Modulos" + mSuffix, SgFolderType.DataMart);
			SgDataMartModel lMart = NewDataMart(lFolder.ID, lTarget.ID, "Mart" + mSuffix);
			Run("NewCube", lMart.ID.ToString(), "Ventas" + mSuffix);

			DataTable lRows = mServer.Query("SELECT * FROM cube WHERE datamartid=" + lMart.ID);
			Assert.Single(lRows.Rows);
			Assert.Equal("Ventas" + mSuffix, lRows.Rows[0]["name"]);
			Assert.Contains("Producto", (string)lRows.Rows[0]["dimensions"]);
			Assert.Contains("Monto", (string)lRows.Rows[0]["facts"]);
			Assert.Contains("por producto", (string)lRows.Rows[0]["suggestions"]);
		}

		[Fact]
		public void CubePropertiesChangeItsDescriptionAndSuggestions()
		{
			SgDataMartModel lMart = NewMart(NewRepository("cube", "CREATE TABLE hechos (producto varchar(40), monto int);"));
			SgCubeModel lCube = NewCube(lMart.ID, "Ventas" + mSuffix);
			Run("CubeProperties", lCube.ID.ToString(), "Ventas del mes", "Comparar meses");
			DataTable lRows = mServer.Query("SELECT * FROM cube WHERE id=" + lCube.ID);
			Assert.Equal("Ventas del mes", lRows.Rows[0]["description"]);
			Assert.Contains("Comparar meses", (string)lRows.Rows[0]["suggestions"]);
		}

		[Fact]
		public void CubeDeleteRemovesIt()
		{
			SgDataMartModel lMart = NewMart(NewRepository("cube", null));
			SgCubeModel lCube = NewCube(lMart.ID, "Borrar" + mSuffix);
			Run("DeleteCube", lCube.ID.ToString());
			Assert.Empty(mServer.Query("SELECT * FROM cube WHERE id=" + lCube.ID).Rows);
		}

		[Fact]
		public void CubeBuildNowIsDownloadedAndListedInTheDownloadWindow()
		{
			SgDataMartModel lMart = NewMart(NewRepository("cube", "CREATE TABLE hechos (producto varchar(40), monto int); INSERT INTO hechos VALUES ('Pan', 10), ('Leche', 20);"));
			SgCubeModel lCube = NewCube(lMart.ID, "Ventas" + mSuffix);
			SgJobModel lJob = NewJob(lMart.ID, "Trabajo" + mSuffix);
			SgTaskModel lTask = NewTask(lJob.ID, "Cubo" + mSuffix, SgTaskType.Cube, "CubeID", lCube.ID.ToString());
			Run("BuildCube", lTask.ID.ToString(), lCube.ID.ToString());
			WaitForHistory(lTask.ID);
			Assert.Equal(SgCubeState.OK, (SgCubeState)Enum.Parse(typeof(SgCubeState), (string)mServer.Query("SELECT cubestate FROM cube WHERE id=" + lCube.ID).Rows[0][0]));
			Run("CubeDownloaded", lCube.ID.ToString());
		}

		[Fact]
		public void NewJobTakesEachScheduleType()
		{
			SgDataMartModel lMart = NewMart(NewRepository("tgt", null));
			Run("NewJobs", lMart.ID.ToString(), "Trabajo" + mSuffix);
			// Five jobs, five kinds of schedule.
			DataTable lRows = mServer.Query("SELECT DISTINCT scheduletype, frequencytype FROM job WHERE datamartid=" + lMart.ID);
			Assert.Equal(5, lRows.Rows.Count);
		}

		[Fact]
		public void JobPropertiesRenameItAndReorderItsTasks()
		{
			SgDataMartModel lMart = NewMart(NewRepository("tgt", null));
			SgJobModel lJob = NewJob(lMart.ID, "Trabajo" + mSuffix);
			SgTaskModel lFirst = NewEtlTask(lJob.ID, "Primera", lMart.TargetRepositoryID, null);
			SgTaskModel lSecond = NewEtlTask(lJob.ID, "Segunda", lMart.TargetRepositoryID, null);
			Run("JobProperties", lJob.ID.ToString(), "Renombrado" + mSuffix, lFirst.ID.ToString(), lSecond.ID.ToString());
			Assert.Equal("Renombrado" + mSuffix, mServer.Query("SELECT name FROM job WHERE id=" + lJob.ID).Rows[0][0]);
			int lFirstOrder = (int)mServer.Query("SELECT executionorder FROM task WHERE id=" + lFirst.ID).Rows[0][0];
			int lSecondOrder = (int)mServer.Query("SELECT executionorder FROM task WHERE id=" + lSecond.ID).Rows[0][0];
			// The scenario moves the second task ("Segunda") up, so it must now run before
			// "Primera".
			Assert.True(lSecondOrder < lFirstOrder, "the tasks kept their order");
		}

		[Fact]
		public void JobRunNowRunsItsTask()
		{
			SgRepositoryModel lSource = NewRepository("src", "CREATE TABLE ventas (id int PRIMARY KEY, monto int); INSERT INTO ventas VALUES (1, 10), (2, 20);");
			SgDataMartModel lMart = NewMart(NewRepository("tgt", null));
			SgJobModel lJob = NewJob(lMart.ID, "Trabajo" + mSuffix);
			SgTaskModel lTask = NewEtlTask(lJob.ID, "Copia", lSource.ID, null);
			Run("RunJob", lJob.ID.ToString());
			WaitForHistory(lTask.ID);
			Assert.Equal(2, Warehouse.Query(lMart.Name, "SELECT * FROM ventas").Rows.Count);
		}

		[Fact]
		public void JobThatRanKeepsItsMenuEnabled()
		{
			SgDataMartModel lMart = NewMart(NewRepository("tgt", null));
			SgJobModel lJob = NewJob(lMart.ID, "Trabajo" + mSuffix);
			Run("JobMenuAfterRun", lJob.ID.ToString());
		}

		[Fact]
		public void WeeklyJobRunsOnItsChosenDays()
		{
			SgDataMartModel lMart = NewMart(NewRepository("tgt", null));
			// The scenario returns the job id, then a newline and the messages shown, so the first
			// line is the id.
			string lID = Run("NewWeeklyJob", lMart.ID.ToString(), "Semanal" + mSuffix).Split('\n')[0];
			DataRow lRow = mServer.Query("SELECT scheduletype, days FROM job WHERE id=" + lID).Rows[0];
			Assert.Equal(SgScheduleType.Weekly, (SgScheduleType)Enum.Parse(typeof(SgScheduleType), (string)lRow[0]));
			// The wizard ticks only Lunes and Jueves, and the properties add Sábado. Domingo is
			// checked as already ticked when the properties open, so it comes from the wizard
			// itself.
			Assert.Equal("Domingo,Lunes,Jueves,Sábado", lRow[1]);
			// The server's next run, as its schedule manager logs it once the properties were saved.
			string lNext = null;
			bool lJob = false;
			foreach (string lLine in mServer.Log.Split('\n'))
			{
				if (lLine.Contains("Starting Job: "))
					lJob = lLine.TrimEnd().EndsWith("Starting Job: " + lID);
				else if (lJob && lLine.Contains("Scheduled Time: "))
					lNext = lLine.Substring(lLine.IndexOf("Scheduled Time: ") + 16).Trim();
			}
			// Domingo, Lunes, Jueves and Sábado as DayOfWeek values.
			Assert.Contains(DateTime.Parse(lNext).DayOfWeek, new DayOfWeek[] { DayOfWeek.Sunday, DayOfWeek.Monday, DayOfWeek.Thursday, DayOfWeek.Saturday });
		}

		[Fact]
		public void JobDeleteRemovesItAndItsTasks()
		{
			SgDataMartModel lMart = NewMart(NewRepository("tgt", null));
			SgJobModel lJob = NewJob(lMart.ID, "Trabajo" + mSuffix);
			SgTaskModel lTask = NewEtlTask(lJob.ID, "Tarea", lMart.TargetRepositoryID, null);
			Run("DeleteJob", lJob.ID.ToString());
			Assert.Empty(mServer.Query("SELECT * FROM job WHERE id=" + lJob.ID).Rows);
			Assert.Empty(mServer.Query("SELECT * FROM task WHERE id=" + lTask.ID).Rows);
		}

		[Fact]
		public void NewEtlAndCubeTasksTakeTheirParametersAndDependencies()
		{
			SgRepositoryModel lSource = NewRepository("src", null);
			SgDataMartModel lMart = NewMart(NewRepository("tgt", null), lSource);
			SgCubeModel lCube = NewCube(lMart.ID, "Ventas" + mSuffix);
			SgJobModel lJob = NewJob(lMart.ID, "Trabajo" + mSuffix);
			SgTaskModel lFirst = NewEtlTask(lJob.ID, "Primera", lSource.ID, null);
			// A temp file unique to this test, given to the wizard's file dialog by path.
			string lTransformation = Path.Combine(Path.GetTempPath(), "c4-transformation" + mSuffix.Trim() + ".xml");
			File.WriteAllText(lTransformation, "<Transformation><Table source=\"ventas\" create=\"true\"/></Transformation>");
			Run("NewTasks", lJob.ID.ToString(), lSource.Name, lTransformation, lFirst.Name, lCube.Name, lSource.ID.ToString(), lFirst.ID.ToString(), lCube.ID.ToString());

			DataTable lEtl = mServer.Query("SELECT * FROM task WHERE name='Extraccion' AND jobid=" + lJob.ID);
			Assert.Single(lEtl.Rows);
			Assert.Contains(lFirst.ID.ToString(), (string)lEtl.Rows[0]["dependson"]);
			// The server keeps the transformation in a file of its own and the file's name in the task's parameters.
			XmlDocument lParameters = new XmlDocument();
			lParameters.LoadXml((string)lEtl.Rows[0]["parameters"]);
			Assert.Contains("ventas", File.ReadAllText(((XmlElement)lParameters.SelectSingleNode("//Parameter[@name='TransformationXML']")).GetAttribute("value")));
			DataTable lCubeTask = mServer.Query("SELECT * FROM task WHERE name='Armado' AND jobid=" + lJob.ID);
			Assert.Single(lCubeTask.Rows);
			Assert.Equal(SgTaskType.Cube, (SgTaskType)Enum.Parse(typeof(SgTaskType), (string)lCubeTask.Rows[0]["type"]));
		}

		[Fact]
		public void TaskPropertiesRenameItAndAddADependency()
		{
			SgRepositoryModel lTarget = NewRepository("tgt", null);
			// Target and source are the same repository, so ETL tasks reading from the target are
			// among the mart's sources.
			SgDataMartModel lMart = NewMart(lTarget, lTarget);
			SgJobModel lJob = NewJob(lMart.ID, "Trabajo" + mSuffix);
			SgTaskModel lFirst = NewEtlTask(lJob.ID, "Primera", lMart.TargetRepositoryID, null);
			SgTaskModel lSecond = NewEtlTask(lJob.ID, "Segunda", lMart.TargetRepositoryID, null);
			Run("TaskProperties", lSecond.ID.ToString(), "Renombrada", lFirst.Name, lFirst.ID.ToString());
			DataTable lRows = mServer.Query("SELECT * FROM task WHERE id=" + lSecond.ID);
			Assert.Equal("Renombrada", lRows.Rows[0]["name"]);
			Assert.Contains(lFirst.ID.ToString(), (string)lRows.Rows[0]["dependson"]);
		}

		[Fact]
		public void TaskRunNowCopiesItsRowsAndShowsInTheHistory()
		{
			SgRepositoryModel lSource = NewRepository("src", "CREATE TABLE ventas (id int PRIMARY KEY, monto int); INSERT INTO ventas VALUES (1, 10), (2, 20), (3, 30);");
			SgDataMartModel lMart = NewMart(NewRepository("tgt", null));
			SgJobModel lJob = NewJob(lMart.ID, "Trabajo" + mSuffix);
			SgTaskModel lTask = NewEtlTask(lJob.ID, "Copia" + mSuffix, lSource.ID, null);
			Run("RunTask", lTask.ID.ToString());
			WaitForHistory(lTask.ID);
			Assert.Equal(3, Warehouse.Query(lMart.Name, "SELECT * FROM ventas").Rows.Count);
			Run("TaskHistory", lTask.Name);
		}

		[Fact]
		public void DataMartUpdateXmlHoldsTheRowsOfItsTablesSinceItsLastUpdate()
		{
			SgDataMartModel lMart = NewMart(NewRepository("tgt", null));
			mServer.Query("INSERT INTO datamarttable (datamartid, datamarttablename) VALUES (" + lMart.ID + ", 'clientes')");
			string lMartFile = Path.Combine(Path.GetTempPath(), "c4-datamart" + mSuffix.Trim() + ".xml");
			string lUpdateFile = Path.Combine(Path.GetTempPath(), "c4-update" + mSuffix.Trim() + ".xml");
			Run("DataMartUpdateXml", lMart.ID.ToString(), lMartFile, lUpdateFile);

			// The file a remote task reads from its directory: the clients made since 2000-01-01 as INSERTs.
			XmlDocument lUpdate = new XmlDocument();
			lUpdate.Load(lUpdateFile);
			Assert.Equal(lMart.ID.ToString(), lUpdate.DocumentElement.GetAttribute("dataMartID"));
			Assert.Contains("'Ana'", lUpdate.OuterXml);
			Assert.Contains("'Luis'", lUpdate.OuterXml);
		}

		[Fact]
		public void NewRemoteTaskDependsOnAnotherTask()
		{
			SgDataMartModel lMart = NewMart(NewRepository("tgt", null));
			// Made remote through the server's own action, so the client's task wizard offers the
			// remote task type.
			lMart.Type = SgDataMartType.Remote;
			mServer.Execute(mSession.ID, SgActionName.DataMartProperties, lMart);
			SgJobModel lJob = NewJob(lMart.ID, "Trabajo" + mSuffix);
			SgTaskModel lFirst = NewTask(lJob.ID, "Primera", SgTaskType.RETL, "Directory", "");
			Run("NewRemoteTask", lJob.ID.ToString(), lFirst.Name, lFirst.ID.ToString());

			DataTable lRows = mServer.Query("SELECT * FROM task WHERE name='Remota' AND jobid=" + lJob.ID);
			Assert.Single(lRows.Rows);
			Assert.Equal(SgTaskType.RETL, (SgTaskType)Enum.Parse(typeof(SgTaskType), (string)lRows.Rows[0]["type"]));
			Assert.Contains(lFirst.ID.ToString(), (string)lRows.Rows[0]["dependson"]);
		}

		#endregion

		#region Server-side set-up

		private SgRepositoryModel NewRepository(string aPrefix, string aSql)
		{
			// Every warehouse made for a test is listed so Dispose drops it. One repository folder
			// serves all of the test's repositories.
			string lDatabase = Warehouse.Create("c4" + aPrefix, aSql);
			mWarehouses.Add(lDatabase);
			if (mRepositoryFolder == null)
				mRepositoryFolder = ClientModels.NewFolder(mServer, mSession, "Repositorios" + mSuffix, SgFolderType.Repository);
			SgRepositoryModel lRepository = new SgRepositoryModel(0);
			ClientModels.Stamp(lRepository, mSession);
			lRepository.FolderID = mRepositoryFolder.ID;
			lRepository.Name = lDatabase;
			lRepository.Description = "";
			lRepository.Type = SgDataSourceDbDbms.PostgreSql;
			lRepository.Server = "127.0.0.1";
			lRepository.Port = "5432";
			lRepository.DbName = lDatabase;
			lRepository.UserName = "minevan";
			lRepository.UserPassword = "minevan";
			lRepository.Timeout = 30;
			return new SgRepositoryModel(mServer.Execute(mSession.ID, SgActionName.RepositoryNew, lRepository).DocumentElement, null);
		}

		private SgDataMartModel NewDataMart(int aFolderID, int aTargetRepositoryID, string aName, params int[] aSourceRepositoryIDs)
		{
			SgDataMartModel lMart = new SgDataMartModel(0);
			ClientModels.Stamp(lMart, mSession);
			lMart.Name = aName;
			lMart.Description = "";
			lMart.FolderID = aFolderID;
			lMart.CanBeModified = true;
			lMart.Type = SgDataMartType.Mixed;
			lMart.TargetRepositoryID = aTargetRepositoryID;
			foreach (int lSourceID in aSourceRepositoryIDs)
				lMart.SourceRepositoryIDs.Add(lSourceID, lSourceID);
			// 20000101 is 2000-01-01 as an int date. The clientes rows of the RETL source are from
			// 2010, so they are newer and go into the update XML.
			lMart.LastDataMartUpdateDate = 20000101;
			lMart.Code = SgCryptographyTools.EncryptText("MINEVAN@" + aFolderID);
			return new SgDataMartModel(mServer.Execute(mSession.ID, SgActionName.DataMartNew, lMart).DocumentElement, null);
		}


		/// <summary>A data mart (in a folder of its own) whose target is aTarget and whose sources (those its ETL tasks can read) are aSources; its name is aTarget's database.</summary>
		private SgDataMartModel NewMart(SgRepositoryModel aTarget, params SgRepositoryModel[] aSources)
		{
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, "Modulos" + mSuffix + " " + aTarget.ID, SgFolderType.DataMart);
			// The mart is named after its target's database, and tests read the mart's warehouse
			// with Warehouse.Query(lMart.Name, ...). Keep the two equal.
			return NewDataMart(lFolder.ID, aTarget.ID, aTarget.Name, Array.ConvertAll(aSources, delegate(SgRepositoryModel aSource) { return aSource.ID; }));
		}

		private SgCubeModel NewCube(int aDataMartID, string aName)
		{
			SgCubeModel lCube = new SgCubeModel(0);
			ClientModels.Stamp(lCube, mSession);
			lCube.Name = aName;
			lCube.Description = "";
			lCube.CubeName = "Ventas";
			lCube.DataMartID = aDataMartID;
			lCube.Code = "code";
			lCube.CreateCubeStatement = "DIMENSION [Producto], LEVEL [Producto], MEASURE [Monto] FUNCTION SUM,";
			lCube.InsertIntoStatement = "[Producto].[Producto], [Measures].[Monto],";
			lCube.SelectFromStatement = "SELECT producto, monto FROM hechos";
			return new SgCubeModel(mServer.Execute(mSession.ID, SgActionName.CubeNew, lCube).DocumentElement, null);
		}

		private SgJobModel NewJob(int aDataMartID, string aName)
		{
			SgJobModel lJob = new SgJobModel(0);
			ClientModels.Stamp(lJob, mSession);
			lJob.Name = aName;
			lJob.Description = "";
			lJob.DataMartID = aDataMartID;
			lJob.ScheduleType = SgScheduleType.Nunca;
			lJob.StartDate = DateTime.Now.ToIntDate();
			lJob.StartTime = DateTime.Now.ToIntTime();
			lJob.Frequency = 1;
			lJob.Days = new ArrayList();
			lJob.Months = new ArrayList();
			lJob.MonthlyDay = "";
			lJob.State = SgJobState.Stopped;
			return new SgJobModel(mServer.Execute(mSession.ID, SgActionName.JobNew, lJob).DocumentElement, null);
		}

		private SgTaskModel NewTask(int aJobID, string aName, SgTaskType aType, string aParameter, string aValue)
		{
			SgTaskModel lTask = new SgTaskModel(0);
			ClientModels.Stamp(lTask, mSession);
			lTask.Name = aName;
			lTask.Description = "";
			lTask.Type = aType;
			lTask.JobID = aJobID;
			lTask.Parameters[aParameter] = aValue;
			return Sent(lTask);
		}

		private SgTaskModel NewEtlTask(int aJobID, string aName, int aSourceRepositoryID, string aFilter)
		{
			SgTaskModel lTask = new SgTaskModel(0);
			ClientModels.Stamp(lTask, mSession);
			lTask.Name = aName;
			lTask.Description = "";
			lTask.Type = SgTaskType.ETL;
			lTask.JobID = aJobID;
			lTask.Parameters["SourceRepositoryID"] = aSourceRepositoryID.ToString();
			lTask.Parameters["TransformationXML"] = "<Transformation><Table source=\"ventas\" create=\"true\" clear=\"true\"/></Transformation>";
			lTask.Parameters["FilterXML"] = aFilter ?? "";
			return Sent(lTask);
		}

		/// <summary>Sends a new task; its id is read back from the database.</summary>
		private SgTaskModel Sent(SgTaskModel aTask)
		{
			mServer.Execute(mSession.ID, SgActionName.TaskNew, aTask);
			// The id is found by job id and name, so task names must be unique within a job. If no
			// row comes back, Rows[0] throws.
			aTask.ID = (int)mServer.Query("SELECT id FROM task WHERE jobid=" + aTask.JobID + " AND name='" + aTask.Name + "'").Rows[0][0];
			return aTask;
		}

		/// <summary>Waits until the task's last run has ended well.</summary>
		private void WaitForHistory(int aTaskID)
		{
			DateTime lEnd = DateTime.Now.AddSeconds(90);
			while (true)
			{
				DataTable lRows = mServer.Query("SELECT taskstate, message FROM taskhistory WHERE taskid=" + aTaskID);
				// Only the first row returned is looked at, and only Ended counts as done. Any
				// other state keeps polling every 500 ms until the 90 s are up, and the assertion
				// then shows that state and its message.
				if (lRows.Rows.Count > 0 && (SgTaskState)Enum.Parse(typeof(SgTaskState), (string)lRows.Rows[0][0]) == SgTaskState.Ended)
					return;
				Assert.True(DateTime.Now < lEnd, "the task did not end well: " + (lRows.Rows.Count > 0 ? lRows.Rows[0][0] + " " + lRows.Rows[0][1] : "no run"));
				Thread.Sleep(500);
			}
		}
		#endregion

		#region Client

		/// <summary>Starts the client (once per test) and runs a scenario of <see cref="DataMartScenarios"/>; returns what it reports.</summary>
		private string Run(string aScenario, params string[] aArguments)
		{
			// One client per server. A fixture with another port stops the running client and
			// starts a new one in a new AppDomain, because statics such as Shown, Exceptions and
			// the Dialogs queue live per domain.
			if (sRunner == null || sPort != mServer.TcpPort)
			{
				if (sRunner != null)
					sRunner.Stop();
				string lFolder = Path.Combine(Path.GetTempPath(), "minevan-c4-" + mSuffix.Trim());
				AppDomainSetup lSetup = new AppDomainSetup();
				// The client domain loads its assemblies from the test assembly's folder, so
				// DataMartClientRunner and the client types resolve there too.
				lSetup.ApplicationBase = Path.GetDirectoryName(new Uri(typeof(DataMartTests).Assembly.CodeBase).LocalPath);
				lSetup.ConfigurationFile = WriteConfig(lFolder);
				AppDomain lDomain = AppDomain.CreateDomain("client-c4", null, lSetup);
				// The runner is a MarshalByRefObject, so this is a proxy. Its calls run inside the
				// client domain.
				sRunner = (DataMartClientRunner)lDomain.CreateInstanceAndUnwrap(typeof(DataMartClientRunner).Assembly.FullName, typeof(DataMartClientRunner).FullName);
				sPort = mServer.TcpPort;
				string lStarted = sRunner.Start(120);
				// On failure the message includes every log the client wrote under its data
				// folder.
				Assert.True(lStarted == null, "the client did not start: " + lStarted + "\n" + ReadLog(lFolder));
				// Copied into a local so the exit handler stops this runner, even if sRunner is
				// replaced later.
				DataMartClientRunner lRunner = sRunner;
				// The client domain is never unloaded, so its UI thread is closed when the process
				// exits. Errors from a client already gone are ignored.
				AppDomain.CurrentDomain.ProcessExit += delegate { try { lRunner.Stop(); } catch (Exception) { } };
			}
			string[] lResult = sRunner.Run(aScenario, aArguments, 90);
			Assert.True(lResult[0] == "ok", aScenario + " failed: " + lResult[1]);
			return lResult[1];
		}

		private string WriteConfig(string aFolder)
		{
			// The client's folders exist before it starts, all under one folder per client so
			// ReadLog can find its logs.
			foreach (string lName in new string[] { "log", "cubes", "cubesdata", "index", "images" })
				Directory.CreateDirectory(Path.Combine(aFolder, lName));
			Dictionary<string, string> lSettings = new Dictionary<string, string>();
			lSettings["LogPath"] = Path.Combine(aFolder, "log");
			lSettings["LogLevel"] = "4";
			lSettings["DataPath"] = aFolder;
			lSettings["Protocol"] = "TCP";
			lSettings["IPAddress"] = "127.0.0.1";
			// The client connects to this fixture's server by its TCP port, which is also what Run
			// compares to decide whether to restart the client.
			lSettings["Port"] = mServer.TcpPort.ToString();
			lSettings["WorkingOffline"] = "False";
			lSettings["UpdateInterval"] = "2";
			lSettings["MaximumFileDownloads"] = "2";
			lSettings["CubesDir"] = Path.Combine(aFolder, "cubes");
			lSettings["CubesDataDir"] = Path.Combine(aFolder, "cubesdata");
			lSettings["IndexDir"] = Path.Combine(aFolder, "index");
			lSettings["ImagesPath"] = Path.Combine(aFolder, "images");
			lSettings["Minevan"] = "false";
			lSettings["FirstTimeExecuted"] = "false";
			XmlDocument lDocument = new XmlDocument();
			lDocument.LoadXml("<configuration><appSettings/></configuration>");
			foreach (KeyValuePair<string, string> lPair in lSettings)
			{
				XmlElement lAdd = lDocument.CreateElement("add");
				lAdd.SetAttribute("key", lPair.Key);
				lAdd.SetAttribute("value", lPair.Value);
				lDocument.DocumentElement.FirstChild.AppendChild(lAdd);
			}
			// The client reads this file through ConfigurationFile of its AppDomain, so its name
			// is free; it is named like the client's own config.
			string lPath = Path.Combine(aFolder, "Minevan.Rentalin.Client.exe.config");
			lDocument.Save(lPath);
			return lPath;
		}

		private static string ReadLog(string aFolder)
		{
			string lText = "";
			if (Directory.Exists(aFolder))
				foreach (string lFile in Directory.GetFiles(aFolder, "*.log", SearchOption.AllDirectories))
					lText += File.ReadAllText(lFile);
			return lText;
		}

		#endregion
	}

	/// <summary>
	/// The server of these tests: its remote-ETL source (RETLDB* keys, read by the data mart's update XML) is a
	/// warehouse made here, holding table clientes with two rows made in 2010.
	/// </summary>
	public class DataMartServer : TestServer, IDisposable
	{
		/// <summary>
		/// Hides the base's constant, so this collection gets a server of its own.
		/// </summary>
		public new const string Collection = "Client data mart server";

		/// <summary>The remote-ETL source warehouse.</summary>
		public static string RetlSource { get; private set; }

		/// <summary>
		/// RetlSettings runs before the base constructor, so the RETL warehouse exists, and
		/// RetlSource is set, before the server reads its settings.
		/// </summary>
		public DataMartServer() : base(RetlSettings())
		{
		}

		private static Dictionary<string, string> RetlSettings()
		{
			RetlSource = Warehouse.Create("c4retl",
				"CREATE TABLE clientes (id int PRIMARY KEY, nombre varchar(40) NOT NULL, fecha_creacion date NOT NULL, fecha_modificacion date NOT NULL);" +
				"INSERT INTO clientes VALUES (1, 'Ana', '2010-01-01', '2010-01-01'), (2, 'Luis', '2010-02-01', '2010-02-01');");
			Dictionary<string, string> lSettings = new Dictionary<string, string>();
			lSettings["RETLDBVendor"] = "POSTGRESQL";
			lSettings["RETLDBServerName"] = "127.0.0.1";
			lSettings["RETLDBName"] = RetlSource;
			lSettings["RETLDBUserName"] = "minevan";
			lSettings["RETLDBPassword"] = SgCryptographyTools.EncryptText("minevan");
			lSettings["RETLDBTimeOut"] = "30";
			return lSettings;
		}

		/// <summary>
		/// DataMartServer lists IDisposable again, so xUnit's Dispose call lands here even though
		/// this method hides the base one. The base server is stopped before its RETL warehouse is
		/// dropped.
		/// </summary>
		public new void Dispose()
		{
			base.Dispose();
			Warehouse.Drop(RetlSource);
		}
	}

	[CollectionDefinition(DataMartServer.Collection)]
	public class DataMartServerCollection : ICollectionFixture<DataMartServer>
	{
	}

	/// <summary>Runs the client in the AppDomain it is created in and scenarios on its UI thread.</summary>
	public class DataMartClientRunner : MarshalByRefObject
	{
		private Thread mThread;
		private string mFailure;

		/// <summary>Starts the client; null once its main form shows, else why not.</summary>
		public string Start(int aSeconds)
		{
			// The client runs on its own STA thread, as WinForms needs. The thread is a background
			// thread, so it does not keep the test process alive.
			mThread = new Thread(delegate()
			{
				try { new DataMartClientApplication(); }
				catch (Exception lException) { mFailure = lException.ToString(); }
			});
			mThread.SetApartmentState(ApartmentState.STA);
			mThread.IsBackground = true;
			mThread.Start();
			DateTime lEnd = DateTime.Now.AddSeconds(aSeconds);
			while (!DataMartClientApplication.Shown.WaitOne(200))
			{
				// A client that threw or whose thread ended is reported straight away with
				// everything it recorded, rather than after the full wait.
				if (mFailure != null || !mThread.IsAlive)
					return "stopped: " + mFailure + string.Join("\n", DataMartClientApplication.Exceptions.ToArray());
				if (DateTime.Now > lEnd)
					return "timeout";
			}
			return null;
		}

		/// <summary>Runs a scenario on the UI thread: { "ok"|"failed", text }.</summary>
		public string[] Run(string aScenario, string[] aArguments, int aSeconds)
		{
			string[] lResult = null;
			Form lForm = SgClApplication.Application.MainForm;
			// Scenarios touch forms, so they run on the main form's UI thread. BeginInvoke and a
			// bounded wait keep the test thread free to give up after aSeconds.
			IAsyncResult lCall = lForm.BeginInvoke((MethodInvoker)delegate { lResult = DataMartScenarios.Run(aScenario, aArguments); });
			// On timeout the scenario is not stopped; it keeps running on the UI thread, and the
			// open dialogs are described to show where it hung.
			if (!lCall.AsyncWaitHandle.WaitOne(aSeconds * 1000))
				return new string[] { "failed", "timeout; dialogs: " + Dialogs.Describe() };
			lForm.EndInvoke(lCall);
			return lResult;
		}

		public void Stop()
		{
			Form lForm = SgClApplication.Application.MainForm;
			if (lForm != null && !lForm.IsDisposed)
				lForm.BeginInvoke((MethodInvoker)delegate { lForm.Close(); });
			mThread.Join(30000);
		}
	}

	/// <summary>The client with the test's edition (set once logged in, before the trees fill) and exceptions recorded.</summary>
	public class DataMartClientApplication : SgClApplication
	{
		public static readonly ManualResetEvent Shown = new ManualResetEvent(false);
		public static readonly List<string> Exceptions = new List<string>();

		public override string Name { get { return "Minevan.Rentalin.Client.Tests"; } }

		public override SgClSplashForm GetSplashForm() { return new SgClSplashForm(); }

		/// <summary>
		/// Sets the edition before the main form is made (its menus and trees read it); the log-in dialog that
		/// edition asks for is answered with the administrator's password.
		/// </summary>
		protected override SgClMainForm GetMainForm()
		{
			mEdition = SgEdition.Professional;
			// UI-thread exceptions go to ProcessException, so they land in Exceptions and fail the
			// running scenario instead of only showing an error dialog.
			System.Windows.Forms.Application.ThreadException += delegate(object aSender, ThreadExceptionEventArgs aEvent) { ProcessException(null, aEvent.Exception); };
			Dialogs.Reset();
			// Queued before the main form is made, because the log-in dialog this edition asks for
			// opens while the form is being set up. The user is picked by matching each item's
			// ToString with TestServer.AdminName.
			Dialogs.Expect<SgClUserLoginForm>(delegate(SgClUserLoginForm aForm)
			{
				foreach (object lUser in aForm.UserComboBox.Items)
					if (lUser.ToString() == TestServer.AdminName)
						aForm.UserComboBox.SelectedItem = lUser;
				aForm.PasswordTextBox.Text = "admin";
				DataMartScenarios.Click(aForm, "Aceptar");
			});
			SgClMainForm lForm = new SgClMainForm();
			// Start polls this event. It is static, so it is set only once per AppDomain, which is
			// one reason the client is started only once per domain.
			lForm.Shown += delegate { Shown.Set(); };
			return lForm;
		}

		public override void ProcessException(object aContainerForm, Exception aException)
		{
			// Locked because ProcessException can be called from threads other than the UI thread.
			lock (Exceptions)
				Exceptions.Add(aException.ToString());
			Log.Write(this, aException.ToString(), Minevan.Core.App.DxLogLevel.Critical);
		}
	}

	/// <summary>
	/// Answers the dialogs the client opens while a scenario runs: each expectation handles the next dialog of its
	/// type (message boxes are recorded and answered); a dialog nobody expects fails the scenario.
	/// </summary>
	public static class Dialogs
	{
		private class Expectation
		{
			public string TypeName;
			public Action<Form> Handle;
		}

		private static readonly List<Expectation> mExpected = new List<Expectation>();
		private static readonly List<Form> mHandled = new List<Form>();
		private static readonly List<string> mMessages = new List<string>();
		private static readonly List<string> mUnexpected = new List<string>();
		private static System.Windows.Forms.Timer mTimer;

		/// <summary>The next dialog of type T gets aHandle (which fills it and confirms or cancels it).</summary>
		public static void Expect<T>(Action<T> aHandle) where T : Form
		{
			Add(typeof(T).Name, delegate(Form aForm) { aHandle((T)aForm); });
		}

		/// <summary>The next message box: its text is recorded, aResult answers it.</summary>
		public static void ExpectMessage(DialogResult aResult)
		{
			Add("MessageBoxForm", delegate(Form aForm) { aForm.DialogResult = aResult; });
		}

		/// <summary>The next file dialog: aPath is chosen.</summary>
		public static void ExpectFile(string aPath)
		{
			// The file dialog shows up as a managed form of type "DialogForm". Its FileDialog is
			// read from an "owner" field found anywhere in the form's base types. The name box and
			// the open button are private fields of FileDialog. If any of these fields is absent,
			// GetField gives null, the handler throws, and the throw is recorded as a problem and
			// the dialog cancelled.
			Add("DialogForm", delegate(Form aForm)
			{
				FieldInfo lOwner = null;
				for (Type lType = aForm.GetType(); lOwner == null && lType != null; lType = lType.BaseType)
					lOwner = lType.GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				// Typed in the dialog's file name box and confirmed with its open button, as a user does.
				FileDialog lDialog = (FileDialog)lOwner.GetValue(aForm);
				FieldInfo lNameBox = typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic);
				FieldInfo lOpen = typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic);
				((Control)lNameBox.GetValue(lDialog)).Text = aPath;
				((Button)lOpen.GetValue(lDialog)).PerformClick();
			});
		}

		private static int mHandling;

		/// <summary>Expectations not met yet, or met and not yet handled.</summary>
		public static int Pending { get { return mExpected.Count + mHandling; } }

		public static void Reset()
		{
			mExpected.Clear();
			mHandling = 0;
			mMessages.Clear();
			mUnexpected.Clear();
			if (mTimer == null)
			{
				mTimer = new System.Windows.Forms.Timer();
				mTimer.Interval = 100;
				mTimer.Tick += ProcessTick;
			}
			mTimer.Start();
		}

		/// <summary>Message boxes shown so far.</summary>
		public static string Messages { get { return string.Join("\n", mMessages.ToArray()); } }

		/// <summary>What is wrong: unexpected dialogs, expectations left.</summary>
		public static string Problems()
		{
			List<string> lProblems = new List<string>(mUnexpected);
			foreach (Expectation lExpectation in mExpected)
				lProblems.Add("expected but not shown: " + lExpectation.TypeName);
			return string.Join("\n", lProblems.ToArray());
		}

		public static string Describe()
		{
			List<string> lOpen = new List<string>();
			foreach (Form lForm in Application.OpenForms)
				lOpen.Add(lForm.GetType().Name + "(" + lForm.Text + ")");
			return "open: " + string.Join(", ", lOpen.ToArray()) + "; messages: " + Messages + "; " + Problems();
		}

		private static void Add(string aTypeName, Action<Form> aHandle)
		{
			Expectation lExpectation = new Expectation();
			lExpectation.TypeName = aTypeName;
			lExpectation.Handle = aHandle;
			mExpected.Add(lExpectation);
		}

		/// <summary>
		/// Each tick handles at most one dialog: the last visible form in Application.OpenForms
		/// that is not the main or splash form and was never handled before. Expectations are
		/// strictly ordered, so every Expect must be queued before the click or action that opens
		/// its dialog, and in the order the dialogs appear.
		/// </summary>
		private static void ProcessTick(object aSender, EventArgs aEvent)
		{
			Form lTop = null;
			foreach (Form lForm in Application.OpenForms)
				if (lForm.Visible && !(lForm is SgClMainForm) && !(lForm is SgClSplashForm) && !mHandled.Contains(lForm))
					lTop = lForm;
			if (lTop == null)
				return;
			// Forms stay in mHandled for good (Reset does not clear it), so a dialog left open is
			// never handed to a second expectation.
			mHandled.Add(lTop);
			string lName = lTop.GetType().Name;
			Log("dialog " + lName + " (" + lTop.Text + ") " + (lName == "MessageBoxForm" ? MessageText(lTop) : ""));
			if (lName == "MessageBoxForm")
				mMessages.Add(MessageText(lTop));
			Expectation lNext = mExpected.Count > 0 ? mExpected[0] : null;
			// A dialog whose type name is not the head of the queue counts as unexpected and is
			// cancelled. The queue is left as it was, so the expectation it was meant for is
			// reported later as "expected but not shown".
			if (lNext == null || lNext.TypeName != lName)
			{
				mUnexpected.Add("unexpected " + lName + " (" + lTop.Text + ") " + (lName == "MessageBoxForm" ? MessageText(lTop) : ""));
				// For a form shown modally, setting DialogResult closes it with Cancel.
				lTop.DialogResult = DialogResult.Cancel;
				return;
			}
			mExpected.RemoveAt(0);
			// Counted until the queued handler has run, so that Pending, and with it
			// WaitForDialogs, covers handlers that have been taken off the queue but have not
			// finished.
			mHandling++;
			// Handled after this tick returns, so that the dialogs the handler opens get ticks of their own.
			lTop.BeginInvoke((MethodInvoker)delegate
			{
				try
				{
					lNext.Handle(lTop);
				}
				catch (Exception lException)
				{
					mUnexpected.Add("handling " + lName + ": " + lException);
					if (lTop.Visible)
						lTop.DialogResult = DialogResult.Cancel;
				}
				finally
				{
					mHandling--;
				}
			});
		}

		private static void Log(string aText)
		{
			if (SgClApplication.Application != null)
				SgClApplication.Application.Log.Write(typeof(Dialogs), aText, Minevan.Core.App.DxLogLevel.Critical);
		}

		/// <summary>
		/// Message box text is not exposed, so every non-null string field declared between the
		/// form's own type and Form is collected. The result can hold the caption and button texts
		/// as well as the message, which is why checks on it use Contains.
		/// </summary>
		private static string MessageText(Form aForm)
		{
			List<string> lTexts = new List<string>();
			for (Type lType = aForm.GetType(); lType != typeof(Form); lType = lType.BaseType)
				foreach (FieldInfo lField in lType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (lField.FieldType == typeof(string) && lField.GetValue(aForm) != null)
						lTexts.Add((string)lField.GetValue(aForm));
			return string.Join(" ", lTexts.ToArray());
		}
	}

	/// <summary>The scenarios, run on the client's UI thread by <see cref="DataMartClientRunner"/>.</summary>
	public static class DataMartScenarios
	{
		public static string[] Run(string aScenario, string[] aArguments)
		{
			// Each scenario starts with an empty queue, so expectations left from the previous
			// one, including the log-in one, cannot match its dialogs.
			Dialogs.Reset();
			DataMartClientApplication.Exceptions.Clear();
			try
			{
				// A scenario is any public static method of this class taking string[] and
				// returning string. An unknown name makes GetMethod return null, and the call then
				// throws into the catch below.
				string lText = (string)typeof(DataMartScenarios).GetMethod(aScenario).Invoke(null, new object[] { aArguments });
				// A scenario that returned normally still fails if a dialog was unexpected, an
				// expectation was left unmet, or the client recorded an exception while it ran.
				string lProblems = Dialogs.Problems() + string.Join("\n", DataMartClientApplication.Exceptions.ToArray());
				if (lProblems.Length > 0)
					return new string[] { "failed", lProblems + "\nmessages: " + Dialogs.Messages };
				return new string[] { "ok", lText + "\n" + Dialogs.Messages };
			}
			catch (Exception lException)
			{
				// Exceptions thrown inside the scenario arrive wrapped by reflection. The inner
				// one carries the Check message.
				Exception lInner = lException is TargetInvocationException ? lException.InnerException : lException;
				return new string[] { "failed", lInner + "\n" + Dialogs.Describe() + "\n" + string.Join("\n", DataMartClientApplication.Exceptions.ToArray()) };
			}
		}

		#region Scenarios

		/// <summary>[folder id, name, source repository, target repository]</summary>
		public static string NewDataMart(string[] a)
		{
			Dialogs.Expect<SgClDataMartWizardForm>(delegate(SgClDataMartWizardForm aForm)
			{
				SgClDataMartWizardControl lControl = aForm.DataMartWizardControl;
				Next(aForm);
				lControl.NamePage.NameTextBox.Text = a[1];
				lControl.NamePage.DescriptionTextArea.Text = "Ventas y clientes";
				Next(aForm);
				// Queued before "Aumentar", the click that opens the repository selector.
				Dialogs.Expect<SgClSelectRepositoryForm>(delegate(SgClSelectRepositoryForm aSelect)
				{
					Select(aSelect.RepositoryFolderTreeView, a[2]);
					Click(aSelect, "Aceptar");
				});
				Click(lControl.DataMartSourcesWizardPage, "Aumentar");
				Next(aForm);
				Select(Find<DxTreeView>(lControl.DataMartTargetWizardPage), a[3]);
				Next(aForm);
				AddParameter(lControl.DataMartParamsWizardPage, "Region", "Norte", false);
				aForm.ButtonPanel.FinishButton.PerformClick();
			});
			SgDataMartModel lMart = (SgDataMartModel)Execute(SgActionName.NEW_DATAMART, DataMartTree(), Folder(a[0]));
			Check(lMart != null && lMart.ID > 0, "no data mart came back");
			Check("Norte".Equals(lMart.Parameters["Region"]), "the parameter was not kept");
			Check(lMart.SourceRepositoryIDs.Count == 1, "the source repository was not kept");
			// Also waits for the new mart's node, so the next scenario finds it in the tree.
			WaitForNode(a[1]);
			return "";
		}

		/// <summary>[folder id, name of an existing data mart]: a duplicate name sends the wizard back; a parameter twice is refused.</summary>
		public static string DataMartChecks(string[] a)
		{
			// Waits until the existing mart has reached the client, so the wizard's duplicate
			// check can see it.
			DataMart(a[2]);
			Dialogs.Expect<SgClDataMartWizardForm>(delegate(SgClDataMartWizardForm aForm)
			{
				SgClDataMartWizardControl lControl = aForm.DataMartWizardControl;
				Next(aForm);
				lControl.NamePage.NameTextBox.Text = a[1];
				// Queued before Next because the refusal of the duplicate name opens on that
				// click.
				Dialogs.ExpectMessage(DialogResult.OK);
				Next(aForm);
				// Index 1 is the name page. The page list runs welcome, name, sources, target,
				// parameters, which is why NewDataMart reaches the parameters page after four Next
				// clicks and this jumps straight to index 4.
				Check(lControl.SelectedPageIndex == 1, "the wizard went on with a duplicate name");
				lControl.NamePage.NameTextBox.Text = a[1] + " otro";
				lControl.SelectedPageIndex = 4;
				AddParameter(lControl.DataMartParamsWizardPage, "Region", "Norte", false);
				// The second "Region" opens the parameter form and then a refusal message, so both
				// are expected, in that order.
				AddParameter(lControl.DataMartParamsWizardPage, "Region", "Sur", true);
				Check(lControl.DataMartParamsWizardPage.Parameters.Count == 1, "the parameter was added twice");
				aForm.ButtonPanel.CancelButton.PerformClick();
			});
			object lResult = Execute(SgActionName.NEW_DATAMART, DataMartTree(), Folder(a[0]));
			Check(lResult == null, "a cancelled wizard made a data mart");
			return "";
		}

		/// <summary>[data mart id, new name, new target repository, source repository]</summary>
		public static string DataMartProperties(string[] a)
		{
			SgDataMartModel lMart = DataMart(a[0]);
			Dialogs.Expect<SgClDataMartPropertiesForm>(delegate(SgClDataMartPropertiesForm aForm)
			{
				aForm.GeneralTabPage.NameTextBox.Text = a[1];
				ShowTab(aForm.SourceRepositoriesTabPage.RepositoryTreeView);
				Dialogs.Expect<SgClSelectRepositoryForm>(delegate(SgClSelectRepositoryForm aSelect)
				{
					Select(aSelect.RepositoryFolderTreeView, a[3]);
					Click(aSelect, "Aceptar");
				});
				Click(aForm.SourceRepositoriesTabPage, "Adicionar");
				foreach (object lItem in aForm.TargetComboBox.Items)
					if (lItem.ToString() == a[2])
						aForm.TargetComboBox.SelectedItem = lItem;
				aForm.ButtonPanel.OkButton.PerformClick();
			});
			SgDataMartModel lChanged = (SgDataMartModel)Execute(SgActionName.EDIT_DATAMART, DataMartTree(), lMart);
			Check(lChanged != null && lChanged.Name == a[1], "the properties were not sent");
			WaitForNode(a[1]);
			return "";
		}

		/// <summary>[data mart id]</summary>
		public static string DeleteDataMart(string[] a)
		{
			SgDataMartModel lMart = DataMart(a[0]);
			// Deleting a data mart asks twice; both confirmations are answered Yes.
			Dialogs.ExpectMessage(DialogResult.Yes);
			Dialogs.ExpectMessage(DialogResult.Yes);
			Check(Execute(SgActionName.DELETE_DATAMART, DataMartTree(), lMart) != null, "the data mart was not deleted");
			return "";
		}

		/// <summary>[data mart id, cube name]</summary>
		public static string NewCube(string[] a)
		{
			SgDataMartModel lMart = DataMart(a[0]);
			// The new cube action reads the selected node of the tree, so the mart's cube node is
			// selected first.
			SelectCubeRoot(lMart);
			Dialogs.Expect<SgClCubeWizardForm>(delegate(SgClCubeWizardForm aForm)
			{
				SgClCubeWizardControl lControl = aForm.WizardControl;
				Next(aForm);
				lControl.NameWizardPage.NameTextBox.Text = a[1];
				lControl.NameWizardPage.DescriptionTextArea.Text = "Ventas por producto";
				Next(aForm);
				SgClCubeParametersPanel lParameters = Find<SgClCubeParametersPanel>(lControl.ParametersWizardPage);
				lParameters.CreateCubeTextArea.Text = "DIMENSION [Producto], LEVEL [Producto], MEASURE [Monto] FUNCTION SUM,";
				lParameters.InsertIntoTextArea.Text = "[Producto].[Producto], [Measures].[Monto],";
				lParameters.SelectFromTextArea.Text = "SELECT producto, monto FROM hechos";
				lParameters.CubeNameTextBox.Text = "Ventas";
				Next(aForm);
				// Each parameter form is queued just before the "Agregar" that opens it. The facts
				// tab is shown first so its panel's button is the one clicked.
				Dialogs.Expect<DxParameterForm>(delegate(DxParameterForm aItem)
				{
					SetText(aItem, "Nombre", "Producto");
					SetText(aItem, "Niveles", "Producto");
					Click(aItem, "Aceptar");
				});
				Click(lControl.InformationWizardPage.DimensionsPanel, "Agregar");
				Dialogs.Expect<DxParameterForm>(delegate(DxParameterForm aItem)
				{
					SetText(aItem, "Nombre", "Monto");
					Click(aItem, "Aceptar");
				});
				ShowTab(lControl.InformationWizardPage.FactsPanel);
				Click(lControl.InformationWizardPage.FactsPanel, "Agregar");
				Next(aForm);
				Find<TextBoxBase>(lControl.SuggestionsWizardPage).Text = "Comparar por producto";
				Next(aForm);
				aForm.ButtonPanel.FinishButton.PerformClick();
			});
			SgCubeModel lCube = (SgCubeModel)Execute(SgActionName.NEW_CUBE, DataMartTree(), null);
			Check(lCube != null && lCube.ID > 0, "no cube came back");
			return "";
		}


		/// <summary>[cube id, description, suggestion]</summary>
		public static string CubeProperties(string[] a)
		{
			SgCubeModel lCube = (SgCubeModel)Model(SgMainModel.MainModel.CubeModelManager, a[0]);
			Dialogs.Expect<SgClCubePropertiesForm>(delegate(SgClCubePropertiesForm aForm)
			{
				aForm.GeneralTabPage.DescriptionTextArea.Text = a[1];
				ShowTab(aForm.CubeSuggestionsTabPage);
				Find<TextBoxBase>(aForm.CubeSuggestionsTabPage).Text = a[2];
				aForm.ButtonPanel.OkButton.PerformClick();
			});
			Check(Execute(SgActionName.EDIT_CUBE, DataMartTree(), lCube) != null, "the cube was not changed");
			return "";
		}

		/// <summary>[cube id]</summary>
		public static string DeleteCube(string[] a)
		{
			SgCubeModel lCube = (SgCubeModel)Model(SgMainModel.MainModel.CubeModelManager, a[0]);
			Dialogs.ExpectMessage(DialogResult.Yes);
			Check(Execute(SgActionName.DELETE_CUBE, DataMartTree(), lCube) != null, "the cube was not deleted");
			return "";
		}

		/// <summary>[cube task id, cube id]: its cube task run now builds it, the built cube downloads, the download window opens.</summary>
		public static string BuildCube(string[] a)
		{
			SgTaskModel lTask = (SgTaskModel)Model(SgMainModel.MainModel.TaskModelManager, a[0]);
			// Only waits until the cube has reached the client before the task runs.
			Model(SgMainModel.MainModel.CubeModelManager, a[1]);
			Execute(SgActionName.EXECUTE_TASK, DataMartTree(), lTask);
			// Closed as soon as it shows. WaitForDialogs then lets that happen before the scenario
			// returns, since a leftover expectation would fail it.
			Dialogs.Expect<SgClCubeDownloadForm>(delegate(SgClCubeDownloadForm aForm) { aForm.Close(); });
			Execute(SgActionName.ShowCubeDownload, DataMartTree(), null);
			WaitForDialogs();
			return "";
		}

		/// <summary>[cube id]: the built cube reaches the client's cubes folder (a folder of its own there, named by its id).</summary>
		public static string CubeDownloaded(string[] a)
		{
			string lFolder = SgClApplication.Application.ConfigurationReader["CubesDir"];
			DateTime lEnd = DateTime.Now.AddSeconds(60);
			// The scenario runs on the UI thread. DoEvents keeps that thread handling its
			// messages, the dialog timer among them, while it waits up to 60 s.
			while (!Directory.Exists(lFolder) || Directory.GetFiles(lFolder, "*", SearchOption.AllDirectories).Length == 0)
			{
				Check(DateTime.Now < lEnd, "the built cube was not downloaded; client cube state " + ((SgCubeModel)Model(SgMainModel.MainModel.CubeModelManager, a[0])).CubeState);
				Application.DoEvents();
				Thread.Sleep(200);
			}
			return string.Join(",", Directory.GetFiles(lFolder, "*", SearchOption.AllDirectories));
		}

		/// <summary>[data mart id, job name]: one job per schedule type.</summary>
		public static string NewJobs(string[] a)
		{
			SgDataMartModel lMart = DataMart(a[0]);
			foreach (SgScheduleType lType in new SgScheduleType[] { SgScheduleType.Daily, SgScheduleType.Weekly, SgScheduleType.Monthly, SgScheduleType.OneTime, SgScheduleType.NoSchedule })
			{
				// Each delegate gets its own copy of the loop value.
				SgScheduleType lScheduleType = lType;
				// The new job action reads the selected node, so the mart's "Trabajos" node is
				// selected again before each job.
				SelectRoot(lMart, "Trabajos");
				Dialogs.Expect<SgClJobWizardForm>(delegate(SgClJobWizardForm aForm)
				{
					Next(aForm);
					aForm.WizardControl.NameWizardPage.NameTextBox.Text = a[1] + " " + lScheduleType;
					Next(aForm);
					// The combo holds SgScheduleType values, so the value itself is selected.
					Find<ComboBox>(aForm.WizardControl.TypeWizardPage).SelectedItem = lScheduleType;
					Next(aForm);
					aForm.ButtonPanel.FinishButton.PerformClick();
				});
				SgJobModel lJob = (SgJobModel)Execute(SgActionName.NEW_JOB, DataMartTree(), null);
				Check(lJob != null, "no " + lScheduleType + " job came back: " + Dialogs.Describe());
			}
			return "";
		}

		/// <summary>[job id, new name]: renamed, its second task moved up.</summary>
		public static string JobProperties(string[] a)
		{
			SgJobModel lJob = (SgJobModel)Model(SgMainModel.MainModel.JobModelManager, a[0]);
			Model(SgMainModel.MainModel.TaskModelManager, a[2]);
			Model(SgMainModel.MainModel.TaskModelManager, a[3]);
			Dialogs.Expect<SgClJobPropertiesForm>(delegate(SgClJobPropertiesForm aForm)
			{
				aForm.GeneralTabPage.NameTextBox.Text = a[1];
				ShowTab(aForm.TaskOrderTabPage);
				SgClOrderTasksTreeView lTree = aForm.TaskOrderTabPage.TasksTreeView;
				// The tasks sit under the tree's first node in the order they were made; index 1
				// is the second one made.
				lTree.SelectedNode = lTree.Nodes[0].Nodes[1];
				Click(aForm.TaskOrderTabPage, "Arriba");
				aForm.ButtonPanel.OkButton.PerformClick();
			});
			Check(Execute(SgActionName.EDIT_JOB, DataMartTree(), lJob) != null, "the job was not changed");
			return "";
		}

		/// <summary>[job id]</summary>
		public static string RunJob(string[] a)
		{
			Execute(SgActionName.EXECUTE_JOB, DataMartTree(), Model(SgMainModel.MainModel.JobModelManager, a[0]));
			return "";
		}

		/// <summary>[job id]: run now; once the job has finished, every item of its menu is enabled.</summary>
		public static string JobMenuAfterRun(string[] a)
		{
			int lID = int.Parse(a[0]);
			Execute(SgActionName.EXECUTE_JOB, DataMartTree(), Model(SgMainModel.MainModel.JobModelManager, a[0]));
			TreeNode lNode;
			DateTime lEnd = DateTime.Now.AddSeconds(30);
			// The node's model has to reach FINISHED on the client before its menu is read.
			while ((lNode = FindNode(DataMartTree().Nodes, delegate(TreeNode aNode) { return aNode.Tag is SgJobModel && ((SgJobModel)aNode.Tag).ID == lID && ((SgJobModel)aNode.Tag).State == SgJobState.FINISHED; })) == null)
			{
				Check(DateTime.Now < lEnd, "the job did not finish");
				Application.DoEvents();
				Thread.Sleep(100);
			}
			DataMartTree().SelectedNode = lNode;
			// The context menu is built by a non-public method, reached by reflection. Only items
			// of type SgClPMenuItem are checked for being enabled.
			DxContextMenu lMenu = (DxContextMenu)typeof(SgClDataMartTreeView).GetMethod("GetContextMenu", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(DataMartTree(), null);
			foreach (Crownwood.Magic.Menus.MenuCommand lItem in lMenu.MenuItems)
				Check(!(lItem is Minevan.Rentalin.Client.UI.Controls.Permissions.SgClPMenuItem) || lItem.Enabled, "'" + lItem.Text + "' is disabled on a job that ran");
			return "";
		}

		/// <summary>[data mart id, job name]: a weekly job of Sunday, Monday and Thursday; its properties then add Saturday. Answers its id.</summary>
		public static string NewWeeklyJob(string[] a)
		{
			SelectRoot(DataMart(a[0]), "Trabajos");
			Dialogs.Expect<SgClJobWizardForm>(delegate(SgClJobWizardForm aForm)
			{
				Next(aForm);
				aForm.WizardControl.NameWizardPage.NameTextBox.Text = a[1];
				Next(aForm);
				Find<ComboBox>(aForm.WizardControl.TypeWizardPage).SelectedItem = SgScheduleType.Weekly;
				Next(aForm);
				Find<CheckBox>(aForm.WizardControl.ParametersWizardPage, delegate(CheckBox aBox) { return aBox.Text == "Lunes"; }).Checked = true;
				Find<CheckBox>(aForm.WizardControl.ParametersWizardPage, delegate(CheckBox aBox) { return aBox.Text == "Jueves"; }).Checked = true;
				aForm.ButtonPanel.FinishButton.PerformClick();
			});
			SgJobModel lJob = (SgJobModel)Execute(SgActionName.NEW_JOB, DataMartTree(), null);
			Check(lJob != null, "no weekly job came back");
			Dialogs.Expect<SgClJobPropertiesForm>(delegate(SgClJobPropertiesForm aForm)
			{
				ShowTab(aForm.ScheduleTabPage);
				foreach (string lDay in new string[] { "Domingo", "Lunes", "Jueves" })
				{
					// The wizard's choices must show ticked before Sábado is added.
					CheckBox lBox = Find<CheckBox>(aForm.ScheduleTabPage, delegate(CheckBox aBox) { return aBox.Text == lDay; });
					Check(lBox != null && lBox.Checked, lDay + " is not shown ticked");
				}
				Find<CheckBox>(aForm.ScheduleTabPage, delegate(CheckBox aBox) { return aBox.Text == "Sábado"; }).Checked = true;
				aForm.ButtonPanel.OkButton.PerformClick();
			});
			Check(Execute(SgActionName.EDIT_JOB, DataMartTree(), Model(SgMainModel.MainModel.JobModelManager, lJob.ID.ToString())) != null, "the job was not changed");
			return lJob.ID.ToString();
		}

		/// <summary>[job id]</summary>
		public static string DeleteJob(string[] a)
		{
			Dialogs.ExpectMessage(DialogResult.Yes);
			Check(Execute(SgActionName.DELETE_JOB, DataMartTree(), Model(SgMainModel.MainModel.JobModelManager, a[0])) != null, "the job was not deleted");
			return "";
		}

		/// <summary>[job id, source repository, transformation file, task to depend on, cube]: an ETL task depending on a task, and a cube task.</summary>
		public static string NewTasks(string[] a)
		{
			SgJobModel lJob = (SgJobModel)Model(SgMainModel.MainModel.JobModelManager, a[0]);
			// The source repository, the task to depend on and the cube must reach the client
			// first, or the wizard's lists would not offer them.
			Model(SgMainModel.MainModel.RepositoryModelManager, a[5]);
			Model(SgMainModel.MainModel.TaskModelManager, a[6]);
			Model(SgMainModel.MainModel.CubeModelManager, a[7]);
			Dialogs.Expect<SgClTaskWizardForm>(delegate(SgClTaskWizardForm aForm)
			{
				SgClTaskWizardControl lControl = aForm.WizardControl;
				Next(aForm);
				lControl.NameWizardPage.NameTextBox.Text = "Extraccion";
				Next(aForm);
				Find<RadioButton>(lControl.TaskTypeWizardPage, delegate(RadioButton aButton) { return aButton.Text == "Extracción de datos"; }).Checked = true;
				Next(aForm);
				ComboBox lSource = Find<ComboBox>(lControl.TaskParameterWizardPage.ETLTaskPanel);
				foreach (object lItem in lSource.Items)
					if (lItem.ToString() == a[1])
						lSource.SelectedItem = lItem;
				// Queued before "Buscar", the button that opens the file dialog for the
				// transformation.
				Dialogs.ExpectFile(a[2]);
				Click(lControl.TaskParameterWizardPage.ETLTaskPanel, "Buscar");
				Next(aForm);
				Select(Find<SgClSelectSourceTaskTreeView>(lControl.DependsOnWizardPage), a[3]);
				Click(lControl.DependsOnWizardPage, "Adicionar");
				aForm.ButtonPanel.FinishButton.PerformClick();
			});
			Execute(SgActionName.NEW_TASK, DataMartTree(), lJob);
			// All of the first wizard's dialogs are answered before the second wizard's
			// expectation joins the queue.
			WaitForDialogs();
			Dialogs.Expect<SgClTaskWizardForm>(delegate(SgClTaskWizardForm aForm)
			{
				SgClTaskWizardControl lControl = aForm.WizardControl;
				Next(aForm);
				lControl.NameWizardPage.NameTextBox.Text = "Armado";
				Next(aForm);
				Find<RadioButton>(lControl.TaskTypeWizardPage, delegate(RadioButton aButton) { return aButton.Text == "Creación de base de datos"; }).Checked = true;
				Next(aForm);
				ComboBox lCube = Find<ComboBox>(lControl.TaskParameterWizardPage.CubeTaskPanel);
				foreach (object lItem in lCube.Items)
					if (lItem.ToString() == a[4])
						lCube.SelectedItem = lItem;
				Next(aForm);
				aForm.ButtonPanel.FinishButton.PerformClick();
			});
			Execute(SgActionName.NEW_TASK, DataMartTree(), lJob);
			return "";
		}

		/// <summary>[task id, new name, task to depend on]</summary>
		public static string TaskProperties(string[] a)
		{
			SgTaskModel lTask = (SgTaskModel)Model(SgMainModel.MainModel.TaskModelManager, a[0]);
			Model(SgMainModel.MainModel.TaskModelManager, a[3]);
			Dialogs.Expect<SgClTaskPropertiesForm>(delegate(SgClTaskPropertiesForm aForm)
			{
				aForm.GeneralTabPage.NameTextBox.Text = a[1];
				ShowTab(aForm.DependsOnTabPage);
				Select(Find<SgClSelectSourceTaskTreeView>(aForm.DependsOnTabPage), a[2]);
				Click(aForm.DependsOnTabPage, "Adicionar");
				aForm.ButtonPanel.OkButton.PerformClick();
			});
			Check(Execute(SgActionName.EDIT_TASK, DataMartTree(), lTask) != null, "the task was not changed");
			return "";
		}

		/// <summary>[task id]</summary>
		public static string RunTask(string[] a)
		{
			Execute(SgActionName.EXECUTE_TASK, DataMartTree(), Model(SgMainModel.MainModel.TaskModelManager, a[0]));
			return "";
		}

		/// <summary>[task name]: the history window lists its run.</summary>
		public static string TaskHistory(string[] a)
		{
			string lListed = null;
			Dialogs.Expect<SgClTaskHistoryForm>(delegate(SgClTaskHistoryForm aForm)
			{
				foreach (ListViewItem lItem in aForm.HistoryListView.Items)
					if (lItem.Text == a[0])
						lListed = lItem.SubItems[1].Text;
				aForm.Close();
			});
			Execute(SgActionName.ShowTaskHistory, SgClApplication.Application.MainForm, null);
			WaitForDialogs();
			Check(lListed != null, "the history does not list " + a[0]);
			return lListed;
		}

		/// <summary>[data mart id, data mart file, update file]: the data mart saved ("Grabar") to a file, then the update XML made from that file.</summary>
		public static string DataMartUpdateXml(string[] a)
		{
			// "Grabar" asks for the file to save to. Generating the update XML then asks first for
			// the saved data mart file and then for the output file, in that order.
			Dialogs.ExpectFile(a[1]);
			Execute(SgActionName.SAVE_DATAMART, DataMartTree(), DataMart(a[0]));
			WaitForDialogs();
			Check(File.Exists(a[1]), "the data mart was not saved");
			Dialogs.ExpectFile(a[1]);
			Dialogs.ExpectFile(a[2]);
			Execute(SgActionName.GENERATE_EXT_SOURCE_UPDATE_XML, DataMartTree(), null);
			WaitForDialogs();
			Check(File.Exists(a[2]), "the update XML was not saved");
			return "";
		}

		/// <summary>[job id of a remote data mart, task to depend on, its id]: a remote task, updated from the Minevan server, depending on it.</summary>
		public static string NewRemoteTask(string[] a)
		{
			SgJobModel lJob = (SgJobModel)Model(SgMainModel.MainModel.JobModelManager, a[0]);
			Model(SgMainModel.MainModel.TaskModelManager, a[2]);
			Dialogs.Expect<SgClTaskWizardForm>(delegate(SgClTaskWizardForm aForm)
			{
				SgClTaskWizardControl lControl = aForm.WizardControl;
				Next(aForm);
				lControl.NameWizardPage.NameTextBox.Text = "Remota";
				Next(aForm);
				RadioButton lRemote = Find<RadioButton>(lControl.TaskTypeWizardPage, delegate(RadioButton aButton) { return aButton.Text == "Recuperación remota de datos"; });
				// The remote option is expected only because the test made this data mart's type
				// Remote on the server beforehand.
				Check(lRemote.Visible, "the remote task option is not shown");
				lRemote.Checked = true;
				Next(aForm);
				// The remote panel must already have the Minevan server option chosen; this
				// scenario does not choose it.
				Check(lControl.TaskParameterWizardPage.RemoteTaskParameterPanel.DataSourceMinevanRadioButton.Checked, "the remote task does not update from the Minevan server");
				Next(aForm);
				Select(Find<SgClSelectSourceTaskTreeView>(lControl.DependsOnWizardPage), a[1]);
				Click(lControl.DependsOnWizardPage, "Adicionar");
				aForm.ButtonPanel.FinishButton.PerformClick();
			});
			Execute(SgActionName.NEW_TASK, DataMartTree(), lJob);
			return "";
		}
		#endregion

		#region Helpers

		private static object Execute(SgActionName aName, object aSource, object aData)
		{
			return SgClApplication.Application.ActionController.GetActionByName(aName).Execute(aSource, aData);
		}

		private static SgClDataMartTreeView DataMartTree()
		{
			return SgClApplication.Application.MainForm.DataMartDockablePane.DataMartTreeView;
		}

		private static SgFolderModel Folder(string aID)
		{
			return (SgFolderModel)Model(SgMainModel.MainModel.FolderModelManager, aID);
		}

		private static SgDataMartModel DataMart(string aID)
		{
			return (SgDataMartModel)Model(SgMainModel.MainModel.DataMartModelManager, aID);
		}

		/// <summary>The model the test made on the server, once the client's updates brought it.</summary>
		private static object Model(Minevan.Core.Data.IDxModelManager aManager, string aID)
		{
			// Models made on the server reach the client only through its updates, so this polls
			// up to 30 s, pumping messages in between.
			int lID = int.Parse(aID);
			DateTime lEnd = DateTime.Now.AddSeconds(30);
			while (aManager.GetModelByID(lID) == null)
			{
				Check(DateTime.Now < lEnd, "model " + aID + " did not reach the client");
				Application.DoEvents();
				Thread.Sleep(100);
			}
			return aManager.GetModelByID(lID);
		}

		/// <summary>Selects the "Trabajos" or "Bases de datos" node of a data mart (the new job and cube actions read it).</summary>
		private static void SelectRoot(SgDataMartModel aMart, string aRoot)
		{
			TreeNode lMartNode = WaitForMartNode(aMart);
			TreeNode lRoot = FindNode(lMartNode.Nodes, delegate(TreeNode aNode) { return aNode.Text == aRoot; });
			Check(lRoot != null, "no " + aRoot + " under " + aMart.Name);
			DataMartTree().SelectedNode = lRoot;
		}

		/// <summary>Lets the dialogs expected so far come and be answered.</summary>
		private static void WaitForDialogs()
		{
			DateTime lEnd = DateTime.Now.AddSeconds(20);
			// Does not fail by itself: after 20 s it returns, and anything still queued shows up
			// in Problems as "expected but not shown".
			while (Dialogs.Pending > 0 && DateTime.Now < lEnd)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
		}

		/// <summary>Selects the "Bases de datos" node of a data mart (the cube actions read it).</summary>
		private static void SelectCubeRoot(SgDataMartModel aMart)
		{
			TreeNode lMartNode = WaitForMartNode(aMart);
			TreeNode lRoot = FindNode(lMartNode.Nodes, delegate(TreeNode aNode) { return aNode.Text == "Bases de datos"; });
			// If no node has that text, the mart's first child is used.
			DataMartTree().SelectedNode = lRoot ?? lMartNode.Nodes[0];
		}

		private static TreeNode WaitForMartNode(SgDataMartModel aMart)
		{
			DateTime lEnd = DateTime.Now.AddSeconds(30);
			while (true)
			{
				TreeNode lNode = FindNode(DataMartTree().Nodes, delegate(TreeNode aNode) { return aNode.Tag is SgDataMartModel && ((SgDataMartModel)aNode.Tag).ID == aMart.ID; });
				if (lNode != null)
					return lNode;
				Check(DateTime.Now < lEnd, "data mart " + aMart.Name + " not in the tree");
				Application.DoEvents();
				Thread.Sleep(100);
			}
		}

		private static void WaitForNode(string aText)
		{
			DateTime lEnd = DateTime.Now.AddSeconds(30);
			while (FindNode(DataMartTree().Nodes, delegate(TreeNode aNode) { return aNode.Text == aText; }) == null)
			{
				Check(DateTime.Now < lEnd, "no node " + aText + " in the data mart tree");
				Application.DoEvents();
				Thread.Sleep(100);
			}
		}

		private static TreeNode FindNode(TreeNodeCollection aNodes, Predicate<TreeNode> aMatch)
		{
			foreach (TreeNode lNode in aNodes)
			{
				if (aMatch(lNode))
					return lNode;
				TreeNode lFound = FindNode(lNode.Nodes, aMatch);
				if (lFound != null)
					return lFound;
			}
			return null;
		}

		/// <summary>Shows the tab page holding aControl, as a click on its tab does.</summary>
		private static void ShowTab(Control aControl)
		{
			Control lPage = aControl;
			// aControl must sit inside a Crownwood TabPage; otherwise the walk runs off the top
			// and throws.
			while (!(lPage is Crownwood.Magic.Controls.TabPage))
				lPage = lPage.Parent;
			((Crownwood.Magic.Controls.TabControl)lPage.Parent).SelectedTab = (Crownwood.Magic.Controls.TabPage)lPage;
		}

		private static void Next(Form aForm)
		{
			((DxButtonPanel)Find<DxButtonPanel>(aForm)).NextButton.PerformClick();
		}

		private static void Select(TreeView aTree, string aText)
		{
			TreeNode lNode = FindNode(aTree.Nodes, delegate(TreeNode aNode) { return aNode.Text == aText; });
			Check(lNode != null, "no node " + aText);
			aTree.SelectedNode = lNode;
		}

		/// <summary>"Agregar" on a parameters page; aRefused: a message box follows.</summary>
		private static void AddParameter(Control aPage, string aName, string aValue, bool aRefused)
		{
			Dialogs.Expect<DxParameterForm>(delegate(DxParameterForm aForm)
			{
				SetText(aForm, "Nombre", aName);
				SetText(aForm, "Valor", aValue);
				Click(aForm, "Aceptar");
			});
			if (aRefused)
				Dialogs.ExpectMessage(DialogResult.OK);
			Click(aPage, "Agregar");
		}

		private static void SetText(Control aRoot, string aName, string aText)
		{
			// Matched by the control's Name, not its shown text.
			Control lControl = Find<TextBoxBase>(aRoot, delegate(TextBoxBase aBox) { return aBox.Name == aName; });
			Check(lControl != null, "no text box " + aName);
			lControl.Text = aText;
		}

		public static void Click(Control aRoot, string aText)
		{
			// Matched by the button's caption exactly, as the client shows it.
			Button lButton = Find<Button>(aRoot, delegate(Button aButton) { return aButton.Text == aText; });
			Check(lButton != null, "no button " + aText);
			lButton.PerformClick();
		}

		private static T Find<T>(Control aRoot) where T : Control
		{
			return Find<T>(aRoot, delegate(T aControl) { return true; });
		}

		/// <summary>
		/// Depth-first in Controls order; the first match wins, so Find&lt;T&gt;(aRoot) gives the
		/// first control of type T.
		/// </summary>
		private static T Find<T>(Control aRoot, Predicate<T> aMatch) where T : Control
		{
			foreach (Control lChild in aRoot.Controls)
			{
				if (lChild is T && aMatch((T)lChild))
					return (T)lChild;
				T lFound = Find<T>(lChild, aMatch);
				if (lFound != null)
					return lFound;
			}
			return null;
		}

		private static void Check(bool aCondition, string aMessage)
		{
			if (!aCondition)
				throw new Exception(aMessage);
		}

		#endregion
	}
}
