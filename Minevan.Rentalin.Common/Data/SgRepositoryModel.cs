/*
 * Describes a database or text-file connection. It holds the server, database name, user,
 * password, DBMS type, port, timeout and folder. Instances are read from XML or a "repository" row
 * and written back with Serialize or GetAttributes. The password is kept in its encrypted form
 * throughout. Only the UserPassword property encrypts or decrypts, and ModelParameters uses it to
 * build a flat, uppercase-keyed connection table whose layout depends on the DBMS type.
 */
using System;
using System.Xml;
using System.Data;
using System.Collections;
using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Common.Data
{
	public class SgRepositoryModel : SgModel
	{
		#region Membersdata

		protected string mUserName;
		/// <summary>
		/// Holds the encrypted text produced by the UserPassword setter. The constructors,
		/// GetAttributes, Serialize and Equals all use this stored form as-is.
		/// </summary>
		protected string mUserPassword;
		protected string mServer;
		protected string mDbName;
		protected SgDataSourceDbDbms mType;
		protected string mPort;
		protected int mTimeout;
		protected int mFolderID;

        #endregion

		#region Constructor
		
		public SgRepositoryModel(int aID)
			: base(aID)
		{
			mUserName = "";
			mUserPassword = "";
			mServer = "";
			mDbName = "";
			mPort = "";
        }

		/// <summary>
		/// Reads the model back from the XML its Serialize writes.
		/// </summary>
		public SgRepositoryModel(XmlElement aElement) : this(aElement, null)
		{
		}

		public SgRepositoryModel(XmlElement aElement, SgXmlInstantiator aInstantiator)
			: base(aElement, aInstantiator)
		{
			mUserName		= aElement.GetAttribute("userName");
			mUserPassword	= aElement.GetAttribute("userPassword");
			mServer			= aElement.GetAttribute("server");
			mDbName			= aElement.GetAttribute("dbName");
			mType			= (SgDataSourceDbDbms)
				Enum.Parse(typeof(SgDataSourceDbDbms), aElement.GetAttribute("type"));
			mPort			= aElement.GetAttribute("port");
			// timeout and folderID are required attributes, since int.Parse throws on the "" that
			// GetAttribute returns for a missing one.
			mTimeout		= int.Parse(aElement.GetAttribute("timeout"));
			mFolderID		= int.Parse(aElement.GetAttribute("folderID"));
		}

		public SgRepositoryModel(DataRow aRow)
			: base(aRow)
		{
			mUserName		= (string)aRow["userName"];
			mUserPassword	= (string)aRow["userPassword"];
			mServer			= (string)aRow["server"];
			mDbName			= (string)aRow["dbName"];
			mType			= (SgDataSourceDbDbms)Enum.Parse(typeof(SgDataSourceDbDbms), (string)aRow["type"]);
			mPort			= (string)aRow["port"];
			mTimeout		= (int)aRow["timeout"];
			mFolderID		= (int)aRow["folderID"];
		}

		#endregion

		#region GetAttributes
		
		public override Hashtable GetAttributes()
		{
			Hashtable lAttributes = base.GetAttributes();
			lAttributes.Add("userName",			mUserName);
			lAttributes.Add("userPassword",		mUserPassword);
			lAttributes.Add("server",			mServer);
			lAttributes.Add("dbName",			mDbName);
			lAttributes.Add("type",				mType);
			lAttributes.Add("port",				mPort);
			lAttributes.Add("timeout",			mTimeout);
			lAttributes.Add("folderID",			mFolderID);
			return lAttributes;
		}

		#endregion

		#region Equals, GetHashCode

		/// <summary>
		/// Casts aModel to SgRepositoryModel once base.Equals has passed. It then compares every
		/// field, with the password compared in its stored encrypted form.
		/// </summary>
		public bool Equals(object aModel)
		{
			if (!base.Equals(aModel))
				return false;
			SgRepositoryModel lModel = (SgRepositoryModel)aModel;
			if (!mName.Equals(lModel.Name))
				return false;
			if (!mDescription.Equals(lModel.Description))
				return false;
			if (!mUserName.Equals(lModel.mUserName))
				return false;
			if (!mUserPassword.Equals(lModel.mUserPassword))
				return false;
			if (!mServer.Equals(lModel.mServer))
				return false;
			if (!mDbName.Equals(lModel.mDbName))
				return false;
			if (!mType.Equals(lModel.mType))
				return false;
			if (!mPort.Equals(lModel.mPort))
				return false;
			if (mTimeout != lModel.mTimeout)
				return false;
			if (mFolderID != lModel.mFolderID)
				return false;
			return true;
		}

		/// <summary>
		/// Uses only the base hash, so the fields compared in Equals do not affect it.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

		#endregion

		#region DbTableName

		public override string DbTableName
		{
			get
			{
				return "repository";
			}
		}

		#endregion

        #region PropertyMembers
 
        public string UserName
        {
            get { return mUserName; }
            set { mUserName = value; }        
        }
        public string UserPassword
        {
            // Decrypts the stored text. If decryption throws, for example on a value that was
            // never encrypted, the stored text is returned unchanged.
            get
            {
                try
                {
                    return SgCryptographyTools.DecryptText(mUserPassword);
                }
                catch (Exception)
                {
                    return mUserPassword;
                }
            }
            set { mUserPassword = SgCryptographyTools.EncryptText(value); }
        }
        public string Server
        {
            get { return mServer; }
            set { mServer = value; }
        }
        public string DbName
        {
            get { return mDbName; }
            set { mDbName = value; }
        }
        public SgDataSourceDbDbms Type
        {
            get { return mType; }
            set { mType = value; }
        }
        public string Port
        {
            get { return mPort; }
            set { mPort = value; }
        }
        public int Timeout
        {
            get { return mTimeout; }
            set { mTimeout = value; }
        }
        public int FolderID
        {
            get { return mFolderID; }
            set { mFolderID = value; }
        }

		/// <summary>
		/// The declared name of a DBMS (ToString() of an enum with alias members may give any of its spellings).
		/// </summary>
		private static string DbmsName(SgDataSourceDbDbms aDbms)
		{
			// Enum members are the public static fields of the enum type. The first whose value
			// matches gives the name, and ToString is used only when no member matches.
			foreach (System.Reflection.FieldInfo lField in typeof(SgDataSourceDbDbms).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
			{
				if (aDbms.Equals(lField.GetValue(null)))
					return lField.Name;
			}
			return aDbms.ToString();
		}

		/// <summary>
		/// Builds a fresh table on each read. The keys depend on Type: text sources get file and
		/// delimiter keys, and every other type gets server, database, user, password, port and
		/// timeout.
		/// </summary>
		public Hashtable ModelParameters
		{
			get
			{
				Hashtable aParameters = new Hashtable();
				aParameters.Add("VENDOR", DbmsName(this.Type).ToUpper());

                string lDelimiter;
                if (this.Type == SgDataSourceDbDbms.Texto)
                {
                    // For text sources DbName must hold "path;file", and UserName must hold
                    // "format;delimiter;header" with at least three parts. For example, DbName
                    // "/data;sales.csv" with UserName "CSV delimitado;,;true" gives FILEPATH
                    // "/data", FILENAME "sales.csv", DELIMITERFORMAT "CSVDelimited", DELIMITER ","
                    // and HASCOLUMNHEADER "true".
                    string[] parameters = this.DbName.Split(';');
                    aParameters.Add("FILEPATH", parameters[0]);
                    aParameters.Add("FILENAME", parameters[1]);
                    parameters = this.UserName.Split(';');
                    aParameters.Add("HASCOLUMNHEADER", parameters[2]);
                    lDelimiter = "";
                    // A format label not listed here leaves DELIMITERFORMAT empty.
                    switch(parameters[0])
                    {
                        case "CSV delimitado": lDelimiter = "CSVDelimited";break;
                        case "TAB delimitado": lDelimiter = "TabDelimited";break;
                        case "Propio": lDelimiter = "CustomDelimited";break;
                        default: break;
                    }
                    aParameters.Add("DELIMITERFORMAT", lDelimiter);
                    aParameters.Add("DELIMITER", parameters[1]);
                }
                else
                {
                    if (this.Type == SgDataSourceDbDbms.Informix)
                    {
                        // For Informix, Server must hold "server;host". For example, "srv1;hostA"
                        // gives SERVER "srv1" and HOSTNAME "hostA".
                        string[] lServerParts = this.Server.Split(";".ToCharArray());
                        aParameters.Add("SERVER", lServerParts[0]);
                        aParameters.Add("HOSTNAME", lServerParts[1]);
                    }
                    else
                        aParameters.Add("SERVER", this.Server);

                    aParameters.Add("DATABASE", this.DbName);
                    aParameters.Add("USER", this.UserName);
                    // This goes through the property, so the table gets the decrypted password.
                    aParameters.Add("PASSWORD", this.UserPassword);
                    aParameters.Add("PORT", this.Port);
                    aParameters.Add("TIMEOUT", this.Timeout.ToString());
                }

				return aParameters;
			}
		}

        #endregion
 
        #region Serialize / OuterXml
        public override XmlElement Serialize(XmlNode aNode)
        {
            XmlElement lXmlElement = base.Serialize(aNode);
            lXmlElement.SetAttribute("userName", mUserName);
            lXmlElement.SetAttribute("userPassword", mUserPassword);
            lXmlElement.SetAttribute("server", mServer);
            lXmlElement.SetAttribute("dbName", mDbName);
            lXmlElement.SetAttribute("type", mType.ToString());
            lXmlElement.SetAttribute("port", mPort);
            lXmlElement.SetAttribute("timeout", mTimeout.ToString());
            lXmlElement.SetAttribute("folderID", mFolderID.ToString());

            return lXmlElement;
        }

        public override string XmlElementName
        {
            get { return "Repository"; }
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Round-trips through XML as SgReportModel.Clone does. The clone gets the stored, still
        /// encrypted password.
        /// </summary>
        public override object Clone()
        {
            XmlDocument lXmlDocument = base.Serialize();
            SgRepositoryModel lRepository = new SgRepositoryModel(lXmlDocument.DocumentElement, null);
            return lRepository;
        }
        #endregion
        #region GetToolTip
        public override string GetToolTip()
        {
            string lToolTip = "Repositorio\n" + base.GetToolTip();
            return lToolTip;
        }
        #endregion
	}
}
