/*
 * Starts and runs the rich client: the constructor checks Office Web Components, sets up
 * configuration, settings and a file log, clears cube files queued for deletion, shows a splash
 * form and runs the main-model initialising action. Online, it then asks the server for the
 * edition and downloads update files before it builds the main form and enters the Windows Forms
 * message loop. Exceptions in the main start-up steps, and those that callers pass in later, go to
 * ProcessException, which logs them, records them on the server as a history model and shows a
 * Spanish message. Exit notifies the server and writes the serialized main model under DataPath.
 * Cube files to remove are kept as encrypted lines in a list file that AddCubeForDeletionOnInit
 * appends to and the next start-up consumes, per-user tree view states are kept in TreeStates.xml,
 * and static properties probe the disk once for the installed MSOLAP provider.
 */
using System;
using System.Net.Sockets;
using System.Runtime.Remoting;

using Minevan.Core.App;
using Minevan.Core.Actions;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.Actions;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.Helpers;
using Minevan.Rentalin.Client.Managers;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Common.Actions;

using System.Windows.Forms;
using System.Text;
using System.Xml;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Minevan.Core.ReportComponents;
using Minevan.Rentalin.Client.UI.Controls;
using System.ComponentModel;

namespace Minevan.Rentalin.Client.App
{
    /// <summary>
    /// Aplication class for RENTALIN client
    /// </summary>
    public abstract class SgClApplication : DxApplication
    {
        /// <summary>application edition</summary>
        protected SgEdition mEdition;
        /// <summary>application configuration file</summary>
        protected IDxConfigurationReader mConfigurationReader;
        /// <summary>application log manager</summary>
        protected DxLog mLog;
        /// <summary>application settings manager</summary>
        protected DxSettingsManager mSettingsManager;
        /// <summary>application actions controller</summary>
        protected SgClActionController mActionController;
        /// <summary>application communication manager</summary>
        protected SgClCommunicationManager mCommunicationManager;
        /// <summary>Update file manager</summary>
        protected SgClUpdateManager mUpdateManager;
        /// <summary>Cube searcher</summary>
        protected SgClCubeSearcher mCubeSearcher;
        /// <summary>Cube dimension searcher</summary>
        protected SgClCubeDimensionSearcher mCubeDimensionSearcher;
        /// <summary>Model file manager</summary>
        protected SgClModelSearcher mModelSearcher;
        /// <summary>application main model</summary>
        protected SgClMainModel mMainModel;
        /// <summary>application session model</summary>
        protected SgSessionModel mSessionModel;
        /// <summary>Aplication Main Form</summary>
        protected SgClMainForm mMainForm;
        /// <summary>Xml instantiator</summary>
        protected SgClXmlInstantiator mInstantiator;
        /// <summary>User configuration manager</summary>
        protected SgClUserConfigurationManager mUserConfigurationManager;
        /// <summary>Model UI tools</summary>
        protected SgClModelUITools mModelUITools;
        /// <summary>Block download manager</summary>
        private SgClBlockDownloadManager mBlockDownloadManager = null;
        /// <summary>Splash form</summary>
        public SgClSplashForm SplashForm;

        /// <summary>Working offline flag</summary>
        private bool mWorkingOffline;
        /// <summary>Flags if connection was lost in user request and application should not recover automatically</summary>
        private bool mConnectionLost;

        /// <summary>
        /// application constructor
        /// </summary>
        public SgClApplication()
        {
            // mConnectionLost is only stored here and read or written through the ConnectionLost
            // property in this class.
            this.mConnectionLost = false;
            // WorkingOffline starts false. ProcessKnownException sets it on network errors, and
            // the start-up below skips the edition request, the update check and the expiration
            // message while it is true.
            this.mWorkingOffline = false;
            //minevan configuration file reader
            this.mConfigurationReader = new DxDotNetConfigurationReader();
            // Settings are filled as start-up goes on: OWCVersion from the pivot table check just
            // below, and Minevan from the configuration flag further down.
            this.mSettingsManager = new DxSettingsManager();

            //verificando que se pueda iniciar OWC en esta maquina
            try
            {
                //guardando version de owc
                this.mSettingsManager["OWCVersion"] = DxAPivotTable.GetVersion().ToString();
            }
            catch (Exception)
            {
                // If the Office Web Components version cannot be read, the constructor stops here.
                // The log, models and forms are never created and no message loop is started.
                MessageBox.Show("No se pudo iniciar los Office Web Components",
                    "Error de inicialización", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // si vamos por minevan
            bool esajedx = false;
            try
            {
                // Removes the SAGEF folder under the user's local application data, with all its
                // contents, on each start. Any failure, such as a locked file, is ignored and
                // start-up goes on.
                string str;
                str = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                str = str + @"\SAGEF";
                if (Directory.Exists(str))
                {
                    Directory.Delete(str, true);
                }
            }
            catch (Exception) { }

            try
            {
                string isdx;
                // The Minevan configuration value must parse as a Boolean ("true" or "false" in
                // any case), and it is stored lower-cased, so "True" becomes "true". A missing or
                // unparsable value throws inside the try, and the setting falls back to "false".
                isdx = this.mConfigurationReader["Minevan"];
                esajedx = Boolean.Parse(isdx);
                this.mSettingsManager["Minevan"] = esajedx.ToString().ToLower();
            }
            catch (Exception)
            {
                this.mSettingsManager["Minevan"] = "false";
            }

            //application logging
            this.mLog = new DxFileLog(
                this.mConfigurationReader["LogPath"],
                this.Name,
                (DxLogLevel)Int32.Parse(this.mConfigurationReader["LogLevel"]));

            // The log was built from LogPath, the application Name and LogLevel, which is parsed
            // as an integer and cast to DxLogLevel. That parse sits outside any try, so a missing
            // or non-numeric LogLevel throws out of the constructor. The two writes below also
            // check that the log works: if either throws, a message is shown and start-up stops.
            try
            {
                //starting log
                this.Log.Write(this, string.Format("{0} application started", this.Name), DxLogLevel.Informational);

                //escribiendo version de owc usada
                this.Log.Write(this, "Using OWC" + this.mSettingsManager["OWCVersion"], DxLogLevel.Informational);
            }
            catch (Exception)
            {
                MessageBox.Show("No se pudo escribir en el log",
                    "Error de inicialización", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Cube files queued by AddCubeForDeletionOnInit in an earlier run are removed now,
            // before any model or form can open them. The list file itself is deleted afterwards.
            this.DeleteCubeFiles();

            IDxAction Action;
            IDxAction Action1;
            try
            {
                //showing splash form
                this.SplashForm = this.GetSplashForm();
                // GetSplashForm comes from the subclass and must return a form, because Show is
                // called on it directly. DoEvents then lets the splash paint before the slower
                // loading below.
                this.SplashForm.Show();

                //  persistencia inicial
                System.Windows.Forms.Application.DoEvents();
                // The user configuration file is loaded from DataPath before the controllers are
                // created. The per-user settings are read later by LoadUserSettings, after the
                // first form has been shown.
                this.mUserConfigurationManager =
                    new SgClUserConfigurationManager(this.mConfigurationReader["DataPath"]);
                this.mUserConfigurationManager.LoadConfigFile();

                //creando cube searcher
                this.mCubeSearcher =
                    new SgClCubeSearcher();
                //creando cube dimension searcher
                this.mCubeDimensionSearcher =
                    new SgClCubeDimensionSearcher();

                //  instantiating action controller
                this.mActionController =
                    new SgClActionController();

                //  instantiating communication manager
                this.mCommunicationManager = new SgClCommunicationManager();

                //  instantiating update manager
                this.mUpdateManager = new SgClUpdateManager();

                //  executing data model initializing action
                Action = this.mActionController.GetActionByName(SgActionName.InitializeMainModel);
                // The main-model initialising action must run before SgClMainModel.GetInstance is
                // read below, and before InitUpdateFile, which enumerates that model's update
                // files. It runs with this application as sender and no argument.
                Action.Execute(this, null);

                //acciones que dependen de los params del servidor
                //  instatiating main model
                this.mMainModel =
                    SgClMainModel.GetInstance();
                //  instatiating xml instantiator
                this.mInstantiator =
                    new SgClXmlInstantiator();
                // The block download manager is created for both online and offline starts and is
                // exposed through BlockDownloadManager.
                this.mBlockDownloadManager = new SgClBlockDownloadManager();
                // Online only: the edition is the root element name of the server's reply to
                // ApplicationGetEdition, parsed as an SgEdition member name. A root named Minevan
                // gives SgEdition.Minevan, and a name not in the enum throws into the outer catch.
                // Offline, mEdition keeps the enum's default value.
                if (!Application.WorkingOffline)
                {
                    //  the edition is the server's
                    this.mEdition = (SgEdition)Enum.Parse(typeof(SgEdition),
                        this.mCommunicationManager.ExecuteAction(SgActionName.ApplicationGetEdition, null, false).DocumentElement.Name);
                    // InitUpdateFile returns true when it has launched the external updater, and
                    // the client then exits. mMainForm is not assigned yet at this point. So when
                    // the static Application is this instance, Exit stops the update manager and
                    // returns at its main-form check, without contacting the server or saving the
                    // model.
                    if (this.InitUpdateFile())
                    {
                        this.Exit();
                        return;
                    }
                }

                //  instantiating Main Form
                this.mMainForm = this.GetMainForm();

                //instanciando ModelUITools
                this.mModelUITools = new SgClModelUITools();
                // instantiating model manipulator
                this.mModelSearcher = new SgClModelSearcher(false, false);

                // The fixed one-second pause keeps the splash form on screen before it is hidden.
                System.Threading.Thread.Sleep(1000);

                //  closing splash form
                this.SplashForm.Hide();

                //  setting first user visible form
                Action1 = this.mActionController.GetActionByName(SgActionName.ShowFirstForm);
                // ShowFirstForm decides whether the session goes on. A null result ends the
                // constructor without starting the update manager, loading user settings or
                // running the message loop.
                if (Action1.Execute(this, null) != null)
                {
                    // Failures in this block are only logged at Critical level, so the splash is
                    // still closed and the main form still runs.
                    try
                    {
                        //starting update manager thread
                        this.mUpdateManager.Start();
                        this.UserConfigurationManager.LoadUserSettings();

                        // The expiration notice from SgClExpirationHelper goes to the main status
                        // bar panel only when online.
                        if (!Application.WorkingOffline)
                        {
                            //colocando la notificacion de expiracion
                            this.mMainForm.StatusBar.MainPanel.SetText(SgClExpirationHelper.GetExpirationMessage());
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Log.Write(this, "Exception before Splash Close()\n" + ex.ToString(), DxLogLevel.Critical);
                    }

                    //closing splash form
                    this.SplashForm.Close();
                    // Application.Run blocks here until the main form closes, so constructing the
                    // application runs the whole user session.
                    this.SplashForm.Dispose();

                    //running message loop
                    System.Windows.Forms.Application.Run(this.mMainForm);
                }
            }
            catch (Exception ex2)
            {
                // Any exception from the start-up sequence, such as a bad edition name or a failed
                // server call, reaches ProcessException with mMainForm. That form is still null if
                // the failure came before GetMainForm. If the main model was never assigned,
                // ProcessException only logs.
                this.ProcessException(this.mMainForm, ex2);
            }
        }

        #region Methods

        #region Aplication core methods
        /// <summary>
        ///   Metodo para procesar excepciones generales
        ///   que se produzcan en la aplicacion.
        /// </summary>
        /// <param name="aContainerForm"> Formulario en el que se produjo la excepcion</param>
        /// <param name="aException"> Excepcion producida</param>
        public override void ProcessException(Object aContainerForm, Exception aException)
        {
            // The exception is always logged first. When mMainModel is null, as after an early
            // start-up failure, nothing else happens: no dialog and no history record.
            Log.Write(this, "The following exception has occurred: \n" + aException.ToString(), DxLogLevel.Critical);
            if (this.mMainModel == null)
            {
                return;
            }
            // aContainerForm is cast to DxForm, so callers must pass a DxForm or null. A disposed
            // form is replaced by null, so the message boxes below get no owner rather than a dead
            // one.
            DxForm mainForm = (DxForm)aContainerForm;
            if (mainForm != null)
            {
                if (mainForm.IsDisposed)
                {
                    mainForm = null;
                }
            }

            // SgClOfflineException only produces the disconnected-mode message. It is not recorded
            // on the server and never reaches ProcessKnownException.
            if (aException is SgClOfflineException)
            {
                MessageBox.Show(mainForm, "No puede ejecutar esta operación cuando se encuentra\nen modo desconectado.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Other exceptions are recorded as a new history model on the server. Its description
            // is the full exception text, and the creation and last-change stamps all come from
            // the same DateTime.Now, converted by SgDateTimeTools into integer date and time
            // values.
            SgHistoryModel History117 = new SgHistoryModel(0);
            DateTime Time = DateTime.Now;
            History117.Name = "Exception ocurred";
            History117.Description = "" + aException;
            try
            {
                // Reading the user ID throws when there is no session model yet, and the record is
                // then attributed to user 0.
                History117.CreationUserID = Application.SessionModel.UserID;
            }
            catch (Exception)
            {
                History117.CreationUserID = 0;
            }
            History117.CreationDate = SgDateTimeTools.ToIntDate(Time);
            History117.CreationTime = SgDateTimeTools.ToIntTime(Time);
            History117.LastChangeDate = SgDateTimeTools.ToIntDate(Time);
            History117.LastChangeTime = SgDateTimeTools.ToIntTime(Time);

            try
            {
                // Sending the record must not hide the original error, so any failure here, such
                // as a lost connection, is swallowed and handling goes on to the dialogs.
                Application.CommunicationManager.ExecuteAction(SgActionName.NewModel, History117, false);
            }
            catch (Exception)
            {
            }

            // Exceptions that ProcessKnownException does not recognise get a generic message
            // naming the application, with ".Console" removed from Application.Name. For example,
            // a name ending in "Rentalin.Console" is shown ending in "Rentalin".
            bool processed = this.ProcessKnownException(mainForm, aException);
            if (!processed)
            {
                MessageBox.Show(mainForm, "Se ha producido un error en " + Application.Name.Replace(".Console", "") + " que no pudo ser procesado.\nContáctese con Minevan para recibir soporte técnico", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); ;
            }
        }

        /// <summary>
        /// Handles exception considered well-known
        /// </summary>
        /// <param name="aContainerForm">Container of the exception</param>
        /// <param name="aException">Exception</param>
        /// <returns>True if exception was handled, False if not</returns>
        protected bool ProcessKnownException(DxForm aContainerForm, Exception aException)
        {
            // The two checks are independent and each shows its own Spanish message. The result
            // tells ProcessException whether it still has to show the generic one.
            bool processed = false;
            if (aException is System.NotImplementedException)
            {
                MessageBox.Show(aContainerForm, "Funcionalidad aún no implementada.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                processed = true;
            }
            
            // Socket and remoting errors are treated as a lost server connection. The application
            // is marked offline before the Exit action runs, and this class's Exit reads that flag
            // to skip its server call and the model file. The user is told to restart in offline
            // mode.
            if (aException is System.Net.Sockets.SocketException
                || aException is System.Runtime.Remoting.RemotingException)
            {
                MessageBox.Show(aContainerForm, "Se ha producido un error en la red.\nSe perdió la conexión con el servidor.\nReinicie e intente en modo fuera de línea.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.WorkingOffline = true;
                this.ActionController.GetActionByName(SgActionName.Exit).Execute(this,this);
                processed = true;
            }
            return processed;
        }

        /// <summary>
        /// Exits the RENTALIN Application
        /// </summary>
        public override bool Exit()
        {
            // Exit always returns true. The update manager is stopped first, so it is stopped even
            // when Exit returns early because there is no application or main form yet.
            Log.Write(this, "Exiting from Minevan Rentalin Client application", DxLogLevel.Informational);

            this.UpdateManager.Stop();

            if (Application == null)
            {
                return true;
            }

            if (Application.MainForm == null)
            {
                return true;
            }

            // An open cube download form is closed before the server is told the session ends.
            // Created skips a form whose window was never created.
            if (Application.MainForm.CubeDownloadForm != null
                && Application.MainForm.CubeDownloadForm.Created)
            {
                Application.MainForm.CubeDownloadForm.Close();
            }

            // When online, the server gets the Exit action. A failure is logged as Critical and
            // does not stop the shutdown.
            if (!this.WorkingOffline)
            {
                try
                {
                    this.CommunicationManager.ExecuteAction(SgActionName.Exit, null, false);
                }
                catch (Exception)
                {
                    this.Log.Write(this, "Communication to the server is lost couldn't sent Action when exiting the application",
                    DxLogLevel.Critical);
                }
            }

            Log.Write(this, "Writing data to xml file", DxLogLevel.Informational);
            this.mUpdateManager.Stop();
            // The main model is serialized into a fresh XmlDocument. When there is no model, Exit
            // ends here and writes nothing.
            XmlDocument xmlDocument = new XmlDocument();

            //serializing document
            if (this.mMainModel == null)
            {
                Log.Write(this, "There is no Data model in memory", DxLogLevel.Informational);
                return true;
            }
            this.mMainModel.Serialize(xmlDocument);

            //saving document
            if (!this.WorkingOffline)
            {
                // Only an online session writes the model to DataPath\MinevanRentalin.xml,
                // replacing that file, as indented UTF-8 with a standalone declaration. Offline,
                // the serialized document is discarded, so a file written by an earlier online
                // session is left as it was.
                XmlTextWriter writer =
                    new XmlTextWriter(
                    Application.ConfigurationReader["DataPath"] + @"\MinevanRentalin.xml",
                    System.Text.Encoding.UTF8);
                writer.Formatting = System.Xml.Formatting.Indented;

                writer.WriteStartDocument(true);
                xmlDocument.WriteTo(writer);
                writer.Close();

                Log.Write(this, "Data model xml file written successfully", DxLogLevel.Informational);
            }

            return true;
        }

        #endregion

        #region Cubelist
        /// <summary>
        /// Add cube to Cube list, cube must be deleted in init.
        /// Note: if file does not exists it creates it
        /// </summary> 
        /// <param name="aPath">Cube path to be deleted</param>
        public void AddCubeForDeletionOnInit(String aPath)
        {
            #region chequea mCubeListFile
            // mCubeListFile starts as the empty string. Whichever of this method or
            // DeleteCubeFiles runs first resolves it to DataPath\cubefilelist.txt, and both use
            // the same rule.
            if (this.mCubeListFile == null)
            {
                this.mCubeListFile = this.mConfigurationReader["DataPath"] + @"\cubefilelist.txt";
            }
            if (this.mCubeListFile == "")
            {
                this.mCubeListFile = this.mConfigurationReader["DataPath"] + @"\cubefilelist.txt";
            }
            #endregion

            String line = null;
            ArrayList temp = new ArrayList();
            // Existing entries are read as Unicode text, one path per line. Each non-blank line is
            // trimmed and decrypted. If decryption throws or returns null, the trimmed line is
            // kept as it is, so a plain-text path still counts.
            if (File.Exists(this.mCubeListFile))
            {
                StreamReader reader = new StreamReader(this.mCubeListFile, Encoding.Unicode);
                while ((line = reader.ReadLine()) != null)
                {
                    String entry = line.Trim();
                    if (entry != "")
                    {
                        try
                        {
                            String decrypted = SgCryptographyTools.DecryptText(entry);
                            if (decrypted != null)
                            {
                                entry = decrypted.Trim();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // If the path is already listed (exact, case-sensitive string equality after
                    // decryption), the method ends without rewriting the file. Adding the same
                    // path twice therefore leaves one entry.
                    if (entry.Equals(aPath))
                    {
                        reader.Close();
                        return;
                    }
                    if (entry != "")
                    {
                        temp.Add(entry);
                    }
                }
                reader.Close();
            }
            // The whole file is rewritten with the kept entries plus the new path, each encrypted
            // by SgCryptographyTools.EncryptText on its own Unicode line. Blank paths are dropped,
            // so an empty aPath adds nothing.
            temp.Add(aPath);
            StreamWriter writer = new StreamWriter(this.mCubeListFile, false, Encoding.Unicode);
            foreach (String path in temp)
            {
                if (path.Trim() != "")
                {
                    writer.WriteLine(SgCryptographyTools.EncryptText(path));
                }
            }
            writer.Close();
        }

        /// <summary>
        /// Delete cubes agregated to cube list, empty cube list file and delete it.
        /// </summary>
        private void DeleteCubeFiles()
        {
            #region chequea mCubeListFile
            // Runs in the constructor before any cube can be opened, with the same lazy path rule
            // as AddCubeForDeletionOnInit.
            if (this.mCubeListFile == null)
            {
                this.mCubeListFile = this.mConfigurationReader["DataPath"] + @"\cubefilelist.txt";
            }
            if (this.mCubeListFile == "")
            {
                this.mCubeListFile = this.mConfigurationReader["DataPath"] + @"\cubefilelist.txt";
            }
            #endregion

            // Each non-blank line is decrypted, falling back to the trimmed raw text if decryption
            // throws. Each named file that exists is deleted, and a failed delete is logged as a
            // Warning so the rest of the list is still processed. The list file is deleted after
            // the loop, so paths that could not be deleted are not tried again on the next start.
            if (File.Exists(this.mCubeListFile))
            {
                StreamReader reader = new StreamReader(this.mCubeListFile, Encoding.Unicode);
                String line = null;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim() != "")
                    {
                        String path = "";
                        try
                        {
                            path = SgCryptographyTools.DecryptText(line.Trim());
                        }
                        catch (Exception)
                        {
                            path = line.Trim();
                        }
                        try
                        {
                            // If decryption returned null, File.Exists(null) is false and the
                            // entry is skipped.
                            if (File.Exists(path))
                            {
                                File.Delete(path);
                            }
                        }
                        catch (Exception exc)
                        {
                            this.Log.Write(this, "Cube file couldn't be deleted: " + path + "\nError: " + exc, DxLogLevel.Warning);
                        }
                    }
                }
                reader.Close();
                File.Delete(this.mCubeListFile);
            }
        }
        #endregion


        #region UI Management
        #region Application properties and fields

        #region Application
        /// <summary>application edition</summary>
        public SgEdition Edition
        {
            // Online, this is the edition the server reported during start-up. Offline, it keeps
            // the enum's default value.
            get
            {
                return this.mEdition;
            }
        }

        /// <summary>
        /// Returns Model Searcher
        /// </summary>
        public SgClModelSearcher ModelSearcher
        {
            get
            {
                return this.mModelSearcher;
            }
        }

        #region Report Save flag

        /// <summary>Cancel report saving flag</summary>
        protected bool mCancelReportSaving = false;

        /// <summary>Cancel report saving flag</summary>
        public bool CancelReportSaving
        {
            get
            {
                return this.mCancelReportSaving;
            }
            set
            {
                this.mCancelReportSaving = value;
            }
        }
        #endregion

        #endregion

        #region DxApplication
        /// <summary>Application configuration reader</summary>
        public override IDxConfigurationReader ConfigurationReader
        {
            get
            {
                return this.mConfigurationReader;
            }
        }

        /// <summary>Application action controller</summary>
        public override DxActionController ActionController
        {
            get
            {
                return this.mActionController;
            }
        }

        /// <summary>Application log</summary>
        public override DxLog Log
        {
            get
            {
                return this.mLog;
            }
        }

        /// <summary>Application version</summary>
        public override String Version
        {
            get
            {
                // The version is a fixed string, not read from the assembly.
                return "2.0.0";
            }
        }

        /// <summary>Application main model</summary>
        public override DxModel MainModel
        {
            get
            {
                return this.mMainModel;
            }
        }
        #endregion

        #region SgClApplication

        /// <summary>Aplication Main Form</summary>
        public SgClMainForm MainForm
        {
            get
            {
                return this.mMainForm;
            }
        }

        /// <summary>Application</summary>
        public static new SgClApplication Application
        {
            get
            {
                // Hides the base Application by casting the shared mApplication. If that instance
                // is not an SgClApplication, the cast throws InvalidCastException.
                return (SgClApplication)mApplication;
            }
        }

        /// <summary>Settings manager</summary>
        public DxSettingsManager SettingsManager
        {
            get
            {
                return this.mSettingsManager;
            }
        }

        /// <summary>Application session model</summary>
        public SgSessionModel SessionModel
        {
            get
            {
                return this.mSessionModel;
            }
            set
            {
                // InitUpdateFile sets this twice: to the server's reply while listing update
                // files, and afterwards to a new SgSessionModel(0).
                this.mSessionModel = value;
            }
        }

        /// <summary>Application communication manager</summary>
        public SgClCommunicationManager CommunicationManager
        {
            get
            {
                return this.mCommunicationManager;
            }
        }

        /// <summary>Update file manager</summary>
        public SgClUpdateManager UpdateManager
        {
            get
            {
                return this.mUpdateManager;
            }
        }

        /// <summary>Xml instantiator</summary>
        public SgClXmlInstantiator Instantiator
        {
            get
            {
                return this.mInstantiator;
            }
        }

        /// <summary>User configuration manager</summary>
        public SgClUserConfigurationManager UserConfigurationManager
        {
            get
            {
                return this.mUserConfigurationManager;
            }
        }

        /// <summary>CurrentUser</summary>
        public SgUserModel CurrentUser
        {
            get
            {
                // Looks the user up by the session's UserID in the static SgMainModel.MainModel.
                // This throws while mSessionModel is null.
                return (SgUserModel)SgMainModel.MainModel.UserModelManager.GetModelByID(this.mSessionModel.UserID);
            }
        }

        /// <summary>Block download manager</summary>
        public SgClBlockDownloadManager BlockDownloadManager
        {
            // Assigned in the constructor right after the main model is initialised. It is null
            // before that, or if start-up failed earlier.
            get { return mBlockDownloadManager; }
        }

        /// <summary>Working offline flag</summary>
        public bool WorkingOffline
        {
            get
            {
                return this.mWorkingOffline;
            }
            set
            {
                // Set by ProcessKnownException on network errors. Exit and the start-up sequence
                // read it to skip server calls and the model file.
                this.mWorkingOffline = value;
            }
        }

        /// <summary>Flags if connection was lost in user request and application should not recover automatically</summary>
        public bool ConnectionLost
        {
            get
            {
                return this.mConnectionLost;
            }
            set
            {
                this.mConnectionLost = value;
            }
        }

        /// <summary>Cube Searcher</summary>
        public SgClCubeSearcher CubeSearcher
        {
            // Both searchers are created early in the constructor, before the main-model action,
            // and this class does not replace them.
            get { return mCubeSearcher; }
        }

        /// <summary>Cube Dimension Searcher</summary>
        public SgClCubeDimensionSearcher CubeDimensionSearcher
        {
            get { return mCubeDimensionSearcher; }
        }
        /// <summary>Model UI tools</summary>
        public SgClModelUITools ModelUITools
        {
            get { return mModelUITools; }
        }
        #endregion

        #endregion
        /// <summary>Cube List File</summary>
        protected String mCubeListFile = "";
        #endregion
        
        #region Register methods and properties

        /// <summary>
        /// Returns the current register state
        /// </summary>
        /// <returns>Register state</returns>
        private SgRegisterRentalin.RegisterState ViewRegister()
        {
            // Delegates to the static SgRegisterRentalin.ViewRegister and returns its state
            // unchanged.
            return SgRegisterRentalin.ViewRegister();
        }

        #endregion

        #region TreeState manament

        /// <summary>
        /// Loads the report tree states from a file located in DataPath
        /// </summary>
        public void LoadReportTreeStates()
        {
            // Reads DataPath\TreeStates.xml, the file SaveReportTreeStates writes, and restores
            // only the states saved for the current session user. A missing file leaves the trees
            // as they are.
            string TreeStatesFileName = this.mConfigurationReader["DataPath"] + @"\TreeStates.xml";
            XmlDocument TreeStatesXMLDoc = new XmlDocument();
            XmlNode UserTreeStates = null;
            bool StateFound = false;
            if (File.Exists(TreeStatesFileName))
            {
                try
                {
                    TreeStatesXMLDoc.Load(TreeStatesFileName);

                    int Counter = 0;
                    // Only element children of the root named UserTreeStates are checked. The
                    // first whose UserID attribute equals the session UserID as text wins, so user
                    // 42 matches UserID="42". An element without a UserID attribute checked before
                    // the match throws; the catch logs it and no state is loaded.
                    int Counter1 = TreeStatesXMLDoc.DocumentElement.ChildNodes.Count;
                    for (Counter = 0; Counter < Counter1; Counter++)
                    {
                        XmlNode TempXMLNode = TreeStatesXMLDoc.DocumentElement.ChildNodes[Counter];
                        if (TempXMLNode.NodeType == System.Xml.XmlNodeType.Element)
                        {
                            XmlElement TempXMLElement = (XmlElement)TempXMLNode;
                            if (TempXMLElement.Name == "UserTreeStates")
                            {
                                if (TempXMLElement.Attributes["UserID"].Value == Application.SessionModel.UserID.ToString())
                                {
                                    UserTreeStates = TempXMLElement;
                                    StateFound = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (StateFound)
                    {
                        // Each child is one tree view's section. Sections with no child node are
                        // skipped, and only the first child is passed to the tree's
                        // LoadSerializedState.
                        for (int i = 0; i < UserTreeStates.ChildNodes.Count; i++)
                        {
                            XmlNode TempNode = UserTreeStates.ChildNodes[i];
                            //Comprueba que el arbol tiene al menos un child para prevenir
                            //excepciones
                            if (TempNode.FirstChild != null)
                            {
                                // Report and DataMart states are restored in every edition.
                                // DataSource, Tool, Administration and Repository are restored
                                // only when the edition is SgEdition.Minevan, matching what
                                // SaveReportTreeStates writes. Other section names are ignored.
                                switch (TempNode.Name)
                                {
                                    case "Report":
                                        this.MainForm.ReportDockablePane.ReportTreeView.LoadSerializedState(TempNode.FirstChild);
                                        break;
                                    case "DataSource":
                                        //Verificando que este state sea para minevan
                                        if (this.mEdition == SgEdition.Minevan)
                                        {
                                            this.MainForm.DataSourceDockablePane.DataSourceTreeView.LoadSerializedState(TempNode.FirstChild);
                                        }
                                        break;

                                    case "Tool":
                                        //Verificando que este state sea para minevan
                                        if (this.mEdition == SgEdition.Minevan)
                                        {
                                            this.MainForm.ToolDockablePane.ToolTreeView.LoadSerializedState(TempNode.FirstChild);
                                        }
                                        break;

                                    case "Administration":
                                        //Verificando que este state sea para minevan
                                        if (this.mEdition == SgEdition.Minevan)
                                        {
                                            this.MainForm.AdministrationDockablePane.AdministrationTreeView.LoadSerializedState(TempNode.FirstChild);
                                        }
                                        break;

                                    case "Repository":
                                        //Verificando que este state sea para minevan
                                        if (this.mEdition == SgEdition.Minevan)
                                        {
                                            this.MainForm.RepositoryDockablePane.RepositoryTreeView.LoadSerializedState(TempNode.FirstChild);
                                        }
                                        break;

                                    case "DataMart":
                                        this.MainForm.DataMartDockablePane.DataMartTreeView.LoadSerializedState(TempNode.FirstChild);
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Any failure while loading is logged as Critical and stops the remaining
                    // sections. This covers XML errors, a missing pane and a failed
                    // LoadSerializedState.
                    this.Log.Write(this, "TreeState file couldn't be loaded,\nError: " + exc, DxLogLevel.Critical);
                }
            }
        }

        /// <summary>
        /// Saves the report tree states on a file located in DataPath
        /// Main container TreeStates
        /// - One container for each user
        /// - One node for each Treeview
        /// - One node for each node in the treeview
        /// </summary>
        public void SaveReportTreeStates()
        {
            // Rewrites DataPath\TreeStates.xml with the current user's tree states and keeps other
            // users' UserTreeStates elements. The file holds a TreeStates root with one
            // UserTreeStates element per user ID.
            string TreeStatesFileName = this.mConfigurationReader["DataPath"] + @"\TreeStates.xml";
            //Variable que permite saber si es necesario crear un nuevo archivo
            bool CreateNewFile = true;
            XmlDocument TreeStatesXMLDoc = new XmlDocument();
            XmlNode UserTreeStates = null;
            bool StateFound = false;

            //Verifica si el archivo ya existe
            if (File.Exists(TreeStatesFileName))
            {
                // The existing file is searched for the current user's element with the same rule
                // as LoadReportTreeStates, then deleted. CreateNewFile becomes false only after
                // the delete, so an exception while loading or searching leaves it true and a new
                // document is built below.
                try
                {
                    //Carga el archivo
                    TreeStatesXMLDoc.Load(TreeStatesFileName);

                    //Busca si el documento tenia un resultado para el usuario actual
                    int Counter = 0;
                    int Counter1 = TreeStatesXMLDoc.DocumentElement.ChildNodes.Count;

                    for (Counter = 0; Counter < Counter1; Counter++)
                    {
                        XmlNode TempXMLNode = TreeStatesXMLDoc.DocumentElement.ChildNodes[Counter];
                        if (TempXMLNode.NodeType == System.Xml.XmlNodeType.Element)
                        {
                            XmlElement TempXMLElement = (XmlElement)TempXMLNode;
                            if (TempXMLElement.Name == "UserTreeStates")
                            {
                                if (TempXMLElement.Attributes["UserID"].Value == Application.SessionModel.UserID.ToString())
                                {
                                    UserTreeStates = TempXMLElement;
                                    StateFound = true;
                                    break;
                                }
                            }
                        }
                    }

                    //Borra el archivo para poder escribirlo de nuevo
                    File.Delete(TreeStatesFileName);
                    CreateNewFile = false;

                    if (StateFound)
                    {
                        // RemoveAll clears both the children and the attributes of the user's
                        // element, which is why UserID is set again right after. The old sections
                        // are dropped before the new ones are appended below.
                        UserTreeStates.RemoveAll();
                        //Actualiza el id del ultimo usuario
                        ((XmlElement)UserTreeStates).SetAttribute("UserID", Application.SessionModel.UserID.ToString());

                        //Para que lo ponga al principio
                        XmlNode LeftNode = TreeStatesXMLDoc.FirstChild;
                        // The loaded document is expected to start with the XML declaration this
                        // method writes, followed by the TreeStates root. Removing the root and
                        // putting it in place of the first node drops the declaration and leaves
                        // the root as FirstChild; the writer then emits a new declaration.
                        XmlNode RightNode = LeftNode.NextSibling;
                        TreeStatesXMLDoc.RemoveChild(RightNode);
                        TreeStatesXMLDoc.ReplaceChild(RightNode, LeftNode);
                    }
                    else
                    {
                        XmlElement NewUserNode = TreeStatesXMLDoc.CreateElement("UserTreeStates");
                        NewUserNode.SetAttribute("UserID", Application.SessionModel.UserID.ToString());
                        UserTreeStates = NewUserNode;

                        //Para que lo ponga al principio
                        XmlNode LeftNode = TreeStatesXMLDoc.FirstChild;
                        // The declaration is removed in the same way as above. A new
                        // UserTreeStates element for the session user is then appended to the
                        // root, after any other users' elements.
                        XmlNode RightNode = LeftNode.NextSibling;
                        TreeStatesXMLDoc.RemoveChild(RightNode);
                        TreeStatesXMLDoc.ReplaceChild(RightNode, LeftNode);

                        ((XmlNode)TreeStatesXMLDoc).FirstChild.AppendChild(UserTreeStates);
                    }
                }
                catch (Exception exc)
                {
                    this.Log.Write(this, "TreeState file couldn't be loaded,\nError: " + exc,
                        DxLogLevel.Critical);
                }
            }
            if (CreateNewFile)
            {
                // With no file, or after a failure before the old file was deleted, the document
                // becomes an empty TreeStates root holding one UserTreeStates element for the
                // session user.
                TreeStatesXMLDoc.LoadXml("<TreeStates/>");
                XmlElement NewUserNode = TreeStatesXMLDoc.CreateElement("UserTreeStates");
                NewUserNode.SetAttribute("UserID", Application.SessionModel.UserID.ToString());
                UserTreeStates = NewUserNode;

                ((XmlNode)TreeStatesXMLDoc).FirstChild.AppendChild(UserTreeStates);
            }

            // Panes are taken from the contents of the report pane's WindowContent. Each pane type
            // writes one section, named with the element name LoadReportTreeStates dispatches on.
            // DataSource, Tool, Administration and Repository are written only in the Minevan
            // edition. Sections are appended in pane order to the UserTreeStates element chosen
            // above.
            foreach (DxDockablePane TempPane in MainForm.ReportDockablePane.WindowContent.Contents)
            {
                if (TempPane is SgClReportDockablePane)
                {

                    XmlElement ReportTreeView = TreeStatesXMLDoc.CreateElement("Report");
                    (UserTreeStates).AppendChild(ReportTreeView);
                    ((SgClReportDockablePane)TempPane).ReportTreeView.SerializeState(ReportTreeView);
                }
                if (TempPane is SgClDataSourceDockablePane)
                {
                    //Verificando que este state sea para minevan
                    if (this.mEdition == SgEdition.Minevan)
                    {
                        XmlElement DataSourceTreeView = TreeStatesXMLDoc.CreateElement("DataSource");
                        (UserTreeStates).AppendChild(DataSourceTreeView);
                        ((SgClDataSourceDockablePane)TempPane).DataSourceTreeView.SerializeState(DataSourceTreeView);
                    }
                }
                if (TempPane is SgClToolDockablePane)
                {
                    //Verificando que este state sea para minevan
                    if (this.mEdition == SgEdition.Minevan)
                    {
                        XmlElement ToolTreeView = TreeStatesXMLDoc.CreateElement("Tool");
                        (UserTreeStates).AppendChild(ToolTreeView);
                        ((SgClToolDockablePane)TempPane).ToolTreeView.SerializeState(ToolTreeView);
                    }
                }
                if (TempPane is SgClAdministrationDockablePane)
                {
                    //Verificando que este state sea para minevan
                    if (this.mEdition == SgEdition.Minevan)
                    {
                        XmlElement AdministrationTreeView = TreeStatesXMLDoc.CreateElement("Administration");
                        (UserTreeStates).AppendChild(AdministrationTreeView);
                        ((SgClAdministrationDockablePane)TempPane).AdministrationTreeView.SerializeState(AdministrationTreeView);
                    }
                }
                if (TempPane is SgClRepositoryDockablePane)
                {
                    //Verificando que este state sea para minevan
                    if (this.mEdition == SgEdition.Minevan)
                    {
                        XmlElement RepositoryTreeView = TreeStatesXMLDoc.CreateElement("Repository");
                        (UserTreeStates).AppendChild(RepositoryTreeView);
                        ((SgClRepositoryDockablePane)TempPane).RepositoryTreeView.SerializeState(RepositoryTreeView);
                    }
                }
                if (TempPane is SgClDataMartDockablePane)
                {
                    XmlElement DataMartTreeView = TreeStatesXMLDoc.CreateElement("DataMart");
                    (UserTreeStates).AppendChild(DataMartTreeView);
                    ((SgClDataMartDockablePane)TempPane).DataMartTreeView.SerializeState(DataMartTreeView);
                }
            }

            // The document is written as indented UTF-8 with a standalone declaration, replacing
            // the file. An I/O failure here is not caught and goes to the caller.
            XmlTextWriter writer = new XmlTextWriter(TreeStatesFileName, System.Text.Encoding.UTF8);
            writer.Formatting = System.Xml.Formatting.Indented;

            writer.WriteStartDocument(true);
            TreeStatesXMLDoc.WriteTo(writer);
            writer.Close();
        }

        /// <summary>
        /// Matches the CancelEventHandler signature and never sets Cancel, so closing goes on. It
        /// wraps the tree state save in two Informational log lines.
        /// </summary>
        private void ProccessMainFormClosing(Object sender, CancelEventArgs e)
        {
            this.Log.Write(this, "Before saving the tree states on the file", DxLogLevel.Informational);
            this.SaveReportTreeStates();
            this.Log.Write(this, "After saving the tree states on the file", DxLogLevel.Informational);
        }

        #endregion

        private bool InitUpdateFile()
        {
            XmlDocument ResultXMLDoc = Application.CommunicationManager.ExecuteAction(SgActionName.GetAllModelUpdateFiles, null, false);
            Application.SessionModel = new SgSessionModel(ResultXMLDoc.DocumentElement, null);
            bool Updated = false;
            Hashtable Params = new Hashtable();
            String lLog = this.mConfigurationReader["LogPath"];
            // Drops the last character of the base directory, its trailing separator, so C:\App\
            // becomes C:\App.
            String lCurrentPath = AppDomain.CurrentDomain.BaseDirectory.Remove(AppDomain.CurrentDomain.BaseDirectory.Length - 1, 1);
            Params.Add("-pc", lCurrentPath);
            // Downloads go to an updatefiles folder under LogPath, created if missing. That folder
            // is passed to the updater as -pf, and the application folder as -pc.
            lLog = lLog + @"\updatefiles";
            Params.Add("-pf", lLog);
            if (!Directory.Exists(lLog))
            {
                Directory.CreateDirectory(lLog);
            }
            // One handler downloads every file in turn. Each file's block information comes from a
            // GetModelUpdateFileBlock request sent with its update file model.
            SgClBlockDownloadThreadHandler BlockDownloadThreadHandler = new SgClBlockDownloadThreadHandler(null, null);
            // Counter numbers only the downloaded files. Of three files where the second is
            // current, the first and third become -lf1 and -lf2.
            int Counter = 1;
            foreach (SgModelUpdateFile TempUpdateFile in this.mMainModel.UpdateFilesModelManager.GetModels())
            {
                String TempUpdateFileName = lLog + @"\" + TempUpdateFile.Name;
                if (File.Exists(TempUpdateFileName))
                {
                    // An existing file is downloaded again only when IsAssemblyReplaceVersion
                    // returns true for it and the server's version. Otherwise it stays as it is
                    // and gets no -lf entry.
                    if (SgVersionUpdateRentalin.IsAssemblyReplaceVersion(TempUpdateFileName, TempUpdateFile.Version))
                    {
                        XmlDocument TransferResult = Application.CommunicationManager.ExecuteAction(SgActionName.GetModelUpdateFileBlock, TempUpdateFile, false);
                        SgBlockInfoModel BlockInfo = new SgBlockInfoModel(TransferResult.DocumentElement, null);
                        BlockDownloadThreadHandler.StartDownload(BlockInfo, TempUpdateFileName);
                        Updated = true;
                        if (!Params.Contains("-lf" + Counter))
                        {
                            Params.Add("-lf" + Counter, TempUpdateFile.Name);
                        }
                        Counter++;
                    }
                }
                else
                {
                    XmlDocument TransferResult = Application.CommunicationManager.ExecuteAction(SgActionName.GetModelUpdateFileBlock, TempUpdateFile, false);
                    SgBlockInfoModel BlockInfo = new SgBlockInfoModel(TransferResult.DocumentElement, null);
                    BlockDownloadThreadHandler.StartDownload(BlockInfo, TempUpdateFileName);
                    Updated = true;
                    if (!Params.Contains("-lf" + Counter))
                    {
                        Params.Add("-lf" + Counter, TempUpdateFile.Name);
                    }
                    Counter++;
                }
            }
            // -pn passes the application Name. The updater is expected as
            // Datax.Console.Updater.exe in the application folder.
            Params.Add("-pn", Application.Name);
            String lUpdater = lCurrentPath + @"\Datax.Console.Updater.exe";
            if (Updated && !File.Exists(lUpdater))
            {
                // without the updater (not shipped) the client goes on with its own files; the new ones stay downloaded
                Log.Write(this, "Update files downloaded to " + lLog + " but there is no updater (" + lUpdater + ") to apply them", DxLogLevel.Warning);
                Updated = false;
            }
            if (Updated)
            {
                // Arguments come from the Hashtable, whose key order is not defined. Each non -lf
                // key becomes key<>value plus a space, with spaces inside the value replaced by
                // <>. All file names are gathered into one list added at the end: for a.dll and
                // b.dll the list is " a.dll, b.dll," and the tail is -lf<>a.dll,<>b.dll,.
                string arguments = string.Empty;
                string lcadena = string.Empty;
                int params_count = 0;
                foreach (string param in Params.Keys)
                {
                    if (param.StartsWith("-lf"))
                    {
                        lcadena = lcadena + " " + Params[param] + ",";
                    }
                    else
                    {
                        arguments = arguments + param + "<>" + Params[param].ToString().Replace(" ", "<>") + " ";
                        params_count++;
                    }
                }
                // lcadena starts with a space whenever it holds a name, so this check passes
                // exactly when at least one file was downloaded.
                if (!lcadena.StartsWith("-lf") && lcadena != string.Empty)
                {
                    arguments = arguments + "-lf" + lcadena.Replace(" ", "<>") + "";
                }
                // The updater runs without a console window and is not waited for. Returning true
                // makes the constructor exit the client.
                System.Diagnostics.Process ProccesToCall = new System.Diagnostics.Process();
                ProccesToCall.StartInfo.FileName = lUpdater;
                ProccesToCall.StartInfo.Arguments = arguments;
                ProccesToCall.StartInfo.CreateNoWindow = true;
                ProccesToCall.Start();
                return true;
            }
            // the session opened to list the update files ends here: the log-in opens the user's own
            Application.CommunicationManager.ExecuteAction(SgActionName.Exit, null, false);
            Application.SessionModel = new SgSessionModel(0);
            return false;
        }
        #region Abstract methods

        /// <summary>
        /// Gets the Main Form
        /// </summary>
        /// <returns> Main Form</returns>
        protected abstract SgClMainForm GetMainForm();

        /// <summary>
        /// Gets the Splash Form
        /// </summary>
        /// <returns> Splash Form</returns>
        public abstract SgClSplashForm GetSplashForm();

        #endregion

        #endregion

       #region Methods that deals with compatibility between minversions of Microsoft.AnalitycisServices.dll

        /// <summary>
        /// OlapVersion
        /// </summary>
        protected static MsOlapVersion olapVersion = MsOlapVersion.NotSpecified;

        /// <summary>
        /// Olap Version String
        /// </summary>
        public static string OlapVersionString
        {
            get
            {
                // Reading OlapVersion runs the one-time detection and stores the result in
                // olapVersion. The switch then maps it to a provider string, for example MSOLAP4
                // to "MSOLAP.4" and MSOLAP to the version-less "MSOLAP".
                if (olapVersion == MsOlapVersion.NotSpecified)
                {
                    MsOlapVersion odummy = OlapVersion;
                }

                switch (olapVersion)
                {
                    case MsOlapVersion.NotSpecified:
                        return "";
                    case MsOlapVersion.MSOLAP:
                        return "MSOLAP";
                    case MsOlapVersion.MSOLAP1:
                        return "MSOLAP.1";
                    case MsOlapVersion.MSOLAP2:
                        return "MSOLAP.2";
                    case MsOlapVersion.MSOLAP3:
                        return "MSOLAP.3";
                    case MsOlapVersion.MSOLAP4:
                        return "MSOLAP.4";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// OlapVesion
        /// </summary>
        public static MsOlapVersion OlapVersion
        {
            get
            {
                // The result is cached in the static olapVersion for the life of the process.
                // Every path below stores a value other than NotSpecified, so the disk probe runs
                // at most once and later installs are not seen.
                if (olapVersion != MsOlapVersion.NotSpecified)
                {
                    return olapVersion;
                }
                String PF;

                PF = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);

                String lPF = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);


                // On a 64-bit system, PFI64 and PFX86 are both the common program files path with
                // the ProgramFilesI64 text replaced by ProgramFilesX86. On a 32-bit system both
                // are empty strings.
                String PFI64 = (Is64bitOS) ? PF.Replace(ProgramFilesI64, ProgramFilesX86) : "";
                String PFX86 = (Is64bitOS) ? PF.Replace(ProgramFilesI64, ProgramFilesX86) : "";

                // Providers are probed from newest to oldest, and the first file found wins.
                // Msolap100.dll under Microsoft Analysis Services\AS OLEDB\10 gives MSOLAP4.
                // Msolap90.dll, Msolap80.dll and Msolap.dll under the common System\Ole DB folder
                // give MSOLAP3, MSOLAP2 and MSOLAP1. If none is found, the result is MSOLAP.
                if (File.Exists(Path.Combine(lPF, "Microsoft Analysis Services\\AS OLEDB\\10\\Msolap100.dll"))
                    || File.Exists(Path.Combine(PFX86, "Microsoft Analysis Services\\AS OLEDB\\10\\Msolap100.dll")))
                {
                    olapVersion = MsOlapVersion.MSOLAP4;
                    return olapVersion;
                }
                if (File.Exists(Path.Combine(PF, "System\\Ole DB\\Msolap90.dll")) || File.Exists(Path.Combine(PFI64, "System\\Ole DB\\Msolap90.dll")))
                {
                    olapVersion = MsOlapVersion.MSOLAP3;
                    return olapVersion;
                }
                if (File.Exists(Path.Combine(PF, "System\\Ole DB\\Msolap80.dll")) || File.Exists(Path.Combine(PFI64, "System\\Ole DB\\Msolap80.dll")))
                {
                    olapVersion = MsOlapVersion.MSOLAP2;
                    return olapVersion;
                }
                if (File.Exists(Path.Combine(PF, "System\\Ole DB\\Msolap.dll")) || File.Exists(Path.Combine(PFI64, "System\\Ole DB\\Msolap.dll")))
                {
                    olapVersion = MsOlapVersion.MSOLAP1;
                    return olapVersion;
                }

                olapVersion = MsOlapVersion.MSOLAP;
                return olapVersion;
            }
        }

        /// <summary>
        /// Returns true if OS is 64bit, otherwise false.
        /// </summary>
        protected static bool Is64bitOS
        {
            get
            {
                // True for a 64-bit process (8-byte pointers), or for a 32-bit process under
                // WOW64, where Windows sets PROCESSOR_ARCHITEW6432.
                String ProgramFilesIdent = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");
                return 8 == IntPtr.Size || !String.IsNullOrEmpty(ProgramFilesIdent);
            }
        }

        /// <summary>
        /// Returns string representing x64 program files
        /// </summary>
        protected static string ProgramFilesI64
        {
            get
            {
                // ProgramFiles(x86) exists only on 64-bit Windows. There this returns the
                // ProgramFiles variable; elsewhere it returns the empty string.
                string PFX86 = Environment.GetEnvironmentVariable("ProgramFiles(x86)");

                if (PFX86 != null)
                    return Environment.GetEnvironmentVariable("ProgramFiles");
                else
                    return "";
            }
        }

        /// <summary>
        /// Returns string representing x86 program files
        /// </summary>
        protected static string ProgramFilesX86
        {
            get
            {
                // The reverse of ProgramFilesI64: empty when ProgramFiles(x86) exists, otherwise
                // the ProgramFiles variable. On 64-bit Windows, the Replace in OlapVersion
                // therefore removes the ProgramFiles text from the common files path.
                string PFX86 = Environment.GetEnvironmentVariable("ProgramFiles(x86)");

                if (PFX86 != null)
                    return "";
                else
                    return Environment.GetEnvironmentVariable("ProgramFiles");
            }
        }
        #endregion

    }
}
