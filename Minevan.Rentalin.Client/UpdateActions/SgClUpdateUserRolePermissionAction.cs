/*
 * Keeps the client's user role permission model manager in step with permission actions. A new
 * permission's model is added, and a deleted one is removed by its ID. Each handler returns aData
 * unchanged, and other action kinds keep the base class behaviour.
 */
#region Using Directives


using Minevan.Core.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

#endregion

namespace Minevan.Rentalin.Client.UpdateActions
{
    public class SgClUpdateUserRolePermissionAction : SgUserRolePermissionAction
    {
        public SgClUpdateUserRolePermissionAction(SgActionName aActionName)
            : base(aActionName)
        {
        }

        #region Overrides

        protected override object ExecuteNew(object aSource, object aData)
        {
            // The cast throws InvalidCastException if the main model holds a manager that is not
            // the client type.
            SgClUserRolePermissionModelManager lManager = (SgClUserRolePermissionModelManager)SgMainModel.MainModel.UserRolePermissionModelManager;

            lManager.AddModel((DxModel)aData);

            return aData;
        }

        protected override object ExecuteDelete(object aSource, object aData)
        {
            SgClUserRolePermissionModelManager lManager = (SgClUserRolePermissionModelManager)SgMainModel.MainModel.UserRolePermissionModelManager;

            lManager.RemoveModel(((DxModel)aData).ID);

            return aData;
        }

        #endregion
    }
}
