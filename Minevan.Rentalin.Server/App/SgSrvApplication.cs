/*
 * Provides the server application's shared instance and its managers, plus the bases for the
 * Windows service and installer that host it. The constructor reads the log settings, creates the
 * file log, writes configuration to the registry and arms a one-shot timer. InitManagers then runs
 * on a timer thread. It retries the database test every 30 seconds until it succeeds, and only
 * then creates the main model, action controller, license, info provider, schedule, update-file
 * list, indexers, update manager and communication manager, in that order. Until that finishes,
 * the manager properties return null. Stopping the service closes the indexers, and the edition is
 * found by reflection over an edition assembly and cached.
 */
using System;
using System.IO;
using Minevan.Core.App;
using Minevan.Core.Actions;
using Minevan.Core.Data;
using Minevan.Rentalin.Server.Actions;
using Minevan.Rentalin.Server.Managers;
using Minevan.Rentalin.Server.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using System.Diagnostics;
using System.Reflection;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Collections;
using Minevan.Rentalin.Common.Tools;
using System.Threading;
using System.Configuration.Install;
using System.ComponentModel;


namespace Minevan.Rentalin.Server.App
{
	/// <summary>
	/// Abstract base: the concrete server supplies Name and the remaining DxApplication members,
	/// and the static Application property casts the base's shared instance to this type.
	/// </summary>
	public abstract class SgSrvApplication:DxApplication
	{
		private IDxConfigurationReader mConfigurationReader;
		private DxLog mLog;
		private SgSrvActionController mActionController;
		private SgSrvCommunicationManager mCommunicationManager;
		private SgSrvUpdateManager mUpdateManager;
		private SgSrvDatabaseManager mDatabaseManager;
		private SgSrvScheduleManager mScheduleManager;
		private SgSrvCubesIndexBuilder mCubesIndexBuilder;
		private SgSrvModelsIndexBuilder mModelsIndexBuilder;
		private SgSrvCubesDataIndexBuilder mCubesDataIndexBuilder;
		private SgSrvLicenseManager mLicenseManager;
        private SgSrvInfoProviderServerManager mInfoProviderServerManager;
		
		private SgSrvMainModel mMainModel;
		private Timer mInitializeTimer;

		/// <summary>
		/// Exceptions here go to ProcessException, which falls back to the Windows event log while
		/// mLog is still null, e.g. when LogLevel is missing or not an integer.
		/// </summary>
		public SgSrvApplication()
		{
			try
			{
				mConfigurationReader = new DxDotNetConfigurationReader();
				string lsnPath = mConfigurationReader["LogPath"];
				// LogLevel is stored in the configuration as the integer value of a DxLogLevel.
				DxLogLevel lLogLevel = (DxLogLevel) int.Parse(mConfigurationReader["LogLevel"]);
				mLog = new DxFileLog(lsnPath,Name, lLogLevel);
                // A due time of 500 ms with period 0 fires InitManagers once on a thread-pool
                // thread, so the constructor returns before the database is contacted.
                mInitializeTimer = new Timer(new TimerCallback(InitManagers), null, 500, 0);

                regKeyMinevan();
				// Derives the folder above the log folder, e.g. C:\srv\log becomes C:\srv\, and
				// deletes the console server executable there if it is present.
				string lRutaServConfig = lsnPath.Replace("\\log", "\\");
				if (File.Exists(lRutaServConfig + "Minevan.ConsoleServer.exe"))
				{
					File.Delete(lRutaServConfig + "Minevan.ConsoleServer.exe");
				}
			}
			catch(Exception e)
			{
				ProcessException(null, e);
			}
		}

		/// <summary>
		/// Re-arms itself: on a failed connection test it replaces mInitializeTimer with a new
		/// one-shot 30000 ms timer and returns, leaving every other manager null; an error while
		/// creating the managers is logged and not retried.
		/// </summary>
		protected void InitManagers(Object aVoid)
		{
            try
            {
                mLog.Write(this, "Testing connection to the database", DxLogLevel.Info);
                mDatabaseManager = new SgSrvDatabaseManager();
                mDatabaseManager.TestConnection();
                mLog.Write(this, "Connection successfully ", DxLogLevel.Info);
            }
            catch (Exception ex)
            {
                mLog.Write(this, "Failed to connect to database, will try to reconnect in 30 seconds. " + ex.Message, DxLogLevel.Info);
                mInitializeTimer = new Timer(new TimerCallback(InitManagers), null, 30000, 0);
                return;
            }

			#region Managers por defecto

            try
            {
                // Created first, because the action handlers reach their model managers through
                // SrvMainModel.
                mMainModel = new SgSrvMainModel();
                mActionController = new SgSrvActionController();
                mLicenseManager = new SgSrvLicenseManager();
                mInfoProviderServerManager = new SgSrvInfoProviderServerManager();
                mScheduleManager = new SgSrvScheduleManager();
                // Rebuilds the list of update files before the indexers and the update manager are
                // created.
                FillUpdateFile();
                #region Creación de los Indexers
                mCubesIndexBuilder = new SgSrvCubesIndexBuilder();
                mCubesDataIndexBuilder = new SgSrvCubesDataIndexBuilder();
                mModelsIndexBuilder = new SgSrvModelsIndexBuilder();
                #endregion
                mUpdateManager = new SgSrvUpdateManager();
                // Requests are taken once every manager they reach exists.
                mCommunicationManager = new SgSrvCommunicationManager();
            }
            catch (Exception exc)
            {
                mLog.Write(this, "Errors on inizialization\n" + exc, DxLogLevel.Error);
                return;
            }

            mLog.Write(this, "Managers initialized successfully", DxLogLevel.Debug);

			#endregion
        }

		public SgSrvModelsIndexBuilder ModelsIndexBuilder
		{
			get
			{
				return mModelsIndexBuilder;
			}
		}

		public SgSrvCubesIndexBuilder CubesIndexBuilder
		{
			get
			{
				return mCubesIndexBuilder;
			}
		}

        public SgSrvCubesDataIndexBuilder CubesDataIndexBuilder
        {
            get
            {
                return mCubesDataIndexBuilder;
            }
        }

		/// <summary>
		/// Model Manager del servidor.
		/// </summary>
		public SgSrvMainModel SrvMainModel
		{
			get
			{
				return mMainModel;
			}
		}

		/// <summary>
		/// Singleton de este objeto (no es un singleton común, mirar en la base)
		/// </summary>
		public static new SgSrvApplication Application
		{
			get
			{
			    return (SgSrvApplication) mApplication;
			}
		}

		#region DxApp Members
		/// <summary>
		/// Modelo principal de la aplicación.
		/// </summary>
		public override DxModel MainModel
		{
			get
			{
				return mMainModel;
			}
		}

		public override Minevan.Core.App.IDxConfigurationReader ConfigurationReader
		{
			get
			{
				return mConfigurationReader;
			}
		}

		public override DxLog Log
		{
			get
			{
				return mLog;
			}
		}

		public override string Version
		{
			get
			{
				return "2.0.0";
			}
		}

		public override Minevan.Core.Actions.DxActionController ActionController
		{
			get
			{
				return mActionController;
			}
		}

		/// <summary>
		/// Este manager es el manager de comunicaciones, que hace que en el server, se asocie con las conexiones, las credenciales del usuario que se conectó.
		/// </summary>
		public SgSrvCommunicationManager CommunicationManager
		{
			get
			{
				return mCommunicationManager;
			}
		}

		public SgSrvUpdateManager UpdateManager
		{
			get
			{
				return mUpdateManager;
			}
		}

		public SgSrvDatabaseManager DatabaseManager
		{
			get
			{
				return mDatabaseManager;
			}
		}

		public SgSrvLicenseManager LicenseManager
		{
			get
			{
				return mLicenseManager;
			}
		}

        public SgSrvInfoProviderServerManager InfoProviderServerManager
        {
            get
            {
                return mInfoProviderServerManager;
            }
        }

		public override bool Exit()
		{
			return true;
		}

		/// <summary>
		/// Writes to the file log when it exists; before the constructor has created mLog, the
		/// exception goes to the Windows event log instead.
		/// </summary>
		public override void ProcessException(object aContainerForm, Exception aException)
		{

            if(mLog==null)
            {
                WriteIntoEventViewer(("Exception found: " + aException));
            }
            else
            {
                mLog.Write(this, "Exception found:\n" + aException, DxLogLevel.Error);
            }
		}

        /// <summary>
        /// Writes an error entry with event ID 1000 under a fixed source name, then closes the log
        /// handle.
        /// </summary>
        protected void WriteIntoEventViewer(string aException)
        {
            EventLog log = new EventLog();
            log.Source = "Minevan.Rentalin.Server.SgSrvApplication";
            log.WriteEntry(aException, EventLogEntryType.Error, 1000);
            log.Close();
        }

		#endregion
        /// <summary>
        /// Builds the key from the first two dot-separated parts of Name, the first upper-cased and
        /// the second lower-cased, e.g. "Abc.Def" gives Software\ABC\def\ServerConfig under HKLM.
        /// It stores LogPath, stores CubesDir as CubePath, and sets a Success flag, then reads the
        /// flag back and returns true only if it reads "TRUE".
        /// </summary>
        private bool regKeyMinevan()
        {
            string[] lName = Name.Split('.');

            string lRegistryPath = "Software\\" + lName[0].ToString().ToUpper() + "\\" + lName[1].ToString().ToLower() + "\\" + "ServerConfig";
            RegistryKey key = Registry.LocalMachine;

            key = key.CreateSubKey(lRegistryPath);
            string lsnLogPath = mConfigurationReader["LogPath"];
            string lsnCubesDir = mConfigurationReader["CubesDir"];
            
            key.SetValue("LogPath", lsnLogPath);
            key.SetValue("CubePath", lsnCubesDir);
            key.SetValue("Success", "TRUE");
            key.Close();

            RegistryKey ldka = Registry.LocalMachine;
            ldka = ldka.OpenSubKey(lRegistryPath);
            object ldks = ldka.GetValue("Success");
            ldka.Close();
            if ((string)ldks == "TRUE")
            {
                return true;
            }
            else
            {
                return false;
            }
          
        }

        /// <summary>
        /// One try block covers all three Exit calls, so an exception from one of them, such as a
        /// null indexer when InitManagers never finished, skips the later calls and is logged.
        /// </summary>
        public void Close()
        {
            Minevan.Core.App.DxApplication.Application.Log.Write(this, "Close metthod", DxLogLevel.Debug);
            try
            {
                CubesIndexBuilder.Exit();
                ModelsIndexBuilder.Exit();
                CubesDataIndexBuilder.Exit();
            }
            catch (Exception e)
            {
                Minevan.Core.App.DxApplication.Application.Log.Write(this, "Exception when exiting Indexers:\n" + e, DxLogLevel.Error);
            }
            Minevan.Core.App.DxApplication.Application.Log.Write(this, "Close finishing", DxLogLevel.Debug);
        }


        private SgEdition mEdition = default(SgEdition);
        bool editionFlag = false;
        /// <summary>
        /// Computed on first read and then cached, including a None result; editionFlag, not the
        /// value itself, marks that the lookup has run.
        /// </summary>
        public SgEdition Edition
        {
            get
            {
                if (!this.editionFlag)
                {
                    mEdition = GetEdition();
                    editionFlag = true;
                }
                
                return mEdition;
            }
        }

        /// <summary>
        /// Looks for the edition assemblies in the current working directory in a fixed order
        /// (plain, then Pro, then Lite) and uses the first one found; when none exists it returns
        /// None.
        /// </summary>
        private SgEdition GetEdition()
        {
            SgEdition lEdition = SgEdition.None;
            string edition = "";

            if (System.IO.File.Exists("Minevan.Edition.dll"))
            {
                edition = "Minevan.Edition.dll";
            }
            else if (System.IO.File.Exists("Minevan.Edition.Pro.dll"))
            {
                edition = "Minevan.Edition.Pro.dll";
            }
            else if (System.IO.File.Exists("Minevan.Edition.Lite.dll"))
            {
                edition = "Minevan.Edition.Lite.dll";
            }

            if (edition == "")
            {
                return SgEdition.None;
            }

            // Loads the assembly by full path, creates an instance of Minevan.DxEdition, then
            // calls its public static GetEdition and casts the result to SgEdition.
            Assembly lAssembly = Assembly.LoadFile(System.IO.Path.GetFullPath(edition));
            Type lType = lAssembly.GetType("Minevan.DxEdition");
            System.Activator.CreateInstance(lType);
            lEdition = (SgEdition)lType.InvokeMember("GetEdition", BindingFlags.InvokeMethod |
                         BindingFlags.Public | BindingFlags.Static, null, null, null);


            return lEdition;
        }


        /// <summary>
        /// Runs under UpdateFilesLock, so clearing and refilling the list happens as one step for
        /// any other code holding that lock.
        /// </summary>
        public void FillUpdateFile()
        {
            lock (SgSrvUpdateFilesModelManager.UpdateFilesLock)
            {
                IList lModels = Common.Data.SgMainModel.MainModel.UpdateFilesModelManager.GetModels();
                ArrayList lArray = new ArrayList(lModels==null?0:lModels.Count);
                if (lModels!= null)
                {
                    // The IDs are copied first and removed afterwards, so the list being
                    // enumerated is not changed during the loop.
                    foreach (SgModelUpdateFile modelo in lModels)
                    {
                        lArray.Add(modelo.ID);
                    }
                    foreach (int id in lArray)
                    {
                        Common.Data.SgMainModel.MainModel.UpdateFilesModelManager.RemoveModel(id);
                    }
                }

                string lCubesDir = Application.ConfigurationReader["CubesDir"];
                lCubesDir = lCubesDir.Replace("cubes", "updatefiles");
                lCubesDir = lCubesDir.Replace("Cubes", "updatefiles");
                if (!Directory.Exists(lCubesDir))
                {
                    Directory.CreateDirectory(lCubesDir);
                }
                // Files get IDs 1, 2, 3 and so on, in the order Directory.GetFiles returns them.
                int i = 1;
                foreach (string path in Directory.GetFiles(lCubesDir))
                {
                    SgModelUpdateFile lModelFile = new SgModelUpdateFile(i);
                    // Name falls back from the version resource's original file name to the plain
                    // file name, and Version falls back from the file version to a CRC of the
                    // file, so files without version info still get both.
                    lModelFile.Name = FileVersionInfo.GetVersionInfo(path).OriginalFilename;
                    if (string.IsNullOrEmpty(lModelFile.Name))
                    {
                        lModelFile.Name = System.IO.Path.GetFileName(path);
                    }
                    lModelFile.Version = FileVersionInfo.GetVersionInfo(path).FileVersion;
                    if (string.IsNullOrEmpty(lModelFile.Version) || lModelFile.Version.Trim() == "")
                    {
                        lModelFile.Version = SgCRCReader.GetCRC(path);
                    }
                    lModelFile.PathFile = path;
                    Common.Data.SgMainModel.MainModel.UpdateFilesModelManager.AddModel(lModelFile);
                    i++;
                }
            }

            // Logs the number of update files after the lock is released.
            Application.Log.Write(this, "archivos LUCAS " + Common.Data.SgMainModel.MainModel.UpdateFilesModelManager.GetModels().Count, DxLogLevel.Debug);
        }

	}


    /// <summary>
    /// RunInstaller lets the installation tools pick up the concrete subclass of this installer.
    /// </summary>
    [RunInstaller(true)]
    public abstract class SgServiceInstaller : Installer
    {
        
        public abstract string NewServiceName
        {
            get;
        }

        private ServiceInstaller serviceInstaller;
        private ServiceProcessInstaller processInstaller;

        /// <summary>
        /// NewServiceName is read inside this base constructor, so an override runs before the
        /// subclass constructor body and must not rely on fields set there; dots become spaces, as
        /// in SgSrvService.
        /// </summary>
        public SgServiceInstaller()
        {
            // Instantiate installers for process and services.
            processInstaller = new ServiceProcessInstaller();
            processInstaller.Account = ServiceAccount.LocalSystem;


            serviceInstaller = new ServiceInstaller();
            // The services run under the system account.
            processInstaller.Account = ServiceAccount.LocalSystem;
            // The services are started manually.
            serviceInstaller.StartType = ServiceStartMode.Manual;

            // ServiceName must equal those on ServiceBase derived classes.            
            serviceInstaller.ServiceName = NewServiceName.Replace(".", " ");

            // Add installers to collection. Order is not important.
            Installers.Add(serviceInstaller);
            Installers.Add(processInstaller);
        }
    }


    public abstract class SgSrvService : DxService
    {
        /// <summary>
        /// The service name is the application name with dots replaced by spaces, which matches the
        /// installer's ServiceName; pause/continue and stop are both allowed.
        /// </summary>
        public SgSrvService(SgSrvApplication aApplication)
            : base(aApplication)
        {
            base.ServiceName = aApplication.Name.Replace(".", " ");
            base.CanPauseAndContinue = true;
            base.CanStop = true;
        }


        protected override void OnStart(string[] aArgs)
        {
            base.OnStart(aArgs);
        }

        /// <summary>
        /// Closes the indexers through the application before the base stop handling runs.
        /// </summary>
        protected override void OnStop()
        {
            SgSrvApplication.Application.Close();

            base.OnStop();
        }
    }
}
