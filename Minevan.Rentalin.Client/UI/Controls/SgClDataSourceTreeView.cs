/*
 * Shows data sources as a tree. A root node is tagged with the data source manager, data-source
 * folders nest under it, and each folder lists its sources; any source whose CubeID is not zero is
 * left out. Populate builds the tree from the main model and then subscribes to the folder and
 * data source managers, so adds, removals and edits change single nodes. Nodes are found again by
 * their Tag, so the handlers keep Tag pointing at a model. A right-click picks a context menu by
 * the type of the selected node's Tag, and each menu is rebuilt with permission checks whenever it
 * is requested.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Actions;
using Minevan.Rentalin.Client.UI.Controls.Permissions;
using Minevan.Rentalin.Client.Managers;

namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClDataSourceTreeView : SgClTreeView
	{
		protected DxTreeNode mDataSourceTreeNode;
		protected DxContextMenu mFolderModelContextMenu;
		protected DxContextMenu mDataSourceModelContextMenu;
		protected DxContextMenu mDataSourceModelManagerContextMenu;

		public SgClDataSourceTreeView(DxForm aContainerForm) : base(aContainerForm)
		{
			Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ShowDataSourceTreeNodeContextMenu);
			mDataSourceModelManagerContextMenu = null;
			mFolderModelContextMenu = null;
			mDataSourceModelContextMenu = null;
			PopulateImageList();
		}

		/// <summary>
		/// Nodes refer to images by position, so the add order fixes the indices: 0 closed folder,
		/// 1 open folder, 2 data source, 4 root.
		/// </summary>
		protected void PopulateImageList()
		{
			ImageList = new ImageList();
			ImageList.ColorDepth = ColorDepth.Depth32Bit;
			ImageList.Images.Add(mContainerForm.ResourceManager.GetImage("ClosedFolder16"));
			ImageList.Images.Add(mContainerForm.ResourceManager.GetImage("OpenFolder16"));
			ImageList.Images.Add(mContainerForm.ResourceManager.GetImage("DataSource16"));
			ImageList.Images.Add(mContainerForm.ResourceManager.GetImage("Rentalin16"));
			ImageList.Images.Add(mContainerForm.ResourceManager.GetImage("DataSourceRoot16"));
		}

		public override  void Populate()
		{
			PopulateFolders(SgMainModel.MainModel);
			// The handlers are hooked after the initial build, so later changes to the managers
			// are mirrored node by node.
			SgMainModel.MainModel.FolderModelManager.ModelAdded += ProcessFolderModelAdded;
			SgMainModel.MainModel.FolderModelManager.ModelRemoved += ProcessFolderModelRemoved;
			SgMainModel.MainModel.FolderModelManager.ModelEdited += ProcessFolderModelEdited;
			SgMainModel.MainModel.DataSourceModelManager.ModelAdded += ProcessDataSourceModelAdded;
			SgMainModel.MainModel.DataSourceModelManager.ModelRemoved += ProcessDataSourceModelRemoved;
			SgMainModel.MainModel.DataSourceModelManager.ModelEdited += ProcessDataSourceModelEdited;
		}

		protected void PopulateFolders(SgMainModel aMainModel)
		{
			mDataSourceTreeNode = new DxTreeNode(ContainerForm, "Fuentes de datos");
			mDataSourceTreeNode.ImageIndex = 4;
			mDataSourceTreeNode.SelectedImageIndex = 4;
			// Tagging the root with the manager is what makes GetContextMenu offer the "Nueva
			// carpeta" menu on it.
			mDataSourceTreeNode.Tag = aMainModel.DataSourceModelManager;
			Nodes.Add(mDataSourceTreeNode);
			// A null folder starts the recursion at parent ID 0, i.e. the top-level folders.
			PopulateFolders(mDataSourceTreeNode, null, aMainModel);
			mDataSourceTreeNode.ExpandAll();
		}

		protected void PopulateFolders( TreeNode aNode, SgFolderModel aFolderModel, SgMainModel aMainModel)
		{
			ISgFolderModelManager vFolderModelManager = aMainModel.FolderModelManager;
			// A null folder maps to ID 0, so the same method handles the root level and every
			// nested level.
			int vModelID = aFolderModel == null ? 0 : aFolderModel.ID;
			IList vSubFolderModels = vFolderModelManager.GetModelsByParentFolderID(vModelID, SgFolderType.DataSourceFolderType);
			int vCount = vSubFolderModels.Count;
			for(int vIndex = 0; vIndex < vCount; vIndex++)
			{
				SgFolderModel vSubFolderModel = ( SgFolderModel )vSubFolderModels[vIndex];
				DxTreeNode vNode = new DxTreeNode(ContainerForm, vSubFolderModel.Name);
				vNode.ImageIndex = 0;
                vNode.SelectedImageIndex = 1;
				vNode.Tag = vSubFolderModel;
				// The folder's data sources are added before its subfolders, and the folder node
				// is attached to its parent only after its whole subtree has been filled.
				PopulateDataSources(vNode,vSubFolderModel,aMainModel);
				PopulateFolders(vNode, vSubFolderModel, aMainModel);
				AddTreeNode(aNode, vNode);
			}
		}
		protected void PopulateDataSources(TreeNode aNode, SgFolderModel aCategoryModel, SgMainModel aMainModel)
		{
			ISgDataSourceModelManager vModelManager = aMainModel.DataSourceModelManager;
			IList vModels = vModelManager.GetModelsByFolderID(aCategoryModel.ID);
			int vCount = vModels.Count;
			for(int vIndex = 0; vIndex < vCount; vIndex++)
			{
				SgDataSourceModel vModel = ( SgDataSourceModel )vModels[vIndex];
				DxTreeNode vNode = new DxTreeNode(ContainerForm, vModel.Name);
				vNode.Tag = vModel;
				vNode.ImageIndex = 2;
				vNode.SelectedImageIndex = 2;
				// A node is created for every source, but only sources with CubeID 0 are attached;
				// the added, removed and edited handlers apply the same filter.
				if(vModel.CubeID == 0) { AddTreeNode(aNode, vNode);; }
			}
		}

		protected override DxContextMenu GetContextMenu()
		{
			if(SelectedNode == null) { return null; }
			object vTag = SelectedNode.Tag;
			if(vTag == null) { return null; }
			// The Tag type chooses the menu: the manager on the root, a folder, or a data source;
			// any other tag, a missing tag or no selection gives no menu.
			if(vTag is ISgDataSourceModelManager) { return DataSourceModelManagerContextMenu; }
			else if(vTag is SgFolderModel) { return FolderModelContextMenu; }
			else if(vTag is SgDataSourceModel) { DxContextMenu vMenu = DataSourceModelContextMenu; return vMenu; }
			return null;
		}

		protected DxContextMenu FolderModelContextMenu
		{
			// A fresh menu is built on every read, so each item's Tag is the model of the node
			// selected now and VerifyPermission runs against the current permissions.
			get
			{
				mFolderModelContextMenu = new DxContextMenu(mContainerForm);
				DxMenuItem vNewCommand = new DxMenuItem(mContainerForm);
				vNewCommand.Text = "Nuevo";
				// The "Nuevo" item only groups the new folder and new data source entries; it
				// carries the folder as well, but it has no action or permission of its own.
				vNewCommand.Tag = SelectedNode.Tag;
				mFolderModelContextMenu.MenuItems.Add(vNewCommand);
				SgClPMenuItem vMenuItem;
				vMenuItem = new SgClPMenuItem(mContainerForm);
				vMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.NewFolderModel);
				vMenuItem.Text = "Carpeta";
				// The permission model is fetched by casting the permission enum value to an ID
				// for the permission manager.
				vMenuItem.Permission = (Minevan.Rentalin.Common.Data.SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataSourceFolderNew);
				vMenuItem.VerifyPermission();
				vMenuItem.Tag = SelectedNode.Tag;
				vNewCommand.MenuItems.Add(vMenuItem);
				vMenuItem = new SgClPMenuItem(mContainerForm);
				vMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.NewDataSourceModel);
				vMenuItem.Text = "Fuente de datos";
				vMenuItem.Permission = (Minevan.Rentalin.Common.Data.SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataSourceNew);
				vMenuItem.VerifyPermission();
				vMenuItem.Tag = SelectedNode.Tag;
				vNewCommand.MenuItems.Add(vMenuItem);
				mFolderModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(mContainerForm));
				vMenuItem = new SgClPMenuItem(mContainerForm);
				vMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.RemoveFolderModel);
				vMenuItem.Text = "Eliminar";
				vMenuItem.Permission = (Minevan.Rentalin.Common.Data.SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataSourceDeleteFolder);
				vMenuItem.VerifyPermission();
				vMenuItem.Tag = SelectedNode.Tag;
				mFolderModelContextMenu.MenuItems.Add(vMenuItem);
				mFolderModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(mContainerForm));
				vMenuItem = new SgClPMenuItem(mContainerForm);
				vMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.EditFolderModel);
				vMenuItem.Text = "Propiedades";
				vMenuItem.Permission = (Minevan.Rentalin.Common.Data.SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataSourceFolderProperties);
				vMenuItem.VerifyPermission();
				vMenuItem.Tag = SelectedNode.Tag;
				mFolderModelContextMenu.MenuItems.Add(vMenuItem);
				return mFolderModelContextMenu;
			}
		}

		protected DxContextMenu DataSourceModelManagerContextMenu
		{
			// Root menu with a single new-folder entry; its Tag is the data source manager, not a
			// folder.
			get
			{
				mDataSourceModelManagerContextMenu = new DxContextMenu(mContainerForm);
				SgClPMenuItem vMenuItem;
				vMenuItem = new SgClPMenuItem(mContainerForm);
				vMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.NewFolderModel);
				vMenuItem.Text = "Nueva carpeta";
				vMenuItem.Permission = (Minevan.Rentalin.Common.Data.SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataSourceFolderNew);
				vMenuItem.VerifyPermission();
				vMenuItem.Tag = SelectedNode.Tag;
				mDataSourceModelManagerContextMenu.MenuItems.Add(vMenuItem);
				return mDataSourceModelManagerContextMenu;
			}
		}

		protected DxContextMenu DataSourceModelContextMenu
		{
			// Data source menu: delete and properties, each gated by its own permission and tagged
			// with the selected source model.
			get
			{
				mDataSourceModelContextMenu = new DxContextMenu(mContainerForm);
				SgClPMenuItem vMenuItem;
				vMenuItem = new SgClPMenuItem(mContainerForm);
				vMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.RemoveDataSourceModel);
				vMenuItem.Text = "Eliminar";
				vMenuItem.Tag = SelectedNode.Tag;
				vMenuItem.Permission = (Minevan.Rentalin.Common.Data.SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataSourceDelete);
				vMenuItem.VerifyPermission();
				mDataSourceModelContextMenu.MenuItems.Add(vMenuItem);
				mDataSourceModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(mContainerForm));
				vMenuItem = new SgClPMenuItem(mContainerForm);
				vMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.EditDataSourceModel);
				vMenuItem.Text = "Propiedades";
				vMenuItem.Tag = SelectedNode.Tag;
				vMenuItem.Permission = (Minevan.Rentalin.Common.Data.SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataSourceProperties);;
				vMenuItem.VerifyPermission();
				mDataSourceModelContextMenu.MenuItems.Add(vMenuItem);
				return mDataSourceModelContextMenu;
			}
		}

		protected void ProcessFolderModelAdded(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgFolderModel vFolderModel = ( SgFolderModel )aEvent.Model;
			// Folders of other types belong to other trees, so they are ignored here and in the
			// removed and edited handlers.
			if(vFolderModel.Type != SgFolderType.DataSourceFolderType) { return; }
			int vParentFolderID = vFolderModel.ParentFolderID;
			// The parent model is fetched by ID and then its node by Tag; when no node carries it,
			// the folder goes under RootNode.
			DxTreeNode vParentNode = ( DxTreeNode )GetNodeByTag(SgMainModel.MainModel.FolderModelManager.GetModelByID(vParentFolderID)) as DxTreeNode;
			if(vParentNode == null) { vParentNode = ( DxTreeNode )RootNode; }
			AddTreeNode(vParentNode, CreateFolderTreeNode(vFolderModel));
		}

		protected void ProcessFolderModelRemoved(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgFolderModel vFolderModel = ( SgFolderModel )aEvent.Model;
			if(vFolderModel.Type != SgFolderType.DataSourceFolderType) { return; }
			DxTreeNode vFolderTreeNode = ( DxTreeNode )GetNodeByTag(vFolderModel);
			// The node is looked up by the removed model itself, so its Tag must still refer to
			// that model.
			RemoveTreeNode(vFolderTreeNode);
		}

		protected void ProcessFolderModelEdited(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgFolderModel vFolderModel = ( SgFolderModel )aEvent.Model;
			if(vFolderModel.Type != SgFolderType.DataSourceFolderType) { return; }
			DxTreeNode vFolderTreeNode = ( DxTreeNode )GetNodeByTag(vFolderModel);
			// The Tag is replaced with the edited instance, so later Tag lookups use the model as
			// it is now.
			vFolderTreeNode.Text = vFolderModel.Name;
			vFolderTreeNode.Tag = vFolderModel;
		}

		protected void ProcessDataSourceModelAdded(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgDataSourceModel vDataSourceModel = ( SgDataSourceModel )aEvent.Model;
			// The same CubeID filter as PopulateDataSources, so a source with a cube never gets a
			// node.
			if(vDataSourceModel.CubeID != 0) { return; }
			int vFolderID = vDataSourceModel.FolderID;
			// The target folder node is found from the source's FolderID through the folder
			// manager's model for that ID.
			DxTreeNode vFolderTreeNode = ( DxTreeNode )GetNodeByTag(SgMainModel.MainModel.FolderModelManager.GetModelByID(vFolderID));
			AddTreeNode(vFolderTreeNode, CreateDataSourceTreeNode(vDataSourceModel));
		}

		protected void ProcessDataSourceModelRemoved(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgDataSourceModel vDataSourceModel = ( SgDataSourceModel )aEvent.Model;
			if(vDataSourceModel.CubeID != 0) { return; }
			DxTreeNode vDataSourceTreeNode = ( DxTreeNode )GetNodeByTag(vDataSourceModel);
			// A source that has no node is skipped without error.
			if(vDataSourceTreeNode != null) { RemoveTreeNode(vDataSourceTreeNode); }
		}

		protected void ProcessDataSourceModelEdited(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgDataSourceModel vDataSourceModel = ( SgDataSourceModel )aEvent.Model;
			if(vDataSourceModel.CubeID != 0) { return; }
			// The node is found through the manager's model for this ID, and then its text and Tag
			// are taken from the event's model.
			DxTreeNode vDataSourceTreeNode = ( DxTreeNode )GetNodeByTag(SgMainModel.MainModel.DataSourceModelManager.GetModelByID(vDataSourceModel.ID));
			if(vDataSourceTreeNode == null) { return; }
			vDataSourceTreeNode.Text = vDataSourceModel.Name;
			vDataSourceTreeNode.Tag = vDataSourceModel;
		}

		/// <summary>
		/// Uses the same images and Tag as the folder nodes built by PopulateFolders, so nodes
		/// created by events match the ones from the initial build.
		/// </summary>
		protected TreeNode CreateFolderTreeNode(SgFolderModel aModel)
		{
			DxTreeNode vNode = new DxTreeNode(ContainerForm, aModel.Name);
			vNode.ImageIndex = 0;
			vNode.SelectedImageIndex = 1;
			vNode.Tag = aModel;
			return vNode;
		}

		/// <summary>
		/// Matches the nodes built by PopulateDataSources: image 2 both selected and unselected,
		/// tagged with the model.
		/// </summary>
		protected TreeNode CreateDataSourceTreeNode(SgDataSourceModel aModel)
		{
			DxTreeNode vNode = new DxTreeNode(ContainerForm, aModel.Name);
			vNode.ImageIndex = 2;
			vNode.SelectedImageIndex = 2;
			vNode.Tag = aModel;
			return vNode;
		}

		/// <summary>
		/// Clears the cached menus; since every menu getter rebuilds them and rechecks permissions,
		/// the next right-click reflects the user's current role.
		/// </summary>
		public void ApplyUserRoleRights()
		{
			mFolderModelContextMenu = null;
			mDataSourceModelContextMenu = null;
			mDataSourceModelManagerContextMenu = null;
		}
	}
}
