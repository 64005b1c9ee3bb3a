/*
 * Describes one report: where it sits and how it docks, which data source and report it draws on,
 * its access level and code, and two string-keyed tables for fact formats and named parameters.
 * The same data moves through three shapes. The constructors read it from an XML element or from a
 * database row, GetAttributes flattens it into a Hashtable for the "report" table, and Serialize
 * writes it back to XML. In the flat form the two tables are stored as XML strings of Facts and
 * Parameters elements, which the DataRow constructor parses back. Clone round-trips the model
 * through XML.
 */
using System;
using System.Xml;
using System.Data;
using System.Collections;
using Minevan.Core.UI;

namespace Minevan.Rentalin.Common.Data
{
	public class SgReportModel : SgModel, ISgAccessible
	{
		#region Membersdata

		protected int mReportBookID;
        protected int mDataSourceID;
        protected int mDataSourceReportID;
        protected int mPositionLeft;
        protected int mPositionTop;
        protected int mWidth;
        protected int mHeight;
        protected DxDockablePosition mDockPosition;
        protected SgReportType mType;
        protected SgReportDataSourceType mDataSourceType;
        /// <summary>
        /// Maps parameter name to value. Entries loaded from XML or a row are strings, and the
        /// Parameters setter stores the caller's table itself, not a copy.
        /// </summary>
        protected Hashtable mParameters;
        protected string mOwcXmlData;
        /// <summary>
        /// Maps fact name to format string. The FactsFormat setter copies the entries into a new
        /// table, unlike the Parameters setter.
        /// </summary>
        protected Hashtable mFactsFormat;
        protected SgAccessLevel mAccessLevel;
        protected string mCode;
        protected bool mAutoUpdate;
        protected bool mUseInternalFormat;
		#endregion

		#region Constructors

		/// <summary>
		/// A fresh report starts with empty tables, an empty code, and both flags true. mOwcXmlData
		/// stays null until it is set.
		/// </summary>
		public SgReportModel(int aID)
			: base(aID)
		{
            mReportBookID = 0;
            mParameters = new Hashtable();
            mFactsFormat = new Hashtable();
            mCode = "";
            mUseInternalFormat = true;
            mAutoUpdate = true;
        }

		/// <summary>
		/// Reads the model back from the XML its Serialize writes.
		/// </summary>
		public SgReportModel(XmlElement aElement) : this(aElement, null)
		{
		}

		public SgReportModel(XmlElement aElement, SgXmlInstantiator aInstantiator)
			: base(aElement, aInstantiator)
		{
            // These attributes are required: int.Parse and Enum.Parse throw when GetAttribute
            // returns "" for a missing attribute.
            mReportBookID = int.Parse(aElement.GetAttribute("reportBookID"));
            mDataSourceID = int.Parse(aElement.GetAttribute("dataSourceID"));
            mDataSourceReportID = int.Parse(aElement.GetAttribute("dataSourceReportID"));
            mPositionLeft = int.Parse(aElement.GetAttribute("positionLeft"));
            mPositionTop = int.Parse(aElement.GetAttribute("positionTop"));
            mWidth = int.Parse(aElement.GetAttribute("width"));
            mHeight = int.Parse(aElement.GetAttribute("height"));
            mOwcXmlData = aElement.GetAttribute("owcXmlData");
            mDockPosition = (DxDockablePosition)
                Enum.Parse(typeof(DxDockablePosition), aElement.GetAttribute("dockPosition"));
            mType = (SgReportType)Enum.Parse(typeof(SgReportType), aElement.GetAttribute("type"));
            mDataSourceType = (SgReportDataSourceType)
                Enum.Parse(typeof(SgReportDataSourceType), aElement.GetAttribute("dataSourceType"));
 			mAccessLevel = (SgAccessLevel)Enum.Parse(typeof(SgAccessLevel), aElement.GetAttribute("accessLevel"));
			mCode = aElement.GetAttribute("code");
            // Only "1" gives true. Any other integer gives false.
            mAutoUpdate = int.Parse(aElement.GetAttribute("autoUpdate")) == 1;
            // A missing or empty attribute means true, so XML written before this attribute
            // existed still loads. For example, "" gives true, "1" gives true and "0" gives false.
            mUseInternalFormat = aElement.GetAttribute("useInternalFormat") == "" || int.Parse(aElement.GetAttribute("useInternalFormat")) == 1;

            // Each call replaces mFactsFormat, so with several Facts children the last one wins.
            // The same holds for Parameters in the loop below.
            foreach (XmlNode lXmlNode in aElement.ChildNodes)
            {
                if (lXmlNode.NodeType == XmlNodeType.Element && lXmlNode.Name == "Facts")
                    LoadFactsFormat((XmlElement)lXmlNode);
            }
            foreach (XmlNode lXmlNode in aElement.ChildNodes)
            {
                if (lXmlNode.NodeType == XmlNodeType.Element && lXmlNode.Name == "Parameters")
                    LoadParameters((XmlElement)lXmlNode);
            }
        }

		public SgReportModel(DataRow aRow)
			: base(aRow)
		{
            mReportBookID = (int)aRow["reportBookID"];
            mDataSourceID = (int)aRow["dataSourceID"];
            mDataSourceReportID = (int)aRow["dataSourceReportID"];
            mPositionLeft = (int)aRow["positionLeft"];
            mPositionTop = (int)aRow["positionTop"];
            mWidth = (int)aRow["width"];
            mHeight = (int)aRow["height"];
            mOwcXmlData = (string)aRow["owcXmlData"];
            mDockPosition = (DxDockablePosition)Enum.Parse(typeof(DxDockablePosition), (string)aRow["dockPosition"]);
            mType = (SgReportType)Enum.Parse(typeof(SgReportType), (string)aRow["type"]);
            mDataSourceType = (SgReportDataSourceType)
                Enum.Parse(typeof(SgReportDataSourceType), (string)aRow["dataSourceType"]);
            mAccessLevel = (SgAccessLevel)Enum.Parse(typeof(SgAccessLevel), (string)aRow["accessLevel"]);
			mCode = (string)aRow["code"];
            mAutoUpdate = (int)aRow["autoUpdate"] == 1;
            // IndexOf returns -1 when the table has no such column, and the flag then defaults to
            // true.
            mUseInternalFormat = aRow.Table.Columns.IndexOf("useInternalFormat") > 0 ? (int)aRow["useInternalFormat"] == 1 : true;
            // Both columns hold the OuterXml strings that GetAttributes produces.
            LoadFactsFormat((string)aRow["factsFormat"]);
            LoadParameters((string)aRow["parameters"]);
        }

		#endregion

		#region GetAttributes

		public override Hashtable GetAttributes()
		{
			Hashtable lAttributes = base.GetAttributes();
		
			// Enums are stored as enum values and the flags as 1 or 0, matching what the DataRow
			// constructor casts back.
			lAttributes.Add("reportBookID", mReportBookID);
            lAttributes.Add("dataSourceType", mDataSourceType);
            lAttributes.Add("dataSourceID", mDataSourceID);
            lAttributes.Add("dataSourceReportID", mDataSourceReportID);
            lAttributes.Add("positionLeft", mPositionLeft);
            lAttributes.Add("positionTop", mPositionTop);
            lAttributes.Add("width", mWidth);
            lAttributes.Add("height", mHeight);
            lAttributes.Add("dockPosition", mDockPosition);
            lAttributes.Add("type", mType);
            lAttributes.Add("owcXmlData", mOwcXmlData);
            lAttributes.Add("accessLevel", mAccessLevel);
            lAttributes.Add("code", mCode);
            lAttributes.Add("autoUpdate", (mAutoUpdate ? 1 : 0));
            lAttributes.Add("useInternalFormat", (mUseInternalFormat ? 1 : 0));

            // A fresh XmlDocument is used for each element; only its OuterXml text is kept.
            XmlDocument lXmlDocument = new XmlDocument();
            lAttributes.Add("factsFormat", GetFactsFormatElement(lXmlDocument).OuterXml);
            lXmlDocument = new XmlDocument();
            lAttributes.Add("parameters", GetParameterXmlElement(lXmlDocument).OuterXml);

            return lAttributes;
		}

		/// <summary>
		/// This overload compares identity (through base.Equals), name, description, data source
		/// links, types, access level, flags, fact formats, parameters and code. Position, size,
		/// dock position and mOwcXmlData are not compared, so two reports that differ only in
		/// layout count as equal.
		/// </summary>
		public bool Equals(SgReportModel aModel)
		{
			if (!base.Equals(aModel))
				return false;
			if (!mName.Equals(aModel.Name))
				return false;
			if (!mDescription.Equals(aModel.Description))
				return false;
			if (mReportBookID != aModel.ReportBookID)
				return false;
			if (mDataSourceID != aModel.DataSourceID)
				return false;
			if (mDataSourceReportID != aModel.DataSourceReportID)
				return false;
			if (!mType.Equals(aModel.Type))
				return false;
			if (!mDataSourceType.Equals(aModel.DataSourceType))
				return false;
			if (!EqualsFactsFormat(aModel.FactsFormat))
				return false;
			if (!mAccessLevel.Equals(aModel.AccessLevel))
				return false;
            if (mAutoUpdate != aModel.AutoUpdate)
                return false;
            if (mUseInternalFormat != aModel.UseInternalFormat)
                return false;
			// Equal counts plus every key of this table being found in the other means both tables
			// hold the same keys. Values are then compared as strings.
			if (mParameters.Count != aModel.Parameters.Count)
				return false;
			foreach (string lKey in mParameters.Keys)
			{
				if (!aModel.Parameters.ContainsKey(lKey))
					return false;
				if (!((string)aModel.Parameters[lKey]).Equals(mParameters[lKey]))
					return false;
			}

			if (!mCode.Equals(aModel.mCode))
				return false;

			return true;
		}

		
		#endregion

		#region DbTableName

        public override string DbTableName
        {
            get { return "report"; }
        }

		#endregion

        #region Parameters

        /// <summary>
        /// Parses a string holding a Parameters element and passes its root to the element
        /// overload.
        /// </summary>
        protected void LoadParameters(string aParameters)
        {
            XmlDocument lXmlDocument = new XmlDocument();
            lXmlDocument.XmlResolver = null;
            lXmlDocument.LoadXml(aParameters);
            LoadParameters(lXmlDocument.DocumentElement);
        }

        /// <summary>
        /// Throws ArgumentException unless the element is named Parameters. Then it replaces the
        /// whole table; text and comment nodes and children with other names are skipped. Two
        /// Parameter children with the same name make Hashtable.Add throw.
        /// </summary>
        protected void LoadParameters(XmlElement aElement)
        {
            if (aElement.Name != "Parameters")
                throw new ArgumentException("Invalid XML document element name", aElement.Name);

            mParameters = new Hashtable();
            foreach (XmlNode lXmlNode in aElement.ChildNodes)
            {
                if (lXmlNode.NodeType == XmlNodeType.Element)
                {
                    XmlElement lXmlElement = (XmlElement)lXmlNode;

                    if (lXmlElement.Name == "Parameter")
                        mParameters.Add(lXmlElement.GetAttribute("name"),
                            lXmlElement.GetAttribute("value"));
                }
            }
        }

        /// <summary>
        /// Builds the Parameters element inside aDocument but does not attach it; the caller
        /// appends it. Each value is written through ToString, and the order follows Hashtable
        /// enumeration.
        /// </summary>
        protected XmlElement GetParameterXmlElement(XmlDocument aDocument)
        {
            XmlElement lXmlElement = aDocument.CreateElement("Parameters");

            foreach (string lKey in mParameters.Keys)
            {
                XmlElement lParameterElement = aDocument.CreateElement("Parameter");
                lParameterElement.SetAttribute("name", lKey);
                lParameterElement.SetAttribute("value", mParameters[lKey].ToString());
                lXmlElement.AppendChild(lParameterElement);
            }

            return lXmlElement;
        }

        #endregion

        #region PropertyMembers
 
        public bool UseInternalFormat
        {
            get { return mUseInternalFormat; }
            set { mUseInternalFormat = value; }
        }
        public bool AutoUpdate
        {
            get { return mAutoUpdate; }
            set { mAutoUpdate = value; }
        }    
        public int ReportBookID
        {
            get { return mReportBookID; }
            set { mReportBookID = value; }
        }

        public SgReportDataSourceType DataSourceType
        {
            get { return mDataSourceType; }
            set { mDataSourceType = value; }
        }

        public int DataSourceID
        {
            get { return mDataSourceID; }
            set { mDataSourceID = value; }
        }

        public int DataSourceReportID
        {
            get { return mDataSourceReportID; }
            set { mDataSourceReportID = value; }
        }

        public int Left
        {
            get { return mPositionLeft; }
            set { mPositionLeft = value; }
        }

        public int Top
        {
            get { return mPositionTop; }
            set { mPositionTop = value; }
        }

        public int Width
        {
            get { return mWidth; }
            set { mWidth = value; }
        }

        public int Height
        {
            get { return mHeight; }
            set { mHeight = value; }
        }

        public DxDockablePosition DockPosition
        {
            get { return mDockPosition; }
            set { mDockPosition = value; }
        }

        public SgReportType Type
        {
            get { return mType; }
            set { mType = value; }
        }

        public string OwcXmlData
        {
            get { return mOwcXmlData; }
            set { mOwcXmlData = value; }
        }

        /// <summary>
        /// Later changes to the caller's table do not reach the model, though the values themselves
        /// are shared.
        /// </summary>
        public Hashtable FactsFormat
        {
            get { return mFactsFormat; }
            set
            {
                mFactsFormat = new Hashtable();
                foreach (object lKey in value.Keys)
                    mFactsFormat.Add(lKey, value[lKey]);
            }
        }

        public Hashtable Parameters
        {
            get { return mParameters; }
            set { mParameters = value; }
        }      

        public string Code
        {
            get { return mCode; }
            set { mCode = value; }
        }
 
        #endregion

        #region Serialize / XmlElementName

        /// <summary>
        /// Writes each scalar as an attribute, then appends Facts and Parameters child elements.
        /// This is the same layout the XML constructor reads.
        /// </summary>
        public override XmlElement Serialize(XmlNode aNode)
        {
            XmlElement lXmlElement = base.Serialize(aNode);
            lXmlElement.SetAttribute("reportBookID", mReportBookID.ToString());
            lXmlElement.SetAttribute("dataSourceType", mDataSourceType.ToString());
            lXmlElement.SetAttribute("dataSourceID", mDataSourceID.ToString());
            lXmlElement.SetAttribute("dataSourceReportID", mDataSourceReportID.ToString());
            lXmlElement.SetAttribute("positionLeft", mPositionLeft.ToString());
            lXmlElement.SetAttribute("positionTop", mPositionTop.ToString());
            lXmlElement.SetAttribute("width", mWidth.ToString());
            lXmlElement.SetAttribute("height", mHeight.ToString());
            lXmlElement.SetAttribute("dockPosition", mDockPosition.ToString());
            lXmlElement.SetAttribute("type", mType.ToString());
            lXmlElement.SetAttribute("owcXmlData", mOwcXmlData);
            lXmlElement.SetAttribute("accessLevel", mAccessLevel.ToString());
            lXmlElement.SetAttribute("code", mCode);
            lXmlElement.SetAttribute("autoUpdate", (mAutoUpdate ? "1" : "0"));
            lXmlElement.SetAttribute("useInternalFormat", (mUseInternalFormat ? "1" : "0"));
            // An XmlDocument has no OwnerDocument, so when aNode is the document itself it is used
            // directly. Child elements must be created by the document that owns lXmlElement
            // before they can be appended to it.
            XmlDocument lXmlDocument = (aNode.OwnerDocument == null ? (XmlDocument)aNode : aNode.OwnerDocument);
            XmlElement lXmlInnerElement = GetFactsFormatElement(lXmlDocument);
            lXmlElement.AppendChild(lXmlInnerElement);
            lXmlDocument = (aNode.OwnerDocument == null ? (XmlDocument)aNode : aNode.OwnerDocument);
            lXmlInnerElement = GetParameterXmlElement(lXmlDocument);
            lXmlElement.AppendChild(lXmlInnerElement);
 
            return lXmlElement;
        }

        public override string XmlElementName
        {
            get { return "Report"; }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// The root element of base.Serialize() is read back by the XML constructor. The clone
        /// therefore gets its own tables, holding string values.
        /// </summary>
        public override object Clone()
        {
            XmlDocument lXmlDocument = base.Serialize();
            SgReportModel lReport = new SgReportModel(lXmlDocument.DocumentElement, null);
            return lReport;
        }


        #endregion
 
        #region FactsFormat
        protected void LoadFactsFormat(string aParameters)
        {
            XmlDocument lXmlDocument = new XmlDocument();
            lXmlDocument.XmlResolver = null;
            lXmlDocument.LoadXml(aParameters);
            LoadFactsFormat(lXmlDocument.DocumentElement);
        }

        /// <summary>
        /// Every child of the Facts element must be an element, because each one is cast to
        /// XmlElement. Children with names other than Fact are skipped, and a repeated Fact name
        /// makes Add throw.
        /// </summary>
        private void LoadFactsFormat(XmlElement factsFormatElement)
        {
            mFactsFormat = new Hashtable();

            foreach (XmlNode lXmlNode in factsFormatElement.ChildNodes)
            {
                XmlElement lXmlElement = (XmlElement)lXmlNode;

                if (lXmlElement.Name == "Fact")
                {
                    string lKey = lXmlElement.GetAttribute("name");
                    string lValue = lXmlElement.GetAttribute("value");
                    mFactsFormat.Add(lKey, lValue);
                }
            }
        }

        /// <summary>
        /// Mirrors GetParameterXmlElement for facts: it creates a detached Facts element with one
        /// Fact child per entry.
        /// </summary>
        private XmlElement GetFactsFormatElement(XmlDocument aDocument)
        {
            XmlElement lXmlElement = aDocument.CreateElement("Facts");

            foreach (string lKey in mFactsFormat.Keys)
            {
                XmlElement lFactElement = aDocument.CreateElement("Fact");
                lFactElement.SetAttribute("name", lKey);
                lFactElement.SetAttribute("value", mFactsFormat[lKey].ToString());
                lXmlElement.AppendChild(lFactElement);
            }

            return lXmlElement;
        }

        /// <summary>
        /// Matching counts, with each key of aHTable present here and holding an Equals value, mean
        /// both tables are the same. For example, {a:"x"} against {a:"x", b:"y"} fails at the count
        /// check.
        /// </summary>
        private bool EqualsFactsFormat(Hashtable aHTable)
        {
            if (mFactsFormat.Count != aHTable.Count)
                return false;

            foreach (object lKey in aHTable.Keys)
            {
                if (!mFactsFormat.ContainsKey(lKey))
                    return false;
                object lValue1 = mFactsFormat[lKey];
                object lValue2 = aHTable[lKey];

                if (!lValue1.Equals(lValue2))
                    return false;
            }

            return true;
        }
 
        #endregion

        #region ISgAccessible Members

        public SgAccessLevel AccessLevel
        {
            get { return mAccessLevel; }
            set { mAccessLevel = value; }
        }

        #endregion

        #region GetToolTip
        /// <summary>
        /// Adds one "name: value" line per parameter under the base text. For example, a parameter
        /// Region with value North adds "\nRegion: North".
        /// </summary>
        public override string GetToolTip()
        {
            string lToolTip = "Reporte\n" + base.GetToolTip();
            if (mParameters.Count > 0)
            {
                foreach (object lKey in mParameters.Keys)
                {
                    lToolTip += "\n" + lKey.ToString() + ": " + mParameters[lKey].ToString();
                }
            }
            return lToolTip;
        }
        #endregion
    }
}
