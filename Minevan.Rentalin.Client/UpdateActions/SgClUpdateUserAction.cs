/*
 * Mirrors user actions in the client's user model manager and reacts when they affect the
 * logged-in user. A new user is added. A properties change replaces the stored model and reapplies
 * role rights if the current user's role changed. A delete updates the stored model and closes the
 * main form when the deleted user is this session's own. Login, login validation and password
 * change do nothing here and return null.
 */
#region Using Directives

using System.Windows.Forms;

using Minevan.Core.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

#endregion

namespace Minevan.Rentalin.Client.UpdateActions
{
    public class SgClUpdateUserAction : SgUserAction
    {
        public SgClUpdateUserAction(SgActionName aActionName)
            : base(aActionName)
        {
        }

        #region Overrides

        protected override object ExecuteNew(object aSource, object aData)
        {
            SgClUserModelManager lUserManager = (SgClUserModelManager)SgMainModel.MainModel.UserModelManager;

            lUserManager.AddModel((DxModel)aData);

            return aData;
        }

        protected override object ExecuteDelete(object aSource, object aData)
        {
            SgClUserModelManager lUserManager = (SgClUserModelManager)SgMainModel.MainModel.UserModelManager;

            // A delete is applied with UpdateModel, not RemoveModel, so the user's model stays in
            // the manager in its incoming state.
            lUserManager.UpdateModel((DxModel)aData);

            // The check compares against the session's user ID. A match means this client's own
            // user was deleted, so the main form is closed after the informational message.
            if (((DxModel)aData).ID == SgClApplication.Application.SessionModel.UserID)
            {
                MessageBox.Show(SgClApplication.Application.MainForm,
                                "Ha sido eliminado de la lista de usuarios, se cerrará el programa",
                                "Borrado de usuario", MessageBoxButtons.OK, MessageBoxIcon.Information);
                SgClApplication.Application.MainForm.Close();
            }

            return aData;
        }

        protected override object ExecuteLogin(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteLoginValidate(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteProperties(object aSource, object aData)
        {
            SgClUserModelManager lUserManager = (SgClUserModelManager)SgMainModel.MainModel.UserModelManager;

            SgUserModel lNewUserModel = (SgUserModel)aData;
            // The stored model is read before UpdateModel, so its role ID still holds the old
            // value for the comparison below.
            SgUserModel lOldUserModel = (SgUserModel)lUserManager.GetModelByID(lNewUserModel.ID);

            lUserManager.UpdateModel((DxModel)aData);

            // Rights are reapplied only for the current user and only when the role ID really
            // changed. For example, a change from role 3 to role 5 triggers it, while an unchanged
            // role or a different user does not.
            if (lNewUserModel.ID == SgClApplication.Application.CurrentUser.ID && lNewUserModel.UserRoleID != lOldUserModel.UserRoleID)
            {
                SgClApplication.Application.MainForm.ApplyUserRoleRights();
            }

            return aData;
        }

        protected override object ExecuteChangePassword(object aSource, object aData)
        {
            return null;
        }

        #endregion
    }
}
