/*
 * Answers license checks on the server by parsing the XmlDocument payload into a model and asking
 * LicenseManager. Each handler returns that model on success and null on refusal, so callers treat
 * null as denied.
 */
using Minevan.Rentalin.Common.Actions;
using System.Xml;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Actions
{
	public class SgSrvLicenseAction : SgLicenseAction
	{
		public SgSrvLicenseAction(SgActionName aActionName)
			: base(aActionName)
		{

		}

		protected override object ExecuteUserSessionCheck(object aSource, object aData)
		{
			XmlDocument srvNodeModel = (System.Xml.XmlDocument)aData;
			// The whole parsed session goes to UserCanStartSession.
			SgSessionModel sessionModel = new SgSessionModel(srvNodeModel.DocumentElement, null);

			if (SgSrvApplication.Application.LicenseManager.UserCanStartSession(sessionModel) == false)
			{
				return null;
			}
			else
			{
				return sessionModel;
			}			
		}

		protected override object ExecuteNewUserCheck(object aSource, object aData)
		{
			XmlDocument srvNodeModel = (System.Xml.XmlDocument)aData;
			// The parsed user is not passed to CanCreateNewUser; it is only returned when the
			// check passes.
			SgUserModel userModel = new SgUserModel(srvNodeModel.DocumentElement, null);

			if (SgSrvApplication.Application.LicenseManager.CanCreateNewUser() == false)
			{
				return null;
			}
			else
			{
				return userModel;
			}
		}

        protected override object ExecuteUploadLicense(object aSource, object aData)
        {
            XmlDocument srvNodeModel = (System.Xml.XmlDocument)aData;
            SgLicenseModel licenseModel = new SgLicenseModel(srvNodeModel.DocumentElement, null);

            // CheckSum carries the encrypted license string. It is validated first, and
            // ChangeLicense runs only when it passes.
            if (SgSrvApplication.Application.LicenseManager.IsValideEncryptedLicenseString(licenseModel.CheckSum))
            {
                SgSrvApplication.Application.LicenseManager.ChangeLicense(licenseModel.CheckSum);
                return licenseModel;
            }
            else
            {
                return null;
            }
        }
	}
}
