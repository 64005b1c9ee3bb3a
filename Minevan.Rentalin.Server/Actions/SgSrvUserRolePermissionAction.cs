/*
 * Server handlers that link roles to permissions: they apply SgUserRolePermissionModel documents
 * to the server's UserRolePermissionModelManager and queue the new or delete update.
 */
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;
using System.Xml;
using Minevan.Rentalin.Server.Data;

namespace Minevan.Rentalin.Server.Actions
{
    public class SgSrvUserRolePermissionAction : SgUserRolePermissionAction
    {
        public SgSrvUserRolePermissionAction(SgActionName aActionName):base(aActionName)
		{
		}

        protected override object ExecuteNew(object aSource, object aData)
        {
            XmlDocument lDoc = (XmlDocument)aData;
            SgUserRolePermissionModel lUserRolePermissionModel = new SgUserRolePermissionModel(lDoc.DocumentElement, null);

            // When a link with the same role ID and permission ID already exists, the incoming
            // model is returned as it came, with no new ID and no update queued, so a duplicate
            // request adds nothing.
            if (SgSrvMainModel.MainModel.UserRolePermissionModelManager.GetUserRolePermissionModelForRoleIDAndPermissionID(lUserRolePermissionModel.UserRoleId, lUserRolePermissionModel.PermissionId) != null)
            {
                return lUserRolePermissionModel;
            }

            int lNewID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("userrolepermission");
            lUserRolePermissionModel.ID = lNewID;
            SgSrvApplication.Application.SrvMainModel.UserRolePermissionModelManager.AddModel(lUserRolePermissionModel);
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.SgServerNewUserRolePermissionUpdate, lUserRolePermissionModel);
            return lUserRolePermissionModel;
        }

        /// <summary>
        /// Removes the link by the ID carried in the document and queues the delete update; no
        /// lookup comes before the removal.
        /// </summary>
        protected override object ExecuteDelete(object aSource, object aData)
        {
            XmlDocument lDoc = (XmlDocument)aData;
            SgUserRolePermissionModel lUserRolePermissionModel = new SgUserRolePermissionModel(lDoc.DocumentElement, null);
            SgSrvApplication.Application.SrvMainModel.UserRolePermissionModelManager.RemoveModel(lUserRolePermissionModel.ID);

            SgSrvApplication.Application.UpdateManager.Add(SgActionName.SgServerDeleteUserRolePermissionUpdate, lUserRolePermissionModel);
            return lUserRolePermissionModel;
        }
   }
}
