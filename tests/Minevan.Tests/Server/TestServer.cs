using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Text;
using System.Threading;
using System.Xml;
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Remote;
using Npgsql;
using Xunit;

namespace Minevan.Tests.Server
{
	/// <summary>
	/// One running server for the tests: a fresh PostgreSQL database made from Minevan.Rentalin.Server/sql/postgresql.sql,
	/// the built Minevan.Analyze.Service.exe copied to a temp folder with its own exe.config (that database, free
	/// TCP/HTTP ports, absolute data folders) and started as a child process (`mono … console`, MONO_IOMAP=all).
	/// Use it as an xunit collection fixture: <c>[Collection(TestServer.Collection)]</c> on the test class and a
	/// <c>TestServer</c> constructor parameter; all those classes share one server (and its data: create what a
	/// test needs, never rely on what other tests left). API:
	/// <list type="bullet">
	/// <item><see cref="Login"/>: a session of user 1 (admin), as the client's login form opens it;</item>
	/// <item><see cref="Execute(int, SgActionName, string)"/> (XML text or a model): one action, as the client's
	/// SgClCommunicationManager sends it; the answer as XML (&lt;NULL/&gt; for nothing);</item>
	/// <item><see cref="Connector"/>: the remote object itself (tcp://127.0.0.1:<see cref="TcpPort"/>/TCP), for
	/// answers that are not XML (ServerGetBlock);</item>
	/// <item><see cref="GetMainModel"/>, <see cref="GetModel"/>: the whole model, one model of it;</item>
	/// <item><see cref="Query"/>: SQL on the server's database, to check what an action stored;</item>
	/// <item><see cref="DataFolder"/>, <see cref="Settings"/>, <see cref="Log"/>: its files, appSettings and log.</item>
	/// </list>
	/// Dispose kills the process, drops the database and deletes the folder.
	/// </summary>
	public class TestServer : IDisposable
	{
		#region Constants

		/// <summary>Name of the xunit collection whose tests share one server.</summary>
		public const string Collection = "Server";

		/// <summary>Id and name of the user the shipped schema creates (password "admin").</summary>
		public const int AdminID = 1;
		public const string AdminName = "admin";

		#endregion

		#region Members

		/// <summary>
		/// Channel registration is process-wide, so the flag and its lock are static and shared by
		/// every TestServer in the test process.
		/// </summary>
		private static readonly object mChannelLock = new object();
		private static bool mChannelRegistered;
		/// <summary>
		/// Incremented once per instance, so two servers in one process get different folder and
		/// database names.
		/// </summary>
		private static int mCount;

		private Process mProcess;
		private readonly StringBuilder mOutput = new StringBuilder();
		private SgRemoteConnector mConnector;

		#endregion

		#region Constructors

		/// <summary>Starts a server with the shipped App.config settings (paths, ports and database replaced).</summary>
		public TestServer() : this(null)
		{
		}

		/// <summary>
		/// Starts a server; <paramref name="aSettings"/> overrides appSettings keys of the exe.config and
		/// <paramref name="aFiles"/> are put beside the exe. For a fixture with other settings, derive:
		/// <c>class MyServer : TestServer { public MyServer() : base(settings) {} }</c>.
		/// </summary>
		protected TestServer(IDictionary<string, string> aSettings, params string[] aFiles)
		{
			string lBuilt = BuildFolder;
			XmlDocument lConfig = new XmlDocument();
			lConfig.Load(Path.Combine(lBuilt, "Minevan.Analyze.Service.exe.config"));

			// Named by process id and counter, e.g. minevan-server-4321-1. A folder left by an
			// earlier run with the same process id is deleted first.
			Folder = Path.Combine(Path.GetTempPath(), "minevan-server-" + Process.GetCurrentProcess().Id + "-" + Interlocked.Increment(ref mCount));
			if (Directory.Exists(Folder))
				Directory.Delete(Folder, true);
			BinFolder = Path.Combine(Folder, "bin");
			DataFolder = Path.Combine(Folder, "data");
			Directory.CreateDirectory(BinFolder);
			foreach (string lName in new string[] { "log", "cubes", "updatefiles", "index", "modelsindex", "cubesdata", "xml", "xtral", "tools", "toolswork" })
				Directory.CreateDirectory(Path.Combine(DataFolder, lName));

			// Uses the same counter as the folder, e.g. minevan_test_4321_1.
			DatabaseName = "minevan_test_" + Process.GetCurrentProcess().Id + "_" + mCount;
			// The OS picks an unused loopback port; it is released again before the server binds
			// it.
			TcpPort = FreePort();
			HttpPort = FreePort();
			Settings = new Dictionary<string, string>();
			Settings["LogPath"] = Path.Combine(DataFolder, "log");
			Settings["DBName"] = DatabaseName;
			Settings["TCPPort"] = TcpPort.ToString();
			Settings["HTTPPort"] = HttpPort.ToString();
			Settings["CubesDir"] = Path.Combine(DataFolder, "cubes");
			Settings["IndexDir"] = Path.Combine(DataFolder, "index");
			Settings["ModelsIndexDir"] = Path.Combine(DataFolder, "modelsindex");
			Settings["CubesDataDir"] = Path.Combine(DataFolder, "cubesdata");
			Settings["LicenseFile"] = Path.Combine(DataFolder, "license.lic");
			Settings["XmlSavesDir"] = Path.Combine(DataFolder, "xml");
			Settings["TransformationsFile"] = Path.Combine(DataFolder, "xtral", "transformations.xml");
			Settings["ToolsDir"] = Path.Combine(DataFolder, "tools");
			Settings["ToolsWorkingDir"] = Path.Combine(DataFolder, "toolswork");
			// Precedence: the test values above, then the caller's overrides, then the shipped
			// exe.config only for keys not set yet. The DB* connection keys therefore come from
			// the shipped config unless overridden.
			if (aSettings != null)
				foreach (KeyValuePair<string, string> lPair in aSettings)
					Settings[lPair.Key] = lPair.Value;
			foreach (XmlElement lAdd in lConfig.SelectNodes("/configuration/appSettings/add"))
			{
				string lKey = lAdd.GetAttribute("key");
				if (!Settings.ContainsKey(lKey))
					Settings[lKey] = lAdd.GetAttribute("value");
			}
			XmlElement lAppSettings = (XmlElement)lConfig.SelectSingleNode("/configuration/appSettings");
			// RemoveAll also drops the element's attributes. The section is rebuilt from Settings,
			// so the saved config holds exactly what Settings holds.
			lAppSettings.RemoveAll();
			foreach (KeyValuePair<string, string> lPair in Settings)
			{
				XmlElement lAdd = lConfig.CreateElement("add");
				lAdd.SetAttribute("key", lPair.Key);
				lAdd.SetAttribute("value", lPair.Value);
				lAppSettings.AppendChild(lAdd);
			}

			// Must follow the merge: the connection string reads DBServerName, DBPort, DBUserName
			// and DBPassword from Settings.
			CreateDatabase();

			foreach (string lFile in Directory.GetFiles(lBuilt))
			{
				string lExtension = Path.GetExtension(lFile).ToLowerInvariant();
				// Only binaries are copied; the config is written separately below with the
				// replaced appSettings.
				if (lExtension == ".dll" || lExtension == ".exe" || lExtension == ".pdb")
					File.Copy(lFile, Path.Combine(BinFolder, Path.GetFileName(lFile)));
			}
			// File.Copy does not overwrite, so an extra file must not share a name with a built
			// dll, exe or pdb.
			foreach (string lFile in aFiles)
				File.Copy(lFile, Path.Combine(BinFolder, Path.GetFileName(lFile)));
			lConfig.Save(Path.Combine(BinFolder, "Minevan.Analyze.Service.exe.config"));

			Start();
		}

		#endregion

		#region Properties

		/// <summary>The temp folder of this server: bin/ (exe and config) and data/ (log, cubes, tools…).</summary>
		public string Folder { get; private set; }
		public string BinFolder { get; private set; }
		public string DataFolder { get; private set; }

		/// <summary>The appSettings the server runs with.</summary>
		public Dictionary<string, string> Settings { get; private set; }

		public string DatabaseName { get; private set; }
		public int TcpPort { get; private set; }
		public int HttpPort { get; private set; }

		/// <summary>The server's remote object, reached as the client reaches it (tcp://127.0.0.1:port/TCP).</summary>
		public SgRemoteConnector Connector
		{
			get
			{
				// Created lazily on first use. The lock guards only the static channel
				// registration.
				if (mConnector == null)
				{
					lock (mChannelLock)
					{
						// A client-only channel under its own name, so that the client's own `new TcpChannel()`
						// (named "tcp") can still be registered by other tests.
						if (!mChannelRegistered)
						{
							Hashtable lProperties = new Hashtable();
							lProperties["name"] = "minevan-tests-tcp";
							ChannelServices.RegisterChannel(new TcpChannel(lProperties, new BinaryClientFormatterSinkProvider(), null), false);
							mChannelRegistered = true;
						}
					}
					// GetObject only builds a proxy; the server is first contacted on the first
					// call.
					mConnector = (SgRemoteConnector)Activator.GetObject(typeof(SgRemoteConnector),
						"tcp://127.0.0.1:" + TcpPort + "/" + DxRemoteConnectorType.TCP.ToString());
				}
				return mConnector;
			}
		}

		/// <summary>The connection string of the server's database (no pooling).</summary>
		public string ConnectionString
		{
			// With Pooling=false, every Query closes its real connection, so none stays open on
			// the test database.
			get { return BuildConnectionString(DatabaseName); }
		}

		/// <summary>What the server wrote to its log so far (for failure messages).</summary>
		public string Log
		{
			get
			{
				StringBuilder lText = new StringBuilder();
				foreach (string lFile in Directory.GetFiles(Path.Combine(DataFolder, "log")))
				{
					// FileShare.ReadWrite because the server process still holds its log files
					// open for writing.
					using (FileStream lStream = new FileStream(lFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					using (StreamReader lReader = new StreamReader(lStream))
						lText.Append(lReader.ReadToEnd());
				}
				return lText.ToString();
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Calls an action as the client does: the parameters' XML (null for none) goes out, the answer comes back
		/// as an XmlDocument (&lt;NULL/&gt; when the action returned nothing).
		/// </summary>
		public XmlDocument Execute(int aSessionID, SgActionName aAction, string aXmlParams)
		{
			XmlDocument lDoc = new XmlDocument();
			lDoc.LoadXml(Connector.ExecuteAction(aSessionID, aAction, aXmlParams));
			return lDoc;
		}

		/// <summary>Same, with a model (or any IDxXmlSerializable) serialized as the client's communication manager does.</summary>
		public XmlDocument Execute(int aSessionID, SgActionName aAction, IDxXmlSerializable aParams)
		{
			return Execute(aSessionID, aAction, aParams == null ? null : aParams.Serialize().OuterXml);
		}

		/// <summary>
		/// The whole model as the client loads it (ModelGetMainModel): a root element with one element per
		/// manager (Users, Folders, ReportBooks…) holding the models (User, Folder, ReportBook…).
		/// </summary>
		public XmlDocument GetMainModel(int aSessionID)
		{
			return Execute(aSessionID, SgActionName.ModelGetMainModel, (string)null);
		}

		/// <summary>The element of one model in the main model (e.g. "User", 1), or null.</summary>
		public XmlElement GetModel(int aSessionID, string aElementName, int aID)
		{
			return (XmlElement)GetMainModel(aSessionID).SelectSingleNode("/*/*/" + aElementName + "[@id='" + aID + "']");
		}

		/// <summary>
		/// Logs a user in as the client's login form does: takes the user from the main model and sends it with
		/// UserLogin (the password is compared by the client, not by the server). Returns the session.
		/// </summary>
		public SgSessionModel Login(int aUserID = AdminID)
		{
			// Before login there is no session, so both the model read and UserLogin go with
			// session 0.
			SgUserModel lUser = new SgUserModel(GetModel(0, "User", aUserID), null);
			XmlDocument lAnswer = Execute(0, SgActionName.UserLogin, lUser);
			// Any root element other than Session is taken as a refusal.
			if (lAnswer.DocumentElement.Name != "Session")
				throw new InvalidOperationException("Login refused: " + lAnswer.OuterXml);
			return new SgSessionModel(lAnswer.DocumentElement);
		}

		/// <summary>Runs a query on the server's database (to check what an action stored).</summary>
		public DataTable Query(string aSql)
		{
			using (NpgsqlConnection lConnection = new NpgsqlConnection(ConnectionString))
			using (NpgsqlDataAdapter lAdapter = new NpgsqlDataAdapter(aSql, lConnection))
			{
				DataTable lTable = new DataTable();
				lAdapter.Fill(lTable);
				return lTable;
			}
		}

		/// <summary>Kills the server, drops its database and deletes its folder.</summary>
		public void Dispose()
		{
			if (mProcess != null)
			{
				try
				{
					if (!mProcess.HasExited)
					{
						mProcess.Kill();
						// Waits up to 10 s so the process releases its files before the folder is
						// deleted.
						mProcess.WaitForExit(10000);
					}
				}
				catch (InvalidOperationException)
				{
				}
				mProcess.Dispose();
				mProcess = null;
			}
			try
			{
				// FORCE ends sessions still connected. Errors are swallowed so the folder is still
				// deleted.
				RunSql(BuildConnectionString("postgres"), "DROP DATABASE IF EXISTS \"" + DatabaseName + "\" WITH (FORCE)");
			}
			catch (NpgsqlException)
			{
			}
			try
			{
				Directory.Delete(Folder, true);
			}
			catch (IOException)
			{
			}
		}

		#endregion

		#region Private methods

		/// <summary>The test output folder (not xunit's shadow copy): the server's build lands there.</summary>
		private static string BuildFolder
		{
			// CodeBase is a file URI; LocalPath turns it into a directory path.
			get { return Path.GetDirectoryName(new Uri(typeof(TestServer).Assembly.CodeBase).LocalPath); }
		}

		private string BuildConnectionString(string aDatabase)
		{
			return "Host=" + Settings["DBServerName"] + ";Port=" + Settings["DBPort"] + ";Username=" + Settings["DBUserName"]
				+ ";Password=" + Settings["DBPassword"] + ";Database=" + aDatabase + ";Pooling=false";
		}

		private static void RunSql(string aConnectionString, string aSql)
		{
			using (NpgsqlConnection lConnection = new NpgsqlConnection(aConnectionString))
			{
				lConnection.Open();
				using (NpgsqlCommand lCommand = new NpgsqlCommand(aSql, lConnection))
					lCommand.ExecuteNonQuery();
			}
		}

		private void CreateDatabase()
		{
			string lDir = BuildFolder;
			// Walks up the parents; GetDirectoryName returns null at the root, which ends the
			// loop.
			while (lDir != null && !File.Exists(Path.Combine(lDir, "Minevan.Rentalin.Server", "sql", "postgresql.sql")))
				lDir = Path.GetDirectoryName(lDir);
			if (lDir == null)
				throw new FileNotFoundException("Minevan.Rentalin.Server/sql/postgresql.sql not found above the test assembly");
			// Drops a database left by an earlier run with the same process id and counter.
			RunSql(BuildConnectionString("postgres"), "DROP DATABASE IF EXISTS \"" + DatabaseName + "\" WITH (FORCE)");
			RunSql(BuildConnectionString("postgres"), "CREATE DATABASE \"" + DatabaseName + "\"");
			// The whole schema file goes as one command text.
			RunSql(ConnectionString, File.ReadAllText(Path.Combine(lDir, "Minevan.Rentalin.Server", "sql", "postgresql.sql")));
		}

		private static int FreePort()
		{
			TcpListener lListener = new TcpListener(IPAddress.Loopback, 0);
			lListener.Start();
			int lPort = ((IPEndPoint)lListener.LocalEndpoint).Port;
			lListener.Stop();
			return lPort;
		}

		private void Start()
		{
			// --debug gives file and line numbers in mono stack traces. MONO_IOMAP=all makes mono
			// map path case and backslashes.
			ProcessStartInfo lInfo = new ProcessStartInfo("mono", "--debug Minevan.Analyze.Service.exe console");
			lInfo.WorkingDirectory = BinFolder;
			lInfo.UseShellExecute = false;
			lInfo.RedirectStandardOutput = true;
			lInfo.RedirectStandardError = true;
			lInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
			mProcess = Process.Start(lInfo);
			// Handlers are attached before reading starts so no line is lost. Redirected pipes
			// must be drained or the child may block on a full pipe.
			mProcess.OutputDataReceived += OnOutput;
			mProcess.ErrorDataReceived += OnOutput;
			mProcess.BeginOutputReadLine();
			mProcess.BeginErrorReadLine();

			// The server publishes its remote object once all its managers exist.
			DateTime lDeadline = DateTime.Now.AddSeconds(120);
			while (true)
			{
				// Checked before the deadline, so a crash is reported at once with its output and
				// log.
				if (mProcess.HasExited)
					throw new InvalidOperationException("The server stopped:\n" + Output + "\n" + Log);
				if (DateTime.Now > lDeadline)
				{
					string lMessage = "The server did not open port " + TcpPort + ":\n" + Output + "\n" + Log;
					// A throwing constructor never hands the fixture to xunit, so nothing else
					// would kill the process or drop the database.
					Dispose();
					throw new TimeoutException(lMessage);
				}
				using (TcpClient lClient = new TcpClient())
				{
					try
					{
						// A successful connect means the port listens. Polls every 250 ms, at most
						// about 480 times in 120 s.
						lClient.Connect(IPAddress.Loopback, TcpPort);
						return;
					}
					catch (SocketException)
					{
					}
				}
				Thread.Sleep(250);
			}
		}

		private string Output
		{
			// The output events arrive on other threads, so reads and appends share a lock on the
			// builder.
			get { lock (mOutput) return mOutput.ToString(); }
		}

		private void OnOutput(object aSender, DataReceivedEventArgs aArgs)
		{
			// Data is null once the stream has ended.
			if (aArgs.Data != null)
				lock (mOutput) mOutput.AppendLine(aArgs.Data);
		}

		#endregion
	}

	/// <summary>The tests that share one <see cref="TestServer"/>.</summary>
	[CollectionDefinition(TestServer.Collection)]
	public class TestServerCollection : ICollectionFixture<TestServer>
	{
	}
}
