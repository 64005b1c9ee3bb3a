/*
 * Holds one license record: creation and expiration dates and user limits kept as ints, a license
 * type enum, a checksum string and a company name. Values enter through the XML or DataRow
 * constructor and leave through GetAttributes or Serialize, and both sides use the same attribute
 * names, so a round trip keeps every field. The checksum is carried as an opaque string: this
 * class copies it and compares it, but it computes nothing from it.
 */
using System;
using System.Xml;
using System.Data;
using System.Collections;
using System.Security.Cryptography;

namespace Minevan.Rentalin.Common.Data
{
	public class SgLicenseModel:SgModel
    {
		#region Attributes
		
		/// <summary>
		/// Dates are plain ints, copied through without any conversion or range check in this
		/// class.
		/// </summary>
		protected int mLicenseCreationDate;
		protected int mLicenseExpirationDate;
		protected int mMaximumUsersCreated;
		protected int mMaximumUserSessions;
		protected SgLicenseType mLicenseType;
		protected string mCheckSum;
		protected string mCompanyName;
		#endregion
		
        #region Constructors & Destructor 

		/// <summary> 
		/// Constructor de la clase, llama el constructor de la clase padre.
		/// </summary>
		public SgLicenseModel(int aID):base(aID) 
		{
		}
		
		public SgLicenseModel(XmlElement aElement, SgXmlInstantiator aInstantiator):base(aElement,aInstantiator)
		{
			// GetAttribute returns an empty string for a missing attribute, so each int.Parse here
			// throws FormatException if its attribute is absent.
			mLicenseCreationDate = int.Parse(aElement.GetAttribute("licenseCreationDate"));
			mLicenseExpirationDate = int.Parse(aElement.GetAttribute("licenseExpirationDate"));
			mMaximumUsersCreated = int.Parse(aElement.GetAttribute("maximumUsersCreated"));
			mMaximumUserSessions = int.Parse(aElement.GetAttribute("maximumUserSessions"));
			// The match is case-sensitive (ignoreCase false) and must use the member name that
			// Serialize writes with ToString.
			mLicenseType = (SgLicenseType)Enum.Parse(typeof(SgLicenseType),aElement.GetAttribute("licenseType"),false);
			// Missing attributes give empty strings here, not null.
			mCheckSum = aElement.GetAttribute("checkSum");
			mCompanyName = aElement.GetAttribute("companyName");
		}
		
		/// <summary>
		/// Direct casts: DBNull or a column of another type throws InvalidCastException, and
		/// licenseType must hold an enum member name.
		/// </summary>
		public SgLicenseModel(DataRow aRow):base(aRow)
		{
			mLicenseCreationDate = (int)aRow["licenseCreationDate"];
			mLicenseExpirationDate = (int)aRow["licenseExpirationDate"];
			mMaximumUsersCreated = (int)aRow["maximumUsersCreated"];
			mMaximumUserSessions = (int)aRow["maximumUserSessions"];
			mLicenseType = (SgLicenseType)Enum.Parse(typeof(SgLicenseType),(string)aRow["licenseType"],false);
			mCheckSum = (string)aRow["checkSum"];
			mCompanyName = (string)aRow["companyName"];
		}
		
		#endregion
		
		#region Attributes
		
		/// <summary>
		/// Keys mirror the DataRow column names. Hashtable.Add throws ArgumentException if the base
		/// already added the same key. licenseType is stored as an enum value, not text.
		/// </summary>
		public override Hashtable GetAttributes()
		{
			Hashtable retList = base.GetAttributes();
			retList.Add("licenseCreationDate",mLicenseCreationDate);
			retList.Add("licenseExpirationDate",mLicenseExpirationDate);
			retList.Add("maximumUsersCreated",mMaximumUsersCreated);
			retList.Add("maximumUserSessions",mMaximumUserSessions);
			retList.Add("licenseType",mLicenseType);
			retList.Add("checkSum",mCheckSum);
			retList.Add("companyName",mCompanyName);
			return retList;
		}
		
		#endregion
		
		#region Service Methods
		
		/// <summary>
		/// An overload of Equals taking SgLicenseModel; the first differing field returns false.
		/// The string fields use ordinal, case-sensitive comparison, and a null mCheckSum or
		/// mCompanyName on this side throws NullReferenceException.
		/// </summary>
		public bool Equals(SgLicenseModel aModel)
		{
			if(!base.Equals(aModel))
			{
				return false;
			}
			
			if(mLicenseCreationDate!=aModel.mLicenseCreationDate)
			{
				return false;
			}
			
			if(mLicenseExpirationDate!=aModel.mLicenseExpirationDate)
			{
				return false;
			}
			
			if(mMaximumUsersCreated!=aModel.mMaximumUsersCreated)
			{
				return false;
			}
			
			if(mMaximumUserSessions!=aModel.mMaximumUserSessions)
			{
				return false;
			}
			
			if(!mLicenseType.Equals(aModel.mLicenseType))
			{
				return false;
			}
			
			// Reads the other side through its CheckSum property, which returns the same field as
			// mCheckSum.
			if(!mCheckSum.Equals(aModel.CheckSum))
			{
				return false;
			}
			
			if(!mCompanyName.Equals(aModel.mCompanyName))
			{
				return false;
			}
			
			return true;
		}
		#endregion
		
		#region Database Methods
		public override string DbTableName
			{
				get{return "license";}
			}
		#endregion
		
		#region Getters and Setters
		
		public int LicenseCreationDate
		{
			set{mLicenseCreationDate = value;}
			get{return mLicenseCreationDate;}
		}
		
		public int LicenseExpirationDate
		{
			set{mLicenseExpirationDate = value;}
			get{return mLicenseExpirationDate;}
		}
		
		public int MaximumUsersCreated
		{
			set{mMaximumUsersCreated = value;}
			get{return mMaximumUsersCreated;}
		}
		
		public int MaximumUserSessions
		{
			set{mMaximumUserSessions = value;}
			get{return mMaximumUserSessions;}
		}
		
		public SgLicenseType LicenseType
		{
			set{mLicenseType = value;}
			get{return mLicenseType;}
		}
		

		public string CheckSum
		{
			set
			{
				mCheckSum = value;
			}
			get
			{
				return mCheckSum;
			}
		}
		
		public string CompanyName
		{
			set{mCompanyName = value;}
			get{return mCompanyName;}
		}
		#endregion

		#region Serializarion Methods

		/// <summary>
		/// Each attribute name matches the one the XML constructor reads. The enum is written as
		/// its member name, so Enum.Parse accepts it on the way back.
		/// </summary>
		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement element = base.Serialize(aNode);
			element.SetAttribute("licenseCreationDate",mLicenseCreationDate.ToString());
			element.SetAttribute("licenseExpirationDate",mLicenseExpirationDate.ToString());
			element.SetAttribute("maximumUsersCreated",mMaximumUsersCreated.ToString());
			element.SetAttribute("maximumUserSessions",mMaximumUserSessions.ToString());
			element.SetAttribute("licenseType",mLicenseType.ToString());
			element.SetAttribute("checkSum",mCheckSum);
			element.SetAttribute("companyName",mCompanyName);
			return element;
		}
		
		public override string XmlElementName
			{
				get{return "License";}
			}
		#endregion
    }
}
