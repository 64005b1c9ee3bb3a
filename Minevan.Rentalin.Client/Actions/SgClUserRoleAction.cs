/*
 * Client-side handlers for creating, editing and deleting user roles. Each handler shows a dialog
 * or confirmation, checks the input against the roles or users loaded in SgMainModel.MainModel,
 * and sends the change through CommunicationManager.ExecuteAction. Creating and editing run only
 * in the enterprise edition. Creating sends the role first, then builds one permission request per
 * checked item in six checked list boxes, using the role model parsed from the server response.
 * Editing updates the role, then compares every item in the same six lists with the existing
 * role-permission models, inserting newly checked items and deleting unchecked ones. Deleting is
 * refused while any non-obsolete user has the role.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Xml;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Managers;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Forms;


namespace Minevan.Rentalin.Client.Actions
{
	/// <summary>
    /// "User role" action class for the client side
	/// </summary>
    public class SgClUserRoleAction : SgUserRoleAction
	{
        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="aActionName"> Action name </param>
        public SgClUserRoleAction
        (
            SgActionName aActionName
        )
            : base(aActionName)
        {
        }

        /// <summary>
		/// Action for new user role
		/// </summary>
		/// <param name="aSource">
        ///	Object that raises the event
        ///	</param>
        /// <param name="aData">
        ///	Object that contains additional information about the event
		///	</param>
        /// <returns> null </returns>
        protected override object ExecuteNew
        (
            object aSource,
            object aData
        )
        {
            //if edition is not the enterprise edition, do nothing
            if (SgClApplication.Application.Edition != SgEdition.SgEnterprise)
            {
                // In any other edition the wizard never opens, so creating a role does nothing and
                // returns null.
                return null;
            }

            // ShowDialog blocks until the wizard closes, and the wizard's controls are read
            // afterwards to build the role and its permissions.
            SgClUserRoleWizardForm wizardForm = new SgClUserRoleWizardForm();
            wizardForm.ShowDialog();

            // If the wizard is cancelled, the method returns before any request is sent, so
            // nothing is created.
            if (wizardForm.OkPressed == false)
            {
                return null;
            }

            SgUserRoleModel userRoleModel = new SgUserRoleModel(0);
            
            DateTime date = DateTime.Now;

            // Name and description are trimmed, so " Admin " is stored as "Admin", and the
            // duplicate check below compares the trimmed name.
            userRoleModel.Name = wizardForm.WizardControl.ParametersPage.NameTextBox.Text.Trim();
            userRoleModel.Description = wizardForm.WizardControl.ParametersPage.DescriptionTextArea.Text.Trim();

            // All four timestamps come from the single DateTime captured above, so the creation
            // and last-change values of a new role are identical.
            userRoleModel.CreationDate = SgDateTimeTools.ToIntDate(date);
            userRoleModel.CreationTime = SgDateTimeTools.ToIntTime(date);
            userRoleModel.LastChangeDate = SgDateTimeTools.ToIntDate(date);
            userRoleModel.LastChangeTime = SgDateTimeTools.ToIntTime(date);
            userRoleModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;

            // String.Equals compares ordinally and case-sensitively, so "Admin" and "admin" do not
            // clash. The check only sees roles already loaded in the client's model manager.
            foreach (SgUserRoleModel aUserRoleModel in SgMainModel.MainModel.UserRoleModelManager.GetModels())
            {
                if (aUserRoleModel.Name.Equals(userRoleModel.Name))
                {
                    // On a duplicate name the message is shown and the method returns before
                    // contacting the server, so neither the role nor any permission is created.
                    MessageBox.Show("No se puede crear el rol de usuario con el nombre de " + userRoleModel.Name + ". Ya existe un rol de usuario\ncon el mismo nombre", "Erro al crear rol de usuario", MessageBoxButtons.OK);
                    return null;
                }
            }

            // The role is sent before any permission because every permission row needs the role's
            // ID. That ID is taken from the response, not from the locally built model.
            XmlDocument responseDoc = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.SG_NEW_USER_ROLE, userRoleModel, true);
            // The response's document element is parsed into a new model.
            // InsertUserRolePermissions reads its ID for each permission row it creates.
            SgUserRoleModel userRoleModelComplete = new SgUserRoleModel(responseDoc.DocumentElement, null);
            
            // Each of the six lists is paired with its group constant, and the group ID stored on
            // every row comes from that constant. UpdateUserRolePermissions instead takes it from
            // each permission model.
            DxCheckedListBox reportCheckedListBox = wizardForm.WizardControl.RolePermissionPage.ReportsCheckedListBox;
            InsertUserRolePermissions(SgClUserRolePermissionManager.PERMISSION_GROUP_REPORTS, reportCheckedListBox, userRoleModelComplete);

            DxCheckedListBox repositoriesCheckedListBox = wizardForm.WizardControl.RolePermissionPage.RepositoriesCheckedListBox;
            InsertUserRolePermissions(SgClUserRolePermissionManager.PERMISSION_GROUP_REPOSITORIES, repositoriesCheckedListBox, userRoleModelComplete);

            DxCheckedListBox toolsCheckedListBox = wizardForm.WizardControl.RolePermissionPage.ToolsCheckedListBox;
            InsertUserRolePermissions(SgClUserRolePermissionManager.PERMISSION_GROUP_TOOLS, toolsCheckedListBox, userRoleModelComplete);

            DxCheckedListBox administrationCheckedListBox = wizardForm.WizardControl.RolePermissionPage.AdministrationCheckedListBox;
            InsertUserRolePermissions(SgClUserRolePermissionManager.PERMISSION_GROUP_ADMINISTRATION, administrationCheckedListBox, userRoleModelComplete);

            DxCheckedListBox dataSourcesCheckedListBox = wizardForm.WizardControl.RolePermissionPage.DataSourceCheckedListBox;
            InsertUserRolePermissions(SgClUserRolePermissionManager.PERMISSION_GROUP_DATA_SOURCE, dataSourcesCheckedListBox, userRoleModelComplete);

            DxCheckedListBox dataMartsCheckedListBox = wizardForm.WizardControl.RolePermissionPage.DataMartsCheckedListBox;
            InsertUserRolePermissions(SgClUserRolePermissionManager.PERMISSION_GROUP_DATAMARTS, dataMartsCheckedListBox, userRoleModelComplete);

            // Returns null even after a successful creation, whereas ExecuteProperties returns the
            // updated role model.
            return null;
        }

        /// <summary>
        /// Inserts the checked permissions of the list for the user role.
        /// </summary>
        protected void InsertUserRolePermissions(int aUserRoleGroupID, DxCheckedListBox aPermissionCheckedListBox, SgUserRoleModel aUserRoleModel)
        {
            // Only checked items are visited, so an empty or fully unchecked list sends no
            // request. For example, three checked items out of eight produce three
            // SG_NEW_USER_ROLE_PERMISSION requests.
            int aCount = aPermissionCheckedListBox.CheckedItems.Count;
            SgPermissionModel aPermissionModel;
            SgUserRolePermissionModel aUserRolePermissionModel;

            // One timestamp is shared by every row created in this call.
            DateTime date = DateTime.Now;

            for(int i = 0; i < aCount; i++)
            {
                // The cast requires every checked item to be an SgPermissionModel; any other item
                // type throws InvalidCastException and stops the loop.
                aPermissionModel = (SgPermissionModel)aPermissionCheckedListBox.CheckedItems[i];

                aUserRolePermissionModel = new SgUserRolePermissionModel(0);
                aUserRolePermissionModel.UserRoleId = aUserRoleModel.ID;
                aUserRolePermissionModel.UserRolePermissionGroupId = aUserRoleGroupID;
                aUserRolePermissionModel.PermissionId = aPermissionModel.ID;
                aUserRolePermissionModel.Name = aPermissionModel.Name;
                aUserRolePermissionModel.Description = aPermissionModel.Description;

                aUserRolePermissionModel.CreationDate = SgDateTimeTools.ToIntDate(date);
                aUserRolePermissionModel.CreationTime = SgDateTimeTools.ToIntTime(date);
                aUserRolePermissionModel.LastChangeDate = SgDateTimeTools.ToIntDate(date);
                aUserRolePermissionModel.LastChangeTime = SgDateTimeTools.ToIntTime(date);
                aUserRolePermissionModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;

                // Every created row gets Allowed set to 1. Unchecked permissions get no row at
                // all.
                aUserRolePermissionModel.Allowed = 1;

                // One request is sent per permission and the response is ignored. If a request
                // throws, the rows already sent remain and the rest of this list and the later
                // lists are skipped.
                SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.SG_NEW_USER_ROLE_PERMISSION, aUserRolePermissionModel, true);
            }
        }

        /// <summary>
        /// Action for delete user role
        /// </summary>
        /// <param name="aSource">
        ///	Object that raises the event
        ///	</param>
        /// <param name="aData">
        ///	Object that contains additional information about the event
        ///	</param>
        /// <returns> null </returns>
        protected override object ExecuteDelete
        (
            object aSource,
            object aData
        )
        {
            // aData must be the selected SgUserRoleModel, or the cast throws. Unlike creating and
            // editing, deleting has no edition check.
            SgUserRoleModel userRoleModel = (SgUserRoleModel)aData;

            // Stays true only if no active user holds the role, and decides whether the deletion
            // goes ahead.
            bool validToDelete = true;
            IList users = SgMainModel.MainModel.UserModelManager.GetModels();
            ArrayList usersHaveRole = new ArrayList();

            // The loop checks every user instead of stopping at the first match, so the message
            // can name everyone who holds the role.
            foreach (SgUserModel userModel in users)
            {
                // Users in the obsolete state are ignored, so a role held only by obsolete users
                // can still be deleted.
                if (userModel.UserRoleID == userRoleModel.ID && !userModel.UserState.Equals(SgUserState.SG_USER_STATE_OBSOLETE))
                {
                    usersHaveRole.Add(userModel.Name);
                    validToDelete = false;
                }
            }

            if(!validToDelete)
            {
                // Builds one tab-indented line per user. For example, users A and B give
                // "\tA\n\tB\n", which is appended to the message.
                string users2 = "";
                foreach(string s in usersHaveRole)
                    users2 += "\t" + s + "\n";

                MessageBox.Show(SgClApplication.Application.MainForm, "El rol no puede ser borrado porque al menos un usuario tiene asignado ese rol.\nAsegúrese que ningún usuario tiene el rol antes de eliminarlo.\nLos siguientes usuarios tienen este rol asignado:\n" + users2, "El rol no puede ser eliminado", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }

            // Confirmation is asked only after the user check passes, so a blocked deletion never
            // shows this question.
            DialogResult result = MessageBox.Show(
                SgClApplication.Application.MainForm,
                "¿Está seguro de que desea eliminar el rol seleccionado?",
                "Pregunta",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            // Any answer other than Yes, including closing the box, cancels without a request.
            if (result != DialogResult.Yes)
            {
                return null;
            }

            // The response is ignored and the method returns null whether or not the server
            // deleted the role.
            SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.SG_DELETE_USER_ROLE, userRoleModel, true);
            
            return null;
            
        }

        /// <summary>
        /// Action for User role properties
        /// </summary>
        /// <param name="aSource">
        ///	Object that raises the event
        ///	</param>
        /// <param name="aData">
        ///	Object that contains additional information about the event
        ///	</param>
        /// <returns> null </returns>
        protected override object ExecuteProperties
        (
            object aSource,
            object aData
        )
        {
            //if edition is not the enterprise edition, do nothing
            if (SgClApplication.Application.Edition != SgEdition.SgEnterprise)
            {
                // In any other edition the properties dialog never opens, so editing does nothing.
                return null;
            }

            // The dialog is filled from the selected role, which is also the source of the ID and
            // creation fields copied below.
            SgClUserRolePropertiesForm propertiesForm = new SgClUserRolePropertiesForm((SgUserRoleModel)aData);
            propertiesForm.ShowDialog();

            // A cancelled dialog returns before the role or its permissions are touched.
            if (propertiesForm.OkPressed == false)
            {
                return null;
            }

            // A fresh model is built instead of changing aData. It keeps the original ID and
            // creation fields, refreshes the last-change fields, and sets Level to 0.
            SgUserRoleModel userRoleModel = new SgUserRoleModel(0);
            DateTime date = DateTime.Now;

            userRoleModel.ID = ((SgUserRoleModel)aData).ID;
            // Unlike ExecuteNew, the name and description are used as the page returns them,
            // without trimming here.
            userRoleModel.Name = propertiesForm.GeneralTabPage.Name;
            userRoleModel.Description = propertiesForm.GeneralTabPage.Description;
            userRoleModel.CreationDate = ((SgUserRoleModel)aData).CreationDate;
            userRoleModel.CreationTime = ((SgUserRoleModel)aData).CreationTime;
            userRoleModel.LastChangeDate = SgDateTimeTools.ToIntDate(date);
            userRoleModel.LastChangeTime = SgDateTimeTools.ToIntTime(date);
            userRoleModel.CreationUserID = ((SgUserRoleModel)aData).CreationUserID;
            userRoleModel.Level = 0;

            foreach (SgUserRoleModel aUserRoleModel in SgMainModel.MainModel.UserRoleModelManager.GetModels())
            {
                // The role's own ID is excluded, so saving without renaming is not a conflict. The
                // comparison is case-sensitive.
                if (aUserRoleModel.Name.Equals(userRoleModel.Name) && aUserRoleModel.ID != userRoleModel.ID)
                {
                    MessageBox.Show("No se puede cambiar el nombre a " + userRoleModel.Name + ". Ya existe un rol de usuario\ncon el mismo nombre. Especifique otro nombre de rol de usuario", "Error al cambiar el nombre de rol de usuario", MessageBoxButtons.OK);
                    return null;
                }
            }

            // The role update is sent before the permissions. The server's response replaces the
            // local model and becomes the return value.
            XmlDocument responseDoc = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.SG_UPDATE_USER_ROLE, userRoleModel, true);
            userRoleModel = new SgUserRoleModel(responseDoc.DocumentElement, null);
            
            // Permission changes are keyed on the original aData model, so lookups use the role's
            // existing ID. Each group is handled on its own, so the order of the six calls does
            // not matter.
            DxCheckedListBox reportCheckedListBox = propertiesForm.UserRolePermissionsTabPage.PermissionsPage.ReportsCheckedListBox;
            UpdateUserRolePermissions((SgUserRoleModel)aData, reportCheckedListBox, SgClUserRolePermissionManager.PERMISSION_GROUP_REPORTS);

            DxCheckedListBox dataSourcesCheckedListBox = propertiesForm.UserRolePermissionsTabPage.PermissionsPage.DataSourceCheckedListBox;
            UpdateUserRolePermissions((SgUserRoleModel)aData, dataSourcesCheckedListBox, SgClUserRolePermissionManager.PERMISSION_GROUP_DATA_SOURCE);

            DxCheckedListBox toolsCheckedListBox = propertiesForm.UserRolePermissionsTabPage.PermissionsPage.ToolsCheckedListBox;
            UpdateUserRolePermissions((SgUserRoleModel)aData, toolsCheckedListBox, SgClUserRolePermissionManager.PERMISSION_GROUP_TOOLS);

            DxCheckedListBox administrationCheckedListBox = propertiesForm.UserRolePermissionsTabPage.PermissionsPage.AdministrationCheckedListBox;
            UpdateUserRolePermissions((SgUserRoleModel)aData, administrationCheckedListBox, SgClUserRolePermissionManager.PERMISSION_GROUP_ADMINISTRATION);

            DxCheckedListBox repositoriesCheckedListBox = propertiesForm.UserRolePermissionsTabPage.PermissionsPage.RepositoriesCheckedListBox;
            UpdateUserRolePermissions((SgUserRoleModel)aData, repositoriesCheckedListBox, SgClUserRolePermissionManager.PERMISSION_GROUP_REPOSITORIES);

            DxCheckedListBox dataMartsCheckedListBox = propertiesForm.UserRolePermissionsTabPage.PermissionsPage.DataMartsCheckedListBox;
            UpdateUserRolePermissions((SgUserRoleModel)aData, dataMartsCheckedListBox, SgClUserRolePermissionManager.PERMISSION_GROUP_DATAMARTS);

            // Unlike ExecuteNew, returns the role model parsed from the server response.
            return userRoleModel;
        }

        /// <summary>
        /// Method that updates the user role permissions.
        /// </summary>
        protected void UpdateUserRolePermissions(SgUserRoleModel aUserRoleModel, DxCheckedListBox aPermissionCheckedListBox, int aPermissionGroup)
        {
            SgPermissionModel aPermissionModel;
            SgUserRolePermissionModel aUserRolePermissionModel;

            // One timestamp is shared by every row touched in this call. Unlike the insert path,
            // every item is visited whether checked or not, so unchecking an item can remove its
            // row.
            DateTime date = DateTime.Now;

            // For each permission..
            for(int i = 0; i < aPermissionCheckedListBox.Items.Count; i++)
            {
                // Obtenemos el modelo del permiso
                aPermissionModel = (SgPermissionModel)aPermissionCheckedListBox.Items[i];

                // Intentamos obtener su modelo de permiso de rol de usuario
                aUserRolePermissionModel = SgMainModel.MainModel.UserRolePermissionModelManager.GetUserRolePermissionModelForRoleIDAndPermissionID(aUserRoleModel.ID, aPermissionModel.ID);

                // If it is not inserted, insert it
                if (aUserRolePermissionModel == null)
                {
                    // Prepares a row for a permission that has none yet. The group ID comes from
                    // the permission model itself; this method never reads its aPermissionGroup
                    // parameter.
                    aUserRolePermissionModel = new SgUserRolePermissionModel(0);
                    aUserRolePermissionModel.PermissionId = aPermissionModel.ID;
                    aUserRolePermissionModel.UserRoleId = aUserRoleModel.ID;
                    aUserRolePermissionModel.UserRolePermissionGroupId = aPermissionModel.UserRolePermissionGroupId;
                    aUserRolePermissionModel.Name = aPermissionModel.Name;
                    aUserRolePermissionModel.Description = aPermissionModel.Description;

                    aUserRolePermissionModel.CreationDate = SgDateTimeTools.ToIntDate(date);
                    aUserRolePermissionModel.CreationTime = SgDateTimeTools.ToIntTime(date);
                    aUserRolePermissionModel.LastChangeDate = SgDateTimeTools.ToIntDate(date);
                    aUserRolePermissionModel.LastChangeTime = SgDateTimeTools.ToIntTime(date);
                    aUserRolePermissionModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;

                    // Allowed is set to 1 just as in InsertUserRolePermissions. The model is sent
                    // only if the item turns out to be checked.
                    aUserRolePermissionModel.Allowed = 1;
                }
                // If it is inserted, update it
                else
                {
                    // For an existing row only the last-change fields change. They reach the
                    // server only if that row is deleted below, because a checked item that
                    // already has a row sends no request.
                    aUserRolePermissionModel.LastChangeDate = SgDateTimeTools.ToIntDate(date);
                    aUserRolePermissionModel.LastChangeTime = SgDateTimeTools.ToIntTime(date);
                }

                // Repeats the lookup above with the same role and permission IDs to decide the
                // request. A checked item with no row is inserted, and an unchecked item with a
                // row is deleted. A checked item with a row, or an unchecked item with none, sends
                // nothing.
                SgUserRolePermissionModel old = SgMainModel.MainModel.UserRolePermissionModelManager.GetUserRolePermissionModelForRoleIDAndPermissionID(aUserRolePermissionModel.UserRoleId, aPermissionModel.ID);
                
                //if permission is checked, and it is not inserted, insert
                if (aPermissionCheckedListBox.ItemIsChecked(aPermissionModel))
                {
                    if (old == null)
                    {
                        // Inserts the model prepared above, with Allowed set to 1, for a newly
                        // checked permission.
                        SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.SG_NEW_USER_ROLE_PERMISSION, aUserRolePermissionModel, true);
                    }
                }
                else
                {
                    // If it is not checked and it is inserted, then delete from database
                    if (old != null)
                    {
                        // Deletes the existing row using the model returned by the manager, which
                        // now carries the refreshed last-change values.
                        SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.SG_DELETE_USER_ROLE_PERMISSION, aUserRolePermissionModel, true);
                    }
                }
            }
        }

	}

}
