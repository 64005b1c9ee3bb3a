/*
 * Model for an update file. It adds a path and a version string to the base model and carries both
 * under the same names, pathFile and version, in XML attributes, in database columns and in the
 * table returned by GetAttributes.
 */
using Minevan.Core.Data;
using System;
using System.Collections;
using System.Data;
using System.Xml;

namespace Minevan.Rentalin.Common.Data
{
	public class SgModelUpdateFile : SgModel
	{
		#region Attributes
		protected string mPathFile;
		protected string mVersion;
		#endregion

		#region Constructors
		public SgModelUpdateFile(int aID) : base(aID)
		{
		}

		/// <summary>
		/// Reads the model back from the XML its Serialize writes.
		/// </summary>
		public SgModelUpdateFile(XmlElement aElement) : this(aElement, null)
		{
		}

		public SgModelUpdateFile(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement, aInstantiator)
		{
			// A missing attribute reads as an empty string, not null.
			mPathFile = aElement.GetAttribute("pathFile");
			mVersion = aElement.GetAttribute("version");
		}

		public SgModelUpdateFile(DataRow aRow) : base(aRow)
		{
			// The as string casts turn a DBNull column into null instead of throwing.
			mPathFile = aRow["pathFile"] as string;
			mVersion = aRow["version"] as string;
		}
		#endregion

		#region Properties
		public override Hashtable GetAttributes()
		{
			Hashtable vAttributes = base.GetAttributes();
			vAttributes.Add("pathFile", mPathFile);
			vAttributes.Add("version", mVersion);
			return vAttributes;
		}
		
		/// <summary>
		/// The same name serves as the table name here and as the element name in XmlElementName.
		/// </summary>
		public override string DbTableName
		{
			get
			{
				return "UpdateFile";
			}
		}

		public string PathFile
		{
			get { return mPathFile; }
			set { mPathFile = value; }
		}

		public string Version
		{
			get { return mVersion; }
			set { mVersion = value; }
		}
		#endregion

		#region Members
		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement vElement = base.Serialize(aNode); 
			vElement.SetAttribute("pathFile", mPathFile);
			vElement.SetAttribute("version", mVersion);
			return vElement;
		}

		public override string XmlElementName
		{
			get
			{
				return "UpdateFile";
			}
		}
		#endregion
	}
}
