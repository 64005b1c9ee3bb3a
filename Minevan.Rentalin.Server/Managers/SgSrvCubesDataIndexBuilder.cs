/*
 * Keeps a Lucene full-text index of cube metadata in a folder on disk, plus a zip copy of that
 * folder that connected clients download. The constructor reads configuration and starts an
 * initialization thread. That thread compares the index folder, the zip, a ".bck" copy of the zip
 * and the persisted queue, and repairs or rebuilds. It then starts a processing thread that polls
 * a queue of cube operations fed by cube model events, applies them to the index, then optimizes,
 * recompresses, clears finished queue rows and announces the new zip. The static IndexLock guards
 * swaps of the folder and zip, while mUpdatingIndexLock serializes queue processing with full
 * rebuilds.
 */
namespace Minevan.Rentalin.Server.Managers
{
	#region Usings
	using System;
	using System.IO;
	using System.Text;
	using System.Threading;
	using System.Collections;
	//
	using Minevan.Core.App;
	using Minevan.Core.Data;
	using Minevan.Rentalin.Common;
	using Minevan.Rentalin.Common.Actions;
	using Minevan.Rentalin.Common.Tools;
	using Minevan.Rentalin.Common.Data;
	using Minevan.Rentalin.Common.CubeSchema;
	using Minevan.Rentalin.Server.Data;
	using Minevan.Rentalin.Server.Collections;
	using Minevan.Rentalin.Server.App;
	using Lucene.Common.Tools;
	using Lucene.Common.Data;
	//
    using Lucene.Net;
    using Lucene.Net.Documents;
    using Lucene.Net.Index;
    using Lucene.Net.Analysis;
    using Lucene.Net.Analysis.Standard;
    using Lucene.Net.QueryParsers;
    using Lucene.Net.Search;
    using ICSharpCode.SharpZipLib.Zip;
	using Hashtable = System.Collections.Hashtable;
	#endregion //Usings

	/// <summary>
	/// Reads SgSrvMainModel.MainModel and SgSrvApplication.Application in its constructor, so both
	/// must already be set up when an instance is created; the writer, reader and searcher are
	/// shared by every method and are opened and closed together.
	/// </summary>
	public class SgSrvCubesDataIndexBuilder
	{
		#region Fields

		/// <summary>
		/// Rebuild request, taken from configuration and forced to true by InitializeIndexer when a
		/// rebuild notification file exists or the on-disk state matches none of its recovery
		/// cases; read once when initialization ends.
		/// </summary>
		protected bool mRebuildIndex;
		/// <summary>
		/// True while ProcessRebuildIndex is running; ProcessUpdates waits on it, State reports it,
		/// and it is reset when a rebuild ends or fails.
		/// </summary>
		protected bool mRebuildingIndex;
		/// <summary>
		/// Folder that holds both the "Busqueda" index folder and "IndexDir.zip"; when empty, the
		/// path properties call ReadConfigSettings again to fill it.
		/// </summary>
		protected string mCubesIndexBaseDirPath;
		protected Thread mProcessingThread;
		/// <summary>
		/// Backing field for IndexingObjectsLoaded; LoadIndexingObjects does not set it, only the
		/// property setter and the unload methods do.
		/// </summary>
		protected bool mIndexingObjectsLoaded;
		/// <summary>
		/// Last update type applied by ProcessModelOperation; after an Addition the reader is
		/// reopened before deleting so it sees documents the writer just added, and it is reset to
		/// None after each batch.
		/// </summary>
		protected DxModelUpdateType mPreviousUpdate;
		/// <summary>
		/// Static, so every instance shares it; held while the index folder or zip is replaced,
		/// checked or read, so these steps never overlap.
		/// </summary>
		public static object IndexLock = new object();
		/// <summary>
		/// Held around each queue item, around the end-of-batch compression and for a whole
		/// rebuild, so a rebuild and queue processing never touch the index at the same time.
		/// </summary>
		protected object mUpdatingIndexLock = new object();
		/// <summary>
		/// Writer, searcher and reader all open the same folder in LoadIndexingObjects; new
		/// documents go through the writer, deletions through the reader.
		/// </summary>
		public IndexWriter mIndexWriter;
		public IndexSearcher mIndexSearcher;
		public IndexReader mIndexReader;
		/// <summary>
		/// The same analyzer feeds the writer, the delete query parser and the cube schema term
		/// split, so stored and searched terms are tokenized alike.
		/// </summary>
		protected StandardAnalyzer mIndexAnalyzer;
		/// <summary>
		/// Pending cube operations, backed by IndexQueueCubeDataModelManager; InitializeIndexer
		/// replaces it with a fresh load from the database after a recovery step changes row
		/// states.
		/// </summary>
		protected SgSrvIndexQueueCubeArrayList mCubesOperationsList;
		protected bool mActivated;
		/// <summary>
		/// Polling pause in seconds; each use multiplies it by 1000 for Thread.Sleep, so the
		/// default 20 waits 20000 ms.
		/// </summary>
		protected int mQueueProccessingSecondsInterval;
		#endregion //Fields

		#region Properties

		/// <summary>
		/// A running rebuild takes precedence over pending queue items; otherwise the status is
		/// "OK".
		/// </summary>
		public string State
		{
			get
			{
				if (this.mRebuildingIndex)
					return "Reconstruyendo índices";
				else if (this.mCubesOperationsList.MoreToProcess)
					return "Procesando cubos";
				else
					return "OK";
			}
		}

		public string CubesIndexZipPath
		{
			get
			{
				// ReadConfigSettings also resets the polling interval and mRebuildIndex, not only
				// the base folder.
				if ((this.mCubesIndexBaseDirPath == null) || (this.mCubesIndexBaseDirPath == ""))
					this.ReadConfigSettings();
				// The zip sits next to the index folder; a ".bck" suffix on this path marks a
				// compression that had not finished.
				return (this.mCubesIndexBaseDirPath + @"\IndexDir.zip");
			}
		}

		public string CubesIndexDirPath
		{
			get
			{
				if ((this.mCubesIndexBaseDirPath == null) || (this.mCubesIndexBaseDirPath == ""))
					this.ReadConfigSettings();
				// The zip entries carry the same "Busqueda/" prefix, so extracting the zip into
				// the base folder recreates this folder.
				return (this.mCubesIndexBaseDirPath + @"\Busqueda");
			}
		}
		/// <summary>
		/// Opening and closing the Lucene objects goes through this setter, so setting the same
		/// value twice does nothing.
		/// </summary>
		protected bool IndexingObjectsLoaded
		{
			get { return mIndexingObjectsLoaded; }
			set
			{
				if (value != mIndexingObjectsLoaded)
				{
					if (value)
					{
						// Each failed open deletes the index folder and creates it empty, after
						// which LoadIndexingObjects starts a new empty index; there is no retry
						// limit.
						while (!LoadIndexingObjects())
						{
							// The first thing ProcessDeleteIndexDirectory does is set this
							// property to false; here that has no effect because the field is
							// still false.
							ProcessDeleteIndexDirectory();
							Directory.CreateDirectory(this.CubesIndexDirPath);
						}
						mIndexingObjectsLoaded = value;
					}
					else
					{
						// Writer, searcher and reader are all closed, so any later search needs
						// the property set to true again.
						UnloadIndexingObjects();
						mIndexingObjectsLoaded = value;
					}
				}
			}
		}

		public bool Activated
		{
			get { return mActivated; }
			set { mActivated = value; }
		}
		#endregion //Properties

		#region Constructor
        public SgSrvCubesDataIndexBuilder()
        {
			mProcessingThread = null;
			// The queue is bound to the persisted queue manager so operations survive a restart.
			mCubesOperationsList = new SgSrvIndexQueueCubeArrayList(SgSrvMainModel.MainModel.IndexQueueCubeDataModelManager);
			mActivated = false;
			mIndexingObjectsLoaded = false;
			mRebuildingIndex = false;

			// A Spanish analyzer is used for indexing and for parsing delete queries alike.
			mIndexAnalyzer = new SpanishStandardAnalyzer();
			mPreviousUpdate = DxModelUpdateType.None;

			// Default interval; ReadConfigSettings on the next line overrides it from
			// configuration.
			mQueueProccessingSecondsInterval = 20;

			// Paths and the rebuild flag must be read before Initialize, because the
			// initialization thread uses them at once.
			this.ReadConfigSettings();
			// Initialization runs on its own thread, so the constructor returns before the index
			// is checked or rebuilt.
			this.Initialize();
			//
			((SgSrvCubeModelManager)SgSrvMainModel.MainModel.CubeModelManager).CubeBuilded				+= new DxModelUpdateEventHandler(CubeBuildedEvent);
			SgSrvApplication.Application.SrvMainModel.CubeModelManager.ModelRemoved		+= new DxModelUpdateEventHandler(CubeModelRemovedEvent);			
			((SgSrvCubeModelManager)SgSrvMainModel.MainModel.CubeModelManager).CubeInfoModified += new DxModelUpdateEventHandler(CubeModelRemovedEvent);
        }
		#endregion //Constructor

		#region Methods

		/// <summary>
		/// Started by InitializeIndexer only after recovery, so queue polling never begins before
		/// the folder, zip and queue rows have been reconciled.
		/// </summary>
		protected void InitializeProcessingThread()
		{
			this.mProcessingThread = new Thread(new ThreadStart(this.ProcessUpdates));
            this.mProcessingThread.Name = AppDomain.CurrentDomain.FriendlyName
                + " Processing Cube Data Indexing Initialize";
			this.mProcessingThread.Start();
		}

		/// <summary>
		/// Each value comes from a property that reads the configuration and falls back to a
		/// default.
		/// </summary>
		protected void ReadConfigSettings()
		{
			this.mQueueProccessingSecondsInterval = this.QueueProccessingSecondsInterval;
			//
			this.mCubesIndexBaseDirPath = this.CubesDataDir;
			//
			this.mRebuildIndex = this.RebuildCubesDataIndexOnInit;
			//
		}

		/// <summary>
		/// Kept so Exit can abort initialization if it is still running.
		/// </summary>
		protected Thread mInitializationThread;

		/// <summary>
		/// Moves the slow recovery and possible rebuild off the caller's thread.
		/// </summary>
		protected void Initialize()
		{
			this.mInitializationThread = new Thread(new ThreadStart(this.InitializeIndexer));
			this.mInitializationThread.Name = AppDomain.CurrentDomain.FriendlyName + "Cubes Data Initialize";
			this.mInitializationThread.Start();
		}

        /// <summary>
        /// Chooses one recovery path from four facts. Example: a ".bck" file, a usable folder, no
        /// zip and processed queue rows means compression stopped after renaming the old zip, so
        /// the folder is compressed again, finished rows are deleted and the ".bck" removed. A
        /// state matching no case triggers a full rebuild. The processing thread starts afterwards
        /// in every path that reaches the end.
        /// </summary>
        protected void InitializeIndexer()
        {
            bool folderExists = false,
                bckExists = false,
                zipExists = false,
                zipCorrect,
                hasProcessed,
                hasNotProcessed;

            try
            {
                // A configured rebuild skips all checks and goes straight to ProcessRebuildIndex.
                if (!mRebuildIndex)
                {
                    lock (IndexLock)
                    {
                        // ProcessRebuildIndex creates this file before a rebuild and deletes it
                        // only on success, so its presence means a rebuild did not finish.
                        if (File.Exists(AppDomain.CurrentDomain.BaseDirectory
                            + @"\rebuildingcubesdataindex.notification"))
                        {
                            mRebuildIndex = true;
                        }
                        else
                        {
                            mCubesOperationsList.LoadFromDatabase();

                            // Opening the objects is the test for a usable folder;
                            // LoadIndexingObjects creates the folder and an empty index when they
                            // are missing, so false means opening threw.
                            folderExists = LoadIndexingObjects();
                            // LoadIndexingObjects does not set the loaded flag, so the overload
                            // that ignores the flag is needed to close what it opened.
                            UnloadIndexingObjects(true);
                            //
                            bckExists = File.Exists(this.CubesIndexZipPath + ".bck");
                            zipExists = File.Exists(this.CubesIndexZipPath);
                            // The zip is only test-extracted when it exists; a failed test also
                            // deletes the zip.
                            zipCorrect = zipExists && ProcessCheckZipFile();
							// Processed rows are removed only after a successful compression, so
							// finding them means the last batch reached the folder but its cleanup
							// did not complete.
							hasProcessed = mCubesOperationsList.HasProcessed;
                            hasNotProcessed = mCubesOperationsList.HasNotProcessed;

                            // Case 1: no interrupted compression, but processed rows remain; the
                            // zip is unpacked over the folder and ChangeProcessedItems is called
                            // on those rows.
                            if (!bckExists && folderExists != false && zipExists != false && hasProcessed != false)
                            {
                                App.SgSrvApplication.Application.Log.Write(this, "PROCESS 1", DxLogLevel.Debug);
                                this.ProcessUncompressIndex();
                                this.ProcessChangeExecutedState();
                                // The queue is reloaded because the previous step changed its rows
                                // in the database.
                                this.mCubesOperationsList = new SgSrvIndexQueueCubeArrayList(SgSrvMainModel.MainModel.IndexQueueCubeDataModelManager);
                                this.mCubesOperationsList.LoadFromDatabase();
                            }
                            else
                            {
                                // Case 2: compression stopped after the old zip was renamed, and
                                // the zip is missing or unreadable; the folder is compressed
                                // again, finished rows deleted, and the backup dropped.
                                if (bckExists
                                    && folderExists != false && (!zipExists || !zipCorrect) && hasProcessed != false)
                                {
                                    App.SgSrvApplication.Application.Log.Write(this, "PROCESS 2", DxLogLevel.Debug);
                                    this.ProcessCompressIndex();
                                    this.ProcessEraseBdExecutedItems();
                                    this.ProcessEraseBckFile();
                                    this.mCubesOperationsList = new SgSrvIndexQueueCubeArrayList(SgSrvMainModel.MainModel.IndexQueueCubeDataModelManager);
                                    this.mCubesOperationsList.LoadFromDatabase();
                                }
                                else
                                {
                                    // Case 3: a zip exists and, since case 2 did not match, it
                                    // passed the test; only the cleanup after compression is left.
                                    if (bckExists && folderExists != false && zipExists != false && hasProcessed != false)
                                    {
                                        App.SgSrvApplication.Application.Log.Write(this, "PROCESS 3", DxLogLevel.Debug);
                                        this.ProcessEraseBdExecutedItems();
                                        this.ProcessEraseBckFile();
                                        this.mCubesOperationsList = new SgSrvIndexQueueCubeArrayList(SgSrvMainModel.MainModel.IndexQueueCubeDataModelManager);
                                        this.mCubesOperationsList.LoadFromDatabase();
                                    }
                                    else if (bckExists && folderExists != false && zipExists != false && !hasProcessed)
                                    {
                                        App.SgSrvApplication.Application.Log.Write(this, "PROCESS 4", DxLogLevel.Debug);
                                        this.ProcessEraseBckFile();
                                        this.mCubesOperationsList = new SgSrvIndexQueueCubeArrayList(SgSrvMainModel.MainModel.IndexQueueCubeDataModelManager);
                                        this.mCubesOperationsList.LoadFromDatabase();
                                    }
                                    else if (!bckExists && folderExists != false && zipExists != false && !hasProcessed)
                                    {
                                        App.SgSrvApplication.Application.Log.Write(this, "PROCESS 5", DxLogLevel.Debug);
                                    }
                                    else
                                    {
                                        App.SgSrvApplication.Application.Log.Write(this, "PROCESS 6", DxLogLevel.Debug);
                                        // Any other combination, such as a missing folder with
                                        // processed rows, leads to a full rebuild.
                                        mRebuildIndex = true;
                                    }
                                }
                            }

                            App.SgSrvApplication.Application.Log.Write(this, "Zip Backup File Created: " + bckExists, DxLogLevel.Debug);
                            App.SgSrvApplication.Application.Log.Write(this, "Index Folder Exists: " + folderExists, DxLogLevel.Debug);
                            App.SgSrvApplication.Application.Log.Write(this, "Zip File Exists: " + zipExists, DxLogLevel.Debug);
                            App.SgSrvApplication.Application.Log.Write(this, "Zip File Correct: " + zipCorrect, DxLogLevel.Debug);
                            App.SgSrvApplication.Application.Log.Write(this, "BD Executed Items Exist: "
                                + hasProcessed, DxLogLevel.Debug);
                            App.SgSrvApplication.Application.Log.Write(this, "BD Not Executed Items Exist: "
                                + hasNotProcessed, DxLogLevel.Debug);
                        }
                    }
                }


                // The processing thread starts before a rebuild begins; it waits while
                // mRebuildingIndex is set and on mUpdatingIndexLock.
                this.InitializeProcessingThread();
                if (this.mRebuildIndex)
                    this.ProcessRebuildIndex();
            }
            catch (Exception e)
            {
                DxApplication.Application.Log.Write(this, "FATAL ERROR ON INITIALIZATION\n" + e, DxLogLevel.Error);
            }
        }

		protected void ProcessChangeExecutedState()
		{
			// Delegates to the queue manager; case 1 of InitializeIndexer calls it right after
			// unpacking the zip.
			SgSrvMainModel.MainModel.IndexQueueCubeDataModelManager.ChangeProcessedItems();
		}

		protected void ProcessEraseBdExecutedItems()
		{
			// Removes queue rows already applied to the index; called only after the zip reflects
			// them.
			SgSrvMainModel.MainModel.IndexQueueCubeDataModelManager.DeleteExecutedItems();
		}

		/// <summary>
		/// Replaces the index folder with the zip's contents under IndexLock; the Lucene objects
		/// are closed first and reopened afterwards only if they were open before. Directory.Delete
		/// throws when the folder is missing, so the folder must exist.
		/// </summary>
		protected void ProcessUncompressIndex()
		{
			bool indexingObjectsLoaded;
			lock (IndexLock)
			{
				indexingObjectsLoaded = this.IndexingObjectsLoaded;
				if (this.IndexingObjectsLoaded)
					this.IndexingObjectsLoaded = false;
				//
           	    Directory.Delete(this.CubesIndexDirPath, true);
				FastZip extractor = new FastZip();
				// Extracting into the base folder works because entries are stored under
				// "Busqueda/".
				extractor.ExtractZip(this.CubesIndexZipPath, this.mCubesIndexBaseDirPath, "");
				//
				if (indexingObjectsLoaded)
					this.IndexingObjectsLoaded = true;
			}
		}

		/// <summary>
		/// Writes a new zip of the index folder in a fixed order: delete any old ".bck", rename the
		/// current zip to ".bck", write the new zip, delete the ".bck". A crash between these steps
		/// leaves the ".bck" that InitializeIndexer looks for.
		/// </summary>
		protected void ProcessCompressIndex()
		{
			bool indexingObjectsLoaded;
			lock (IndexLock)
			{
				indexingObjectsLoaded = this.IndexingObjectsLoaded;
				if (this.IndexingObjectsLoaded)
					this.IndexingObjectsLoaded = false;
				//
				this.ProcessEraseBckFile();
                //
                int counter = 0;
                // The rename is tried until it works or has failed 11 times (counter 0 through
                // 10); after that the new zip overwrites the old one.
                while (File.Exists(this.CubesIndexZipPath))
                {
                    try
                    {
                        File.Move(this.CubesIndexZipPath, this.CubesIndexZipPath + ".bck");
                        break;
                    }
                    catch (Exception e)
                    {
                        if (counter >= 10)
                            break;

                        counter++;

                        //DIRTY WAY, CLOSE FILE HANDLERS OF SESSIONS, UPDATE TO TELL BLOCKS
                        //TO CLOSE THE STREAM WITH THE SERVER
                        IList sessions = App.SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModels();
                        foreach (SgSessionModel model in sessions)
                        {
                            // Client downloads of the index zip keep it open, so their file
                            // handles are closed before retrying the rename.
                            model.CloseFileHandlersForDownloadType(SgDownloadModelType.CubesDataIndex);
                            Minevan.Rentalin.Server.App.SgSrvApplication.Application.Log.Write(this,
                                "Closing connections for compression", DxLogLevel.Debug);
                            Minevan.Rentalin.Server.App.SgSrvApplication.Application.Log.Write(this,
                                model.GetBlocksInformation(), DxLogLevel.Debug);
                        }

                        if (mRebuildingIndex)
                        {
                            DxApplication.Application.Log.Write(this,
                                "The builder is rebuilding",
                                DxLogLevel.Warning); 
                        }

                        //
                        DxApplication.Application.Log.Write(this,
                            "Error moving zip file to bck file.\nException: " + e,
                            DxLogLevel.Error); 
                        //
                        DxApplication.Application.Log.Write(this,
                            "Waiting 2 seconds to retry...",
                            DxLogLevel.Error);
                        //
                        Thread.Sleep(2000);
                    }
                }
                //
				string[] files = Directory.GetFiles(this.CubesIndexDirPath);
				// Code page 850 is used for zip entry names, the same value set before extracting
				// cube files.
				ZipStrings.CodePage = 850;
				//
				using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(this.CubesIndexZipPath)))
				{
					// Level 9 is the highest compression; files are copied in 4096-byte chunks.
					zipStream.SetLevel(9);
					byte[] buffer = new byte[4096];
				
					//
					for (int i = 0; i < files.Length; i++)
					{
						// Each file is checked again because it can vanish between listing and
						// reading.
						if (File.Exists(files[i]))
						{
							// The "Busqueda/" prefix lets ProcessUncompressIndex extract straight
							// into the base folder.
							ZipEntry entry = new ZipEntry("Busqueda/" + Path.GetFileName(files[i]));
							entry.DateTime = DateTime.Now;
							zipStream.PutNextEntry(entry);
							using (FileStream fileStream = File.OpenRead(files[i]))
							{
								int sourceBytes;
								do
								{
									// The last Read returns 0, and writing 0 bytes adds nothing.
									sourceBytes = fileStream.Read(buffer, 0, buffer.Length);
									zipStream.Write(buffer, 0, sourceBytes);
								} while (sourceBytes > 0);

								fileStream.Close();
							}
						}
					}
					//
					zipStream.Finish();
					zipStream.Close();
				}

				//
				this.ProcessEraseBckFile();
				//
				if (indexingObjectsLoaded)
					this.IndexingObjectsLoaded = true;
			}
		}

		/// <summary>
		/// Retries every 2 seconds until the ".bck" file is gone, with no attempt limit.
		/// </summary>
		protected void ProcessEraseBckFile()
		{
			while (File.Exists(this.CubesIndexZipPath + ".bck"))
			{
				try
				{
					File.Delete(this.CubesIndexZipPath + ".bck");
				}
				catch (Exception e)
				{
					DxApplication.Application.Log.Write(this,
						"Error deleting the index bck file.\nException: " + e,
						DxLogLevel.Error);
					//
					if (mRebuildingIndex)
					{
						DxApplication.Application.Log.Write(this,
							"The builder is rebuilding",
							DxLogLevel.Warning);
					}
					//
					DxApplication.Application.Log.Write(this,
						"Waiting 2 seconds to retry...",
						DxLogLevel.Error);
					//
					Thread.Sleep(2000);
				}
			}
		}

		/// <summary>
		/// Applies each given queue item and marks it processed, working from the last item to the
		/// first; it returns without acting when the list is null or the Lucene objects are not
		/// open.
		/// </summary>
		protected void ProcessBdNotExecutedItems(IList aNotExecutedItems)
		{
			if (aNotExecutedItems == null)
				return;
			if (!this.IndexingObjectsLoaded)
				return;
			//
			for (int i = aNotExecutedItems.Count - 1; i >= 0; i--)
			{
				SgSrvIndexQueueCubeModel item = (SgSrvIndexQueueCubeModel)aNotExecutedItems[i];
				this.ProcessModelOperation(item);
				SgSrvMainModel.MainModel.IndexQueueCubeDataModelManager.ChangeNotProcessedToProcessed(item.ID);
			}
		}

		/// <summary>
		/// Tests the zip by extracting it into a temporary folder named by the current tick count,
		/// at most three times 500 ms apart. If all three fail, it deletes the zip, retrying up to
		/// 10 times 5 seconds apart and rethrowing on the tenth failure, and returns false. A
		/// successful extraction returns true.
		/// </summary>
		protected bool ProcessCheckZipFile()
		{
			string tempPath = Path.GetTempPath() + "\\" + DateTime.Now.Ticks;
			FastZip fast = new FastZip();
			int counter = 0;
			try
			{
				//

				int numbTries = 0;
				int maxTries = 3;
				while (true)
				{
				try
				{
					fast.ExtractZip(this.CubesIndexZipPath,
						tempPath, "");
					Directory.Delete(tempPath, true);
					break;
				}
				catch (Exception e)
				{
					SgSrvApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.Error);
					numbTries++;
					// The third failure rethrows into the outer handler, which deletes the zip.
					if (numbTries == maxTries)
						throw e;
					Thread.Sleep(500);//MS seconds
				}
				}
			}
			catch (Exception e)
			{
				DxApplication.Application.Log.Write(this, "Exception on Zip Index File check:\n" + e, DxLogLevel.Error);
				while (File.Exists(this.CubesIndexZipPath))
				{
					try
					{
						File.Delete(this.CubesIndexZipPath);
					}
					catch (Exception ex)
					{
						DxApplication.Application.Log.Write(this, "Exception on Zip Index File deleteion:\n" + ex, DxLogLevel.Error);
						counter++;
						if (counter == 10)
							throw ex;
						Thread.Sleep(5000);
					}
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Closes the Lucene objects, then deletes both the zip and its ".bck" with no retry limit.
		/// File.Delete does not throw for a missing file, so both calls can share one attempt.
		/// </summary>
		protected void ProcessDeleteCompressedFiles()
		{
			this.IndexingObjectsLoaded = false;
			while (File.Exists(this.CubesIndexZipPath) ||
				File.Exists(this.CubesIndexZipPath + ".bck"))
			{
				try
				{
					File.Delete(this.CubesIndexZipPath);
					File.Delete(this.CubesIndexZipPath + ".bck");
				}
				catch (Exception e)
				{
					//DIRTY WAY, CLOSE FILE HANDLERS OF SESSIONS, UPDATE TO TELL BLOCKS
					//TO CLOSE THE STREAM WITH THE SERVER
					IList sessions = App.SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModels();
					DxApplication.Application.Log.Write(this,
						"Error when trying to delete compressed index:\n" + e
						+ "\nWaiting 2 seconds to retry",
						DxLogLevel.Error);
					foreach (SgSessionModel model in sessions)
					{
						// Open client downloads of the index zip are closed so the deletion can
						// succeed on the next pass.
						model.CloseFileHandlersForDownloadType(SgDownloadModelType.CubesDataIndex);
						Minevan.Rentalin.Server.App.SgSrvApplication.Application.Log.Write(this,
							"Closing connections for deletion", DxLogLevel.Debug);
						Minevan.Rentalin.Server.App.SgSrvApplication.Application.Log.Write(this,
							model.GetBlocksInformation(), DxLogLevel.Debug);
					}
					Thread.Sleep(2000);
					continue;
				}
				break;
			}
		}

		/// <summary>
		/// Deletes the index folder with up to 10 failed attempts 2 seconds apart; after that it
		/// gives up and leaves the folder in place.
		/// </summary>
		protected void ProcessDeleteIndexDirectory()
		{
			this.IndexingObjectsLoaded = false;
			int counter = 0;
			while (Directory.Exists(this.CubesIndexDirPath))
			{
				try
				{
					if (mIndexingObjectsLoaded)
						this.IndexingObjectsLoaded = false;
					Directory.Delete(this.CubesIndexDirPath, true);
				}
				catch (Exception e)
				{
					counter++;
					//
					DxApplication.Application.Log.Write(this,
						"Error when trying to delete directory index:\n" + e
						+ "\nWaiting 2 seconds to retry",
						DxLogLevel.Error);
					//
					Thread.Sleep(2000);
					if (counter >= 10)
						break;
				}
			}
		}

		/// <summary>
		/// Announces the current zip to clients: without a zip it sends
		/// CubeDataIndexingNotAvailable, otherwise it registers the zip as a download block and
		/// sends BeginCubeDataIndexingDownload with that block.
		/// </summary>
		protected void ProcessSendIndexToClients()
		{
			DxApplication.Application.Log.Write(this, "Sending the index to clientes", DxLogLevel.Debug);
			SgSrvMainModel model = SgSrvApplication.Application.SrvMainModel;
			if (!File.Exists(this.CubesIndexZipPath))
			{
				SgSrvApplication.Application.UpdateManager.Add(SgActionName.CubeDataIndexingNotAvailable, null);
				return;
			}
			// The index model with ID 0 supplies the description given to the download block.
			SgModelsIndexModel aux = new SgModelsIndexModel(0);
			SgBlockInfoModel block = SgBlockInfoModel.CreateInstance(this.CubesIndexZipPath, "", "",
				aux);
			block.Description = aux.Description;
			SgSrvApplication.Application.UpdateManager.AddBlock(block);
			SgSrvApplication.Application.UpdateManager.Add(
				SgActionName.BeginCubeDataIndexingDownload, block);
		}

		/// <summary>
		/// Indexes every cube whose Crc is non-empty and whose state is Available, after waiting in
		/// 5-second steps until the cube manager is initialized. A cube that fails is logged and
		/// skipped after a 2-second pause. Optimize runs only when there was at least one model.
		/// </summary>
		protected void ProcessIndexingAllModels()
		{
			this.IndexingObjectsLoaded = true;
			SgSrvModelManager manager = (SgSrvModelManager)SgSrvMainModel.MainModel.CubeModelManager;

			while (!manager.Initialized)
			{
				DxApplication.Application.Log.Write(this,
					"Waiting 5 seconds to retry...", DxLogLevel.Debug);
				Thread.Sleep(5000);
			}

			IList models = manager.GetModels();
			//
			if (models != null && models.Count != 0)
			{
				for (int i = 0; i < models.Count; i++)
				{
					SgCubeModel model = (SgCubeModel)models[i];
					if ((model.Crc != "") && (model.CubeState == SgCubeState.Available))
					{
						try
						{
							this.AddToIndex(model);
						}
						catch (Exception e)
						{
							SgSrvApplication.Application.Log.Write(this, "Error when adding document.\n" + e, DxLogLevel.Error);
							Thread.Sleep(2000);
						}
					}
				}
				//
				this.mIndexWriter.Optimize();
			}
		}
		/// <summary>
		/// Returns at once if a rebuild is already running; otherwise the rebuild runs on a new
		/// thread.
		/// </summary>
		public void RebuildIndex()
		{

			if (this.mRebuildingIndex)
				return;
			Thread rebuildThread = new Thread(new ThreadStart(this.ProcessRebuildIndex));
			rebuildThread.Start();
			//

		}

		/// <summary>
		/// The lock covers the whole try block, so a second caller that was waiting finds
		/// mRebuildingIndex and returns without rebuilding again.
		/// </summary>
		protected void ProcessRebuildIndex()
		{
			lock (this.mUpdatingIndexLock)
			try
			{
				if (this.mRebuildingIndex)
					return;
				//
				DxApplication.Application.Log.Write(this, "Starting the rebuild of the cubes data index", DxLogLevel.Debug);
				//

				this.mRebuildingIndex = true;

				// AppendText creates the empty notification file, which is closed at once; it
				// marks a rebuild in progress across restarts.
				if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory +
					@"\rebuildingcubesdataindex.notification"))
					File.AppendText(AppDomain.CurrentDomain.BaseDirectory +
					@"\rebuildingcubesdataindex.notification").Close();

				this.IndexingObjectsLoaded = false;
				// Pending queue items are dropped from memory and the database because the full
				// rebuild already covers them.
				this.mCubesOperationsList.Clear();
				this.mCubesOperationsList.ClearFromDatabase();
				this.ProcessDeleteCompressedFiles();
				this.ProcessDeleteIndexDirectory();
				// The folder is recreated because the rebuild starts from an empty index.
				System.IO.Directory.CreateDirectory(this.CubesIndexDirPath);
				this.ProcessIndexingAllModels();
				// The new zip is written before the flag is cleared, so State keeps reporting the
				// rebuild until the zip exists.
				this.ProcessCompressIndex();
				this.IndexingObjectsLoaded = true;

				// Removing the notification file only here means a failed rebuild is retried at
				// the next startup.
				if (File.Exists(AppDomain.CurrentDomain.BaseDirectory +
					@"\rebuildingcubesdataindex.notification"))
					File.Delete(AppDomain.CurrentDomain.BaseDirectory +
					@"\rebuildingcubesdataindex.notification");

				this.mRebuildingIndex = false;
				DxApplication.Application.Log.Write(this, "Finishing the rebuild of the cubes data index", DxLogLevel.Debug);

				// Clients are told about the new zip only after the rebuild has finished.
				this.ProcessSendIndexToClients();
			}
			catch (Exception e)
			{
				// On failure only the flag is reset; the notification file stays, so the next
				// startup forces another rebuild.
				this.mRebuildingIndex = false;
				DxApplication.Application.Log.Write(this, "Error rebuilding\n" + e, DxLogLevel.Error);
			}
		}

		/// <summary>
		/// Opens the writer, searcher and reader on the index folder and returns false when any
		/// step throws. It does not set mIndexingObjectsLoaded; callers use the
		/// IndexingObjectsLoaded setter, or close what was opened themselves.
		/// </summary>
		public bool LoadIndexingObjects()
		{
			if (this.mIndexingObjectsLoaded)
				return true;
			
			try
			{
				// Lucene leaves write.lock and commit.lock behind when a process stops while
				// holding them, and those files would block opening the index again.
				if (File.Exists(this.CubesIndexDirPath + "\\write.lock"))
				{
					DxApplication.Application.Log.Write(this, "Writer lock file exist, proceding to delete", DxLogLevel.Error);
					File.Delete(this.CubesIndexDirPath + "\\write.lock");
				}

				if (File.Exists(this.CubesIndexDirPath + "\\commit.lock"))
				{
					DxApplication.Application.Log.Write(this, "Commit lock file exist, proceding to delete", DxLogLevel.Error);
					File.Delete(this.CubesIndexDirPath + "\\commit.lock");
				}

				if (!Directory.Exists(this.CubesIndexDirPath))
					Directory.CreateDirectory(this.CubesIndexDirPath);

				// An empty folder gets a new index (create = true); a folder with files is opened
				// as it is, so an existing index is never wiped here.
				if (Directory.GetFiles(this.CubesIndexDirPath).Length > 0)
					this.mIndexWriter = new IndexWriter(this.CubesIndexDirPath, mIndexAnalyzer, false);
				else
				{
					DxApplication.Application.Log.Write(this, "Directory is empty, creating new index", DxLogLevel.Error);
					this.mIndexWriter = new IndexWriter(this.CubesIndexDirPath, mIndexAnalyzer, true);
				}


				this.mIndexSearcher = new IndexSearcher(this.CubesIndexDirPath);
				this.mIndexReader = IndexReader.Open(this.CubesIndexDirPath);

			}
			catch (Exception e)
			{
				DxApplication.Application.Log.Write(this, "Error when loading the indexing objects.Exception:\n" + e, DxLogLevel.Error);
				return false;
			}

			return true;
		}
		/// <summary>
		/// Passing true closes the objects even when the loaded flag is false, as after the probe
		/// in InitializeIndexer; passing false behaves like the overload without arguments.
		/// </summary>
		public void UnloadIndexingObjects(bool ignoreLoaded)
		{
			if (!ignoreLoaded)
			{
				this.UnloadIndexingObjects();
				return;
			}
			//
			if (this.mIndexWriter != null && this.mIndexWriter != null)
			{
				if (this.mIndexWriter == null)
					return;
				try
				{
					this.mIndexWriter.Close();
					this.mIndexSearcher.Close();
					this.mIndexReader.Close();
					this.mIndexingObjectsLoaded = false;
				}
				catch (Exception e)
				{
					Minevan.Core.App.DxApplication.Application.Log.Write(this, "Exception\n" + e, DxLogLevel.Error);
					this.mIndexingObjectsLoaded = false;
				}
			}
		}

		/// <summary>
		/// Does nothing unless the loaded flag is set, then closes writer, searcher and reader in
		/// that order.
		/// </summary>
		public void UnloadIndexingObjects()
		{
			if (!this.mIndexingObjectsLoaded)
				return;
			//
			this.mIndexWriter.Close();
			this.mIndexSearcher.Close();
			this.mIndexReader.Close();
			this.mIndexingObjectsLoaded = false;
		}

		/// <summary>
		/// Applies one queue item. Addition deletes the cube's existing documents and adds them
		/// again from its current model; Deletion and Name only delete them. The writer is always
		/// closed before deleting through the reader, because both need the index write lock.
		/// Afterwards the reader and searcher are reopened, even after a caught exception, so later
		/// searches see the change.
		/// </summary>
		protected void ProcessModelOperation(SgSrvIndexQueueCubeModel aItem)
		{

			SgSrvApplication.Application.Log.Write(this, "ProcessModelOperation:IN", DxLogLevel.Debug);
			SgSrvApplication.Application.Log.Write(this, "Operation: " + aItem.UpdateType, DxLogLevel.Debug);
			SgSrvApplication.Application.Log.Write(this, "Previous operation: " + this.mPreviousUpdate.ToString(), DxLogLevel.Debug);

			if (!this.IndexingObjectsLoaded)
				this.IndexingObjectsLoaded = true;
			//
			switch (aItem.UpdateType)
			{
				case DxModelUpdateType.Addition:
					{
						#region Addition
						try
						{
							this.mIndexWriter.Close();
							// After an Addition the reader was opened before the writer's last
							// documents were added; reopening it lets the deletion find them.
							if (this.mPreviousUpdate == DxModelUpdateType.Addition)
							{
								this.mIndexReader.Close();
								this.mIndexReader = IndexReader.Open(this.CubesIndexDirPath);
							}
							this.DeleteFromIndex(aItem.ModelID);
							this.mIndexReader.Close();
							this.mIndexWriter = new IndexWriter(this.CubesIndexDirPath, mIndexAnalyzer, false);
							// Marking the state Deletion forces the reader to be reopened after
							// the add, before the state becomes Addition.
							this.mPreviousUpdate = DxModelUpdateType.Deletion;
							// The current model is fetched again by ID, so the index gets its
							// newest data.
							this.AddToIndex((SgCubeModel)SgSrvMainModel.MainModel.CubeModelManager.GetModelByID(aItem.ModelID));
							if (this.mPreviousUpdate == DxModelUpdateType.Deletion)
								this.mIndexReader = IndexReader.Open(this.CubesIndexDirPath);
							this.mPreviousUpdate = DxModelUpdateType.Addition;
						}
						catch (Exception e)
						{
							SgSrvApplication.Application.Log.Write(this, "exception en processModelOper ADDITION\n" + e, DxLogLevel.Error);
						}
						#endregion //Addition
						break;
					}
				case DxModelUpdateType.Deletion:
				case DxModelUpdateType.Name:
					{
						#region Deletion
						try
						{
							this.mIndexWriter.Close();
							if (this.mPreviousUpdate == DxModelUpdateType.Addition)
							{
								this.mIndexReader.Close();
								this.mIndexReader = IndexReader.Open(this.CubesIndexDirPath);
							}
							this.DeleteFromIndex(aItem.ModelID);
							this.mIndexReader.Close();
							this.mIndexWriter = new IndexWriter(this.CubesIndexDirPath, mIndexAnalyzer, false);
							this.mIndexReader = IndexReader.Open(this.CubesIndexDirPath);
							this.mPreviousUpdate = DxModelUpdateType.Deletion;
						}
						catch (Exception e)
						{
							SgSrvApplication.Application.Log.Write(this, "exception en processModelOper DELETE\n" + e, DxLogLevel.Error);
						}
						#endregion //Deletion
						break;
					}
			}
			// Closing and reopening the reader and searcher here covers both branches and any
			// caught exception.
			this.mIndexReader.Close();
			this.mIndexReader = IndexReader.Open(this.CubesIndexDirPath);
			this.mIndexSearcher.Close();
			this.mIndexSearcher = new IndexSearcher(this.CubesIndexDirPath);
		SgSrvApplication.Application.Log.Write(this, "ProcessModelOperation:OUT", DxLogLevel.Debug);
		}

		/// <summary>
		/// Merges the index segments, then closes and reopens all objects so the reader and
		/// searcher see the merged index; the pause after that is 500 ms.
		/// </summary>
		protected void OptimizeIndex()
		{
			if (!this.IndexingObjectsLoaded)
				this.IndexingObjectsLoaded = true;
			//
			this.mIndexWriter.Optimize();
			this.IndexingObjectsLoaded = false;
			this.IndexingObjectsLoaded = true;//to refresh the reader
			Thread.Sleep(500);
		}

		/// <summary>
		/// Runs on the thread that raised the model event; it only adds a queue item, and the
		/// processing thread applies it on its next poll.
		/// </summary>
		protected void ProcessModelOperationNeeded(object aSource, DxModelUpdatedEventArgs aEventArgs)
		{
			SgSrvApplication.Application.Log.Write(this, "ProcessModelOperationNeeded:IN", DxLogLevel.Debug);
			SgSrvApplication.Application.Log.Write(this,
				"ProcessModelOperationNeeded\nModel type: " + aEventArgs.Model.GetType()
				+ "\nModel name: " + aEventArgs.Model.Name + "\nModel id: " + aEventArgs.Model.ID
				+ "\nOperation: " + aEventArgs.ModelUpdateType,
				DxLogLevel.Debug);
			SgSrvApplication.Application.Log.Write(this, "ProcessModelOperationNeeded:Inside UpdatingIndexLock", DxLogLevel.Debug);
				{
					SgSrvIndexQueueCubeModel SrvIndex = new SgSrvIndexQueueCubeModel(aEventArgs);
					this.mCubesOperationsList.Add(SrvIndex);
				}
				SgSrvApplication.Application.Log.Write(this, "ProcessModelOperationNeeded:Before leaving UpdatingIndexLock", DxLogLevel.Debug);
			SgSrvApplication.Application.Log.Write(this, "ProcessModelOperationNeeded:OUT", DxLogLevel.Debug);
		}

		/// <summary>
		/// Polling loop of the processing thread. Each pass waits out a running rebuild, then takes
		/// queue items one at a time under mUpdatingIndexLock, pausing while an administrator is
		/// logged in. After a batch it optimizes, compresses, deletes executed rows and notifies
		/// clients. Rows are deleted only after the zip is written, so a crash in between leaves
		/// processed rows for InitializeIndexer to find.
		/// </summary>
		protected void ProcessUpdates()
		{
			Thread.CurrentThread.Priority = ThreadPriority.Normal;
			// A 2-second pause before the first pass gives the initialization thread time to start
			// a pending rebuild.
			Thread.Sleep(2000);

			DxApplication.Application.Log.Write(this, "ProcessUpdates:IN", DxLogLevel.Debug);
			DxApplication.Application.Log.Write(this, "Starting indexing proccesing thread", DxLogLevel.Debug);
			try
			{
				while (true)
				{
					try
					{
						DxApplication.Application.Log.Write(this, "Searching cubes to index", DxLogLevel.Debug);
						bool indexEdited = false;
						while (this.mRebuildingIndex)
						{
							DxApplication.Application.Log.Write(this,
								"Index is being rebuild, waiting " + this.mQueueProccessingSecondsInterval 
								+ " seconds to retry...",
								DxLogLevel.Warning);
							Thread.Sleep(this.mQueueProccessingSecondsInterval * 1000);
						}

						if (this.mCubesOperationsList.MoreToProcess)
							DxApplication.Application.Log.Write(this, "Cube(s) founded to process", DxLogLevel.Debug);


						while (this.mCubesOperationsList.MoreToProcess)
						{
							// Any administrator session postpones queue processing;
							// AdministratorLogged also returns true when no administrator role or
							// user can be found.
							while (AdministratorLogged())
							{
								DxApplication.Application.Log.Write(this, "Administrator logged, waiting to process cube index", DxLogLevel.Debug);
								Thread.Sleep(this.mQueueProccessingSecondsInterval*1000);
							}
							indexEdited = true;

							SgSrvIndexQueueCubeModel item = null;
							lock (this.mUpdatingIndexLock)
							{
								// Checked again under the lock because a rebuild may have emptied
								// the queue since the loop condition was tested.
								if (!this.mCubesOperationsList.MoreToProcess)
									break;
								item = this.mCubesOperationsList.GetNextToProcess();
								this.ProcessModelOperation(item);
								item.Processed = true;
								// The row is marked processed, not deleted, so a restart can tell
								// that the index already contains this change.
								SgSrvMainModel.MainModel.IndexQueueCubeDataModelManager.ChangeNotProcessedToProcessed(item.ID);
							}
						}

						if (indexEdited)
						{
							lock (this.mUpdatingIndexLock)
							{
								this.OptimizeIndex();
								// Reset so the first item of the next batch does not reopen the
								// reader for an Addition from this batch.
								this.mPreviousUpdate = DxModelUpdateType.None;
								this.ProcessCompressIndex();
								SgSrvMainModel.MainModel.IndexQueueCubeDataModelManager.DeleteExecutedItems();
								this.ProcessSendIndexToClients();
							}
						}
					}
					catch (Exception e)
					{
						SgSrvApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.Error);
						// Rethrowing leaves the loop, so aborting the thread from Exit ends
						// processing instead of starting another pass.
						if (e is ThreadAbortException)
							throw e;
					}
					// At the default of 20 seconds, each pass is followed by a 20000 ms sleep.
					Thread.Sleep(this.mQueueProccessingSecondsInterval * 1000);
				}
			}
			catch (Exception e)
			{
				DxApplication.Application.Log.Write(this, "Thread interrupted", DxLogLevel.Debug);
				if (!(e is ThreadAbortException))
					DxApplication.Application.Log.Write(this, "Exception: \n{0}", DxLogLevel.Debug, e);
				else
					DxApplication.Application.Log.Write(this, "ThreadAbortException:\n" + e, DxLogLevel.Error);
			}
		}
		/// <summary>
		/// Aborts the initialization and processing threads if they are running, then closes the
		/// Lucene objects.
		/// </summary>
		public void Exit()
		{
			if ((this.mInitializationThread != null) && (this.mInitializationThread.IsAlive))
				this.mInitializationThread.Abort();
			if ((this.mProcessingThread != null) && (this.mProcessingThread.IsAlive))
				this.mProcessingThread.Abort();
			this.IndexingObjectsLoaded = false;
		}

		/// <summary>
		/// Deletes every document whose "id" field matches the cube's ID; for ID 42 the query text
		/// is "+id:42". When nothing is found it tries three times in all and then stops. After an
		/// exception it reopens the searcher and reader from the application's builder folder,
		/// waits 10 seconds and tries again, with no limit on those retries.
		/// </summary>
		private void DeleteFromIndex(SgCubeModel aCubeModel)
		{
			SgSrvApplication.Application.Log.Write(this, "DeleteFromIndex:IN", DxLogLevel.Debug);
			SgSrvApplication.Application.Log.Write(this, "RemovingModelFromIndex id:" + aCubeModel.ID, DxLogLevel.Debug);
			if (!this.IndexingObjectsLoaded)
				this.IndexingObjectsLoaded = true;
			string terms = '+' + "id:" + aCubeModel.ID;
			QueryParser parser = null;
			Query query = null;
			Hits hits = null;
			int counter = 0;
			bool cycle = true;
			while (cycle)
			{
				try
				{
					parser = new QueryParser("id", this.mIndexAnalyzer);
					query = parser.Parse(terms);
					SgSrvApplication.Application.Log.Write(this, query.ToString(), DxLogLevel.Debug);
					hits = mIndexSearcher.Search(query);
					SgSrvApplication.Application.Log.Write(this, "Hits: " + hits.Length(), DxLogLevel.Debug);
					for (int i = 0; i < hits.Length(); i++)
					{
						//
						SgSrvApplication.Application.Log.Write(this, "Removing: " + i, DxLogLevel.Debug);
						// Deleting through the reader needs the writer closed first, which
						// ProcessModelOperation does before calling here.
						this.mIndexReader.DeleteDocument(hits.Id(i));
						SgSrvApplication.Application.Log.Write(this, "Removed: " + i, DxLogLevel.Debug);
						//
					}
					if (hits.Length() != 0)
						cycle = false;
					else
					{
						SgSrvApplication.Application.Log.Write(this, "Couldn't find any documents to delete", DxLogLevel.Debug);
						SgSrvApplication.Application.Log.Write(this, "Retry: " + (counter + 1) + " of 3", DxLogLevel.Debug);
						counter++;
						if (counter == 3)
							cycle = false;
					}
				}
				catch (Exception e)
				{
					SgSrvApplication.Application.Log.Write(this, "Error deleting \n" + e,
						DxLogLevel.Error);
					SgSrvApplication.Application.Log.Write(this, "Closing indexsearcher and indexreader", DxLogLevel.Error);
					mIndexSearcher.Close();
					SgSrvApplication.Application.Log.Write(this, "Opening indexsearcher and indexreader", DxLogLevel.Error);
					mIndexSearcher = new IndexSearcher(App.SgSrvApplication.Application.CubesDataIndexBuilder.CubesIndexDirPath);
					mIndexReader = IndexReader.Open(App.SgSrvApplication.Application.CubesDataIndexBuilder.CubesIndexDirPath);
					SgSrvApplication.Application.Log.Write(this, "Opened indexsearcher and indexreader", DxLogLevel.Error);
					Thread.Sleep(10000);
				}
			}
			SgSrvApplication.Application.Log.Write(this, "DeleteFromIndex:OUT", DxLogLevel.Debug);
		}
		/// <summary>
		/// Same search and delete as the overload that takes a model, but exceptions count toward
		/// the same limit of three attempts. Example: one exception and then two searches with no
		/// hits end the loop quietly; a third exception is rethrown.
		/// </summary>
		private void DeleteFromIndex(int aCubeID)
		{
			SgSrvApplication.Application.Log.Write(this, "DeleteFromIndex:IN", DxLogLevel.Debug);
			SgSrvApplication.Application.Log.Write(this, "RemovingModelFromIndex id:" + aCubeID, DxLogLevel.Debug);
			if (!this.IndexingObjectsLoaded)
				this.IndexingObjectsLoaded = true;
			string terms = '+' + "id:" + aCubeID;
			QueryParser parser = null;
			Query query = null;
			Hits hits = null;
			int counter = 0;
			bool cycle = true;
			while (cycle)
			{
				try
				{
					parser = new QueryParser("id", this.mIndexAnalyzer);
					query = parser.Parse(terms);
					SgSrvApplication.Application.Log.Write(this, query.ToString(), DxLogLevel.Debug);
					hits = mIndexSearcher.Search(query);
					SgSrvApplication.Application.Log.Write(this, "Hits: " + hits.Length(), DxLogLevel.Debug);
					for (int i = 0; i < hits.Length(); i++)
					{
						//
						SgSrvApplication.Application.Log.Write(this, "Removing: " + i, DxLogLevel.Debug);
						this.mIndexReader.DeleteDocument(hits.Id(i));
						SgSrvApplication.Application.Log.Write(this, "Removed: " + i, DxLogLevel.Debug);
						//
					}
					if (hits.Length() != 0)
						cycle = false;
					else
					{
						SgSrvApplication.Application.Log.Write(this, "Couldn't find any documents to delete", DxLogLevel.Debug);
						SgSrvApplication.Application.Log.Write(this, "Retry: " + (counter + 1) + " of 3", DxLogLevel.Debug);
						counter++;
						if (counter == 3)
							cycle = false;
					}
				}
				catch (Exception e)
				{
					SgSrvApplication.Application.Log.Write(this, "Error deleting \n" + e,
						DxLogLevel.Error);
					SgSrvApplication.Application.Log.Write(this, "Closing indexsearcher and indexreader", DxLogLevel.Error);
					mIndexSearcher.Close();
					mIndexReader.Close();
					SgSrvApplication.Application.Log.Write(this, "Opening indexsearcher and indexreader", DxLogLevel.Error);
					mIndexSearcher = new IndexSearcher(this.CubesIndexDirPath);
					mIndexReader = IndexReader.Open(this.CubesIndexDirPath);
					SgSrvApplication.Application.Log.Write(this, "Opened indexsearcher and indexreader", DxLogLevel.Error);
					counter++;
					if (counter >= 3)
						throw e;
					Thread.Sleep(10000);
				}
			}
			SgSrvApplication.Application.Log.Write(this, "DeleteFromIndex:OUT", DxLogLevel.Debug);
		}
		/// <summary>
		/// Indexes one cube. It extracts the cube file into a temporary folder if needed, reads its
		/// schema, splits the schema terms into chunks, and writes one document per chunk. Each
		/// document repeats all cube fields and differs only in "terminos". The temporary folder is
		/// deleted at the end, except when reading the schema fails, where the method returns early
		/// without indexing.
		/// </summary>
		private void AddToIndex(SgCubeModel aCubeModel)
		{
			try
			{
				if (!this.IndexingObjectsLoaded)
					this.IndexingObjectsLoaded = true;
				//
				Minevan.Rentalin.Server.App.SgSrvApplication.Application.Log.Write(this,
					("Before retrieving information from cube" + "\nID:"
					+ aCubeModel.ID + "\nName:" + aCubeModel.Name),
					DxLogLevel.Debug);
				SgCubeModel cubeModel = aCubeModel;
				SgCubeSchema aSchema = new SgCubeSchema();
				//
				string completeFilePath = string.Format("{0}{1}", CubesDir, cubeModel.Location);
				string filename = Path.GetFileName(completeFilePath);
				string directory = Path.GetDirectoryName(completeFilePath);
				string tempPath = directory + @"\temp\" + filename;
				bool deleteTempFiles = true;

				if (!File.Exists(tempPath))
				{
					this.ProcessExtractCubeZip(aCubeModel);
				}

				SgSrvApplication.Application.Log.Write(this, "Information retrieved from cube", DxLogLevel.Debug);

				try{
					// A schema that cannot be read is logged and the cube is left out of the index
					// without an error reaching the caller.
					aSchema.FillFromCubeFileSchema(cubeModel.ID, tempPath);
				}
				catch(Exception e)
				{
					SgSrvApplication.Application.Log.Write(this, "Exception on cube structure reading", DxLogLevel.Error);
					SgSrvApplication.Application.Log.Write(this, "Exception: \r\n" + e, DxLogLevel.Error);
					return;
				}

				#region Element indexing
				
				SgCubeModel aModel = cubeModel;
				int counter = 0;

				// Each token chunk becomes its own document, so an empty list adds no documents
				// for the cube.
				ArrayList tokens = SgIndexingTools.GetCubeSchemaTerms(aSchema, aModel.CubeName, this.mIndexAnalyzer);

				for (int count = 0; count < tokens.Count; count++)
				{
					Document doc = new Document();

					StringBuilder todo = new StringBuilder();
					bool addToTodo = true;

					// The ID is stored untokenized, so DeleteFromIndex can match it exactly.
					SgIndexingTools.AddFieldValue(doc, "id", aModel.ID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED);
					SgIndexingTools.AddFieldValue(doc, "codigo", aModel.CubeName, Field.Store.YES, Field.Index.NO);
					SgIndexingTools.AddFieldValue(doc, "nombre", aModel.Name, Field.Store.YES, Field.Index.TOKENIZED, todo, addToTodo);
					SgIndexingTools.AddFieldValue(doc, "descripcion", aModel.Description, Field.Store.YES, Field.Index.TOKENIZED, todo, addToTodo);

					SgIndexingTools.AddFieldFromProperty(doc, aModel, "Frecuencia de Actualización", "frecuenciaactualizacion",
						Field.Store.YES, Field.Index.TOKENIZED, todo, addToTodo);
					SgIndexingTools.AddFieldFromProperty(doc, aModel, "Frecuencia de Datos", "frecuenciadatos",
						Field.Store.YES, Field.Index.TOKENIZED, todo, addToTodo);
					// A missing parameter becomes "", and that empty key is still looked up in
					// Frequencies.
					String updFreq = aModel.Parameters.ContainsKey("Frecuencia de Actualización") ?
						aModel.Parameters["Frecuencia de Actualización"].ToString().Trim() : "";
					String dataFreq = aModel.Parameters.ContainsKey("Frecuencia de Datos") ?
						aModel.Parameters["Frecuencia de Datos"].ToString().Trim() : "";
					SgIndexingTools.AddFieldValue(doc, "frecuenciaactualizacionorden",
						SgIndexingTools.Frequencies[updFreq].ToString(),
						Field.Store.YES, Field.Index.UN_TOKENIZED, todo, false);
					SgIndexingTools.AddFieldValue(doc, "frecuenciadatosorden",
						SgIndexingTools.Frequencies[dataFreq].ToString(),
						Field.Store.YES, Field.Index.UN_TOKENIZED, todo, false);
					// Dates are stored untokenized after the DateTimeYMD preprocessing.
					SgIndexingTools.AddFieldFromProperty(doc, aModel, "Fecha de Descarga", "fechadescarga",
						Field.Store.YES, Field.Index.UN_TOKENIZED, IndexValuePreprocessing.DateTimeYMD);
					SgIndexingTools.AddFieldFromProperty(doc, aModel, "Próxima Actualización", "fechaactualizacion",
						Field.Store.YES, Field.Index.UN_TOKENIZED, IndexValuePreprocessing.DateTimeYMD);
					SgIndexingTools.AddFieldFromProperty(doc, aModel, "Datos desde", "fechainicial",
						Field.Store.YES, Field.Index.UN_TOKENIZED, IndexValuePreprocessing.DateTimeYMD);
					SgIndexingTools.AddFieldFromProperty(doc, aModel, "Datos a", "fechafinal",
						Field.Store.YES, Field.Index.UN_TOKENIZED, IndexValuePreprocessing.DateTimeYMD);
					SgIndexingTools.AddFieldFromProperty(doc, aModel, "Web", "web",
						Field.Store.YES, Field.Index.TOKENIZED, todo, addToTodo);
					SgIndexingTools.AddFieldFromProperty(doc, aModel, "Sigla", "sigla",
						Field.Store.YES, Field.Index.TOKENIZED, todo, addToTodo);
					SgIndexingTools.AddFieldFromProperty(doc, aModel, "Fuente", "fuente",
						Field.Store.YES, Field.Index.TOKENIZED, todo, addToTodo);

					int dimensions = SgIndexingTools.GetDimensionsCount(aSchema);
					int levels = SgIndexingTools.GetLevelsCount(aSchema);
					int measures = SgIndexingTools.GetMeasuresCount(aSchema);
					int reports = SgIndexingTools.GetReportsCount(aModel);

					// The counts are stored untokenized after the named padding preprocessing.
					SgIndexingTools.AddFieldValue(doc, "reportesfuentes", reports.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED, IndexValuePreprocessing.OrderPaddRight);
					SgIndexingTools.AddFieldValue(doc, "numerodimensiones", dimensions.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED, IndexValuePreprocessing.OrderPaddLeft);
					SgIndexingTools.AddFieldValue(doc, "numeroniveles", levels.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED, IndexValuePreprocessing.OrderPaddLeft);
					SgIndexingTools.AddFieldValue(doc, "numerohechos", measures.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED, IndexValuePreprocessing.OrderPaddLeft);

					String dataMeasures = SgIndexingTools.GetMeasures(aSchema);
					String dataDimensions = SgIndexingTools.GetDimensions(aSchema);
					String dataLevels = SgIndexingTools.GetLevels(aSchema);
					String terms = (String)tokens[count];
					String reportNames = SgIndexingTools.GetReportNames(aModel);
					String reportDesc = SgIndexingTools.GetReportDesc(aModel);

					SgIndexingTools.AddFieldValue(doc, "hechos", dataMeasures, Field.Store.YES, Field.Index.TOKENIZED, todo, addToTodo);
					SgIndexingTools.AddFieldValue(doc, "dimensiones", dataDimensions, Field.Store.YES, Field.Index.TOKENIZED, todo, addToTodo);
					SgIndexingTools.AddFieldValue(doc, "niveles", dataLevels, Field.Store.YES, Field.Index.TOKENIZED, todo, addToTodo);
					SgIndexingTools.AddFieldValue(doc, "reportes", reportNames, Field.Store.YES, Field.Index.TOKENIZED, todo, addToTodo);
					SgIndexingTools.AddFieldValue(doc, "reportesdesc", reportDesc, Field.Store.YES, Field.Index.TOKENIZED, todo, addToTodo);
					SgIndexingTools.AddFieldValue(doc, "terminos", terms, Field.Store.YES, Field.Index.TOKENIZED, todo, addToTodo);

					if (addToTodo)
						SgIndexingTools.AddFieldValue(doc, "todo", todo.ToString(), Field.Store.NO, Field.Index.TOKENIZED);
					#region Try catch on adding document
					counter = 0;
					// Up to 11 attempts 5 seconds apart; after that the document is skipped and
					// the next chunk is tried.
					while (true)
					{
						try
						{
							mIndexWriter.AddDocument(doc);
							break;
						}
						catch (Exception e)
						{
							if (counter >= 10)
							{
								SgSrvApplication.Application.Log.Write(this,
									"Reaching 10 retries, giving up on document adition.\n" + e, DxLogLevel.Error);
								break;
							}
							counter++;
							SgSrvApplication.Application.Log.Write(this,
								"Error on document adition.\n" + e, DxLogLevel.Error);
							Thread.Sleep(5000);
						}
					}
					#endregion //Try catch on adding document
				}
				#endregion

				SgSrvApplication.Application.Log.Write(this, "Finish adding cube data", DxLogLevel.Debug);

				SgSrvApplication.Application.Log.Write(this, "Closing writer", DxLogLevel.Debug);
				
				if (deleteTempFiles)
				{
					counter = 0;
					// The temporary folder is removed with up to 6 attempts 30 seconds apart, then
					// left in place.
					while (Directory.Exists(directory + "\\temp"))
					{
						try
						{
							Directory.Delete(directory + "\\temp", true);
							deleteTempFiles = false;
						}
						catch (Exception e)
						{
							if (counter >= 5)
								break;
							counter++;
							SgSrvApplication.Application.Log.Write(this, "Error on deleting temp dir\n" + e, DxLogLevel.Error);
							Thread.Sleep(30000);
						}
					}
				}	
			}
			catch (Exception e)
			{
				DxApplication.Application.Log.Write(this, "Exception\n" + e, DxLogLevel.Error);
				// Other failures are logged and rethrown; ProcessIndexingAllModels catches them
				// for each cube, while ProcessModelOperation catches them for each item.
				throw e;
			}
		}

		/// <summary>
		/// Extracts the cube archive CubesDir\ID\Name.dxc into CubesDir\ID\temp when the temporary
		/// copy is missing. The archive password is the ID followed by the name, passed through
		/// SgMD5Encrypter.Encode; for ID 7 and name "ventas" the encoded input is "7ventas". It
		/// makes up to 6 attempts 5 seconds apart, then gives up with only a log entry.
		/// </summary>
		protected void ProcessExtractCubeZip(SgCubeModel cubeModel)
		{
			string completeFilePath = string.Format("{0}{1}", CubesDir, cubeModel.Location);
			string filename = Path.GetFileName(completeFilePath);
			string directory = Path.GetDirectoryName(completeFilePath);
			string tempPath = directory + @"\temp\" + filename;

			if (!File.Exists(tempPath))
			{
				string cubesPath = CubesDir;
				string zipPassword = "" + cubeModel.ID + cubeModel.Name;
				zipPassword = SgMD5Encrypter.Encode(zipPassword);

				string pieceDirPath = cubesPath + @"\" + cubeModel.ID;
				string cubeFilePath = pieceDirPath + @"\" + cubeModel.Name + ".dxc";
				int triesCounter = 0;
				//
				while(true)
				{
					try
					{
						ExtractZipCubeFile(cubeFilePath, pieceDirPath + @"\temp", "", zipPassword);
					}
					catch (Exception e)
					{
						if (triesCounter >= 5)
							break;
						triesCounter++;
						DxApplication.Application.Log.Write(this,
							"\n" + e,
							DxLogLevel.Error);
						Thread.Sleep(5000);
						continue;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Streams each entry of a password-protected zip into aDirectory using a 16 KB buffer; it
		/// creates aDirectory when a file is new and overwrites files that already exist.
		/// </summary>
		private void ExtractZipCubeFile(string aZipFilePath, string aDirectory,
				string aFilename, string aPassword)
		{
			string zipFilePath = aZipFilePath;
			ZipStrings.CodePage = 850;
			ZipInputStream stream = new ZipInputStream(System.IO.File.OpenRead(zipFilePath));
			stream.Password = aPassword;
			// Trailing separators are trimmed so the prefix test below adds exactly one.
			string baseDirectory = Path.GetFullPath(aDirectory).TrimEnd(Path.DirectorySeparatorChar);
			ZipEntry theEntry;
			while ((theEntry = stream.GetNextEntry()) != null)
			{
				string pathOri = Path.GetFullPath(Path.Combine(baseDirectory, theEntry.Name));
				// Entries whose resolved path is not under the base folder are logged and skipped;
				// the extra separator keeps a sibling such as "temp2" from passing as "temp".
				if (!pathOri.StartsWith(baseDirectory + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
				{
					Minevan.Rentalin.Server.App.SgSrvApplication.Application.Log.Write(this,
						"Skipping zip entry outside the extraction directory: " + theEntry.Name, DxLogLevel.Error);
					continue;
				}
				FileStream streamWriter;
				if (File.Exists(pathOri))
					streamWriter = File.Create(pathOri);
				else
				{
					try
					{
                        Directory.CreateDirectory(aDirectory);
                   }
					catch (Exception e)
					{
						Minevan.Rentalin.Server.App.SgSrvApplication.Application.Log.Write(this,
							"Exception:\n" + e, DxLogLevel.Error);
					}
					streamWriter = File.Create(pathOri);
				}
				//
				byte[] data = new byte[16384];
				int size;
				while ((size = stream.Read(data, 0, data.Length)) > 0)
				{
					streamWriter.Write(data, 0, size);
				}
				//
				streamWriter.Close();
			}
			//
			stream.Close();
		}

		/// <summary>
		/// Reads the CRC table from the zip under IndexLock, so it never runs during compression or
		/// extraction. Each table entry is added with its value as the first argument and its key
		/// as the second.
		/// </summary>
		public Minevan.Core.Data.DxParameterCollection GetCRCs()
		{
			Minevan.Core.Data.DxParameterCollection aCRCs;
			lock (IndexLock)
			{
				Hashtable table = SgCRCReader.GetCRCsFromZIP(this.CubesIndexZipPath);

				aCRCs = new Minevan.Core.Data.DxParameterCollection();
				foreach (string keys in table.Keys)
				{
					aCRCs.Add(((String)table[keys]), keys);
				}
			}
			return aCRCs;
		}

		/// <summary>
		/// Every built cube is queued as an Addition, which replaces any documents it already has
		/// in the index.
		/// </summary>
		private void CubeBuildedEvent(object aSource, DxModelUpdatedEventArgs aEventArgs)
		{
			this.ProcessModelOperationNeeded(aSource, new DxModelUpdatedEventArgs(aEventArgs.Model, DxModelUpdateType.Addition));
		}
		private void CubeModelRemovedEvent(object aSource, DxModelUpdatedEventArgs aEventArgs)
		{
			this.ProcessModelOperationNeeded(aSource, aEventArgs);
		}

		/// <summary>
		/// Built on the first call that finds open sessions and kept for the life of the builder,
		/// so role or user changes made later are not seen.
		/// </summary>
		private ArrayList administratorsIDs = null;

		/// <summary>
		/// Returns false when there are no sessions. Otherwise it finds the role named
		/// "administrador" (ignoring case) and its users, and returns true if any session belongs
		/// to one of them. When no such role or user exists it returns true, so queue processing
		/// then waits for as long as any session is open.
		/// </summary>
		public bool AdministratorLogged()
		{
			IList sessions = SgSrvMainModel.MainModel.SessionModelManager.GetModels();
			if (sessions == null || sessions.Count <= 0)
				return false;

			if (this.administratorsIDs == null)
			{
				int administratorRoleID = -1;
				this.administratorsIDs = new ArrayList();

				IList rolesList = SgSrvMainModel.MainModel.UserRoleModelManager.GetModels();
				foreach (SgUserRoleModel rol in rolesList)
				{
					if (rol.Name.ToLower() == "administrador")
					{
						administratorRoleID = rol.ID;
						break;
					}
				}
				if (administratorRoleID == -1)
					return true;

				IList users = SgSrvMainModel.MainModel.UserModelManager.GetModels();
				foreach (SgUserModel user in users)
				{
					if (user.UserRoleID == administratorRoleID)
						this.administratorsIDs.Add(user.ID);
				}
			}
			if (this.administratorsIDs.Count == 0)
				return true;

			foreach (SgSessionModel sess in sessions)
				if (this.administratorsIDs.Contains(sess.UserID))
					return true;

			return false;
		}
		#endregion //Methods

		#region Variables inicializadas desde configuración

		/// <summary>
		/// Missing or unparsable values give 20; for example "30" gives 30.
		/// </summary>
		protected int QueueProccessingSecondsInterval
		{
			get
			{
				string secondsValue = SgSrvApplication.Application.ConfigurationReader["QueueProccessingSecondsInterval"];
				int queueProccessingSecondsInterval = 20;
				if (secondsValue != null)
				{
					try
					{
						queueProccessingSecondsInterval = Int32.Parse(secondsValue.Trim());
					}
					catch (Exception)
					{
						queueProccessingSecondsInterval = 20;
					}
				}
				return queueProccessingSecondsInterval;
			}
		}

		/// <summary>
		/// A trailing backslash is removed so callers can add their own; an empty setting falls
		/// back to the "Cubes" folder under the application base folder.
		/// </summary>
		protected string CubesDir
		{
			get
			{
				string dir = SgSrvApplication.Application.ConfigurationReader["CubesDir"];
				if (dir == null || dir.Trim().Length == 0)
				{
					dir = AppDomain.CurrentDomain.BaseDirectory + @"Cubes";
				}
				else if (dir.EndsWith(@"\"))
					dir = dir.Remove(dir.Length - 1, 1);
				return dir;
			}
		}

		/// <summary>
		/// Same rules as CubesDir, with "CubesDataIndexServ" under the application base folder as
		/// the default.
		/// </summary>
		protected string CubesDataDir
		{
			get
			{
				string dir = SgSrvApplication.Application.ConfigurationReader["CubesDataDir"];
				if (dir == null || dir.Trim().Length == 0)
				{
					dir = AppDomain.CurrentDomain.BaseDirectory + @"CubesDataIndexServ";
				}
				else if (dir.EndsWith(@"\"))
					dir = dir.Remove(dir.Length - 1, 1);
				return dir;
			}
		}

		/// <summary>
		/// Boolean.Parse accepts "true" or "false" in any letter case; any other value, or no
		/// value, means no rebuild.
		/// </summary>
		protected bool RebuildCubesDataIndexOnInit
		{
			get
			{
				string rebuild = SgSrvApplication.Application.ConfigurationReader["RebuildCubesDataIndexOnInit"];
				bool rebuildIndex = false;
				if (rebuild != null && rebuild.Trim().Length != 0)
				{
					try
					{
						rebuildIndex = Boolean.Parse(rebuild);
					}
					catch (Exception)
					{
						rebuildIndex = false;
					}
				}
				return rebuildIndex;
			}
		}
		#endregion

		#region Token counter thing


		/// <summary>
		/// Counts the tokens the given analyzer produces for the text in the "terminos" field; the
		/// token stream is closed even if reading throws.
		/// </summary>
		public int GetTokenCounter(String terms, Analyzer analyzer)
		{
			int counter = 0;

			System.IO.TextReader reader = new System.IO.StringReader(terms);
			TokenStream tokenStream = analyzer.TokenStream("terminos", reader);
			try
			{
				Token token = tokenStream.Next();
				while (token != null)
				{
					counter++;
					token = tokenStream.Next(); ;
				}
			}
			finally
			{
				tokenStream.Close();
			}

			return counter;
		}
		#endregion
    }
}
