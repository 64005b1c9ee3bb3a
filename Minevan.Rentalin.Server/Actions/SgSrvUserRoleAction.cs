/*
 * Server handlers for user roles: each one rebuilds an SgUserRoleModel from the incoming
 * XmlDocument, changes the UserRoleModelManager of the server main model, queues the matching
 * server update, and returns the model, or null when the role is not found.
 */
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;
using System.Xml;

namespace Minevan.Rentalin.Server.Actions
{
    public class SgSrvUserRoleAction : SgUserRoleAction
    {
        public SgSrvUserRoleAction(SgActionName aActionName):base(aActionName)
		{
		}

        /// <summary>
        /// The ID sent by the client is replaced by a new one taken from the "userrole" table
        /// before the role is added and announced.
        /// </summary>
        protected override object ExecuteNew(object aSource, object aData)
        {
            XmlDocument lDoc = (XmlDocument)aData;
            SgUserRoleModel lUserRoleModel = new SgUserRoleModel(lDoc.DocumentElement, null);
            int lNewID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("userrole");
            lUserRoleModel.ID = lNewID;
            SgSrvApplication.Application.SrvMainModel.UserRoleModelManager.AddModel(lUserRoleModel);
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.SgServerNewUserRoleUpdate, lUserRoleModel);
            return lUserRoleModel;
        }

        /// <summary>
        /// Unlike user deletion, the role is removed from the manager outright; an unknown ID
        /// returns null and queues nothing.
        /// </summary>
        protected override object ExecuteDelete(object aSource, object aData)
        {
            XmlDocument lDoc = (XmlDocument)aData;
            SgUserRoleModel lUserRoleModel = new SgUserRoleModel(lDoc.DocumentElement, null);
            if (SgSrvApplication.Application.SrvMainModel.UserRoleModelManager.GetModelByID(lUserRoleModel.ID) == null)
            {
                return null;
            }
            SgSrvApplication.Application.SrvMainModel.UserRoleModelManager.RemoveModel(lUserRoleModel.ID);
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.SgServerDeleteUserRoleUpdate, lUserRoleModel);
            return lUserRoleModel;	
        }

        /// <summary>
        /// Only an existing role is replaced; for an unknown ID, null is returned and no update is
        /// queued.
        /// </summary>
        protected override object ExecuteProperties(object aSource, object aData)
        {
            XmlDocument lDoc = (XmlDocument)aData;
            SgUserRoleModel lUserRoleModel = new SgUserRoleModel(lDoc.DocumentElement, null);
            if (SgSrvApplication.Application.SrvMainModel.UserRoleModelManager.GetModelByID(lUserRoleModel.ID) == null)
            {
                return null;
            }
            SgSrvApplication.Application.SrvMainModel.UserRoleModelManager.UpdateModel(lUserRoleModel);
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.SgServerPropertiesUserRoleUpdate, lUserRoleModel);
            return lUserRoleModel;
        }
   }
}
