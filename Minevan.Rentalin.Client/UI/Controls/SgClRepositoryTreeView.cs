/*
 * Builds a tree of report-type folders and the repositories inside them under one root node, keeps
 * it in step with the main model by handling add, remove and edit events from the folder and
 * repository managers, and offers a context menu chosen by the type of the selected node's tag.
 * Populate does the initial recursive build and then subscribes to the six manager events. The
 * handlers find existing nodes by their tag, so each node's Tag must stay the model object it
 * shows. Context menus are rebuilt on each request, and each permission-bound item checks its
 * permission as it is created.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.Data;
using Minevan.Core.UI;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.Permissions;

using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;


namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClRepositoryTreeView: SgClTreeView
	{
		#region Protected Attributes.

		/// <summary>
		/// Root node labelled "Repositorios" and tagged with the repository model manager; created
		/// by PopulateFolders.
		/// </summary>
		protected DxTreeNode mRepositoryTreeNode;
		/// <summary>
		/// Holds the last menu built by the matching getter below; each getter replaces its field
		/// on every access, and ApplyUserRoleRights sets all three to null.
		/// </summary>
		protected DxContextMenu mFolderModelContextMenu;
		protected DxContextMenu mRepositoryModelContextMenu;
		protected DxContextMenu mRepositoryModelManagerContextMenu;

		#endregion Protected Attributes.

		#region Constructor.

		public SgClRepositoryTreeView( DxForm aContainerForm ) : base( aContainerForm )
		{
			// Binds this view to the view-repository action, looked up by name from the
			// application's action controller.
			this.Action = SgClApplication.Application.ActionController.GetActionByName( SgActionName.ActionViewRepository );	

			mRepositoryModelManagerContextMenu = null;
			mFolderModelContextMenu = null;
			mRepositoryModelContextMenu = null;

			// The image list is built here so that the fixed image indices given to nodes refer to
			// loaded images.
			this.PopulateImageList();
		}

		#endregion Constructor.

		#region Protected Methods.

		/// <summary>
		/// Image positions follow the order of the Add calls: 0 closed folder, 1 open folder, 2
		/// database, 4 repository root. Reordering or inserting an image shifts every later index
		/// and changes which icon each node shows.
		/// </summary>
		protected void PopulateImageList()
		{
			this.ImageList = new ImageList();
			this.ImageList.ColorDepth = ColorDepth.Depth32Bit;
			
			this.ImageList.Images.Add ( this.mContainerForm.ResourceManager.GetImage ( "ClosedFolder16" ) );
			this.ImageList.Images.Add ( this.mContainerForm.ResourceManager.GetImage ( "OpenFolder16" ) );
			this.ImageList.Images.Add ( this.mContainerForm.ResourceManager.GetImage ( "DataBase16" ) );
			this.ImageList.Images.Add ( this.mContainerForm.ResourceManager.GetImage ( "Rentalin16" ) );
			this.ImageList.Images.Add ( this.mContainerForm.ResourceManager.GetImage ( "RepositoryRoot16" ) );
		}
		
		#endregion Protected Methods.

		#region ISgClTreeView Members.

		/// <summary>
		/// Call once: each call adds another root node and subscribes the handlers again, so every
		/// later model event would be handled more than once.
		/// </summary>
		public override void Populate()
		{
			this.PopulateFolders( SgMainModel.MainModel );

			SgMainModel.MainModel.FolderModelManager.ModelAdded += new DxModelUpdateEventHandler( this.ProcessFolderModelAdded );
			SgMainModel.MainModel.FolderModelManager.ModelRemoved += new DxModelUpdateEventHandler( this.ProcessFolderModelRemoved );
			SgMainModel.MainModel.FolderModelManager.ModelEdited += new DxModelUpdateEventHandler( this.ProcessFolderModelEdited );

			SgMainModel.MainModel.RepositoryModelManager.ModelAdded += new DxModelUpdateEventHandler( this.ProcessRepositoryModelAdded );
			SgMainModel.MainModel.RepositoryModelManager.ModelRemoved += new DxModelUpdateEventHandler( this.ProcessRepositoryModelRemoved );
			SgMainModel.MainModel.RepositoryModelManager.ModelEdited += new DxModelUpdateEventHandler( this.ProcessRepositoryModelEdited );
		}

		#endregion ISgClTreeView Members

		#region ISgClTreeView Members.

		/// <summary>
		/// Creates the root node, fills it starting from the top-level folders (parent ID 0) and
		/// expands the whole tree. Only repositories inside a folder are loaded, since
		/// PopulateRepositories runs once per child folder and never for the root itself.
		/// </summary>
		protected void PopulateFolders( SgMainModel aMainModel )
		{
			mRepositoryTreeNode = new DxTreeNode( this.ContainerForm, "Repositorios" );
			mRepositoryTreeNode.ImageIndex = 4;
			mRepositoryTreeNode.SelectedImageIndex = 4;
			// Tagging the root with the manager is what makes GetContextMenu offer the new-folder
			// menu for this node.
			mRepositoryTreeNode.Tag = aMainModel.RepositoryModelManager;
			this.Nodes.Add( mRepositoryTreeNode );

			this.PopulateFolders( mRepositoryTreeNode, null, aMainModel );
			mRepositoryTreeNode.ExpandAll();
		}

		/// <summary>
		/// Works depth-first: for each report folder under aFolderModel (ID 0 when it is null,
		/// meaning top level), it builds a node, fills it with that folder's repositories and then,
		/// recursively, its subfolders. The node is attached to aNode only after its subtree is
		/// complete. Example: top-level folder A holding repository R and subfolder B yields root
		/// &gt; A &gt; R, B, with R added before B.
		/// </summary>
		protected void PopulateFolders( TreeNode aNode, SgFolderModel aFolderModel, SgMainModel aMainModel )
		{
			ISgFolderModelManager lFolderModelManager = aMainModel.FolderModelManager;
			int lFolderID = ( aFolderModel == null ) ? 0 : aFolderModel.ID;
			// Only CReport folders are listed; folders of any other type, and everything below
			// them, stay out of the tree.
			IList lFolderModels = lFolderModelManager.GetModelsByParentFolderID( lFolderID, SgFolderType.CReport );
			int lFolderModelCount = lFolderModels.Count;

			for ( int i = 0; i < lFolderModelCount; i++ )
			{
				SgFolderModel lCurrentFolderModel = ( SgFolderModel ) lFolderModels[ i ];
				DxTreeNode lChildNode = new DxTreeNode( this.ContainerForm, lCurrentFolderModel.Name );

				// Index 0 shows a closed folder; 1 shows the open-folder image while the node is
				// selected.
				lChildNode.ImageIndex = 0;
				lChildNode.SelectedImageIndex = 1;

				lChildNode.Tag = lCurrentFolderModel;

				this.PopulateRepositories( lChildNode, lCurrentFolderModel, aMainModel );
				this.PopulateFolders( lChildNode, lCurrentFolderModel, aMainModel );

				this.AddTreeNode( aNode, lChildNode );
			}
		}

		/// <summary>
		/// Adds one node per repository whose folder ID matches aFolderModel, tagged with that
		/// model and shown with image 2 in both states. aFolderModel must not be null, because its
		/// ID is read directly.
		/// </summary>
		protected void PopulateRepositories( TreeNode aNode, SgFolderModel aFolderModel, SgMainModel aMainModel )
		{
			ISgRepositoryModelManager lRepositoryModelManager = aMainModel.RepositoryModelManager;
			IList lRepositoryModels = lRepositoryModelManager.GetModelsByFolderID( aFolderModel.ID );
			int lRepositoryModelCount = lRepositoryModels.Count;

			for ( int i = 0; i < lRepositoryModelCount; i++ )
			{
				SgRepositoryModel lCurrentRepositoryModel = ( SgRepositoryModel ) lRepositoryModels[ i ];
				DxTreeNode lChildNode = new DxTreeNode( this.ContainerForm, lCurrentRepositoryModel.Name );

				lChildNode.Tag = lCurrentRepositoryModel;

				lChildNode.ImageIndex = 2;
				lChildNode.SelectedImageIndex = 2;	

				this.AddTreeNode( aNode, lChildNode );
			}
		}

		#endregion ISgClTreeView Members.

		#region ISgClTreeView Members.

		/// <summary>
		/// Chooses the menu from the selected node's tag: the root, tagged with the manager, gets
		/// the new-folder menu; folders get new, delete and properties; repositories get delete and
		/// properties. No selection, a null tag or any other tag gives no menu. Because null is
		/// returned before any getter runs, the getters can read SelectedNode.Tag without checking
		/// it.
		/// </summary>
		protected override DxContextMenu GetContextMenu()
		{
			if ( this.SelectedNode == null ) return null;
			object		lTag = this.SelectedNode.Tag;
			if ( lTag == null ) return null;

			if ( lTag is ISgRepositoryModelManager )
			{
				return RepositoryModelManagerContextMenu;; 
			} 
			else if ( lTag is SgFolderModel ) 
			{
				return FolderModelContextMenu; 
			}
			else if ( lTag is SgRepositoryModel ) 
			{
				return RepositoryModelContextMenu; 
			} 
			else 
			{
				return null;
			}
		}


		/// <summary>
		/// Built afresh on every access: a "Nuevo" submenu for creating a folder or a repository,
		/// then delete and properties, split by separators. Every item carries the selected folder
		/// model as Tag. Each permission item is given the permission model fetched by a fixed ID
		/// (31, 28, 32, 33) before VerifyPermission runs.
		/// </summary>
		protected DxContextMenu FolderModelContextMenu
		{
			get 
			{
				this.mFolderModelContextMenu = new DxContextMenu( this.mContainerForm );

				DxMenuItem lDxMenuItemNew = new DxMenuItem( this.mContainerForm );
				lDxMenuItemNew.Text = "Nuevo";
				lDxMenuItemNew.Tag = this.SelectedNode.Tag;
				mFolderModelContextMenu.MenuItems.Add( lDxMenuItemNew );

				SgClPMenuItem lSgClPMenuCreateFolder = new SgClPMenuItem( this.mContainerForm );
				lSgClPMenuCreateFolder.Action = SgClApplication.Application.ActionController.GetActionByName( SgActionName.ActionFolderModelAdd );
				lSgClPMenuCreateFolder.Text = "Carpeta";
				lSgClPMenuCreateFolder.Tag = this.SelectedNode.Tag;
				lSgClPMenuCreateFolder.Permission = ( SgPermissionModel ) SgMainModel.MainModel.PermissionModelManager.GetModelByID ( 31 );
				lSgClPMenuCreateFolder.VerifyPermission();
				lDxMenuItemNew.MenuItems.Add( lSgClPMenuCreateFolder );

				SgClPMenuItem lSgClPMenuCreateDataSource = new SgClPMenuItem( this.mContainerForm );
				lSgClPMenuCreateDataSource.Action = SgClApplication.Application.ActionController.GetActionByName( SgActionName.ActionRepositoryModelAdd );
				lSgClPMenuCreateDataSource.Text = "Repositorio"; 
				lSgClPMenuCreateDataSource.Tag = this.SelectedNode.Tag;
				lSgClPMenuCreateDataSource.Permission = ( SgPermissionModel ) SgMainModel.MainModel.PermissionModelManager.GetModelByID ( 28 );
				lSgClPMenuCreateDataSource.VerifyPermission();
				lDxMenuItemNew.MenuItems.Add( lSgClPMenuCreateDataSource );

				this.mFolderModelContextMenu.MenuItems.Add( new DxMenuItemSeparator( this.mContainerForm ) );

				SgClPMenuItem lSgClPMenuDelete = new SgClPMenuItem( this.mContainerForm );
				lSgClPMenuDelete.Action = SgClApplication.Application.ActionController.GetActionByName( SgActionName.ActionFolderModelDelete );
				lSgClPMenuDelete.Text = "Eliminar";
				lSgClPMenuDelete.Permission = ( SgPermissionModel ) SgMainModel.MainModel.PermissionModelManager.GetModelByID ( 32 );
				lSgClPMenuDelete.VerifyPermission();
				lSgClPMenuDelete.Tag = this.SelectedNode.Tag;
				this.mFolderModelContextMenu.MenuItems.Add( lSgClPMenuDelete );

				this.mFolderModelContextMenu.MenuItems.Add( new DxMenuItemSeparator( this.mContainerForm ) );

				// The variable is reused for the properties item, which is a new SgClPMenuItem
				// bound to the folder edit action.
				lSgClPMenuDelete = new SgClPMenuItem( this.mContainerForm );
				lSgClPMenuDelete.Action = SgClApplication.Application.ActionController.GetActionByName( SgActionName.ActionFolderModelEdit );
				lSgClPMenuDelete.Text = "Propiedades";
				lSgClPMenuDelete.Permission = ( SgPermissionModel ) SgMainModel.MainModel.PermissionModelManager.GetModelByID ( 33 );
				lSgClPMenuDelete.VerifyPermission();
				lSgClPMenuDelete.Tag = this.SelectedNode.Tag;
				this.mFolderModelContextMenu.MenuItems.Add( lSgClPMenuDelete );

				return this.mFolderModelContextMenu; 
			}
		}


		/// <summary>
		/// Holds a single "Nueva carpeta" item for the root node; its Tag is the repository model
		/// manager rather than a folder.
		/// </summary>
		protected DxContextMenu RepositoryModelManagerContextMenu
		{
			get 
			{
				this.mRepositoryModelManagerContextMenu = new DxContextMenu( this.mContainerForm );

				SgClPMenuItem lSgClPMenuItem = new SgClPMenuItem( this.mContainerForm );
				lSgClPMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName( SgActionName.ActionFolderModelAdd );
				lSgClPMenuItem.Text = "Nueva carpeta";
				lSgClPMenuItem.Permission = ( SgPermissionModel ) SgMainModel.MainModel.PermissionModelManager.GetModelByID ( 31 );
				lSgClPMenuItem.VerifyPermission();
				lSgClPMenuItem.Tag = this.SelectedNode.Tag;
				this.mRepositoryModelManagerContextMenu.MenuItems.Add( lSgClPMenuItem );

				return this.mRepositoryModelManagerContextMenu; 
			}
		}



		/// <summary>
		/// Holds delete and properties items for a repository node, each tagged with the selected
		/// repository model and checked against permission models 29 and 30.
		/// </summary>
		protected DxContextMenu RepositoryModelContextMenu
		{
			get 
			{
				this.mRepositoryModelContextMenu = new DxContextMenu( this.mContainerForm );

				SgClPMenuItem lSgClPDeleteMenuItem = new SgClPMenuItem( this.mContainerForm );
				lSgClPDeleteMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName( SgActionName.ActionRepositoryModelDelete );;
				lSgClPDeleteMenuItem.Text = "Eliminar";
				lSgClPDeleteMenuItem.Permission = ( SgPermissionModel ) SgMainModel.MainModel.PermissionModelManager.GetModelByID ( 29 );
				lSgClPDeleteMenuItem.VerifyPermission();
				lSgClPDeleteMenuItem.Tag = this.SelectedNode.Tag;
				this.mRepositoryModelContextMenu.MenuItems.Add( lSgClPDeleteMenuItem );

				this.mRepositoryModelContextMenu.MenuItems.Add( new DxMenuItemSeparator( this.mContainerForm ) );

				SgClPMenuItem lSgClPProperties = new SgClPMenuItem( this.mContainerForm );
				lSgClPProperties.Action = SgClApplication.Application.ActionController.GetActionByName( SgActionName.ActionRepositoryModelEdit );
				lSgClPProperties.Text = "Propiedades";
				lSgClPProperties.Permission = ( SgPermissionModel ) SgMainModel.MainModel.PermissionModelManager.GetModelByID ( 30 );
				lSgClPProperties.VerifyPermission();
				lSgClPProperties.Tag = this.SelectedNode.Tag;
				this.mRepositoryModelContextMenu.MenuItems.Add( lSgClPProperties );

				return this.mRepositoryModelContextMenu; 
			}
		}

		#endregion ISgClTreeView Members.

		#region ISgClTreeView EventHandlers Members.

		/// <summary>
		/// Ignores non-report folders, matching the filter used when the tree was built. The parent
		/// node is found by fetching the parent folder model by ID and searching for the node
		/// tagged with it. If no node is found, as for a folder whose parent is not in the tree,
		/// the new, empty node goes under RootNode.
		/// </summary>
		protected void ProcessFolderModelAdded( object aSource, DxModelUpdatedEventArgs aEvent )
		{
			SgFolderModel lFolderModel = ( SgFolderModel ) aEvent.Model;

			if ( lFolderModel.Type != SgFolderType.CReport ) return;

			int lParentFolderID = lFolderModel.ParentFolderID; 
			DxTreeNode lParentTreeNode = ( DxTreeNode ) this.GetNodeByTag( SgMainModel.MainModel.FolderModelManager.GetModelByID( lParentFolderID ) );

			if ( lParentTreeNode == null ) lParentTreeNode = ( DxTreeNode ) this.RootNode;

			this.AddTreeNode( lParentTreeNode, this.CreateFolderTreeNode( lFolderModel ) );
		}

		/// <summary>
		/// Only report folders are handled; the node is found by using the removed model as the
		/// tag.
		/// </summary>
		protected void ProcessFolderModelRemoved( object aSource, DxModelUpdatedEventArgs aEvent )
		{
			SgFolderModel lFolderModel = ( SgFolderModel ) aEvent.Model;

			if ( lFolderModel.Type != SgFolderType.CReport ) return;

			DxTreeNode lFolderTreeNode = ( DxTreeNode ) this.GetNodeByTag( lFolderModel );
			this.RemoveTreeNode( lFolderTreeNode );
		}

		/// <summary>
		/// Updates the visible name and replaces the tag with the model instance carried by the
		/// event.
		/// </summary>
		protected void ProcessFolderModelEdited( object aSource, DxModelUpdatedEventArgs aEvent )
		{
			SgFolderModel lFolderModel = ( SgFolderModel ) aEvent.Model;

			if ( lFolderModel.Type != SgFolderType.CReport ) return;

			DxTreeNode lFolderTreeNode = ( DxTreeNode ) this.GetNodeByTag( lFolderModel );
			lFolderTreeNode.Text = lFolderModel.Name;
			lFolderTreeNode.Tag = lFolderModel;
		}

		/// <summary>
		/// Places the new repository under the node of its folder, found through the folder model
		/// with ID FolderID; unlike the folder handler, this one has no fallback to RootNode.
		/// </summary>
		protected void ProcessRepositoryModelAdded( object aSource, DxModelUpdatedEventArgs aEvent )
		{
			SgRepositoryModel lRepositoryModel = ( SgRepositoryModel ) aEvent.Model;

			int lParentFolderID = lRepositoryModel.FolderID; 
			DxTreeNode lParentTreeNode = ( DxTreeNode ) this.GetNodeByTag( SgMainModel.MainModel.FolderModelManager.GetModelByID( lParentFolderID ) );

			this.AddTreeNode( lParentTreeNode, this.CreateRepositoryTreeNode( lRepositoryModel ) );
		}

		protected void ProcessRepositoryModelRemoved( object aSource, DxModelUpdatedEventArgs aEvent )
		{
			SgRepositoryModel   lRepositoryModel = ( SgRepositoryModel ) aEvent.Model;

			// A repository with no node in the tree is ignored.
			DxTreeNode lRepositoryTreeNode = ( DxTreeNode ) this.GetNodeByTag( lRepositoryModel );
			if( lRepositoryTreeNode != null )
			{
				this.RemoveTreeNode( lRepositoryTreeNode );
			}
		}

		/// <summary>
		/// The node is located through the manager's current instance for this ID, then given the
		/// event's instance as its tag along with the new name.
		/// </summary>
		protected void ProcessRepositoryModelEdited( object aSource, DxModelUpdatedEventArgs aEvent )
		{
			SgRepositoryModel lSgRepositoryModel = ( SgRepositoryModel ) aEvent.Model;
			DxModel lDxModel = SgMainModel.MainModel.RepositoryModelManager.GetModelByID( lSgRepositoryModel.ID );
			DxTreeNode lDataSourceTreeNode = ( DxTreeNode ) this.GetNodeByTag( lDxModel );
			lDataSourceTreeNode.Text = lSgRepositoryModel.Name;
			lDataSourceTreeNode.Tag = lSgRepositoryModel;
		}


		#endregion ISgClTreeView EventHandlers Members.


		#region Protected Methods.

		/// <summary>
		/// Uses the same text and images as the folder nodes built by PopulateFolders: image 0
		/// normally, image 1 when selected.
		/// </summary>
		protected TreeNode CreateFolderTreeNode( SgFolderModel aModel )
		{
			DxTreeNode lFolderTreeNode = new DxTreeNode( this.ContainerForm, aModel.Name );

			lFolderTreeNode.ImageIndex = 0;
			lFolderTreeNode.SelectedImageIndex = 1;
			lFolderTreeNode.Tag = aModel;

			return lFolderTreeNode;
		}

		/// <summary>
		/// Matches the nodes built by PopulateRepositories: image 2 in both states.
		/// </summary>
		protected TreeNode CreateRepositoryTreeNode( SgRepositoryModel aModel )
		{
			DxTreeNode lRepositoryTreeNode = new DxTreeNode( this.ContainerForm, aModel.Name );

			lRepositoryTreeNode.ImageIndex = 2;
			lRepositoryTreeNode.SelectedImageIndex = 2;	
			lRepositoryTreeNode.Tag = aModel;

			return lRepositoryTreeNode;
		}
		#endregion Protected Methods.

		#region Public Methods.

		/// <summary>
		/// Drops the three stored menus. Each getter builds a new menu and checks its permissions
		/// on every access regardless, so the next menu request reflects the current rights.
		/// </summary>
		public void ApplyUserRoleRights()
		{
			mFolderModelContextMenu = null;
			mRepositoryModelContextMenu = null;
			mRepositoryModelManagerContextMenu = null;
		}

		#endregion Public Methods.
	}
}
