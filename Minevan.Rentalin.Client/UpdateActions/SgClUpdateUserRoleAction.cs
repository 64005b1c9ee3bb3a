/*
 * Keeps the client's user role model manager in step with user role actions. New adds the incoming
 * model, delete removes the model with the incoming model's ID, and properties replaces the stored
 * model. Each handler casts the manager to its client type and returns aData unchanged.
 */
#region Using Directives


using Minevan.Core.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

#endregion

namespace Minevan.Rentalin.Client.UpdateActions
{
    public class SgClUpdateUserRoleAction : SgUserRoleAction
    {
        public SgClUpdateUserRoleAction(SgActionName aActionName)
            : base(aActionName)
        {
        }

        #region Overrides

        protected override object ExecuteNew(object aSource, object aData)
        {
            SgClUserRoleModelManager lManager = (SgClUserRoleModelManager)SgMainModel.MainModel.UserRoleModelManager;

            lManager.AddModel((DxModel)aData);

            return aData;
        }

        protected override object ExecuteDelete(object aSource, object aData)
        {
            SgClUserRoleModelManager lManager = (SgClUserRoleModelManager)SgMainModel.MainModel.UserRoleModelManager;

            // Only the ID is taken from the incoming model; its other fields play no part in the
            // removal.
            lManager.RemoveModel(((DxModel)aData).ID);

            return aData;
        }

        protected override object ExecuteProperties(object aSource, object aData)
        {
            SgClUserRoleModelManager lManager = (SgClUserRoleModelManager)SgMainModel.MainModel.UserRoleModelManager;

            lManager.UpdateModel((DxModel)aData);

            return aData;
        }

        #endregion
    }
}
