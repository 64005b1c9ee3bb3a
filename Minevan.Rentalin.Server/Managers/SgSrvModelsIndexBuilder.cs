/*
 * Keeps a Lucene full-text index of the server's models in a folder, plus a zipped copy of that
 * folder that is offered to clients, and repairs the pair after an interrupted run. The
 * constructor reads settings, registers twelve model managers and subscribes to their add and
 * remove events, which push operations onto a database-backed queue, then starts InitializeIndexer
 * on its own thread. InitializeIndexer compares the backup zip, the index folder, the zip and the
 * queue's executed items to pick a recovery step or a full rebuild, then starts ProcessUpdates.
 * ProcessUpdates drains the queue on a timer, applies each operation to the index, then optimizes,
 * recompresses, clears executed items and notifies clients. The static IndexLock keeps zip
 * replacement, extraction and CRC reading from overlapping, and a notification file makes an
 * unfinished rebuild repeat on the next start.
 */
using System;
using System.Collections;
using System.Threading;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Documents;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Core.Data;
using Minevan.Rentalin.Server.Data;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Server.Collections;
using Minevan.Rentalin.Common.Actions;
namespace Minevan.Rentalin.Server.Managers
{
	public class SgSrvModelsIndexBuilder
	{        
		#region Private fields
		/// <summary>
		/// Thread running ProcessUpdates; when that loop fails with anything other than a thread
		/// abort, a new thread is created and stored here.
		/// </summary>
		protected Thread mProcessingThread;
		/// <summary>
		/// Base folder with any trailing backslash removed; the index folder "Busqueda" and the
		/// file "ModelsIndex.zip" are both built under it.
		/// </summary>
		protected string mModelsIndexBaseDirPath;
		/// <summary>
		/// Backing flag for IndexingObjectsLoaded; set only by that property and cleared by the
		/// unload methods, never by LoadIndexingObjects itself.
		/// </summary>
		protected bool mIndexingObjectsLoaded;
		/// <summary>
		/// Kind of the last operation applied in the current batch; ProcessModelOperation reads it
		/// to decide whether the reader must be reopened, and ProcessUpdates resets it to NONE
		/// after each batch.
		/// </summary>
		protected DxModelUpdateType mPreviousUpdate;
		protected bool mActivated;
		/// <summary>
		/// Polling delay in seconds, 20 unless configured; it paces the queue loop and the waits
		/// for a rebuild or for a logged administrator.
		/// </summary>
		protected int mQueueProccessingSecondsInterval;
		/// <summary>
		/// Rebuild request; set from configuration, or by InitializeIndexer when the notification
		/// file exists or no recovery rule matches.
		/// </summary>
		protected bool mRebuildIndex;
		/// <summary>
		/// True while ProcessRebuildIndex runs; RebuildIndex and ProcessRebuildIndex return early
		/// on it and ProcessUpdates waits until it clears.
		/// </summary>
		protected bool mRebuildingIndex;
		/// <summary>
		/// Model type to manager; filled once by LoadModelManagers, then used for event
		/// subscription and for full reindexing.
		/// </summary>
		protected Hashtable mModelManagersHashtable;
        /// <summary>
        /// The writer, searcher and reader all point at ModelsIndexDirPath; deletions go through
        /// the reader, so ProcessModelOperation closes the writer before removing documents and
        /// reopens it afterwards.
        /// </summary>
        public IndexWriter mIndexWriter;
        public IndexSearcher mIndexSearcher;
        public IndexReader mIndexReader;
		/// <summary>
		/// One analyzer shared by every writer opened here and by the removal calls.
		/// </summary>
		protected StandardAnalyzer mIndexAnalyzer;
		/// <summary>
		/// Pending index operations, also stored in the database; InitializeIndexer replaces it
		/// with a fresh instance loaded from the database after each recovery step.
		/// </summary>
		protected SgSrvIndexQueueModelArrayList mModelsOperationsList;
		/// <summary>
		/// Thread running InitializeIndexer; Exit aborts it if it is still alive.
		/// </summary>
		protected Thread mInitializationThread;
        protected object mUpdatingIndexLock = new object();
		#endregion

        #region Public properties
		/// <summary>
		/// Static, so every instance shares it; held while the index folder is checked at startup,
		/// while the zip is extracted or rebuilt, and while CRCs are read, so none of these sees a
		/// half-written zip.
		/// </summary>
		public static object IndexLock = new object();

        /// <summary>
        /// Rebuild status wins over queue status, so a rebuild with queued items still reports
        /// rebuilding.
        /// </summary>
        public string State
        {
            get
            {
                if (mRebuildingIndex)
                    return "Reconstruyendo índices";
                return mModelsOperationsList.MoreToProcess ? "Procesando modelos" : "OK";
            }
        }

        /// <summary>
        /// Calls ReadConfigSettings when the base path is empty, which also rereads the interval
        /// and the rebuild flag; a base of "D:\Idx" gives "D:\Idx\ModelsIndex.zip", and ".bck" is
        /// appended to this for the backup name.
        /// </summary>
        public string ModelsIndexZipPath
        {
            get
            {
                if((mModelsIndexBaseDirPath == null ) || (mModelsIndexBaseDirPath == "") )
                {                    
                    ReadConfigSettings();
                }

                return mModelsIndexBaseDirPath + @"\ModelsIndex.zip";
            }
        }

        /// <summary>
        /// Same lazy reading as ModelsIndexZipPath; "D:\Idx" gives "D:\Idx\Busqueda", which must
        /// stay equal to the "Busqueda/" entry prefix written by ProcessCompressIndex.
        /// </summary>
        public string ModelsIndexDirPath
        {
            get
            {
                if((mModelsIndexBaseDirPath == null) || (mModelsIndexBaseDirPath == ""))
                {                    
                    ReadConfigSettings();
                }
                return mModelsIndexBaseDirPath + @"\" + "Busqueda";
            }
        }

        /// <summary>
        /// Setting true retries LoadIndexingObjects without limit, and after each failure wipes the
        /// index folder and recreates it empty so the next try opens a brand-new index; any content
        /// lost this way comes back only through later operations or a rebuild. Setting false
        /// closes all three Lucene objects. Assigning the current value does nothing.
        /// </summary>
        protected bool IndexingObjectsLoaded
        {
            get
            {
                return mIndexingObjectsLoaded;
            }
            set
            {
                if(value != mIndexingObjectsLoaded)
                {
                    if(value)
                    {
                        while(!LoadIndexingObjects())
                        {
                            // ProcessDeleteIndexDirectory sets this property to false; the flag is
                            // still false here, so that call does not recurse.
                            ProcessDeleteIndexDirectory();
                            Directory.CreateDirectory(ModelsIndexDirPath);
                        }

                        mIndexingObjectsLoaded = value;
                    }
                    else
                    {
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
        #endregion

		#region Constructors
		/// <summary>
		/// Managers are subscribed before Initialize runs, so events raised during initialization
		/// are still queued; Initialize returns at once and all index work happens on the threads
		/// it starts.
		/// </summary>
		public SgSrvModelsIndexBuilder()
		{
			mProcessingThread = null;
			mModelManagersHashtable = new Hashtable();
			
			mModelsOperationsList = new SgSrvIndexQueueModelArrayList( );
			mActivated = false;
			mIndexingObjectsLoaded = false;
			mRebuildingIndex = false;
			mIndexAnalyzer = new StandardAnalyzer();
			mPreviousUpdate = DxModelUpdateType.NONE;
			mQueueProccessingSecondsInterval = 20;
			ReadConfigSettings();
			LoadModelManagers();
			foreach (SgSrvModelManager lManager in mModelManagersHashtable.Values)
			{
				// Only ModelAdded and ModelRemoved are subscribed; both go to one handler, which
				// takes the operation kind from the event arguments.
				lManager.ModelAdded += new DxModelUpdateEventHandler(ProcessModelOperationNeeded);
				lManager.ModelRemoved += new DxModelUpdateEventHandler(ProcessModelOperationNeeded);
			}
			Initialize();
		}
		#endregion		
	
		#region Protected methods

		/// <summary>
		/// Marked as a background thread, so it does not keep the process alive; the name is only
		/// for diagnostics.
		/// </summary>
		protected void InitializeProcessingThread() 
		{
			mProcessingThread = new Thread(new ThreadStart(ProcessUpdates));
			mProcessingThread.Name = AppDomain.CurrentDomain.FriendlyName + " Processing Models Indexing Initialize";
			mProcessingThread.IsBackground = true;
			mProcessingThread.Start();
		}
		
		/// <summary>
		/// Hashtable.Add throws on a duplicate key, so this must run once per instance; it reads
		/// every manager from the shared main model.
		/// </summary>
		protected void LoadModelManagers()
		{
			mModelManagersHashtable.Add(typeof(SgCubeModel), SgSrvMainModel.MainModel.CubeModelManager);
			mModelManagersHashtable.Add(typeof(SgDataMartModel), SgSrvMainModel.MainModel.DataMartModelManager);
			mModelManagersHashtable.Add(typeof(SgDataSourceModel), SgSrvMainModel.MainModel.DataSourceModelManager);
			mModelManagersHashtable.Add(typeof(SgJobModel), SgSrvMainModel.MainModel.JobModelManager);
			mModelManagersHashtable.Add(typeof(SgReportModel), SgSrvMainModel.MainModel.ReportModelManager);
			mModelManagersHashtable.Add(typeof(SgReportBookModel), SgSrvMainModel.MainModel.ReportBookModelManager);
			mModelManagersHashtable.Add(typeof(SgRepositoryModel), SgSrvMainModel.MainModel.RepositoryModelManager);
			mModelManagersHashtable.Add(typeof(SgTaskModel), SgSrvMainModel.MainModel.TaskModelManager);
			mModelManagersHashtable.Add(typeof(SgToolModel), SgSrvMainModel.MainModel.ToolModelManager);
			mModelManagersHashtable.Add(typeof(SgToolFileModel), SgSrvMainModel.MainModel.ToolFileModelManager);
			mModelManagersHashtable.Add(typeof(SgUserModel), SgSrvMainModel.MainModel.UserModelManager);
			mModelManagersHashtable.Add(typeof(SgUserRoleModel), SgSrvMainModel.MainModel.UserRoleModelManager);					
		}

		/// <summary>
		/// A missing or non-numeric interval keeps the current value (20 by default); " 30 " is
		/// trimmed and parsed as 30. An empty index path falls back to a folder next to the
		/// application, and one trailing backslash is removed, so "D:\Idx\" becomes "D:\Idx".
		/// </summary>
		protected void ReadConfigSettings()
		{
			string lSecondsIntervalString = SgSrvApplication.Application.ConfigurationReader["QueueProccessingSecondsInterval"];
			if (lSecondsIntervalString!=null)
			{
				try
				{
					int lSecondsInterval = int.Parse(lSecondsIntervalString.Trim());
					mQueueProccessingSecondsInterval = lSecondsInterval;
				}
				catch(Exception)
				{
                    // ignorar error
				}
			}

            mModelsIndexBaseDirPath = SgSrvApplication.Application.ConfigurationReader["ModelsIndexDir"];
            if((mModelsIndexBaseDirPath == null) || (mModelsIndexBaseDirPath.Trim().Length == 0) )
            {
                mModelsIndexBaseDirPath = AppDomain.CurrentDomain.BaseDirectory + @"ModelsIndexServ";
            }
            else
            {
                if(mModelsIndexBaseDirPath.EndsWith(@"\"))
                {
                    mModelsIndexBaseDirPath = mModelsIndexBaseDirPath.Remove(mModelsIndexBaseDirPath.Length - 1,1);
                }
            }

            // bool.Parse accepts "true" or "false" in any letter case; anything else, or an empty
            // value, means no rebuild on start.
            string lRebuildModelsIndexOnInit = SgSrvApplication.Application.ConfigurationReader["RebuildModelsIndexOnInit"];
            if((lRebuildModelsIndexOnInit == null) || (lRebuildModelsIndexOnInit.Trim().Length == 0))
            {
                mRebuildIndex = false;
            }
            else
            {
                try
                {
                    mRebuildIndex = bool.Parse(lRebuildModelsIndexOnInit);
                }
                catch(Exception)
                {
                    mRebuildIndex = false;
                }
            }
		}
                
        /// <summary>
        /// This thread is not marked as background, unlike the processing thread; Exit aborts it if
        /// it is still running.
        /// </summary>
        protected void Initialize()
        {
            mInitializationThread = new Thread(new ThreadStart(InitializeIndexer));
            mInitializationThread.Name = AppDomain.CurrentDomain.FriendlyName + @"Models Initialize";
            mInitializationThread.Start();
        }

        /// <summary>
        /// Reads the on-disk and database state and picks a recovery rule; ProcessUpdates marks
        /// items processed, then compresses (renaming the old zip to .bck first), then deletes
        /// executed items, so each combination of flags points to the stage where a previous run
        /// stopped.
        /// </summary>
        protected void InitializeIndexer()
        {
            bool lBakFileCreated = false;
            bool lIndexFolderExist = false;
            bool lZipFileExist = false;
            bool lZipFileCorrect = false;
            bool lBDExecutedItemsExist = false;
            bool lBDNotExecutedItemsExist = false;

            try
            {
                // When the configuration already asks for a rebuild, every check is skipped and
                // the rebuild starts after the processing thread.
                if(!mRebuildIndex)
                {
                    lock(IndexLock)
                    {                        
                        // ProcessRebuildIndex creates this file at its start and deletes it only
                        // on success, so its presence means a rebuild was cut short.
                        if(File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"\rebuildingmodelsindex.notification"))
                        {
                            mRebuildIndex = true;
                        }
                        else
                        {
                            // Loads the queue so HasProcessed and HasNotProcessed reflect the
                            // persisted items.
                            mModelsOperationsList.LoadFromDatabase();
    
                            //Cargar el indexador para chequeos, si no existe el directorio se crea
                            lIndexFolderExist = LoadIndexingObjects();
                            UnloadIndexingObjects(true);

                            lBakFileCreated = File.Exists(ModelsIndexZipPath + ".bck");
                            lZipFileExist = File.Exists(ModelsIndexZipPath);
                            // The check runs only when a zip exists; ProcessCheckZipFile deletes a
                            // zip that fails extraction, while lZipFileExist keeps its earlier
                            // value.
                            lZipFileCorrect = (lZipFileExist) && (ProcessCheckZipFile());
                            lBDExecutedItemsExist = mModelsOperationsList.HasProcessed;
                            lBDNotExecutedItemsExist = mModelsOperationsList.HasNotProcessed;
                            
                            // No backup but executed items: the run stopped after applying items
                            // and before compression began, so the folder holds changes the zip
                            // lacks; the folder is replaced from the zip and ChangeProcessedItems
                            // is called on the processed items before the queue is reloaded.
                            if((!lBakFileCreated) && (lIndexFolderExist != false) && (lZipFileExist != false) && (lBDExecutedItemsExist != false))
                            {
                                DxApplication.Application.Log.Write(this, "PROCESS 1", DxLogLevel.DEBUG);
                                ProcessUncompressIndex();
                                ProcessChangeExecutedState();

                                mModelsOperationsList = new SgSrvIndexQueueModelArrayList();
                                mModelsOperationsList.LoadFromDatabase();
                            }                            
                            else if((lBakFileCreated) && (lIndexFolderExist != false) && (((lZipFileExist != false) && (lZipFileCorrect == false)) || (lZipFileExist == false)) && (lBDExecutedItemsExist != false) )
                            {
                                DxApplication.Application.Log.Write(this, "PROCESS 2", DxLogLevel.DEBUG);
                                ProcessCompressIndex();
                                ProcessEraseBdExecutedItems();
                                ProcessEraseBckFile();

                                mModelsOperationsList = new SgSrvIndexQueueModelArrayList();
                                mModelsOperationsList.LoadFromDatabase();
                            }                            
                            else if((lBakFileCreated) && (lIndexFolderExist != false) && (lZipFileExist != false) && (lBDExecutedItemsExist != false) )
                            {
                                DxApplication.Application.Log.Write(this, "PROCESS 3", DxLogLevel.DEBUG);
                                ProcessEraseBdExecutedItems();
                                ProcessEraseBckFile();

                                mModelsOperationsList = new SgSrvIndexQueueModelArrayList();
                                mModelsOperationsList.LoadFromDatabase();
                            }                            
                            else if((lBakFileCreated) && (lIndexFolderExist != false) && (lZipFileExist != false) && (lBDExecutedItemsExist == false) )
                            {
                                DxApplication.Application.Log.Write(this, "PROCESS 4", DxLogLevel.DEBUG);
                                ProcessEraseBckFile();
                                mModelsOperationsList = new SgSrvIndexQueueModelArrayList();
                                mModelsOperationsList.LoadFromDatabase();
                            }
                            else if((!lBakFileCreated) && (lIndexFolderExist != false) && (lZipFileExist != false) && (lBDExecutedItemsExist == false) )
                            {
                                DxApplication.Application.Log.Write(this, "PROCESS 5", DxLogLevel.DEBUG);
                                // Nada. No hay nada que hacer. Esto es cuando
                                // el servidor recibe una señal para cerrar y están todos los 
                                // elementos procesados pero no terminó de comprimir
                            }
                            else
                            {
                                DxApplication.Application.Log.Write(this, "PROCESS 6", DxLogLevel.DEBUG);
                                // Aqui no se cumple ninguna de las reglas anteriores, es decir, o se borró
                                // algún archivo del indice, o se borró todo el indice, o no existen 
                                // datos en la base de datos cuando de detectaron los archivos 
                                // del índice, o no existian los archivos del índice de nungún tipo
                                // por lo que se debe reconstruir totalmente.
                                // Ya pasan aqui todos los reacomodos que se deben hacer en caso de 
                                // errores en el funcionamiento normal del indexador
                                mRebuildIndex = true;
                            }

                            DxApplication.Application.Log.Write(this, "Zip Backup File Created: "+lBakFileCreated, DxLogLevel.DEBUG);
                            DxApplication.Application.Log.Write(this, "Index Folder Exists: " + lIndexFolderExist, DxLogLevel.DEBUG);
                            DxApplication.Application.Log.Write(this, "Zip File Exists: " + lZipFileExist, DxLogLevel.DEBUG);
                            DxApplication.Application.Log.Write(this, "Zip File Correct: " + lZipFileCorrect, DxLogLevel.DEBUG);
                            DxApplication.Application.Log.Write(this, "BD Executed Items Exist: " + lBDExecutedItemsExist, DxLogLevel.DEBUG);
                            DxApplication.Application.Log.Write(this, "BD Not Executed Items Exist: " + lBDNotExecutedItemsExist, DxLogLevel.DEBUG);
                        }
                    }
                }
                
                
                // The processing thread starts before any rebuild; its first look at
                // mRebuildingIndex comes after a 2-second delay, and while a rebuild runs it waits
                // in a loop.
                InitializeProcessingThread();
                if (mRebuildIndex)
                {
                    ProcessRebuildIndex();
                }
            }
            catch(Exception lException)
            {
                // An exception here ends initialization; when it is raised before
                // InitializeProcessingThread, no processing thread is started.
                DxApplication.Application.Log.Write(this, "FATAL ERROR ON INITIALIZATION\n" + lException, DxLogLevel.ERROR);
            }            
        }

        /// <summary>
        /// Hands the queue's processed items to the queue manager; used only by recovery rule 1.
        /// </summary>
        protected void ProcessChangeExecutedState()
        {
            SgSrvMainModel.MainModel.IndexQueueItemModelManager.ChangeProcessedItems();
        }

        /// <summary>
        /// Removes executed queue items from the database; the loaded queue object is replaced
        /// afterwards by the callers.
        /// </summary>
        protected void ProcessEraseBdExecutedItems()
        {
            SgSrvMainModel.MainModel.IndexQueueItemModelManager.DeleteExecutedItems();
        }

        /// <summary>
        /// Closes the Lucene objects so no file in the folder is held open, deletes the folder,
        /// then extracts the zip into the base folder; its entries carry the "Busqueda/" prefix, so
        /// extraction recreates ModelsIndexDirPath. Directory.Delete throws when the folder is
        /// missing. The objects are reopened only if they were open before.
        /// </summary>
        protected void ProcessUncompressIndex()
        {
            lock(IndexLock)
            {    
                bool lWasLoaded = IndexingObjectsLoaded;
                
                if(IndexingObjectsLoaded)
                {
                    IndexingObjectsLoaded = false;
                }

                Directory.Delete(ModelsIndexDirPath,true);
                
                FastZip lZipObject = new FastZip();
                lZipObject.ExtractZip(ModelsIndexZipPath, mModelsIndexBaseDirPath, "");
                
                if(lWasLoaded)
                {
                    IndexingObjectsLoaded = true;
                }
            }
        }

        /// <summary>
        /// Reads the CRCs under IndexLock so the zip cannot be replaced while it is read; each
        /// hashtable value is passed as Add's first argument and its key as the second, in the
        /// hashtable's unspecified order.
        /// </summary>
        public DxParameterCollection GetCRCs()
        {
            lock(IndexLock)
            {    
                Hashtable lCrcFiles = SgCRCReader.GetCRCsFromZIP(ModelsIndexZipPath);

                DxParameterCollection lReturnCollection = new DxParameterCollection();

                foreach(string lCrcFile in lCrcFiles.Keys)
                {
                    lReturnCollection.Add((string) lCrcFiles[lCrcFile],lCrcFile);
                }

                return lReturnCollection;
            }

        }

        /// <summary>
        /// The rename to .bck is the marker InitializeIndexer relies on: while it exists, the zip
        /// on disk may be incomplete. The old backup is removed, the zip renamed, a new zip written
        /// from the folder, and the backup removed again; the Lucene objects are closed throughout
        /// so their files are complete and not held open.
        /// </summary>
        protected void ProcessCompressIndex()
        {
            lock(IndexLock)
            {    
                //Descargar indice
                bool lWasLoaded = IndexingObjectsLoaded;
                if(IndexingObjectsLoaded)
                {
                    IndexingObjectsLoaded = false;
                }

                //Borrar el .bck en caso de existir
                ProcessEraseBckFile();  


                // Up to eleven rename attempts: failures with the count at 0 through 9 retry after
                // 2 seconds, and the eleventh failure breaks out. Between attempts the clients'
                // open index downloads are closed, since an open download handle can block the
                // move.
                int lAttemptCount = 0;
                //Renombrar el zip como .bck
                while(File.Exists(ModelsIndexZipPath))
                {
                    try
                    {                        
                        File.Move(ModelsIndexZipPath, ModelsIndexZipPath + ".bck");
                        break;
                    }
                    catch(Exception lTopException)
                    {
                        if(lAttemptCount >= 10)
                        {
                            break;
                        }

                        lAttemptCount++;
                        DxApplication.Application.Log.Write(this,"Error moving zip file to bck file.\nException: " + lTopException, DxLogLevel.ERROR);

                        IList lConnectionsList = SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModels();
                        foreach(SgSessionModel lSessionModel in lConnectionsList)
                        {
                            lSessionModel.CloseFileHandlersForDownloadType(SgDownloadModelType.INDEX);

                            SgSrvApplication.Application.Log.Write(this, "Closing connections for compression", DxLogLevel.DEBUG);
                            SgSrvApplication.Application.Log.Write(this, lSessionModel.GetBlocksInformation(), DxLogLevel.DEBUG);
                        }

                        if(mRebuildingIndex)
                        {
                            DxApplication.Application.Log.Write(this, "The builder is rebuilding", DxLogLevel.INFORMATIVE);
                        }

                        DxApplication.Application.Log.Write(this, "Waiting 2 seconds to retry...", DxLogLevel.ERROR);
                        Thread.Sleep(2000);
                    }

                }

                // If the rename never succeeded, File.Create truncates the existing zip and writes
                // over it.
                string[] lFileNamesArray = Directory.GetFiles(ModelsIndexDirPath);
                // A static SharpZipLib setting that controls how entry names are encoded, for
                // every zip operation in the process.
                ZipStrings.CodePage = 850;
                ZipOutputStream lOutputStream = new ZipOutputStream(File.Create(ModelsIndexZipPath));
                try
                {
                    lOutputStream.SetLevel(9); // 0 - store only to 9 - means best compression
                    // One 4 KB buffer is reused for every file.
                    byte[] lBuffer = new byte[4096];
                    foreach(string lFileName in lFileNamesArray)
                    {
                        // Skips names from the earlier listing that no longer exist. Subfolders
                        // are not listed, so only files directly in the index folder are zipped.
                        if(File.Exists(lFileName))
                        {
                            // The "Busqueda/" prefix is what lets extraction into the base folder
                            // recreate the index folder.
                            ZipEntry lEntry = new ZipEntry("Busqueda/" + Path.GetFileName(lFileName));
                            lEntry.DateTime = DateTime.Now;
                            lOutputStream.PutNextEntry(lEntry);

                            FileStream lFileStream = File.OpenRead(lFileName);
                            try
                            {
                                int lSourceBytes;
                                // The last read returns 0, so the final Write call writes no bytes
                                // and the loop ends.
                                do
                                {
                                    lSourceBytes = lFileStream.Read(lBuffer, 0, lBuffer.Length);
                                    lOutputStream.Write(lBuffer, 0, lSourceBytes);
                                } while (lSourceBytes > 0);
                                lFileStream.Close();
                            }
                            finally
                            {
                                if(lFileStream != null)
                                {
                                    lFileStream.Dispose();
                                }
                            }
                        }
                    }
                    // Finish writes the zip's central directory; without it the archive cannot be
                    // opened.
                    lOutputStream.Finish();
                    lOutputStream.Close();
                }
                finally
                {
                    if(lOutputStream != null)
                    {
                        lOutputStream.Dispose();
                    }
                }

                //Borrar bck
                ProcessEraseBckFile();

                //Recargar
                if(lWasLoaded)
                {
                    IndexingObjectsLoaded = true;
                }
            }

        }

        /// <summary>
        /// Deleting a missing file is not an error, so the loop ends as soon as the backup is gone;
        /// up to eleven failed deletes, 2 seconds apart, before giving up with the file still
        /// present.
        /// </summary>
        protected void ProcessEraseBckFile()
        {
            int lAttemptCount = 0;
            while(File.Exists(ModelsIndexZipPath + ".bck"))
            {
                try
                {
                    File.Delete(ModelsIndexZipPath + ".bck");
                }
                catch(Exception lTopException)
                {
                    if(lAttemptCount >= 10)
                    {
                        break;
                    }

                    lAttemptCount++;
                    DxApplication.Application.Log.Write(this,"Error deleting the index bck file.\nException: " + lTopException, DxLogLevel.ERROR);

                    if(mRebuildingIndex)
                    {
                        DxApplication.Application.Log.Write(this, "The builder is rebuilding", DxLogLevel.INFORMATIVE);
                    }
                    DxApplication.Application.Log.Write(this, "Waiting 2 seconds to retry...", DxLogLevel.ERROR);
                    Thread.Sleep(2000);
                }

            }
        }

        /// <summary>
        /// Applies the items from last to first and marks each processed in the database right
        /// after applying it. It does nothing on a null list or when the Lucene objects are not
        /// loaded, unlike ProcessModelOperation, which loads them itself.
        /// </summary>
        protected void ProcessBdNotExecutedItems(IList aNotExecutedItems)
        {
            if(aNotExecutedItems == null)
            {
                return;
            }
            
            if(!IndexingObjectsLoaded)
            {
                return;
            }

            for(int x = aNotExecutedItems.Count - 1; x >= 0 ; x--)
            {
                SgSrvIndexQueueItemModel lItem = (SgSrvIndexQueueItemModel) aNotExecutedItems[x];                
                ProcessModelOperation(lItem);
                SgSrvMainModel.MainModel.IndexQueueItemModelManager.ChangeNotProcessedToProcessed(lItem.ID);
            }
        }

        /// <summary>
        /// Tests the zip by extracting it fully into a temporary folder named after the current
        /// tick count and deleting that folder. Three attempts, 500 ms apart; a failure to delete
        /// the temporary folder also counts. After the third failure the zip is deleted (up to
        /// eleven tries, 5 seconds apart) and false is returned, so false also means the zip is
        /// probably gone.
        /// </summary>
        protected bool ProcessCheckZipFile()
        {
            string lTempPath = Path.GetTempPath()
                + @"\" + DateTime.Now.Ticks;
            FastZip lZipObject = new FastZip();
            int lTryNumber = 0;
            
            try
            {
                int lHowManyAttempts = 0;
                int lMaxAttempts = 3;

                while(true)
                {
                    try
                    {                    
                        lZipObject.ExtractZip(ModelsIndexZipPath, lTempPath, "");
                        Directory.Delete(lTempPath,true);
                        break;
                    }
                    catch(Exception lTopException)
                    {
                        DxApplication.Application.Log.Write(this, "Exception:" + lTopException, DxLogLevel.ERROR);
                        lHowManyAttempts++;

                        if(lHowManyAttempts == lMaxAttempts)
                        {
                            throw lTopException;
                        }
                        else
                        {
                            Thread.Sleep(500);
                        }
                    }
                }
                 
            }
            catch(Exception lException)
            {
                DxApplication.Application.Log.Write(this, "Exception on Zip Index File check:\n" + lException, DxLogLevel.ERROR);
                
                while(File.Exists(ModelsIndexZipPath))
                {
                    try
                    {
                        File.Delete(ModelsIndexZipPath);
                    }
                    catch(Exception lTopException)
                    {
                        if(lTryNumber >= 10)
                        {
                            break;
                        }
                        
                        lTryNumber++;
                        DxApplication.Application.Log.Write(this, "Exception on Zip Index File deleteion:\n" + lTopException, DxLogLevel.ERROR);
                        Thread.Sleep(5000);
                    }               
                }

                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Closes the index first; File.Delete does not throw for a missing file, so both names can
        /// be deleted in one try even when only one exists. Failures close the clients' index
        /// downloads and retry up to eleven times, 2 seconds apart.
        /// </summary>
        protected void ProcessDeleteCompressedFiles()
        {
            int lTryNumber = 0;
            //Descargar indice
            IndexingObjectsLoaded = false;
                     
            while((File.Exists(ModelsIndexZipPath)) || (File.Exists(ModelsIndexZipPath + ".bck")))
            {
                try
                {
                    File.Delete(ModelsIndexZipPath);
                    File.Delete(ModelsIndexZipPath + ".bck");
                    break;
                }
                catch(Exception lTopException)
                {
                    if(lTryNumber >= 10)
                    {
                        break;
                    }

                    lTryNumber++;
                    DxApplication.Application.Log.Write(this, "Error when trying to delete compressed index:\n" + lTopException + "\n" + "Waiting 2 seconds to retry", DxLogLevel.ERROR);

                    IList lConnectionsList = SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModels();
                    foreach(SgSessionModel lSessionModel in lConnectionsList)
                    {
                        lSessionModel.CloseFileHandlersForDownloadType(SgDownloadModelType.INDEX);

                        SgSrvApplication.Application.Log.Write(this, "Closing connections for deletion", DxLogLevel.DEBUG);
                        SgSrvApplication.Application.Log.Write(this, lSessionModel.GetBlocksInformation(), DxLogLevel.DEBUG);
                    }

                    Thread.Sleep(2000);
                }
            }
        }

        /// <summary>
        /// The index is closed first so Lucene releases its files; failed deletes retry up to
        /// eleven times, 2 seconds apart, and after that the folder may remain.
        /// </summary>
        protected void ProcessDeleteIndexDirectory()
        {

            IndexingObjectsLoaded = false;

            int lLoopCount = 0;


            //Borrar el directorio del indice, en caso de existir
            while(Directory.Exists(ModelsIndexDirPath))
            {
                try
                {
                    Directory.Delete(ModelsIndexDirPath,true);
                    break;
                }
                catch(Exception lTopException)
                {
                    if(lLoopCount >= 10)
                    {
                        break;
                    }

                    lLoopCount++;
                    DxApplication.Application.Log.Write(this, "Error when trying to delete directory index:\n" + lTopException + "\n" + "Waiting 2 seconds to retry", DxLogLevel.ERROR);
                    Thread.Sleep(2000);
                }
            }
        }
        
        /// <summary>
        /// Without a zip, an error action with a null model is queued instead. Otherwise a block
        /// describing the zip is registered before the update action that refers to it is queued.
        /// </summary>
        protected void ProcessSendIndexToClients()
        {
            SgSrvMainModel lMainModel = SgSrvApplication.Application.SrvMainModel;

            if(!File.Exists(ModelsIndexZipPath))
            {
                SgSrvApplication.Application.UpdateManager.Add(SgActionName.ModelsIndexGetError, (SgModel) null);
                return;
            }

            // The model is built with 0, and its description is copied onto the block.
            SgModelsIndexModel lModelsIndexObject = new SgModelsIndexModel(0);
            SgBlockInfoModel lBlockInfo = SgBlockInfoModel.CreateInstance(ModelsIndexZipPath, "", "", lModelsIndexObject);
            lBlockInfo.Description = lModelsIndexObject.Description;

            SgSrvApplication.Application.UpdateManager.AddBlock(lBlockInfo);
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.ModelsIndexUpdate, lBlockInfo);
        }

        /// <summary>
        /// Runs on an empty folder prepared by ProcessRebuildIndex, so loading creates a new index.
        /// Each manager is polled every 5 seconds, without limit, until it reports initialized; a
        /// model that fails to index is logged, followed by a 2-second pause, and skipped rather
        /// than ending the rebuild.
        /// </summary>
        protected void ProcessIndexingAllModels()
        {
            IndexingObjectsLoaded = true;

            foreach(SgSrvModelManager lManager in mModelManagersHashtable.Values)
            {
                while(!lManager.Initialized)
                {
                    DxApplication.Application.Log.Write(this, "Manager of type \"" + lManager.GetType() + @""" isn't initialized yet", DxLogLevel.DEBUG);
                    DxApplication.Application.Log.Write(this, "Waiting 5 seconds to retry...", DxLogLevel.DEBUG);
                    Thread.Sleep(5000);
                }

                IList lModelsList = lManager.GetModels();
                if((lModelsList != null) && (lModelsList.Count > 0))
                {
                    for(int x = 0 ; x < lModelsList.Count ; x++)
                    {
                        DxModel lModel = (DxModel) lModelsList[x];
                        try
                        {
                            lManager.AddModelToIndex(lModel, mIndexWriter);
                        }
                        catch(Exception exception)
                        {
                            SgSrvApplication.Application.Log.Write(this, "Error when adding document.\n" + exception, DxLogLevel.ERROR);
                            Thread.Sleep(2000);
                        }
                    }
                }
            }

            // Optimizing once after all additions merges the index segments written during the
            // loop.
            mIndexWriter.Optimize();            
        }

        /// <summary>
        /// Public entry that runs the rebuild on a new thread and returns at once;
        /// ProcessRebuildIndex checks the same flag again before starting.
        /// </summary>
        public void RebuildIndex()
        {
            if(mRebuildingIndex)
            {
                return;
            }

            Thread lRebuildingThread = new Thread(new ThreadStart(ProcessRebuildIndex));
            lRebuildingThread.Start();
        }

        /// <summary>
        /// The notification file is written first and removed only after the new zip is written and
        /// the index reopened, so a failure or shutdown in between makes the next start rebuild
        /// again. The queued operations are discarded in memory and in the database, since
        /// reindexing every model covers them. The flag is cleared in finally even on failure, but
        /// the end log line is then skipped. No client notification is sent here.
        /// </summary>
        protected void ProcessRebuildIndex()
        {
            if(mRebuildingIndex)
            {
                return;
            }
            DxApplication.Application.Log.Write(this, "Starting the rebuild of the models index", DxLogLevel.DEBUG);


            mRebuildingIndex = true;

            try
            {
            if(!System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"\rebuildingmodelsindex.notification"))
            {
                // AppendText creates the file when missing; closing at once leaves an empty
                // marker.
                File.AppendText(AppDomain.CurrentDomain.BaseDirectory + @"\rebuildingmodelsindex.notification").Close();
            }

            IndexingObjectsLoaded = false;

            mModelsOperationsList.Clear();
            mModelsOperationsList.ClearFromDatabase();            

            ProcessDeleteCompressedFiles();
            ProcessDeleteIndexDirectory();

            Directory.CreateDirectory(ModelsIndexDirPath);

            ProcessIndexingAllModels();

            ProcessCompressIndex();

            IndexingObjectsLoaded = true; 

            if(System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"\rebuildingmodelsindex.notification"))
            {
                File.Delete(AppDomain.CurrentDomain.BaseDirectory + @"\rebuildingmodelsindex.notification");
            }
            }
            finally
            {
                mRebuildingIndex = false;
            }

            DxApplication.Application.Log.Write(this, "Finishing the rebuild of the models index", DxLogLevel.DEBUG);
        }

        /// <summary>
        /// Returns true early only when the loaded flag is set; success does not set that flag,
        /// which is left to the caller. Leftover write.lock and commit.lock files in the index
        /// folder would stop Lucene from opening it, so they are deleted first. A folder with files
        /// is opened for appending (create false); an empty one gets a new index (create true). Any
        /// exception is logged and returns false.
        /// </summary>
        public bool LoadIndexingObjects()
        {
            if(mIndexingObjectsLoaded)
            {
                return true;
            }

            try
            {
                if(File.Exists(ModelsIndexDirPath + @"\write.lock"))
                {
                    DxApplication.Application.Log.Write(this, "Writer lock file exist, proceding to delete", DxLogLevel.INFORMATIVE);
                    File.Delete(ModelsIndexDirPath + @"\write.lock");
                }

                if(File.Exists(ModelsIndexDirPath + @"\commit.lock"))
                {
                    DxApplication.Application.Log.Write(this, "Commit lock file exist, proceding to delete", DxLogLevel.INFORMATIVE);
                    File.Delete(ModelsIndexDirPath + @"\commit.lock");
                }

                if (!Directory.Exists(ModelsIndexDirPath))
                {
                    Directory.CreateDirectory(ModelsIndexDirPath);
                }

                if (Directory.GetFiles(ModelsIndexDirPath).Length > 0)
                {
                    mIndexWriter = new IndexWriter(ModelsIndexDirPath, mIndexAnalyzer, false);
                }
                else
                {
                    DxApplication.Application.Log.Write(this, "Directory is empty, creating new index", DxLogLevel.DEBUG);
                    mIndexWriter = new IndexWriter(ModelsIndexDirPath, mIndexAnalyzer, true);
                }

                mIndexSearcher = new IndexSearcher(ModelsIndexDirPath);
                mIndexReader = IndexReader.Open(ModelsIndexDirPath);
            }
            catch(Exception lException)
            {
                DxApplication.Application.Log.Write(this, "Error when loading the indexing objects.Exception:\n" + lException, DxLogLevel.ERROR);
                return false;
            }

            return true;
        }

        /// <summary>
        /// With true, the objects are closed whenever a writer exists, whatever the flag says;
        /// InitializeIndexer needs this after calling LoadIndexingObjects directly. If one Close
        /// throws, the remaining ones are skipped, but the flag is still cleared.
        /// </summary>
        public void UnloadIndexingObjects(bool ignoreLoaded)
        {
            if (!ignoreLoaded)
            {
                UnloadIndexingObjects();
                return;
            }

            if (mIndexWriter == null)
            {
                return;
            }
            try
            {
                mIndexWriter.Close();
                mIndexSearcher.Close();
                mIndexReader.Close();

                mIndexingObjectsLoaded = false;
            }
            catch (Exception exception)
            {
                DxApplication.Application.Log.Write(this, "Exception\n" + exception, DxLogLevel.ERROR);
                mIndexingObjectsLoaded = false;
            }
        }

        /// <summary>
        /// Does nothing while the flag is false. There is no exception handling here, so a failing
        /// Close leaves the flag true and propagates.
        /// </summary>
        public void UnloadIndexingObjects()
        {
            if (!mIndexingObjectsLoaded)
            {
                return;
            }

            mIndexWriter.Close();
            mIndexSearcher.Close();
            mIndexReader.Close();
            mIndexingObjectsLoaded = false;
        }

        /// <summary>
        /// Opens the Lucene objects when needed, applies one queued operation, and always reopens
        /// the reader at the end so later searches see the result. Errors inside a case are logged
        /// and swallowed, so the caller still marks the item as processed. An update type with no
        /// case, such as NONE, only reopens the reader.
        /// </summary>
        protected void ProcessModelOperation(SgSrvIndexQueueItemModel aItem)
		{
            SgSrvApplication.Application.Log.Write(this, "ProcessModelOperation:IN", DxLogLevel.DEBUG);
            SgSrvApplication.Application.Log.Write(this, "Operation: " + aItem.UpdateType, DxLogLevel.DEBUG);
            SgSrvApplication.Application.Log.Write(this, "Previous operation: " + mPreviousUpdate, DxLogLevel.DEBUG);
            if (!IndexingObjectsLoaded)
            { 
                IndexingObjectsLoaded = true;
            }

			switch (aItem.UpdateType)
			{
				case DxModelUpdateType.ADDITION:
					try
					{
                        // After a deletion the reader has already been committed; it is closed
                        // during the addition and reopened after it.
                        if (mPreviousUpdate == DxModelUpdateType.DELETION)
                        {
                            mIndexReader.Close();
                        }

                        // A queue item may carry only an ID; the model is then fetched from its
                        // manager before indexing.
                        if (aItem.Model == null)
                        { 
                            DxModel lModel = aItem.ModelManager.GetModelByID( aItem.ModelID);
                            aItem.ModelManager.AddModelToIndex( lModel, mIndexWriter);
                        }
                        else
                        {
                            aItem.ModelManager.AddModelToIndex( aItem.Model, mIndexWriter);
                        }

                        if (mPreviousUpdate == DxModelUpdateType.DELETION)
                        {
                            mIndexReader = IndexReader.Open(ModelsIndexDirPath);
                        }
						mPreviousUpdate = DxModelUpdateType.ADDITION;
					}
					catch (Exception exception)
					{
						SgSrvApplication.Application.Log.Write(this, "exception en processModelOper ADDITION\n" + exception, DxLogLevel.INFORMATIVE);
					}
					break;

				case DxModelUpdateType.UPDATE:
					try
					{
                        DxApplication.Application.Log.Write(this, "Checking if needs an update", DxLogLevel.DEBUG);
                        // The manager decides from the current and outdated models whether the
                        // indexed fields changed; when they did not, the index is left untouched.
                        if (aItem.ModelManager.ModelNeedsIndexUpdate(aItem.Model, aItem.OutdatedModel))
                        {

                            DxApplication.Application.Log.Write(this, "Need an update", DxLogLevel.DEBUG);
                            // The writer is closed so the reader can delete; with no prior
                            // operation in this batch, the reader is reopened to see documents
                            // written since it was opened.
                            mIndexWriter.Close();
                            if (mPreviousUpdate == DxModelUpdateType.NONE)
                            {
                                mIndexReader.Close();
                                mIndexReader = IndexReader.Open(ModelsIndexDirPath);
                            }
                            // When either model is missing, the item's stored ID is used;
                            // otherwise the current model's ID.
                            if ((aItem.Model == null) || (aItem.OutdatedModel == null))
                            {
                                aItem.ModelManager.RemoveModelFromIndex( aItem.ModelID, mIndexReader, mIndexAnalyzer, mIndexSearcher);
                            }
                            else
                            {
                                aItem.ModelManager.RemoveModelFromIndex( aItem.Model.ID, mIndexReader, mIndexAnalyzer, mIndexSearcher);
                            }
                            // Closing the reader saves its deletions before a new writer is opened
                            // in append mode to add the updated document.
                            mIndexReader.Close();
                            mIndexWriter = new IndexWriter(ModelsIndexDirPath, mIndexAnalyzer, false);
                            mIndexReader = IndexReader.Open(ModelsIndexDirPath);
                            if (aItem.Model == null)
                            {
                                DxModel lModel = aItem.ModelManager.GetModelByID(aItem.ModelID);
                                aItem.ModelManager.AddModelToIndex(lModel, mIndexWriter);
                            }
                            else
                            {
                                aItem.ModelManager.AddModelToIndex(aItem.Model, mIndexWriter);
                            }

                            mPreviousUpdate = DxModelUpdateType.ADDITION;
                        }
                        else
                        {
                            DxApplication.Application.Log.Write(this, "Don't need an update", DxLogLevel.DEBUG);
                        }
					}
					catch (Exception exception)
					{
						SgSrvApplication.Application.Log.Write(this, "exception en processModelOper UPDATE\n" + exception, DxLogLevel.INFORMATIVE);
					}
					break;

				case DxModelUpdateType.DELETION:
					try
					{
                        // Same writer-then-reader handover as for updates; the reader's deletions
                        // are committed and a new writer is opened, leaving the reader open for
                        // the closing reopen.
                        mIndexWriter.Close();
                        if(mPreviousUpdate == DxModelUpdateType.NONE)
                        {
                            mIndexReader.Close();
                            mIndexReader = IndexReader.Open(ModelsIndexDirPath);
                        }
                        if (aItem.Model == null) 
                        { 
                            aItem.ModelManager.RemoveModelFromIndex( aItem.ModelID, mIndexReader, mIndexAnalyzer, mIndexSearcher );                    
                        }
                        else
                        {
                            aItem.ModelManager.RemoveModelFromIndex( aItem.Model.ID, mIndexReader, mIndexAnalyzer, mIndexSearcher );                    
                        }
                        mIndexReader.Commit();
                        mIndexWriter = new IndexWriter(ModelsIndexDirPath, mIndexAnalyzer, false);

						mPreviousUpdate = DxModelUpdateType.DELETION;
					}
					catch (Exception exception)
					{
						SgSrvApplication.Application.Log.Write(this, "exception en processModelOper DELETE\n" + exception, DxLogLevel.INFORMATIVE);
                        // Recovery after a failed delete: the reader is closed and a writer
                        // reopened so the next operation starts with a writer available.
                        mIndexReader.Close();
                        mIndexWriter = new IndexWriter(ModelsIndexDirPath, mIndexAnalyzer, false);
					}
					break;
			}
            mIndexReader.Close();
            mIndexReader = IndexReader.Open(ModelsIndexDirPath);
            SgSrvApplication.Application.Log.Write(this, "ProcessModelOperation:OUT", DxLogLevel.DEBUG);
		}

		/// <summary>
		/// Opens the Lucene objects when needed and merges segments; ProcessUpdates calls it once
		/// per batch, before compression.
		/// </summary>
		protected void OptimizeIndex()
		{
            if (!IndexingObjectsLoaded)
            {
                IndexingObjectsLoaded = true;
            }
            mIndexWriter.Optimize();
		}

        /// <summary>
        /// Runs on whichever thread raises the manager event. It only queues the work, and the cast
        /// requires the event source to be a SgSrvModelManager.
        /// </summary>
        protected void ProcessModelOperationNeeded(object aSource, DxModelUpdatedEventArgs aEventArgs)
        {
            SgSrvApplication.Application.Log.Write(this, "ProcessModelOperationNeeded:IN", DxLogLevel.DEBUG);

            SgSrvApplication.Application.Log.Write(this, "ProcessModelOperationNeeded\nModel type: " + aEventArgs.Model.GetType() + "\nModel name: " + aEventArgs.Model.Name + "\nModel id: " + aEventArgs.Model.ID + "\nOperation: " + aEventArgs.ModelUpdateType, DxLogLevel.DEBUG);

                SgSrvApplication.Application.Log.Write(this, "ProcessModelOperationNeeded:Inside UpdatingIndexLock", DxLogLevel.DEBUG);
                SgSrvIndexQueueItemModel lItem = new SgSrvIndexQueueItemModel((SgSrvModelManager) aSource, aEventArgs);
                mModelsOperationsList.Add(lItem);
                SgSrvApplication.Application.Log.Write(this, "ProcessModelOperationNeeded:Before leaving UpdatingIndexLock", DxLogLevel.DEBUG);

            SgSrvApplication.Application.Log.Write(this, "ProcessModelOperationNeeded:OUT", DxLogLevel.DEBUG);
		}

		/// <summary>
		/// Each pass waits out any rebuild, then drains the queue, pausing while an administrator
		/// is logged in. Each item is marked processed in memory and in the database after it is
		/// applied. After a non-empty batch the index is optimized, compressed, the executed items
		/// deleted and clients notified; InitializeIndexer's recovery rules depend on this order.
		/// </summary>
		protected void ProcessUpdates()
		{
            Thread.CurrentThread.Priority = ThreadPriority.Normal;
            // A 2-second pause before the first pass, so a rebuild started right after this thread
            // on the initialization thread is already flagged.
            Thread.Sleep(2000);
			DxApplication.Application.Log.Write(this, "ProcessUpdates:IN", DxLogLevel.DEBUG);

            DxApplication.Application.Log.Write(this, "Starting indexing proccesing thread", DxLogLevel.DEBUG);
            try
            {
                while (true)
                {
                    try
                    {
                        DxApplication.Application.Log.Write(this, "Searching new items to index", DxLogLevel.DEBUG);
                        bool lModelUpdatesMade = false;

                        while (mRebuildingIndex)
                        {
                            DxApplication.Application.Log.Write(this, "Index is being rebuild, waiting " + mQueueProccessingSecondsInterval + " seconds to retry...", DxLogLevel.INFORMATIVE);
                            Thread.Sleep(mQueueProccessingSecondsInterval * 1000);
                        }
                        
                        if (mModelsOperationsList.MoreToProcess)
                        {
                            DxApplication.Application.Log.Write(this, "Item(s) founded to process", DxLogLevel.DEBUG);
                        }

                        while (mModelsOperationsList.MoreToProcess)
                        {
                            while (SgSrvApplication.Application.CubesIndexBuilder.AdministratorLogged())
                            {
                                DxApplication.Application.Log.Write(this, "Administrator logged, waiting to process models index", DxLogLevel.DEBUG);
                                Thread.Sleep(mQueueProccessingSecondsInterval * 1000);
                            }

                            lModelUpdatesMade = true;                            

                            SgSrvIndexQueueItemModel lItemModel = null;
                                   lItemModel  = mModelsOperationsList.GetNextToProcess();
                            ProcessModelOperation(lItemModel);
                            lItemModel.Processed = true;
                            SgSrvMainModel.MainModel.IndexQueueItemModelManager.ChangeNotProcessedToProcessed(lItemModel.ID);
                        }
                        if (lModelUpdatesMade)
                        {
                            OptimizeIndex();
                            mPreviousUpdate = DxModelUpdateType.NONE;
                            ProcessCompressIndex();
                            SgSrvMainModel.MainModel.IndexQueueItemModelManager.DeleteExecutedItems();
                            ProcessSendIndexToClients();
                        }                        
                    }
                    catch (Exception lException)
                    {
                        DxApplication.Application.Log.Write(this, "Exception:" + lException, DxLogLevel.ERROR);
                        // Rethrowing leaves the loop; the outer handler then starts a replacement
                        // thread unless the thread was aborted, and this thread ends.
                        throw lException;
                    }
                    Thread.Sleep(mQueueProccessingSecondsInterval * 1000);
                }
            }
            catch (Exception lException)
            {
                DxApplication.Application.Log.Write(this, "Thread interrupted", DxLogLevel.DEBUG);

                if (!(lException is ThreadAbortException))
                {
                    DxApplication.Application.Log.Write(this, "Exception: \n{0}", DxLogLevel.DEBUG, lException);                   
                    InitializeProcessingThread();
                }
                else
                {
                    DxApplication.Application.Log.Write(this, "ThreadAbortException\n" + lException, DxLogLevel.ERROR);
                }
            }
		}

        /// <summary>
        /// Aborting raises ThreadAbortException in the threads, which ProcessUpdates logs without
        /// restarting; the index objects are closed afterwards, even if an abort lands in the
        /// middle of an index operation.
        /// </summary>
        public void Exit()
		{
            if((mInitializationThread != null) && (mInitializationThread.IsAlive))
			{
				mInitializationThread.Abort();
			}
			if((mProcessingThread != null) && (mProcessingThread.IsAlive))
			{
				mProcessingThread.Abort();
			}           
            IndexingObjectsLoaded = false;
		}
		#endregion
	}
}
