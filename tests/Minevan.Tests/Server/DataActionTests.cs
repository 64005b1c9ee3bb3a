/*
 * Runs create, change and delete cycles for repositories, data sources, data marts, jobs with
 * their tasks, and cubes against the shared test server. Models are sent as the client sends them,
 * and the server's database is checked with direct queries. The New* helpers fill a model, stamp
 * it with the session's user and time, send it, and rebuild the model from the server's answer, so
 * callers hold the ID the server assigned. Tests then change a field, send the matching action and
 * query the table, and finally check that each delete also removes dependent rows.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Xunit;

namespace Minevan.Tests.Server
{
	/// <summary>
	/// Repositories, data sources, data marts, jobs and tasks, and cubes over TCP, with the XML the client sends
	/// (SgClRepositoryAction, SgClDataSourceConfigPanel/SgClDataSourceAction, SgClDataMartAction, SgClJobAction,
	/// SgClTaskAction, SgClCubeAction).
	/// </summary>
	[Collection(TestServer.Collection)]
	public class DataActionTests
	{
		/// <summary>
		/// One server is shared by every test in the collection, so each test logs in and creates
		/// its own objects instead of relying on those of other tests.
		/// </summary>
		private readonly TestServer mServer;

		/// <summary>
		/// xUnit injects the collection's TestServer fixture.
		/// </summary>
		public DataActionTests(TestServer aServer)
		{
			mServer = aServer;
		}

		/// <summary>
		/// Counts result rows; 0 after a delete means the row is gone.
		/// </summary>
		private int Count(string aSql)
		{
			return mServer.Query(aSql).Rows.Count;
		}

		private SgRepositoryModel NewRepository(SgSessionModel aSession, string aName)
		{
			SgRepositoryModel lRepository = new SgRepositoryModel(0);
			lRepository.Name = aName;
			lRepository.Description = "";
			lRepository.UserName = "minevan";
			lRepository.UserPassword = "minevan";
			lRepository.Server = "127.0.0.1";
			lRepository.Type = SgDataSourceDbDbms.PostgreSql;
			lRepository.Port = "5432";
			lRepository.Timeout = 30;
			lRepository.DbName = "almacen";
			ClientModels.Stamp(lRepository, aSession);
			// The answer is the stored repository, and rebuilding the model from it gives the
			// model its server ID.
			return new SgRepositoryModel(mServer.Execute(aSession.ID, SgActionName.REPOSITORY_NEW, lRepository).DocumentElement, null);
		}

		private SgDataMartModel NewDataMart(SgSessionModel aSession, string aName, int aTargetRepositoryID)
		{
			SgDataMartModel lDataMart = new SgDataMartModel(0);
			ClientModels.Stamp(lDataMart, aSession);
			lDataMart.CanBeModified = true;
			lDataMart.Name = aName;
			lDataMart.Description = "";
			lDataMart.TargetRepositoryID = aTargetRepositoryID;
			lDataMart.Code = SgCryptographyTools.EncryptText("MINEVAN@" + lDataMart.FolderID + "");
			lDataMart.Type = SgDataMartType.Mixed;
			// The target repository is also listed as the only source, with its ID as both key and
			// value.
			lDataMart.SourceRepositoryIDs.Add(aTargetRepositoryID, aTargetRepositoryID);
			// This model type is rebuilt from the answer through its one-argument constructor.
			return new SgDataMartModel(mServer.Execute(aSession.ID, SgActionName.DatamartCreate, lDataMart).DocumentElement);
		}

		private SgJobModel NewJob(SgSessionModel aSession, string aName, int aDataMartID)
		{
			SgJobModel lJob = new SgJobModel(0);
			lJob.Name = aName;
			lJob.Description = "";
			ClientModels.Stamp(lJob, aSession);
			lJob.DataMartID = aDataMartID;
			lJob.ScheduleID = 0;
			lJob.StartTime = 0;
			lJob.StartDate = DateTime.Now.ToIntDate();
			// Schedule type Nunca with no frequency, days or months; the lists are empty rather
			// than null.
			lJob.ScheduleType = SgScheduleType.Nunca;
			lJob.FrequencyType = SgFrequencyType.None;
			lJob.Frequency = 0;
			lJob.Days = new ArrayList();
			lJob.Months = new ArrayList();
			lJob.MonthlyDay = "";
			lJob.State = SgJobState.Pending;
			return new SgJobModel(mServer.Execute(aSession.ID, SgActionName.NewJob, lJob).DocumentElement, null);
		}

		private SgCubeModel NewCube(SgSessionModel aSession, string aName, SgDataMartModel aDataMart)
		{
			SgCubeModel lCube = new SgCubeModel(0);
			lCube.Name = aName;
			lCube.Description = "";
			ClientModels.Stamp(lCube, aSession);
			lCube.DataMartID = aDataMart.ID;
			// DataSourceID starts at 0; the cube test shows the server creates a data source and
			// returns its ID on the cube.
			lCube.DataSourceID = 0;
			lCube.CreateCubeStatement = "CREATECUBE Ventas ( DIMENSION producto, MEASURE importe FUNCTION SUM )";
			lCube.InsertIntoStatement = "INSERT INTO Ventas ( producto, importe )";
			lCube.SelectFromStatement = "SELECT producto, importe FROM ventas";
			lCube.CubeName = aName;
			// The code text includes the data mart, its folder and the current file time, so each
			// call encrypts a different text.
			lCube.Code = SgCryptographyTools.EncryptText("RENTALIN||" + aDataMart.ID + "||" + aDataMart.FolderID + "||" + DateTime.Now.ToFileTimeUtc() + "||contraseñaCubo");
			lCube.Suggestions = "";
			return new SgCubeModel(mServer.Execute(aSession.ID, SgActionName.CubeNewLogicalAction, lCube).DocumentElement, null);
		}

		[Fact]
		public void RepositoryIsCreatedChangedAndDeleted()
		{
			SgSessionModel lSession = mServer.Login();
			SgRepositoryModel lRepository = NewRepository(lSession, "Almacén");
			// The repository's database name is stored as sent.
			Assert.Equal("almacen", mServer.Query("SELECT dbname FROM repository WHERE id=" + lRepository.ID).Rows[0][0]);

			lRepository.DbName = "almacen2";
			mServer.Execute(lSession.ID, SgActionName.REPOSITORY_MODIFY, lRepository);
			Assert.Equal("almacen2", mServer.Query("SELECT dbname FROM repository WHERE id=" + lRepository.ID).Rows[0][0]);

			mServer.Execute(lSession.ID, SgActionName.REPOSITORY_DELETE, lRepository);
			// Deleting the repository removes its row.
			Assert.Equal(0, Count("SELECT * FROM repository WHERE id=" + lRepository.ID));
		}

		[Fact]
		public void DataSourceIsCreatedChangedAndDeletedWithItsReports()
		{
			SgSessionModel lSession = mServer.Login();
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, lSession, "Fuentes", SgFolderType.DataSource);
			SgDataSourceModel lSource = new SgDataSourceModel(0);
			lSource.DbType = SgDataSourceDbType.RDbms;
			lSource.DbDbms = SgDataSourceDbDbms.PostgreSql;
			lSource.Name = "Ventas";
			lSource.Description = "";
			lSource.DbName = "ventas";
			lSource.DbCatalog = "";
			lSource.DbUserName = "minevan";
			lSource.DbUserPassword = "minevan";
			lSource.DbPassword = "minevan";
			lSource.DbIPAddress = "127.0.0.1";
			lSource.DbPort = 5432;
			lSource.CsCommandText = "SELECT * FROM ventas";
			lSource.CsDataMember = "";
			lSource.CsConnectionString = "";
			lSource.CsProvider = "";
			lSource.CsIsUseConnectionString = 0;
			lSource.CsIsWinAuth = 0;
			ClientModels.Stamp(lSource, lSession);
			// The folder ID is set after stamping and places the source in the DataSource-type
			// folder created above.
			lSource.FolderID = lFolder.ID;
			// Rebuilt from the answer so that later updates carry the server's ID.
			lSource = new SgDataSourceModel(mServer.Execute(lSession.ID, SgActionName.RENTALIN_DATASOURCE_INSERT, lSource).DocumentElement, null);
			Assert.Equal(1, Count("SELECT * FROM datasource WHERE id=" + lSource.ID + " AND folderid=" + lFolder.ID));

			lSource.CsCommandText = "SELECT * FROM ventas WHERE anio = 2024";
			mServer.Execute(lSession.ID, SgActionName.UpdateDataSource, lSource);
			Assert.Equal("SELECT * FROM ventas WHERE anio = 2024", mServer.Query("SELECT cscommandtext FROM datasource WHERE id=" + lSource.ID).Rows[0][0]);

			// A report book in its own Report-type folder holds a report whose data source is the
			// one just updated.
			SgReportBookModel lBook = ClientModels.NewReportBook(mServer, lSession, "De la fuente", ClientModels.NewFolder(mServer, lSession, "Libros de fuente", SgFolderType.Report).ID);
			SgReportModel lReport = ClientModels.NewReport(mServer, lSession, ClientModels.Report(lSession, "Ventas", lBook, SgReportDataSourceType.Fuente, lSource.ID));
			// Deleting the source is expected to remove reports built on it as well.
			mServer.Execute(lSession.ID, SgActionName.DeleteDataSource, lSource);
			Assert.Equal(0, Count("SELECT * FROM datasource WHERE id=" + lSource.ID));
			Assert.Equal(0, Count("SELECT * FROM report WHERE id=" + lReport.ID));
		}

		[Fact]
		public void DataMartIsCreatedChangedAndDeletedWithItsJobsAndCubes()
		{
			SgSessionModel lSession = mServer.Login();
			SgRepositoryModel lRepository = NewRepository(lSession, "Destino");
			SgDataMartModel lDataMart = NewDataMart(lSession, "Comercial", lRepository.ID);
			// The data mart row stores the target repository's ID.
			Assert.Equal(lRepository.ID, mServer.Query("SELECT targetrepositoryid FROM datamart WHERE id=" + lDataMart.ID).Rows[0][0]);

			lDataMart.Description = "Ventas y compras";
			mServer.Execute(lSession.ID, SgActionName.DatamartPropertiesUpdate, lDataMart);
			Assert.Equal("Ventas y compras", mServer.Query("SELECT description FROM datamart WHERE id=" + lDataMart.ID).Rows[0][0]);

			SgJobModel lJob = NewJob(lSession, "Carga", lDataMart.ID);
			SgCubeModel lCube = NewCube(lSession, "Ventas", lDataMart);
			// Deleting the data mart is expected to remove its job and cube as well.
			mServer.Execute(lSession.ID, SgActionName.DatamartDelete, lDataMart);
			Assert.Equal(0, Count("SELECT * FROM datamart WHERE id=" + lDataMart.ID));
			Assert.Equal(0, Count("SELECT * FROM job WHERE id=" + lJob.ID));
			Assert.Equal(0, Count("SELECT * FROM cube WHERE id=" + lCube.ID));
		}

		[Fact]
		public void JobAndTasksAreCreatedOrderedChangedAndDeleted()
		{
			SgSessionModel lSession = mServer.Login();
			SgDataMartModel lDataMart = NewDataMart(lSession, "Logística", NewRepository(lSession, "Logística").ID);
			SgJobModel lJob = NewJob(lSession, "Nocturno", lDataMart.ID);

			SgRETLTaskModel lFirst = NewRemoteTask(lSession, lJob, "Traer pedidos");
			SgRETLTaskModel lSecond = NewRemoteTask(lSession, lJob, "Traer envíos");
			// When added one after another, tasks sort by executionorder in creation order.
			Assert.Equal(new[] { lFirst.ID, lSecond.ID }, TaskIDsInOrder(lJob.ID));

			// The job's properties dialog sends each task whose order changed (SortTask), then the job.
			lFirst.ExecutionOrder = 3;
			mServer.Execute(lSession.ID, SgActionName.SortTask, lFirst);
			// Setting the first task's order to 3 and sending SortTask places it after the second
			// task.
			Assert.Equal(new[] { lSecond.ID, lFirst.ID }, TaskIDsInOrder(lJob.ID));
			lJob.Name = "Nocturno diario";
			mServer.Execute(lSession.ID, SgActionName.JobProperties, lJob);
			Assert.Equal("Nocturno diario", mServer.Query("SELECT name FROM job WHERE id=" + lJob.ID).Rows[0][0]);

			lSecond.Directory = "/srv/envios";
			mServer.Execute(lSession.ID, SgActionName.TASK_MODIFY, lSecond);
			// The RETL directory is stored inside the task's parameters column, so the check is
			// for containment.
			Assert.Contains("/srv/envios", (string)mServer.Query("SELECT parameters FROM task WHERE id=" + lSecond.ID).Rows[0][0]);

			mServer.Execute(lSession.ID, SgActionName.TASK_DELETE, lSecond);
			Assert.Equal(new[] { lFirst.ID }, TaskIDsInOrder(lJob.ID));
			mServer.Execute(lSession.ID, SgActionName.DeleteJob, lJob);
			Assert.Equal(0, Count("SELECT * FROM job WHERE id=" + lJob.ID));
			// After the job is deleted, no tasks remain for its ID.
			Assert.Empty(TaskIDsInOrder(lJob.ID));
		}

		private SgRETLTaskModel NewRemoteTask(SgSessionModel aSession, SgJobModel aJob, string aName)
		{
			SgRETLTaskModel lTask = new SgRETLTaskModel(0);
			lTask.Name = aName;
			lTask.Description = "";
			ClientModels.Stamp(lTask, aSession);
			lTask.Type = SgTaskType.RETL;
			lTask.ExecutionOrder = 0;
			lTask.JobID = aJob.ID;
			lTask.DependsOn = new Hashtable();
			lTask.Directory = "";
			// The answer is read as a plain SgTaskModel, so only its ID, order and state are
			// copied into the RETL model. The RETL model keeps its own fields for later
			// TASK_MODIFY calls.
			SgTaskModel lAnswer = new SgTaskModel(mServer.Execute(aSession.ID, SgActionName.TASK_ADD, lTask).DocumentElement, null);
			lTask.ID = lAnswer.ID;
			lTask.ExecutionOrder = lAnswer.ExecutionOrder;
			lTask.State = lAnswer.State;
			return lTask;
		}

		private int[] TaskIDsInOrder(int aJobID)
		{
			// Ordered by executionorder, so the array shows the order the server keeps.
			DataTable lTasks = mServer.Query("SELECT id FROM task WHERE jobid=" + aJobID + " ORDER BY executionorder");
			int[] lIDs = new int[lTasks.Rows.Count];
			for (int i = 0; i < lIDs.Length; i++)
				lIDs[i] = (int)lTasks.Rows[i][0];
			return lIDs;
		}

		[Fact]
		public void CubeIsCreatedChangedAndDeleted()
		{
			SgSessionModel lSession = mServer.Login();
			SgDataMartModel lDataMart = NewDataMart(lSession, "Finanzas", NewRepository(lSession, "Finanzas").ID);
			SgCubeModel lCube = NewCube(lSession, "Gastos", lDataMart);
			// The server creates one directory per cube under its data folder, named by the cube
			// ID.
			string lCubeDir = Path.Combine(mServer.DataFolder, "cubes", lCube.ID.ToString());
			Assert.True(Directory.Exists(lCubeDir));
			// Creating the cube also created a data source, whose ID came back on the cube.
			Assert.Equal(1, Count("SELECT * FROM datasource WHERE id=" + lCube.DataSourceID));

			// Changed properties: the cube is to be built again and its data source follows its name.
			lCube.Name = "Gastos por área";
			mServer.Execute(lSession.ID, SgActionName.CubeUpdateAction, lCube);
			DataRow lRow = mServer.Query("SELECT * FROM cube WHERE id=" + lCube.ID).Rows[0];
			// cubestate is stored as the enum's name, and Enum.Parse turns it back into the value.
			Assert.Equal(SgCubeState.ToBuild, (SgCubeState)Enum.Parse(typeof(SgCubeState), (string)lRow["cubestate"]));
			// The data source's name is the cube's new name with "_DS" appended.
			Assert.Equal("Gastos por área_DS", mServer.Query("SELECT name FROM datasource WHERE id=" + lCube.DataSourceID).Rows[0][0]);

			mServer.Execute(lSession.ID, SgActionName.CubeDeleteAction, lCube);
			Assert.Equal(0, Count("SELECT * FROM cube WHERE id=" + lCube.ID));
			Assert.Equal(0, Count("SELECT * FROM datasource WHERE id=" + lCube.DataSourceID));
			// Deleting the cube removes its row, its data source and its directory.
			Assert.False(Directory.Exists(lCubeDir));
		}
	}
}
