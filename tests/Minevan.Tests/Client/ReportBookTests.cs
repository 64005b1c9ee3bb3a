using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Minevan.Core.Actions;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Tests.Server;
using Xunit;

namespace Minevan.Tests.Client
{
	/// <summary>
	/// Report books, reports and folders worked from the client's window against the test server: one client runs
	/// in its own AppDomain; each test runs a scenario on its UI thread that triggers the tree menu, toolbar or
	/// action the user would, fills and confirms the form that comes up, and the test checks what the server keeps.
	/// </summary>
	[Collection(TestServer.Collection)]
	public class ReportBookTests
	{
		private static ReportBookClient sClient;
		private static ReportBookClient sProfessionalClient;
		private readonly TestServer mServer;
		private readonly SgSessionModel mSession;

		public ReportBookTests(TestServer aServer)
		{
			mServer = aServer;
			mSession = aServer.Login();
			// xUnit builds a new instance for each test, so the clients are static and shared by
			// the tests. A client is replaced when there is none yet, when it belongs to another
			// server, or when it is Broken.
			if (sClient == null || sClient.Server != aServer || sClient.Broken)
			{
				// the data source and the cube come with the client's model at its start (not as later updates)
				if (sClient == null || sClient.Server != aServer)
				{
					// Only a new server gets a new data source and cube. A client replaced on the
					// same server still loads the ones already made.
					sDataSource = NewDataSource();
					sCube = NewCube();
				}
				sClient = new ReportBookClient(aServer, null);
			}
		}

		/// <summary>Runs a scenario behind the edition gate: in a client whose edition the test sets to the full one.</summary>
		private string RunAsProfessional(string aScenario, params string[] aArgs)
		{
			// The full-edition client is a second client kept apart from the standard one. It is
			// started on first use and replaced under the same rules.
			if (sProfessionalClient == null || sProfessionalClient.Server != mServer || sProfessionalClient.Broken)
				sProfessionalClient = new ReportBookClient(mServer, SgEdition.Professional);
			return sProfessionalClient.Run(aScenario, aArgs);
		}

		/// <summary>
		/// Before a publication: the edition is the server's, so no client of the standard edition (whose tree has no
		/// public root) ever takes one in; the next test starts a new one, which loads the books as they then are.
		/// </summary>
		private void RetireStandardClient()
		{
			// This only marks the client Broken. The next test's constructor then starts a new
			// one.
			sClient.Retire();
		}

		#region Tests

		[Fact]
		public void CreateReportBookFromTheTree()
		{
			string lName = Unique("Libro");
			Run("CreateReportBook", lName);
			Assert.Equal(1, Count("SELECT id FROM reportbook WHERE name='" + lName + "' AND accesslevel='" + SgAccessLevel.Private + "' AND creationuserid=" + mSession.UserID));
		}

		[Fact]
		public void NewReportBookRefusesAnEmptyAndADuplicateName()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			string lMessages = Run("CreateReportBookTwice", lBook.ID.ToString(), lBook.Name);
			Assert.Contains("Nombre es obligatorio", lMessages);
			Assert.Contains("Ya existe un libro de reportes", lMessages);
			// One row means the duplicate name was not stored.
			Assert.Equal(1, Count("SELECT id FROM reportbook WHERE name='" + lBook.Name + "'"));
		}

		[Fact]
		public void ReportBookOfAnotherUserIsNotOpened()
		{
			// This is a user ID other than the session's. The book is built only on the client
			// with an ID never stored, and is opened by running the action directly.
			string lMessages = Run("OpenOthersPrivateBook", (mSession.UserID + 1000).ToString());
			Assert.Contains("No tiene permisos necesarios para abrir este libro de reportes", lMessages);
		}

		[Fact]
		public void ReportBookAndItsReportsOpenAndClose()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			SgReportModel lReport = NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			string lShown = Run("OpenAndCloseBook", lBook.ID.ToString(), lReport.ID.ToString());
			// "open:1" counts the report panels in the opened book's page. The member is the pivot
			// table's data member, which must equal the data source's.
			Assert.Equal("open:1 panel:SgClPivotTableReportPanel member:" + DataSource.CsDataMember + " closed", lShown);
		}

		[Fact]
		public void ReportIsSavedFromItsToolbar()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			SgReportModel lReport = NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			Run("SaveReport", lBook.ID.ToString(), lReport.ID.ToString());
			// the table's definition is stored (the server keeps no connection, data member or query in it)
			string lXml = (string)mServer.Query("SELECT owcxmldata FROM report WHERE id=" + lReport.ID).Rows[0][0];
			Assert.Contains("x:PivotTable", lXml);
		}

		[Fact]
		public void ReportIsSavedAsANewReportInANewBook()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			SgReportModel lReport = NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			string lName = Unique("Copia");
			Run("SaveReportAs", lBook.ID.ToString(), lReport.ID.ToString(), lName, Cube.ID.ToString());
			// The wizard's name is given both to the new book and to its report. The report points
			// at the cube's data source ID, not the cube's ID.
			Assert.Equal(1, Count("SELECT r.id FROM report r JOIN reportbook b ON b.id=r.reportbookid WHERE r.name='" + lName + "' AND b.name='" + lName + "' AND r.datasourceid=" + Cube.DataSourceID));
		}

		[Fact]
		public void ReportIsCreatedWithTheWizardOnACube()
		{
			string lName = Unique("Cubo");
			Run("CreateReportOnCube", lName, Cube.ID.ToString());
			Assert.Equal(1, Count("SELECT r.id FROM report r JOIN reportbook b ON b.id=r.reportbookid WHERE r.name='" + lName + "' AND b.name='" + lName + "' AND r.datasourceid=" + Cube.DataSourceID));
		}

		[Fact]
		public void ReportIsCreatedWithTheWizardOnADataSource()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			string lName = Unique("Fuente");
			Run("CreateReportOnDataSource", lBook.ID.ToString(), lName, DataSource.Name);
			Assert.Equal(1, Count("SELECT id FROM report WHERE reportbookid=" + lBook.ID + " AND name='" + lName + "' AND datasourceid=" + DataSource.ID));
		}

		[Fact]
		public void ReportBookPropertiesAreChanged()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			string lName = Unique("Renombrado");
			Run("ReportBookProperties", lBook.ID.ToString(), lName);
			Assert.Equal(lName, mServer.Query("SELECT name FROM reportbook WHERE id=" + lBook.ID).Rows[0][0]);
		}

		[Fact]
		public void ReportPropertiesAreChanged()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			SgReportModel lReport = NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			string lName = Unique("Renombrado");
			Run("ReportProperties", lReport.ID.ToString(), lName);
			Assert.Equal(lName, mServer.Query("SELECT name FROM report WHERE id=" + lReport.ID).Rows[0][0]);
		}

		[Fact]
		public void ReportBookIsDeleted()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			Run("DeleteReportBook", lBook.ID.ToString());
			Assert.Equal(0, Count("SELECT id FROM reportbook WHERE id=" + lBook.ID));
		}

		[Fact]
		public void ReportIsDeleted()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			SgReportModel lReport = NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			Run("DeleteReport", lReport.ID.ToString());
			Assert.Equal(0, Count("SELECT id FROM report WHERE id=" + lReport.ID));
		}

		[Fact]
		public void ReportBookIsPublishedWithoutCopy()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			RetireStandardClient();
			RunAsProfessional("PublishReportBook", lBook.ID.ToString(), "false");
			// a published book is public
			Assert.Equal(SgAccessLevel.Public, Level("SELECT accesslevel FROM reportbook WHERE id=" + lBook.ID));
		}

		[Fact]
		public void ReportBookIsPublishedKeepingItsPrivateCopy()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			RetireStandardClient();
			RunAsProfessional("PublishReportBook", lBook.ID.ToString(), "true");
			Assert.Equal(SgAccessLevel.Private, Level("SELECT accesslevel FROM reportbook WHERE id=" + lBook.ID));
			// Keeping the copy leaves the original private and adds a public book of the same name
			// under another ID.
			Assert.Equal(SgAccessLevel.Public, Level("SELECT accesslevel FROM reportbook WHERE name='" + lBook.Name + "' AND id<>" + lBook.ID));
		}

		[Fact]
		public void ReportBookIsPublishedIntoThePublicFolderChosenAndItsNameOnlyOnce()
		{
			RetireStandardClient();
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, mSession, Unique("Publicos"), SgFolderType.Report);
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			SgReportBookModel lTwin = NewBook(Unique("Otro"));
			NewReport(lTwin, "Compras", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			string lShown = RunAsProfessional("PublishReportBookIntoFolderTwice", lBook.ID.ToString(), lFolder.ID.ToString(), lTwin.ID.ToString(), lBook.Name);
			// The text is the grandparent and parent of the book's node, then how many times the
			// folder's book list holds the book, then how the second publication ended.
			Assert.Equal("Reportes públicos>" + lFolder.Name + " reloaded:1 refused", lShown);
			Assert.Equal(1, Count("SELECT id FROM reportbook WHERE name='" + lBook.Name + "' AND folderid=" + lFolder.ID));
		}

		[Fact]
		public void ReportBookIsCopiedAsPrivate()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			string lName = Unique("Copia");
			Run("CopyReportBookAsPrivate", lBook.ID.ToString(), lName);
			Assert.Equal(1, Count("SELECT r.id FROM report r JOIN reportbook b ON b.id=r.reportbookid WHERE b.name='" + lName + "' AND r.name='Ventas'"));
		}

		[Fact]
		public void ReportBookIsExportedToAFileAndImportedBack()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			SgReportModel lReport = NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Cubo, Cube.DataSourceID);
			// Spaces are removed from the unique name so the path typed into the file dialog has
			// none.
			string lFile = Path.Combine(sClient.Folder, Unique("libro").Replace(" ", "") + ".xmlrep");
			RunAsProfessional("ExportReportBook", lBook.ID.ToString(), lFile);
			Assert.Contains("Ventas", File.ReadAllText(lFile));

			lReport.OwcXmlData = "<cambiado/>";
			mServer.Execute(mSession.ID, SgActionName.UPDATE_REPORT, lReport);
			RunAsProfessional("ImportReportBook", lReport.ID.ToString(), lFile);
			// The report was made with no xml data, so an import that restores the file's version
			// leaves it empty. Convert.ToString also turns a NULL into "".
			Assert.Equal("", Convert.ToString(mServer.Query("SELECT owcxmldata FROM report WHERE id=" + lReport.ID).Rows[0][0]));
		}

		[Fact]
		public void ReportBookNotOnThisServerIsImportedIntoTheBookChosen()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Cubo, Cube.DataSourceID);
			SgReportBookModel lTarget = NewBook(Unique("Destino"));
			string lFile = Path.Combine(sClient.Folder, Unique("ajeno").Replace(" ", "") + ".xmlrep");
			RunAsProfessional("ExportReportBook", lBook.ID.ToString(), lFile);
			// the file's book is not on this server (as one exported from another)
			mServer.Execute(mSession.ID, SgActionName.DeleteReportBook, lBook);
			RunAsProfessional("ImportReportBookIntoBook", lBook.ID.ToString(), lFile, lTarget.ID.ToString());
			Assert.Equal(1, Count("SELECT id FROM report WHERE reportbookid=" + lTarget.ID + " AND name='Ventas'"));
		}

		[Fact]
		public void ChartIsMadeFromATableReport()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			SgReportModel lReport = NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			string lShown = Run("CreateChartFromTable", lBook.ID.ToString(), lReport.ID.ToString());
			Assert.Equal("chart bound to the table", lShown);
			Assert.Equal(1, Count("SELECT id FROM report WHERE reportbookid=" + lBook.ID + " AND datasourcereportid=" + lReport.ID + " AND name='Ventas gráfico'"));
		}

		[Fact]
		public void CubeDescriptionIsShownFromTheReportWizard()
		{
			string lShown = Run("ShowCubeDescription", Cube.ID.ToString());
			Assert.Equal("SgClCubeDescriptionForm " + Cube.Name, lShown);
		}

		[Fact]
		public void FolderIsCreated()
		{
			string lName = Unique("Carpeta");
			Run("CreateFolder", lName);
			// parentfolderid 0 means the folder is in the root.
			Assert.Equal(1, Count("SELECT id FROM folder WHERE name='" + lName + "' AND parentfolderid=0"));
		}

		[Fact]
		public void FolderPropertiesAreChanged()
		{
			SgFolderModel lFolder = NewPrivateFolder(Unique("Carpeta"));
			string lName = Unique("Renombrada");
			Run("FolderProperties", lFolder.ID.ToString(), lName);
			Assert.Equal(lName, mServer.Query("SELECT name FROM folder WHERE id=" + lFolder.ID).Rows[0][0]);
		}

		[Fact]
		public void FolderIsDeletedWithItsContents()
		{
			SgFolderModel lFolder = NewPrivateFolder(Unique("Carpeta"));
			SgReportBookModel lBook = NewBook(Unique("Libro"), lFolder.ID);
			Run("DeleteFolder", lFolder.ID.ToString(), lBook.ID.ToString());
			Assert.Equal(0, Count("SELECT id FROM folder WHERE id=" + lFolder.ID));
			Assert.Equal(0, Count("SELECT id FROM reportbook WHERE id=" + lBook.ID));
		}

		[Fact]
		public void ReportBookLayoutStylesSwitchAndTheStyleIsSaved()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			NewReport(lBook, "Compras", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			string lShown = Run("SwitchLayouts", lBook.ID.ToString());
			// Each layout must show both reports. The buttons pressed give, in order, the tile,
			// tabbed and cascade panels.
			Assert.Equal("SgClTileReportBookPanel:2 SgClTabbedReportBookPanel:2 SgClCascadeReportBookPanel:2", lShown);
			// The style is stored as the enum's name, so it is parsed back.
			Assert.Equal(SgReportStyle.Cascade, (SgReportStyle)Enum.Parse(typeof(SgReportStyle), (string)mServer.Query("SELECT reportstyle FROM reportbook WHERE id=" + lBook.ID).Rows[0][0]));
		}

		[Fact]
		public void ReportBookLayoutShownIsSavedAndTheBookReopensInIt()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			NewReport(lBook, "Compras", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			Assert.Equal("SgClTabbedReportBookPanel", Run("SaveLayoutAndReopen", lBook.ID.ToString(), "mTabbedReportButton"));
			Assert.Equal(SgReportStyle.Tabbed, (SgReportStyle)Enum.Parse(typeof(SgReportStyle), (string)mServer.Query("SELECT reportstyle FROM reportbook WHERE id=" + lBook.ID).Rows[0][0]));
		}

		[Fact]
		public void NewReportToolbarButtonStoresTheReportInTheBookChosenInTheWizard()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			string lName = Unique("Barra");
			Run("NewReportFromTheToolbar", lBook.ID.ToString(), lName, Cube.ID.ToString());
			Assert.Equal(1, Count("SELECT id FROM report WHERE reportbookid=" + lBook.ID + " AND name='" + lName + "' AND datasourceid=" + Cube.DataSourceID));
		}

		[Fact]
		public void TabCloseButtonClosesTheSelectedReportBookAndThePortal()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			SgReportModel lReport = NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			Assert.Equal("book closed, portal closed", Run("CloseTabsWithTheCloseButton", lBook.ID.ToString(), lReport.ID.ToString()));
		}

		[Fact]
		public void ReportSaveAsIsPressedInTheTileLayout()
		{
			SgReportBookModel lBook = NewBook(Unique("Libro"));
			SgReportModel lReport = NewReport(lBook, "Ventas", SgReportType.PivotTable, SgReportDataSourceType.Fuente, DataSource.ID);
			// the book was left in the tile layout
			lBook.ReportStyle = SgReportStyle.Tile;
			mServer.Execute(mSession.ID, SgActionName.UpdateReportStyle, lBook);
			Assert.Equal("SgClTileReportBookPanel selected:" + lReport.ID, Run("PressSaveAsInTheTileLayout", lBook.ID.ToString(), lReport.ID.ToString()));
		}

		#endregion

		#region Server-side models

		private static SgDataSourceModel sDataSource;
		private static SgCubeModel sCube;

		/// <summary>A relational data source on the server (made once).</summary>
		private SgDataSourceModel DataSource
		{
			get { return sDataSource; }
		}

		private SgDataSourceModel NewDataSource()
		{
				{
					SgDataSourceModel lSource = new SgDataSourceModel(0);
					lSource.DbType = SgDataSourceDbType.RDbms;
					lSource.DbDbms = SgDataSourceDbDbms.PostgreSql;
					lSource.Name = Unique("Ventas");
					lSource.Description = "";
					lSource.DbName = "ventas";
					lSource.DbCatalog = "";
					lSource.DbUserName = "minevan";
					lSource.DbUserPassword = "minevan";
					lSource.DbPassword = "minevan";
					lSource.DbIPAddress = "127.0.0.1";
					lSource.DbPort = 5432;
					lSource.CsCommandText = "SELECT * FROM ventas";
					lSource.CsDataMember = "ventas";
					lSource.CsConnectionString = "Provider=MSDASQL;Driver={PostgreSQL};Server=127.0.0.1;Database=ventas";
					lSource.CsProvider = "";
					lSource.CsIsUseConnectionString = 0;
					lSource.CsIsWinAuth = 0;
					ClientModels.Stamp(lSource, mSession);
					lSource.FolderID = 0;
					// The server's answer is turned into the model, which carries the ID the
					// server gave.
					return new SgDataSourceModel(mServer.Execute(mSession.ID, SgActionName.RENTALIN_DATASOURCE_INSERT, lSource).DocumentElement, null);
				}
		}

		/// <summary>A cube of a data mart on the server, built physically by the server (made once).</summary>
		private SgCubeModel Cube
		{
			get { return sCube; }
		}

		private SgCubeModel NewCube()
		{
				{
					SgRepositoryModel lRepository = new SgRepositoryModel(0);
					ClientModels.Stamp(lRepository, mSession);
					lRepository.Name = Unique("Almacen");
					lRepository.Description = "";
					lRepository.Type = SgDataSourceDbDbms.PostgreSql;
					lRepository.Server = "127.0.0.1";
					lRepository.Port = "5432";
					lRepository.DbName = mServer.DatabaseName;
					// The repository points at the server's own database, and this makes the fact
					// table there with two rows.
					Warehouse.Run(mServer.DatabaseName, "CREATE TABLE hechos (producto varchar(40), monto int); INSERT INTO hechos VALUES ('Pan', 10), ('Leche', 20);");
					lRepository.UserName = "minevan";
					lRepository.UserPassword = "minevan";
					lRepository.Timeout = 30;
					lRepository = new SgRepositoryModel(mServer.Execute(mSession.ID, SgActionName.RepositoryNew, lRepository).DocumentElement, null);
					SgDataMartModel lMart = new SgDataMartModel(0);
					ClientModels.Stamp(lMart, mSession);
					lMart.Name = Unique("Modulo");
					lMart.Description = "";
					lMart.TargetRepositoryID = lRepository.ID;
					// the wizard's cube tree shows the data marts kept in folders
					lMart.FolderID = ClientModels.NewFolder(mServer, mSession, Unique("Modulos"), SgFolderType.DataMart).ID;
					// The date is a yyyymmdd integer: 20000101.
					lMart.LastDataMartUpdateDate = 20000101;
					lMart = new SgDataMartModel(mServer.Execute(mSession.ID, SgActionName.DataMartNew, lMart).DocumentElement, null);
					SgCubeModel lCube = new SgCubeModel(0);
					ClientModels.Stamp(lCube, mSession);
					lCube.Name = "Ventas";
					lCube.Description = "Ventas por producto";
					lCube.CubeName = "Ventas";
					lCube.DataMartID = lMart.ID;
					lCube.Code = "code";
					lCube.CreateCubeStatement = "DIMENSION [Producto], LEVEL [Producto], MEASURE [Monto] FUNCTION SUM,";
					lCube.InsertIntoStatement = "[Producto].[Producto], [Measures].[Monto],";
					lCube.SelectFromStatement = "SELECT producto, monto FROM hechos";
					lCube = new SgCubeModel(mServer.Execute(mSession.ID, SgActionName.CubeNew, lCube).DocumentElement, null);
					// the user's cube is built (its cube task run): the report wizard offers only built cubes
					return new SgCubeModel(mServer.Execute(mSession.ID, SgActionName.CubeCreatePhysical, lCube).DocumentElement, null);
				}
		}

		private SgReportBookModel NewBook(string aName, int aFolderID = 0)
		{
			return ClientModels.NewReportBook(mServer, mSession, aName, aFolderID);
		}

		private SgReportModel NewReport(SgReportBookModel aBook, string aName, SgReportType aType, SgReportDataSourceType aSourceType, int aSourceID)
		{
			SgReportModel lReport = ClientModels.Report(mSession, aName, aBook, aSourceType, aSourceID);
			lReport.Type = aType;
			return ClientModels.NewReport(mServer, mSession, lReport);
		}

		private SgFolderModel NewPrivateFolder(string aName)
		{
			SgFolderModel lFolder = new SgFolderModel(0);
			lFolder.Type = SgFolderType.Report;
			lFolder.ParentFolderID = 0;
			ClientModels.Stamp(lFolder, mSession);
			lFolder.Name = aName;
			lFolder.Description = "";
			lFolder.AccessLevel = SgAccessLevel.Private;
			lFolder.Code = Minevan.Rentalin.Common.Tools.SgCryptographyTools.EncryptText("MINEVAN@0");
			return new SgFolderModel(mServer.Execute(mSession.ID, SgActionName.NewFolder, lFolder).DocumentElement, null);
		}

		private SgAccessLevel Level(string aSql)
		{
			return (SgAccessLevel)Enum.Parse(typeof(SgAccessLevel), (string)mServer.Query(aSql).Rows[0][0]);
		}

		#endregion

		private string Run(string aScenario, params string[] aArgs)
		{
			return sClient.Run(aScenario, aArgs);
		}

		private int Count(string aSql)
		{
			return mServer.Query(aSql).Rows.Count;
		}

		private static string Unique(string aName)
		{
			// The suffix is the clock's ticks modulo 10^8, at most eight digits, and it repeats
			// every 10 seconds (10^8 ticks of 100 ns). Names made in one test differ by their
			// prefixes.
			return aName + " " + DateTime.Now.Ticks % 100000000;
		}
	}

	#region Harness

	/// <summary>A client started in its own AppDomain against the server; scenarios run on its UI thread.</summary>
	public class ReportBookClient
	{
		private readonly AppDomain mDomain;
		private readonly ReportBookRunner mRunner;

		/// <summary>Starts a client; aEdition (the test's call) replaces the server's edition when given.</summary>
		public ReportBookClient(TestServer aServer, SgEdition? aEdition)
		{
			Server = aServer;
			// Each client gets its own folder, named by ticks, for its log, data and
			// configuration.
			Folder = Path.Combine(Path.GetTempPath(), "minevan-c2-" + DateTime.Now.Ticks);
			AppDomainSetup lSetup = new AppDomainSetup();
			// The assembly's CodeBase is a URI, and its local path gives the folder the client
			// domain loads assemblies from.
			lSetup.ApplicationBase = Path.GetDirectoryName(new Uri(typeof(ReportBookClient).Assembly.CodeBase).LocalPath);
			lSetup.ConfigurationFile = WriteConfig(aServer, Folder);
			mDomain = AppDomain.CreateDomain("c2-client", null, lSetup);
			mRunner = (ReportBookRunner)mDomain.CreateInstanceAndUnwrap(typeof(ReportBookRunner).Assembly.FullName, typeof(ReportBookRunner).FullName);
			// The client runs its message loop on this thread until its main form closes. It must
			// be STA for Windows Forms. It is a background thread so the test process can exit
			// while the loop still runs.
			Thread lThread = new Thread(delegate() { mRunner.Start(aEdition); });
			lThread.SetApartmentState(ApartmentState.STA);
			lThread.IsBackground = true;
			lThread.Start();
			// The wait is 180000 ms, three minutes. On failure the client's log files go into the
			// message.
			if (!mRunner.WaitReady(180000))
				throw new InvalidOperationException("the client did not reach its main form:\n" + ReadLog(Folder));
		}

		public TestServer Server { get; private set; }
		public string Folder { get; private set; }

		/// <summary>Runs ReportBookScenarios.aScenario on the client's UI thread; its failure comes back as an exception.</summary>
		public string Run(string aScenario, string[] aArgs)
		{
			string lError = null;
			string lResult = null;
			// The cross-domain call blocks until the scenario ends on the client's UI thread. It
			// runs on its own thread so the test can stop waiting after a time limit. The values
			// written by the delegate are visible here once Join has returned.
			Thread lThread = new Thread(delegate() { lResult = mRunner.Run(aScenario, aArgs, out lError); });
			lThread.IsBackground = true;
			lThread.Start();
			// A UI thread with no answer within 120 s marks the client Broken instead of blocking
			// the remaining tests.
			if (!lThread.Join(TimeSpan.FromSeconds(120)))
			{
				// the client's UI thread is stuck: the next test gets a new client
				Broken = true;
				throw new Xunit.Sdk.XunitException(aScenario + ": no answer in 2 minutes; open forms: " + mRunner.OpenForms());
			}
			if (lError != null)
				throw new Xunit.Sdk.XunitException(aScenario + ": " + lError);
			return lResult;
		}

		/// <summary>Set when a scenario never finished, or the client is retired.</summary>
		public bool Broken { get; private set; }

		/// <summary>The next test gets a new client.</summary>
		public void Retire()
		{
			Broken = true;
		}

		private static string WriteConfig(TestServer aServer, string aFolder)
		{
			// The folders named in the configuration are created before the client reads it.
			foreach (string lName in new string[] { "log", "cubes", "cubesdata", "index", "images" })
				Directory.CreateDirectory(Path.Combine(aFolder, lName));
			Dictionary<string, string> lSettings = new Dictionary<string, string>();
			lSettings["LogPath"] = Path.Combine(aFolder, "log");
			lSettings["LogLevel"] = "4";
			lSettings["DataPath"] = aFolder;
			lSettings["Protocol"] = "TCP";
			lSettings["IPAddress"] = "127.0.0.1";
			lSettings["Port"] = aServer.TcpPort.ToString();
			lSettings["WorkingOffline"] = "False";
			lSettings["UpdateInterval"] = "1";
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
				// FirstChild is the appSettings element of the document just loaded.
				lDocument.DocumentElement.FirstChild.AppendChild(lAdd);
			}
			string lPath = Path.Combine(aFolder, "Minevan.Rentalin.Client.exe.config");
			lDocument.Save(lPath);
			return lPath;
		}

		public static string ReadLog(string aFolder)
		{
			string lText = "";
			foreach (string lFile in Directory.GetFiles(aFolder, "*.log", SearchOption.AllDirectories))
				lText += File.ReadAllText(lFile);
			return lText;
		}
	}

	/// <summary>Lives in the client's AppDomain: starts the client and runs scenarios on its UI thread.</summary>
	public class ReportBookRunner : MarshalByRefObject
	{
		internal static readonly ManualResetEvent Ready = new ManualResetEvent(false);
		internal static SgClMainForm MainForm;

		/// <summary>
		/// Returning null gives the remoting object an unlimited lease. Otherwise the proxy held by
		/// the test domain would expire between tests and later calls would fail.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>Runs the client (until its main form closes) in the given edition.</summary>
		public void Start(SgEdition? aEdition)
		{
			// The edition is set before construction because the constructor runs the client and
			// returns only when its main form closes.
			ReportBookClientApplication.TestEdition = aEdition;
			new ReportBookClientApplication();
		}

		/// <summary>The forms open now (read from another thread, for a failure message).</summary>
		public string OpenForms()
		{
			string lText = "";
			try
			{
				// Application.OpenForms is read off the UI thread here. A collection changed
				// meanwhile throws, and the catch keeps that text in the failure message.
				foreach (Form lForm in System.Windows.Forms.Application.OpenForms)
					lText += " [" + lForm.GetType().Name + " '" + lForm.Text + "']";
			}
			catch (Exception e)
			{
				lText += " " + e.Message;
			}
			return lText + " messages:" + string.Join(" | ", ReportBookDialogs.Messages.ToArray());
		}

		public bool WaitReady(int aMilliseconds)
		{
			return Ready.WaitOne(aMilliseconds);
		}

		public string Run(string aScenario, string[] aArgs, out string aError)
		{
			string lResult = null;
			string lError = null;
			MethodInfo lMethod = typeof(ReportBookScenarios).GetMethod(aScenario);
			// Invoke runs the scenario synchronously on the UI thread. Dialogs the scenario opens
			// run nested message loops on that same thread.
			MainForm.Invoke(new MethodInvoker(delegate()
			{
				// Each scenario starts with an empty queue and AcceptMessages off. A value set
				// during a scenario lasts until the next Reset.
				ReportBookDialogs.Reset();
				try
				{
					lResult = (string)lMethod.Invoke(null, new object[] { aArgs });
					// An answer still queued means a dialog the scenario counted on never came up.
					if (ReportBookDialogs.Pending > 0)
						lError = "dialogs never shown: " + ReportBookDialogs.Pending;
				}
				catch (Exception e)
				{
					// MethodInfo.Invoke wraps the scenario's own exception, so the inner exception
					// is reported instead.
					Exception lInner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
					lError = lInner.ToString();
				}
				// Unexpected dialogs are reported only when nothing else failed, so the first
				// cause stays on top.
				if (lError == null && ReportBookDialogs.Unexpected.Count > 0)
					lError = "unexpected dialogs: " + string.Join(" | ", ReportBookDialogs.Unexpected.ToArray());
			}));
			aError = lError;
			return lResult;
		}
	}

	/// <summary>The client with a main form that signals when it is shown.</summary>
	public class ReportBookClientApplication : SgClApplication
	{
		public override string Name
		{
			get { return "Minevan.Rentalin.Client.Tests"; }
		}

		/// <summary>The edition the test sets (the client has no other way to set it); it then logs in as admin.</summary>
		public static SgEdition? TestEdition;

		public override SgClSplashForm GetSplashForm()
		{
			return new SgClSplashForm();
		}

		protected override SgClMainForm GetMainForm()
		{
			if (TestEdition == null)
				return NewMainForm();
			// the full edition asks for the log-in: the admin's password is typed and accepted
			mEdition = TestEdition.Value;
			// The log-in dialog blocks while it is shown, so a timer polls for it every 200 ms and
			// fills it from inside its message loop.
			System.Windows.Forms.Timer lTimer = new System.Windows.Forms.Timer();
			lTimer.Interval = 200;
			lTimer.Tick += delegate(object aSender, EventArgs aEvent)
			{
				foreach (Form lOpen in System.Windows.Forms.Application.OpenForms)
				{
					SgClUserLoginForm lLogin = lOpen as SgClUserLoginForm;
					if (lLogin == null || !lLogin.Visible)
						continue;
					// The timer stops before the dialog is answered, so the log-in is filled only
					// once.
					lTimer.Stop();
					// other tests add users: the admin is chosen in the list
					foreach (SgUserModel lUser in lLogin.UserComboBox.Items)
						if (lUser.ID == TestServer.AdminID)
							lLogin.UserComboBox.SelectedItem = lUser;
					lLogin.PasswordTextBox.Text = "admin";
					((Button)lLogin.AcceptButton).PerformClick();
					return;
				}
			};
			lTimer.Start();
			return NewMainForm();
		}

		private SgClMainForm NewMainForm()
		{
			SgClMainForm lForm = new SgClMainForm();
			lForm.Shown += delegate(object aSender, EventArgs aEvent)
			{
				// The runner's form is set and the dialog timer installed before Ready is
				// signalled. So WaitReady returns only once scenarios can run and be answered.
				ReportBookRunner.MainForm = lForm;
				ReportBookDialogs.Install();
				ReportBookRunner.Ready.Set();
			};
			return lForm;
		}
	}

	/// <summary>
	/// Answers the modal dialogs a scenario brings up, in order: each expected one is filled and confirmed by its
	/// handler; message boxes are answered as told and their texts kept; anything else is recorded and cancelled.
	/// </summary>
	public static class ReportBookDialogs
	{
		private class Expected
		{
			public Predicate<Form> Match;
			public Action<Form> Handle;
			public string Name;
		}

		private static readonly Queue<Expected> mExpected = new Queue<Expected>();
		private static readonly List<Form> mHandled = new List<Form>();
		private static System.Windows.Forms.Timer mTimer;

		/// <summary>Texts of the message boxes answered during the scenario.</summary>
		public static readonly List<string> Messages = new List<string>();
		public static readonly List<string> Unexpected = new List<string>();

		public static int Pending { get { return mExpected.Count; } }

		/// <summary>When set, message boxes nobody expects are answered OK (their texts are still kept).</summary>
		public static bool AcceptMessages;

		internal static void Install()
		{
			// A Windows Forms timer ticks on the UI thread, and it also ticks inside the message
			// loop of a modal dialog or message box. That is how dialogs get answered while the
			// scenario's click is still blocked in ShowDialog.
			mTimer = new System.Windows.Forms.Timer();
			mTimer.Interval = 100;
			mTimer.Tick += new EventHandler(ProcessTick);
			mTimer.Start();
		}

		internal static void Reset()
		{
			mExpected.Clear();
			mHandled.Clear();
			Messages.Clear();
			Unexpected.Clear();
			AcceptMessages = false;
		}

		/// <summary>Expects a form of type T; the handler fills it and presses its button.</summary>
		public static void Answer<T>(Action<T> aHandler) where T : Form
		{
			Expected lExpected = new Expected();
			lExpected.Name = typeof(T).Name;
			// The match uses "is T", so a form derived from T is also taken.
			lExpected.Match = delegate(Form aForm) { return aForm is T; };
			lExpected.Handle = delegate(Form aForm) { aHandler((T)aForm); };
			mExpected.Enqueue(lExpected);
		}

		/// <summary>Expects a message box and answers it with aResult.</summary>
		public static void AnswerMessage(DialogResult aResult)
		{
			Expected lExpected = new Expected();
			lExpected.Name = "MessageBox " + aResult;
			lExpected.Match = IsMessageBox;
			// Setting DialogResult on a modal form closes it with that result.
			lExpected.Handle = delegate(Form aForm) { aForm.DialogResult = aResult; };
			mExpected.Enqueue(lExpected);
		}

		/// <summary>Expects a file dialog and types aPath into it (Save or Open).</summary>
		public static void AnswerFile(string aPath)
		{
			Expected lExpected = new Expected();
			lExpected.Name = "file dialog " + aPath;
			// The file dialog's form type is internal to the framework, so it is matched by its
			// full type name.
			lExpected.Match = delegate(Form aForm) { return aForm.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm"; };
			lExpected.Handle = delegate(Form aForm)
			{
				ComboBox lName = null;
				Button lOk = null;
				foreach (Control lControl in All(aForm))
				{
					// The file name box is taken as the editable drop-down combo of exactly type
					// ComboBox; derived combo classes are not matched. The OK button is found by
					// its English text, Save or Open.
					if (lControl.GetType() == typeof(ComboBox) && ((ComboBox)lControl).DropDownStyle == ComboBoxStyle.DropDown)
						lName = (ComboBox)lControl;
					if (lControl is Button && (lControl.Text == "Save" || lControl.Text == "Open"))
						lOk = (Button)lControl;
				}
				lName.Text = aPath;
				lOk.PerformClick();
			};
			mExpected.Enqueue(lExpected);
		}

		private static bool IsMessageBox(Form aForm)
		{
			return aForm.GetType().Name == "MessageBoxForm";
		}

		private static string MessageText(Form aForm)
		{
			// The message box's own text is read from a non-public field. The form's caption is
			// used when that field is absent.
			FieldInfo lField = aForm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			return lField == null ? aForm.Text : (string)lField.GetValue(aForm);
		}

		private static void ProcessTick(object aSource, EventArgs aEvent)
		{
			foreach (Form lForm in System.Windows.Forms.Application.OpenForms)
			{
				// Only modal, visible forms not yet seen are taken. A form stays in mHandled after
				// it is answered, so the ticks that come while it is still closing never answer it
				// a second time.
				if (!lForm.Modal || !lForm.Visible || mHandled.Contains(lForm))
					continue;
				mHandled.Add(lForm);
				if (IsMessageBox(lForm))
					Messages.Add(MessageText(lForm));
				// Only the head of the queue is tried, so expected dialogs must be queued in the
				// order the scenario brings them up. A form that matches a later entry but not the
				// head is cancelled as unexpected.
				if (mExpected.Count > 0 && mExpected.Peek().Match(lForm))
				{
					// posted, so that a dialog the handler brings up is answered by the next tick
					Expected lExpected = mExpected.Dequeue();
					Form lTarget = lForm;
					lForm.BeginInvoke(new MethodInvoker(delegate()
					{
						try
						{
							lExpected.Handle(lTarget);
							// An Sg form still visible after its handler means the form refused
							// the input, for example a failed validation. It is recorded and
							// cancelled so the scenario's modal loop ends instead of hanging until
							// the 2-minute limit. Message boxes and file dialogs are left out of
							// this check because they close on their own.
							if (lTarget.Visible && !lTarget.IsDisposed && lExpected.Name.StartsWith("Sg"))
							{
								Unexpected.Add(lExpected.Name + " left open (messages: " + string.Join(" | ", Messages.ToArray()) + ")");
								lTarget.DialogResult = DialogResult.Cancel;
							}
						}
						catch (Exception e)
						{
							Unexpected.Add("answering " + lExpected.Name + ": " + e);
							if (lTarget.Visible)
								lTarget.DialogResult = DialogResult.Cancel;
						}
					}));
				}
				else if (AcceptMessages && IsMessageBox(lForm))
				{
					// With AcceptMessages set, a message box nobody expected is accepted and not
					// counted as unexpected. Its text is still in Messages.
					lForm.DialogResult = DialogResult.OK;
				}
				else
				{
					Unexpected.Add(lForm.GetType().Name + " '" + (IsMessageBox(lForm) ? MessageText(lForm) : lForm.Text) + "'"
						+ (mExpected.Count > 0 ? " (expected " + mExpected.Peek().Name + ")" : ""));
					// Cancelling lets the scenario go on. The form is already recorded as
					// unexpected.
					lForm.DialogResult = DialogResult.Cancel;
				}
				// At most one form is dealt with per tick. A second dialog waiting at the same
				// time is answered on the next tick, 100 ms later.
				return;
			}
		}

		public static IEnumerable<Control> All(Control aControl)
		{
			foreach (Control lChild in aControl.Controls)
			{
				yield return lChild;
				foreach (Control lGrandChild in All(lChild))
					yield return lGrandChild;
			}
		}
	}

	#endregion

	/// <summary>What the user does in the client's window, one method per test (run on the client's UI thread).</summary>
	public static class ReportBookScenarios
	{
		#region Helpers

		private static SgClMainForm Main { get { return ReportBookRunner.MainForm; } }

		private static SgClReportTreeView Tree { get { return Main.ReportDockablePane.ReportTreeView; } }

		/// <summary>Pumps the UI until aCondition holds (model updates from the server arrive on their own thread).</summary>
		private static void WaitFor(Func<bool> aCondition, string aWhat)
		{
			// The limit is 30 seconds. DoEvents lets the UI thread, which this scenario holds,
			// process posted updates and dialog ticks between checks.
			DateTime lEnd = DateTime.Now.AddSeconds(30);
			while (!aCondition())
			{
				if (DateTime.Now > lEnd)
					throw new TimeoutException("waiting for " + aWhat);
				System.Windows.Forms.Application.DoEvents();
				Thread.Sleep(50);
			}
		}

		/// <summary>Selects the tree node whose tag is aTag and clicks its context-menu item along aPath.</summary>
		private static void ClickMenu(DxTreeView aTree, Predicate<object> aTag, params string[] aPath)
		{
			TreeNode lNode = Find(aTree.Nodes, aTag);
			if (lNode == null)
				throw new InvalidOperationException("no node for " + string.Join(">", aPath));
			// as a right click does: the tree has the focus and the node is selected
			Main.Activate();
			aTree.Focus();
			lNode.EnsureVisible();
			System.Windows.Forms.Application.DoEvents();
			aTree.SelectedNode = lNode;
			if (aTree.SelectedNode != lNode)
				throw new InvalidOperationException("could not select " + lNode.Text + " (selected: " + (aTree.SelectedNode == null ? "none" : aTree.SelectedNode.Text) + ")");
			// The menu is built by the tree's own non-public method for the selected node. So the
			// items and their enabled states are the ones a right click would show.
			MethodInfo lGet = typeof(DxTreeView).GetMethod("GetContextMenu", BindingFlags.NonPublic | BindingFlags.Instance);
			object lMenu = lGet.Invoke(aTree, null);
			if (lMenu == null)
				throw new InvalidOperationException("no context menu on " + lNode.Text);
			object lItem = lMenu;
			foreach (string lText in aPath)
			{
				object lFound = null;
				string lTexts = "";
				foreach (object lCommand in (IEnumerable)lItem.GetType().GetProperty("MenuCommands").GetValue(lItem, null))
				{
					string lCommandText = (string)lCommand.GetType().GetProperty("Text").GetValue(lCommand, null);
					lTexts += " [" + lCommandText + "]";
					if (lCommandText == lText)
						lFound = lCommand;
				}
				if (lFound == null)
					throw new InvalidOperationException("no menu item " + lText + " on " + lNode.Text + ":" + lTexts);
				// A disabled item throws, since a user could not click it either.
				if (!(bool)lFound.GetType().GetProperty("Enabled").GetValue(lFound, null))
					throw new InvalidOperationException("menu item " + lText + " is disabled on " + lNode.Text);
				lItem = lFound;
			}
			// the item acts on the selected node's model (what it takes from the focused tree)
			if (!aTree.Focused)
				lItem.GetType().GetProperty("Tag").SetValue(lItem, lNode.Tag, null);
			lItem.GetType().GetMethod("OnClick", new Type[] { typeof(EventArgs) }).Invoke(lItem, new object[] { EventArgs.Empty });
		}

		private static TreeNode Find(TreeNodeCollection aNodes, Predicate<object> aTag)
		{
			foreach (TreeNode lNode in aNodes)
			{
				// The search is depth-first and returns the first node whose tag matches. Nodes
				// with no tag are skipped, but their children are still searched.
				if (lNode.Tag != null && aTag(lNode.Tag))
					return lNode;
				TreeNode lFound = Find(lNode.Nodes, aTag);
				if (lFound != null)
					return lFound;
			}
			return null;
		}

		#endregion

		/// <summary>Tree: private root ▸ Nuevo ▸ Libro de reportes; the book form is filled and accepted.</summary>
		public static string CreateReportBook(string[] aArgs)
		{
			// Every answer is queued before the click that brings its dialog up. The click shows
			// the dialog modally and returns only after the dialog has closed.
			ReportBookDialogs.Answer<SgClReportBookForm>(delegate(SgClReportBookForm aForm)
			{
				aForm.GeneralTabPage.NameTextBox.Text = aArgs[0];
				aForm.GeneralTabPage.DescriptionTextArea.Text = "Libro de prueba";
				Accept(aForm);
			});
			ClickMenu(Tree, IsPrivateRoot, "Nuevo", "Libro de reportes");
			return null;
		}

		/// <summary>The same with an empty name (refused by the form), then an existing one (refused by the action).</summary>
		public static string CreateReportBookTwice(string[] aArgs)
		{
			WaitForBook(aArgs[0]);
			ReportBookDialogs.Answer<SgClReportBookForm>(delegate(SgClReportBookForm aForm)
			{
				// Both attempts run inside one handler call. Accepting with an empty name shows a
				// message box modally within the handler; the next tick answers it and the handler
				// goes on. So the two queued message answers come, in order, after this form.
				aForm.GeneralTabPage.NameTextBox.Text = "";
				Accept(aForm);
				aForm.GeneralTabPage.NameTextBox.Text = aArgs[1];
				Accept(aForm);
			});
			ReportBookDialogs.AnswerMessage(DialogResult.OK);
			ReportBookDialogs.AnswerMessage(DialogResult.OK);
			ClickMenu(Tree, IsPrivateRoot, "Nuevo", "Libro de reportes");
			return string.Join("\n", ReportBookDialogs.Messages.ToArray());
		}

		/// <summary>Opens (as the portal and search links do) a private book made by another user.</summary>
		public static string OpenOthersPrivateBook(string[] aArgs)
		{
			SgReportBookModel lBook = new SgReportBookModel(0);
			lBook.ID = 999999;
			lBook.Name = "Ajeno";
			lBook.AccessLevel = SgAccessLevel.Private;
			lBook.CreationUserID = int.Parse(aArgs[0]);
			ReportBookDialogs.AnswerMessage(DialogResult.OK);
			SgClApplication.Application.ActionController.GetActionByName(SgActionName.ViewPublishedReommendedReportBook).Execute(Tree, lBook);
			// " OPENED" is added only when a tab for the book exists.
			return string.Join("\n", ReportBookDialogs.Messages.ToArray()) + (BookPage(lBook.ID) == null ? "" : " OPENED");
		}

		/// <summary>Tree: book ▸ Abrir, then book ▸ Cerrar (not saving).</summary>
		public static string OpenAndCloseBook(string[] aArgs)
		{
			int lBookID = int.Parse(aArgs[0]);
			int lReportID = int.Parse(aArgs[1]);
			WaitForReport(lReportID);
			ClickMenu(Tree, IsModel(typeof(SgReportBookModel), lBookID), "Abrir");
			SgClReportBookIDETabPage lPage = BookPage(lBookID);
			string lShown = "open:" + (lPage == null ? 0 : lPage.ReportPanelHashtable.Count);
			SgClPivotTableReportPanel lPanel = lPage.ReportPanelHashtable[lReportID] as SgClPivotTableReportPanel;
			lShown += " panel:" + (lPanel == null ? "none" : lPanel.GetType().Name + " member:" + lPanel.PivotTable.DataMember);
			ReportBookDialogs.AcceptMessages = true;
			ClickMenu(Tree, IsModel(typeof(SgReportBookModel), lBookID), "Cerrar");
			return lShown + (BookPage(lBookID) == null ? " closed" : " still open");
		}

		/// <summary>Opens the book and presses the report toolbar's save button.</summary>
		public static string SaveReport(string[] aArgs)
		{
			SgClReportPanel lPanel = OpenReport(int.Parse(aArgs[0]), int.Parse(aArgs[1]));
			ClickButton(lPanel.ToolBar, "mSaveReportButton");
			CloseBook(int.Parse(aArgs[0]));
			return null;
		}

		/// <summary>Report toolbar: save as, which runs the report wizard to put the report in a new book.</summary>
		public static string SaveReportAs(string[] aArgs)
		{
			SgClReportPanel lPanel = OpenReport(int.Parse(aArgs[0]), int.Parse(aArgs[1]));
			// The cube must have reached the client for the wizard's cube tree to show it.
			WaitForCube(int.Parse(aArgs[3]));
			AnswerCubeReportWizard(aArgs[2], IsPrivateRoot, int.Parse(aArgs[3]));
			ReportBookDialogs.AcceptMessages = true;
			ClickButton(lPanel.ToolBar, "mSaveAsReportButton");
			CloseAllBooks();
			return null;
		}

		/// <summary>Tree: private root ▸ Nuevo ▸ Reporte; the wizard makes a table on the cube (in a new book).</summary>
		public static string CreateReportOnCube(string[] aArgs)
		{
			WaitForCube(int.Parse(aArgs[1]));
			ReportBookDialogs.Answer<SgClReportWizardForm>(delegate(SgClReportWizardForm aForm)
			{
				Press(aForm.ButtonPanel.NextButton);
				aForm.WizardControl.NameWizardPage.NameTextBox.Text = aArgs[0];
				SelectCube(aForm.WizardControl, int.Parse(aArgs[1]));
				Press(aForm.ButtonPanel.FinishButton);
			});
			ReportBookDialogs.AcceptMessages = true;
			ClickMenu(Tree, IsPrivateRoot, "Nuevo", "Reporte");
			CloseAllBooks();
			return null;
		}

		/// <summary>Tree: book ▸ Añadir reporte al libro; the wizard makes a table on a data source.</summary>
		public static string CreateReportOnDataSource(string[] aArgs)
		{
			int lBookID = int.Parse(aArgs[0]);
			WaitForBook(lBookID.ToString());
			ReportBookDialogs.Answer<SgClReportWizardForm>(delegate(SgClReportWizardForm aForm)
			{
				SgClReportWizardControl lWizard = aForm.WizardControl;
				lWizard.NameWizardPage.NameTextBox.Text = aArgs[1];
				RadioButton lDataSourceRadio = null;
				foreach (Control lControl in ReportBookDialogs.All(lWizard.DataSourceTypeWizardPage))
					if (lControl is RadioButton && lControl.Text.EndsWith("fuente de datos"))
						lDataSourceRadio = (RadioButton)lControl;
				// The radio is found by the end of its text. The data source is then picked by the
				// item's ToString matching its name.
				lDataSourceRadio.Checked = true;
				ComboBox lSources = null;
				foreach (Control lControl in ReportBookDialogs.All(lWizard.DataSourceWizardPage))
					if (lControl is ComboBox)
						lSources = (ComboBox)lControl;
				foreach (object lItem in lSources.Items)
					if (lItem.ToString() == aArgs[2])
						lSources.SelectedItem = lItem;
				Press(aForm.ButtonPanel.FinishButton);
			});
			ReportBookDialogs.AcceptMessages = true;
			ClickMenu(Tree, IsModel(typeof(SgReportBookModel), lBookID), "Añadir reporte al libro");
			CloseAllBooks();
			return null;
		}

		/// <summary>Tree: book ▸ Propiedades; the name is changed.</summary>
		public static string ReportBookProperties(string[] aArgs)
		{
			WaitForBook(aArgs[0]);
			ReportBookDialogs.Answer<SgClReportBookPropertiesForm>(delegate(SgClReportBookPropertiesForm aForm)
			{
				aForm.GeneralTabPage.NameTextBox.Text = aArgs[1];
				Accept(aForm);
			});
			ClickMenu(Tree, IsModel(typeof(SgReportBookModel), int.Parse(aArgs[0])), "Propiedades");
			return null;
		}

		/// <summary>Tree: report ▸ Propiedades; the name is changed.</summary>
		public static string ReportProperties(string[] aArgs)
		{
			WaitForReport(int.Parse(aArgs[0]));
			ReportBookDialogs.Answer<SgClReportPropertiesForm>(delegate(SgClReportPropertiesForm aForm)
			{
				aForm.ReportGeneralTabPage.NameTextBox.Text = aArgs[1];
				Accept(aForm);
			});
			ClickMenu(Tree, IsModel(typeof(SgReportModel), int.Parse(aArgs[0])), "Propiedades");
			return null;
		}

		/// <summary>Tree: book ▸ Eliminar, confirmed.</summary>
		public static string DeleteReportBook(string[] aArgs)
		{
			WaitForBook(aArgs[0]);
			ReportBookDialogs.AnswerMessage(DialogResult.Yes);
			ClickMenu(Tree, IsModel(typeof(SgReportBookModel), int.Parse(aArgs[0])), "Eliminar");
			return null;
		}

		/// <summary>Tree: report ▸ Eliminar, confirmed.</summary>
		public static string DeleteReport(string[] aArgs)
		{
			WaitForReport(int.Parse(aArgs[0]));
			ReportBookDialogs.AnswerMessage(DialogResult.Yes);
			ReportBookDialogs.AcceptMessages = true;
			ClickMenu(Tree, IsModel(typeof(SgReportModel), int.Parse(aArgs[0])), "Eliminar");
			return null;
		}

		/// <summary>Tree: book ▸ Publicar into the public root, keeping the private copy or not.</summary>
		public static string PublishReportBook(string[] aArgs)
		{
			WaitForBook(aArgs[0]);
			// a book whose report has not reached the client yet is refused ("no tiene reportes")
			WaitFor(delegate() { return SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID(int.Parse(aArgs[0])).Count > 0; }, "the report");
			ReportBookDialogs.Answer<SgClSelectPublicReportBookFolderForm>(delegate(SgClSelectPublicReportBookFolderForm aForm)
			{
				aForm.ConserveCopyCheckBox.Checked = aArgs[1] == "true";
				Accept(aForm);
			});
			ReportBookDialogs.AcceptMessages = true;
			ClickMenu(Tree, IsModel(typeof(SgReportBookModel), int.Parse(aArgs[0])), "Publicar");
			CloseAllBooks();
			return null;
		}

		/// <summary>
		/// Tree: book ▸ Publicar into the public folder given; where the tree shows it, whether the folder's books
		/// (as the tree loads them at its start) hold it; then a second book published there under the same name.
		/// </summary>
		public static string PublishReportBookIntoFolderTwice(string[] aArgs)
		{
			int lBookID = int.Parse(aArgs[0]);
			int lFolderID = int.Parse(aArgs[1]);
			WaitForNode(IsModel(typeof(SgFolderModel), lFolderID));
			// Both books and their reports must have reached the client before either is
			// published.
			foreach (string lID in new string[] { aArgs[0], aArgs[2] })
			{
				WaitForBook(lID);
				WaitFor(delegate() { return SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID(int.Parse(lID)).Count > 0; }, "the report");
			}
			ReportBookDialogs.Answer<SgClSelectPublicReportBookFolderForm>(delegate(SgClSelectPublicReportBookFolderForm aForm)
			{
				aForm.ReportFolderTreeView.SelectedNode = Find(aForm.ReportFolderTreeView.Nodes, IsModel(typeof(SgFolderModel), lFolderID));
				Accept(aForm);
			});
			ReportBookDialogs.AcceptMessages = true;
			ClickMenu(Tree, IsModel(typeof(SgReportBookModel), lBookID), "Publicar");
			TreeNode lNode = null;
			WaitFor(delegate()
			{
				lNode = Find(Tree.Nodes, IsModel(typeof(SgReportBookModel), lBookID));
				// The book's node is waited for until its model is no longer private, meaning the
				// tree has taken in the publication.
				return lNode != null && ((SgReportBookModel)lNode.Tag).AccessLevel != SgAccessLevel.Private;
			}, "the published book");
			string lShown = lNode.Parent.Parent.Text + ">" + lNode.Parent.Text;
			SgFolderModel lFolder = (SgFolderModel)SgMainModel.MainModel.FolderModelManager.GetModelByID(lFolderID);
			int lReloaded = 0;
			// The folder's own access level is passed, and the loop counts how often the book
			// comes back. 1 means it is listed exactly once.
			foreach (SgReportBookModel lBook in SgMainModel.MainModel.ReportBookModelManager.GetReportBooksByFolderID(lFolderID, lFolder.AccessLevel))
				if (lBook.ID == lBookID)
					lReloaded++;
			lShown += " reloaded:" + lReloaded;

			// The second book is published into the same folder under the first book's name.
			// AcceptMessages, set above, stays on until the next scenario.
			ReportBookDialogs.Answer<SgClSelectPublicReportBookFolderForm>(delegate(SgClSelectPublicReportBookFolderForm aForm)
			{
				aForm.ReportFolderTreeView.SelectedNode = Find(aForm.ReportFolderTreeView.Nodes, IsModel(typeof(SgFolderModel), lFolderID));
				aForm.ReportBookNameTextBox.Text = aArgs[3];
				Accept(aForm);
			});
			ClickMenu(Tree, IsModel(typeof(SgReportBookModel), int.Parse(aArgs[2])), "Publicar");
			CloseAllBooks();
			return lShown + (string.Join("\n", ReportBookDialogs.Messages.ToArray()).Contains("Ya existe un libro de reportes") ? " refused" : " published");
		}

		/// <summary>With the book open, Archivo ▸ Guardar como: a private copy in the private root under a new name.</summary>
		public static string CopyReportBookAsPrivate(string[] aArgs)
		{
			WaitFor(delegate() { return SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID(int.Parse(aArgs[0])).Count > 0; }, "the report");
			ClickMenu(Tree, IsModel(typeof(SgReportBookModel), int.Parse(aArgs[0])), "Abrir");
			ReportBookDialogs.Answer<SgClSelectPrivateReportBookFolderForm>(delegate(SgClSelectPrivateReportBookFolderForm aForm)
			{
				aForm.ReportBookNameTextBox.Text = aArgs[1];
				Accept(aForm);
			});
			ReportBookDialogs.AcceptMessages = true;
			ClickMainMenu("mFileMenuItem", "mPrivateCopyMenuItem");
			CloseAllBooks();
			return null;
		}

		/// <summary>The book's export (its tree item is disabled in every edition): to the file given.</summary>
		public static string ExportReportBook(string[] aArgs)
		{
			WaitFor(delegate() { return SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID(int.Parse(aArgs[0])).Count > 0; }, "the report");
			WaitForBook(aArgs[0]);
			SgReportBookModel lBook = (SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(int.Parse(aArgs[0]));
			ReportBookDialogs.AnswerFile(aArgs[1]);
			// The message shown after the export is answered OK.
			ReportBookDialogs.AnswerMessage(DialogResult.OK);
			// The action runs directly because its tree item cannot be clicked.
			SgClApplication.Application.ActionController.GetActionByName(SgActionName.transferTask).Execute(Tree, lBook);
			return null;
		}

		/// <summary>Main menu: Archivo ▸ Importar reportes, from the file given (after the report changed on the server).</summary>
		public static string ImportReportBook(string[] aArgs)
		{
			int lReportID = int.Parse(aArgs[0]);
			// The import starts only once the client holds the changed report, so it is the import
			// that brings back the file's version.
			WaitFor(delegate() { SgReportModel lReport = (SgReportModel)SgMainModel.MainModel.ReportModelManager.GetModelByID(lReportID); return lReport != null && lReport.OwcXmlData == "<cambiado/>"; }, "the changed report");
			ReportBookDialogs.AnswerFile(aArgs[1]);
			ReportBookDialogs.AcceptMessages = true;
			ClickMainMenu("mFileMenuItem", "mImportReportMenuItem");
			CloseAllBooks();
			return null;
		}

		/// <summary>Archivo ▸ Importar reportes from a file whose book the client no longer has: the book given receives them.</summary>
		public static string ImportReportBookIntoBook(string[] aArgs)
		{
			// The client must also drop the book, or the import would go to the book itself.
			WaitFor(delegate() { return SgMainModel.MainModel.ReportBookModelManager.GetModelByID(int.Parse(aArgs[0])) == null; }, "the book's removal");
			WaitForBook(aArgs[2]);
			ReportBookDialogs.AnswerFile(aArgs[1]);
			ReportBookDialogs.Answer<SgClSelectReportBookFolderForm>(delegate(SgClSelectReportBookFolderForm aForm)
			{
				aForm.ReportBookFolderTreeView.SelectedNode = Find(aForm.ReportBookFolderTreeView.Nodes, IsModel(typeof(SgReportBookModel), int.Parse(aArgs[2])));
				Press(aForm.ButtonPanel.OkButton);
			});
			ReportBookDialogs.AcceptMessages = true;
			ClickMainMenu("mFileMenuItem", "mImportReportMenuItem");
			CloseAllBooks();
			return null;
		}

		/// <summary>Opens the book and presses the table's "create chart" button.</summary>
		public static string CreateChartFromTable(string[] aArgs)
		{
			int lBookID = int.Parse(aArgs[0]);
			SgClPivotTableReportPanel lTable = (SgClPivotTableReportPanel)OpenReport(lBookID, int.Parse(aArgs[1]));
			ReportBookDialogs.AnswerMessage(DialogResult.Yes);
			ReportBookDialogs.AcceptMessages = true;
			ClickButton(lTable.ToolBar, "mCreateChartButton");
			SgClPivotChartReportPanel lChart = null;
			WaitFor(delegate()
			{
				foreach (object lPanel in BookPage(lBookID).ReportPanelHashtable.Values)
					if (lPanel is SgClPivotChartReportPanel)
						lChart = (SgClPivotChartReportPanel)lPanel;
				return lChart != null;
			}, "the chart panel");
			// The chart counts as bound only when its data source is the very OCX object of the
			// table.
			string lShown = lChart.PivotChart.DataSource == lTable.PivotTable.GetOcx() ? "chart bound to the table" : "chart not bound";
			CloseAllBooks();
			return lShown;
		}

		/// <summary>Report wizard: the cube picked, its "Descripción de base de datos" button.</summary>
		public static string ShowCubeDescription(string[] aArgs)
		{
			WaitForCube(int.Parse(aArgs[0]));
			string lShown = null;
			ReportBookDialogs.Answer<SgClReportWizardForm>(delegate(SgClReportWizardForm aForm)
			{
				// the button is on the data-source page: the user goes there with Next
				while (!aForm.WizardControl.DataSourceWizardPage.Visible)
					Press(aForm.ButtonPanel.NextButton);
				SelectCube(aForm.WizardControl, int.Parse(aArgs[0]));
				foreach (Control lControl in ReportBookDialogs.All(aForm.WizardControl.DataSourceWizardPage))
					if (lControl is DxButton && lControl.Text == "Descripción de base de datos")
						((DxButton)lControl).PerformClick();
				// closed by its close box (a Cancel press closes it only when the dialog's loop runs again)
				aForm.Close();
			});
			// The description form opens while the wizard's handler is running, so it is queued
			// second and answered on a later tick.
			ReportBookDialogs.Answer<SgClCubeDescriptionForm>(delegate(SgClCubeDescriptionForm aForm)
			{
				lShown = aForm.GetType().Name + " " + ((SgCubeModel)SgMainModel.MainModel.CubeModelManager.GetModelByID(int.Parse(aArgs[0]))).Name;
				aForm.Close();
			});
			ClickMenu(Tree, IsPrivateRoot, "Nuevo", "Reporte");
			return lShown;
		}

		/// <summary>Tree: private root ▸ Nuevo ▸ Carpeta.</summary>
		public static string CreateFolder(string[] aArgs)
		{
			ReportBookDialogs.Answer<SgClFolderForm>(delegate(SgClFolderForm aForm)
			{
				aForm.GeneralTabPage.NameTextBox.Text = aArgs[0];
				Accept(aForm);
			});
			ClickMenu(Tree, IsPrivateRoot, "Nuevo", "Carpeta");
			return null;
		}

		/// <summary>Tree: folder ▸ Propiedades; the name is changed.</summary>
		public static string FolderProperties(string[] aArgs)
		{
			int lFolderID = int.Parse(aArgs[0]);
			WaitForNode(IsModel(typeof(SgFolderModel), lFolderID));
			ReportBookDialogs.Answer<SgClFolderForm>(delegate(SgClFolderForm aForm)
			{
				aForm.GeneralTabPage.NameTextBox.Text = aArgs[1];
				Accept(aForm);
			});
			ClickMenu(Tree, IsModel(typeof(SgFolderModel), lFolderID), "Propiedades");
			return null;
		}

		/// <summary>Tree: folder (holding a book) ▸ Eliminar; the branch shown is confirmed.</summary>
		public static string DeleteFolder(string[] aArgs)
		{
			int lFolderID = int.Parse(aArgs[0]);
			WaitForNode(IsModel(typeof(SgReportBookModel), int.Parse(aArgs[1])));
			ReportBookDialogs.Answer<SgClDeleteTreeNodeConfirmationForm>(delegate(SgClDeleteTreeNodeConfirmationForm aForm)
			{
				Press(aForm.ButtonPanel.YesButton);
			});
			ClickMenu(Tree, IsModel(typeof(SgFolderModel), lFolderID), "Eliminar");
			return null;
		}

		/// <summary>Report-book toolbar: tile, tabbed, cascade; then "save positions".</summary>
		public static string SwitchLayouts(string[] aArgs)
		{
			int lBookID = int.Parse(aArgs[0]);
			WaitFor(delegate() { return SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID(lBookID).Count == 2; }, "the reports");
			ClickMenu(Tree, IsModel(typeof(SgReportBookModel), lBookID), "Abrir");
			SgClReportBookIDETabPage lPage = BookPage(lBookID);
			string lShown = "";
			foreach (string lButton in new string[] { "mTileHorizontallyButton", "mTabbedReportButton", "mTileReportButton" })
			{
				ClickButton(ToolBarOf(lPage.ReportBookPanel), lButton);
				// The page is looked up again after each switch, so the panel read is the one the
				// new layout shows.
				lPage = BookPage(lBookID);
				// The tabbed panel has no form container, so its reports are counted from the
				// page's panel table. The other layouts are counted by the forms in their
				// container, which is reached by reflection on the concrete panel type.
				int lReports = lPage.ReportBookPanel is SgClTabbedReportBookPanel ? lPage.ReportPanelHashtable.Count
					: ((DxFormContainerPanel)lPage.ReportBookPanel.GetType().GetProperty("FormContainerPanel").GetValue(lPage.ReportBookPanel, null)).Forms.Count;
				lShown += (lShown == "" ? "" : " ") + lPage.ReportBookPanel.GetType().Name + ":" + lReports;
			}
			// The layout saved is the last one pressed (cascade), which the test then reads from
			// the server.
			ClickButton(ToolBarOf(lPage.ReportBookPanel), "mSaveButton");
			CloseAllBooks();
			return lShown;
		}

		/// <summary>Report-book toolbar: the layout button given, "save positions"; the book closed and opened again.</summary>
		public static string SaveLayoutAndReopen(string[] aArgs)
		{
			int lBookID = int.Parse(aArgs[0]);
			WaitFor(delegate() { return SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID(lBookID).Count == 2; }, "the reports");
			ClickMenu(Tree, IsModel(typeof(SgReportBookModel), lBookID), "Abrir");
			ClickButton(ToolBarOf(BookPage(lBookID).ReportBookPanel), aArgs[1]);
			ClickButton(ToolBarOf(BookPage(lBookID).ReportBookPanel), "mSaveButton");
			CloseAllBooks();
			ClickMenu(Tree, IsModel(typeof(SgReportBookModel), lBookID), "Abrir");
			string lShown = BookPage(lBookID).ReportBookPanel.GetType().Name;
			CloseAllBooks();
			return lShown;
		}

		/// <summary>Main toolbar: Nuevo Reporte; the wizard makes a table on the cube in the book chosen on its directory page.</summary>
		public static string NewReportFromTheToolbar(string[] aArgs)
		{
			int lBookID = int.Parse(aArgs[0]);
			WaitForBook(aArgs[0]);
			WaitForCube(int.Parse(aArgs[2]));
			AnswerCubeReportWizard(aArgs[1], IsModel(typeof(SgReportBookModel), lBookID), int.Parse(aArgs[2]));
			ReportBookDialogs.AcceptMessages = true;
			ClickButton(Main.ToolBar, "mNewReportButton");
			CloseAllBooks();
			return null;
		}

		/// <summary>The tab bar's close button, pressed with the open book selected (not saving), then with the portal.</summary>
		public static string CloseTabsWithTheCloseButton(string[] aArgs)
		{
			int lBookID = int.Parse(aArgs[0]);
			OpenReport(lBookID, int.Parse(aArgs[1]));
			// No answers the save prompt, so the book is closed without saving.
			ReportBookDialogs.AnswerMessage(DialogResult.No);
			PressTabClose();
			string lShown = "book " + (BookPage(lBookID) == null ? "closed" : "still open");
			// The portal tab is selected so that the second press closes the portal.
			Main.MainIDETabControl.SelectedTab = Main.PortalTabPage;
			PressTabClose();
			lShown += ", portal " + (Main.MainIDETabControl.TabPages.Contains(Main.PortalTabPage) ? "still open" : "closed");
			// the toolbar's portal button opens it again
			ClickButton(Main.ToolBar, "mPortalButton");
			return lShown;
		}

		/// <summary>A book opened in the tile layout: its report's "Guardar como" pressed as a mouse does (the wizard closed).</summary>
		public static string PressSaveAsInTheTileLayout(string[] aArgs)
		{
			int lBookID = int.Parse(aArgs[0]);
			// The book is opened only after the client holds the tile style, so it opens in the
			// tile layout.
			WaitFor(delegate() { SgReportBookModel lBook = (SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(lBookID); return lBook != null && lBook.ReportStyle == SgReportStyle.Tile; }, "the tile layout");
			SgClReportPanel lPanel = OpenReport(lBookID, int.Parse(aArgs[1]));
			SgClReportBookPanel lBookPanel = BookPage(lBookID).ReportBookPanel;
			ReportBookDialogs.Answer<SgClReportWizardForm>(delegate(SgClReportWizardForm aForm) { aForm.Close(); });
			// The mouse-down comes before the click, as with a real press. The wizard it opens is
			// closed without saving.
			Control lButton = (Control)typeof(SgClReportToolBar).GetField("mSaveAsReportButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lPanel.ToolBar);
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lButton, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
			ClickButton(lPanel.ToolBar, "mSaveAsReportButton");
			string lShown = lBookPanel.GetType().Name + " selected:" + (lBookPanel.SelectedReportPanel == null ? "none" : lBookPanel.SelectedReportPanel.ReportModel.ID.ToString());
			CloseAllBooks();
			return lShown;
		}

		#region Scenario helpers

		/// <summary>Presses a button as a click does (also when the button is not the focused one).</summary>
		private static void Press(Control aButton)
		{
			// OnClick is called directly rather than PerformClick. Button.PerformClick does
			// nothing when the button cannot be selected, for example on a page that is not shown.
			// The Enabled check keeps the rule a user would meet.
			if (!aButton.Enabled)
				throw new InvalidOperationException("button " + aButton.Text + " is disabled");
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(aButton, new object[] { EventArgs.Empty });
		}

		private static void Accept(Form aForm)
		{
			((Button)aForm.AcceptButton).PerformClick();
		}

		private static bool IsPrivateRoot(object aTag)
		{
			SgFolderModel lFolder = aTag as SgFolderModel;
			// The private root is the private folder with ID 0.
			return lFolder != null && lFolder.ID == 0 && lFolder.AccessLevel == SgAccessLevel.Private;
		}

		private static Predicate<object> IsModel(Type aType, int aID)
		{
			// The match is by type and ID, so a book and a report with the same ID never match
			// each other.
			return delegate(object aTag) { return aType.IsInstanceOfType(aTag) && ((Minevan.Core.Data.DxModel)aTag).ID == aID; };
		}

		private static void WaitForNode(Predicate<object> aTag)
		{
			WaitFor(delegate() { return Find(Tree.Nodes, aTag) != null; }, "a tree node");
		}

		private static void WaitForBook(string aID)
		{
			WaitForNode(IsModel(typeof(SgReportBookModel), int.Parse(aID)));
		}

		private static void WaitForReport(int aID)
		{
			WaitForNode(IsModel(typeof(SgReportModel), aID));
		}

		private static void WaitForCube(int aID)
		{
			WaitFor(delegate() { return SgMainModel.MainModel.CubeModelManager.GetModelByID(aID) != null; }, "the cube");
		}

		/// <summary>Expects the report wizard: a table named aName on the cube, in the directory node aDirectory.</summary>
		private static void AnswerCubeReportWizard(string aName, Predicate<object> aDirectory, int aCubeID)
		{
			ReportBookDialogs.Answer<SgClReportWizardForm>(delegate(SgClReportWizardForm aForm)
			{
				SgClReportWizardControl lWizard = aForm.WizardControl;
				Press(aForm.ButtonPanel.NextButton);
				lWizard.NameWizardPage.NameTextBox.Text = aName;
				Press(aForm.ButtonPanel.NextButton);
				// The directory page's tree decides which book or folder receives the new report.
				DxTreeView lFolders = (DxTreeView)Find(lWizard.DirectoryWizardPage, typeof(SgClReportDirectoryTreeView));
				lFolders.SelectedNode = Find(lFolders.Nodes, aDirectory);
				// The cube node must exist in the wizard's tree, which is why callers wait for the
				// cube first.
				SelectCube(lWizard, aCubeID);
				Press(aForm.ButtonPanel.FinishButton);
			});
		}

		/// <summary>On the wizard's data-source page (cube panel) selects the cube's node.</summary>
		private static void SelectCube(SgClReportWizardControl aWizard, int aCubeID)
		{
			DxTreeView lCubes = (DxTreeView)Find(aWizard.DataSourceWizardPage, typeof(SgClSelectDataMartCubeTreeView));
			lCubes.SelectedNode = Find(lCubes.Nodes, IsModel(typeof(SgCubeModel), aCubeID));
		}

		private static Control Find(Control aParent, Type aType)
		{
			foreach (Control lControl in ReportBookDialogs.All(aParent))
				if (aType.IsInstanceOfType(lControl))
					return lControl;
			throw new InvalidOperationException("no " + aType.Name + " in " + aParent.GetType().Name);
		}

		private static SgClReportBookIDETabPage BookPage(int aBookID)
		{
			foreach (object lPage in Main.MainIDETabControl.TabPages)
				if (lPage is SgClReportBookIDETabPage && ((SgClReportBookIDETabPage)lPage).ReportBookModel.ID == aBookID)
					return (SgClReportBookIDETabPage)lPage;
			return null;
		}

		private static SgClReportPanel OpenReport(int aBookID, int aReportID)
		{
			WaitForReport(aReportID);
			ClickMenu(Tree, IsModel(typeof(SgReportBookModel), aBookID), "Abrir");
			return (SgClReportPanel)BookPage(aBookID).ReportPanelHashtable[aReportID];
		}

		private static void CloseBook(int aBookID)
		{
			ReportBookDialogs.AcceptMessages = true;
			SgClReportBookIDETabPage lPage = BookPage(aBookID);
			foreach (SgClReportPanel lPanel in lPage.ReportPanelArrayList)
				lPanel.NeedsConfirmationOnClose = false;
			ClickMenu(Tree, IsModel(typeof(SgReportBookModel), aBookID), "Cerrar");
		}

		private static void CloseAllBooks()
		{
			// The pages are copied first because closing a book removes its page from the
			// collection being looped over.
			foreach (object lPage in new ArrayList(Main.MainIDETabControl.TabPages))
				if (lPage is SgClReportBookIDETabPage)
				{
					// Turning off the confirmation keeps the close from asking whether to save
					// each report.
					foreach (SgClReportPanel lPanel in ((SgClReportBookIDETabPage)lPage).ReportPanelArrayList)
						lPanel.NeedsConfirmationOnClose = false;
					ReportBookDialogs.AcceptMessages = true;
					SgClApplication.Application.ActionController.GetActionByName(SgActionName.ReportBookClose).Execute(Tree, ((SgClReportBookIDETabPage)lPage).ReportBookModel);
				}
		}

		/// <summary>Opens a main-menu menu (its popup handler runs) and clicks one of its items (fields of SgClMainMenu).</summary>
		private static void ClickMainMenu(string aMenuField, string aItemField)
		{
			object lMainMenu = null;
			// The main menu is found as a field of type SgClMainMenu, public or not. Main.Menu is
			// used only when no such field exists.
			foreach (FieldInfo lField in typeof(SgClMainForm).GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public))
				if (lField.FieldType == typeof(SgClMainMenu))
					lMainMenu = lField.GetValue(Main);
			if (lMainMenu == null)
				lMainMenu = Main.Menu;
			object lMenu = typeof(SgClMainMenu).GetField(aMenuField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lMainMenu);
			// The popup handler runs first because it sets which items are enabled. Reading
			// Enabled before that would reflect a stale state.
			lMenu.GetType().GetMethod("OnPopupStart").Invoke(lMenu, null);
			object lItem = typeof(SgClMainMenu).GetField(aItemField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lMainMenu);
			if (!(bool)lItem.GetType().GetProperty("Enabled").GetValue(lItem, null))
				throw new InvalidOperationException("main menu item " + aItemField + " is disabled");
			lItem.GetType().GetMethod("OnClick", new Type[] { typeof(EventArgs) }).Invoke(lItem, new object[] { EventArgs.Empty });
		}

		private static object ToolBarOf(Control aReportBookPanel)
		{
			foreach (Control lControl in ReportBookDialogs.All(aReportBookPanel))
				if (lControl is SgClReportBookPanelToolBar)
					return lControl;
			throw new InvalidOperationException("no report-book toolbar");
		}

		/// <summary>Presses the tab bar's close button as a mouse does (at its place in the header strip).</summary>
		private static void PressTabClose()
		{
			Control lTabs = Main.MainIDETabControl;
			// The close button's rectangle is a private field of the tab control's base type. The
			// press lands at its centre: a rectangle at X 100 with Width 16 is pressed at X 108.
			System.Drawing.Rectangle lClose = (System.Drawing.Rectangle)typeof(DxIDETabControl).BaseType.GetField("mCloseRect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lTabs);
			MouseEventArgs lEvent = new MouseEventArgs(MouseButtons.Left, 1, lClose.X + lClose.Width / 2, lClose.Y + lClose.Height / 2, 0);
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lTabs, new object[] { lEvent });
		}

		/// <summary>Presses a toolbar button (a protected field of the toolbar) as a click does.</summary>
		private static void ClickButton(object aToolBar, string aField)
		{
			Control lButton = (Control)aToolBar.GetType().GetField(aField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(aToolBar);
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lButton, new object[] { EventArgs.Empty });
		}

		#endregion
	}
}
