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
	[Collection(TestServer.Collection)]
	public class DataMartTests : IDisposable
	{
		private readonly TestServer mServer;
		private readonly SgSessionModel mSession;
		private readonly List<string> mWarehouses = new List<string>();
		private readonly string mSuffix = " " + DateTime.Now.Ticks;
		private SgFolderModel mRepositoryFolder;
		private AppDomain mDomain;
		private DataMartClientRunner mRunner;

		public DataMartTests(TestServer aServer)
		{
			mServer = aServer;
			mSession = mServer.Login();
		}

		public void Dispose()
		{
			if (mRunner != null)
			{
				try { mRunner.Stop(); } catch (Exception) { }
			}
			if (mDomain != null)
			{
				// A client stuck in a dialog cannot always be unloaded: give up after a while.
				AppDomain lDomain = mDomain;
				Thread lUnload = new Thread(delegate() { try { AppDomain.Unload(lDomain); } catch (Exception) { } });
				lUnload.IsBackground = true;
				lUnload.Start();
				lUnload.Join(30000);
			}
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
			string lShown = Run("DataMartChecks", lFolder.ID.ToString(), lMart.Name);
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
			SgDataMartModel lMart = NewDataMart(lFolder.ID, lTarget.ID, "Mart" + mSuffix);
			Run("DataMartProperties", lMart.ID.ToString(), "Renombrado" + mSuffix, lOther.Name);

			DataTable lRows = mServer.Query("SELECT * FROM datamart WHERE id=" + lMart.ID);
			Assert.Equal("Renombrado" + mSuffix, lRows.Rows[0]["name"]);
			Assert.Equal(lOther.ID, Convert.ToInt32(lRows.Rows[0]["targetrepositoryid"]));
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

		#endregion

		#region Server-side set-up

		private SgRepositoryModel NewRepository(string aPrefix, string aSql)
		{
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

		private SgDataMartModel NewDataMart(int aFolderID, int aTargetRepositoryID, string aName)
		{
			SgDataMartModel lMart = new SgDataMartModel(0);
			ClientModels.Stamp(lMart, mSession);
			lMart.Name = aName;
			lMart.Description = "";
			lMart.FolderID = aFolderID;
			lMart.CanBeModified = true;
			lMart.Type = SgDataMartType.Mixed;
			lMart.TargetRepositoryID = aTargetRepositoryID;
			lMart.LastDataMartUpdateDate = 20000101;
			lMart.Code = SgCryptographyTools.EncryptText("MINEVAN@" + aFolderID);
			return new SgDataMartModel(mServer.Execute(mSession.ID, SgActionName.DataMartNew, lMart).DocumentElement, null);
		}

		#endregion

		#region Client

		/// <summary>Starts the client (once per test) and runs a scenario of <see cref="DataMartScenarios"/>; returns what it reports.</summary>
		private string Run(string aScenario, params string[] aArguments)
		{
			if (mRunner == null)
			{
				string lFolder = Path.Combine(Path.GetTempPath(), "minevan-c4-" + mSuffix.Trim());
				AppDomainSetup lSetup = new AppDomainSetup();
				lSetup.ApplicationBase = Path.GetDirectoryName(new Uri(typeof(DataMartTests).Assembly.CodeBase).LocalPath);
				lSetup.ConfigurationFile = WriteConfig(lFolder);
				mDomain = AppDomain.CreateDomain("client-c4", null, lSetup);
				mRunner = (DataMartClientRunner)mDomain.CreateInstanceAndUnwrap(typeof(DataMartClientRunner).Assembly.FullName, typeof(DataMartClientRunner).FullName);
				string lStarted = mRunner.Start(120);
				Assert.True(lStarted == null, "the client did not start: " + lStarted + "\n" + ReadLog(lFolder));
			}
			string[] lResult = mRunner.Run(aScenario, aArguments, 60);
			Assert.True(lResult[0] == "ok", aScenario + " failed: " + lResult[1]);
			return lResult[1];
		}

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
			if (Directory.Exists(aFolder))
				foreach (string lFile in Directory.GetFiles(aFolder, "*.log", SearchOption.AllDirectories))
					lText += File.ReadAllText(lFile);
			return lText;
		}

		#endregion
	}

	/// <summary>Runs the client in the AppDomain it is created in and scenarios on its UI thread.</summary>
	public class DataMartClientRunner : MarshalByRefObject
	{
		private Thread mThread;
		private string mFailure;

		/// <summary>Starts the client; null once its main form shows, else why not.</summary>
		public string Start(int aSeconds)
		{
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
			IAsyncResult lCall = lForm.BeginInvoke((MethodInvoker)delegate { lResult = DataMartScenarios.Run(aScenario, aArguments); });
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
			System.Windows.Forms.Application.ThreadException += delegate(object aSender, ThreadExceptionEventArgs aEvent) { ProcessException(null, aEvent.Exception); };
			Dialogs.Reset();
			Dialogs.Expect<SgClUserLoginForm>(delegate(SgClUserLoginForm aForm)
			{
				foreach (object lUser in aForm.UserComboBox.Items)
					if (lUser.ToString() == TestServer.AdminName)
						aForm.UserComboBox.SelectedItem = lUser;
				aForm.PasswordTextBox.Text = "admin";
				DataMartScenarios.Click(aForm, "Aceptar");
			});
			SgClMainForm lForm = new SgClMainForm();
			lForm.Shown += delegate { Shown.Set(); };
			return lForm;
		}

		public override void ProcessException(object aContainerForm, Exception aException)
		{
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

		public static void Reset()
		{
			mExpected.Clear();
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

		private static void ProcessTick(object aSender, EventArgs aEvent)
		{
			Form lTop = null;
			foreach (Form lForm in Application.OpenForms)
				if (lForm.Visible && !(lForm is SgClMainForm) && !(lForm is SgClSplashForm) && !mHandled.Contains(lForm))
					lTop = lForm;
			if (lTop == null)
				return;
			mHandled.Add(lTop);
			string lName = lTop.GetType().Name;
			Log("dialog " + lName + " (" + lTop.Text + ")");
			if (lName == "MessageBoxForm")
				mMessages.Add(MessageText(lTop));
			Expectation lNext = mExpected.Count > 0 ? mExpected[0] : null;
			if (lNext == null || lNext.TypeName != lName)
			{
				mUnexpected.Add("unexpected " + lName + " (" + lTop.Text + ") " + (lName == "MessageBoxForm" ? MessageText(lTop) : ""));
				lTop.DialogResult = DialogResult.Cancel;
				return;
			}
			mExpected.RemoveAt(0);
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
			});
		}

		private static void Log(string aText)
		{
			if (SgClApplication.Application != null)
				SgClApplication.Application.Log.Write(typeof(Dialogs), aText, Minevan.Core.App.DxLogLevel.Critical);
		}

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
			Dialogs.Reset();
			DataMartClientApplication.Exceptions.Clear();
			try
			{
				string lText = (string)typeof(DataMartScenarios).GetMethod(aScenario).Invoke(null, new object[] { aArguments });
				string lProblems = Dialogs.Problems() + string.Join("\n", DataMartClientApplication.Exceptions.ToArray());
				if (lProblems.Length > 0)
					return new string[] { "failed", lProblems + "\nmessages: " + Dialogs.Messages };
				return new string[] { "ok", lText + "\n" + Dialogs.Messages };
			}
			catch (Exception lException)
			{
				Exception lInner = lException is TargetInvocationException ? lException.InnerException : lException;
				return new string[] { "failed", lInner + "\n" + Dialogs.Describe() };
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
				Dialogs.Expect<SgClSelectRepositoryForm>(delegate(SgClSelectRepositoryForm aSelect)
				{
					Select(aSelect.RepositoryFolderTreeView, a[2]);
					Click(aSelect, "Aceptar");
				});
				Click(lControl.DataMartSourcesWizardPage, "Aumentar");
				Next(aForm);
				Select(Find<DxTreeView>(lControl.DataMartTargetWizardPage), a[3]);
				Next(aForm);
				AddParameter(lControl.DataMartParamsWizardPage, "Region", "Norte");
				aForm.ButtonPanel.FinishButton.PerformClick();
			});
			SgDataMartModel lMart = (SgDataMartModel)Execute(SgActionName.NEW_DATAMART, DataMartTree(), Folder(a[0]));
			Check(lMart != null && lMart.ID > 0, "no data mart came back");
			Check("Norte".Equals(lMart.Parameters["Region"]), "the parameter was not kept");
			Check(lMart.SourceRepositoryIDs.Count == 1, "the source repository was not kept");
			WaitForNode(a[1]);
			return "";
		}

		/// <summary>[folder id, name of an existing data mart]: a duplicate name sends the wizard back; a parameter twice is refused.</summary>
		public static string DataMartChecks(string[] a)
		{
			Dialogs.Expect<SgClDataMartWizardForm>(delegate(SgClDataMartWizardForm aForm)
			{
				SgClDataMartWizardControl lControl = aForm.DataMartWizardControl;
				Next(aForm);
				lControl.NamePage.NameTextBox.Text = a[1];
				Dialogs.ExpectMessage(DialogResult.OK);
				Next(aForm);
				Check(lControl.SelectedPageIndex == 1, "the wizard went on with a duplicate name");
				lControl.SelectedPageIndex = 4;
				AddParameter(lControl.DataMartParamsWizardPage, "Region", "Norte");
				Dialogs.ExpectMessage(DialogResult.OK);
				AddParameter(lControl.DataMartParamsWizardPage, "Region", "Sur");
				Check(lControl.DataMartParamsWizardPage.Parameters.Count == 1, "the parameter was added twice");
				aForm.ButtonPanel.CancelButton.PerformClick();
			});
			object lResult = Execute(SgActionName.NEW_DATAMART, DataMartTree(), Folder(a[0]));
			Check(lResult == null, "a cancelled wizard made a data mart");
			return "";
		}

		/// <summary>[data mart id, new name, new target repository]</summary>
		public static string DataMartProperties(string[] a)
		{
			SgDataMartModel lMart = DataMart(a[0]);
			Dialogs.Expect<SgClDataMartPropertiesForm>(delegate(SgClDataMartPropertiesForm aForm)
			{
				aForm.GeneralTabPage.NameTextBox.Text = a[1];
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
			Dialogs.ExpectMessage(DialogResult.Yes);
			Dialogs.ExpectMessage(DialogResult.Yes);
			Check(Execute(SgActionName.DELETE_DATAMART, DataMartTree(), lMart) != null, "the data mart was not deleted");
			return "";
		}

		/// <summary>[data mart id, cube name]</summary>
		public static string NewCube(string[] a)
		{
			SgDataMartModel lMart = DataMart(a[0]);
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
			return (SgFolderModel)SgMainModel.MainModel.FolderModelManager.GetModelByID(int.Parse(aID));
		}

		private static SgDataMartModel DataMart(string aID)
		{
			return (SgDataMartModel)SgMainModel.MainModel.DataMartModelManager.GetModelByID(int.Parse(aID));
		}

		/// <summary>Selects the "Bases de datos" node of a data mart (the cube actions read it).</summary>
		private static void SelectCubeRoot(SgDataMartModel aMart)
		{
			TreeNode lMartNode = FindNode(DataMartTree().Nodes, delegate(TreeNode aNode) { return aNode.Tag is SgDataMartModel && ((SgDataMartModel)aNode.Tag).ID == aMart.ID; });
			Check(lMartNode != null, "data mart " + aMart.Name + " not in the tree");
			TreeNode lRoot = FindNode(lMartNode.Nodes, delegate(TreeNode aNode) { return aNode.Text == "Bases de datos"; });
			DataMartTree().SelectedNode = lRoot ?? lMartNode.Nodes[0];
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

		private static void AddParameter(Control aPage, string aName, string aValue)
		{
			Dialogs.Expect<DxParameterForm>(delegate(DxParameterForm aForm)
			{
				SetText(aForm, "Nombre", aName);
				SetText(aForm, "Valor", aValue);
				Click(aForm, "Aceptar");
			});
			Click(aPage, "Agregar");
		}

		private static void SetText(Control aRoot, string aName, string aText)
		{
			Control lControl = Find<TextBoxBase>(aRoot, delegate(TextBoxBase aBox) { return aBox.Name == aName; });
			Check(lControl != null, "no text box " + aName);
			lControl.Text = aText;
		}

		public static void Click(Control aRoot, string aText)
		{
			Button lButton = Find<Button>(aRoot, delegate(Button aButton) { return aButton.Text == aText; });
			Check(lButton != null, "no button " + aText);
			lButton.PerformClick();
		}

		private static T Find<T>(Control aRoot) where T : Control
		{
			return Find<T>(aRoot, delegate(T aControl) { return true; });
		}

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
