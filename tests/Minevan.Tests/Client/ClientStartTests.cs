using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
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
	/// The client's start run in-process against the test server: its own AppDomain reads a client exe.config
	/// pointing at the server, SgClApplication runs (model, edition, log-in, main form) and the main form, once shown,
	/// reports its six panes and their trees and closes.
	/// </summary>
	[Collection(TestServer.Collection)]
	public class ClientStartTests
	{
		private readonly TestServer mServer;

		public ClientStartTests(TestServer aServer)
		{
			mServer = aServer;
		}

		[Fact]
		public void StartLogsInAndShowsTheServersFoldersInTheTrees()
		{
			SgSessionModel lSession = mServer.Login();
			// The tick count keeps folder names and the temp folder apart from other tests and
			// earlier runs against the shared server.
			string lSuffix = " " + DateTime.Now.Ticks;
			ClientModels.NewFolder(mServer, lSession, "Fuentes" + lSuffix, SgFolderType.DataSource);
			ClientModels.NewFolder(mServer, lSession, "Repositorios" + lSuffix, SgFolderType.Repository);
			ClientModels.NewFolder(mServer, lSession, "Modulos" + lSuffix, SgFolderType.DataMart);

			// Only the non-Principal edition runs here, so the start must get past log-in without
			// the log-in form (checked below).
			List<string> lLines = RunClient(lSuffix, false);
			// Every pane writes a "title|" line even when its trees are empty, so a missing line
			// means a missing pane.
			foreach (string lPane in new string[] { "Reportes", "Fuentes de datos", "Repositorios", "Módulos de Información", "Herramientas", "Administración" })
				Assert.True(lLines.Exists(delegate(string aLine) { return aLine.StartsWith(lPane + "|"); }), "pane " + lPane + " missing:\n" + string.Join("\n", lLines.ToArray()));
			Assert.Contains("Fuentes de datos|Fuentes" + lSuffix, lLines);
			Assert.Contains("Repositorios|Repositorios" + lSuffix, lLines);
			Assert.Contains("Módulos de Información|Modulos" + lSuffix, lLines);
			Assert.Contains("Administración|" + TestServer.AdminName, lLines);
			Assert.DoesNotContain("login form", lLines);
		}

		/// <summary>In the Principal edition (set by the test) the start shows the log-in form; "admin" logs in.</summary>
		[Fact]
		public void PrincipalEditionLogsInThroughTheLoginForm()
		{
			List<string> lLines = RunClient(" " + DateTime.Now.Ticks, true);
			Assert.Contains("login form", lLines);
			Assert.Contains("Administración|" + TestServer.AdminName, lLines);
		}

		/// <summary>
		/// Protocol=HTTP (the server's HTTP channel) with a connection limit of 2: the start and five more calls through
		/// the client's SgClCommunicationManager each return, every call giving its connection back.
		/// </summary>
		[Fact]
		public void StartOverHttpMakesMoreCallsThanItsConnectionLimit()
		{
			List<string> lLines = RunClient(" " + DateTime.Now.Ticks, false, "HTTP");
			Assert.Contains("Administración|" + TestServer.AdminName, lLines);
			// With maxconnection 2, five calls can only all return if each call gives its
			// connection back.
			Assert.Equal(5, lLines.FindAll(delegate(string aLine) { return aLine.StartsWith("call|"); }).Count);
		}

		/// <summary>Runs the client until its main form is shown; the lines it reported.</summary>
		private List<string> RunClient(string aSuffix, bool aPrincipal, string aProtocol = "TCP")
		{
			string lFolder = Path.Combine(Path.GetTempPath(), "minevan-client-" + aSuffix.Trim());
			string lConfig = WriteConfig(lFolder, aProtocol);
			AppDomainSetup lSetup = new AppDomainSetup();
			// The client domain loads assemblies from the test assembly's folder, where the client
			// exe.config is also read from.
			lSetup.ApplicationBase = Path.GetDirectoryName(new Uri(typeof(ClientStartTests).Assembly.CodeBase).LocalPath);
			lSetup.ConfigurationFile = lConfig;
			// A separate domain is needed because the configuration file is fixed per AppDomain.
			AppDomain lDomain = AppDomain.CreateDomain("client", null, lSetup);
			try
			{
				// A proxy: Run executes in the client domain, so the statics it sets and reads
				// belong to that domain, not this one.
				ClientRunner lRunner = (ClientRunner)lDomain.CreateInstanceAndUnwrap(typeof(ClientRunner).Assembly.FullName, typeof(ClientRunner).FullName);
				string[] lShown = null;
				Thread lThread = new Thread(delegate() { lShown = lRunner.Run(aPrincipal); });
				// Windows Forms needs a single-threaded apartment.
				lThread.SetApartmentState(ApartmentState.STA);
				// A background thread does not keep the process alive if the client hangs past the
				// timeout.
				lThread.IsBackground = true;
				lThread.Start();
				Assert.True(lThread.Join(TimeSpan.FromMinutes(3)), "the client did not reach its main form:\n" + ReadLog(lFolder));
				// Null when Run came back without the main form's Shown handler having run.
				Assert.True(lShown != null, "the client stopped before its main form:\n" + ReadLog(lFolder));
				return new List<string>(lShown);
			}
			finally
			{
				// the client's domain is left as it is: unloading it under Mono aborts the test run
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

		/// <summary>The client's built App.config with the server's protocol, port and folders under aFolder.</summary>
		private string WriteConfig(string aFolder, string aProtocol)
		{
			foreach (string lName in new string[] { "log", "cubes", "cubesdata", "index", "images" })
				Directory.CreateDirectory(Path.Combine(aFolder, lName));
			Dictionary<string, string> lSettings = new Dictionary<string, string>();
			lSettings["LogPath"] = Path.Combine(aFolder, "log");
			lSettings["LogLevel"] = "4";
			lSettings["DataPath"] = aFolder;
			lSettings["Protocol"] = aProtocol;
			lSettings["IPAddress"] = "127.0.0.1";
			lSettings["Port"] = (aProtocol == "HTTP" ? mServer.HttpPort : mServer.TcpPort).ToString();
			lSettings["WorkingOffline"] = "False";
			lSettings["UpdateInterval"] = "10";
			lSettings["MaximumFileDownloads"] = "2";
			lSettings["CubesDir"] = Path.Combine(aFolder, "cubes");
			lSettings["CubesDataDir"] = Path.Combine(aFolder, "cubesdata");
			lSettings["IndexDir"] = Path.Combine(aFolder, "index");
			lSettings["ImagesPath"] = Path.Combine(aFolder, "images");
			lSettings["Minevan"] = "false";
			lSettings["FirstTimeExecuted"] = "false";
			XmlDocument lDocument = new XmlDocument();
			lDocument.Load(Path.Combine(Path.GetDirectoryName(new Uri(typeof(ClientStartTests).Assembly.CodeBase).LocalPath), "Minevan.Rentalin.Client.exe.config"));
			foreach (KeyValuePair<string, string> lPair in lSettings)
				((XmlElement)lDocument.SelectSingleNode("/configuration/appSettings/add[@key='" + lPair.Key + "']")).SetAttribute("value", lPair.Value);
			((XmlElement)lDocument.SelectSingleNode("/configuration/system.net/connectionManagement/add")).SetAttribute("maxconnection", "2");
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
	}

	/// <summary>Runs the client in the AppDomain it is created in; returns "pane|node" for every node of the trees.</summary>
	public class ClientRunner : MarshalByRefObject
	{
		public string[] Run(bool aPrincipal)
		{
			// GetMainForm reads this static, so it is set before construction; Shown is read
			// straight after the constructor returns.
			TestClientApplication.Principal = aPrincipal;
			new TestClientApplication();
			return TestClientApplication.Shown;
		}
	}

	/// <summary>The client with a main form that reports what it shows and closes once shown.</summary>
	public class TestClientApplication : SgClApplication
	{
		public static string[] Shown;
		public static bool Principal;
		private static bool mLoginShown;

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
			if (Principal)
			{
				// the test's edition; the log-in form then comes up: choose the admin, type the password and press OK
				mEdition = SgEdition.Principal;
				System.Windows.Forms.Timer lTimer = new System.Windows.Forms.Timer();
				// Polls every 300 ms until the log-in form is visible; the timer ticks through
				// that form's message loop.
				lTimer.Interval = 300;
				lTimer.Tick += delegate(object aSender, EventArgs aEvent)
				{
					foreach (Form lOpen in System.Windows.Forms.Application.OpenForms)
					{
						SgClUserLoginForm lLogin = lOpen as SgClUserLoginForm;
						if (lLogin == null || !lLogin.Visible)
							continue;
						// Stopped first so a later tick does not type into the form again.
						lTimer.Stop();
						mLoginShown = true;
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
			}
			SgClMainForm lForm = new SgClMainForm();
			lForm.Shown += delegate(object aSender, EventArgs aEvent)
			{
				List<string> lLines = new List<string>();
				if (mLoginShown)
					lLines.Add("login form");
				foreach (DxDockablePane lPane in new DxDockablePane[] { lForm.ReportDockablePane, lForm.DataSourceDockablePane,
					lForm.RepositoryDockablePane, lForm.DataMartDockablePane, lForm.ToolDockablePane, lForm.AdministrationDockablePane })
				{
					lLines.Add(lPane.Title + "|");
					foreach (TreeView lTree in Trees(lPane.Control))
						AddNodes(lLines, lPane.Title, lTree.Nodes);
				}
				// Only over HTTP; the five calls use the client's own communication manager after
				// start-up.
				if (ConfigurationReader["Protocol"] == "HTTP")
					for (int lCall = 0; lCall < 5; lCall++)
						lLines.Add("call|" + CommunicationManager.ExecuteAction(SgActionName.ApplicationGetEdition, null, false).DocumentElement.Name);
				Shown = lLines.ToArray();
				// Closing the main form ends the start, so Run returns.
				lForm.Close();
			};
			return lForm;
		}

		private static List<TreeView> Trees(Control aControl)
		{
			List<TreeView> lTrees = new List<TreeView>();
			// A TreeView's own child controls are not searched further.
			if (aControl is TreeView)
				lTrees.Add((TreeView)aControl);
			else
				foreach (Control lChild in aControl.Controls)
					lTrees.AddRange(Trees(lChild));
			return lTrees;
		}

		private static void AddNodes(List<string> aLines, string aPane, TreeNodeCollection aNodes)
		{
			foreach (TreeNode lNode in aNodes)
			{
				aLines.Add(aPane + "|" + lNode.Text);
				// Depth-first: nested nodes are listed under the pane title just like top-level
				// ones.
				AddNodes(aLines, aPane, lNode.Nodes);
			}
		}
	}
}
