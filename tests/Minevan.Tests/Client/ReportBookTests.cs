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
		private readonly TestServer mServer;
		private readonly SgSessionModel mSession;

		public ReportBookTests(TestServer aServer)
		{
			mServer = aServer;
			mSession = aServer.Login();
			if (sClient == null || sClient.Server != aServer)
				sClient = new ReportBookClient(aServer);
		}

		[Fact]
		public void CreateReportBookFromTheTree()
		{
			string lName = Unique("Libro");
			Run("CreateReportBook", lName);
			Assert.Equal(1, Count("SELECT id FROM reportbook WHERE name='" + lName + "' AND creationuserid=" + mSession.UserID));
		}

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
			return aName + " " + DateTime.Now.Ticks % 100000000;
		}
	}

	#region Harness

	/// <summary>A client started in its own AppDomain against the server; scenarios run on its UI thread.</summary>
	public class ReportBookClient
	{
		private readonly AppDomain mDomain;
		private readonly ReportBookRunner mRunner;

		public ReportBookClient(TestServer aServer)
		{
			Server = aServer;
			Folder = Path.Combine(Path.GetTempPath(), "minevan-c2-" + DateTime.Now.Ticks);
			AppDomainSetup lSetup = new AppDomainSetup();
			lSetup.ApplicationBase = Path.GetDirectoryName(new Uri(typeof(ReportBookClient).Assembly.CodeBase).LocalPath);
			lSetup.ConfigurationFile = WriteConfig(aServer, Folder);
			mDomain = AppDomain.CreateDomain("c2-client", null, lSetup);
			mRunner = (ReportBookRunner)mDomain.CreateInstanceAndUnwrap(typeof(ReportBookRunner).Assembly.FullName, typeof(ReportBookRunner).FullName);
			Thread lThread = new Thread(delegate() { mRunner.Start(); });
			lThread.SetApartmentState(ApartmentState.STA);
			lThread.IsBackground = true;
			lThread.Start();
			if (!mRunner.WaitReady(180000))
				throw new InvalidOperationException("the client did not reach its main form:\n" + ReadLog(Folder));
		}

		public TestServer Server { get; private set; }
		public string Folder { get; private set; }

		/// <summary>Runs ReportBookScenarios.aScenario on the client's UI thread; its failure comes back as an exception.</summary>
		public string Run(string aScenario, string[] aArgs)
		{
			string lError;
			string lResult = mRunner.Run(aScenario, aArgs, out lError);
			if (lError != null)
				throw new Xunit.Sdk.XunitException(aScenario + ": " + lError);
			return lResult;
		}

		private static string WriteConfig(TestServer aServer, string aFolder)
		{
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

		public override object InitializeLifetimeService()
		{
			return null;
		}

		public void Start()
		{
			new ReportBookClientApplication();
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
			MainForm.Invoke(new MethodInvoker(delegate()
			{
				Dialogs.Reset();
				try
				{
					lResult = (string)lMethod.Invoke(null, new object[] { aArgs });
					if (Dialogs.Pending > 0)
						lError = "dialogs never shown: " + Dialogs.Pending;
				}
				catch (Exception e)
				{
					Exception lInner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
					lError = lInner.ToString();
				}
				if (lError == null && Dialogs.Unexpected.Count > 0)
					lError = "unexpected dialogs: " + string.Join(" | ", Dialogs.Unexpected.ToArray());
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

		/// <summary>The test's own edition call (the client has no other way to set it).</summary>
		public static void SetEdition(SgEdition aEdition)
		{
			((ReportBookClientApplication)Application).mEdition = aEdition;
		}

		public override SgClSplashForm GetSplashForm()
		{
			return new SgClSplashForm();
		}

		protected override SgClMainForm GetMainForm()
		{
			SgClMainForm lForm = new SgClMainForm();
			lForm.Shown += delegate(object aSender, EventArgs aEvent)
			{
				ReportBookRunner.MainForm = lForm;
				Dialogs.Install();
				ReportBookRunner.Ready.Set();
			};
			return lForm;
		}
	}

	/// <summary>
	/// Answers the modal dialogs a scenario brings up, in order: each expected one is filled and confirmed by its
	/// handler; message boxes are answered as told and their texts kept; anything else is recorded and cancelled.
	/// </summary>
	public static class Dialogs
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

		internal static void Install()
		{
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
		}

		/// <summary>Expects a form of type T; the handler fills it and presses its button.</summary>
		public static void Answer<T>(Action<T> aHandler) where T : Form
		{
			Expected lExpected = new Expected();
			lExpected.Name = typeof(T).Name;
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
			lExpected.Handle = delegate(Form aForm) { aForm.DialogResult = aResult; };
			mExpected.Enqueue(lExpected);
		}

		/// <summary>Expects a file dialog and types aPath into it (Save or Open).</summary>
		public static void AnswerFile(string aPath)
		{
			Expected lExpected = new Expected();
			lExpected.Name = "file dialog " + aPath;
			lExpected.Match = delegate(Form aForm) { return aForm.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm"; };
			lExpected.Handle = delegate(Form aForm)
			{
				ComboBox lName = null;
				Button lOk = null;
				foreach (Control lControl in All(aForm))
				{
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
			FieldInfo lField = aForm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			return lField == null ? aForm.Text : (string)lField.GetValue(aForm);
		}

		private static void ProcessTick(object aSource, EventArgs aEvent)
		{
			foreach (Form lForm in System.Windows.Forms.Application.OpenForms)
			{
				if (!lForm.Modal || !lForm.Visible || mHandled.Contains(lForm))
					continue;
				mHandled.Add(lForm);
				if (IsMessageBox(lForm))
					Messages.Add(MessageText(lForm));
				if (mExpected.Count > 0 && mExpected.Peek().Match(lForm))
				{
					mExpected.Dequeue().Handle(lForm);
				}
				else
				{
					Unexpected.Add(lForm.GetType().Name + " '" + (IsMessageBox(lForm) ? MessageText(lForm) : lForm.Text) + "'"
						+ (mExpected.Count > 0 ? " (expected " + mExpected.Peek().Name + ")" : ""));
					lForm.DialogResult = DialogResult.Cancel;
				}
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
			aTree.SelectedNode = lNode;
			System.Windows.Forms.Application.DoEvents();
			if (!aTree.Focused)
				throw new InvalidOperationException("the tree did not take the focus");
			MethodInfo lGet = typeof(DxTreeView).GetMethod("GetContextMenu", BindingFlags.NonPublic | BindingFlags.Instance);
			object lMenu = lGet.Invoke(aTree, null);
			if (lMenu == null)
				throw new InvalidOperationException("no context menu on " + lNode.Text);
			object lItem = lMenu;
			foreach (string lText in aPath)
			{
				object lFound = null;
				foreach (object lCommand in (IEnumerable)lItem.GetType().GetProperty("MenuCommands").GetValue(lItem, null))
					if ((string)lCommand.GetType().GetProperty("Text").GetValue(lCommand, null) == lText)
						lFound = lCommand;
				if (lFound == null)
					throw new InvalidOperationException("no menu item " + lText + " on " + lNode.Text);
				lItem = lFound;
			}
			lItem.GetType().GetMethod("OnClick", new Type[] { typeof(EventArgs) }).Invoke(lItem, new object[] { EventArgs.Empty });
		}

		private static TreeNode Find(TreeNodeCollection aNodes, Predicate<object> aTag)
		{
			foreach (TreeNode lNode in aNodes)
			{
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
			Dialogs.Answer<SgClReportBookForm>(delegate(SgClReportBookForm aForm)
			{
				aForm.GeneralTabPage.NameTextBox.Text = aArgs[0];
				aForm.GeneralTabPage.DescriptionTextArea.Text = "Libro de prueba";
				((Button)aForm.AcceptButton).PerformClick();
			});
			ClickMenu(Tree, IsPrivateRoot, "Nuevo", "Libro de reportes");
			return null;
		}

		private static bool IsPrivateRoot(object aTag)
		{
			SgFolderModel lFolder = aTag as SgFolderModel;
			return lFolder != null && lFolder.ID == 0 && lFolder.AccessLevel == SgAccessLevel.Private;
		}
	}
}
