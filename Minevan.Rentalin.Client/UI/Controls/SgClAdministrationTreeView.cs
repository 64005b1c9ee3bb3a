/*
 * Shows an administration tree with a root node and two folders, one for users and one for roles,
 * built from the main model's user and role managers. Each node's Tag holds what it stands for:
 * null on the root, the manager on each folder, and the model on each leaf. GetContextMenu and the
 * update handlers read those Tags. Populate must run first: it fills the tree, then subscribes to
 * the managers' add, edit and remove events so later changes touch single nodes. Context menus are
 * built on demand, each item carrying a permission check, and ApplyUserRoleRights drops the cached
 * menus so they are rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.App;
using System.Windows.Forms;
using Minevan.Rentalin.Client.UI.Controls.Permissions;
using Minevan.Rentalin.Client.Managers;
using Crownwood.Magic.Menus;

namespace Minevan.Rentalin.Client.UI.Controls
{
    public class SgClAdministrationTreeView : SgClTreeView
    {
        /// <summary>
        /// The two folder nodes are kept in fields so the event handlers can add new users and
        /// roles under the right folder without searching the tree.
        /// </summary>
        protected DxTreeNode mAdministrationTreeNode;
        protected DxTreeNode mUserTreeNode;
        protected DxTreeNode mUserRoleTreeNode;
        /// <summary>
        /// A null menu field means the menu is built on next access. Only the two manager menus are
        /// reused between accesses; the two per-item menus are rebuilt every time.
        /// </summary>
        protected DxContextMenu mUserModelManagerContextMenu;
        protected DxContextMenu mUserModelContextMenu;
        protected DxContextMenu mUserRoleModelManagerContextMenu;
        protected DxContextMenu mUserRoleModelContextMenu;

        public SgClAdministrationTreeView(DxForm aContainerForm)
            : base(aContainerForm)
        {
            // The action is looked up by name in the application-wide action controller, so that
            // controller must exist before any tree view is created.
            Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.SHOW_TREE_VIEW_MENU);

            mUserModelManagerContextMenu = null;
            mUserModelContextMenu = null;
            mUserRoleModelManagerContextMenu = null;
            mUserRoleModelContextMenu = null;

            // Images are loaded before any node is created, since every node refers to its image
            // by position in this list.
            PopulateImageList();
        }

        /// <summary>
        /// The order of the Add calls fixes the indexes used by the nodes: 0 closed folder, 1 open
        /// folder, 2 administration, 3 user folder, 4 user, 5 role folder, 6 role, 7 the last
        /// image. Inserting an image before User16 would make index 4 show the new image instead of
        /// the user icon.
        /// </summary>
        protected void PopulateImageList()
        {
            ImageList = new ImageList();
            ImageList.Images.Add(mContainerForm.ResourceManager.GetImage("ClosedFolder16"));
            ImageList.Images.Add(mContainerForm.ResourceManager.GetImage("OpenFolder16"));
            ImageList.Images.Add(mContainerForm.ResourceManager.GetImage("Administration16"));
            ImageList.Images.Add(mContainerForm.ResourceManager.GetImage("UserFolder16"));
            ImageList.Images.Add(mContainerForm.ResourceManager.GetImage("User16"));
            ImageList.Images.Add(mContainerForm.ResourceManager.GetImage("UserRoleFolder16"));
            ImageList.Images.Add(mContainerForm.ResourceManager.GetImage("UserRole16"));
            ImageList.Images.Add(mContainerForm.ResourceManager.GetImage("Rentalin16"));
        }

        /// <summary>
        /// Builds the whole tree once from the current main model, then attaches handlers so later
        /// adds, edits and removals in either manager update single nodes instead of rebuilding.
        /// </summary>
        public override void Populate()
        {
            PopulateAdministration(SgMainModel.MainModel);
            SgMainModel.MainModel.UserModelManager.ModelAdded += new DxModelUpdateEventHandler(ProcessUserModelAdded);
            SgMainModel.MainModel.UserModelManager.ModelRemoved += new DxModelUpdateEventHandler(ProcessUserModelRemoved);
            SgMainModel.MainModel.UserModelManager.ModelEdited += new DxModelUpdateEventHandler(ProcessUserModelEdited);
            SgMainModel.MainModel.UserRoleModelManager.ModelAdded += new DxModelUpdateEventHandler(ProcessUserRoleModelAdded);
            SgMainModel.MainModel.UserRoleModelManager.ModelEdited += new DxModelUpdateEventHandler(ProcessUserRoleModelEdited);
            SgMainModel.MainModel.UserRoleModelManager.ModelRemoved += new DxModelUpdateEventHandler(ProcessUserRoleModelRemoved);
        }

        /// <summary>
        /// The root gets a null Tag, so GetContextMenu offers no menu on it. Each folder gets its
        /// manager as Tag, which selects the menu with the "Nuevo" item.
        /// </summary>
        protected void PopulateAdministration(SgMainModel aModel)
        {
            mAdministrationTreeNode = new DxTreeNode(ContainerForm, "Administración");
            this.mAdministrationTreeNode.Tag = null;
            this.mAdministrationTreeNode.ImageIndex = 2;
            this.mAdministrationTreeNode.SelectedImageIndex = 2;
            this.Nodes.Add(this.mAdministrationTreeNode);

            mUserTreeNode = new DxTreeNode(ContainerForm, "Usuarios");
            this.mUserTreeNode.Tag = aModel.UserModelManager;
            this.mUserTreeNode.ImageIndex = 3;
            this.mUserTreeNode.SelectedImageIndex = 3;
            this.mAdministrationTreeNode.Nodes.Add(this.mUserTreeNode);
            PopulateUsers(mUserTreeNode, aModel);

            mUserRoleTreeNode = new DxTreeNode(ContainerForm, "Roles");
            this.mUserRoleTreeNode.Tag = aModel.UserRoleModelManager;
            this.mUserRoleTreeNode.ImageIndex = 5;
            this.mUserRoleTreeNode.SelectedImageIndex = 5;
            this.mAdministrationTreeNode.Nodes.Add(this.mUserRoleTreeNode);
            PopulateRoles(mUserRoleTreeNode, aModel);

            // Expanded only after both folders are filled, so the whole tree is open when first
            // shown.
            this.mAdministrationTreeNode.ExpandAll();
        }

        /// <summary>
        /// Adds one leaf per user, in the order the manager returns them. A node is built for users
        /// in the REMOVED state but never added, so they stay hidden. An empty list leaves the
        /// folder empty. These labels come from ToString, while nodes added later by events use
        /// Name.
        /// </summary>
        protected void PopulateUsers(TreeNode aNode, SgMainModel aMainModel)
        {
            ISgUserModelManager lUserModelManager = (ISgUserModelManager)aMainModel.UserModelManager;
            IList lUserModels = lUserModelManager.GetModels();
            int lUserModelCount = lUserModels.Count;
            SgUserModel lUserModel;
            DxTreeNode lNode;
            for (int i = 0; i < lUserModelCount; i++)
            {
                lUserModel = (SgUserModel)lUserModels[i];
                lNode = new DxTreeNode(this.ContainerForm, lUserModel.ToString());
                lNode.ImageIndex = 4;
                lNode.SelectedImageIndex = 4;
                lNode.Tag = lUserModel;

                if (lUserModel.UserState != SgUserState.REMOVED)
                {
                    this.AddTreeNode(aNode, lNode);
                }
            }

        }

        /// <summary>
        /// Unlike PopulateUsers, this shows every role the manager returns, with no state filter.
        /// </summary>
        protected void PopulateRoles(TreeNode aNode, SgMainModel aMainModel)
        {
            ISgUserRoleModelManager lRoleModelManager = (ISgUserRoleModelManager)aMainModel.UserRoleModelManager;
            IList lRoleModels = lRoleModelManager.GetModels();

            int lUserRoleModelCount = lRoleModels.Count;
            SgUserRoleModel lUserRoleModel;
            DxTreeNode lNode;
            for (int i = 0; i < lUserRoleModelCount; i++)
            {
                lUserRoleModel = (SgUserRoleModel)lRoleModels[i];
                lNode = new DxTreeNode(this.ContainerForm, lUserRoleModel.ToString());
                lNode.ImageIndex = 6;
                lNode.SelectedImageIndex = 6;
                lNode.Tag = lUserRoleModel;

                this.AddTreeNode(aNode, lNode);
            }
        }

        /// <summary>
        /// Used by the add handler. It sets the same image index and model Tag as PopulateUsers, so
        /// GetContextMenu and GetNodeByTag treat both kinds of node alike.
        /// </summary>
        protected TreeNode CreateUserTreeNode(SgUserModel aModel)
        {
            DxTreeNode lNode = new DxTreeNode(this.ContainerForm, aModel.Name);
            lNode.ImageIndex = 4;
            lNode.SelectedImageIndex = 4;
            lNode.Tag = aModel;

            return lNode;
        }

        protected TreeNode CreateRoleTreeNode(SgUserRoleModel aModel)
        {
            DxTreeNode lNode = new DxTreeNode(this.ContainerForm, aModel.Name);
            lNode.ImageIndex = 6;
            lNode.SelectedImageIndex = 6;
            lNode.Tag = aModel;

            return lNode;
        }
        #region Menus
        /// <summary>
        /// Chooses a menu from the type of the selected node's Tag. No selection, a null Tag (the
        /// root) or any other Tag type gives no menu. For example, with the users folder selected
        /// the Tag is the user manager, so the cached menu with "Nuevo" is returned.
        /// </summary>
        protected override DxContextMenu GetContextMenu()
        {
            if (this.SelectedNode == null)
            {
                return null;
            }

            object lObject = this.SelectedNode.Tag;

            if (lObject == null)
            {
                return null;
            }

            if (lObject is ISgUserModelManager)
            {
                return this.UserModelManagerContextMenu;
            }

            if (lObject is SgUserModel)
            {
                return this.UserModelContextMenu;
            }

            if (lObject is ISgUserRoleModelManager)
            {
                return this.UserRoleModelManagerContextMenu;
            }

            if (lObject is SgUserRoleModel)
            {
                return this.UserRoleModelContextMenu;
            }

            return null;
        } 



        /// <summary>
        /// Built once, then reused until ApplyUserRoleRights clears it. The item's Tag and its
        /// permission result are fixed when the menu is built, from the node selected at that
        /// moment.
        /// </summary>
        public DxContextMenu UserModelManagerContextMenu
        {
            get
            {
                if (mUserModelManagerContextMenu == null)
                {
                    mUserModelManagerContextMenu = new DxContextMenu(this.mContainerForm);

                    SgClPMenuItem lItem = new SgClPMenuItem(this.mContainerForm);
                    lItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.SHOW_USER_NEW_DIALOG);
                    lItem.Text = "Nuevo";
                    lItem.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.AdministrationUserNew);
                    lItem.VerifyPermission();
                    lItem.Tag = this.SelectedNode.Tag;

                    this.mUserModelManagerContextMenu.MenuItems.Add(lItem);   
                }

                return mUserModelManagerContextMenu;
            }
        }

        /// <summary>
        /// Rebuilt on every access, so both items always carry the user selected now and their
        /// permissions are checked again. A node must be selected, since its Tag is read directly.
        /// </summary>
        public DxContextMenu UserModelContextMenu
        {
            get
            {
                mUserModelContextMenu = new DxContextMenu(this.mContainerForm);

                SgClPMenuItem lItem = new SgClPMenuItem(this.mContainerForm);
                lItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.REMOVE_USER_MODEL);
                lItem.Text = "Eliminar";
                lItem.Tag = this.SelectedNode.Tag;
                lItem.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.AdministrationUserDelete);
                lItem.VerifyPermission();
                this.mUserModelContextMenu.MenuItems.Add(lItem);

                mUserModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(this.mContainerForm));

                lItem = new SgClPMenuItem(this.mContainerForm);
                lItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.SHOW_USER_EDIT_DIALOG);
                lItem.Text = "Propiedades";
                lItem.Tag = this.SelectedNode.Tag;
                lItem.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.AdministrationUserProperties);
                lItem.VerifyPermission();
                this.mUserModelContextMenu.MenuItems.Add(lItem);
                
                return mUserModelContextMenu;
            }
        }

        /// <summary>
        /// Cached the same way as the user manager menu, but its single item gets no Tag.
        /// </summary>
        public DxContextMenu UserRoleModelManagerContextMenu
        {
            get
            {
                if (mUserRoleModelManagerContextMenu == null)
                {
                    mUserRoleModelManagerContextMenu = new DxContextMenu(this.mContainerForm);

                    SgClPMenuItem lItem = new SgClPMenuItem(this.mContainerForm);
                    lItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.SHOW_USER_ROLE_NEW_DIALOG);
                    lItem.Text = "Nuevo";
                    lItem.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.AdministrationRoleNew);
                    lItem.VerifyPermission();
                    this.mUserRoleModelManagerContextMenu.MenuItems.Add(lItem);
                }

                return mUserRoleModelManagerContextMenu;
            }
        }

        /// <summary>
        /// Rebuilt on every access like the user menu, so the delete and properties items always
        /// target the role selected now.
        /// </summary>
        public DxContextMenu UserRoleModelContextMenu
        {
            get
            {
                mUserRoleModelContextMenu = new DxContextMenu(this.mContainerForm);

                SgClPMenuItem lItem = new SgClPMenuItem(this.mContainerForm);
                lItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.REMOVE_USER_ROLE_MODEL);
                lItem.Text = "Eliminar";
                lItem.Tag = this.SelectedNode.Tag;
                lItem.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.AdministrationRoleDelete);
                lItem.VerifyPermission();
                this.mUserRoleModelContextMenu.MenuItems.Add(lItem);

                mUserRoleModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(this.mContainerForm));

                lItem = new SgClPMenuItem(this.mContainerForm);
                lItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.SHOW_USER_ROLE_EDIT_DIALOG);
                lItem.Text = "Propiedades";
                lItem.Tag = this.SelectedNode.Tag;
                lItem.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.AdministrationRoleProperties);
                lItem.VerifyPermission();
                this.mUserRoleModelContextMenu.MenuItems.Add(lItem);
                
                return mUserRoleModelContextMenu;
            }
        }
        #endregion
        #region ModelUpdate responses
        /// <summary>
        /// Appends a node for the new user under the users folder, which relies on Populate having
        /// set mUserTreeNode.
        /// </summary>
        protected void ProcessUserModelAdded(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgUserModel lUserModel = (SgUserModel)aEvent.Model;
            this.AddTreeNode(mUserTreeNode, CreateUserTreeNode(lUserModel));
        }

        /// <summary>
        /// Finds the node whose Tag matches the removed model and takes it out of the tree.
        /// </summary>
        protected void ProcessUserModelRemoved(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgUserModel lUserModel = (SgUserModel)aEvent.Model;
            DxTreeNode lNode = (DxTreeNode)this.GetNodeByTag(lUserModel);
            this.RemoveTreeNode(lNode);
        }

        /// <summary>
        /// An edit that marks the user REMOVED is handled as a removal, matching the filter in
        /// PopulateUsers. Otherwise the label is refreshed from Name, and the Tag is replaced with
        /// the event's model instance so later lookups and menus use it.
        /// </summary>
        protected void ProcessUserModelEdited(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgUserModel lUserModel = (SgUserModel)aEvent.Model;
            DxTreeNode lNode;

            if (lUserModel.UserState == SgUserState.REMOVED)
            {
                lNode = (DxTreeNode)this.GetNodeByTag(lUserModel);
                this.RemoveTreeNode(lNode);
                return;
            }

            lNode = (DxTreeNode)this.GetNodeByTag(lUserModel);
            lNode.Text = lUserModel.Name;
            lNode.Tag = lUserModel;
        }

        private void ProcessUserRoleModelAdded(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgUserRoleModel lUserRoleModel = (SgUserRoleModel)aEvent.Model;
            this.AddTreeNode(mUserRoleTreeNode, CreateRoleTreeNode(lUserRoleModel));
        }

        /// <summary>
        /// Roles have no removed state here, so an edit only relabels the node and retags it.
        /// </summary>
        private void ProcessUserRoleModelEdited(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgUserRoleModel lUserRoleModel = (SgUserRoleModel)aEvent.Model;
            DxTreeNode lNode = (DxTreeNode)this.GetNodeByTag(lUserRoleModel);
            lNode.Text = lUserRoleModel.Name;
            lNode.Tag = lUserRoleModel;
        }

        private void ProcessUserRoleModelRemoved(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgUserRoleModel lUserRoleModel = (SgUserRoleModel)aEvent.Model;
            DxTreeNode lNode = (DxTreeNode)this.GetNodeByTag(lUserRoleModel);
            this.RemoveTreeNode(lNode);
        }
        #endregion

        /// <summary>
        /// Clearing the caches makes each menu getter rebuild its items on next access, which runs
        /// VerifyPermission again against the current rights.
        /// </summary>
        public void ApplyUserRoleRights()
        {
            mUserModelManagerContextMenu = null;
            mUserModelContextMenu = null;
            mUserRoleModelManagerContextMenu = null;
            mUserRoleModelContextMenu = null;
        }


    }
}
