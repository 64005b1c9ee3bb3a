/*
 * Queues block downloads and runs them on background threads, capping how many run at once. Four
 * hashtables keyed by the block model's ID hold the model, its completion handler, a numeric
 * status and a Queue/Downloading state. All four change together under one static lock.
 * StartDownload enqueues and tries to start a thread; RemoveModelFromTable frees a slot and starts
 * the next queued entry. GetModelsForType reports statuses.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Core.App;
using Minevan.Core.UI;

namespace Minevan.Rentalin.Client.Managers
{
    public class SgClBlockDownloadManager
    {
        #region state enum
        private enum State
        {
            Downloading= 0,
            Queue= 1            
        }
        #endregion

        private Hashtable mModelsHashtable;
        private Hashtable mDelegetasHashtable;
        private Hashtable mStatusHashtable;
        private Hashtable mStateHashtable;
        /// <summary>
        /// Cap on concurrent downloads; it is 1 unless MaximumFileDownloads in the configuration
        /// holds another value.
        /// </summary>
        private int mMaximumDownloads = 1;
        /// <summary>
        /// Number of download threads started and not yet released through RemoveModelFromTable.
        /// </summary>
        private int mDownloadNumber = 0;
        /// <summary>
        /// Static, so every manager instance serializes on the same object.
        /// </summary>
        public static object lockModelsHashtable = new object();
        #region SgClBlockDownloadManager
        public SgClBlockDownloadManager()
        {
            mModelsHashtable = new Hashtable();
            mStatusHashtable = new Hashtable();
            mStateHashtable = new Hashtable();
            mDelegetasHashtable = new Hashtable();
            // The default stays "1" if reading the setting throws, and the field keeps 1 when the
            // setting comes back null or empty. A non-numeric value makes int.Parse throw out of
            // the constructor.
            string maximumDownloadsAllowed = "1";
            try
            {
                maximumDownloadsAllowed = SgClApplication.Application.ConfigurationReader["MaximumFileDownloads"];
            }
            catch (Exception)
            {
            }
            finally
            {
                if (maximumDownloadsAllowed != null && maximumDownloadsAllowed != "")
                {
                    mMaximumDownloads = int.Parse(maximumDownloadsAllowed);
                }
            }
            
        }
        #endregion

        #region StartDownload
        /// <summary>
        /// Hashtable.Add throws for an ID already in the tables, so a block cannot be queued twice
        /// until it has been removed. New entries start with status 0 and state Queue.
        /// </summary>
        public void StartDownload(SgBlockInfoModel aModel, SgClBlockDownloadedHandler aBlockHandler)
        {
            lock (lockModelsHashtable)
            {
                SgClApplication.Application.Log.Write(this, "Adding the BlockInfoModel to the download queue", DxLogLevel.Debug);
                mModelsHashtable.Add(aModel.ID, aModel);
                mDelegetasHashtable.Add(aModel.ID, aBlockHandler);
                mStatusHashtable.Add(aModel.ID, 0);
                mStateHashtable.Add(aModel.ID, State.Queue);

            }
            StartDownloadFromQueue();
        }
        #endregion

        #region StartDownloadFromQueue
        /// <summary>
        /// Starts at most one download per call. Entries in the Downloading state stay in the
        /// tables until they are removed, so the scan has to skip them.
        /// </summary>
        private void StartDownloadFromQueue()
        {
            lock (lockModelsHashtable)
            {
                if (mDownloadNumber < mMaximumDownloads && mStateHashtable.Keys.Count > 0)
                {
                    int idOfModelToDownload=-1;
                    // The loop keeps the last Queue entry it meets, so start order follows
                    // hashtable enumeration rather than insertion. A result of -1 means nothing is
                    // waiting, which assumes no model uses -1 as its ID.
                    foreach (int myKey in mStateHashtable.Keys)
                    {
                        if (((State) (mStateHashtable[myKey])).Equals(State.Queue))
                        {
                            idOfModelToDownload = myKey;
                        }
                    }
                    if (idOfModelToDownload != -1)
                    {
                        SgBlockInfoModel Model = (SgBlockInfoModel) mModelsHashtable[idOfModelToDownload];
                        SgClBlockDownloadedHandler result = (SgClBlockDownloadedHandler)mDelegetasHashtable[idOfModelToDownload];

                        // The state changes here so that later calls skip this entry.
                        mStateHashtable[idOfModelToDownload] = State.Downloading;
                        SgClBlockDownloadThreadHandler downloadHandler = new SgClBlockDownloadThreadHandler(Model, result);
                        ThreadStart aThreadStart = new ThreadStart(downloadHandler.Run);
                        Thread myThread = new Thread(aThreadStart);
                        myThread.Name = "Block download thread: " + Model.Description;
                        myThread.Start();
                        mDownloadNumber++;
                    }
                }
            }
        }
        #endregion

        #region ModelsHashtable
        /// <summary>
        /// Returns the live table itself, and reading it does not take the lock.
        /// </summary>
        public Hashtable ModelsHashtable
        {
            get { return mModelsHashtable; }
        }
        #endregion
       
        #region UpdateInfoModelStatus
        /// <summary>
        /// Status updates for IDs not in the tables are ignored.
        /// </summary>
        public void UpdateInfoModelStatus(int aModelID, int aStatus)
        {
            lock (lockModelsHashtable)
            {
                if (mModelsHashtable.ContainsKey(aModelID))
                {
                    mStatusHashtable[aModelID] = aStatus;
                }
            }
        }
        #endregion
       
        #region RemoveModelFromTable
        /// <summary>
        /// Removes the entry only when both its ID and its download type match, then frees one slot
        /// and tries to start the next download. Example with a cap of 1: A and B are queued and A
        /// runs; removing A drops the count to 0, and B starts.
        /// </summary>
        public void RemoveModelFromTable(int aModelID, SgDownloadModelType aType)
        {
            lock (lockModelsHashtable)
            {
                int key = -1;
                if (mModelsHashtable.Keys.Count > 0)
                {
                    foreach (int myKey in mModelsHashtable.Keys)
                    {
                        SgBlockInfoModel Model = (SgBlockInfoModel)mModelsHashtable[myKey];
                        if (Model.DownloadModelType.Equals(aType) && myKey == aModelID)
                        {
                            key = myKey;
                            break;
                        }
                    }
                }
                if (key != -1)
                {
                    mStatusHashtable.Remove(key);
                    mModelsHashtable.Remove(key);
                    mStateHashtable.Remove(key);
                    mDelegetasHashtable.Remove(key);
                }
                mDownloadNumber--;
            }
            StartDownloadFromQueue();
        }
        #endregion

        #region GetModelsForType
        /// <summary>
        /// Returns a new table mapping each matching block's ModelID, not its queue key, to its
        /// current status. Two blocks of the same type with the same ModelID would make Add throw.
        /// </summary>
        public Hashtable GetModelsForType(SgDownloadModelType aDownloadModelType)
        {
            Hashtable response = new Hashtable();
            lock (lockModelsHashtable)
            {
                foreach (int myKey in mModelsHashtable.Keys)
                {
                    SgBlockInfoModel Model = (SgBlockInfoModel) mModelsHashtable[myKey];
                    if (Model.DownloadModelType.Equals(aDownloadModelType))
                    {
                        response.Add(Model.ModelID, (int) mStatusHashtable[myKey]);
                    }
                }
            }
            return response;
        }
        #endregion
    }
}
