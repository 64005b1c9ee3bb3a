/*
 * Describes a cube file on disk by its path, size and CRC. The path constructor reads these from
 * the file itself, along with its last write time, which becomes the change date and time. The XML
 * constructor only copies stored values and never touches the file.
 */
using System;
using System.Xml;
using Minevan.Rentalin.Common.Tools;


namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// Summary description for SgPhysicalCubeInfoModel.
	/// </summary>
	public class SgPhysicalCubeInfoModel : SgModel
	{
		#region Atributos
		private int mSize;
		private string mPath;
		private string mCRC;
		#endregion

		#region Constructor
		public SgPhysicalCubeInfoModel(int aID, string aPath) : base(aID)
		{
			mPath = aPath;
			mCRC = "";
			// Runs after mPath is set, because Initialize reads the file at that path.
			Initialize();
		}
		public SgPhysicalCubeInfoModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement, aInstantiator)
		{
			mPath = aElement.GetAttribute("path");
			mSize = int.Parse(aElement.GetAttribute("size"));
			mCRC = aElement.GetAttribute("crc");
		}
		#endregion

		#region Métodos
		private void Initialize()
		{
			// File.GetLastWriteTime does not throw for a missing file, so a bad path first fails
			// at File.OpenRead with FileNotFoundException.
			DateTime vLastDateTime = System.IO.File.GetLastWriteTime(mPath);
			LastChangeDate = SgDateTimeTools.ToIntDate(vLastDateTime);
			LastChangeTime = SgDateTimeTools.ToIntTime(vLastDateTime);
			System.IO.FileStream vStream = System.IO.File.OpenRead(mPath);
			// The length is stored as an int, which covers files up to int.MaxValue bytes.
			mSize = (int)vStream.Length;
			vStream.Close();
			mCRC = SgCRCReader.GetCRC(mPath);
		}
		#endregion

		#region Properties

		public string CRC
		{
			get
			{
				return mCRC;
			}
			set
			{
				mCRC = value;
			}
		}

		public int Size 
		{
			get 
			{
				return mSize;
			}
		}

		public string Path 
		{
			get 
			{
				return mPath;
			}
		}

		public override string DbTableName 
		{
			get 
			{
				return "PhysicalCubeInfo";
			}
		}
		#endregion

		#region IDxXmlSerializable members
		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement vElement = base.Serialize(aNode); 
			vElement.SetAttribute("path", mPath);
			vElement.SetAttribute("size", mSize.ToString());
			vElement.SetAttribute("crc", mCRC);
			return vElement;
		}

		public override string XmlElementName
		{
			get 
			{
				return "PhysicalCubeInfo";
			}
		}
		#endregion
	}
}
