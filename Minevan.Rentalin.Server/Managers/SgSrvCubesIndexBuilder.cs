/*
 * Keeps a Lucene full-text index of cube dimension names, level names and level values on disk,
 * plus a zipped copy of it that is offered to client sessions. The constructor reads
 * configuration, starts an initialization thread and subscribes to the cube-built and cube-removed
 * events, which only add operations to a queue list. InitializeIndexer compares four things to
 * pick a recovery step or a full rebuild: the zip, its .bck copy, whether the index opens, and the
 * processed queue rows. It then starts the processing thread. ProcessUpdates drains the queue each
 * interval, applies every addition or deletion, and then optimizes, rezips and announces the new
 * zip. The static IndexLock serializes zip and folder work across these threads.
 */
using System;
using System.Collections;
using System.Threading;

//Nuevas bibliotecas:
using System.IO;
using ICSharpCode.SharpZipLib.Zip;


using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.Managers;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Server.Data;
using Minevan.Rentalin.Server.Collections;

using Minevan.Core;
using Minevan.Core.Data;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Tools;


using ADODB;
using Lucene.Net.Search;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers;

using IndexReader = Lucene.Net.Index.IndexReader;
using IndexSearcher = Lucene.Net.Search.IndexSearcher;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using StandardAnalyzer = Lucene.Net.Analysis.Standard.StandardAnalyzer;
using Field = Lucene.Net.Documents.Field;


using Minevan.Rentalin.Common.CubeSchema;
using Minevan.Rentalin.Common.Actions;


namespace Minevan.Rentalin.Server.Managers
{
    /// <summary>
    /// One instance owns a single writer, searcher and reader trio on the Busqueda folder. The trio
    /// is opened and closed together through the IndexingObjectsLoaded property, and most indexing
    /// methods set that property to true before use, so they reopen the trio on demand.
    /// </summary>
    public class SgSrvCubesIndexBuilder
    {
        #region Properties

        /// <summary>
        /// Background thread that runs ProcessUpdates. It is created only by InitializeIndexer,
        /// after the startup recovery step has been chosen.
        /// </summary>
        protected Thread mProcessingThread;

        //Construccion
        protected string mCubesIndexBaseDirPath;
        /// <summary>
        /// Tracks whether the writer, searcher and reader are open. LoadIndexingObjects does not
        /// set it; only the IndexingObjectsLoaded setter and the Unload methods change it.
        /// </summary>
        protected bool mIndexingObjectsLoaded;
        /// <summary>
        /// Last operation kind applied by ProcessModelOperation. The next operation uses it to
        /// decide whether the reader and searcher must be closed and reopened first. ProcessUpdates
        /// resets it to None after each batch has been compressed.
        /// </summary>
        protected DxModelUpdateType mPreviousUpdate;
        protected bool mActivated;
        /// <summary>
        /// Seconds between queue polls. The same value is used while waiting for a rebuild to
        /// finish or for administrators to log out. It defaults to 20 and is replaced by
        /// QueueProccessingSecondsInterval when that setting parses as an integer.
        /// </summary>
        protected int mQueueProccessingSecondsInterval;
        /// <summary>
        /// Startup rebuild request. It comes from RebuildCubesIndexOnInit, and InitializeIndexer
        /// also sets it when the notification file exists or no recovery case matches.
        /// </summary>
        protected bool mRebuildIndex;
        /// <summary>
        /// True only while ProcessRebuildIndex is running. RebuildIndex and ProcessRebuildIndex
        /// return early when it is set, and ProcessUpdates waits while it is set.
        /// </summary>
        protected bool mRebuildingIndex;

        /// <summary>
        /// Writer, searcher and reader all point at the same base path plus Busqueda, so every
        /// reopen elsewhere in the class uses that same folder.
        /// </summary>
        public IndexWriter mIndexWriter;
        public IndexSearcher mIndexSearcher;
        public IndexReader mIndexReader;
        /// <summary>
        /// One analyzer instance is shared by every IndexWriter and QueryParser created here, so
        /// text is tokenized the same way when it is added and when it is searched.
        /// </summary>
        protected StandardAnalyzer mIndexAnalyzer;

        /// <summary>
        /// A running rebuild takes precedence over pending queue items; the text is OK only when
        /// neither is in progress.
        /// </summary>
        public string State
        {
            get
            {
                if (mRebuildingIndex)
                    return "Reconstruyendo índices";
                return mCubesOperationsList.MoreToProcess ? "Procesando cubos" : "OK";
            }
        }

        public string CubesIndexZipPath
        {
            get
            {
                // An empty base path triggers a fresh configuration read. ReadConfigSettings
                // always leaves a value, falling back to the application folder. For example, a
                // base of D:\Idx gives D:\Idx\IndexDir.zip.
                if (mCubesIndexBaseDirPath == null || mCubesIndexBaseDirPath == "")
                {
                    ReadConfigSettings();
                }
                return this.mCubesIndexBaseDirPath + @"\IndexDir.zip";
            }
        }

        public string CubesIndexDirPath
        {
            get
            {
                // Same lazy reload as the zip path. The index folder is always the fixed Busqueda
                // child of the base, which matches the Busqueda/ entry prefix written into the
                // zip.
                if (mCubesIndexBaseDirPath == null || mCubesIndexBaseDirPath == "")
                {
                    ReadConfigSettings();
                }
                return this.mCubesIndexBaseDirPath + @"\Busqueda";
            }
        }

        /// <summary>
        /// Loads / Unloads the indexing objetcs.
        /// </summary>
        protected bool IndexingObjectsLoaded
        {
            get
            {
                return mIndexingObjectsLoaded;
            }

            // Setting true loops until LoadIndexingObjects succeeds, deleting and recreating the
            // index folder after each failure. An index that cannot be opened is therefore
            // discarded and replaced by a new empty one. Inside the loop,
            // ProcessDeleteIndexDirectory sets this property to false, which does nothing because
            // the flag is still false at that point.
            set
            {
                if (value != mIndexingObjectsLoaded)
                {
                    if (value == true)
                    {
                        while (!LoadIndexingObjects())
                        {
                            ProcessDeleteIndexDirectory();
                            System.IO.Directory.CreateDirectory(CubesIndexDirPath);
                        }
                        mIndexingObjectsLoaded = value;
                    }
                    else
                    {
                        // Setting false closes the trio. It runs only when the flag is currently
                        // true, because of the value-changed check above.
                        UnloadIndexingObjects();
                        mIndexingObjectsLoaded = value;
                    }
                }
            }
        }

        public bool Activated
        {
            get
            {
                return mActivated;
            }

            set
            {
                mActivated = value;
            }
        }
        protected object mUpdatingIndexLock = new object(); // obtiene/be-posee-un/crea un-objeto de sincronizacion

        /// <summary>
        /// Queue of pending index operations. It is loaded from the database at startup and fed by
        /// the two event handlers. InitializeIndexer replaces it with a fresh instance after each
        /// recovery step so that the list matches the database.
        /// </summary>
        protected SgSrvIndexQueueCubeArrayList mCubesOperationsList;
        /// <summary>
        /// Runs InitializeIndexer on a foreground thread; Exit aborts it if it is still alive.
        /// </summary>
        protected Thread mInitializationThread;

        #endregion

        #region Builder Functions

        /// <summary>
        /// ReadConfigSettings must run before Initialize because the initialization thread reads
        /// the paths and the rebuild flag. The event handlers are attached after that thread has
        /// started, so events can arrive during initialization. They only append to
        /// mCubesOperationsList, which is processed once ProcessUpdates is running.
        /// </summary>
        public SgSrvCubesIndexBuilder()
        {
            mProcessingThread = null;

            mCubesOperationsList = new SgSrvIndexQueueCubeArrayList();

            mActivated = false;
            mIndexingObjectsLoaded = false;
            mRebuildingIndex = false;
            mIndexAnalyzer = new StandardAnalyzer();
            mPreviousUpdate = DxModelUpdateType.None;
            mQueueProccessingSecondsInterval = 20;
            ReadConfigSettings();
            Initialize();
            ((SgSrvCubeModelManager)SgSrvMainModel.MainModel.CubeModelManager).CubeBuilded += new DxModelUpdateEventHandler(CubeBuildedEvent);
            SgSrvMainModel.MainModel.CubeModelManager.ModelRemoved += new DxModelUpdateEventHandler(CubeModelRemovedEvent);
        }

        #endregion
        #region Initialization

        /// <summary>
        /// Marked as background so this endless polling loop does not keep the process alive at
        /// shutdown.
        /// </summary>
        protected void InitializeProcessingThread()
        {
            mProcessingThread = new Thread(new ThreadStart(ProcessUpdates));
            mProcessingThread.Name = AppDomain.CurrentDomain.FriendlyName + " Processing Cube Indexing Initialize";
            mProcessingThread.IsBackground = true;
            mProcessingThread.Start();
        }

        protected void ReadConfigSettings()
        {
            string aux;
            int auxInt;

            //reading the queue processing interval
            aux = SgSrvApplication.Application.ConfigurationReader["QueueProccessingSecondsInterval"];
            // A missing setting, or one that fails to parse after trimming, leaves the current
            // interval unchanged.
            if (aux != null)
            {
                try
                {
                    auxInt = Int32.Parse(aux.Trim());
                    mQueueProccessingSecondsInterval = auxInt;
                }
                catch (Exception)
                {
                    //The default value remains.
                }
            }

            mCubesIndexBaseDirPath = SgSrvApplication.Application.ConfigurationReader["IndexDir"];
            // IndexDir takes precedence and CubesIndexDir is read only when IndexDir is absent. A
            // blank IndexDir is not replaced by CubesIndexDir; it falls through to the default
            // below.
            mCubesIndexBaseDirPath = (mCubesIndexBaseDirPath == null) ? SgSrvApplication.Application.ConfigurationReader["CubesIndexDir"] : mCubesIndexBaseDirPath;
            if (mCubesIndexBaseDirPath == null || mCubesIndexBaseDirPath.Trim().Length == 0)
            {
                // Default base path under the application folder, for example C:\App\ plus
                // CubesIndexServ gives C:\App\CubesIndexServ.
                mCubesIndexBaseDirPath = AppDomain.CurrentDomain.BaseDirectory + "CubesIndexServ";
            }
            else if (mCubesIndexBaseDirPath.EndsWith(@"\"))
            {
                // Removes a single trailing backslash so the paths built from the base do not
                // contain a doubled separator; only one is removed.
                mCubesIndexBaseDirPath = mCubesIndexBaseDirPath.Remove(mCubesIndexBaseDirPath.Length - 1, 1);
            }

            //reading the value of RebuildCubesIndexOnInit.
            aux = SgSrvApplication.Application.ConfigurationReader["RebuildCubesIndexOnInit"];
            // A missing or blank value means no rebuild. Text that bool.Parse rejects also means
            // no rebuild, while true or false in any letter case is accepted.
            if (aux == null || aux.Trim().Length == 0)
            {
                mRebuildIndex = false;
            }
            else
            {
                try
                {
                    mRebuildIndex = bool.Parse(aux);
                }
                catch (Exception)
                {
                    mRebuildIndex = false;
                }
            }
        }

        /// <summary>
        /// This function inicializes the daemon.
        /// </summary>
        protected void Initialize()
        {
            // Initialization runs off the constructor's thread, so constructing the builder
            // returns before the index is checked or rebuilt.
            mInitializationThread = new Thread(new ThreadStart(InitializeIndexer));
            mInitializationThread.Name = AppDomain.CurrentDomain.FriendlyName + "Cubes Initialize";
            mInitializationThread.Start();
        }

        protected void InitializeIndexer()
        {
            bool bckExists = false;
            bool folderExists = false;
            bool zipExists = false;
            bool zipCorrect = false;
            bool resultProcessedParticular = false;
            bool resultNoProcesadoParticular = false;
            try
            {
                if (!mRebuildIndex)
                {
                    // Holds IndexLock for the whole recovery decision, so GetCRCs and zip
                    // operations on other threads wait. The nested Process* calls take the same
                    // lock again, which Monitor allows on the same thread.
                    lock (SgSrvCubesIndexBuilder.IndexLock)
                    {
                        //Evaluar si existe el archivo rebuildingindex en directory database
                        if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"\" + "rebuildingcubesindex.notification"))
                        {
                            //Rebuild the index
                            mRebuildIndex = true;
                        }
                        else
                        {
                            #region Inciar operacion del modulo de busqueda
                            // Loads pending and processed queue rows before the index state is
                            // checked, because the case table below depends on HasProcessed.
                            mCubesOperationsList.LoadFromDatabase();
                            // Despite the variable name, this records whether the index could be
                            // opened. LoadIndexingObjects creates the folder itself when it is
                            // missing.
                            folderExists = LoadIndexingObjects();
                            // The trio was opened without setting mIndexingObjectsLoaded, so the
                            // ignoreLoaded overload is needed to close it regardless of the flag.
                            UnloadIndexingObjects(true);

                            bckExists = System.IO.File.Exists(CubesIndexZipPath + ".bck");
                            zipExists = System.IO.File.Exists(CubesIndexZipPath);
                            // The zip is checked only if it exists. A failed check also deletes
                            // the zip, but zipExists keeps its earlier value.
                            zipCorrect = (zipExists) ? ProcessCheckZipFile() : zipExists;
                            resultProcessedParticular = mCubesOperationsList.HasProcessed;
                            resultNoProcesadoParticular = mCubesOperationsList.HasNotProcessed;

                            // Case 1: no .bck, the index opens, a zip exists and processed rows
                            // exist. The index folder is replaced from the zip,
                            // ChangeProcessedItems is applied to the queue rows, and the queue is
                            // reloaded.
                            if (bckExists == false && folderExists != false && zipExists != false && resultProcessedParticular != false)
                            {
                                DxApplication.Application.Log.Write(this, "PROCESS 1", DxLogLevel.DebugMessage);
                                ProcessUncompressIndex();
                                ProcessChangeExecutedState();
                                mCubesOperationsList = new SgSrvIndexQueueCubeArrayList();
                                mCubesOperationsList.LoadFromDatabase();
                            }
                            else if (bckExists == true && folderExists != false && (zipExists == false || zipCorrect == false) && resultProcessedParticular == true)
                            {
                                DxApplication.Application.Log.Write(this, "PROCESS 2", DxLogLevel.DebugMessage);
                                ProcessCompressIndex();
                                ProcessEraseBdExecutedItems();
                                ProcessEraseBckFile();
                                mCubesOperationsList = new SgSrvIndexQueueCubeArrayList();
                                mCubesOperationsList.LoadFromDatabase();
                            }
                            else if (bckExists == true && folderExists != false && zipExists != false && resultProcessedParticular == true)
                            {
                                DxApplication.Application.Log.Write(this, "PROCESS 3", DxLogLevel.DebugMessage);
                                ProcessEraseBdExecutedItems();
                                ProcessEraseBckFile();
                                mCubesOperationsList = new SgSrvIndexQueueCubeArrayList();
                                mCubesOperationsList.LoadFromDatabase();
                            }
                            else if (bckExists == true && folderExists != false && zipExists == true && resultProcessedParticular == false)
                            {
                                DxApplication.Application.Log.Write(this, "PROCESS 4", DxLogLevel.DebugMessage);
                                ProcessEraseBckFile();
                                mCubesOperationsList = new SgSrvIndexQueueCubeArrayList();
                                mCubesOperationsList.LoadFromDatabase();
                            }
                            else if (bckExists == false && folderExists != false && zipExists != false && resultProcessedParticular == false)
                            {
                                DxApplication.Application.Log.Write(this, "PROCESS 5", DxLogLevel.DebugMessage);
                                //NADA
                            }
                            else
                            {
                                DxApplication.Application.Log.Write(this, "PROCESS 6", DxLogLevel.DebugMessage);
                                mRebuildIndex = true;
                            }
                            DxApplication.Application.Log.Write(this, "Zip Backup File Created: " + bckExists, DxLogLevel.DebugMessage);
                            DxApplication.Application.Log.Write(this, "Index Folder Exists: " + folderExists, DxLogLevel.DebugMessage);
                            DxApplication.Application.Log.Write(this, "Zip File Exists: " + zipExists, DxLogLevel.DebugMessage);
                            DxApplication.Application.Log.Write(this, "Zip File Correct: " + zipCorrect, DxLogLevel.DebugMessage);
                            DxApplication.Application.Log.Write(this, "BD Executed Items Exist: " + resultProcessedParticular, DxLogLevel.DebugMessage);
                            DxApplication.Application.Log.Write(this, "BD Not Executed Items Exist: " + resultNoProcesadoParticular, DxLogLevel.DebugMessage);
                            #endregion
                        }
                    }
                }

                // The processing thread starts even when a rebuild follows. After its initial
                // sleep, its loop waits while mRebuildingIndex is true.
                InitializeProcessingThread();

                if (mRebuildIndex)
                {
                    ProcessRebuildIndex();
                }
            }
            catch (System.Exception exx)
            {
                // Any exception during initialization is only logged. If it happens before this
                // point, the processing thread never starts.
                DxApplication.Application.Log.Write(this, "FATAL ERROR ON INITIALIZATION\n" + exx, DxLogLevel.Error);
            }
        }
        #endregion

        public DxParameterCollection GetCRCs()
        {
            // Reads the zip under IndexLock so that ProcessCompressIndex, which holds the same
            // lock, cannot be rewriting it at the same time. Each table value is added with its
            // key as the second argument.
            lock (SgSrvCubesIndexBuilder.IndexLock)
            {
                Hashtable textHashTable;
                textHashTable = SgCRCReader.GetCRCsFromZIP(CubesIndexZipPath);
                DxParameterCollection dxParameter = new DxParameterCollection();
                foreach (string key in textHashTable.Keys)
                    dxParameter.Add((string)textHashTable[key], key);

                return dxParameter;
            }
        }

        #region Services

        protected void ProcessChangeExecutedState()
        {
            SgSrvMainModel.MainModel.IndexQueueCubeModelManager.ChangeProcessedItems();
        }

        protected void ProcessEraseBdExecutedItems()
        {
            SgSrvMainModel.MainModel.IndexQueueCubeModelManager.DeleteExecutedItems();
        }

        protected void ProcessUncompressIndex()
        {
            // Closes the trio if it is open, deletes the index folder, and extracts the zip into
            // the base path. The Busqueda/ prefix on the entries recreates the folder. The trio is
            // reopened only if it was open on entry.
            lock (SgSrvCubesIndexBuilder.IndexLock)
            {
                bool auxLoaded = IndexingObjectsLoaded;
                if (this.IndexingObjectsLoaded) this.IndexingObjectsLoaded = false;
                System.IO.Directory.Delete(this.CubesIndexDirPath, true);
                FastZip fastZip = new FastZip();
                fastZip.ExtractZip(this.CubesIndexZipPath, this.mCubesIndexBaseDirPath, "");
                if (auxLoaded) this.IndexingObjectsLoaded = true;
            }
        }

        protected void ProcessCompressIndex()
        {
            // Holds IndexLock and closes the trio so the folder's files are stable while they are
            // zipped. The open state is restored at the end.
            lock (SgSrvCubesIndexBuilder.IndexLock)
            {
                bool auxLoaded = IndexingObjectsLoaded;
                if (this.IndexingObjectsLoaded) this.IndexingObjectsLoaded = false;

                // Clears any leftover .bck first, so the move below does not collide with an
                // existing target file.
                ProcessEraseBckFile();

                int count = 0;
                // The current zip is renamed to .bck and serves as a marker until the new zip is
                // complete. Each failed move closes the cube-index download handles of every
                // session and waits 2 seconds. The failure that occurs with count already at 10
                // ends the loop, so there are 11 attempts, and creation then goes ahead.
                while (System.IO.File.Exists(this.CubesIndexZipPath))
                {
                    try
                    {
                        System.IO.File.Move(CubesIndexZipPath, CubesIndexZipPath + ".bck");
                        break;
                    }
                    catch (Exception ee)
                    {
                        if (count >= 10)
                        {
                            break;
                        }
                        count++;

                        IList items = SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModels();
                        foreach (SgSessionModel session in items)
                        {
                            session.CloseFileHandlersForDownloadType(SgDownloadModelType.CubeIndexDownload);
                            SgSrvApplication.Application.Log.Write(this, "Closing connections for compression", DxLogLevel.DebugMessage);
                            SgSrvApplication.Application.Log.Write(this, session.GetBlocksInformation(), DxLogLevel.DebugMessage);
                        }

                        if (mRebuildingIndex)
                        {
                            DxApplication.Application.Log.Write(this, "The builder is rebuilding", DxLogLevel.Warning);
                        }
                        DxApplication.Application.Log.Write(this, "Error moving zip file to bck file.\nException: " + ee, DxLogLevel.Error);
                        DxApplication.Application.Log.Write(this, "Waiting 2 seconds to retry...", DxLogLevel.Error);
                        System.Threading.Thread.Sleep(2000);
                    }
                }

                string[] compressedItems;

                // Only files directly inside the index folder are zipped; subfolders are not
                // included.
                compressedItems = System.IO.Directory.GetFiles(this.CubesIndexDirPath);

                // ZipStrings.CodePage is a static SharpZipLib setting, so this choice of code page
                // also applies to every other zip operation in the process.
                ZipStrings.CodePage = 850;

                using (ZipOutputStream zOut = new ZipOutputStream(System.IO.File.Create(this.CubesIndexZipPath)))
                {
                    // Level 9 is the highest deflate compression level.
                    zOut.SetLevel(9);
                    byte[] buffer = new byte[4096];
                    foreach (string filePath in compressedItems)
                    {
                        if (System.IO.File.Exists(filePath))
                        {
                            // Each entry is placed under Busqueda/, so extracting into the base
                            // path, as ProcessUncompressIndex does, recreates the index folder.
                            ZipEntry entry = new ZipEntry(@"Busqueda/" + System.IO.Path.GetFileName(filePath));

                            entry.DateTime = DateTime.Now;
                            zOut.PutNextEntry(entry);
                            using (FileStream fileStream = System.IO.File.OpenRead(filePath))
                            {
                                int sourceBytes;
                                // The final pass reads 0 bytes and writes 0 bytes before the loop
                                // ends, so every byte of the file is copied.
                                do
                                {
                                    sourceBytes = fileStream.Read(buffer, 0, buffer.Length);
                                    zOut.Write(buffer, 0, sourceBytes);
                                } while (sourceBytes > 0);
                                fileStream.Close();
                            }
                        }
                    }

                    zOut.Finish();
                    zOut.Close();
                }

                // The .bck is deleted only after the new zip is finished. A .bck found at startup
                // therefore means compression was interrupted, and InitializeIndexer handles it in
                // cases 2 to 4.
                ProcessEraseBckFile();

                if (auxLoaded) this.IndexingObjectsLoaded = true;
            }
        }

        protected void ProcessEraseBckFile()
        {
            // Retries every 2 seconds with no limit until the .bck file is gone, so a file that
            // stays locked blocks the caller.
            while (System.IO.File.Exists(CubesIndexZipPath + ".bck"))
            {
                try
                {
                    System.IO.File.Delete(CubesIndexZipPath + ".bck");
                }
                catch (Exception ee1)
                {
                    DxApplication.Application.Log.Write(this, "Error deleting the index bck file.\nException: " + ee1, DxLogLevel.Error);
                    if (mRebuildingIndex)
                    {
                        DxApplication.Application.Log.Write(this, "The builder is rebuilding", DxLogLevel.Warning);
                    }
                    DxApplication.Application.Log.Write(this, "Waiting 2 seconds to retry...", DxLogLevel.Error);
                    System.Threading.Thread.Sleep(2000);

                }
            }
        }

        protected void ProcessBdNotExecutedItems(IList aNotExecutedItems)
        {
            if (aNotExecutedItems == null) return;

            if (!IndexingObjectsLoaded) return;

            for (int i = aNotExecutedItems.Count - 1; i >= 0; i--)
            {
                SgSrvIndexQueueCubeModel item = (SgSrvIndexQueueCubeModel)aNotExecutedItems[i];
                this.ProcessModelOperation(item);
                SgSrvMainModel.MainModel.IndexQueueCubeModelManager.ChangeNotProcessedToProcessed(item.ID);
            }
        }

        protected bool ProcessCheckZipFile()
        {
            // The zip is valid if every entry can be extracted into a temporary folder named after
            // the current tick count. The folder is removed right after a successful extraction.
            string tempDir = System.IO.Path.GetTempPath() + @"\" + System.DateTime.Now.Ticks;
            FastZip descompressor = new FastZip();
            int deleteRetries = 0;
            try
            {
                int extractRetries = 0;
                int maxExtractRetries = 3;
                while (true)
                {
                    try
                    {
                        descompressor.ExtractZip(this.CubesIndexZipPath, tempDir, "");
                        System.IO.Directory.Delete(tempDir, true);
                        break;
                    }
                    catch (Exception extractException)
                    {
                        SgSrvApplication.Application.Log.Write(this, "Exception:\n" + extractException, DxLogLevel.Error);
                        extractRetries++;
                        // Up to three extraction attempts 500 ms apart. The third failure is
                        // rethrown into the outer catch.
                        if (extractRetries == maxExtractRetries)
                        {
                            throw extractException;
                        }
                        System.Threading.Thread.Sleep(500);
                    }
                }

            }
            catch (Exception exx)
            {
                DxApplication.Application.Log.Write(this, "Exception on Zip Index File check:\n" + exx, DxLogLevel.Error);
                // A zip that cannot be extracted is deleted, so a false result also means no zip
                // remains. Deletion is retried every 5 seconds, and the tenth failure is rethrown
                // to the caller.
                while (System.IO.File.Exists(CubesIndexZipPath))
                {
                    try
                    {
                        System.IO.File.Delete(CubesIndexZipPath);
                    }
                    catch (Exception exx2)
                    {
                        DxApplication.Application.Log.Write(this, "Exception on Zip Index File deleteion:\n" + exx2, DxLogLevel.Error);
                        deleteRetries++;
                        if (deleteRetries == 10)
                        {
                            throw exx2;
                        }
                        System.Threading.Thread.Sleep(5000);
                    }
                }
                return false;
            }

            return true;
        }

        protected void ProcessDeleteCompressedFiles()
        {
            // Closes the trio before deleting anything. File.Delete does not throw for a missing
            // file, so one pass removes whichever of the zip and .bck exist.
            this.IndexingObjectsLoaded = false;
            while (System.IO.File.Exists(CubesIndexZipPath) || System.IO.File.Exists(CubesIndexZipPath + ".bck"))
            {
                try
                {
                    System.IO.File.Delete(CubesIndexZipPath);
                    System.IO.File.Delete(CubesIndexZipPath + ".bck");
                    break;
                }
                catch (System.Exception e)
                {
                    IList items = SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModels();
                    DxApplication.Application.Log.Write(this, "Error when trying to delete compressed index:\n" + e + "\nWaiting 2 seconds to retry", DxLogLevel.Error);
                    // A failed delete closes the cube-index download handles of every session and
                    // retries after 2 seconds, with no attempt limit.
                    foreach (SgSessionModel session in items)
                    {
                        session.CloseFileHandlersForDownloadType(SgDownloadModelType.CubeIndexDownload);
                        SgSrvApplication.Application.Log.Write(this, "Closing connections for deletion", DxLogLevel.DebugMessage);
                        SgSrvApplication.Application.Log.Write(this, session.GetBlocksInformation(), DxLogLevel.DebugMessage);
                    }
                    System.Threading.Thread.Sleep(2000);
                }
            }
        }

        protected void ProcessDeleteIndexDirectory()
        {
            // Closes the trio so the index files are not held open during deletion.
            this.IndexingObjectsLoaded = false;
            int exceptionsCounter = 0;
            while (System.IO.Directory.Exists(this.CubesIndexDirPath))
            {
                try
                {
                    if (mIndexingObjectsLoaded) IndexingObjectsLoaded = false;
                    System.IO.Directory.Delete(this.CubesIndexDirPath, true);
                    break;
                }
                catch (Exception e)
                {
                    exceptionsCounter++;
                    DxApplication.Application.Log.Write(this, "Error when trying to delete directory index:\n" + e + "\nWaiting 2 seconds to retry", DxLogLevel.Error);
                    System.Threading.Thread.Sleep(2000);
                    // Stops after 10 failed deletes without raising an error, so the folder may
                    // remain. Callers then run CreateDirectory, which does nothing when the folder
                    // already exists.
                    if (exceptionsCounter >= 10) return;
                }
            }
        }

        protected void ProcessSendIndexToClients()
        {
            // With no zip on disk, clients are sent a cube-index deletion action with no model.
            // Otherwise the zip is registered as a download block and a send action referencing
            // that block is queued.
            if (!System.IO.File.Exists(CubesIndexZipPath))
            {
                SgSrvApplication.Application.UpdateManager.Add(SgActionName.CubeIndexDeletion, (SgModel)null);
            }
            else
            {
                SgModelsIndexModel modelIndex = new SgModelsIndexModel(0);
                SgBlockInfoModel block = SgBlockInfoModel.CreateInstance(CubesIndexZipPath, "", "", modelIndex);
                block.Description = modelIndex.Description;
                SgSrvApplication.Application.UpdateManager.AddBlock(block);
                SgSrvApplication.Application.UpdateManager.Add(SgActionName.SendCubeIndex, block);
            }
        }

        protected void ProcessIndexingAllModels()
        {
            // Opens the trio, then polls every 5 seconds until the cube model manager reports
            // Initialized, because the list of cubes is read from it.
            this.IndexingObjectsLoaded = true;
            SgSrvModelManager auxCubeModelManager = (SgSrvModelManager)SgSrvMainModel.MainModel.CubeModelManager;
            while (!auxCubeModelManager.Initialized)
            {
                DxApplication.Application.Log.Write(this, "Waiting 5 seconds to retry...", DxLogLevel.DebugMessage);
                System.Threading.Thread.Sleep(5000);
            }

            IList items = auxCubeModelManager.GetModels();
            if (items != null && items.Count > 0)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    SgCubeModel model = (SgCubeModel)items[i];
                    // Only cubes with a non-empty Crc in the Builded state are indexed. A cube
                    // that throws is logged and skipped after a 2 second pause, so one bad cube
                    // does not stop the rebuild.
                    if (model.Crc != "" && model.CubeState == SgCubeState.Builded)
                    {
                        try
                        {
                            AddToIndex(model);
                        }
                        catch (Exception exx)
                        {
                            SgSrvApplication.Application.Log.Write(this, "Error when adding document.\n" + exx, DxLogLevel.Error);
                            System.Threading.Thread.Sleep(2000);
                        }
                    }
                }
                // Segments are merged only when at least one cube model was listed; an empty list
                // leaves the new empty index as created.
                this.mIndexWriter.Optimize();
            }
        }

        /// <summary>
        /// Starts the rebuild on a new thread and returns at once. The flag is checked again inside
        /// ProcessRebuildIndex.
        /// </summary>
        public void RebuildIndex()
        {
            if (this.mRebuildingIndex) return;
            Thread rebuildThread = new Thread(new ThreadStart(this.ProcessRebuildIndex));
            rebuildThread.Start();

        }

        protected void ProcessRebuildIndex()
        {
            try
            {
                if (this.mRebuildingIndex) return;

                DxApplication.Application.Log.Write(this, "Starting the rebuild of the cubes index", DxLogLevel.DebugMessage);

                this.mRebuildingIndex = true;

                // The notification file is created before anything is deleted, so a crash part-way
                // makes the next startup rebuild again.
                if (!System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"\" + "rebuildingcubesindex.notification"))
                {
                    System.IO.File.AppendText(AppDomain.CurrentDomain.BaseDirectory + @"\" + "rebuildingcubesindex.notification").Close();
                }

                IndexingObjectsLoaded = false;

                // Pending operations are discarded in memory and in the database because indexing
                // every built cube already covers them.
                mCubesOperationsList.Clear();
                mCubesOperationsList.ClearFromDatabase();

                // Removes the zip and .bck, then the index folder, and recreates an empty folder.
                // LoadIndexingObjects will then find it empty and create a new index.
                ProcessDeleteCompressedFiles();

                ProcessDeleteIndexDirectory();

                System.IO.Directory.CreateDirectory(CubesIndexDirPath);

                // After indexing, ProcessCompressIndex closes and reopens the trio around zipping,
                // because the trio is open at this point.
                ProcessIndexingAllModels();
                ProcessCompressIndex();
                IndexingObjectsLoaded = true;

                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"\" + "rebuildingcubesindex.notification"))
                {
                    System.IO.File.Delete(AppDomain.CurrentDomain.BaseDirectory + @"\" + "rebuildingcubesindex.notification");
                }

                mRebuildingIndex = false;
                DxApplication.Application.Log.Write(this, "Finishing the rebuild of the models index", DxLogLevel.DebugMessage);
            }
            catch (Exception ex)
            {
                // On failure the flag is cleared so the processing thread can resume. The
                // notification file is left in place, so the next startup rebuilds again.
                mRebuildingIndex = false;
                DxApplication.Application.Log.Write(this, "Error rebuilding\n" + ex, DxLogLevel.Error);
            }

        }

        #endregion

        #region Indexing functions


        /// <summary>
        /// This function takes care of loading the necessary objects in order to indexing.
        /// </summary>
        public bool LoadIndexingObjects()
        {
            // Returns early only when the flag is already set. This method never sets the flag
            // itself; the IndexingObjectsLoaded setter does that after a true result.
            if (this.mIndexingObjectsLoaded) return true;
            try
            {
                // Leftover write.lock and commit.lock files in the index folder would stop a new
                // IndexWriter from opening the index, so they are deleted before the writer is
                // created.
                if (System.IO.File.Exists(CubesIndexDirPath + @"\write.lock"))
                {
                    DxApplication.Application.Log.Write(this, "Writer lock file exist, proceding to delete", DxLogLevel.DebugMessage);
                    System.IO.File.Delete(CubesIndexDirPath + @"\write.lock");
                }
                if (System.IO.File.Exists(CubesIndexDirPath + @"\commit.lock"))
                {
                    DxApplication.Application.Log.Write(this, "Commit lock file exist, proceding to delete", DxLogLevel.Warning);
                    System.IO.File.Delete(CubesIndexDirPath + @"\commit.lock");
                }

                if (!System.IO.Directory.Exists(this.CubesIndexDirPath))
                    System.IO.Directory.CreateDirectory(this.CubesIndexDirPath);

                // An existing index is appended to (create flag false). Only an empty folder gets
                // a new index, because create=true would wipe existing segments.
                if (System.IO.Directory.GetFiles(CubesIndexDirPath).Length > 0)
                {
                    mIndexWriter = new IndexWriter(mCubesIndexBaseDirPath + @"\Busqueda", mIndexAnalyzer, false);
                }
                else
                {
                    DxApplication.Application.Log.Write(this, "Directory is empty, creating new index", DxLogLevel.Warning);
                    mIndexWriter = new IndexWriter(mCubesIndexBaseDirPath + @"\Busqueda", mIndexAnalyzer, true);
                }
                // The searcher and reader are opened after the writer, on the same folder, so they
                // see whatever the writer found or created.
                mIndexSearcher = new IndexSearcher(mCubesIndexBaseDirPath + @"\Busqueda");
                mIndexReader = Lucene.Net.Index.IndexReader.Open(mCubesIndexBaseDirPath + @"\Busqueda");
            }
            catch (Exception ex)
            {
                // Any failure returns false. The IndexingObjectsLoaded setter then deletes the
                // folder and tries again.
                DxApplication.Application.Log.Write(this, "Error when loading the indexing objects.Exception:\n" + ex, DxLogLevel.Error);
                return false;
            }
            return true;
        }

        public void UnloadIndexingObjects(bool ignoreLoaded)
        {
            // False delegates to the flag-checking overload. True closes the trio whatever the
            // flag says, which InitializeIndexer needs after calling LoadIndexingObjects directly.
            if (ignoreLoaded == false)
            {
                this.UnloadIndexingObjects();
                return;
            }

            if (mIndexWriter != null && mIndexWriter != null)
            {
                if (mIndexWriter != null)
                {
                        try
                        {
                            mIndexWriter.Close();
                            mIndexSearcher.Close();
                            mIndexReader.Close();
                            // The flag is cleared whether or not the closes succeed, so a later
                            // load attempt is not skipped.
                            mIndexingObjectsLoaded = false;
                        }
                        catch (Exception ex)
                        {
                            DxApplication.Application.Log.Write(this, "Exception\n" + ex, DxLogLevel.Error);
                            mIndexingObjectsLoaded = false;
                        }
                }
            }
        }

        public void UnloadIndexingObjects()
        {
            // Does nothing when the flag is clear, so calling it twice is harmless.
            if (!this.mIndexingObjectsLoaded) return;

            mIndexWriter.Close();
            mIndexSearcher.Close();
            mIndexReader.Close();
            mIndexingObjectsLoaded = false;
        }


        protected void ProcessModelOperation(SgSrvIndexQueueCubeModel aItem)
        {
            SgSrvApplication.Application.Log.Write(this, "ProcessModelOperation:IN", DxLogLevel.DebugMessage);
            SgSrvApplication.Application.Log.Write(this, "Operation: " + aItem.UpdateType, DxLogLevel.DebugMessage);
            SgSrvApplication.Application.Log.Write(this, "Previous operation: " + this.mPreviousUpdate.ToString(), DxLogLevel.DebugMessage);
            // Deletions here go through IndexReader and additions through IndexWriter, and the two
            // cannot write the same index at once. The writer is closed around deletions and the
            // reader is reopened after each step.
            if (!IndexingObjectsLoaded)
            {
                IndexingObjectsLoaded = true;
            }
            // Edition takes the same path as Deletion, so an edited cube only has its documents
            // removed here. New documents arrive through a separate Addition item from the
            // CubeBuilded event.
            switch (aItem.UpdateType)
            {
                case DxModelUpdateType.Addition:
                    try
                    {
                        // After a deletion the reader still holds the index open, so it is closed
                        // while documents are added and reopened afterwards.
                        if (mPreviousUpdate == DxModelUpdateType.Deletion)
                        {
                            this.mIndexReader.Close();
                        }

                        AddToIndex((SgCubeModel)SgSrvMainModel.MainModel.CubeModelManager.GetModelByID(aItem.ModelID));


                        if (mPreviousUpdate == DxModelUpdateType.Deletion)
                        {
                            this.mIndexReader = Lucene.Net.Index.IndexReader.Open(mCubesIndexBaseDirPath + @"\Busqueda");
                        }

                        mPreviousUpdate = DxModelUpdateType.Addition;


                    }
                    catch (System.Exception ex)
                    {
                        SgSrvApplication.Application.Log.Write(this, "exception en processModelOper ADDITION\n" + ex, DxLogLevel.Error);
                    }

                    break;
                case DxModelUpdateType.Deletion:
                case DxModelUpdateType.Edition:
                    try
                    {
                        // Closing the writer flushes any pending additions and releases the write
                        // lock, which the reader's deletions need.
                        this.mIndexWriter.Close();

                        // After an addition the old reader and searcher do not see the new
                        // documents, so both are reopened before searching for the cube's
                        // documents.
                        if (mPreviousUpdate == DxModelUpdateType.Addition)
                        {
                            this.mIndexReader.Close();
                            this.mIndexReader = Lucene.Net.Index.IndexReader.Open(mCubesIndexBaseDirPath + @"\Busqueda");
                            this.mIndexSearcher.Close();
                            this.mIndexSearcher = new IndexSearcher(mCubesIndexBaseDirPath + @"\Busqueda");
                        }
                        DeleteFromIndex(aItem.ModelID);
                        // Closing the reader commits the deletions. A new writer is then opened in
                        // append mode, and the reader is reopened for the next operation.
                        this.mIndexReader.Close();

                        mIndexWriter = new IndexWriter(mCubesIndexBaseDirPath + @"\Busqueda", mIndexAnalyzer, false);

                        this.mIndexReader = Lucene.Net.Index.IndexReader.Open(mCubesIndexBaseDirPath + @"\Busqueda");

                        mPreviousUpdate = DxModelUpdateType.Deletion;
                    }
                    catch (System.Exception ex)
                    {
                        SgSrvApplication.Application.Log.Write(this, "exception en processModelOper DELETE\n" + ex, DxLogLevel.Error);
                    }
                    break;
                default:
                    break;
            }

            // The reader is reopened after every operation so it reflects the latest committed
            // state of the index.
            this.mIndexReader.Close();
            this.mIndexReader = Lucene.Net.Index.IndexReader.Open(mCubesIndexBaseDirPath + @"\Busqueda");

            SgSrvApplication.Application.Log.Write(this, "ProcessModelOperation:OUT", DxLogLevel.DebugMessage);
        }

        protected void OptimizeIndex()
        {
            // Opens the trio if needed, then merges the index segments through the writer.
            if (!IndexingObjectsLoaded)
            {
                IndexingObjectsLoaded = true;
            }
            mIndexWriter.Optimize();
        }

        protected void ProcessModelOperationNeeded(
            object aSource,
            DxModelUpdatedEventArgs aEventArgs)
        {
            // Runs on the thread that raised the cube event and only queues the operation. The
            // index is changed later on the processing thread.
            SgSrvApplication.Application.Log.Write(this, "ProcessModelOperationNeeded:IN", DxLogLevel.DebugMessage);
            SgSrvApplication.Application.Log.Write(this, "ProcessModelOperationNeeded\n" +
                "Model type: " + aEventArgs.Model.GetType() + "\nModel name: " + aEventArgs.Model.Name + "\n" +
                "Model id: " + aEventArgs.Model.ID + "\n" +
                "Operation: " + aEventArgs.ModelUpdateType,
                DxLogLevel.DebugMessage);

            SgSrvApplication.Application.Log.Write(this, "ProcessModelOperationNeeded:Inside UpdatingIndexLock", DxLogLevel.DebugMessage);
            SgSrvIndexQueueCubeModel item = new SgSrvIndexQueueCubeModel(aEventArgs);
            this.mCubesOperationsList.Add(item);
            SgSrvApplication.Application.Log.Write(this, "ProcessModelOperationNeeded:Before leaving UpdatingIndexLock", DxLogLevel.DebugMessage);
            SgSrvApplication.Application.Log.Write(this, "ProcessModelOperationNeeded:OUT", DxLogLevel.DebugMessage);
        }

        protected void ProcessUpdates()
        {
            // Waits 2 seconds before the first poll.
            Thread.CurrentThread.Priority = ThreadPriority.Normal;
            Thread.Sleep(2000);
            DxApplication.Application.Log.Write(this, "ProcessUpdates:IN", DxLogLevel.DebugMessage);
            DxApplication.Application.Log.Write(this, "Starting indexing proccesing thread", DxLogLevel.DebugMessage);

            try
            {
                while (true)
                {
                    // The inner try lets one failed cycle be logged while polling continues after
                    // the usual sleep.
                    try
                    {
                        DxApplication.Application.Log.Write(this, "Searching cubes to index", DxLogLevel.DebugMessage);

                        bool needsCompressAndSend = false;

                        // No queue items are taken while a rebuild is running.
                        while (this.mRebuildingIndex)
                        {
                            DxApplication.Application.Log.Write(this, "Index is being rebuild, waiting " + this.mQueueProccessingSecondsInterval + " seconds to retry...", DxLogLevel.Warning);
                            Thread.Sleep(this.mQueueProccessingSecondsInterval * 1000);
                        }

                        if (this.mCubesOperationsList.MoreToProcess)
                        {
                            DxApplication.Application.Log.Write(this, "Cube(s) founded to process", DxLogLevel.DebugMessage);
                        }

                        while (this.mCubesOperationsList.MoreToProcess)
                        {
                            // Each item waits until AdministratorLogged returns false, checking
                            // again every interval.
                            while (this.AdministratorLogged())
                            {
                                DxApplication.Application.Log.Write(this, "Administrator logged, waiting to process cube index", DxLogLevel.DebugMessage);
                                Thread.Sleep(this.mQueueProccessingSecondsInterval * 1000);
                            }

                            needsCompressAndSend = true;
                            SgSrvIndexQueueCubeModel item = null;
                            item = this.mCubesOperationsList.GetNextToProcess();
                            ProcessModelOperation(item);
                            // The item is marked processed in memory and in the database, but its
                            // row stays until the batch has been zipped. If processing stops
                            // before then, startup sees processed rows and picks a recovery case.
                            item.Processed = true;
                            SgSrvMainModel.MainModel.IndexQueueCubeModelManager.ChangeNotProcessedToProcessed(item.ID);
                        }


                        if (needsCompressAndSend)
                        {
                            // After a batch the index is optimized, mPreviousUpdate is reset, and
                            // the zip is rebuilt. Executed rows are deleted only after the new zip
                            // exists, then clients are told about it. A cycle with no items skips
                            // all of this.
                            this.OptimizeIndex();
                            this.mPreviousUpdate = DxModelUpdateType.None;
                            this.ProcessCompressIndex();
                            SgSrvMainModel.MainModel.IndexQueueCubeModelManager.DeleteExecutedItems();
                            this.ProcessSendIndexToClients();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        SgSrvApplication.Application.Log.Write(this, "Exception:\n" + ex, DxLogLevel.Error);
                    }
                    Thread.Sleep(this.mQueueProccessingSecondsInterval * 1000);
                }
            }
            catch (System.Exception ee)
            {
                DxApplication.Application.Log.Write(this, "Thread interrupted", DxLogLevel.DebugMessage);
                // Exit aborts this thread, and the resulting ThreadAbortException reaches this
                // outer catch and is logged at error level.
                if (ee is System.Threading.ThreadAbortException)
                {
                    DxApplication.Application.Log.Write(this, "ThreadAbortException:\n" + ee, DxLogLevel.Error);
                }
                else
                {
                    DxApplication.Application.Log.Write(this, "Exception: \n{0}", DxLogLevel.DebugMessage, ee);
                }


            }
        }

        /// <summary>
        /// Aborts the initialization and processing threads if they are alive, then closes the trio
        /// through the property setter.
        /// </summary>
        public void Exit()
        {
            if (this.mInitializationThread != null && this.mInitializationThread.IsAlive)
            {
                this.mInitializationThread.Abort();
            }
            if (this.mProcessingThread != null && this.mProcessingThread.IsAlive)
            {
                this.mProcessingThread.Abort();
            }
            IndexingObjectsLoaded = false;
        }
        #endregion

        #region Auxiliares
        private void DeleteFromIndex(SgCubeModel aCubeModel)
        {
            SgSrvApplication.Application.Log.Write(this, "DeleteFromIndex:IN", DxLogLevel.DebugMessage);
            SgSrvApplication.Application.Log.Write(this, "RemovingModelFromIndex id:" + aCubeModel.ID, DxLogLevel.DebugMessage);

            if (!IndexingObjectsLoaded)
            {
                IndexingObjectsLoaded = true;
            }

            string queryString = "+cubeid:" + aCubeModel.ID.ToString();
            QueryParser parser = null;
            Query query = null;
            Hits hits = null;
            int retries = 0;
            bool retry = true;

            while (retry)
            {
                try
                {
                    parser = new QueryParser("cubeid", this.mIndexAnalyzer);
                    query = parser.Parse(queryString);
                                        SgSrvApplication.Application.Log.Write(this, query.ToString(), DxLogLevel.DebugMessage);


                    hits = this.mIndexSearcher.Search(query);

                    SgSrvApplication.Application.Log.Write(this, "Hits: " + hits.Length(), DxLogLevel.DebugMessage);

                    for (int i = 0; i < hits.Length(); i++)
                    {
                        SgSrvApplication.Application.Log.Write(this, "Removing: " + i, DxLogLevel.DebugMessage);
                        this.mIndexReader.DeleteDocument(hits.Id(i));
                        SgSrvApplication.Application.Log.Write(this, "Removed: " + i, DxLogLevel.DebugMessage);
                    }
                    if (hits.Length() != 0)
                    {
                        retry = false;
                    }
                    else
                    {
                        SgSrvApplication.Application.Log.Write(this, "Couldn't find any documents to delete", DxLogLevel.DebugMessage);
                        SgSrvApplication.Application.Log.Write(this, "Retry: " + (retries + 1) + " of 3", DxLogLevel.DebugMessage);
                        retries++;
                        if (retries == 3) retry = false;
                    }

                }
                catch (Exception ee)
                {
                    SgSrvApplication.Application.Log.Write(this, "Error deleting \n" + ee, DxLogLevel.Error);
                    SgSrvApplication.Application.Log.Write(this, "Closing indexsearcher and indexreader", DxLogLevel.Error);
                    this.mIndexSearcher.Close();

                    SgSrvApplication.Application.Log.Write(this, "Opening indexsearcher and indexreader", DxLogLevel.Error);
                    mIndexSearcher = new IndexSearcher(mCubesIndexBaseDirPath + @"\Busqueda");
                    mIndexReader = Lucene.Net.Index.IndexReader.Open(mCubesIndexBaseDirPath + @"\Busqueda");
                    SgSrvApplication.Application.Log.Write(this, "Opened indexsearcher and indexreader", DxLogLevel.Error);
                    System.Threading.Thread.Sleep(10000);
                }
            }

            SgSrvApplication.Application.Log.Write(this, "DeleteFromIndex:OUT", DxLogLevel.DebugMessage);
        }

        /// <summary>
        /// Finds every document whose cubeid matches and deletes it through the reader. The
        /// deletions take effect when the caller closes the reader. The query text goes through
        /// StandardAnalyzer, which keeps a numeric id token as is, so 42 becomes cubeid:42 and
        /// matches the untokenized field written by AddToIndex.
        /// </summary>
        private void DeleteFromIndex(int aCubeID)
        {
            SgSrvApplication.Application.Log.Write(this, "DeleteFromIndex:IN", DxLogLevel.DebugMessage);
            SgSrvApplication.Application.Log.Write(this, "RemovingModelFromIndex id:" + aCubeID, DxLogLevel.DebugMessage);

            if (!IndexingObjectsLoaded)
            {
                IndexingObjectsLoaded = true;
            }
            string queryString = "+cubeid:" + aCubeID;
            QueryParser parser = null;
            Query query = null;
            Hits hits = null;
            int retries = 0;
            bool retry = true;

            while (retry)
            {
                try
                {
                    parser = new QueryParser("cubeid", this.mIndexAnalyzer);
                    query = parser.Parse(queryString);
                    SgSrvApplication.Application.Log.Write(this, query.ToString(), DxLogLevel.DebugMessage);
                    hits = this.mIndexSearcher.Search(query);

                    SgSrvApplication.Application.Log.Write(this, "Hits: " + hits.Length(), DxLogLevel.DebugMessage);

                    for (int i = 0; i < hits.Length(); i++)
                    {
                        SgSrvApplication.Application.Log.Write(this, "Removing: " + i, DxLogLevel.DebugMessage);
                        this.mIndexReader.DeleteDocument(hits.Id(i));
                        SgSrvApplication.Application.Log.Write(this, "Removed: " + i, DxLogLevel.DebugMessage);
                    }

                    // When nothing matches, the search is repeated. Three searches with no hits
                    // end the loop (retries 1, 2, 3).
                    if (hits.Length() != 0)
                    {
                        retry = false;
                    }
                    else
                    {
                        SgSrvApplication.Application.Log.Write(this, "Couldn't find any documents to delete", DxLogLevel.DebugMessage);
                        SgSrvApplication.Application.Log.Write(this, "Retry: " + (retries + 1) + " of 3", DxLogLevel.DebugMessage);
                        retries++;
                        if (retries == 3) retry = false;
                    }
                }
                catch (Exception ee)
                {
                    // Any error reopens the searcher and reader, waits 10 seconds, and counts
                    // toward the same three-attempt limit as searches with no hits.
                    SgSrvApplication.Application.Log.Write(this, "Error deleting \n" + ee, DxLogLevel.Error);
                    SgSrvApplication.Application.Log.Write(this, "Closing indexsearcher and indexreader", DxLogLevel.Error);
                    this.mIndexSearcher.Close();
                    this.mIndexReader.Close();

                    SgSrvApplication.Application.Log.Write(this, "Opening indexsearcher and indexreader", DxLogLevel.Error);
                    mIndexSearcher = new IndexSearcher(mCubesIndexBaseDirPath + @"\Busqueda");
                    mIndexReader = Lucene.Net.Index.IndexReader.Open(mCubesIndexBaseDirPath + @"\Busqueda");
                    SgSrvApplication.Application.Log.Write(this, "Opened indexsearcher and indexreader", DxLogLevel.Error);
                    retries++;
                    if (retries >= 3) retry = false;
                    System.Threading.Thread.Sleep(10000);
                }
            }

            SgSrvApplication.Application.Log.Write(this, "DeleteFromIndex:OUT", DxLogLevel.DebugMessage);
        }

        private void AddToIndex(SgCubeModel aCubeModel)
        {
            try
            {
                if (!IndexingObjectsLoaded) IndexingObjectsLoaded = true;

                SgSrvApplication.Application.Log.Write(this, "Before retrieving information from cube\nID:" + aCubeModel.ID + "\nName:" + aCubeModel.Name, DxLogLevel.DebugMessage);

                SgCubeModel cubeModel = aCubeModel;

                SgCubeSchema cubeSchema = new SgCubeSchema();
                // Preparando la ruta y nombre del cubo descomprimido
                string cubePath = string.Format("{0}{1}", SgSrvApplication.Application.ConfigurationReader["CubesDir"], cubeModel.Location);
                string cubeFileName = System.IO.Path.GetFileName(cubePath);
                string cubeFileDirectory = System.IO.Path.GetDirectoryName(cubePath);
                string cubeTempFileDirectory = cubeFileDirectory + @"\temp\" + cubeFileName;

                bool deleteTmpFolder = true;

                // Extracts the cube archive only when the extracted file is not already present.
                if (!File.Exists(cubeTempFileDirectory)) ProcessExtractCubeZip(aCubeModel);

                cubeSchema.FillFromCubeFileSchema(cubeModel.ID, cubeTempFileDirectory);
                SgSrvApplication.Application.Log.Write(this, "Information retrieved from cube", DxLogLevel.DebugMessage);


                // Produces one Lucene document per level value. The cube id is stored as an exact
                // untokenized term, while the dimension name, level name and value are tokenized
                // for search. For example, two dimensions each with one level of three values give
                // six documents.
                foreach (SgDimensionSchema dimension in cubeSchema.Dimensions)
                {
                    foreach (SgLevelSchema level in dimension.Levels)
                    {
                        foreach (string value in level.Values)
                        {
                            Document doc = new Document();


                            doc.Add(new Field("cubeid", cubeModel.ID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
              
                            doc.Add(new Field("dimension", dimension.Name, Field.Store.YES, Field.Index.TOKENIZED));

                            doc.Add(new Field("level", level.Name, Field.Store.YES, Field.Index.TOKENIZED));
  
                        
                            doc.Add(new Field("term", value, Field.Store.YES, Field.Index.TOKENIZED));

                            int addRetries = 0;
                            // A failed AddDocument is retried every 5 seconds. The failure that
                            // occurs with addRetries already at 10 drops the document without
                            // stopping the loop, so there are 11 attempts.
                            while (true)
                            {
                                try
                                {
                                    mIndexWriter.AddDocument(doc);
                                    break;
                                }
                                catch (System.Exception ec)
                                {
                                    if (addRetries >= 10)
                                    {
                                        break;
                                    }
                                    addRetries++;
                                    SgSrvApplication.Application.Log.Write(this, "Error on document adding.\n" + ec, DxLogLevel.Error);
                                    System.Threading.Thread.Sleep(5000);

                                }
                            }
                        }
                    }
                }
                SgSrvApplication.Application.Log.Write(this, "Finish adding cube data", DxLogLevel.DebugMessage);
                SgSrvApplication.Application.Log.Write(this, "Closing writer", DxLogLevel.DebugMessage);

                // The whole temp folder is deleted after indexing. Failed deletes wait 30 seconds
                // each, and the sixth failure gives up, leaving the folder in place.
                if (deleteTmpFolder)
                {
                    int deleteRetries = 0;
                    while (System.IO.Directory.Exists(cubeFileDirectory + @"\temp"))
                    {
                        try
                        {
                            System.IO.Directory.Delete(cubeFileDirectory + @"\temp", true);
                            deleteTmpFolder = false;
                        }
                        catch (Exception ex)
                        {
                            if (deleteRetries >= 5)
                            {
                                break;
                            }
                            deleteRetries++;
                            SgSrvApplication.Application.Log.Write(this, "Error on deleting temp dir\n" + ex, DxLogLevel.Error);
                            System.Threading.Thread.Sleep(30000);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logs and rethrows, so ProcessIndexingAllModels can skip the cube and
                // ProcessModelOperation can log the failed addition.
                DxApplication.Application.Log.Write(this, "Exception\n" + e, DxLogLevel.Error);
                throw e;
            }
        }

        protected void ProcessExtractCubeZip(SgCubeModel cubeModel)
        {
            string cubePath = string.Format("{0}{1}", SgSrvApplication.Application.ConfigurationReader["CubesDir"], cubeModel.Location);
            string cubeFileName = System.IO.Path.GetFileName(cubePath);
            string cubeFileDirectory = System.IO.Path.GetDirectoryName(cubePath);
            string cubeTempFileDirectory = cubeFileDirectory + @"\temp\" + cubeFileName;


            if (!System.IO.File.Exists(cubeTempFileDirectory))
            {
                // The archive is expected at CubesDir plus the model ID plus the model Name with a
                // .dxc extension. The password is the SgMD5Encrypter encoding of the ID
                // concatenated with the Name, and the contents go into a temp subfolder beside the
                // archive.
                string cubesDir = SgSrvApplication.Application.ConfigurationReader["CubesDir"];
                string passString = cubeModel.ID + cubeModel.Name;
                passString = SgMD5Encrypter.Encode(passString);
                string cubeDir = cubesDir + @"\" + cubeModel.ID;
                string cubeFilePath = cubeDir + @"\" + cubeModel.Name + ".dxc";
                int count = 0;
                // A failed extraction is retried every 5 seconds. The sixth failure gives up
                // without an exception, so AddToIndex continues with whatever was extracted.
                while (true)
                {
                    try
                    {
                        this.ExtractZipCubeFile(cubeFilePath, cubeDir + @"\temp", "", passString);
                        break;
                    }
                    catch (System.Exception ee)
                    {
                        if (count >= 5)
                        {
                            break;
                        }
                        count++;
                        DxApplication.Application.Log.Write(this, "\n" + ee, DxLogLevel.Error);
                        System.Threading.Thread.Sleep(5000);
                    }
                }

            }

        }

        /// <summary>
        /// Descomprime un archivo zip en un directorio.
        /// </summary>
        /// <param name="aZipFilePath">Ruta del archivo zip.</param>
        /// <param name="aDirectory">Directorio destino.</param>
        /// <param name="aFilename">Nombre del archivo a extraer,
        /// en caso de extraer totdos los archivos asigne "".</param>
        /// <param name="aPassword">Contrasena de extraccion.</param>
        private void ExtractZipCubeFile(string aZipFilePath, string aDirectory, string aFilename, string aPassword)
        {
            string zipFilePath = aZipFilePath;
            // The same static code page as in ProcessCompressIndex, so entry names are decoded the
            // way they were encoded.
            ZipStrings.CodePage = 850;

            ZipInputStream zInputStr = new ZipInputStream(File.OpenRead(zipFilePath));

            // The password is applied to the whole stream, so every entry is decrypted with it.
            zInputStr.Password = aPassword;

            ZipEntry zEntry;

            // The destination's full path gets a trailing separator before the prefix test.
            // Without it, a sibling such as C:\c\temp2 would match the prefix C:\c\temp.
            string baseFullPath = Path.GetFullPath(aDirectory);
            if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFullPath += Path.DirectorySeparatorChar;
            }

            while ((zEntry = zInputStr.GetNextEntry()) != null)
            {
                string fullPath = aDirectory + @"\" + zEntry.Name;

                // An entry whose resolved path falls outside the destination folder is logged and
                // skipped, so no file is written for it.
                if (!Path.GetFullPath(fullPath).StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    SgSrvApplication.Application.Log.Write(this, "Zip entry outside of the destination directory ignored: " + zEntry.Name, DxLogLevel.Error);
                    continue;
                }

                FileStream fOut;

                // File.Create truncates an existing file, so a previously extracted copy is
                // overwritten.
                if (File.Exists(fullPath)) //crea el archivo
                {
                    fOut = File.Create(fullPath);
                }
                else
                {
                    try
                    {
                        // Only the destination folder itself is created; a failure there is logged
                        // and File.Create is still attempted.
                        Directory.CreateDirectory(aDirectory);
                    }
                    catch (Exception ee)
                    {
                        SgSrvApplication.Application.Log.Write(this, "Exception:\n" + ee, DxLogLevel.Error);
                    }
                    fOut = File.Create(fullPath);
                }

                byte[] bufferZip = new byte[2048];

                int bytesZip;
                while ((bytesZip = zInputStr.Read(bufferZip, 0, bufferZip.Length)) > 0)
                {
                    fOut.Write(bufferZip, 0, bytesZip);
                }
                fOut.Close();
            }

            zInputStr.Close();
        }

        private void CubeBuildedEvent(object aSource, DxModelUpdatedEventArgs aEventArgs)
        {
            // Whatever update type the event carries, a built cube is always queued as an
            // Addition.
            ProcessModelOperationNeeded(aSource, new DxModelUpdatedEventArgs(aEventArgs.Model, DxModelUpdateType.Addition));
        }

        private void CubeModelRemovedEvent(object aSource, DxModelUpdatedEventArgs aEventArgs)
        {
            // Removal events are queued with their own update type, which ProcessModelOperation
            // handles as a deletion.
            ProcessModelOperationNeeded(aSource, aEventArgs);
        }

        /// <summary>
        /// IDs of users holding the administrator role. The list is computed on the first call that
        /// finds sessions and is then reused for the life of the instance.
        /// </summary>
        private ArrayList administratorsIDs = null;

        public bool AdministratorLogged()
        {
            IList items = SgSrvMainModel.MainModel.SessionModelManager.GetModels();
            // With no open sessions, the queue can be processed at once and the role list is never
            // read.
            if (items == null || items.Count <= 0)
            {
                return false;
            }

            if (this.administratorsIDs == null)
            {
                int administratorID = -1;
                this.administratorsIDs = new ArrayList();
                IList roles = SgSrvMainModel.MainModel.UserRoleModelManager.GetModels();
                foreach (SgUserRoleModel role in roles)
                {
                    // The role is found by comparing its lower-cased name with administrador. The
                    // first match wins.
                    if (role.Name.ToLower() == "administrador")
                    {
                        administratorID = role.ID;
                        break;
                    }
                }
                // If no such role exists, this returns true and leaves the cache as an empty list.
                // Later calls then also return true through the empty-list check, which keeps
                // ProcessUpdates waiting whenever any session is open.
                if (administratorID == -1) return true;
                IList users = SgSrvMainModel.MainModel.UserModelManager.GetModels();
                foreach (SgUserModel user in users)
                {
                    if (user.UserRoleID == administratorID)
                    {
                        this.administratorsIDs.Add(user.ID);
                    }
                }

            }

            if (this.administratorsIDs.Count == 0) return true;

            foreach (SgSessionModel item in items)
            {
                // Returns true as soon as one session belongs to a cached administrator ID.
                if (this.administratorsIDs.Contains(item.UserID))
                {
                    return true;
                }
            }


            return false;
        }
        #endregion

        /// <summary>
        /// A single static lock shared by every instance. Zip creation and extraction, the startup
        /// recovery and GetCRCs all take it. It is Monitor-based, so it can be re-entered by the
        /// thread that already holds it.
        /// </summary>
        public static object IndexLock = new object();
    }
}
