/*
 * Report book model that adds a folder, a default report, a style, a publication date and time, an
 * access level, a code and a name-to-value parameter table to the base model. Scalar fields travel
 * as attributes or columns. The parameter table travels as a Parameters element with one Parameter
 * child per entry, either nested in the XML or stored as text in the parameters column.
 * LoadParameters and GetParameterXmlElement are the two halves of that format, and Clone reuses
 * the XML path to build its copy.
 */
using Minevan.Core.Data;
using System;
using System.Collections;
using System.Data;
using System.Xml;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// Modelo de datos de un libro de informes del sistema 
	/// </summary>
	public class SgReportBookModel : SgModel, ISgAccessible
	{
		#region Variables internas
		protected int mFolderID;
		protected int mDefaultReportID;
		protected SgReportStyle mReportStyle;
		protected Hashtable mParameters;
		protected int mPublicationDate;
		protected int mPublicationTime;
		protected SgAccessLevel mAccessLevel;
		protected string mCode;
		#endregion

		#region Constructors
		/// <summary>
		/// The enum fields keep their zero value and the publication date stays 0, so
		/// PublicationDate reads as DateTime.MinValue until it is set.
		/// </summary>
		public SgReportBookModel(int aID) : base(aID)
		{
			mFolderID = 0;
			mParameters = new Hashtable();
			mCode = "";
		}

		/// <summary>
		/// Reads the model back from the XML its Serialize writes.
		/// </summary>
		public SgReportBookModel(XmlElement aElement) : this(aElement, null)
		{
		}

		public SgReportBookModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement, aInstantiator)
		{
			// Every scalar attribute is required. A missing one reads as an empty string and makes
			// int.Parse or Enum.Parse throw.
			mFolderID = int.Parse(aElement.GetAttribute("folderID"));
			mDefaultReportID = int.Parse(aElement.GetAttribute("defaultReportID"));
			mReportStyle = (SgReportStyle)Enum.Parse(typeof(SgReportStyle), aElement.GetAttribute("reportStyle"), false);
			mPublicationDate = int.Parse(aElement.GetAttribute("publicationDate"));
			mPublicationTime = int.Parse(aElement.GetAttribute("publicationTime"));
			mAccessLevel = (SgAccessLevel)Enum.Parse(typeof(SgAccessLevel), aElement.GetAttribute("accessLevel"), false);
			mCode = aElement.GetAttribute("code");
			
			// Parameters are read only from a child element named Parameters, and Serialize always
			// writes one.
			foreach (XmlNode vNode in aElement.ChildNodes)
			{
				if (vNode.NodeType == XmlNodeType.Element)
				{
					if (vNode.Name == "Parameters")
					{
						LoadParameters((XmlElement)vNode);
					}
				}
			}
		}

		public SgReportBookModel(DataRow aRow) : base(aRow)
		{
			mFolderID = (int)aRow["folderID"];
			mDefaultReportID = (int)aRow["defaultReportID"];
			// Style and access level are stored as enum names in text columns; parameters are
			// stored as the XML text that GetAttributes produces.
			mReportStyle = (SgReportStyle)Enum.Parse(typeof(SgReportStyle), (string)aRow["reportStyle"], false);
			mPublicationDate = (int)aRow["publicationDate"];
			mPublicationTime = (int)aRow["publicationTime"];
			mAccessLevel = (SgAccessLevel)Enum.Parse(typeof(SgAccessLevel), (string)aRow["accessLevel"], false);
			mCode = (string)aRow["code"];
			
			LoadParameters((String)aRow["parameters"]);
		}
		#endregion

		#region IDxModel members
		public override Hashtable GetAttributes()
		{
			Hashtable vAttributes = base.GetAttributes();
			vAttributes.Add("folderID", mFolderID);
			vAttributes.Add("defaultReportID", mDefaultReportID);
			vAttributes.Add("reportStyle", mReportStyle);
			vAttributes.Add("publicationDate", mPublicationDate);
			vAttributes.Add("publicationTime", mPublicationTime);
			XmlDocument vDocument = new XmlDocument();
			// The parameter table is flattened to XML text. For example, a single entry
			// region=North gives <Parameters><Parameter name="region" value="North"
			// /></Parameters>. The throwaway document only serves to create the elements.
			vAttributes.Add("parameters", GetParameterXmlElement(vDocument).OuterXml);
			vAttributes.Add("accessLevel", mAccessLevel);
			vAttributes.Add("code", mCode);
			return vAttributes;
		}

		public bool Equals(SgReportBookModel aModel)
		{
			if (!base.Equals((object)aModel)) return false;
			if (!mName.Equals(aModel.Name)) return false;
			if (!mDescription.Equals(aModel.Description)) return false; 
			// Parameter values are cast to string, so this comparison expects string values, which
			// is how LoadParameters stores them.
			if (mParameters.Count != aModel.Parameters.Count) return false;
			foreach (string vKey in mParameters.Keys)
			{
				if (!aModel.Parameters.ContainsKey(vKey)) return false;
				if (!((string)aModel.Parameters[vKey]).Equals(mParameters[vKey])) return false;
			}
			// Next it compares every attribute of this model that the other model also has,
			// skipping keys named lastChangeDate and lastChangeTime so that an edit stamp alone
			// does not make two books differ. A key missing from the other model makes them
			// unequal.
			Hashtable vAtt1 = GetAttributes();
			Hashtable vAtt2 = aModel.GetAttributes();
			foreach (string vKey in vAtt1.Keys)
			{
				if (!vAtt2.ContainsKey(vKey)) return false;
				if (!vKey.Equals("lastChangeDate")
					&& !vKey.Equals("lastChangeTime"))
				{
					if (!vAtt2[vKey].Equals(vAtt1[vKey])) return false;
				}
			}
			if (!mCode.Equals(aModel.mCode)) return false;
			return true;
		}

		public override string DbTableName
		{
			get
			{
				return "reportbook";
			}
		}
		#endregion

		#region Methods
		protected void LoadParameters(String aParameters)
		{
			XmlDocument vDocument = new XmlDocument();
			// With no resolver set, external references in the text are not fetched while loading.
			vDocument.XmlResolver = null;
			vDocument.LoadXml(aParameters);
			LoadParameters(vDocument.DocumentElement);
		}

		protected void LoadParameters(XmlElement aElement)
		{
			// The root must be named Parameters. The table is replaced, not merged, and a repeated
			// name makes Hashtable.Add throw ArgumentException.
			if (aElement.Name != "Parameters") throw new ArgumentException("Invalid XML document element name", aElement.Name);
			mParameters = new Hashtable();
			foreach (XmlNode vNode in aElement.ChildNodes)
			{
				if (vNode.NodeType != XmlNodeType.Element) continue;
				XmlElement vElement = (XmlElement)vNode;
				if (vElement.Name != "Parameter") continue;
				mParameters.Add(vElement.GetAttribute("name"), vElement.GetAttribute("value"));
			}
		}

		protected XmlElement GetParameterXmlElement(XmlDocument aDocument)
		{
			// The element is created in aDocument but not attached; callers either append it or
			// read its OuterXml.
			XmlElement vParametersElement = aDocument.CreateElement("Parameters");
			foreach (string vKey in mParameters.Keys)
			{
				XmlElement vParameterElement = aDocument.CreateElement("Parameter");
				vParameterElement.SetAttribute("name", vKey);
				vParameterElement.SetAttribute("value", mParameters[vKey].ToString());
				vParametersElement.AppendChild(vParameterElement);
			}
			return vParametersElement;
		}
		#endregion

		#region Propiedades
		public int FolderID
		{
			get { return mFolderID; }
			set { mFolderID = value; }
		}

		public int DefaultReportID
		{
			get { return mDefaultReportID; }
			set { mDefaultReportID = value; }
		}

		public SgReportStyle ReportStyle
		{
			get { return mReportStyle; }
			set { mReportStyle = value; }
		}
		
		public DateTime PublicationDate
		{
			get 
			{
				// A stored date of 0 means there is no publication date.
				if (mPublicationDate != 0) 
				{
					return Minevan.Rentalin.Common.Tools.SgDateTimeTools.ToDateTime(mPublicationDate, mPublicationTime);
				}
				return DateTime.MinValue;
			}
			set 
			{
				// The setter splits the value into the integer date and integer time used for
				// storage.
				mPublicationDate = Minevan.Rentalin.Common.Tools.SgDateTimeTools.ToIntDate(value);
				mPublicationTime = Minevan.Rentalin.Common.Tools.SgDateTimeTools.ToIntTime(value);
			}
		}

		public Hashtable Parameters
		{
			get { return mParameters; }
			set { mParameters = value; }
		}

		public SgAccessLevel AccessLevel
		{
			get	{ return mAccessLevel; }
			set	{ mAccessLevel = value; }
		}

		public string Code
		{
			get { return mCode; }
			set { mCode = value; }
		}
		#endregion

		#region IDxXmlSerializable Members
		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement vElement = base.Serialize(aNode);
			vElement.SetAttribute("folderID", mFolderID.ToString());
			vElement.SetAttribute("defaultReportID", mDefaultReportID.ToString());
			vElement.SetAttribute("reportStyle", mReportStyle.ToString());
			vElement.SetAttribute("publicationDate", mPublicationDate.ToString());
			vElement.SetAttribute("publicationTime", mPublicationTime.ToString());
			vElement.SetAttribute("accessLevel", mAccessLevel.ToString());
			vElement.SetAttribute("code", mCode);
			// Uses the same document lookup as SgModelManager.Serialize, so aNode may be a
			// document or a node inside one.
			XmlDocument vDocument = aNode.OwnerDocument;
			if (vDocument == null) vDocument = (XmlDocument)aNode;
			XmlElement vParametersElement = GetParameterXmlElement(vDocument);
			vElement.AppendChild(vParametersElement);
			return vElement;
		}

		public override string XmlElementName
		{
			get 
			{
				return "ReportBook";
			}
		}
		#endregion

		#region ICloneable Members

		public override object Clone()
		{
			// Cloning goes through XML: base.Serialize() yields a document whose root element is
			// read back by the XML constructor, so the copy holds only what survives that
			// round-trip.
			XmlDocument vDocument = base.Serialize();
			SgReportBookModel vReportBookModel = new SgReportBookModel(vDocument.DocumentElement, null);
			return vReportBookModel;
		}

		#endregion

		#region ToolTip
		public override string GetToolTip()
		{
			// The tooltip starts with the line "Libro" followed by the base text.
			const string TOOL_TIP = "Libro\n";
			return (TOOL_TIP + base.GetToolTip());
		}
		#endregion

	}
}
