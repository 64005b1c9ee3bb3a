/*
 * Routes the generic open request for a tree item to a more specific action, chosen by the runtime
 * type of the item. Each supported model type is tested in turn. For most of them the user's
 * permission for that kind of item is checked first. If it is granted, the action registered under
 * the matching name in the application's action controller runs with the same source and data, and
 * its result is returned. Null data, manager objects, folders with ID 0, unknown types and denied
 * permissions all return null, so a caller sees null when nothing was opened.
 */
using System;

using Minevan.Core.Data;
using Minevan.Core.Actions;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;

namespace Minevan.Rentalin.Client.Actions
{
    public class SgClTreeReportDefaultAction : SgAction
    {
        /// <summary>
        /// Registered under the Open action name. The specific target actions are looked up by name
        /// on each call.
        /// </summary>
        public SgClTreeReportDefaultAction() : base(SgActionName.Open) { }

        #region IDxAction Members

        /// <summary>
        /// Each type has its own test, and the first match returns. An object that matches several
        /// of the tested types therefore goes to the earliest one.
        /// </summary>
        public override object Execute(object aSource, object aData)
        {
            var form = Rentalin.Client.App.SgClApplication.Application.MainForm;
            // Target actions are resolved through this controller at call time. Their Execute
            // result is passed back unchanged.
            var dxController = Rentalin.Client.App.SgClApplication.Application.ActionController;

            if (aData == null) return null;

            // The manager object for a kind of model is never opened; only single models are
            // dispatched.
            if (aData is ISgDataMartModelManager) return null;
            if (aData is SgDataMartModel)
            {
                // The permission lookup casts a Permission enum member to int and uses it as an ID
                // in the main model's permission manager. The permission model found there is
                // passed to UserHasPermission. Every branch below repeats this pattern with its
                // own enum member.
                if (Managers.SgClUserRolePermissionManager.UserHasPermission((SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)Managers.SgClUserRolePermissionManager.Permission.DataMartProperties)))
                {
                    return dxController.GetActionByName(SgActionName.OpenDataMart).Execute(aSource, aData);
                }
                else
                {
                    return null;
                }
            }

            if (aData is ISgFolderModelManager) return null;
            if (aData is SgFolderModel)
            {
                SgFolderModel folder = (SgFolderModel)aData;
                // A folder with ID 0 opens nothing, whatever its type.
                if (folder.ID == 0) { return null; }

                // Only Directory folders need the folder-properties permission. Every other folder
                // type goes to OpenFolder without any check.
                if (folder.Type == SgFolderType.Directory)
                {
                    if (Managers.SgClUserRolePermissionManager.UserHasPermission((SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)Managers.SgClUserRolePermissionManager.Permission.ReportBookFolderProperties)))
                    {
                        return dxController.GetActionByName(SgActionName.OpenFolder).Execute(aSource, aData);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return dxController.GetActionByName(SgActionName.OpenFolder).Execute(aSource, aData);
                }
            }

            // Report books have no manager test in front of them. They need the report-book open
            // permission.
            if (aData is SgReportBookModel)
            {
                if (Managers.SgClUserRolePermissionManager.UserHasPermission((SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)Managers.SgClUserRolePermissionManager.Permission.ReportBookOpen)))
                {
                    return dxController.GetActionByName(SgActionName.OpenReportBook).Execute(aSource, aData);
                }
                else
                {
                    return null;
                }
            }

            if (aData is ISgJobModelManager) return null;
            if (aData is SgJobModel)
            {
                if (Managers.SgClUserRolePermissionManager.UserHasPermission((SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)Managers.SgClUserRolePermissionManager.Permission.DataMartJobProperties)))
                {
                    return dxController.GetActionByName(SgActionName.OpenModifyJob).Execute(aSource, aData);
                }
                else
                {
                    return null;
                }
            }

            if (aData is ISgUserModelManager) return null;
            if (aData is SgUserModel)
            {
                if (Managers.SgClUserRolePermissionManager.UserHasPermission((SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)Managers.SgClUserRolePermissionManager.Permission.AdministrationUserProperties)))
                {
                    return dxController.GetActionByName(SgActionName.ModifyUser).Execute(aSource, aData);
                }
                else
                {
                    return null;
                }
            }

            if (aData is ISgUserRoleModelManager) return null;
            if (aData is SgUserRoleModel)
            {
                if (Managers.SgClUserRolePermissionManager.UserHasPermission((SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)Managers.SgClUserRolePermissionManager.Permission.AdministrationRoleProperties)))
                {
                    return dxController.GetActionByName(SgActionName.OpenRole).Execute(aSource, aData);
                }
                else
                {
                    return null;
                }
            }

            // Tool project files are opened through the XML import/export action, guarded by their
            // own open permission.
            if (aData is SgToolProjectFileModel)
            {
                if (Managers.SgClUserRolePermissionManager.UserHasPermission((SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)Managers.SgClUserRolePermissionManager.Permission.ToolProjectFileOpen)))
                {
                    return dxController.GetActionByName(SgActionName.ImportExportXmlRepresentation).Execute(aSource, aData);
                }
                else
                {
                    return null;
                }
            }
            // Any type not tested above falls through to here.
            return null;
        }

        #endregion

    }
}
