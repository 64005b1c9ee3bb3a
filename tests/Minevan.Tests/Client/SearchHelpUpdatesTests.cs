using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Crownwood.Magic.Collections;
using Crownwood.Magic.Menus;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.Search;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Tests.Server;
using Xunit;
using mshtml;
using onlyconnect;

namespace Minevan.Tests.Client
{
	/// <summary>
	/// [C6] search, help, licence upload, windows and panes, updates from the server: each test runs the client
	/// in-process against the test server (its own AppDomain and exe.config, as ClientStartTests does) and, once
	/// the main form is shown, plays a scenario on it from a second thread, through the client's menus, actions and
	/// forms; the scenario reports "key|value" lines.
	/// </summary>
	[Collection(SearchServer.Collection)]
	public class SearchHelpUpdatesTests
	{
		private readonly TestServer mServer;
		private string mLog;

		public SearchHelpUpdatesTests(SearchServer aServer)
		{
			mServer = aServer;
		}

		#region Tests

		/// <summary>A folder another session makes reaches the client's report tree through the update pull.</summary>
		[Fact]
		public void AChangeByAnotherSessionAppearsInTheTree()
		{
			List<string> lLines = RunClient("TreeUpdate", false);
			Assert.Contains("before|no", lLines);
			Assert.Contains("after|yes", lLines);
		}

		/// <summary>
		/// A report another session makes is found by the search tab, in the models index the client downloads
		/// from the server, its name shown as written (the '<' of a name is no markup), and its "Abrir" link opens its
		/// report book.
		/// </summary>
		[Fact]
		public void SearchFindsAReportMadeOnTheServerAndItsLinkOpensIt()
		{
			string lWord = "Berenjena" + new string(Array.ConvertAll(Guid.NewGuid().ToString("N").Substring(0, 6).ToCharArray(), c => (char)('a' + c % 26)));
			DateTime lSince = DateTime.Now;
			SgSessionModel lSession = mServer.Login();
			SgReportBookModel lBook;
			SgReportModel lReport;
			try
			{
				SgFolderModel lFolder = ClientModels.NewFolder(mServer, lSession, "Buscados " + lWord, SgFolderType.Report);
				lBook = ClientModels.NewReportBook(mServer, lSession, "Libro " + lWord, lFolder.ID);
				lReport = ClientModels.NewReport(mServer, lSession, ClientModels.Report(lSession, lWord + " <Norte>", lBook, SgReportDataSourceType.Fuente, 0));
			}
			finally
			{
				ServerSide.Logout(mServer, lSession);   // the server's indexer waits while an administrator is logged in
			}
			WaitForServerIndex(lSince);

			List<string> lLines = RunClient("Search", false, lWord + "|" + lReport.ID + "|" + lBook.Name);
			Assert.Contains("found|" + lReport.ID, lLines);
			Assert.Contains("name|" + lReport.Name, lLines);
			Assert.Contains("opened|" + lBook.Name, lLines);
			Assert.Contains("Finishing the delegate launched after finishing the UpdateActionGetModelsIndexFile", mLog);
		}

		/// <summary>Ayuda: "Acerca de" shows the splash image and the version and closes with Aceptar; the user manual is not shipped.</summary>
		[Fact]
		public void AboutShowsTheProductAndTheMissingManualIsReported()
		{
			List<string> lLines = RunClient("Help", false);
			Assert.Contains("about|Acerca de Minevan.Rentalin.Client.Tests", lLines);
			Assert.Contains("image|yes", lLines);
			Assert.Contains(lLines, l => l.StartsWith("version|") && l.Contains("Versión: "));
			Assert.Contains("about|closed", lLines);
			Assert.Contains(lLines, l => l.StartsWith("help|Ayuda|No se encontró el archivo de ayuda:") && l.EndsWith("Manual_de_Usuario.chm"));
		}

		/// <summary>Ayuda > Cargar licencia with a file that does not decrypt: the server refuses it and keeps no licence file.</summary>
		[Fact]
		public void AnUndecryptableLicenceIsRefused()
		{
			string lFile = Path.Combine(Path.GetTempPath(), "minevan-c6-" + DateTime.Now.Ticks + ".lic");
			File.WriteAllText(lFile, "esto no es una licencia", System.Text.Encoding.Unicode);
			try
			{
				List<string> lLines = RunClient("Licence", false, lFile);
				Assert.Contains("licence|Cargar licencia|El archivo no contiene una licencia válida.\nLa licencia no fue cargada.", lLines);
				Assert.False(File.Exists(mServer.Settings["LicenseFile"]));
			}
			finally
			{
				File.Delete(lFile);
			}
		}

		/// <summary>Ventana: the list of open pages selects one; "Cerrar todas las ventanas" closes them all.</summary>
		[Fact]
		public void WindowMenuSelectsAPageAndClosesAll()
		{
			List<string> lLines = RunClient("Windows", false);
			Assert.Contains("pages|3", lLines);   // the portal and the two searches
			Assert.Contains("selected|" + lLines.Find(l => l.StartsWith("first|")).Substring(6), lLines);
			Assert.Contains("after close all|0", lLines);
		}

		/// <summary>Ver: in the full edition (set by the test) a pane's item hides it and shows it again.</summary>
		[Fact]
		public void ViewMenuHidesAndShowsAPane()
		{
			List<string> lLines = RunClient("Panes", true);
			Assert.Contains("Fuentes de datos|False", lLines);
			Assert.Contains("Fuentes de datos|True", lLines);
		}

		/// <summary>
		/// A client update file the server offers is downloaded at the start; without the updater (not shipped) the
		/// client goes on starting.
		/// </summary>
		[Fact]
		public void AnUpdateFileIsDownloadedAndTheClientStarts()
		{
			string lFolder = Path.Combine(mServer.DataFolder, "updatefiles");
			Directory.CreateDirectory(lFolder);
			string lFile = Path.Combine(lFolder, "Ayuda.txt");
			File.WriteAllText(lFile, "Actualización de prueba");
			SgSessionModel lSession = mServer.Login();
			try
			{
				mServer.Execute(lSession.ID, SgActionName.ApplicationReloadUpdateFiles, (string)null);
				List<string> lLines = RunClient("UpdateFiles", false);
				Assert.Contains("updatefile|Ayuda.txt|Actualización de prueba", lLines);
			}
			finally
			{
				File.Delete(lFile);
				mServer.Execute(lSession.ID, SgActionName.ApplicationReloadUpdateFiles, (string)null);
				ServerSide.Logout(mServer, lSession);
			}
		}

		#endregion

		#region Harness

		/// <summary>
		/// Waits until the server has rewritten its models index (the zip it hands to the clients) after aSince.
		/// (Lucene is not opened here: a second client AppDomain would then crash in Lucene's codec lookup.)
		/// </summary>
		private void WaitForServerIndex(DateTime aSince)
		{
			string lZip = Path.Combine(mServer.DataFolder, "modelsindex", "ModelsIndex.zip");
			DateTime lEnd = DateTime.Now.AddSeconds(120);
			while (!(File.Exists(lZip) && File.GetLastWriteTime(lZip) > aSince))
			{
				Assert.True(DateTime.Now < lEnd, "the server did not rewrite its models index:\n" + mServer.Log);
				Thread.Sleep(1000);
			}
			Thread.Sleep(2000);   // the zip is written in one go; let it be closed
		}

		/// <summary>Runs the client with a scenario; the lines it reported (an "error|…" line or a message box left open fails the test).</summary>
		private List<string> RunClient(string aScenario, bool aProfessional, string aArgument = null)
		{
			string lFolder = Path.Combine(Path.GetTempPath(), "minevan-c6-" + DateTime.Now.Ticks);
			string lConfig = WriteConfig(lFolder);
			AppDomainSetup lSetup = new AppDomainSetup();
			lSetup.ApplicationBase = Path.GetDirectoryName(new Uri(typeof(SearchHelpUpdatesTests).Assembly.CodeBase).LocalPath);
			lSetup.ConfigurationFile = lConfig;
			AppDomain lDomain = AppDomain.CreateDomain("client", null, lSetup);
			try
			{
				ScenarioRunner lRunner = (ScenarioRunner)lDomain.CreateInstanceAndUnwrap(typeof(ScenarioRunner).Assembly.FullName, typeof(ScenarioRunner).FullName);
				ServerSide lServer = new ServerSide(mServer);
				string[] lLines = null;
				Thread lThread = new Thread(delegate() { lLines = lRunner.Run(aScenario, aArgument, aProfessional, lServer); });
				lThread.SetApartmentState(ApartmentState.STA);
				lThread.IsBackground = true;
				lThread.Start();
				bool lEnded = lThread.Join(TimeSpan.FromMinutes(5));
				mLog = ReadLog(lFolder);
				Assert.True(lEnded, "the client did not end:\n" + mLog);
				Assert.True(lLines != null, "the client stopped before its main form:\n" + mLog);
				List<string> lList = new List<string>(lLines);
				string lError = lList.Find(delegate(string aLine) { return aLine.StartsWith("error|") || aLine.StartsWith("leftover|"); });
				Assert.True(lError == null, lError + "\n" + string.Join("\n", lLines) + "\n" + mLog);
				return lList;
			}
			finally
			{
				// the client's AppDomain is left loaded: after unloading one whose client opened the server's models
				// index, Mono crashes (SIGSEGV) in Lucene's codec lookup of the next client AppDomain
				try
				{
					Directory.Delete(lFolder, true);
				}
				catch (IOException)
				{
					// the models index the client downloads after its log-in may still be written there: the folder stays
				}
				// the client joins its file names with "\\": on Linux they land beside the folder
				foreach (string lFile in Directory.GetFiles(Path.GetDirectoryName(lFolder)))
					if (Path.GetFileName(lFile).StartsWith(Path.GetFileName(lFolder) + "\\"))
						File.Delete(lFile);
			}
		}

		/// <summary>The client's appSettings (as its App.config) with the server's port and folders under aFolder.</summary>
		private string WriteConfig(string aFolder)
		{
			foreach (string lName in new string[] { "log", "cubes", "cubesdata", "index", "images" })
				Directory.CreateDirectory(Path.Combine(aFolder, lName));
			Dictionary<string, string> lSettings = new Dictionary<string, string>();
			lSettings["LogPath"] = Path.Combine(aFolder, "log");
			lSettings["LogLevel"] = "4";
			lSettings["DataPath"] = aFolder;
			lSettings["Protocol"] = "TCP";
			lSettings["IPAddress"] = "127.0.0.1";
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
			string lPath = Path.Combine(aFolder, "Minevan.Rentalin.Client.exe.config");
			lDocument.Save(lPath);
			return lPath;
		}

		private static string ReadLog(string aFolder)
		{
			string lText = "";
			foreach (string lFile in Directory.GetFiles(aFolder, "*.log", SearchOption.AllDirectories))
				lText += File.ReadAllText(lFile);
			return lText;
		}

		#endregion
	}

	/// <summary>
	/// The server of these tests: its models indexer runs every second (it waits while an administrator is
	/// logged in, so the other collection's lingering sessions would hold it).
	/// </summary>
	public class SearchServer : TestServer
	{
		public new const string Collection = "Client search server";

		public SearchServer() : base(new Dictionary<string, string> { { "QueueProccessingSecondsInterval", "1" } })
		{
		}
	}

	[CollectionDefinition(SearchServer.Collection)]
	public class SearchServerCollection : ICollectionFixture<SearchServer>
	{
	}

	/// <summary>The test server as the client's domain sees it (calls come back to the test's domain).</summary>
	public class ServerSide : MarshalByRefObject
	{
		private readonly TestServer mServer;

		public ServerSide(TestServer aServer)
		{
			mServer = aServer;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>A private report folder of the administrator, made by another session of his; its id.</summary>
		public int NewReportFolder(string aName)
		{
			SgSessionModel lSession = mServer.Login();
			SgFolderModel lFolder = new SgFolderModel(0);
			lFolder.Type = SgFolderType.Report;
			ClientModels.Stamp(lFolder, lSession);
			lFolder.Name = aName;
			lFolder.Description = "";
			lFolder.AccessLevel = SgAccessLevel.Private;
			lFolder.Code = SgCryptographyTools.EncryptText("MINEVAN@0");
			try
			{
				return new SgFolderModel(mServer.Execute(lSession.ID, SgActionName.NewFolder, lFolder).DocumentElement, null).ID;
			}
			finally
			{
				Logout(mServer, lSession);
			}
		}

		/// <summary>Ends a session as the client's exit does.</summary>
		public static void Logout(TestServer aServer, SgSessionModel aSession)
		{
			aServer.Execute(aSession.ID, SgActionName.ApplicationExit, (string)null);
		}
	}

	/// <summary>Runs the client and a scenario in the AppDomain it is created in.</summary>
	public class ScenarioRunner : MarshalByRefObject
	{
		public string[] Run(string aScenario, string aArgument, bool aProfessional, ServerSide aServer)
		{
			ScenarioClientApplication.Scenario = aScenario;
			ScenarioClientApplication.Argument = aArgument;
			ScenarioClientApplication.Professional = aProfessional;
			ScenarioClientApplication.Server = aServer;
			new ScenarioClientApplication();
			return ScenarioClientApplication.Lines == null ? null : ScenarioClientApplication.Lines.ToArray();
		}
	}

	/// <summary>The client whose main form, once shown, plays the scenario and closes.</summary>
	public class ScenarioClientApplication : SgClApplication
	{
		public static string Scenario;
		public static string Argument;
		public static bool Professional;
		public static ServerSide Server;
		public static List<string> Lines;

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
			if (Professional)
			{
				// the test's edition (the panes' menu items are behind it); its log-in form then comes up: "admin", OK
				mEdition = SgEdition.Professional;
				System.Windows.Forms.Timer lTimer = new System.Windows.Forms.Timer();
				lTimer.Interval = 300;
				lTimer.Tick += delegate
				{
					foreach (Form lOpen in System.Windows.Forms.Application.OpenForms)
					{
						SgClUserLoginForm lLogin = lOpen as SgClUserLoginForm;
						if (lLogin == null || !lLogin.Visible)
							continue;
						lTimer.Stop();
						lLogin.PasswordTextBox.Text = "admin";
						((Button)lLogin.AcceptButton).PerformClick();
						return;
					}
				};
				lTimer.Start();
			}
			SgClMainForm lForm = new SgClMainForm();
			lForm.Shown += delegate(object aSender, EventArgs aEvent)
			{
				Thread lThread = new Thread(delegate() { new ClientScenario(lForm, Server, Argument).Play(Scenario); });
				lThread.IsBackground = true;
				lThread.Start();
			};
			return lForm;
		}
	}

	/// <summary>The scenarios, played from a thread of their own against the client's main form.</summary>
	public class ClientScenario
	{
		private readonly SgClMainForm mForm;
		private readonly ServerSide mServer;
		private readonly string[] mArguments;
		private readonly List<string> mLines = new List<string>();
		private int mPending;

		public ClientScenario(SgClMainForm aForm, ServerSide aServer, string aArgument)
		{
			mForm = aForm;
			mServer = aServer;
			mArguments = aArgument == null ? new string[0] : aArgument.Split('|');
		}

		/// <summary>Plays a scenario, hands its lines to the application and closes the main form.</summary>
		public void Play(string aScenario)
		{
			try
			{
				GetType().GetMethod(aScenario, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
			}
			catch (Exception lException)
			{
				mLines.Add("error|" + (lException is TargetInvocationException ? lException.InnerException : lException));
			}
			// dialogs left open (message boxes on any thread, modal forms) would keep the client running
			for (int i = 0; i < 50; i++)
			{
				List<Form> lOpen = Ui(() => System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f != mForm && f.Visible && f.TopLevel && (f.Modal || f.GetType().Name == "MessageBoxForm")).ToList());
				if (lOpen.Count == 0)
					break;
				foreach (Form lForm in lOpen)
				{
					FieldInfo lText = lForm.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
					string lLine = "leftover|" + lForm.Text + "|" + (lText == null ? lForm.GetType().Name : lText.GetValue(lForm));
					if (!mLines.Contains(lLine))
						mLines.Add(lLine);
					lForm.BeginInvoke(new MethodInvoker(lForm.Close));
				}
				Thread.Sleep(200);
			}
			ScenarioClientApplication.Lines = mLines;
			// the main form closes once the actions run later have returned: closed from inside a dialog's loop
			// (a message box just closed), the client's message loop would never end
			for (int i = 0; i < 50 && mPending > 0; i++)
				Thread.Sleep(200);
			mForm.BeginInvoke(new MethodInvoker(mForm.Close));
		}

		#region Scenarios

		private void TreeUpdate()
		{
			string lName = "Carpeta remota " + DateTime.Now.Ticks;
			mLines.Add("before|" + (Ui(() => TreeHas(((DxDockablePane)mForm.ReportDockablePane).Control, lName)) ? "yes" : "no"));
			mServer.NewReportFolder(lName);
			WaitUntil(() => TreeHas(((DxDockablePane)mForm.ReportDockablePane).Control, lName), 60, "the folder in the report tree");
			mLines.Add("after|yes");
		}

		/// <summary>
		/// Archivo > Buscar; the word in the query box, "Buscar" (again while the server's index is on its way);
		/// the report's default link ("Abrir") clicked. Arguments: word|report id|book name.
		/// </summary>
		private void Search()
		{
			string lWord = mArguments[0];
			string lReportID = mArguments[1];
			Ui(() => { MenuItem("Archivo", "Buscar").OnClick(EventArgs.Empty); return true; });
			SgClSearchIDETabPage lPage = Ui(() => (SgClSearchIDETabPage)mForm.MainIDETabControl.SelectedTab);
			SgClSearchQueryPanel lQuery = Ui(() => (SgClSearchQueryPanel)Field(lPage, "mSearchPanel"));
			HtmlEditor lResults = Ui(() => Find<HtmlEditor>((Control)Field(lPage, "mResultPanel")));
			IHTMLElement lLink = null;
			DateTime lEnd = DateTime.Now.AddSeconds(90);
			while (lLink == null)
			{
				if (DateTime.Now > lEnd)
					throw new TimeoutException("the search did not find " + lWord);
				Ui(delegate
				{
					((TextBox)Field(lQuery, "mQueryTextBox")).Text = lWord;
					((Button)Field(lQuery, "mQueryButton")).PerformClick();
					return true;
				});
				Thread.Sleep(3000);
				lLink = Ui(delegate
				{
					foreach (IHTMLElement lAnchor in ((HTMLDocumentClass)lResults.Document).getElementsByTagName("A"))
						if (lReportID.Equals(lAnchor.getAttribute("searchitemid", 0)) && "Abrir".Equals(lAnchor.getAttribute("searchitemactionname", 0)))
							return lAnchor;
					return null;
				});
			}
			mLines.Add("found|" + lReportID);
			mLines.Add(Ui(() => "name|" + lLink.innerText));

			UiLater(lLink.click);
			WaitUntil(delegate
			{
				foreach (object lTab in mForm.MainIDETabControl.TabPages)
					if (lTab is SgClReportBookIDETabPage)
						mLines.Add("opened|" + ((SgClReportBookIDETabPage)lTab).ReportBookModel.Name);
				return mLines.Exists(delegate(string aLine) { return aLine.StartsWith("opened|"); });
			}, 30, "the report book's tab");
		}

		/// <summary>Ayuda > Acerca de…, Aceptar; Ayuda > Temas de ayuda de Usuario.</summary>
		private void Help()
		{
			UiLater(() => MenuItem("Ayuda", "Acerca de").OnClick(EventArgs.Empty));
			Form lAbout = WaitForForm(f => f is SgClAboutForm, "the about window");
			mLines.Add(Ui(() => "about|" + lAbout.Text));
			mLines.Add(Ui(() => "image|" + (((Label)Field(lAbout, "mLabel")).Image != null ? "yes" : "no")));
			foreach (Label lLabel in Ui(() => Find<Label>(lAbout, l => l.Text.Contains("Versión"))))
				mLines.Add("version|" + lLabel.Text);
			Ui(() => { ((Button)Field(lAbout, "mOkButton")).PerformClick(); return true; });
			WaitUntil(() => !lAbout.Visible, 10, "the about window to close");
			mLines.Add("about|closed");

			UiLater(() => MenuItem("Ayuda", "Temas de ayuda de Usuario").OnClick(EventArgs.Empty));
			mLines.Add("help|" + CloseMessageBox());
		}

		/// <summary>Ayuda > Cargar licencia: the file (argument) typed in the file dialog, Abrir.</summary>
		private void Licence()
		{
			UiLater(() => MenuItem("Ayuda", "Cargar licencia").OnClick(EventArgs.Empty));
			Form lDialog = WaitForForm(f => f.GetType().Name == "DialogForm", "the file dialog");
			Ui(delegate
			{
				object lFileDialog = Field(lDialog, "owner");
				((ComboBox)Field(lFileDialog, "fileNameComboBox")).Text = mArguments[0];
				((Button)Field(lFileDialog, "openSaveButton")).PerformClick();
				return true;
			});
			mLines.Add("licence|" + CloseMessageBox());
		}

		/// <summary>Two searches open (Archivo > Buscar); Ventana > the first one; Ventana > Cerrar todas las ventanas.</summary>
		private void Windows()
		{
			Ui(delegate
			{
				MenuItem("Archivo", "Buscar").OnClick(EventArgs.Empty);
				MenuItem("Archivo", "Buscar").OnClick(EventArgs.Empty);
				return true;
			});
			mLines.Add("pages|" + Ui(() => mForm.MainIDETabControl.TabPages.Count));
			// the items read "&1 <title>", "&2 <title>"…: the last page is selected, then the first one
			Ui(() => { MenuItem("Ventana", "3 ").OnClick(EventArgs.Empty); return true; });
			mLines.Add("first|" + Ui(() => MenuItem("Ventana", "1 ").Text.Replace("&", "").Substring(2)));
			Ui(() => { MenuItem("Ventana", "1 ").OnClick(EventArgs.Empty); return true; });
			mLines.Add("selected|" + Ui(() => ((DxIDETabPage)mForm.MainIDETabControl.SelectedTab).Title));
			Ui(() => { MenuItem("Ventana", "Cerrar todas").OnClick(EventArgs.Empty); return true; });
			mLines.Add("after close all|" + Ui(() => mForm.MainIDETabControl.TabPages.Count));
		}

		/// <summary>Ver > Fuentes de datos, twice.</summary>
		private void Panes()
		{
			for (int i = 0; i < 2; i++)
			{
				Ui(() => { MenuItem("Ver", "Fuentes de datos").OnClick(EventArgs.Empty); return true; });
				mLines.Add(Ui(() => "Fuentes de datos|" + mForm.DataSourceDockablePane.Visible));
			}
		}

		/// <summary>The update files the client downloaded at its start (LogPath\updatefiles).</summary>
		private void UpdateFiles()
		{
			string lFolder = Path.Combine(SgClApplication.Application.ConfigurationReader["LogPath"], "updatefiles");
			foreach (string lFile in Directory.GetFiles(lFolder))
				mLines.Add("updatefile|" + Path.GetFileName(lFile) + "|" + File.ReadAllText(lFile));
		}

		#endregion

		#region Helpers

		/// <summary>A non-public field of aObject (or of its bases).</summary>
		private static object Field(object aObject, string aName)
		{
			for (Type lType = aObject.GetType(); lType != null; lType = lType.BaseType)
			{
				FieldInfo lField = lType.GetField(aName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (lField != null)
					return lField.GetValue(aObject);
			}
			throw new MissingFieldException(aObject.GetType().Name, aName);
		}

		/// <summary>The controls of type T in aControl's tree accepted by aFilter.</summary>
		private static List<T> Find<T>(Control aControl, Func<T, bool> aFilter) where T : Control
		{
			List<T> lFound = new List<T>();
			if (aControl is T && aFilter((T)aControl))
				lFound.Add((T)aControl);
			foreach (Control lChild in aControl.Controls)
				lFound.AddRange(Find<T>(lChild, aFilter));
			return lFound;
		}

		/// <summary>The first control of type T in aControl's tree.</summary>
		private static T Find<T>(Control aControl) where T : Control
		{
			if (aControl is T)
				return (T)aControl;
			foreach (Control lChild in aControl.Controls)
			{
				T lFound = Find<T>(lChild);
				if (lFound != null)
					return lFound;
			}
			return null;
		}

		/// <summary>Runs aFunction on the UI thread.</summary>
		private T Ui<T>(Func<T> aFunction)
		{
			return (T)mForm.Invoke(aFunction);
		}

		/// <summary>Runs aAction on the UI thread without waiting (for modal dialogs).</summary>
		private void UiLater(MethodInvoker aAction)
		{
			Interlocked.Increment(ref mPending);
			mForm.BeginInvoke(new MethodInvoker(delegate
			{
				try
				{
					aAction();
				}
				finally
				{
					Interlocked.Decrement(ref mPending);
				}
			}));
		}

		/// <summary>Waits (checking on the UI thread) until aCondition holds; fails after aSeconds.</summary>
		private void WaitUntil(Func<bool> aCondition, int aSeconds, string aWhat)
		{
			DateTime lEnd = DateTime.Now.AddSeconds(aSeconds);
			while (!Ui(aCondition))
			{
				if (DateTime.Now > lEnd)
					throw new TimeoutException("waited " + aSeconds + " s for " + aWhat);
				Thread.Sleep(200);
			}
		}

		/// <summary>Waits for an open, visible form accepted by aFilter.</summary>
		private Form WaitForForm(Func<Form, bool> aFilter, string aWhat)
		{
			Form lFound = null;
			WaitUntil(delegate
			{
				foreach (Form lForm in System.Windows.Forms.Application.OpenForms)
					if (lForm.Visible && aFilter(lForm))
					{
						lFound = lForm;
						return true;
					}
				return false;
			}, 30, aWhat);
			return lFound;
		}

		/// <summary>Waits for a message box, closes it and returns "caption|text".</summary>
		private string CloseMessageBox()
		{
			Form lBox = WaitForForm(delegate(Form aForm) { return aForm.GetType().Name == "MessageBoxForm"; }, "a message box");
			return Ui(delegate
			{
				FieldInfo lText = lBox.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
				string lLine = lBox.Text + "|" + (lText == null ? "" : (string)lText.GetValue(lBox));
				lBox.Close();
				return lLine;
			});
		}

		/// <summary>A menu item of the main menu by its path of texts (without the '&amp;').</summary>
		private DxMenuItem MenuItem(params string[] aPath)
		{
			MenuCommandCollection lItems = mForm.Menu.MenuItems;
			DxMenuItem lItem = null;
			foreach (string lText in aPath)
			{
				lItem = null;
				foreach (MenuCommand lCommand in lItems)
					if (lCommand.Text != null && lCommand.Text.Replace("&", "").StartsWith(lText))
						lItem = (DxMenuItem)lCommand;
				if (lItem == null)
					throw new InvalidOperationException("no menu item " + string.Join(" > ", aPath));
				lItem.OnPopupStart();
				lItems = lItem.MenuItems;
			}
			return lItem;
		}

		private static bool TreeHas(Control aControl, string aText)
		{
			TreeView lTree = aControl as TreeView;
			if (lTree != null)
				return NodesHave(lTree.Nodes, aText);
			foreach (Control lChild in aControl.Controls)
				if (TreeHas(lChild, aText))
					return true;
			return false;
		}

		private static bool NodesHave(TreeNodeCollection aNodes, string aText)
		{
			foreach (TreeNode lNode in aNodes)
				if (lNode.Text == aText || NodesHave(lNode.Nodes, aText))
					return true;
			return false;
		}

		#endregion
	}
}
