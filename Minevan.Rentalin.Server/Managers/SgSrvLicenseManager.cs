/*
 * Decides the server's license at construction by combining an encrypted license file with the
 * last license stored in the database, falling back to a minimal one-user license. A missing or
 * unreadable file gives the minimal license. A file with no database record is parsed and stored.
 * A stored record is used only if its checksum equals the file's current CRC, and a mismatch gives
 * the minimal license. Each path, and ChangeLicense, ends with CheckActiveUsers, which deactivates
 * the newest active users beyond the licensed count. UserCanStartSession and CanCreateNewUser
 * answer admission checks against the current model.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;

using Minevan.Core.Data;

using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Common.Tools;
using Minevan.Core.App;


namespace Minevan.Rentalin.Server.Managers
{
	/// <summary>
	/// SgLicenseManager contains the code to create and manipulate the license objects of the Rentalin Server.
	/// </summary>
	public class SgSrvLicenseManager
	{
		/// <summary>
		/// Set by Initialize and ChangeLicense; read by every check and by the description log, so
		/// those methods need it set first.
		/// </summary>
		SgLicenseModel mLicenseModel;

		public SgSrvLicenseManager()
		{		
			SgSrvApplication.Application.Log.Write(this, "Initializing License Manager", DxLogLevel.DL4);
			// Initialize reaches the database, the user manager and the action controller, so
			// SgSrvApplication.Application and its SrvMainModel must be ready before this
			// constructor runs. Parse errors from the license file propagate out of the
			// constructor.
			Initialize();
			SgSrvApplication.Application.Log.Write(this, "License Manager Initialized", DxLogLevel.DL4);
		}

		/// <summary>
		/// Initialize code
		/// </summary>
		protected void Initialize()
		{
			// Null covers a missing or unreadable file, a decryption failure and content that is
			// not XML.
			string szLicenseFile = ReadLicenseFromFile();
			if (szLicenseFile==null)
			{
                SgSrvApplication.Application.Log.Write(this, "License file not existing", DxLogLevel.DL4);
				CreateMinimumLicenseModel();
				CheckActiveUsers();
                ShowLicenseModelDescriptionLog();
				return;
			}
			else
			{
				SgSrvApplication.Application.Log.Write(this, "License file exists", DxLogLevel.DL4);
				SgLicenseModel lm=SgSrvApplication.Application.SrvMainModel.LicenseModelManager.GetLastLicenseModel();
				if(lm==null)
				{
					SgSrvApplication.Application.Log.Write(this, "License model unexistent in db", DxLogLevel.DL4);
					mLicenseModel=CreateFromXmlDocumentString(szLicenseFile);
                    SgSrvApplication.Application.Log.Write(this, "License model loaded", DxLogLevel.DL4);
					CheckActiveUsers();
					ShowLicenseModelDescriptionLog();
					SgSrvApplication.Application.SrvMainModel.LicenseModelManager.AddModel(mLicenseModel);
					SgSrvApplication.Application.Log.Write(this, "License model created in db", DxLogLevel.DL4);
				}
				else
				{
					SgSrvApplication.Application.Log.Write(this, "License model exists in db", DxLogLevel.DL4);
                    SgSrvApplication.Application.Log.Write(this, "LICENCIA "+lm.ID+" "+lm.CreationDate.ToString(), DxLogLevel.DL4);
					// The stored checksum is compared with the CRC of the file now on disk, so
					// replacing the file by hand without ChangeLicense gives the minimal license.
					if(lm.CheckSum==GetLicenseFileCheckSum())
					{
                        SgSrvApplication.Application.Log.Write(this, "CheckSum equals", DxLogLevel.DL4);
						mLicenseModel=lm;
						CheckActiveUsers();
                        SgSrvApplication.Application.Log.Write(this, "License model loaded", DxLogLevel.DL4);
						ShowLicenseModelDescriptionLog();
					}
					else
					{
                        SgSrvApplication.Application.Log.Write(this, "CheckSum Failed", DxLogLevel.DL4);
						// The minimal license is not written to the database, so the stored record
						// stays as it was.
						CreateMinimumLicenseModel();
						CheckActiveUsers();
						SgSrvApplication.Application.Log.Write(this, "Minimum License Model loaded", DxLogLevel.DL4);
						ShowLicenseModelDescriptionLog();
					}
				}
			}
		}

		/// <summary>
		/// read License from the encrypted File
		/// </summary>
		protected string ReadLicenseFromFile()
		{
            string szLicense=null;
			XmlDocument license=new XmlDocument();
            try
			{
				string szFile=null;
				// The file is read as UTF-16, matching how ChangeLicense writes it. The decrypted
				// text is loaded as XML and re-serialized through OuterXml, and any exception is
				// logged at DL1 with null returned.
				StreamReader srLicense = new StreamReader(SgSrvApplication.Application.ConfigurationReader["LicenseFile"], System.Text.Encoding.Unicode);
				szFile = srLicense.ReadToEnd();
				srLicense.Close();
				license.LoadXml((string)SgCryptographyTools.DecryptText(szFile));
				szLicense=license.OuterXml;
			}
			catch (Exception e)
			{
				SgSrvApplication.Application.Log.Write(this,"" + e, DxLogLevel.DL1);
				SgSrvApplication.Application.Log.Write(this, "Error when loading from the license from the file: " + SgSrvApplication.Application.ConfigurationReader["LicenseFile"], DxLogLevel.DL1);
			}
			return szLicense;
		}

		/// <summary>
		/// Create minimum License Model
		/// </summary>
		protected void CreateMinimumLicenseModel()
		{
			SgSrvApplication.Application.Log.Write(this, "Creating license with minimum capabilities", DxLogLevel.DL4);

			// ID 0 marks a model that was not taken from the license table.
			mLicenseModel = new SgLicenseModel(0);

			DateTime dtNow = DateTime.Now;

			mLicenseModel.Name							= "";
			mLicenseModel.Description					= "";
			mLicenseModel.CreationDate					= SgDateTimeTools.ToIntDate(dtNow);
			mLicenseModel.CreationTime					= SgDateTimeTools.ToIntTime(dtNow);
			mLicenseModel.LastChangeDate				= mLicenseModel.CreationDate;
			mLicenseModel.LastChangeTime				= mLicenseModel.CreationTime;
								
			mLicenseModel.LicenseCreationDate			= mLicenseModel.CreationDate;
			// The expiration is the integer form of DateTime.MaxValue. It has one user and zero
			// sessions, and the type is unlimited.
			mLicenseModel.LicenseExpirationDate			= SgDateTimeTools.ToIntDate(DateTime.MaxValue);
			mLicenseModel.MaximumUsersCreated			= 1;
			mLicenseModel.MaximumUserSessions			= 0;
			mLicenseModel.LicenseType					= SgLicenseType.SgUnlimited;
			mLicenseModel.CompanyName					= "";
			mLicenseModel.CheckSum						= "";

			SgSrvApplication.Application.Log.Write(this, "License created", DxLogLevel.DL4);

		}

		/// <summary>
		/// create sg license object from xml document string
		/// </summary>
		protected SgLicenseModel CreateFromXmlDocumentString(string aXmlDocument)
		{
			// Expects root children starting_date, expiration_date, max_users_created,
			// max_user_open_sessions, suscription_type and company_name, each with a value
			// attribute. A missing element throws NullReferenceException, a non-numeric value
			// throws FormatException, and the type must match an enum member name
			// case-sensitively.
			XmlDocument license=new XmlDocument();
			license.LoadXml(aXmlDocument);
			XmlElement	rootnode=license.DocumentElement;

			SgLicenseModel licensemodel					= new SgLicenseModel(0);
			// A new ID is requested from the license table on every call, including validity
			// checks.
			int nextid									= SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("license");
			DateTime dtNow = DateTime.Now;

			licensemodel.ID								= nextid;
			licensemodel.Name							= "";
			licensemodel.Description					= "";
			licensemodel.CreationDate					= SgDateTimeTools.ToIntDate(dtNow);
			licensemodel.CreationTime					= SgDateTimeTools.ToIntTime(dtNow);
			licensemodel.LastChangeDate					= licensemodel.CreationDate;
			licensemodel.LastChangeTime					= licensemodel.CreationTime;
			licensemodel.LicenseCreationDate			= int.Parse(rootnode["starting_date"].GetAttribute("value"));
			licensemodel.LicenseExpirationDate			= int.Parse(rootnode["expiration_date"].GetAttribute("value"));
			licensemodel.MaximumUsersCreated			= int.Parse(rootnode["max_users_created"].GetAttribute("value"));
			licensemodel.MaximumUserSessions			= int.Parse(rootnode["max_user_open_sessions"].GetAttribute("value"));
			licensemodel.LicenseType					= (SgLicenseType)Enum.Parse(typeof(SgLicenseType), rootnode["suscription_type"].GetAttribute("value"), false);
			licensemodel.CompanyName					= rootnode["company_name"].GetAttribute("value");
			// The checksum is the CRC of the file on disk, not of aXmlDocument, so the file must
			// hold the matching license before this runs.
			licensemodel.CheckSum						= GetLicenseFileCheckSum();

			return licensemodel;
		}

		/// <summary>
		/// The CRC of the configured file is computed twice, once for the log entry and once for
		/// the return value.
		/// </summary>
		private string GetLicenseFileCheckSum()
		{
			SgSrvApplication.Application.Log.Write(this, "VERIFICANDO "+SgSrvApplication.Application.ConfigurationReader["LicenseFile"], DxLogLevel.DL4);
			SgSrvApplication.Application.Log.Write(this, "CRC "+SgCRCReader.GetCRC(SgSrvApplication.Application.ConfigurationReader["LicenseFile"]), DxLogLevel.DL4);
			return SgCRCReader.GetCRC(SgSrvApplication.Application.ConfigurationReader["LicenseFile"]);
		}

		/// <summary>
		/// method to verify that a user logged in with a given IPAdress does not exceeds the maximum user open sessions
		/// permitted by the licenese
		/// </summary>
		public bool UserCanStartSession(SgSessionModel aSessionModel)
		{
            // Uses MaximumUserSessions nowhere. With no existing sessions it allows the login. If
            // every existing session comes from one IP address, it allows only that same address.
            // With two or more distinct addresses it refuses. For example, three sessions from
            // address A allow a new session from A but not from B.
            int userid=aSessionModel.UserID;
            string ipaddress=aSessionModel.IPAddress;
			IList sessionlist=SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelsByUserID(userid);
			// A null session list is treated as empty.
			int count = sessionlist == null ? 0 : sessionlist.Count;
			//[string: IPADdr,int: number for each IP]
			Hashtable usersessionbyipaddr= new Hashtable();
			// Counts this user's sessions per IP address; only the number of distinct addresses
			// affects the result.
			for(int i=0;i<count;i++)
			{
				if(((SgSessionModel)sessionlist[i]).UserID==userid)
				{
					if(usersessionbyipaddr.ContainsKey(((SgSessionModel)sessionlist[i]).IPAddress))
						usersessionbyipaddr[((SgSessionModel)sessionlist[i]).IPAddress]=(int)usersessionbyipaddr[((SgSessionModel)sessionlist[i]).IPAddress]+1;
					else
						usersessionbyipaddr[((SgSessionModel)sessionlist[i]).IPAddress]=1;
				}
			}
			if(count==0)
				return true;
            if(usersessionbyipaddr.Count == 1)
            {
                if(usersessionbyipaddr.ContainsKey(ipaddress))
                    return true;
                else
                    return false;
            }
            else if (usersessionbyipaddr.Count == 2)
            {
                return false;
            }
			return false;
		}

		public SgLicenseModel LicenseModel
		{
			get
			{
				return mLicenseModel;
			}
		}

		/// <summary>
		/// write log license model description
		/// </summary>
		private void ShowLicenseModelDescriptionLog()
		{
			// Reads through LicenseModel, so mLicenseModel must already be set.
			SgSrvApplication.Application.Log.Write(this,"License-LicenseCreationDate:\t"			+ LicenseModel.LicenseCreationDate		, DxLogLevel.DL4);
			SgSrvApplication.Application.Log.Write(this,"License-LicenseExpirationDate:\t"			+ LicenseModel.LicenseExpirationDate	, DxLogLevel.DL4);
			SgSrvApplication.Application.Log.Write(this,"License-MaximumUsersCreated:\t"			+ LicenseModel.MaximumUsersCreated		, DxLogLevel.DL4);
			SgSrvApplication.Application.Log.Write(this,"License-MaximumUserSessions:\t"			+ LicenseModel.MaximumUserSessions		, DxLogLevel.DL4);
			SgSrvApplication.Application.Log.Write(this,"License-LicenseType:\t\t\t"				+ LicenseModel.LicenseType				, DxLogLevel.DL4);
			SgSrvApplication.Application.Log.Write(this,"License-CompanyName:\t\t\t"				+ LicenseModel.CompanyName				, DxLogLevel.DL4);
		}

		/// <summary>
		/// verify that a given string describes an encripted valid license
		/// </summary>
		public bool IsValideEncryptedLicenseString(string aLicenseString)
		{
			// Any decryption or parse exception yields false. A successful check still consumes a
			// new license-table ID.
			SgLicenseModel lm=null;
			try
			{
				lm=CreateFromXmlDocumentString(SgCryptographyTools.DecryptText(aLicenseString));
			}
			catch(Exception)
			{
			}
			if(lm!=null)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Changes the Licese given a valid string
		/// </summary>
		public void ChangeLicense(string aLicenseString)
		{
			// The file is overwritten as UTF-16 before parsing, so the checksum computed during
			// parsing matches the new file. If decryption or parsing then throws, the file is
			// already replaced and mLicenseModel keeps its previous value.
			StreamWriter srLicense = new StreamWriter(SgSrvApplication.Application.ConfigurationReader["LicenseFile"], false, System.Text.Encoding.Unicode);
			srLicense.Write(aLicenseString);
			srLicense.Close();
			mLicenseModel=CreateFromXmlDocumentString(SgCryptographyTools.DecryptText(aLicenseString));
            SgSrvApplication.Application.Log.Write(this, "New License model loaded", DxLogLevel.DL4);
			CheckActiveUsers();
			ShowLicenseModelDescriptionLog();
			SgSrvApplication.Application.SrvMainModel.LicenseModelManager.AddModel(mLicenseModel);
			SgSrvApplication.Application.Log.Write(this, "License model added to the db", DxLogLevel.DL4);
		}

		/// <summary>
		/// Sorts the active users by CreationDate through parallel key and item arrays, keeps the
		/// first MaximumUsersCreated and deactivates the rest. For example, with a limit of 1 and
		/// users created on dates 3, 1 and 2, the sort gives 1, 2, 3, and the users from dates 2
		/// and 3 are deactivated. Array.Sort is not stable, so ties at the cut-off are kept in
		/// unspecified order.
		/// </summary>
		public void CheckActiveUsers()
		{
			IList users=SgSrvApplication.Application.SrvMainModel.UserModelManager.GetModelsByUserState(SgUserState.SgActiveUser);
			int count=users.Count;
			SgUserModel userm;
			ArrayList ub=new ArrayList(count);
			ArrayList ubuser=new ArrayList(count);
			for(int i=0;i<count;i++)
			{
				userm=(SgUserModel)users[i];
				ub.Add(userm.CreationDate);
				ubuser.Add(userm);
			}
			Array aCreatedDate=ub.ToArray();
			Array aUseraceptados=ubuser.ToArray();
			Array.Sort(aCreatedDate,aUseraceptados);
			ubuser=new ArrayList((ICollection)aUseraceptados);
			
			if(ubuser.Count>LicenseModel.MaximumUsersCreated)
			{
				// deactivate last users
				for(int i=LicenseModel.MaximumUsersCreated;i<ubuser.Count;i++)
				{
					userm=(SgUserModel)ubuser[i];
					userm.UserState=SgUserState.SgUnActiveUser;
					// Each deactivation runs the update-user action with session ID 0 and the
					// user's serialized XML.
					SgSrvApplication.Application.ActionController.ExecuteAction(0, SgActionName.SgSrvUpdateUser, userm.Serialize().OuterXml);
				}
			}
		}

		/// <summary>
		/// Only active users count. For example, a limit of 1 with one active user returns false.
		/// </summary>
		public bool CanCreateNewUser()
		{
			// verify if user can be created
			IList users=SgSrvApplication.Application.SrvMainModel.UserModelManager.GetModelsByUserState(SgUserState.SgActiveUser);
			int count=users.Count;
			if(count<LicenseModel.MaximumUsersCreated)
				return true;
			return false;
		}
	}
}
