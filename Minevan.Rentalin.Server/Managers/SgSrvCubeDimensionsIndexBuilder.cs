/*
 * Keeps a Lucene search index of every cube's dimension, level and member values in the "Busqueda"
 * folder under the configured IndexDir, and packs that folder into IndexDir.zip so clients can
 * download it. A cube that finishes building is deleted from the index, re-added from its
 * extracted .dxc schema, and the zip is rebuilt; then IndexBuilded fires and ProcessIndexBuilded
 * queues an update telling clients to fetch the new zip. Removed or modified cubes go into a
 * hashtable queue that one background rebuild thread drains at a time, with RemoveCubeModel ending
 * each step. Index edits run under lock(this), while the queue and its running flag use the static
 * lockModelsHashtable.
 */
using System;
using System.Collections;
using System.IO;
using Minevan.Core.App;
using Minevan.Core.Data;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.CubeSchema;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Server.Data;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading;

namespace Minevan.Rentalin.Server.Managers
{
    public class SgSrvCubeDimensionsIndexBuilder
    {
        /// <summary>
        /// Queue of cubes waiting for a background index rebuild, keyed by cube ID with the
        /// SgCubeModel as value, so a cube appears at most once; guarded by lockModelsHashtable.
        /// </summary>
        protected Hashtable mCubesToDeleteHashTable;

        /// <summary>
        /// Backing delegate for IndexBuilded; the constructor subscribes ProcessIndexBuilded to it,
        /// so the zip is republished every time the event fires.
        /// </summary>
        private EventHandler mIndexBuilded;
        public event EventHandler IndexBuilded
        {
            // Synchronized on an instance member locks on this, the same monitor that
            // CubeBuildedEvent and CubeRemoveBuild hold, so adding or removing a handler waits
            // while an index update is running.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add 
            { 
                mIndexBuilded += value; 
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove 
            {
                mIndexBuilded -= value; 
            }
        }
        
        public void OnIndexBuilded()
        {
            // Raised outside lock(this), so handlers can run without holding the index lock; the
            // null check only matters once every handler, including ProcessIndexBuilded, has been
            // removed.
            mIndexBuilded?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// True while a queued rebuild thread is running; StartRemovingFromQueue sets it and only
        /// RemoveCubeModel clears it, so at most one queued rebuild runs at a time. Read and
        /// written only under lockModelsHashtable.
        /// </summary>
        protected bool mRebuildRunning = false;

        public SgSrvCubeDimensionsIndexBuilder()
        {
            mCubesToDeleteHashTable = new Hashtable();
            // Subscribed before any rebuild so that firing IndexBuilded always republishes the zip
            // through ProcessIndexBuilded.
            mIndexBuilded += new EventHandler(ProcessIndexBuilded);
            bool RebuildIndexOnInit = false;
            try
            {
                // A missing setting (bool.Parse(null) throws) or a value other than "true"/"false"
                // is caught below and treated as false, with a warning.
                RebuildIndexOnInit = bool.Parse(SgSrvApplication.Application.ConfigurationReader["RebuildIndexOnInit"]);
            }
            catch (Exception e)
            {
                SgSrvApplication.Application.Log.Write(this, "Exception; " + e, DxLogLevel.Warn);
                RebuildIndexOnInit = false;
            }
            // The rebuild runs synchronously inside the constructor, and the cube event
            // subscriptions come after it, so cube events raised during the initial rebuild are
            // not received by this instance.
            if (RebuildIndexOnInit == true)
                RebuildIndex();
            ((SgSrvCubeModelManager)SgSrvMainModel.MainModel.CubeModelManager).CubeBuilded += new DxModelUpdateEventHandler(CubeBuildedEvent);
            // Removal and info-modification events share one handler: both queue the cube for a
            // background rebuild instead of updating the index on the event thread.
            SgSrvApplication.Application.SrvMainModel.CubeModelManager.ModelRemoved += new DxModelUpdateEventHandler(CubeModelRemovedEvent);
            ((SgSrvCubeModelManager)SgSrvMainModel.MainModel.CubeModelManager).CubeInfoModified += new DxModelUpdateEventHandler(CubeModelRemovedEvent);
        }
		
        /// <summary>
        /// Builds the whole index from scratch: deletes the old Busqueda folder and the old zip,
        /// re-indexes every cube in Ready state from its extracted .dxc, and then calls Compress to
        /// write a fresh zip.
        /// </summary>
        private void RebuildIndex()
        {
            string IndexDir = SgSrvApplication.Application.ConfigurationReader["IndexDir"];
            // Makes sure the path ends with a backslash before names are appended, e.g. "D:\idx"
            // becomes "D:\idx\" and "D:\idx\" is left as it is.
            if (IndexDir.LastIndexOf("\\") != IndexDir.Length - 1)
            {
                IndexDir += "\\";
            }
            string SearchIndexDirName = "Busqueda";
            int retriesCount = 0;
            // Up to 11 delete attempts (the first plus 10 retries), 30 seconds apart, so up to
            // five minutes of waiting. After the last failure the loop exits with no further log,
            // and indexing goes on over whatever files remain.
            while (true)
            {
                try
                {
					// In some cases for a reason that i can't figure out, IndexDir dir still not be deleted :(
                    if (Directory.Exists(IndexDir + SearchIndexDirName))
                    {
                        // Recursive delete: every segment file in Busqueda goes too, so AddToIndex
                        // later finds no folder and creates a fresh index.
                        Directory.Delete(IndexDir + SearchIndexDirName, true);
                    }
                    break;
                }
                catch (Exception e) /* Search for index handlers still opened */
                {
                    if (retriesCount >= 10)
                    {
                        break;
                    }
                    else
                    {
                        retriesCount += 1;
                        SgSrvApplication.Application.Log.Write(this, e + "\nCouldn't delete IndexDir for rebuilding, it could be used to transfer it to client, waiting 30 seconds to retry", DxLogLevel.Warn);
                        Thread.Sleep(30 * 1000); /* 30 segs */
                        continue;
                    }
                }
            }
            retriesCount = 0;
            // Same 11-attempt, 30-second retry scheme as above, used for the zip that may still be
            // open for a client download.
            while (true)
            {
                try
                {
                    // In some cases for a reason that i can't figure out, IndexDir.zip file still not be deleted :(
                    if (File.Exists(IndexDir + "IndexDir.zip"))
                    {
                        SgSrvApplication.Application.Log.Write(this, "IndexDir.zip on RebuildIndex", DxLogLevel.Debug);
                        File.Delete(IndexDir + "IndexDir.zip");
                    }
                    break;
                }
                catch (Exception e) /* Search for index handlers still opened */
                {
                    if (retriesCount >= 10)
                    {
                        break;
                    }
                    else
                    {
                        retriesCount += 1;
                        SgSrvApplication.Application.Log.Write(this, e + "\nCouldn't delete IndexDir.zip for rebuilding, it could be used to transfer it to client, waiting 30 seconds to retry", DxLogLevel.Warn);
                        Thread.Sleep(30 * 1000); /* 30 segs */
                        continue;
                    }
                }
            }
            IList CubeModels = SgSrvMainModel.MainModel.CubeModelManager.GetModels();
            if (CubeModels!=null)
            {
                string CubesDirBase = SgSrvApplication.Application.ConfigurationReader["CubesDir"];
                foreach (SgCubeModel CubeModel in CubeModels)
                {
                    // Only cubes in Ready state are indexed; cubes in any other state get no
                    // entries in the rebuilt index.
                    if (CubeModel.CubeState.Equals(SgCubeState.Ready))
                    {
                        // The archive password is the MD5 encoding of the ID followed by the name,
                        // e.g. ID 7 and name "Sales" give SgMD5Encrypter.Encode("7Sales").
                        // AddToIndex computes the same password.
                        string aPassword = string.Concat(CubeModel.ID, CubeModel.Name);
                        aPassword = SgMD5Encrypter.Encode(aPassword);
                        string lBaseDir = CubesDirBase + "\\" + CubeModel.ID;
                        string aZipFilePath = lBaseDir + "\\" + CubeModel.Name + ".dxc";
                        // Extracts CubesDir\<ID>\<Name>.dxc into CubesDir\<ID>\temp. When
                        // AddToIndex then finds the schema file already there, it skips its own
                        // extraction and leaves the folder, which is deleted on the next line.
                        ExtractZipCubeFile(aZipFilePath,lBaseDir+"\\temp","",aPassword);
                        AddToIndex(CubeModel);
                        Directory.Delete(lBaseDir + "\\temp", true);
                    }
                }
            }
            Compress();
        }

        /// <summary>
        /// Appends every dimension/level/value of one cube to the index as separate Lucene
        /// documents. Callers that replace a cube must call DeleteFromIndex first, or the old
        /// documents stay next to the new ones. The compressed zip is not updated here.
        /// </summary>
        private void AddToIndex(SgCubeModel aCubeModel)
        {
            SgSrvApplication.Application.Log.Write(this, "Before retrieving information from cube\nID:" + aCubeModel.ID + "\nName:" + aCubeModel.Name, DxLogLevel.Debug);
            SgCubeModel cubeModel = aCubeModel;
            SgCubeSchema cubeSchema = new SgCubeSchema();
            // The schema path is CubesDir with Location appended as-is, with no separator added.
            // For example, CubesDir "D:\cubes" and Location "\7\Sales.cube" give a filepath of
            // "D:\cubes\7\temp\Sales.cube".
            string apath = String.Format("{0}", SgSrvApplication.Application.ConfigurationReader["CubesDir"]);
            apath = apath + cubeModel.Location;
            string filename = System.IO.Path.GetFileName(apath);
            string directory = System.IO.Path.GetDirectoryName(apath);
            string filepath = directory + "\\temp\\" + filename;
            /* Descompress the zip file */
            bool deleteTempDir = false;
            // Extracts only if the schema file is not already in temp, as it is during
            // RebuildIndex. The flag records that this call made the temp folder and must remove
            // it.
            if (!File.Exists(filepath))
            {
                string CubesDirBase = SgSrvApplication.Application.ConfigurationReader["CubesDir"];
                string aPassword = string.Concat(cubeModel.ID, cubeModel.Name);
                aPassword = SgMD5Encrypter.Encode(aPassword);
                string lBaseDir = CubesDirBase + "\\" + cubeModel.ID;
                string aZipFilePath = lBaseDir + "\\" + cubeModel.Name + ".dxc";
                ExtractZipCubeFile(aZipFilePath, lBaseDir + "\\temp", "", aPassword);
                deleteTempDir = true;
            }
            // Fills cubeSchema.Dimensions, with their levels and values, from the extracted file;
            // the loops below read only this in-memory schema.
            cubeSchema.FillFromCubeFileSchema(cubeModel.ID, filepath);
            SgSrvApplication.Application.Log.Write(this, "Information retrieved from cube", DxLogLevel.Debug);
			/* Build index */
            string IndexDir = SgSrvApplication.Application.ConfigurationReader["IndexDir"];
            if (IndexDir.LastIndexOf("\\") != IndexDir.Length - 1)
            {
                IndexDir += "\\";
            }
            IndexDir += "Busqueda";
            IndexWriter writer = null;
            // Writer mode: with no folder, a new index is created. With more than one file, the
            // existing index is opened for appending. With one file or none, the folder is treated
            // as holding no usable index and a new one is created (create = true).
            if (!Directory.Exists(IndexDir))
            {
                Directory.CreateDirectory(IndexDir);
                writer = new IndexWriter(IndexDir, new StandardAnalyzer(), true);
            }
            else
            {
                if (Directory.GetFiles(IndexDir).Length > 1)
                {
                    try
                    {
                        writer = new IndexWriter(IndexDir, new StandardAnalyzer(), false);
                    }
                    catch (Exception e)
                    {
                        SgSrvApplication.Application.Log.Write(this, "There was an error when trying to open a new index writer with the option of append to the actual.", DxLogLevel.Warn);
                        SgSrvApplication.Application.Log.Write(this, "The directory did exist, and there was more than 2 filse inside.", DxLogLevel.Warn);
                        SgSrvApplication.Application.Log.Write(this, "We'll loses all of our points", DxLogLevel.Warn);
                        SgSrvApplication.Application.Log.Write(this, "Exception: " + e, DxLogLevel.Warn);
                        // Opening in create mode replaces the whole index, so every other cube's
                        // documents are lost until the next full rebuild.
                        writer = new IndexWriter(IndexDir, new StandardAnalyzer(), true);
                    }
                }
                else
                {
                    writer = new IndexWriter(IndexDir, new StandardAnalyzer(), true);
                }
            }
            SgSrvApplication.Application.Log.Write(this, "Adding cube data", DxLogLevel.Debug);
            foreach (SgDimensionSchema dimensionSchema in cubeSchema.Dimensions)
            {
                foreach (SgLevelSchema levelSchema in dimensionSchema.Levels)
                {
                    foreach (string Value in levelSchema.Values)
                    {
                        int retriesCount = 0;
                        Document doc = new Document();
                        // cubeid is stored untokenized so DeleteFromIndex can match the exact ID.
                        // The dimension, level and term fields are tokenized by the
                        // StandardAnalyzer so they can be searched by words, and all four are
                        // stored so hits can return them.
                        doc.Add(new Field("cubeid", cubeModel.ID.ToString(), Field.Store.YES, Field.Index.UN_TOKENIZED));
                        doc.Add(new Field("dimension", dimensionSchema.Name, Field.Store.YES, Field.Index.TOKENIZED));
                        doc.Add(new Field("level", levelSchema.Name, Field.Store.YES, Field.Index.TOKENIZED));
                        doc.Add(new Field("term", Value, Field.Store.YES, Field.Index.TOKENIZED));
                        // Up to 11 attempts per value, 5 seconds apart; after the last failure
                        // that value is left out of the index without a final log entry, and the
                        // loop moves on.
                        while (true)
                        {
                            try
                            {
                                writer.AddDocument(doc);//Add document to add dimension value to Dimensions index for the specific dimension and level
                                break;
                            }
                            catch (Exception e)
                            {
                                if (retriesCount >= 10)
                                {
                                    break;
                                }
                                else
                                {
                                    retriesCount += 1;
                                    SgSrvApplication.Application.Log.Write(this, "Error on document adding.\n" + e, DxLogLevel.Warn);
                                    System.Threading.Thread.Sleep(5 * 1000); //5 segs
                                }
                            }
                        }
                    }
                }
            }
            SgSrvApplication.Application.Log.Write(this, "Finish adding cube data", DxLogLevel.Debug);
            // Optimize merges the segments before Close releases the index write lock. Compress
            // and DeleteFromIndex open the folder afterwards, so they need the writer closed.
            writer.Optimize();
            writer.Close();
            SgSrvApplication.Application.Log.Write(this, "Closing writer", DxLogLevel.Debug);

            /* Eliminamos la descompresion */
            if (deleteTempDir)
            {
                int retriesCount = 0;
                while (true)
                {
                    try
                    {
                        if (Directory.Exists(directory + "\\temp"))
                        {
                            Directory.Delete(directory + "\\temp", true);
                            deleteTempDir = false;
                        }
                        break;
                    }
                    catch (Exception e) /* Search for index handlers still opened */
                    {
                        if (retriesCount >= 10)
                        {
                            break;
                        }
                        else
                        {
                            retriesCount += 1;
                            System.Threading.Thread.Sleep(30 * 1000); /* 30 segs */
                            SgSrvApplication.Application.Log.Write(this, "Error on deleting temp dir\n" + e, DxLogLevel.Warn);
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every indexed document whose cubeid matches the cube's ID, by searching first
        /// and then deleting by document number. It does nothing when the Busqueda folder does not
        /// exist, and it leaves the zip unchanged.
        /// </summary>
        private void DeleteFromIndex(SgCubeModel aCubeModel)
        {
            string IndexDir = SgSrvApplication.Application.ConfigurationReader["IndexDir"];
            if (IndexDir.LastIndexOf("\\") != IndexDir.Length - 1)
            {
                IndexDir += "\\";
            }
            IndexDir += "Busqueda";
            if (!Directory.Exists(IndexDir))
            {
                SgSrvApplication.Application.Log.Write(this, "There isn't any index where to find the cube info to delete", DxLogLevel.Debug);
                return;
            }
            IndexSearcher searcher = new IndexSearcher(IndexDir);
            string searchString = aCubeModel.ID.ToString();
            string searchField = "cubeid";
            QueryParser queryParser = new QueryParser(searchField, new StandardAnalyzer());
            // The ID string is parsed by a QueryParser on the cubeid field with the same
            // StandardAnalyzer used for indexing, so a numeric ID like 7 becomes a query for the
            // term "7".
            Query query = queryParser.Parse(searchString);
            Hits hits = searcher.Search(query);
            // If i close the searcher while i'm interating over de hits, when i finish the iteration, it internally calls to the searcher close again.
            ArrayList hitsToDelete = new ArrayList();
            // Document numbers are copied out before the searcher closes. They stay valid for the
            // reader opened below because no writer changes the index in between; every caller
            // runs this under lock(this).
            for (var i = 0; i < hits.Length(); i++)
            {
                hitsToDelete.Add(hits.Id(i));
            }
            searcher.Close();
            if (hitsToDelete.Count > 0)
            {
                IndexReader reader = IndexReader.Open(IndexDir);
                foreach (var hitToDelete in hitsToDelete)
                {
                    // The reader marks each document as deleted, and Close writes the deletions to
                    // the index folder.
                    reader.DeleteDocument((int)hitToDelete);
                }
                reader.Close();
            }
        }
		
        /// <summary>
        /// Rebuilds IndexDir.zip from the current files of the Busqueda folder. It first closes the
        /// session file handles that serve this download type, so the old zip can be deleted. If
        /// there is no index folder it returns early and leaves any existing zip untouched.
        /// </summary>
        private void Compress()
        {
            SgSrvApplication application = SgSrvApplication.Application;
            SgSrvMainModel model = SgSrvApplication.Application.SrvMainModel;
            string IndexDir = SgSrvApplication.Application.ConfigurationReader["IndexDir"];
            if (IndexDir.LastIndexOf("\\") != IndexDir.Length - 1)
            {
                IndexDir += "\\";
            }
            string SearchIndexDirName = "Busqueda";
            if (!Directory.Exists(IndexDir + SearchIndexDirName))
            {
                return;
            }
            // The file list is taken once, before the handle closing and retries; the zip itself
            // sits in IndexDir, not in Busqueda, so it is never among these files.
            string[] files = Directory.GetFiles(IndexDir + SearchIndexDirName);
            SgSrvApplication.Application.Log.Write(this, "Closing related cube index file handlers", DxLogLevel.Debug);
            IList SessionModels = SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModels();
            SgSrvApplication.Application.Log.Write(this, "" + SessionModels.Count + " sessions opened", DxLogLevel.Debug);
            foreach (SgSessionModel SessionModel in SessionModels)
            {
                // Every open session gets its Related_Cube_Index download handles closed; an open
                // handle on IndexDir.zip would make the delete below fail.
                SessionModel.CloseFileHandlersForDownloadType(SgDownloadModelType.Related_Cube_Index);
            }
            SgSrvApplication.Application.Log.Write(this, "Closed related cube index file handlers", DxLogLevel.Debug);
            try
            {
                int retriesCount = 0;
                // Delete retries: up to 11 attempts, and before each 30-second wait the session
                // handles are closed again. If every attempt fails, File.Create below meets the
                // locked file and throws; the outer catch logs that and rethrows to the caller.
                while (true)
                {
                    try
                    {
                        SgSrvApplication.Application.Log.Write(this, "Deleting " + IndexDir + "IndexDir.zip", DxLogLevel.Debug);
                        if (File.Exists(IndexDir + "IndexDir.zip"))
                        {
                            File.Delete(IndexDir + "IndexDir.zip");
                            SgSrvApplication.Application.Log.Write(this, "Deleted " + IndexDir + "IndexDir.zip", DxLogLevel.Debug);
                            SessionModels = SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModels();
                            foreach (SgSessionModel SessionModel in SessionModels)
                            {
                                SgSrvApplication.Application.Log.Write(this,SessionModel.GetBlocksInformation(), DxLogLevel.Debug);
                            }
                        }
                        SgSrvApplication.Application.Log.Write(this, "Existed or not existed", DxLogLevel.Debug);
                        break;
                    }
                    catch (Exception e) /* Search for index handlers still opened */
                    {
                        if (retriesCount >= 10)
                        {
                            break;
                        }
                        else
                        {
                            retriesCount += 1;
                            SgSrvApplication.Application.Log.Write(this, e + "\nCouldn't delete IndexDir for recompression, it could be used to transfer it to client, waiting 30 seconds to retry",DxLogLevel.Warn);
                            SgSrvApplication.Application.Log.Write(this, "Closing related cube index file handlers", DxLogLevel.Debug);
                            SessionModels = SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModels();
                            SgSrvApplication.Application.Log.Write(this, "" + SessionModels.Count + " sessions opened", DxLogLevel.Debug);
                            foreach (SgSessionModel SessionModel in SessionModels)
                            {
                                SessionModel.CloseFileHandlersForDownloadType(SgDownloadModelType.Related_Cube_Index);
                            }
                            SgSrvApplication.Application.Log.Write(this, "Closed related cube index file handlers", DxLogLevel.Debug);
                            Thread.Sleep(30 * 1000); /* 30 segs */
                        }
                    }
                }
                SgSrvApplication.Application.Log.Write(this, "IndexDir.zip on Compress before Zipping", DxLogLevel.Debug);
                // Code page 850 sets the encoding of entry names in the archive;
                // ExtractZipCubeFile sets the same value before reading.
                ZipStrings.CodePage = 850;
                using (var file = System.IO.File.Create(IndexDir + "IndexDir.zip"))
                {
                    using (var stream = new ZipOutputStream(file))
                    {
                        // Level 9 is the strongest deflate compression, trading CPU time for a
                        // smaller download.
                        stream.SetLevel(9);
                        byte[] buffer = new byte[4096];

                        foreach (string f in files)
                        {
                            // Checked again because a file listed earlier can be gone by the time
                            // the archive reaches it, e.g. after a later writer merge.
                            if (File.Exists(f))
                            {
                                // Entries are prefixed with "Busqueda/", so extracting the zip
                                // recreates the index under a folder of that name.
                                ZipEntry entry = new ZipEntry("Busqueda/" + System.IO.Path.GetFileName(f));
                                entry.DateTime = DateTime.Now;
                                stream.PutNextEntry(entry);
                                using (FileStream fs = File.OpenRead(f))
                                {
                                    int sourceBytes;
                                    do
                                    {
                                        sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                        // The copy goes on until Read returns 0; the last Write
                                        // then passes zero bytes, which adds nothing to the entry.
                                        stream.Write(buffer, 0, sourceBytes);
                                    }
                                    while (sourceBytes > 0);
                                    fs.Close();
                                }
                            }
                        }
                        stream.Finish();
                        stream.Close();
                        /* Recollection es obligatorio antes y despues de Finalize for any kind of file that i use stream */
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                    }
                }
            }
            catch (Exception e)
            {
                SgSrvApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.Warn);
                throw;
            }
        }

        /// <summary>
        /// Handler of IndexBuilded that tells clients about the current index. With no zip present
        /// it queues ApplicationResetClientIndex. Otherwise it registers the zip as a downloadable
        /// block with UpdateManager and queues ApplicationGetIndexFile pointing to that block.
        /// </summary>
        private void ProcessIndexBuilded(object sender, EventArgs e)
        {   
            SgSrvApplication.Application.Log.Write(this, "IN:ProcessIndexBuilded", DxLogLevel.Debug);
            SgSrvApplication application = SgSrvApplication.Application;
            SgSrvMainModel model = SgSrvApplication.Application.SrvMainModel;
            string IndexDir = SgSrvApplication.Application.ConfigurationReader["IndexDir"];
            if (IndexDir.LastIndexOf("\\") != IndexDir.Length - 1)
            {
                IndexDir += "\\";
            }
            string ZipIndexDirFilePath = IndexDir + "IndexDir.zip";
            // Happens when Compress returned early because there was no Busqueda folder; clients
            // get a reset action with no payload instead of a file.
            if (!File.Exists(ZipIndexDirFilePath))
            {
                SgSrvApplication.Application.UpdateManager.Add(SgActionName.ApplicationResetClientIndex, null);
                return;
            }
            SgSearchTermModel SearchTerm = new SgSearchTermModel(0);
            // The block is described by a search-term model with value 0; its Description is
            // copied onto the block so the queued update carries it.
            SgBlockInfoModel blockInfoModel = SgBlockInfoModel.CreateInstance(ZipIndexDirFilePath, "", "", SearchTerm);
            blockInfoModel.Description = SearchTerm.Description;
            SgSrvApplication.Application.Log.Write(this, "IndexDir.zip on ProcessIndexBuilded before adding to the UpdateManager", DxLogLevel.Debug);
            SgSrvApplication.Application.UpdateManager.AddBlock(blockInfoModel);
            SgSrvApplication.Application.Log.Write(this, "Before adding ApplicationGetIndexFile", DxLogLevel.Debug);
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.ApplicationGetIndexFile, blockInfoModel);
        }
		
        /// <summary>
        /// Applies a finished cube build to the index, delete first and then add so a rebuilt cube
        /// is not indexed twice, and then rewrites the zip. Failures are only logged, and
        /// IndexBuilded is still raised afterwards, so clients are told to fetch whatever zip
        /// exists.
        /// </summary>
        private void CubeBuildedEvent(object aSource, DxModelUpdatedEventArgs aEventArgs)
        {
            lock (this)
            {
                try
                {
                    SgCubeModel cubeModel = (SgCubeModel)aEventArgs.Model;
                    SgSrvApplication.Application.Log.Write(this, "Before removing cube from IndexDir ID: " + cubeModel.ID + " Name: " + cubeModel.Name, DxLogLevel.Debug);
                    // The old entries go first: AddToIndex only appends, so skipping this would
                    // leave the previous build's values in the index as duplicates.
                    DeleteFromIndex((SgCubeModel)aEventArgs.Model);
                    SgSrvApplication.Application.Log.Write(this, "After removing cube from IndexDir ID: " + cubeModel.ID + " Name: " + cubeModel.Name, DxLogLevel.Debug);
                    SgSrvApplication.Application.Log.Write(this, "Before adding cube to IndexDir ID: " + cubeModel.ID + " Name: " + cubeModel.Name, DxLogLevel.Debug);
                    AddToIndex((SgCubeModel)aEventArgs.Model);
                    SgSrvApplication.Application.Log.Write(this, "After adding cube to IndexDir ID: " + cubeModel.ID + " Name: " + cubeModel.Name, DxLogLevel.Debug);
                    SgSrvApplication.Application.Log.Write(this, "Before compressing IndexDir after deleting cube ID: " + cubeModel.ID + " Name: " + cubeModel.Name, DxLogLevel.Debug);
                    this.Compress();
                    SgSrvApplication.Application.Log.Write(this, "After compressing IndexDir after deleting cube ID: " + cubeModel.ID + " Name: " + cubeModel.Name, DxLogLevel.Debug);
                }
                catch (Exception e)
                {
                    SgSrvApplication.Application.Log.Write(this, "Error on CubeBuildedEvent\nException:" + e, DxLogLevel.Warn);
                }
            }
            OnIndexBuilded();
        }

        /// <summary>
        /// Removes a cube's entries and rewrites the zip under the same lock as CubeBuildedEvent.
        /// Unlike that handler, it lets exceptions reach the caller and does not raise
        /// IndexBuilded.
        /// </summary>
        public void CubeRemoveBuild(SgCubeModel aCubeModel)
        {
            lock (this)
            {
                SgCubeModel cubeModel = aCubeModel;
                SgSrvApplication.Application.Log.Write(this, "Before removing cube from IndexDir ID: " + cubeModel.ID + " Name: " + cubeModel.Name, DxLogLevel.Debug);
                DeleteFromIndex(aCubeModel);
                SgSrvApplication.Application.Log.Write(this, "After removing cube from IndexDir ID: " + cubeModel.ID + " Name: " + cubeModel.Name, DxLogLevel.Debug);
                SgSrvApplication.Application.Log.Write(this, "Before compressing IndexDir after deleting cube ID: " + cubeModel.ID + " Name: " + cubeModel.Name, DxLogLevel.Debug);
                this.Compress();
                SgSrvApplication.Application.Log.Write(this, "After compressing IndexDir after deleting cube ID: " + cubeModel.ID + " Name: " + cubeModel.Name, DxLogLevel.Debug);
            }
        }

        /// <summary>
        /// Queues the cube for a background rebuild and tries to start the worker. A cube already
        /// in the queue is not added twice, so repeated events before it is processed cause one
        /// rebuild.
        /// </summary>
        private void CubeModelRemovedEvent(object aSource, DxModelUpdatedEventArgs aEventArgs)
        {
            SgSrvApplication.Application.Log.Write(this, "IN:CubeModelRemovedEvent", DxLogLevel.Debug);
            lock (lockModelsHashtable)
            {
                // Both log lines say the cube was added even when the duplicate branch below left
                // the queue unchanged.
                SgSrvApplication.Application.Log.Write(this, "Inside hashtable lock, cube ID: " + aEventArgs.Model.ID + " added", DxLogLevel.Debug);
                SgCubeModel lModel = (SgCubeModel)aEventArgs.Model;
                if (mCubesToDeleteHashTable.ContainsKey(lModel.ID))
                {
                    SgSrvApplication.Application.Log.Write(this, "Cube index already on the list of cubes to remove", DxLogLevel.Debug);
                }
                else
                {
                    mCubesToDeleteHashTable.Add(lModel.ID, lModel);
                }
                SgSrvApplication.Application.Log.Write(this, "Cube ID: " + aEventArgs.Model.ID + " added to the hashtable", DxLogLevel.Debug);
            }
            // Called after releasing the lock; it takes the lock again and does nothing if a
            // rebuild is already running.
            StartRemovingFromQueue();
            SgSrvApplication.Application.Log.Write(this, "OUT:CubeModelRemovedEvent", DxLogLevel.Debug);
        }

        /// <summary>
        /// Starts one background rebuild thread for a queued cube when none is running. The cube
        /// stays in the queue until RemoveCubeModel takes it out, which also clears the running
        /// flag and calls this again for the next cube.
        /// </summary>
        protected void StartRemovingFromQueue() 
        {
            lock (lockModelsHashtable) 
            {
                if (!mRebuildRunning && mCubesToDeleteHashTable.Keys.Count > 0) 
                {
                    int aCubeId = -1;
                    // Ends on the last key in the enumeration; Hashtable order is not defined, so
                    // the cube picked from several queued ones is arbitrary, not first-in. -1
                    // serves as the "none found" mark.
                    foreach (int key in mCubesToDeleteHashTable.Keys)
                    {
                        aCubeId = key;
                    }
                    if (aCubeId != -1)
                    {
                        SgCubeModel lCubeModel = (SgCubeModel)mCubesToDeleteHashTable[aCubeId];
                        SgSrvIndexBuildThreadHandler handler = new SgSrvIndexBuildThreadHandler(lCubeModel,IndexBuildOperation.Rebuild);
                        System.Threading.ThreadStart start = new ThreadStart(handler.Run);
                        System.Threading.Thread thread = new System.Threading.Thread(start);
                        thread.Name = "Index Rebuild thread: " + lCubeModel.Name;
                        // Set before Start while still holding the lock, so a concurrent call sees
                        // the worker as running and cannot start a second thread.
                        mRebuildRunning = true;
                        thread.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Decrypts the cube archive with the given password and writes each entry's bytes to
        /// aDirectory plus the entry name. Entries whose full path would fall outside aDirectory
        /// are skipped with a warning. An existing file of the same name is overwritten.
        /// </summary>
        private void ExtractZipCubeFile(string aZipFilePath,string aDirectory,string aFilename,string aPassword)
        {
            string aCubeZipFilePath = aZipFilePath;
            ZipStrings.CodePage = 850;
            ZipInputStream s = new ZipInputStream(File.OpenRead(aCubeZipFilePath));
            s.Password = aPassword;
            // The base path gets exactly one trailing separator, so the prefix check below rejects
            // a sibling folder such as "temp2" when the base is "temp". The check ignores case.
            string baseFullPath = Path.GetFullPath(aDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            ZipEntry theEntry;
            while ((theEntry = s.GetNextEntry()) != null)
            {
                string directoryName = aDirectory;
                string fileName = directoryName + "\\" + theEntry.Name;
                // Resolving ".." segments before comparing catches names like "..\x", which would
                // otherwise be written outside the target folder.
                if (!Path.GetFullPath(fileName).StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    SgSrvApplication.Application.Log.Write(this, "Skipping zip entry outside of extraction directory: " + theEntry.Name, DxLogLevel.Warn);
                    continue;
                }
                FileStream streamWriter;
                if (File.Exists(fileName))
                {
                    streamWriter = File.Create(fileName);
                }
                else
                {
                    try
                    {
                        // Only aDirectory itself is created; a failure is logged, and File.Create
                        // below then throws if the folder is still missing.
                        Directory.CreateDirectory(directoryName);
                    }
                    catch (Exception e)
                    {
                        SgSrvApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.Warn);
                    }
                    streamWriter = File.Create(fileName);
                }
                int size = 2048;
                byte[] data = new byte[2048];
                while (true)
                {
                    
                    // Read returns the decrypted, decompressed bytes of the current entry; 0 marks
                    // the end of that entry, not of the archive.
                    size = s.Read(data, 0, data.Length);
                    if (size > 0)
                    {
                        streamWriter.Write(data, 0, size);
                    }
                    else
                    {
                        break;
                    }
                }
                streamWriter.Close();
            }
            s.Close();
        }

        /// <summary>
        /// Ends one queued rebuild: removes the cube with the same ID from the queue, clears the
        /// running flag even when no match was found, and starts the next queued cube, if any.
        /// </summary>
        public void RemoveCubeModel(SgCubeModel aCubeModel)
        {
            lock (lockModelsHashtable)
            {
                int indexToRemove = -1;
                if (mCubesToDeleteHashTable.Keys.Count > 0)
                {
                    SgCubeModel lCubeModel;
                    foreach (int key in mCubesToDeleteHashTable.Keys)
                    {
                        lCubeModel = (SgCubeModel)mCubesToDeleteHashTable[key];
                        if (lCubeModel.ID == aCubeModel.ID)
                        {
                            indexToRemove = key;
                            break;
                        }
                    }
                }
                if (indexToRemove != -1)
                {
                    mCubesToDeleteHashTable.Remove(indexToRemove);
                }
                mRebuildRunning = false;
            }
            StartRemovingFromQueue();
        }

        /// <summary>
        /// Static, so every instance shares one lock for its queue and running flag.
        /// </summary>
        public static object lockModelsHashtable = new object();
    }
}
