/*
 * Handles user actions on the server. Each handler rebuilds an SgUserModel from the XmlDocument it
 * receives, applies it to the UserModelManager of the server main model, and queues the matching
 * server update through UpdateManager. Login first compares the registration state with the
 * license type and may answer with a serialized expiration model instead of a session. Otherwise
 * it builds a session for the caller's IP and runs the SgServerSessionNew action before storing
 * that session. Deleting a user marks it as deleted and updates it rather than removing it.
 */
using System;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using System.Xml;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Actions
{
	/// <summary>
	/// acciones del usuario en el servidor
	/// </summary>
	public class SgSrvUserAction:SgUserAction
	{
	 
		public SgSrvUserAction(SgActionName aActionName):base(aActionName)
		{  
		}

		#region Métodos

  
		/// <summary>
		/// Returns null and queues nothing when the ID is unknown or the stored user is already
		/// deleted, so a repeated delete request produces no second SgServerDeleteUserUpdate.
		/// </summary>
		protected override object ExecuteDelete(object aSource, object aData)
		{
			XmlDocument lDoc = (XmlDocument)aData;
			SgUserModel lUserModel = new SgUserModel(lDoc.DocumentElement, null);
			lUserModel.UserState = SgUserState.sgDeleted;
			if (SgSrvApplication.Application.SrvMainModel.UserModelManager.GetModelByID(lUserModel.ID)==null)
			{
				return null;
			}
			SgUserModel userModel2 = (SgUserModel)SgSrvApplication.Application.SrvMainModel.UserModelManager.GetModelByID(lUserModel.ID);
			if (userModel2.UserState==SgUserState.sgDeleted)
			{
				return null;
			}

			// The incoming model, already flagged sgDeleted, replaces the stored one, so the user
			// stays in the manager in the deleted state.
			SgSrvApplication.Application.SrvMainModel.UserModelManager.UpdateModel(lUserModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.SgServerDeleteUserUpdate,lUserModel);
			return lUserModel;
		}

		/// <summary>
		/// Returns one of three things: a serialized expiration model, a serialized new session, or
		/// null when the SgServerSessionNew action yields null.
		/// </summary>
		protected override  object ExecuteLogin(object aSource, object aData)
		{
			Common.Tools.SgRegisterRentalin.RegisterState registerState = this.ViewRegister();

			SgSrvApplication.Application.Log.Write(this, "registerState: {0}", DxLogLevel.Debug, registerState);

			switch (SgSrvApplication.Application.LicenseManager.LicenseModel.LicenseType)
			{
				case SgLicenseType.sgSubscription:
					// For subscription licenses, both regIsOk and regWithOutRegister end the login
					// here with the subscription expiration model; any other state falls through
					// to session creation.
					if (registerState == Common.Tools.SgRegisterRentalin.RegisterState.regIsOk || registerState == Minevan.Rentalin.Common.Tools.SgRegisterRentalin.RegisterState.regWithOutRegister)
					{
						SgSrvApplication.Application.Log.Write(this, "License type: {0}", DxLogLevel.Debug, SgLicenseType.sgSubscription);
						SgSrvApplication.Application.Log.Write(this, "SPIM License expired", DxLogLevel.Debug);
						return Helpers.SgSrvRegistrationHelper.GetSuscriptionExpirationModel(registerState).Serialize();
					}

					break;
				case SgLicenseType.sgServer:
					// Server licenses only log in these states and then go on to create the
					// session.
					if (registerState == Common.Tools.SgRegisterRentalin.RegisterState.regIsOk || registerState == Minevan.Rentalin.Common.Tools.SgRegisterRentalin.RegisterState.regWithOutRegister)
					{
						SgSrvApplication.Application.Log.Write(this, "License type: {0}", DxLogLevel.Debug, SgLicenseType.sgSubscription);
						SgSrvApplication.Application.Log.Write(this, "SPIM License expired", DxLogLevel.Debug);
						SgSrvApplication.Application.Log.Write(this, "Cubes should disable on client", DxLogLevel.Debug);
					}
					break;
				case SgLicenseType.sgEvaluation:
					// An evaluation license also stops here once the evaluation period has
					// expired, whatever the registration state is.
					if (registerState == Common.Tools.SgRegisterRentalin.RegisterState.regIsOk || registerState == Minevan.Rentalin.Common.Tools.SgRegisterRentalin.RegisterState.regWithOutRegister || Helpers.SgSrvRegistrationHelper.EvaluationLicenseHasExpired())
					{
						SgSrvApplication.Application.Log.Write(this, "License type: {0}", DxLogLevel.Debug, SgLicenseType.sgSubscription);
						if (Helpers.SgSrvRegistrationHelper.EvaluationLicenseHasExpired())
						{
							SgSrvApplication.Application.Log.Write(this, "Application License expired", DxLogLevel.Debug);
						}

						if (registerState == Common.Tools.SgRegisterRentalin.RegisterState.regIsOk || registerState == Minevan.Rentalin.Common.Tools.SgRegisterRentalin.RegisterState.regWithOutRegister)
						{
							SgSrvApplication.Application.Log.Write(this, "SPIM License expired", DxLogLevel.Debug);
						}

						SgSrvApplication.Application.Log.Write(this, "Disabling cubes and not letting in no one", DxLogLevel.Debug);

						return Helpers.SgSrvRegistrationHelper.GetEvaluationExpirationModel(registerState).Serialize();
					}
					break;
			}			

			// The client IP is read from the remoting call context slot ClientIP, and its text
			// form is stored in the new session.
			System.Net.IPAddress lIP = (System.Net.IPAddress)System.Runtime.Remoting.Messaging.CallContext.GetData("ClientIP") ;
			SgUserModel lUserModel = new SgUserModel(((XmlDocument)aData).DocumentElement, null);
			SgSessionModel lSessionModel = SgSrvApplication.Application.SrvMainModel.SessionModelManager.CreateSessionModel(lUserModel,lIP.ToString());
			
			// A user description of exactly "adding" leaves BlockInfoModelAdd false; any other
			// value sets it true.
			if(lUserModel.Description=="adding")
			{
				lSessionModel.BlockInfoModelAdd = false;
			}
			else
			{
				lSessionModel.BlockInfoModelAdd = true;
			}
			// Takes the first two dot-separated parts of the application name and upper-cases
			// them, e.g. "abc.def.ghi" gives "ABC" and "DEF"; a name without a dot makes lName[1]
			// throw.
			string[] lName = SgSrvApplication.Application.Name.Split('.');
            lSessionModel.ExpiredRegister = Common.Tools.SgRegisterRentalin.ExpiredRegister(lName[0].ToUpper(), lName[1].ToUpper());

            Helpers.SgSrvRegistrationHelper.FillExpirationInformation(lSessionModel);

			// The session is added to SessionModelManager only after this action returns non-null,
			// so a failed session-new leaves no stored session and the login returns null.
			object lResult = SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.SgServerSessionNew, lSessionModel.Serialize().OuterXml);
			if (lResult==null)
			{
				return null;
			}
			else
			{
				SgSrvApplication.Application.SrvMainModel.SessionModelManager.AddModel(lSessionModel);

				SgSessionModel lSessionModelToReturn = lSessionModel;
				XmlDocument lXmlResult = lSessionModelToReturn.Serialize();
				
				return lXmlResult;
			}
		}

		protected override object ExecuteLoginValidate(object aSource, object aData)
		{
			return null;
		}

		protected override  object ExecuteNew(object aSource, object aData)
		{
			XmlDocument lDoc = (XmlDocument)aData;
			SgUserModel lUserModel = new SgUserModel(lDoc.DocumentElement, null);

			int lNewID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("user");
			lUserModel.ID=lNewID;
			SgSrvApplication.Application.SrvMainModel.UserModelManager.AddModel(lUserModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.SgServerNewUserUpdate,lUserModel);
			return lUserModel;
		}

		protected override object ExecuteProperties(object aSource, object aData)
		{
			XmlDocument lDoc = (XmlDocument)aData;
			SgUserModel lUserModel = new SgUserModel(lDoc.DocumentElement, null);
			if (SgSrvApplication.Application.SrvMainModel.UserModelManager.GetModelByID(lUserModel.ID)==null)
			{
				return null;
			}
			SgSrvApplication.Application.SrvMainModel.UserModelManager.UpdateModel(lUserModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.SgServerPropertiesUserUpdate,lUserModel);
			return lUserModel;	
		}

		protected override object ExecuteChangePassword(object aSource, object aData)
		{
			return null;
		}
		
		/// <summary>
		/// Uses the same name split as ExecuteLogin and passes the two upper-cased parts to the
		/// registration check.
		/// </summary>
		private Common.Tools.SgRegisterRentalin.RegisterState ViewRegister()
		{
			string[] lName = SgSrvApplication.Application.Name.Split('.');
			return  Common.Tools.SgRegisterRentalin.ViewRegister(lName[0].ToUpper(), lName[1].ToUpper());
		}
		#endregion
	}
}
