/*
 * Describes a file that is downloaded in fixed-size blocks. It records the file's path, location
 * and name, the owning model's ID and a type tag for that model, the file length, the block size
 * and the resulting block count, plus a current index and a consumed length that callers can set.
 * CreateInstance builds a new record from a file on disk and a model, the XML constructor and
 * Serialize round-trip every field through attributes, and Clone copies the record. The block
 * count is recomputed only through the BlockSize setter, so the file name and length must be set
 * before the block size.
 */
using System;
using System.IO;
using System.Xml;
using Minevan.Core.Data;
using Minevan.Core.App;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// Information about a file split into blocks for download.
	/// </summary>
	public class SgBlockInfoModel:SgModel
	{
		#region Members
        /// <summary>
        /// Derived from mBlockLength and mBlockSize by CalculateBlockCount, except in the XML
        /// constructor, which reads it straight from the element.
        /// </summary>
        int mBlockCount;
        /// <summary>
        /// File length in bytes, which CreateInstance takes from the file.
        /// </summary>
        int mBlockLength;
        int mBlockSize;
        int mBlockLengthConsumed;
        int mCurrentIndex;
        String mFilePath;
        String mLocation;
        String mFileName;
        /// <summary>
        /// Starts as an empty string, while the other paths start as null.
        /// </summary>
        String mLocalFilePath;
        SgDownloadModelType mDownloadModelType;
        int mModelID;
		#endregion

        #region Contructors

        /// <summary>
        /// Leaves mDownloadModelType at its default and mFileName null, so setting BlockSize on
        /// such an instance does not compute a block count.
        /// </summary>
        public SgBlockInfoModel(int aID)
            : base(aID)
        {
            mBlockCount = 0;
            mBlockSize = 0;
            mBlockLength = 0;
            mBlockLengthConsumed = 0;
            mCurrentIndex = 0;
            mFilePath = null;
            mLocation = null;
            mFileName = null;
            mLocalFilePath = "";
            mModelID = 0;
        }

        /// <summary>
        /// Reads the model back from the XML its Serialize writes.
        /// </summary>
        public SgBlockInfoModel(XmlElement aElement) : this(aElement, null)
        {
        }

        public SgBlockInfoModel(XmlElement aElement, SgXmlInstantiator aInstantiator)
            : base(aElement, aInstantiator)
        {
            // XmlElement.GetAttribute returns an empty string for a missing attribute, so each
            // Int32.Parse here throws FormatException if its attribute is absent.
            mBlockCount = Int32.Parse(aElement.GetAttribute("blockCount"));
            mBlockSize = Int32.Parse(aElement.GetAttribute("blockSize"));
            mBlockLength = Int32.Parse(aElement.GetAttribute("blockLength"));
            mBlockLengthConsumed = Int32.Parse(aElement.GetAttribute("blockLengthConsumed"));
            mCurrentIndex = Int32.Parse(aElement.GetAttribute("currentIndex"));
            mFilePath = aElement.GetAttribute("filePath");
            mLocation = aElement.GetAttribute("location");
            mFileName = aElement.GetAttribute("fileName");
            mLocalFilePath = aElement.GetAttribute("localFilePath");
            // The type name must match an enum member exactly, because case is not ignored.
            mDownloadModelType = (SgDownloadModelType)Enum.Parse(typeof(SgDownloadModelType), aElement.GetAttribute("downloadModelType"), false);
            mModelID = Int32.Parse(aElement.GetAttribute("modelID"));
        }

 
  
        #endregion

		#region Properties

        public int CurrentIndex
		{
            get { return mCurrentIndex; }
			set { mCurrentIndex = value; }
		}
		
        /// <summary>
        /// Cantidad de bloques
        /// </summary>
        public int BlockCount
        {
            get { return mBlockCount; }
        }

        public int BlockSize
        {
            get { return mBlockSize; }
            set 
            { 
                mBlockSize = value;

                // The count is recomputed only once a file name is set; while the name is null,
                // mBlockCount stays as it is.
                if (mFileName != null)
                {
                    CalculateBlockCount();
                }
            }
        }

        public int BlockLength
        {
            get { return mBlockLength; }
        }

        public int BlockLengthConsumed
        {
            get { return mBlockLengthConsumed; }
            set { mBlockLengthConsumed = value; }
        }

        public String FilePath
        {
            get { return mFilePath; }
        }

        public String Location
        {
            get { return mLocation; }
        }

        public String FileName
        {
            get { return mFileName; }
        }

        public String LocalFilePath
        {
            get { return mLocalFilePath; }
            set { mLocalFilePath = value; }
        }

        public SgDownloadModelType DownloadModelType
        {
            get { return mDownloadModelType; }
            set { mDownloadModelType = value; }
        }

        public int ModelID
        {
            get { return mModelID; }
            set { mModelID = value; }
        }
        #endregion

        #region Methods
        private void CalculateBlockCount()
        {
            // rest is the number of whole blocks and extra is the leftover bytes. For example,
            // length 10 and size 4 give 2 and 2, so the count is 3, while length 8 gives exactly
            // 2. A size of 0 throws DivideByZeroException.
            int rest = mBlockLength / mBlockSize;
            int extra = mBlockLength % mBlockSize;

            mBlockCount = (extra == 0) ? rest : rest + 1; 
        }
		#endregion

		#region SgModel override Members
		public override string DbTableName
		{
			get{return "BlockInfo";}
		}
		
		/// <summary>
		/// Adds this model's fields to the element from the base serializer, using the same
		/// attribute names the XML constructor reads back. The download type is written as its enum
		/// name.
		/// </summary>
		public override System.Xml.XmlElement Serialize(System.Xml.XmlNode aNode)
		{
			XmlElement e = base.Serialize(aNode);
			e.SetAttribute("blockCount", mBlockCount.ToString());
            e.SetAttribute("blockSize", mBlockSize.ToString());
            e.SetAttribute("blockLength", mBlockLength.ToString());
            e.SetAttribute("blockLengthConsumed", mBlockLengthConsumed.ToString());
            e.SetAttribute("currentIndex", mCurrentIndex.ToString());
            e.SetAttribute("filePath", mFilePath);
            e.SetAttribute("location", mLocation);
            e.SetAttribute("fileName", mFileName);
            e.SetAttribute("localFilePath", mLocalFilePath);
            e.SetAttribute("downloadModelType", this.mDownloadModelType.ToString());
            e.SetAttribute("modelID", mModelID.ToString());

            return e;
		}

		public override string XmlElementName
		{
			get {return "BlockInfo";}
		}

		#endregion

        #region Publics
        /// <summary>
        /// Picks the download type from the model's runtime type, checking cube, tool project file,
        /// data mart update, search term, models index and update file in that order. Any other
        /// model throws NotSupportedException before the file is touched.
        /// </summary>
        public static SgBlockInfoModel CreateInstance(String aFilePath, String aLocation, String aFileName, SgModel aModel)
        {
            DateTime now = DateTime.Now;
            // The ID comes from the current clock ticks narrowed to int.
            SgBlockInfoModel blockInfo = new SgBlockInfoModel((int)now.Ticks);

            if (aModel is SgCubeModel)
            {
                blockInfo.mDownloadModelType = SgDownloadModelType.Cube;
            }
            else
            {
                if (aModel is SgToolProjectFileModel)
                {
                    blockInfo.mDownloadModelType = SgDownloadModelType.Tool;
                }
                else
                {
                    if (aModel is SgDataMartUpdateModel)
                    {
                        blockInfo.mDownloadModelType = SgDownloadModelType.Datamart;
                    }
                    else
                    {
                        if (aModel is SgSearchTermModel)
                        {
                            blockInfo.mDownloadModelType = SgDownloadModelType.Index;
                        }
                        else
                        {
                            if (aModel is SgModelsIndexModel)
                            {
                                blockInfo.mDownloadModelType = SgDownloadModelType.ModelsIndex;
                            }
                            else 
                            {
                                if (aModel is SgModelUpdateFile)
                                {
                                    blockInfo.mDownloadModelType = SgDownloadModelType.Updatefile;
                                }
                                else
                                {
                                    throw new NotSupportedException("SgModelType not supported");
                                }
                            }
                        }
                    }
                }
            }

            blockInfo.mModelID = aModel.ID;
            blockInfo.mFilePath = aFilePath;
            blockInfo.mLocation = aLocation;
            blockInfo.mFileName = aFileName;

            // Each step is logged at TRACE level, so the values in use before and after the file
            // is read can be followed.
            DxApplication.Application.Log.Write(DxApplication.Application.Log, "Before opening file stream to know BlockLength", DxLogLevel.TRACE);
            DxApplication.Application.Log.Write(DxApplication.Application.Log, "ModelID: " + blockInfo.mModelID, DxLogLevel.TRACE);
            DxApplication.Application.Log.Write(DxApplication.Application.Log, "FilePath: " + blockInfo.mFilePath, DxLogLevel.TRACE);
            DxApplication.Application.Log.Write(DxApplication.Application.Log, "Location: " + blockInfo.mLocation, DxLogLevel.TRACE);
            DxApplication.Application.Log.Write(DxApplication.Application.Log, "Filename: " + blockInfo.mFileName, DxLogLevel.TRACE);
            DxApplication.Application.Log.Write(DxApplication.Application.Log, "Type: " + blockInfo.mDownloadModelType, DxLogLevel.TRACE);
            // The file is opened only to read its length, which is cast to int; a missing file
            // throws from File.OpenRead.
            FileStream fileStream = File.OpenRead(aFilePath);
            blockInfo.mBlockLength = (int)fileStream.Length;
            fileStream.Close();
            DxApplication.Application.Log.Write(DxApplication.Application.Log, "After opening file stream to know BlockLength", DxLogLevel.TRACE);
            DxApplication.Application.Log.Write(DxApplication.Application.Log, "BlockLength: " + blockInfo.mBlockLength, DxLogLevel.TRACE);
            // Set through the property rather than the field, so CalculateBlockCount runs now that
            // the file name and length are known. The DataBlockSize setting must parse as an
            // integer.
            blockInfo.BlockSize = Int32.Parse(DxApplication.Application.ConfigurationReader["DataBlockSize"]);
            DxApplication.Application.Log.Write(DxApplication.Application.Log, "BlockSize: " + blockInfo.BlockSize, DxLogLevel.TRACE);

            return blockInfo;
        }

        #endregion


        public override Object Clone()
        {
            SgBlockInfoModel b = new SgBlockInfoModel(this.ID);
            b.Description = this.Description;
            b.mFilePath = this.FilePath;
            b.mLocation = this.Location;
            b.mFileName = this.FileName;
            b.mBlockLength = this.BlockLength;
            // Goes through the setter after mFileName and mBlockLength have been copied, so the
            // clone recomputes its block count instead of copying it.
            b.BlockSize = this.BlockSize;
            b.CurrentIndex = this.CurrentIndex;
            b.mBlockLengthConsumed = this.BlockLengthConsumed;
            b.mLocalFilePath = this.LocalFilePath;
            b.mDownloadModelType = this.DownloadModelType;
            b.mModelID = this.ModelID;
            return b;
        }
    }
}
