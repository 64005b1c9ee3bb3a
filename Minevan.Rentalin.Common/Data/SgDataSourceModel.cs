/*
 * Describes one database source: server, catalog, credentials, port, timeout, type enums, a
 * connection-string block and a cube ID. It is built from an ID, from an XML element, or from a
 * DataRow whose columns use the same names as the attributes. Serialize and GetAttributes write it
 * back under those names. The two password fields hold encrypted text: the setters encrypt and the
 * getters decrypt, while the constructors, Serialize and GetAttributes move the stored text
 * unchanged. For PostgreSql sources, the CsConnectionString getter may rewrite the returned string
 * by swapping in an installed ODBC driver name.
 */
using System;
using System.Data;
using System.Xml;

namespace Minevan.Rentalin.Common.Data
{
	public class SgDataSourceModel : SgModel
	{
		protected int mFolderID;
		protected string mDbName;
		protected string mDbCatalog;
		protected string mDbUserName;
		/// <summary>
		/// This field and mDbPassword hold encrypted text after a property set; read them through
		/// DbUserPassword and DbPassword to get plain text.
		/// </summary>
		protected string mDbUserPassword;
		protected string mDbPassword;
		protected string mDbIPAddress;
		protected int mDbPort;
		protected int mDbTimeout;
		protected SgDataSourceDbType mDbType;
		protected SgDataSourceDbDbms mDbDbms;

		protected string mCsCommandText;
		protected string mCsDataMember;
		protected string mCsConnectionString;
		protected string mCsProvider;
		protected int mCsIsWinAuth;
		protected int mCsIsUseConnectionString;
		protected int mCubeID;

		/// <summary>
		/// Leaves the string fields null and the numeric and enum fields at their defaults.
		/// </summary>
		public SgDataSourceModel(int aID) : base(aID){}


		/// <summary>
		/// Numeric attributes go through Int32.Parse and enums through a case-sensitive Enum.Parse,
		/// so a missing or unknown value throws. Missing string attributes come back empty.
		/// Password attributes are copied as stored, without decrypting.
		/// </summary>
		public SgDataSourceModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement, aInstantiator)
		{		
			mFolderID = Int32.Parse(aElement.GetAttribute("folderID"));

			mDbName = aElement.GetAttribute("dbName");
			mDbCatalog = aElement.GetAttribute("dbCatalog");
			mDbUserName = aElement.GetAttribute("dbUserName");
			mDbUserPassword = aElement.GetAttribute("dbUserPassword");
			mDbPassword = aElement.GetAttribute("dbPassword");
			mDbIPAddress = aElement.GetAttribute("dbIPAddress");
			mDbPort = Int32.Parse(aElement.GetAttribute("dbPort"));
			mDbTimeout = Int32.Parse(aElement.GetAttribute("dbTimeout"));
			mDbType = (SgDataSourceDbType)Enum.Parse( typeof(SgDataSourceDbType), aElement.GetAttribute("dbType"), false );
			mDbDbms = (SgDataSourceDbDbms)Enum.Parse( typeof(SgDataSourceDbDbms), aElement.GetAttribute("dbDbms"), false );

			mCsCommandText = aElement.GetAttribute("csCommandText");
			mCsDataMember = aElement.GetAttribute("csDataMember");
			mCsConnectionString = aElement.GetAttribute("csConnectionString");
			mCsProvider = aElement.GetAttribute("csProvider");
			mCsIsWinAuth =  Int32.Parse(aElement.GetAttribute("csIsWinAuth"));
			mCsIsUseConnectionString = Int32.Parse(aElement.GetAttribute("csIsUseConnectionString"));
			
			mCubeID = Int32.Parse(aElement.GetAttribute("cubeID"));
		}

		/// <summary>
		/// Columns are cast directly, so a DBNull or a column of another type throws
		/// InvalidCastException. The dbType and dbDbms columns must hold enum names as strings.
		/// </summary>
		public SgDataSourceModel(DataRow aRow) : base(aRow)
		{
			mFolderID = (int) aRow["folderID"];
			mDbName = (string) aRow["dbName"];
			mDbCatalog = (string) aRow["dbCatalog"];
			mDbUserName = (string) aRow["dbUserName"];
			mDbUserPassword = (string) aRow["dbUserPassword"];
			mDbPassword = (string) aRow["dbPassword"];
			mDbIPAddress = (string) aRow["dbIPAddress"];
			mDbPort = (int) aRow["dbPort"] ;
			mDbTimeout = (int) aRow["dbTimeout"];
			mDbType = (SgDataSourceDbType)Enum.Parse( typeof(SgDataSourceDbType), (string) aRow["dbType"], false );
			mDbDbms = (SgDataSourceDbDbms)Enum.Parse( typeof(SgDataSourceDbDbms), (string) aRow["dbDbms"], false );
			mCsCommandText = (string) aRow["csCommandText"];
			mCsDataMember = (string) aRow["csDataMember"];
			mCsConnectionString = (string) aRow["csConnectionString"];
			mCsProvider = (string) aRow["csProvider"];
			mCsIsWinAuth = (int) aRow["csIsWinAuth"];
			mCsIsUseConnectionString = (int) aRow["csIsUseConnectionString"];
			mCubeID = (int) aRow["cubeID"];
		}

		public override System.Collections.Hashtable GetAttributes()
		{
			// Adds to the base class's table, and Hashtable.Add throws if the base already used
			// one of these keys. Passwords go in their stored encrypted form; dbType and dbDbms go
			// in as enum values rather than strings.
			System.Collections.Hashtable hashtable = base.GetAttributes();			

			hashtable.Add("folderID", mFolderID);
			hashtable.Add("dbName", mDbName);
			hashtable.Add("dbCatalog", mDbCatalog);
			hashtable.Add("dbUserName", mDbUserName);
			hashtable.Add("dbUserPassword", mDbUserPassword);
			hashtable.Add("dbPassword", mDbPassword);
			hashtable.Add("dbIPAddress", mDbIPAddress);
			hashtable.Add("dbPort", mDbPort);
			hashtable.Add("dbTimeout", mDbTimeout);
			hashtable.Add("dbType", mDbType);
			hashtable.Add("dbDbms", mDbDbms);
			hashtable.Add("csCommandText", mCsCommandText);
			hashtable.Add("csDataMember", mCsDataMember);
			hashtable.Add("csConnectionString", mCsConnectionString);
			hashtable.Add("csProvider", mCsProvider);
			hashtable.Add("csIsWinAuth", mCsIsWinAuth);
			hashtable.Add("csIsUseConnectionString", mCsIsUseConnectionString);

			hashtable.Add("cubeID", mCubeID);
			return hashtable;
		}

		/// <summary>
		/// This overloads Equals rather than overriding it, so it runs only when the argument's
		/// static type is SgDataSourceModel. The base comparison is checked first, then each field
		/// in turn. Passwords are compared through the properties, so two models match when their
		/// decrypted text matches.
		/// </summary>
		public bool Equals(SgDataSourceModel aModel)
		{
			if(!base.Equals(aModel))return false;
			if(!mName.Equals(aModel.Name))return false;
			if(!mDescription.Equals(aModel.Description))return false;

			if(!mDbName.Equals(aModel.DbName)) return false;
			if(!mDbCatalog.Equals(aModel.DbCatalog)) return false;
			if(!mDbUserName.Equals(aModel.DbUserName)) return false;
			if(!DbUserPassword.Equals(aModel.DbUserPassword)) return false;
			if(!DbPassword.Equals(aModel.DbPassword)) return false;
			if(!mDbIPAddress.Equals(aModel.DbIPAddress)) return false;
			if(mDbPort != aModel.DbPort) return false;
			if(mDbTimeout != aModel.DbTimeout) return false;
			if(!mDbType.Equals(aModel.DbType)) return false;
			if(!mDbDbms.Equals(aModel.DbDbms)) return false;

			if(!mCsCommandText.Equals(aModel.CsCommandText)) return false;
			if(!mCsDataMember.Equals(aModel.CsDataMember)) return false;
			if(!mCsConnectionString.Equals(aModel.CsConnectionString)) return false;
			if(!mCsProvider.Equals(aModel.CsProvider)) return false;
			if(mCsIsWinAuth != aModel.CsIsWinAuth) return false;
			if(mCsIsUseConnectionString != aModel.CsIsUseConnectionString) return false;

			if(mCubeID != aModel.CubeID) return false;

			return true;
		}

		public override string DbTableName
		{
			get{return "datasource";}
		}

		/// <summary>
		/// Copies by serializing to a new document and constructing from its root, so every
		/// attribute that Serialize writes is carried over. The instantiator passed is null.
		/// </summary>
		public override object Clone()
		{
			System.Xml.XmlDocument aXmlDocument = this.Serialize();
			SgDataSourceModel lModel = new SgDataSourceModel(aXmlDocument.DocumentElement, null);
			return lModel;
		}

		public int FolderID
		{
			get{return mFolderID;}
			set{mFolderID = value;}
		}

		public string DbName
        {
			get{return mDbName;}
			set{mDbName = value;}
		}

		public string DbCatalog
		{
			get{return mDbCatalog;}
			set{mDbCatalog = value;}
		}

		public string DbUserName
		{
			get{return mDbUserName;}
			set{mDbUserName = value;}
		}

		public string DbUserPassword
		{
			// Decrypts the stored text; if decryption throws, the stored text is returned as it
			// is, so a value that was never encrypted still reads back.
			get
			{
				try
				{
					return Minevan.Rentalin.Common.Tools.SgCryptographyTools.DecryptText(mDbUserPassword);
				}
				catch(System.Exception)
				{
					return mDbUserPassword;
				}
			}
			set{
				// A null value is stored as the encryption of an empty string, so after a set the
				// field is never null.
				if(value != null)
					mDbUserPassword = Minevan.Rentalin.Common.Tools.SgCryptographyTools.EncryptText(value);
				else
					mDbUserPassword = Minevan.Rentalin.Common.Tools.SgCryptographyTools.EncryptText("");
			}
		}

		/// <summary>
		/// Uses the same encrypt-on-set and decrypt-on-get scheme as DbUserPassword, applied to
		/// mDbPassword.
		/// </summary>
		public string DbPassword
		{
			get
			{
				try
				{
					return Minevan.Rentalin.Common.Tools.SgCryptographyTools.DecryptText(mDbPassword);
				}
				catch(System.Exception)
				{
					return mDbPassword;
				}
			}
			set
			{
				if(value != null)
					mDbPassword = Minevan.Rentalin.Common.Tools.SgCryptographyTools.EncryptText(value);
				else
					mDbPassword = Minevan.Rentalin.Common.Tools.SgCryptographyTools.EncryptText("");
			}
		}

		public string DbIPAddress
		{
			get{return mDbIPAddress;}
			set{mDbIPAddress = value;}
		}

		public int DbPort
		{
			get{return mDbPort;}
			set{mDbPort = value;}
		}

		public int DbTimeout
		{
			get{return mDbTimeout;}
			set{mDbTimeout = value;}
		}

		public SgDataSourceDbType DbType
		{
			get{return mDbType;}
			set{mDbType = value;}
		}

		public SgDataSourceDbDbms DbDbms
		{
			get{return mDbDbms;}
			set{mDbDbms = value;}
		}

		public string CsCommandText
		{
			get{return mCsCommandText;}
			set{mCsCommandText = value;}
		}
		/// <summary>
		/// Name of the table or object that is used in the datasource
		/// </summary>
		public string CsDataMember
		{
			get{return mCsDataMember;}
			set{mCsDataMember = value;}
		}

		public string CsConnectionString
		{
			get {
				// Only the returned copy may be rewritten; the stored field stays as it was set.
				string aCsConnectionString = mCsConnectionString;
				if(DbDbms.Equals( SgDataSourceDbDbms.PostgreSql))
				{//Si no es un driver de PostgreSql utilizamos un PostgreSql si existe
					// Takes the first installed driver whose name contains postgresql in any
					// letter case, and replaces every occurrence of CsProvider in the string with
					// that name. For example, CsProvider "PostgreSQL ANSI" with drivers "SQL
					// Server" and "PostgreSQL Unicode" turns "Driver={PostgreSQL ANSI};..." into
					// "Driver={PostgreSQL Unicode};...". A null or empty CsProvider, or no
					// matching driver, returns the stored string.
					System.Collections.ArrayList aListOfDrivers = Minevan.Rentalin.Common.Tools.SgOdbcProviders.GetOdbcProviders();
					if( aListOfDrivers.Count > 0)
					{
						foreach(string driverName in aListOfDrivers)
						{
							if(CsProvider != null && CsProvider.Length > 0 && driverName.ToLower().IndexOf("postgresql")>=0)
							{
								aCsConnectionString = aCsConnectionString.Replace(CsProvider,driverName);
								break;
							}
						}
					}
				}
				return aCsConnectionString;
			}
			set{mCsConnectionString = value;}
		}

		public string CsProvider
		{
			get{return mCsProvider;}
			set{mCsProvider = value;}
		}

		public int CsIsWinAuth
		{
			get{return mCsIsWinAuth;}
			set{mCsIsWinAuth = value;}
		}

		public int CsIsUseConnectionString
		{
			get{return mCsIsUseConnectionString;}
			set{mCsIsUseConnectionString = value;}
		}


		public int CubeID
		{
			get{return mCubeID;}
			set{mCubeID = value;}
		}


		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement anElement = base.Serialize(aNode);
			anElement.SetAttribute("folderID", mFolderID.ToString());
			anElement.SetAttribute("dbName", mDbName);
			anElement.SetAttribute("dbCatalog", mDbCatalog);
			anElement.SetAttribute("dbUserName", mDbUserName);
			// The stored encrypted text is written, which is what the XML constructor reads back
			// into the field.
			anElement.SetAttribute("dbUserPassword", mDbUserPassword);
			anElement.SetAttribute("dbPassword", mDbPassword);
			anElement.SetAttribute("dbIPAddress", mDbIPAddress);
			anElement.SetAttribute("dbPort", mDbPort.ToString());
			anElement.SetAttribute("dbTimeout", mDbTimeout.ToString());
			anElement.SetAttribute("dbType", mDbType.ToString());
			anElement.SetAttribute("dbDbms", mDbDbms.ToString());
			
			anElement.SetAttribute("csCommandText", mCsCommandText);
			anElement.SetAttribute("csDataMember", mCsDataMember);
			// The raw stored field is written, not the form the getter may rewrite.
			anElement.SetAttribute("csConnectionString", mCsConnectionString);
			anElement.SetAttribute("csProvider", mCsProvider);
			anElement.SetAttribute("csIsWinAuth", mCsIsWinAuth.ToString());
			anElement.SetAttribute("csIsUseConnectionString", mCsIsUseConnectionString.ToString());
			
			
			anElement.SetAttribute("cubeID", mCubeID.ToString());
			return anElement;
		}

		public override string XmlElementName
		{
			get{return "DataSource";}
		}
		public override string GetToolTip()
		{
			// Puts a label line in front of the base tooltip text.
			return "Fuente de dato\n" + base.GetToolTip();
		}
	}
}
