/*
 * Keeps live user sessions in memory in a Hashtable keyed by session id and expires them on a
 * timer. CreateSessionModel only builds a session with a fresh random id; the caller then
 * registers it with AddModel, which raises ModelAdded. The timer, started in the constructor, runs
 * ProcessTimerCallBack every SessionTimeOut milliseconds. Each run drops sessions idle for longer
 * than that period, releasing their blocks and raising ModelRemoved through RemoveModel. Methods
 * marked Synchronized lock on the instance, so timer sweeps and other callers do not change the
 * table at the same time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvSessionModelManager : ISgSessionModelManager
	{
		#region Constructors

		/// <summary>
		/// The "SessionTimeOut" configuration value must be present and an integer, or int.Parse
		/// throws here. The timer starts right away and first fires after one period.
		/// </summary>
		public SgSrvSessionModelManager()
		{
			mSessionHashTable = new Hashtable();
			mSortByID = true;

			//Read the checking period from config file
			mPeriod = int.Parse(SgSrvApplication.Application.ConfigurationReader["SessionTimeOut"]);
			//Initialize timer
			mTimer = new Timer(new TimerCallback(ProcessTimerCallBack), null, mPeriod, mPeriod);
		}

		#endregion Constructors

		#region Members

		/// <summary>
		/// Maps the int session id to its DxModel; only AddModel and RemoveModel change it.
		/// </summary>
		protected Hashtable mSessionHashTable;
		protected bool mSortByID;
		#region Delegates

		///<summary>This event is triggered when a new model has been added.</summary>
		public event DxModelUpdateEventHandler ModelAdded;

		///<summary>This event is triggered when a model has been edited.</summary>
		public event DxModelUpdateEventHandler ModelEdited;
		
		///<summary>This event is triggered when a model has been deleted.</summary>
		public event DxModelUpdateEventHandler ModelRemoved;

		#endregion

		#region Timer
		protected Timer mTimer;
		/// <summary>
		/// Serves both as the timer interval and as the idle age after which a session expires.
		/// </summary>
		protected int mPeriod;
		#endregion Timer

		#endregion Memebers

		#region ISgSessionModelManager Members

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddModel(DxModel aModel)
		{
			// Adding a second model with an existing id is ignored without raising ModelAdded, so
			// the first model stays registered.
			if(mSessionHashTable.ContainsKey(aModel.ID))
			{
				return;
			}
			mSessionHashTable.Add(aModel.ID,aModel);
			OnModelAdded(new DxModelUpdatedEventArgs(aModel,DxModelUpdateType.Add));
		}

		public void UpdateModel(DxModel aModel)
		{
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public DxModel GetModelByID(int aID)
		{
			if(mSessionHashTable.ContainsKey(aID))
			{
				return (DxModel)mSessionHashTable[aID];
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public IList GetModels()
		{
			ArrayList mList = new ArrayList();
			foreach(DxModel mModel in mSessionHashTable.Values)
			{
				mList.Add(mModel);
			}

			return mList;
		}

		/// <summary>
		/// Each id gives one entry, in the same order. An id with no session adds null, so the
		/// result always has as many entries as aIDs.
		/// </summary>
		public IList GetModels(IList aIDs)
		{
			ArrayList mList = new ArrayList();
			foreach(int mID in aIDs)
			{
				mList.Add(GetModelByID(mID));
			}
			return mList;
		}

		/// <summary>
		/// Filters a snapshot taken by GetModels. Every stored model is cast to SgSessionModel, so
		/// the table must hold only that type.
		/// </summary>
		public IList GetModelsByUserID(int aUserID)
		{
			ArrayList mList = new ArrayList();

			IList mAll = GetModels();
			if(mAll.Count == 0)
			{
				return mList;
			}

			foreach(SgSessionModel mModel in mAll)
			{
				if(mModel.UserID == aUserID)
				{
					mList.Add(mModel);
				}
			}
			return mList;
		}

		public IList GetModelsByIPAddress(string aIPAddress)
		{
			ArrayList mList = new ArrayList();

			IList mAll = GetModels();
			if(mAll.Count == 0)
			{
				return mList;
			}

			foreach(SgSessionModel mModel in mAll)
			{
				if(mModel.IPAddress == aIPAddress)
				{
					mList.Add(mModel);
				}
			}
			return mList;
		}

		///<summary>This method executes onModelAdded event.</summary>
		///<param name="aEvent">Event.</param>
		public virtual void OnModelAdded(DxModelUpdatedEventArgs aEvent)
		{
			if(ModelAdded!=null)
			{
				ModelAdded(this,aEvent);
			}
		}

		///<summary>This method executes onModelEdited event.</summary>
		///<param name="aEvent">Event.</param>
		public virtual void OnModelEdited(DxModelUpdatedEventArgs aEvent)
		{
			if(ModelEdited!=null)
			{
				ModelEdited(this,aEvent);
			}
		}

		///<summary>This method executes onModelRemoved event.</summary>
		///<param name="aEvent">Event.</param>
		public virtual void OnModelRemoved(DxModelUpdatedEventArgs aEvent)
		{
			if(ModelRemoved!=null)
			{
				ModelRemoved(this,aEvent);
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveModel(int aID)
		{
			// GetModelByID is also synchronized. The instance lock is re-entrant, so taking it
			// again here on the same thread does not block.
			DxModel mModel = GetModelByID(aID);
			if(null == mModel)
			{
				return;
			}

            SgSrvApplication.Application.Log.Write(this, "Before removing model from Hashtable, hashtable count is: " + mSessionHashTable.Count,DxLogLevel.DebugLevel3);
			mSessionHashTable.Remove(aID);
			SgSrvApplication.Application.Log.Write(this, "After removing model from Hashtable, hashtable count is: " + mSessionHashTable.Count,DxLogLevel.DebugLevel3);

			// The event is raised after the entry is gone and while the lock is still held.
			OnModelRemoved(new DxModelUpdatedEventArgs(mModel,DxModelUpdateType.Remove));
		}

		public bool SortByID
		{
			get
			{
				return mSortByID;
			}
			set
			{
				mSortByID = value;
			}
		}

		#endregion ISgSessionModelManager Members

		#region IDxXmlSerializable Members

		public virtual XmlElement Serialize(XmlNode aNode)
		{
			//Get main document from node param
			XmlDocument mDoc;
			// An XmlDocument has no OwnerDocument, so a null here means aNode is the document
			// itself. Any other node must belong to a document.
			if(aNode.OwnerDocument == null)
			{
				mDoc = (XmlDocument)aNode;
			}
			else
			{
				mDoc = aNode.OwnerDocument;
			}
			
			//Create XmlElement
			XmlElement mModelManagerElement = mDoc.CreateElement("Sessions");
			aNode.AppendChild(mModelManagerElement);
			
			//Get All models and serialize them
			IList mList = GetModels();
			foreach(SgModel mModel in mList)
			{
				mModel.Serialize(mModelManagerElement);
			}

			return mModelManagerElement;
		}

		public virtual XmlDocument Serialize()
		{
			XmlDocument mDoc = new XmlDocument();
			Serialize(mDoc);
			return mDoc;
		}

		public virtual string XmlElementName
		{
			get
			{
				return "Sessions";
			}
		}

		#endregion IDxXmlSerializable Members

        /// <summary>
        /// Builds the session only. The caller must still pass it to AddModel before lookups or the
        /// timeout sweep can see it.
        /// </summary>
        public SgSessionModel CreateSessionModel(SgUserModel aUserModel)
        {
            int mID=0;
            using (RandomNumberGenerator mRandom = RandomNumberGenerator.Create())
            {
                byte[] mBytes = new byte[4];
                do
                {
                    mRandom.GetBytes(mBytes);
                    // Masking with int.MaxValue clears the sign bit, so ids are never negative;
                    // for example, bytes FF FF FF FF read as -1 and become 2147483647. The loop
                    // draws again while the id is already taken.
                    mID = BitConverter.ToInt32(mBytes, 0) & int.MaxValue;
                } while (mSessionHashTable.ContainsKey(mID));
            }
            SgSessionModel mModel = new SgSessionModel(mID);
            mModel.UserID = aUserModel.ID;
            return mModel;
        }

        public SgSessionModel CreateSessionModel(SgUserModel aUserModel, string aIPAddress)
        {
            SgSessionModel mModel = CreateSessionModel(aUserModel);
            mModel.IPAddress = aIPAddress;
            return mModel;
        }

        #region Timeout check

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected void ProcessTimerCallBack(object aData)
        {
            DxApplication.Application.Log.Write(this, "Searching for expired sessions", DxLogLevel.DebugLevel3);
            // Works on a snapshot from GetModels, so calling RemoveModel inside the loop does not
            // disturb the iteration.
            IList sessions = GetModels();
            for (int i = 0, r = sessions.Count; i < r; i++)
            {
                SgSessionModel session = (SgSessionModel)sessions[i];
                // With mPeriod 60000, a session last used at 10:00:00 is removed by the first
                // sweep after 10:01:00. Because sweeps also run every 60000 ms, an idle session
                // can last almost two periods.
                if (session.LastAccessTime.AddMilliseconds(mPeriod) < DateTime.Now)
                {
                    DxApplication.Application.Log.Write(this, "Session expired: " + session, DxLogLevel.DebugLevel3);
                    // Blocks held by the session are released before it leaves the table.
                    session.RemoveBlocks();
                    RemoveModel(session.ID);
                }
            }
            DxApplication.Application.Log.Write(this, "Expired sessions search finished", DxLogLevel.DebugLevel3);
        }

        public void PauseTimeoutCheck()
        {
            // Setting Timeout.Infinite for both due time and period stops further callbacks until
            // ResumeTimeoutCheck; a sweep already running is not interrupted.
            mTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void ResumeTimeoutCheck()
        {
            // The first sweep after resuming comes one full period from now.
            mTimer.Change(mPeriod, mPeriod);
        }

        #endregion Timeout check

    }
}
