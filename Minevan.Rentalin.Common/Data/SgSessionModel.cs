/*
 * Holds the server-side state of one client session: the user and IP it belongs to, license and
 * date values, a FIFO queue of model updates waiting to be sent, and a set of open file downloads.
 * AddIntoBlockList registers a download by storing a copy of the block description and an open
 * FileStream under the same block ID. GetBlock then reads the file one chunk per call and returns
 * it as Base64, and RemoveBlock, RemoveBlocks or CloseFileHandlersForDownloadType release it.
 * Serialize and the XML constructor carry only the scalar fields, so the queue and download tables
 * start empty after a round trip.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;

using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Tools;
using Minevan.Core.App;
using Minevan.Core.Data;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;

namespace Minevan.Rentalin.Common.Data
{
    public class SgSessionModel : SgModel
    {
        protected int mUserID;

        protected string mIPAddress;

        protected DateTime mLastAccessTime;

        /// <summary>
        /// Pending SgModelUpdate entries in arrival order. EnqueueUpdate fills the queue and
        /// GetUpdates drains it.
        /// </summary>
        protected Queue mUpdates;

        /// <summary>
        /// Copies of registered block descriptions, keyed by block ID. AddIntoBlockList and
        /// RemoveBlock add and remove entries here together with mFileStreams, under the same key.
        /// </summary>
        protected Hashtable mBlockInfoModels;

        /// <summary>
        /// One open FileStream per block ID, read sequentially by GetBlock. StillHasBlocks answers
        /// from the count of this table.
        /// </summary>
        protected Hashtable mFileStreams;

        protected int mExpiredRegister;

        /// <summary>
        /// Gates AddIntoBlockList and RemoveBlock: when false, both do nothing. It is true for a
        /// new session but false when read from XML that lacks the attribute.
        /// </summary>
        protected bool mBlockInfoModelAdd;

        /// <summary>
        /// Int-coded dates; unset values hold SgDateTimeTools.MinDate.
        /// </summary>
        protected int mExpirationDate;

        protected int mSpimDate;

        protected int mTodayDate;

        protected SgLicenseType mLicenseType;


        public SgSessionModel( int aID )
            : base( aID )
        {
            mLastAccessTime = DateTime.Now;
            mIPAddress = "";
            mUpdates = new Queue();
            mBlockInfoModels = new Hashtable();
            mFileStreams = new Hashtable();
            mExpiredRegister = 0;
            mBlockInfoModelAdd = true;

            mExpirationDate = SgDateTimeTools.MinDate;
            mSpimDate = SgDateTimeTools.MinDate;
            mTodayDate = SgDateTimeTools.MinDate;

            mLicenseType = SgLicenseType.Evaluation;
        }

        /// <summary>
        /// Reads the model back from the XML its Serialize writes.
        /// </summary>
        public SgSessionModel(XmlElement aElement) : this(aElement, null)
        {
        }

        /// <summary>
        /// Reads the attributes written by Serialize. userID has no fallback, so a missing or
        /// non-numeric value throws FormatException. The other numeric, bool and enum attributes
        /// fall back to defaults when empty. mLastAccessTime is not set here.
        /// </summary>
        public SgSessionModel( XmlElement aElement, SgXmlInstantiator aInstantiator )
            : base( aElement, aInstantiator )
        {
            mUserID = int.Parse( aElement.GetAttribute( "userID" ) );
			mIPAddress = aElement.GetAttribute( "ipAddress" );
            mUpdates = new Queue();
            mBlockInfoModels = new Hashtable();
            mFileStreams = new Hashtable();
            mExpiredRegister = aElement.GetAttribute( "expiredRegister" ).Equals( "" )?0:int.Parse( aElement.GetAttribute( "expiredRegister" ) );
            // An absent attribute yields false here, unlike the ID constructor, which defaults to
            // true. This disables block registration and removal for the restored session.
            mBlockInfoModelAdd = aElement.GetAttribute( "blockInfoModelAdd" ).Equals( "" ) ? false : bool.Parse( aElement.GetAttribute( "blockInfoModelAdd" ) );

            // Parsing ignores case, so the name written by ToString is read back in any casing. A
            // name that is not an SgLicenseType member throws ArgumentException.
            mLicenseType = aElement.GetAttribute( "licenseType" ).Equals( "" ) ? SgLicenseType.Evaluation : ( SgLicenseType )Enum.Parse( typeof( SgLicenseType ), aElement.GetAttribute( "licenseType" ), true );
            mExpirationDate = aElement.GetAttribute( "expirationDate" ).Equals( "" ) ? SgDateTimeTools.MinDate : int.Parse( aElement.GetAttribute( "expirationDate" ) );
            mSpimDate = aElement.GetAttribute( "spimDate" ).Equals( "" ) ? SgDateTimeTools.MinDate : int.Parse( aElement.GetAttribute( "spimDate" ) );
            mTodayDate = aElement.GetAttribute( "todayDate" ).Equals( "" ) ? SgDateTimeTools.MinDate : int.Parse( aElement.GetAttribute( "todayDate" ) );
        }

        public SgLicenseType LicenseType
        {
            set
            {
                mLicenseType = value;
            }
            get
            {
                return mLicenseType;
            }
        }

        public int ExpirationDate
        {
            get
            {
                return mExpirationDate;
            }
            set
            {
                mExpirationDate = value;
            }
        }

        public int SpimDate
        {
            get
            {
                return mSpimDate;
            }
            set
            {
                mSpimDate = value;
            }
        }

        public int TodayDate
        {
            get
            {
                return mTodayDate;
            }
            set
            {
                mTodayDate = value;
            }
        }
        
        public int UserID
        {
            get
            {
                return mUserID;
            }
            set
            {
                mUserID = value;
            }
        }

		public string IPAddress
		{
			get
			{
				return mIPAddress;
			}
			set
			{
				mIPAddress = value;
			}
		}

		/// <summary>
		/// Read-only; only UpdateLastAccessTime changes it.
		/// </summary>
		public DateTime LastAccessTime
		{
			get
			{
				return mLastAccessTime;
			}
		}

        public int ExpiredRegister
        {
            get
            {
                return mExpiredRegister;
            }
            set
            {
                mExpiredRegister = value;
            }
        }

        public bool BlockInfoModelAdd
        {
            get
            {
                return mBlockInfoModelAdd;
            }
            set
            {
                mBlockInfoModelAdd = value;
            }
        }

		public void UpdateLastAccessTime()
		{
			mLastAccessTime = DateTime.Now;
		}

		public override string ToString()
		{
			return "SgSessionModel (ID: " + mID + "; User: " + mUserID +  ")";
		}

		public override string DbTableName
		{
			get
			{
                return "session";
			}
		}

        public void EnqueueUpdate( SgActionName aActionName, SgModel aModel )
        {
            mUpdates.Enqueue( new SgModelUpdate( aActionName, aModel ) );
        }

        /// <summary>
        /// Reads Count once and dequeues exactly that many, so the list comes back in enqueue
        /// order. Any update queued after the count was taken stays for the next call. When nothing
        /// is queued, an empty list is returned.
        /// </summary>
        public ArrayList GetUpdates()
        {
            int count = mUpdates.Count;
            ArrayList updates = new ArrayList();

            for( int i = 0; i < count; i++ )
            {
                updates.Add( mUpdates.Dequeue() );
            }

            return updates;
        }

        /// <summary>
        /// Registers a download: stores a copy of the block description under its ID and opens the
        /// file for reading. Does nothing while mBlockInfoModelAdd is false.
        /// </summary>
        public void AddIntoBlockList( SgBlockInfoModel aBlockInfoModel )
        {
            if( mBlockInfoModelAdd )
            {
                SgBlockInfoModel blockInfo = ( SgBlockInfoModel )aBlockInfoModel.Clone();
                // Hashtable.Add throws on a duplicate ID. Each failure logs both the new and the
                // existing entry, sleeps 30 seconds and retries. The eleventh failed attempt
                // leaves the loop without a further wait, after ten waits totalling five minutes.
                int lRetries = 0;
                while( true )
                {
                    try
                    {
                        mBlockInfoModels.Add( blockInfo.ID, blockInfo );
                        DxApplication.Application.Log.Write( this, "BlockModel Added: " + blockInfo.ID , DxLogLevel.DEBUG );
						break;
                    }
                    catch( Exception ex )
                    {
                        if( lRetries >= 10 )
                        {
                            break;
                        }
                        lRetries++;
                        DxApplication.Application.Log.Write( this, GetSessionInformation(), DxLogLevel.DEBUG );
                        SgBlockInfoModel lExistingBlockInfo = ( SgBlockInfoModel )mBlockInfoModels[ blockInfo.ID ];

                        DxApplication.Application.Log.Write( this, blockInfo.ID.ToString(), DxLogLevel.DEBUG );
                        DxApplication.Application.Log.Write( this, blockInfo.LocalFilePath, DxLogLevel.DEBUG );
                        DxApplication.Application.Log.Write( this, blockInfo.Location, DxLogLevel.DEBUG );
                        DxApplication.Application.Log.Write( this, blockInfo.ModelID.ToString(), DxLogLevel.DEBUG );
                        DxApplication.Application.Log.Write( this, blockInfo.Name, DxLogLevel.DEBUG );

                        DxApplication.Application.Log.Write( this, lExistingBlockInfo.ID.ToString(), DxLogLevel.DEBUG );
                        DxApplication.Application.Log.Write( this, lExistingBlockInfo.LocalFilePath, DxLogLevel.DEBUG );
                        DxApplication.Application.Log.Write( this, lExistingBlockInfo.Location, DxLogLevel.DEBUG );
                        DxApplication.Application.Log.Write( this, lExistingBlockInfo.ModelID.ToString(), DxLogLevel.DEBUG );
                        DxApplication.Application.Log.Write( this, lExistingBlockInfo.Name, DxLogLevel.DEBUG );
                        
                        DxApplication.Application.Log.Write( this, "" + ex, DxLogLevel.DEBUG );
                        DxApplication.Application.Log.Write( this, "waiting 30 seconds", DxLogLevel.DEBUG );
                        Thread.Sleep( 30000 );
                    }
                }
                DxApplication.Application.Log.Write( this, GetSessionInformation(), DxLogLevel.DEBUG );
                DxApplication.Application.Log.Write( this, "Session ID:" + ID, DxLogLevel.DEBUG );
                DxApplication.Application.Log.Write( this, "File stream opened", DxLogLevel.DEBUG );
                DxApplication.Application.Log.Write( this, "File path: " + aBlockInfoModel.FilePath, DxLogLevel.DEBUG );
                // Runs after the loop whether or not the add succeeded. The file is opened from
                // the caller's aBlockInfoModel rather than the stored copy, and the new stream
                // starts at position 0, where GetBlock's first read begins.
                FileStream fs = File.OpenRead( aBlockInfoModel.FilePath );
                mFileStreams.Add( blockInfo.ID, fs );
            }

        } 

        /// <summary>
        /// Returns the next chunk of a registered file as a Base64 string. It returns null when the
        /// ID is not registered, the stream is no longer readable, or reading fails. The chunk is
        /// read from the stream's current position, not from CurrentIndex, so callers must request
        /// indexes in order and each only once; CurrentIndex only decides whether this is the last
        /// chunk.
        /// </summary>
        public string GetBlock( SgBlockInfoModel aBlockInfoModel )
        {
            DxApplication.Application.Log.Write( this, "Getting Block", DxLogLevel.DEBUG );
            DxApplication.Application.Log.Write( this, GetSessionInformation(), DxLogLevel.DEBUG );
            DxApplication.Application.Log.Write( this, "Session ID:" + ID, DxLogLevel.DEBUG );
            DxApplication.Application.Log.Write( this, "File stream using", DxLogLevel.DEBUG );
            if( aBlockInfoModel != null )
            {
                DxApplication.Application.Log.Write( this, "File path: " + aBlockInfoModel.FilePath, DxLogLevel.DEBUG );
                DxApplication.Application.Log.Write( this, "Current Index: " + aBlockInfoModel.CurrentIndex, DxLogLevel.DEBUG );
            }
            int CurrentIndex = aBlockInfoModel.CurrentIndex;
            DxApplication.Application.Log.Write( this, "Session ID:" + ID, DxLogLevel.DEBUG );
            if( mBlockInfoModels.ContainsKey( aBlockInfoModel.ID ) )
            {
                DxApplication.Application.Log.Write( this, "File path: " + ( ( SgBlockInfoModel )mBlockInfoModels[ aBlockInfoModel.ID ] ).FilePath, DxLogLevel.DEBUG );
            }
            else
            {
                DxApplication.Application.Log.Write( this, "mBlockInfoModels doesn't contain key: " + aBlockInfoModel.ID, DxLogLevel.DEBUG );
                return null;
            }

            DxApplication.Application.Log.Write( this, "File path: " + ( ( SgBlockInfoModel )mBlockInfoModels[ aBlockInfoModel.ID ] ).FilePath, DxLogLevel.DEBUG );
            DxApplication.Application.Log.Write( this, "Current index:" + CurrentIndex, DxLogLevel.DEBUG );
            
            try
            {
                SgBlockInfoModel blockInfo = ( SgBlockInfoModel )mBlockInfoModels[ aBlockInfoModel.ID ];
                DxApplication.Application.Log.Write( this, "Retrieving FileStream", DxLogLevel.DEBUG );
                FileStream fs = ( FileStream )mFileStreams[ aBlockInfoModel.ID ];
                byte[] data = null;

                // A stream closed by CloseFileHandlersForDownloadType reports CanRead false, and
                // the block is then dropped from both tables here.
                if( !fs.CanRead )
                {
                    DxApplication.Application.Log.Write( this, "Can't be read, most likely is closed the connection", DxLogLevel.DEBUG );
                    RemoveBlock( aBlockInfoModel.ID );
                    return null;
                }
                DxApplication.Application.Log.Write( this, "Can be read", DxLogLevel.DEBUG );
                // Every chunk except the last is BlockSize bytes; the last takes what is left of
                // BlockLength. Example: BlockLength 10000, BlockSize 4096 and BlockCount 3 give
                // chunks of 4096, 4096 and 10000 - 8192 = 1808 bytes, with BlockLengthConsumed
                // ending at 10000.
                if( CurrentIndex != blockInfo.BlockCount - 1 )
                {
                    data = new byte[ blockInfo.BlockSize ];
                    fs.Read( data, 0, blockInfo.BlockSize );
                    blockInfo.BlockLengthConsumed += blockInfo.BlockSize;
                }
                else
                {
                    data = new byte[ blockInfo.BlockLength - blockInfo.BlockLengthConsumed ];
                    fs.Read( data, 0, blockInfo.BlockLength - blockInfo.BlockLengthConsumed );
                    blockInfo.BlockLengthConsumed += blockInfo.BlockLength - blockInfo.BlockLengthConsumed;
                }

                // Base64 needs four characters per three bytes, rounded up to a multiple of 4. For
                // 4096 bytes, 5461.33 truncates to 5461, and 5461 % 4 = 1 adds 3, giving 5464. For
                // 1808 bytes, 2410 plus 2 gives 2412.
                long length = ( long )( ( 4.0 / 3.0 ) * data.Length );
                if( ( length % 4 ) != 0 )
                {
                    length += 4 - ( length % 4 );
                }

                char[] result = new char[ length ];
                Convert.ToBase64CharArray( data, 0, data.Length, result, 0 );
                // Copies the caller's index onto the stored description, which
                // GetBlocksInformation reports.
                blockInfo.CurrentIndex = aBlockInfoModel.CurrentIndex;
                DxApplication.Application.Log.Write( this, "Finish reading block", DxLogLevel.DEBUG );
                DxApplication.Application.Log.Write( this, "Before returning block", DxLogLevel.DEBUG );
                DxApplication.Application.Log.Write( this, "Session ID:" + ID, DxLogLevel.DEBUG );
                DxApplication.Application.Log.Write( this, "File path: " + ( ( SgBlockInfoModel )mBlockInfoModels[ aBlockInfoModel.ID ] ).FilePath, DxLogLevel.DEBUG );
                DxApplication.Application.Log.Write( this, "New Current index:" + CurrentIndex, DxLogLevel.DEBUG );
                return new string( result );
            }
            catch( Exception ex )
            {
                DxApplication.Application.Log.Write( this, "Error on Get Block\n" + ex, DxLogLevel.ERROR );
                return null;
            }
        }

        /// <summary>
        /// Closes the stream of every block with the given download type but leaves both table
        /// entries in place. A later GetBlock for such a block finds CanRead false and removes it
        /// then. IDs are gathered in one pass and closed in a second.
        /// </summary>
        public void CloseFileHandlersForDownloadType( SgDownloadModelType aType )
        {
            DxApplication.Application.Log.Write( this, "Searching connections to close of the type: " + aType, DxLogLevel.DEBUG );
            ArrayList toRemove = new ArrayList();
            foreach( int blockId in mBlockInfoModels.Keys )
            {
                SgBlockInfoModel blockInfo = ( SgBlockInfoModel )mBlockInfoModels[ blockId ];
                if( blockInfo.DownloadModelType == aType )
                {
                    toRemove.Add( blockId );
                }
            }
            DxApplication.Application.Log.Write( this, "Founded " + toRemove.Count + " connections to close", DxLogLevel.DEBUG );
            foreach( int removeId in toRemove )
            {
                FileStream fs = ( FileStream )mFileStreams[ removeId ];
                if( fs.CanRead )
                {
                    fs.Close();
                }
            }
        }
        
        /// <summary>
        /// Closes and drops one block's stream and description. An unknown ID is only logged, since
        /// Hashtable.Remove on a missing key does nothing and the indexer returns null. Does
        /// nothing while mBlockInfoModelAdd is false.
        /// </summary>
        public void RemoveBlock( int aBlockInfoModelID )
        {
            DxApplication.Application.Log.Write( this, "mBlockInfoModelAdd : " + mBlockInfoModelAdd + " for Session ID:" + base.ID, DxLogLevel.DEBUG );
            if( mBlockInfoModelAdd )
            {
                DxApplication.Application.Log.Write( this, "Session ID:" + ID, DxLogLevel.DEBUG );
                DxApplication.Application.Log.Write( this, GetSessionInformation(), DxLogLevel.DEBUG );

                DxApplication.Application.Log.Write( this, "File stream removing", DxLogLevel.DEBUG );
                if( mBlockInfoModels.ContainsKey( aBlockInfoModelID ) )
                {
                    DxApplication.Application.Log.Write( this, "File path: " + ( ( SgBlockInfoModel )mBlockInfoModels[ aBlockInfoModelID ] ).FilePath, DxLogLevel.DEBUG );
                }
                else
                {
                    DxApplication.Application.Log.Write( this, "mBlockInfoModels doesn't contain key: " + aBlockInfoModelID, DxLogLevel.DEBUG );
                }
                DxApplication.Application.Log.Write( this, "Removing block " + aBlockInfoModelID, DxLogLevel.DEBUG );
                mBlockInfoModels.Remove( aBlockInfoModelID );
                FileStream fs = ( FileStream )mFileStreams[ aBlockInfoModelID ];
                if( fs != null )
                {
                    if( fs.CanRead )
                    {
                        fs.Close();
                    }
                    mFileStreams.Remove( aBlockInfoModelID );
                }
                else
                {
                    DxApplication.Application.Log.Write( this, "The block wasn't founded why??? " + aBlockInfoModelID, DxLogLevel.DEBUG );
                }
                GC.Collect();
                DxApplication.Application.Log.Write( this, "Removed block " + aBlockInfoModelID, DxLogLevel.DEBUG );
            }
        }
 
        /// <summary>
        /// IDs are copied into a list first because RemoveBlock deletes from mBlockInfoModels, and
        /// changing a Hashtable while enumerating its Keys throws InvalidOperationException.
        /// </summary>
        public void RemoveBlocks()
        {
            DxApplication.Application.Log.Write( this, "Removing all block ", DxLogLevel.DEBUG );
            DxApplication.Application.Log.Write( this, GetSessionInformation(), DxLogLevel.DEBUG );

            ArrayList toRemove = new ArrayList();
            foreach( int blockId in mBlockInfoModels.Keys )
            {
                toRemove.Add( blockId );
            }
            
            foreach( int removeId in toRemove )
            {
                RemoveBlock( removeId );
            }
            // Runs regardless of mBlockInfoModelAdd. When the flag is false, RemoveBlock removes
            // nothing, so this line empties mFileStreams without closing its streams while
            // mBlockInfoModels keeps its entries.
            mFileStreams.Clear();
            GC.Collect();
        }

        /// <summary>
        /// Counts open streams, not descriptions, so blocks closed by
        /// CloseFileHandlersForDownloadType but not yet removed still count.
        /// </summary>
        public bool StillHasBlocks()
        {
            if( mFileStreams.Count > 0 )
            {
                return true;
            
            }
            return false;
        }

        /// <summary>
        /// Builds the multi-line diagnostic text used by the debug logging above. The user name
        /// comes from the main model's user manager when the user ID resolves; otherwise a fixed
        /// label is written.
        /// </summary>
        public string GetSessionInformation()
        {
            string message = "";
            message += "SESSION_ID: " + this.ID + "\n";
            message += "SESSION_IP: " + this.IPAddress + "\n";
            message += "SESSION_UserID: " + this.UserID + "\n";
            message += "SESSION_AddBlocks: " + this.mBlockInfoModelAdd + "\n";
            if( SgMainModel.MainModel.UserModelManager.GetModelByID( UserID ) != null )
            {
                message += "SESSION_User: " + ( ( SgUserModel )SgMainModel.MainModel.UserModelManager.GetModelByID( UserID ) ).Name + "\n";
            }
            else
            {
                message += "SESSION_User: user for updafileconsole\n";
            }
            return message;
        }

        public string GetUpdateActionsInformation()
        {
            string message = "";
            message = "Number of actions: " + mUpdates.Count;
            // ToArray copies the queue without dequeuing, unlike GetUpdates, so building this text
            // leaves the pending updates in place.
            object[] obj = mUpdates.ToArray();
            if( obj != null && obj.Length > 0 )
            {
                foreach( SgModelUpdate actionObj in obj)
                {
                    message += "\n\t" + actionObj.ActionName;
                    message += "\n\t" + actionObj.Model.ToString();
                }
            }
            message += "\n";
            return message;
        }

        public string GetBlocksInformation()
        {
            string message = "";
            message += GetSessionInformation();
            message += GetUpdateActionsInformation();
            // Block details are listed only when at least one stream is open, and then for every
            // description in mBlockInfoModels.
            if( mFileStreams.Count > 0 )
            {
                foreach( int blockID in mBlockInfoModels.Keys )
                {
                    SgBlockInfoModel blockInfo = ( SgBlockInfoModel )mBlockInfoModels[ blockID ];
                    FileStream fs = ( FileStream )mFileStreams[ blockID ];
                    message += "BlockInfoModel.ID: " + blockInfo.ID + "\n";
                    message += "\tLocalFilePath: " + blockInfo.LocalFilePath + "\n";
                    message += "\tBlockCount: " + blockInfo.BlockCount + "\n";
                    message += "\tBlockLength: " + blockInfo.BlockLength + "\n";
                    message += "\tBlockLengthConsumed: " + blockInfo.BlockLengthConsumed + "\n";
                    message += "\tCurrentIndex: " + blockInfo.CurrentIndex + "\n";
                    message += "\tDownloadModelType: " + blockInfo.DownloadModelType + "\n";
                    message += "\tFileName: " + blockInfo.FileName + "\n";
                    message += "\tFilePath: " + blockInfo.FilePath + "\n";
                    message += "\tModelID: " + blockInfo.ModelID + "\n";
                    message += "\tName: " + blockInfo.Name + "\n";
                }
            
            }
            return message;
        }


        /// <summary>
        /// Writes the attributes the XML constructor reads. Bool and enum values are written as
        /// their names, which bool.Parse and the case-insensitive Enum.Parse read back. The update
        /// queue, the block tables and the last access time are not written.
        /// </summary>
        public override XmlElement Serialize( XmlNode aNode )
        {
            XmlElement element = base.Serialize( aNode );
			element.SetAttribute( "userID", mUserID.ToString() );
			element.SetAttribute( "ipAddress", mIPAddress );
            element.SetAttribute( "expiredRegister", mExpiredRegister.ToString() );
            element.SetAttribute( "blockInfoModelAdd", mBlockInfoModelAdd.ToString() );

            element.SetAttribute( "licenseType", mLicenseType.ToString() );
            element.SetAttribute( "expirationDate", mExpirationDate.ToString() );
            element.SetAttribute( "spimDate", mSpimDate.ToString() );
            element.SetAttribute( "todayDate", mTodayDate.ToString() );

			return element;
		}


		public override string XmlElementName
		{
			get
			{
				return "Session";
			}
		}
	}
}
