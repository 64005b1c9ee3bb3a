/*
 * Models one named parameter value attached to a report through mReportID. It can be read from XML
 * or from a "reportparameter" row, and written back through Serialize or GetAttributes. Both
 * constructors assign the inherited mName from the "name" attribute or column. Serialize and
 * GetAttributes add only reportID and value themselves.
 */
using System.Data;
using System.Xml;
using System.Collections;

namespace Minevan.Rentalin.Common.Data
{
	public class SgReportParameterModel : SgModel
	{
		#region Membersdata

		protected int       mReportID;
		protected string	mValue;
		
		#endregion

		#region Constructors
		
		public	SgReportParameterModel(int aID)
			: base (aID)
		{
		}

		/// <summary>
		/// Reads the model back from the XML its Serialize writes.
		/// </summary>
		public SgReportParameterModel(XmlElement aElement) : this(aElement, null)
		{
		}

		public	SgReportParameterModel(XmlElement aElement, SgXmlInstantiator aInstantiator)
			: base (aElement, aInstantiator)
		{
			// int.Parse throws when the reportID attribute is missing, because GetAttribute then
			// returns "".
			mReportID		= int.Parse(aElement.GetAttribute("reportID"));
			mName			= aElement.GetAttribute("name");
			mValue			= aElement.GetAttribute("value");
		}

		public	SgReportParameterModel(DataRow aRow)
			: base (aRow)
		{
			mReportID		= (int)aRow["reportID"];
			mName			= (string)aRow["name"];
			mValue			= (string)aRow["value"];
		}

		#endregion
		
		#region GetAttributes
		
		public override Hashtable GetAttributes()
		{
			Hashtable lAttributes = base.GetAttributes();
			// Only the fields added by this class go here; everything else comes from the base
			// table.
			lAttributes.Add("reportID",			mReportID);
			lAttributes.Add("value",			mValue);
			return lAttributes;
		}

		#endregion

		#region DbTableName

		public override string DbTableName
		{
			get
			{
				return "reportparameter";
			}
		}

		#endregion

        #region PropertyMembers
        public int ReportID
        {
            get { return mReportID; }
            set { mReportID = value; }
        }
        public string Value
        {
            get { return mValue; }
            set { mValue = value; }
        }
        #endregion
        #region Serialize / XmlElementName
        public override XmlElement Serialize(XmlNode aNode)
        {
            XmlElement lXmlElement = base.Serialize(aNode);
            lXmlElement.SetAttribute("reportID", mReportID.ToString());
            lXmlElement.SetAttribute("value", mValue);
            return lXmlElement;
        }

        public override string XmlElementName
        {
            get { return "ReportParameter"; }
        }
        #endregion
	}
}
