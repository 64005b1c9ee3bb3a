/*
 * Carries the outcome of an operation as a success flag and a message. It is read from and written
 * to an XML element named "BlockInfo", and Clone round-trips it through that XML. It reports
 * "Result" as its table name but has no DataRow constructor.
 */
using System;
using System.Xml;

namespace Minevan.Rentalin.Common.Data
{
	public class SgResultModel : SgModel
	{
		#region Membersdata

		private bool mSuccessful;
		private string mMessage;

		#endregion

		#region Constructor
		
		public SgResultModel(int aID)
			: base(aID)
		{
			mSuccessful = false;
			mMessage = "";
		}

		public SgResultModel(XmlElement aElement, SgXmlInstantiator aInstantiator)
			: base(aElement, aInstantiator)
		{
			// bool.Parse accepts the "True" or "False" that Serialize writes. A missing attribute
			// gives "", which makes it throw.
			mSuccessful	= bool.Parse(aElement.GetAttribute("successful"));
			mMessage	= aElement.GetAttribute("message");
		}

		#endregion
		
        #region PropertyMembers
        public bool Successful
        {
            get { return mSuccessful; }
            set { mSuccessful = value; }
        }
        public string Message
        {
            get { return mMessage; }
            set { mMessage = value; }
        }
        #endregion
		#region DbTableName

		public override string DbTableName
		{
			get
			{
				return "Result";
			}
		}

		#endregion
 
        #region Serialize / XmlElementName
        public override XmlElement Serialize(XmlNode aNode)
        {
            XmlElement lXmlElement = base.Serialize(aNode);
            lXmlElement.SetAttribute("successful", mSuccessful.ToString());
            lXmlElement.SetAttribute ("message", mMessage);
           return lXmlElement;
        }

        public override string XmlElementName
        {
            get { return "BlockInfo"; }
        }
        #endregion
        #region ICloneable Members
        public override object Clone()
        {
            XmlDocument lXmlDocument = base.Serialize();
            SgResultModel lResult = new SgResultModel(lXmlDocument.DocumentElement, null);
            return lResult;
        }
        #endregion
	}
}
