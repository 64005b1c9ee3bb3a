/*
 * Shows tools, their projects and the projects' files as a three-level tree, and offers a
 * right-click menu for each level. Populate first builds the tree from the SgMainModel managers,
 * going PopulateTools, then LoadToolProjects, then LoadToolProjectFiles, and then subscribes to
 * the managers' events. The Process… handlers then add, rename, retag or re-icon nodes as models
 * change. GetContextMenu picks a menu by the type of the selected node's Tag and builds it fresh
 * through one of the getters. Each menu item carries the node's Tag and a permission, and the
 * check-out/check-in items are also enabled from who currently holds the file.
 */
using System.Collections;
using System.Windows.Forms;

using Crownwood.Magic.Docking;
using Crownwood.Magic.Menus;

using Minevan.Core;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using UI=Minevan.Core.UI;
using Minevan.Rentalin.Client.Actions;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI.Controls.Permissions;
using Minevan.Rentalin.Client.Managers;

namespace Minevan.Rentalin.Client.UI.Controls
{
	/// <summary>
	/// Descripción breve de SgClToolTreeView.
	/// </summary>
	public class SgClToolTreeView : SgClTreeView
	{
		/// <summary>
		/// Top-level "Herramientas" node created by PopulateTools. Its Tag is the tool model
		/// manager, which GetContextMenu tests to offer the new-tool menu.
		/// </summary>
		protected DxTreeNode			mToolTreeNode;

		/// <summary>
		/// Menu most recently built by the matching getter. Each getter replaces this field on
		/// every access instead of reusing it.
		/// </summary>
		protected DxContextMenu			mToolModelManagerContextMenu					= null;
		protected DxContextMenu			mToolProjectModelManagerContextMenu				= null;
		/// <summary>
		/// Read back only at the start of its own getter. When it is not null, that getter touches
		/// the previous menu before building a new one.
		/// </summary>
		protected DxContextMenu			mToolProjectFileModelManagerContextMenu			= null;		

		#region Constructors

		/// <summary>
		/// The image list is filled here, before Populate runs, because every node created later
		/// sets image indices into it.
		/// </summary>
		public SgClToolTreeView( DxForm aContainerForm ) : base( aContainerForm )
		{
			// The tree's Action is looked up by name from the application's action controller.
			Action							= SgClApplication.Application.ActionController.GetActionByName( SgActionName.TOOLS_TREE_VIEW_ACTION );
			PopulateImageList( );

			mToolProjectModelManagerContextMenu			= null;
			mToolModelManagerContextMenu				= null;
		}

		#endregion

		#region ImageList Customizations

		/// <summary>
		/// Each image's position in the list is its index. The node image indices in this class are
		/// cast from SgClImageIndexName, so reordering or removing these adds changes which icon a
		/// node shows.
		/// </summary>
		protected void PopulateImageList( )
		{
			ImageList				= new ImageList( );
			// 32-bit depth keeps the icons' alpha channel.
			ImageList.ColorDepth	= ColorDepth.Depth32Bit;

			ImageList.Images.Add( mContainerForm.ResourceManager.GetImage( "ClosedFolder16" ) );
			ImageList.Images.Add( mContainerForm.ResourceManager.GetImage( "OpenFolder16" ) );
			ImageList.Images.Add( mContainerForm.ResourceManager.GetImage( "Tools16" ) );
			ImageList.Images.Add( mContainerForm.ResourceManager.GetImage( "ToolProject16" ) );
			ImageList.Images.Add( mContainerForm.ResourceManager.GetImage( "ToolProjectFile16" ) );
			ImageList.Images.Add( mContainerForm.ResourceManager.GetImage( "ToolProjectFileCheckOut16" ) );
			ImageList.Images.Add( mContainerForm.ResourceManager.GetImage( "ToolProjectFileCheckIn16" ) );
			ImageList.Images.Add( mContainerForm.ResourceManager.GetImage( "ExcelFile16" ) );
			ImageList.Images.Add( mContainerForm.ResourceManager.GetImage( "ToolsRoot16" ) );
		}
				
		#endregion

		#region Populate

		/// <summary>
		/// Builds the tree and then subscribes to manager events, so later model changes update the
		/// nodes in place. Each call adds another root node and another set of handlers.
		/// </summary>
		public override void Populate( )
		{
			PopulateTools( SgMainModel.MainModel );

			// Tool events: an add inserts a node under the root, and an edit renames and retags
			// the node. The removal handler has an empty body.
			SgMainModel.MainModel.ToolModelManager.ModelAdded				+= new DxModelUpdateEventHandler( ProcessToolModelAdded );
			SgMainModel.MainModel.ToolModelManager.ModelEdited				+= new DxModelUpdateEventHandler( ProcessToolModelEdited );
			SgMainModel.MainModel.ToolModelManager.ModelRemoved				+= new DxModelUpdateEventHandler( ProcessToolModelRemoved );

			// Project events add a project under its tool's node or remove the project's node.
			SgMainModel.MainModel.ToolProjectModelManager.ModelAdded		+= new DxModelUpdateEventHandler( ProcessToolProjectModelAdded );
			SgMainModel.MainModel.ToolProjectModelManager.ModelRemoved		+= new DxModelUpdateEventHandler( ProcessToolProjectModelRemoved );

			// File events: an edit swaps the check-in/check-out icon, and an add inserts a leaf
			// under the file's project.
			SgMainModel.MainModel.ToolProjectFileModelManager.ModelEdited	+= new DxModelUpdateEventHandler( ProcessToolProjectFileModelEdited );
			SgMainModel.MainModel.ToolProjectFileModelManager.ModelAdded	+= new DxModelUpdateEventHandler( ToolProjectFileModelManager_ModelAdded );			
		}

		#endregion

		#region GetContextMenu	

		// ---------------------------------------------------
		// if you dont use permissions on a tree node just ( 
		// override the GetContextMenu() else override the )
		// GetContextMenu( ref mContextNode)				 ) 
		// ---------------------------------------------------
		protected override DxContextMenu GetContextMenu()
		{ 

			// The null checks come first because every menu getter reads SelectedNode.Tag.
			if ( SelectedNode == null )
				return null;

			object lTag = SelectedNode.Tag;			

			if ( lTag == null )
				return null;

			
			// The root node is tagged with the tool model manager, so right-clicking the root
			// offers only the new-tool item.
			if ( lTag is ISgToolModelManager )
				return ToolModelManagerContextMenu;

			// Tool nodes carry an SgToolModel, and their menu holds new-project and properties
			// items.
			if ( lTag is SgToolModel )
				return ToolProjectModelManagerContextMenu;

			// Items 2 and 3 of the file menu are "Apropiar" (check out) and "Publicar" (check in).
			// They sit at those positions only because of the order of adds in
			// ToolProjectFileModelManagerContextMenu (open, separator, check out, check in,
			// separator, properties).
			if ( lTag is SgToolProjectFileModel )
			{
				DxContextMenu lContextMenu													= ToolProjectFileModelManagerContextMenu;

				// CurrentUserID is the holder of the file, with 0 meaning nobody holds it.
				int iIDUserCheckOut															= ( ( SgToolProjectFileModel ) lTag ).CurrentUserID;
				int iIDCurrentUser															= SgClApplication.Application.CurrentUser.ID;

				// Reduces to "nobody holds the file". Example: CurrentUserID 0 gives check-out
				// true and check-in false.
				bool isCheckOut																= ( ( iIDUserCheckOut == 0 || iIDUserCheckOut == iIDCurrentUser ) && iIDUserCheckOut == 0 );
    
				// Reduces to "the current user holds the file". Example: holder 7 with current
				// user 7 gives check-in true and check-out false. Holder 7 with current user 5
				// leaves both false.
				bool isCheckIn																= ( iIDUserCheckOut == 0 || iIDUserCheckOut == iIDCurrentUser ) && !isCheckOut;

				// opciones CheckOut y CheckIn
				if ( lContextMenu.MenuItems[ 2 ] is SgClPMenuItem )
				{
					// Permission is verified first. The state test then only runs when the item is
					// still enabled, so it can turn an item off but never turn on one that
					// permission left disabled.
					SgClPMenuItem							lClCheckOut	= ( ( SgClPMenuItem ) lContextMenu.MenuItems[ 2 ]) ;

					lClCheckOut.VerifyPermission( );

					if ( lClCheckOut.Enabled )
						lClCheckOut.Enabled					= isCheckOut;
				}
				else
				{
					// A plain DxMenuItem has no permission to check, so the state result is
					// applied directly.
					DxMenuItem								 lMenuCheckOut = ( DxMenuItem ) lContextMenu.MenuItems[ 2 ];
					lMenuCheckOut.Enabled = isCheckOut;
				}


				if ( lContextMenu.MenuItems[ 3 ] is SgClPMenuItem )
				{
					SgClPMenuItem							lClCheckIn	= ( ( SgClPMenuItem ) lContextMenu.MenuItems[ 3 ]) ;

					lClCheckIn.VerifyPermission( );

					if ( lClCheckIn.Enabled )
						lClCheckIn.Enabled					= isCheckIn;
				}
				else
				{
					DxMenuItem lMenuCheckIn					= ( DxMenuItem ) lContextMenu.MenuItems[ 3 ];
					lMenuCheckIn.Enabled = isCheckIn;
				}
           
				// Only file nodes reach this point. Any other non-null tag type falls through to
				// the final null, so no menu is shown.
				return lContextMenu;
			}  

			return null;			
		}

		#endregion		

		#region Context Menus from SgMessageForm

		// -----------------------------------------------------------------------------
		// The purpose of this class is to open the context menu of the main tree.      
		//
		// You usually dont need to change something in here, if you do, make sure you
		// make the necessary modifications in the GetContextMenu() method too         
		// -----------------------------------------------------------------------------

		#region  Tools Manager context menu	

		// only 1 item:
		// * New Model
		protected DxContextMenu ToolModelManagerContextMenu
		{
			// Builds a new one-item menu on every access. The item's Tag is the selected node's
			// Tag, so the caller must ensure a node is selected.
			get
			{
				mToolModelManagerContextMenu								= new DxContextMenu( mContainerForm );

				SgClPMenuItem					 lNewModelMenuItem			= new SgClPMenuItem( mContainerForm );
				lNewModelMenuItem.Action									= SgClApplication.Application.ActionController.GetActionByName( SgActionName.NEW_SG_TOOL_ACTION );
				lNewModelMenuItem.Text										= "Nueva herramienta";
				// The permission model is fetched by casting an
				// SgClUserRolePermissionManager.Permission value to the permission manager's ID.
				lNewModelMenuItem.Permission								= ( SgPermissionModel ) SgMainModel.MainModel.PermissionModelManager.GetModelByID( (int)SgClUserRolePermissionManager.Permission.ToolToolNew );
				lNewModelMenuItem.VerifyPermission( );
				// The action receives this Tag, which for this menu is the tool model manager.
				lNewModelMenuItem.Tag										= SelectedNode.Tag;

				mToolModelManagerContextMenu.MenuItems.Add( lNewModelMenuItem );

				return mToolModelManagerContextMenu;
			}
		}

		#endregion

		#region  ToolProject context Manager	
		
		/// <summary>
		/// Rebuilt on every access with three items: new project, a separator and properties.
		/// </summary>
		protected DxContextMenu ToolProjectModelManagerContextMenu
		{
			get
			{
				mToolProjectModelManagerContextMenu							= new DxContextMenu( mContainerForm );

				SgClPMenuItem					 lModelMenuItem				= new SgClPMenuItem( mContainerForm );				
				lModelMenuItem.Action										= SgClApplication.Application.ActionController.GetActionByName( SgActionName.NEW_SG_TOOL_PROJECT_ACTION );
				lModelMenuItem.Text											= "Nuevo Proyecto";
				lModelMenuItem.Permission									= ( SgPermissionModel ) SgMainModel.MainModel.PermissionModelManager.GetModelByID( (int)SgClUserRolePermissionManager.Permission.ToolNewProject );
				lModelMenuItem.VerifyPermission( );
				lModelMenuItem.Tag											= SelectedNode.Tag;
				mToolProjectModelManagerContextMenu.MenuItems.Add( lModelMenuItem );

				lModelMenuItem												= new SgClPMenuItem( mContainerForm );
				// A "-" text makes this item a separator. It still gets the Tag, but no action or
				// permission.
				lModelMenuItem.Text											= "-";
				lModelMenuItem.Tag											= SelectedNode.Tag;
				mToolProjectModelManagerContextMenu.MenuItems.Add( lModelMenuItem );


				lModelMenuItem												= new SgClPMenuItem( mContainerForm );							
				lModelMenuItem.Text											= "Propiedades";
				lModelMenuItem.Action										= SgClApplication.Application.ActionController.GetActionByName( SgActionName.PROPIERTIES_SG_TOOL_PROJEC_MODEL_ACTION );
				lModelMenuItem.Permission									= ( SgPermissionModel ) SgMainModel.MainModel.PermissionModelManager.GetModelByID( (int)SgClUserRolePermissionManager.Permission.ToolToolProperties );
				lModelMenuItem.VerifyPermission( );
				// The action receives the selected tool's SgToolModel through this Tag.
				lModelMenuItem.Tag											= SelectedNode.Tag;
				mToolProjectModelManagerContextMenu.MenuItems.Add( lModelMenuItem );

				return mToolProjectModelManagerContextMenu;
			}
		}
		#endregion

		#region  ToolProjectFile context Manager
		
		/// <summary>
		/// Builds the six-item file menu and applies holder-based enabling to items 2 and 3. It
		/// casts SelectedNode.Tag to SgToolProjectFileModel, so it is only valid while a file node
		/// is selected, which GetContextMenu guarantees.
		/// </summary>
		protected DxContextMenu ToolProjectFileModelManagerContextMenu
		{
			get
			{
				
				if(mToolProjectFileModelManagerContextMenu!=null)
				{
					mToolProjectFileModelManagerContextMenu.MenuItems[ 2 ].Enabled = true;
					mToolProjectFileModelManagerContextMenu.MenuItems[ 3 ].Enabled = true;						
					VerifyPermissionForMenuItem( ( DxMenuItem ) mToolProjectFileModelManagerContextMenu.MenuItems[ 2 ]);
					VerifyPermissionForMenuItem( ( DxMenuItem ) mToolProjectFileModelManagerContextMenu.MenuItems[ 3 ]);
				}


				// From here on the field refers to the new menu, so every index below addresses
				// the items added in this call.
				mToolProjectFileModelManagerContextMenu							= new DxContextMenu( mContainerForm );

				// open
				DxMenuItem lMenuItem											= null;
				SgClPMenuItem					 lModelMenuItem					= new SgClPMenuItem( mContainerForm );				
				lModelMenuItem.Text												= "Abrir";
				lModelMenuItem.Action											= SgClApplication.Application.ActionController.GetActionByName( SgActionName.OPEN_SG_TOOL_PROJECT_FILE_ACTION );
				lModelMenuItem.Permission										= ( SgPermissionModel ) SgMainModel.MainModel.PermissionModelManager.GetModelByID( (int)SgClUserRolePermissionManager.Permission.ToolProjectFileOpen );
				lModelMenuItem.VerifyPermission( );
				lModelMenuItem.Tag												= SelectedNode.Tag;
				mToolProjectFileModelManagerContextMenu.MenuItems.Add( lModelMenuItem );

				// separator
				lMenuItem														= new DxMenuItem( mContainerForm );
				lMenuItem.Text													= "-";

				mToolProjectFileModelManagerContextMenu.MenuItems.Add( lMenuItem );

				lModelMenuItem													= new SgClPMenuItem( mContainerForm );
				lModelMenuItem.Text												= "Apropiar";
				lModelMenuItem.Action											= SgClApplication.Application.ActionController.GetActionByName( SgActionName.CHECK_OUT_SG_TOOL_PROJECT_FILE_ACTION );
				lModelMenuItem.Permission										= ( SgPermissionModel ) SgMainModel.MainModel.PermissionModelManager.GetModelByID( (int)SgClUserRolePermissionManager.Permission.ToolProjectFileCheckout );
				lModelMenuItem.VerifyPermission( );
				lModelMenuItem.Tag												= SelectedNode.Tag;
				mToolProjectFileModelManagerContextMenu.MenuItems.Add( lModelMenuItem );


				SgClPMenuItem					 lCheckInMenuItem				= new SgClPMenuItem( mContainerForm );
				lCheckInMenuItem.Text											= "Publicar";
				lCheckInMenuItem.Action											= SgClApplication.Application.ActionController.GetActionByName( SgActionName.CHECK_IN_SG_TOOL_PROJECT_FILE_ACTION );
				lCheckInMenuItem.Permission										= ( SgPermissionModel ) SgMainModel.MainModel.PermissionModelManager.GetModelByID( (int)SgClUserRolePermissionManager.Permission.ToolProjectFileCheckin );
				lCheckInMenuItem.VerifyPermission( );
				lCheckInMenuItem.Tag											= SelectedNode.Tag;
				mToolProjectFileModelManagerContextMenu.MenuItems.Add( lCheckInMenuItem );

				// separator
				lMenuItem														= new DxMenuItem( mContainerForm );
				lMenuItem.Text													= "-";

				mToolProjectFileModelManagerContextMenu.MenuItems.Add( lMenuItem );

				SgClPMenuItem				    lModelProjectFileMenuItem		= new SgClPMenuItem( mContainerForm );							
				lModelProjectFileMenuItem.Text									= "Propiedades";
				lModelProjectFileMenuItem.Action								= SgClApplication.Application.ActionController.GetActionByName( SgActionName.PROPIERTIES_SG_TOOL_PROJECT_FILE_ACTION );
				lModelProjectFileMenuItem.Permission							= ( SgPermissionModel ) SgMainModel.MainModel.PermissionModelManager.GetModelByID( (int)SgClUserRolePermissionManager.Permission.ToolProjectFileProperties );
				lModelProjectFileMenuItem.VerifyPermission( );
				lModelProjectFileMenuItem.Tag									= SelectedNode.Tag;
				mToolProjectFileModelManagerContextMenu.MenuItems.Add( lModelProjectFileMenuItem );

				 
				// The file's holder decides which of check out and check in may stay enabled
				// before permissions are checked.
				SgToolProjectFileModel lSgToolProjectFileModel					= ( ( SgToolProjectFileModel ) SelectedNode.Tag );

				//Si la herramienta esta abierta solo puedo publicar y ver propiedades
				if(lSgToolProjectFileModel.CurrentUserID>0)
				{ 
					// A file already held by someone cannot be checked out again.
					mToolProjectFileModelManagerContextMenu.MenuItems[ 2 ].Enabled			    = false;
				   
					//si el usuario que hizo la apropiacion no es el que esta en sesion no puede publicar
					if(lSgToolProjectFileModel.CurrentUserID!=SgClApplication.Application.SessionModel.UserID)
					{
						// The holder is compared with SessionModel.UserID here, while
						// GetContextMenu compares it with CurrentUser.ID.
						mToolProjectFileModelManagerContextMenu.MenuItems[ 3 ].Enabled		= false;
					}
				}
				else
				{
					// Any CurrentUserID of 0 or less disables check-in. GetContextMenu treats only
					// exactly 0 as free, so a negative holder ID leaves both items disabled after
					// both checks.
					mToolProjectFileModelManagerContextMenu.MenuItems[ 3 ].Enabled			= false;
				}

				// Permission is verified after the holder checks, and GetContextMenu applies its
				// own enabling to the same two items afterwards.
				VerifyPermissionForMenuItem( ( DxMenuItem ) mToolProjectFileModelManagerContextMenu.MenuItems[ 2 ]);
				VerifyPermissionForMenuItem( ( DxMenuItem ) mToolProjectFileModelManagerContextMenu.MenuItems[ 3 ]);

				return mToolProjectFileModelManagerContextMenu;
			}
		}

		#endregion


		/// <summary>
		/// Acts only on SgClPMenuItem, since only that type carries a permission. Any other menu
		/// item, such as a separator, is left as it is.
		/// </summary>
		public void VerifyPermissionForMenuItem(DxMenuItem aMenuItem)
		{
			if (aMenuItem is SgClPMenuItem)
			{
				SgClPMenuItem					 lModelMenuItem	= ( SgClPMenuItem ) aMenuItem;

				lModelMenuItem.VerifyPermission( );
			}
		}
		#endregion

		#region Manager Model Events

		// --------------------
		//    T 0 0 L 
		// --------------------
		protected void ProcessToolModelAdded( object aSource , DxModelUpdatedEventArgs aEvent )
		{
			// The root node's tool children are tagged with SgToolModel, and
			// ProcessToolProjectModelAdded casts every child's Tag to that type.
			SgToolModel						lToolModel = ( SgToolModel ) aEvent.Model;			

			// RootNode comes from the base class. When it is null, the event leaves the tree
			// unchanged.
			DxTreeNode			lDxTreeNode = ( DxTreeNode ) RootNode;	

			if ( lDxTreeNode != null )
			{
				DxTreeNode lToolTreeNode = new DxTreeNode( base.ContainerForm, lToolModel.Name );
				lToolTreeNode.ImageIndex = ( int ) SgClImageIndexName.TOOL;
				lToolTreeNode.SelectedImageIndex = ( int ) SgClImageIndexName.TOOL;
				lToolTreeNode.Tag = lToolModel;			
				AddTreeNode( lDxTreeNode, lToolTreeNode );
				// Selecting the new node makes it the target of the next context menu.
				SetSelectedNode( lToolTreeNode );
			}
		}

		protected void ProcessToolModelRemoved( object aSource , DxModelUpdatedEventArgs aEvent )
		{
			
		}

		protected void ProcessToolModelEdited( object aSource , DxModelUpdatedEventArgs aEvent )
		{
			SgToolModel								lToolModel		= ( SgToolModel ) aEvent.Model;
			// The node is found through the manager's instance for this ID, not through the
			// event's model object.
			DxModel					 				lDxModel		= SgMainModel.MainModel.ToolModelManager.GetModelByID( lToolModel.ID );

			DxTreeNode lDxTreeNode											= ( DxTreeNode ) GetNodeByTag( lDxModel );

			lDxTreeNode.Text = lToolModel.Name;

			// Retagging makes the node carry the edited model, which GetContextMenu and the menu
			// items then receive.
			lDxTreeNode.Tag													= lToolModel;
		}

		// ------------------------------------
		//   T O O L   P R O J E C T
		// ------------------------------------

		protected void ProcessToolProjectModelAdded( object aSource , DxModelUpdatedEventArgs aEvent )
		{
			//busco en que herramienta se ubica el proyecto
			if ( ! ( aEvent.Model is SgToolProjectModel ) )
				return;

			// The project's ToolID decides which tool node becomes its parent.
			SgToolProjectModel						lToolProjectModel		= ( SgToolProjectModel ) aEvent.Model;
			int										lToolID					= lToolProjectModel.ToolID;

			DxTreeNode lToolTreeNode = null;

			// primero obtengo la herramienta del proyecto
			SgToolModel lSgToolModelToSearch = ( SgToolModel ) SgMainModel.MainModel.ToolModelManager.GetModelByID( lToolID );

			// Scans the children of the first top-level node, which Populate fills with tool
			// nodes, and matches by tool ID. Example: a project with ToolID 4 goes under the child
			// whose SgToolModel.ID is 4.
			for ( int i = 0 ; i < Nodes[ 0 ].Nodes.Count ; i++ )
			{
				SgToolModel lSgToolModel = ( SgToolModel ) Nodes[ 0 ].Nodes[ i ].Tag;
				if ( lSgToolModel.ID == lSgToolModelToSearch.ID )
				{
					lToolTreeNode = ( DxTreeNode ) Nodes[ 0 ].Nodes[ i ];
					break;
				}
			}
			
			// When no tool node matches, the project is not shown.
			if ( lToolTreeNode == null )
				return;

			// creo el treenode que le correponde con los datos del proyecto
			DxTreeNode lToolProjectTreeNode = ( DxTreeNode ) CreateToolProjectTreeNode( lToolProjectModel );
			AddTreeNode( lToolTreeNode , lToolProjectTreeNode );
		}

		protected void ProcessToolProjectModelRemoved( object aSource , DxModelUpdatedEventArgs aEvent )
		{
			if ( ! ( aEvent.Model is SgToolProjectModel ) )
				return;

			SgToolProjectModel						lToolProjectModel			= ( SgToolProjectModel ) aEvent.Model;
			// The node is found by the event's model object, and its removal is delegated to the
			// base class's RemoveTreeNode.
			DxTreeNode								lToolProjectNode	= ( DxTreeNode ) GetNodeByTag( lToolProjectModel );

			RemoveTreeNode( lToolProjectNode );
		}


		protected void ProcessToolProjectFileModelEdited( object aSource , DxModelUpdatedEventArgs aEvent )
		{
			//Modified Check In, Check Out
			if ( aEvent.Model is SgToolProjectFileModel )
			{
				SgToolProjectFileModel						lModel			= ( SgToolProjectFileModel ) aEvent.Model;
				// The node is found through the manager's instance for this file ID. It is then
				// retagged with the event's model so that later menus read the new CurrentUserID.
				DxTreeNode									lNode			= ( DxTreeNode ) GetNodeByTag( SgMainModel.MainModel.ToolProjectFileModelManager.GetModelByID( lModel.ID ) );

				// A positive holder ID shows the checked-out icon. Zero or less shows the
				// checked-in one.
				if ( lModel.CurrentUserID > 0 )
					SetCheckoutNodeImage( lNode );
				else
					SetCheckinNodeImage( lNode );    

				lNode.Tag													= lModel;
			}
		}

		// ToolProjectFile
		private void ToolProjectFileModelManager_ModelAdded( object aSource , DxModelUpdatedEventArgs aEventArgs )
		{
			SgToolProjectFileModel						lToolProjectFileModel	= ( SgToolProjectFileModel ) aEventArgs.Model;
			
			// The parent project is resolved through the file's ToolProjectID, and its node is
			// then found by that project model as Tag.
			SgToolProjectModel	lToolProjectModel										= ( SgToolProjectModel ) SgMainModel.MainModel.ToolProjectModelManager.GetModelByID( lToolProjectFileModel.ToolProjectID );

			DxTreeNode lToolProjectsNode												= ( DxTreeNode ) GetNodeByTag( lToolProjectModel );
			
			// File leaves are labelled with the file path, the same way LoadToolProjectFiles
			// labels them.
			DxTreeNode lLeaf															= new DxTreeNode( ContainerForm, lToolProjectFileModel.FilePath );
			lLeaf.Tag																	= lToolProjectFileModel;

			if ( lToolProjectFileModel.CurrentUserID > 0 )
				SetCheckoutNodeImage( lLeaf );
			else
				SetCheckinNodeImage( lLeaf );    

			// The add goes through ToolProjectNodeAdd, which moves to the control's thread when
			// needed, instead of calling AddTreeNode directly.
			ToolProjectNodeAdd( lToolProjectsNode , lLeaf );
		}

		private delegate void AddToolProjectNodeInvoker( TreeNode root , TreeNode leaf );
		/// <summary>
		/// When called from a thread other than the one that owns the control, the add is re-posted
		/// with Control.Invoke. That call blocks until the UI thread has added the node. Otherwise
		/// the node is added directly.
		/// </summary>
		public void ToolProjectNodeAdd( TreeNode root , TreeNode leaf )
		{
			if( this.InvokeRequired )
			{
				AddToolProjectNodeInvoker					  lDelegate		= new AddToolProjectNodeInvoker( ProcessToolProjectNodeAdd );
				this.Invoke( lDelegate, new object[ ] { root, leaf } );
				return;
			}

			ProcessToolProjectNodeAdd( root, leaf );
		}

		private void ProcessToolProjectNodeAdd( TreeNode root, TreeNode leaf )
		{
			root.Nodes.Add( leaf );
		}				
		#endregion
		
		#region Populate TreeView

		// ----------------------------------------------------
		// The purpose of this class is to Populate the main	
		// tree with the data from the database							
		//																								
		// No need of doing anything here, just add nodes for
		// new classes																					
		//
		// Usualy see that when you define a new Node, that you
		// give it the right representation image					
		// ----------------------------------------------------

		// -------------------------------------
		//   T O O L S
		// -------------------------------------
		protected void PopulateTools( SgMainModel aMainModel )
		{
			// The root is tagged with the tool model manager, which is how GetContextMenu
			// recognises it.
			mToolTreeNode								= new DxTreeNode( base.ContainerForm, "Herramientas" );
			mToolTreeNode.ImageIndex					= ( int ) SgClImageIndexName.TOOLS_ROOT;
			mToolTreeNode.SelectedImageIndex			= ( int ) SgClImageIndexName.TOOLS_ROOT;
			mToolTreeNode.Tag							= aMainModel.ToolModelManager;

			Nodes.Add( mToolTreeNode );

			// Fills the root with tools, projects and files, and only then expands the whole tree
			// so every level is visible after loading.
			PopulateTools( mToolTreeNode, aMainModel );

			mToolTreeNode.ExpandAll( );
		}

		/// <summary>
		/// Builds each tool node and then loads its projects under it, so the tree is built
		/// depth-first, one tool at a time.
		/// </summary>
		protected void PopulateTools( TreeNode aNode, SgMainModel aMainModel )
		{
			IList										lSgToolModels	= aMainModel.ToolModelManager.GetModels( );

			int											lLength			= lSgToolModels.Count;
			SgToolModel									lSgToolModel;

			DxTreeNode									lNewToolNode;

			for ( int i = 0 ; i < lLength ; i++ )
			{
				lSgToolModel							= ( SgToolModel ) lSgToolModels[ i ];

				lNewToolNode							= new DxTreeNode( ContainerForm, lSgToolModel.Name );
				lNewToolNode.Tag						= lSgToolModel;
				lNewToolNode.ImageIndex					= ( int ) SgClImageIndexName.TOOL;
				lNewToolNode.SelectedImageIndex			= ( int ) SgClImageIndexName.TOOL;

				AddTreeNode( aNode, lNewToolNode );

				LoadToolProjects( lNewToolNode, lSgToolModel.ID, aMainModel );
			}
		}

		/// <summary>
		/// Walks the full project list once per tool and keeps the projects whose ToolID matches.
		/// Example: 3 tools and 10 projects make 30 comparisons, and each project ends up under
		/// exactly one matching tool.
		/// </summary>
		protected void LoadToolProjects( TreeNode aNode, int aToolId, SgMainModel aMainModel )
		{
			IList									lSgToolProjectModels	= aMainModel.ToolProjectModelManager.GetModels( );
			
			int										lLength					= lSgToolProjectModels.Count;
			SgToolProjectModel						lSgToolProjectModel;
			DxTreeNode								lNewToolProjectNode;
			for ( int i = 0 ; i < lLength ; i++ )
			{
				lSgToolProjectModel					= ( SgToolProjectModel ) lSgToolProjectModels[ i ];

				if ( lSgToolProjectModel.ToolID == aToolId )
				{
					lNewToolProjectNode				= new DxTreeNode( ContainerForm , lSgToolProjectModel.Name );
					lNewToolProjectNode.Tag			= lSgToolProjectModel;
					lNewToolProjectNode.ImageIndex			= ( int ) SgClImageIndexName.TOOL_PROJECT;
					lNewToolProjectNode.SelectedImageIndex	= ( int ) SgClImageIndexName.TOOL_PROJECT;

					AddTreeNode( aNode, lNewToolProjectNode );

					// LoadToolProjectFile
					LoadToolProjectFiles( lNewToolProjectNode, lSgToolProjectModel.ID );
				}
			}
		}
		// ------------------------------------
		//   T O O L    P R O J E C T   F I L E
		//-------------------------------------
		public void LoadToolProjectFiles( TreeNode aNode, int aToolProjectModelID )
		{

			// Unlike projects, files are fetched already filtered by project ID from the file
			// manager.
			IList										lSgToolProjectFile				= SgMainModel.MainModel.ToolProjectFileModelManager.GetProjectFileModelsByProjectID( aToolProjectModelID );

			int											lLength							= lSgToolProjectFile.Count;
			SgToolProjectFileModel						lSgToolProjectFileModel;
			DxTreeNode									lNewToolProjectFileNode;

			for ( int i = 0 ; i < lLength ; i++ )
			{
				lSgToolProjectFileModel					= ( SgToolProjectFileModel ) lSgToolProjectFile[ i ];

				lNewToolProjectFileNode					= new DxTreeNode( ContainerForm, lSgToolProjectFileModel.FilePath );
				lNewToolProjectFileNode.Tag				= lSgToolProjectFileModel;

				// Same holder-to-icon rule as the file edit and add handlers.
				if ( lSgToolProjectFileModel.CurrentUserID > 0 )
					SetCheckoutNodeImage( lNewToolProjectFileNode );
				else
					SetCheckinNodeImage( lNewToolProjectFileNode );    

				AddTreeNode( aNode, lNewToolProjectFileNode );
			}
		}

		/// <summary>
		/// Checked-in files show the EXCEL_FILE icon.
		/// </summary>
		protected void SetCheckinNodeImage( TreeNode aNode )
		{
			aNode.ImageIndex											= ( int ) SgClImageIndexName.EXCEL_FILE ;
			aNode.SelectedImageIndex									= ( int ) SgClImageIndexName.EXCEL_FILE ;
		}

		protected void SetCheckoutNodeImage( TreeNode aNode )
		{
			aNode.ImageIndex											= ( int ) SgClImageIndexName.TOOL_PROJECT_FILE_CHECKED_OUT ;
			aNode.SelectedImageIndex									= ( int ) SgClImageIndexName.TOOL_PROJECT_FILE_CHECKED_OUT ;
		}

		/// <summary>
		/// Returned as TreeNode, so callers cast it back to DxTreeNode.
		/// </summary>
		protected TreeNode CreateToolProjectTreeNode( SgToolProjectModel aModel )
		{
			DxTreeNode			lDxTreeNode = new DxTreeNode( ContainerForm , aModel.Name );
			lDxTreeNode.ImageIndex = ( int ) SgClImageIndexName.TOOL_PROJECT;
			lDxTreeNode.SelectedImageIndex = ( int ) SgClImageIndexName.TOOL_PROJECT;
			lDxTreeNode.Tag = aModel;

			return lDxTreeNode;
		}

		// ----------------------------------------------------
		// ApplyUserRoleRights
		// -------------------------------
		//
		// Discards the cached context menus so that they are
		// rebuilt with the current user's permissions.
		//
		// ----------------------------------------------------

		public void ApplyUserRoleRights( )
		{
			// The file menu's field becoming null means the next access skips the block at the top
			// of its getter that re-enables and re-checks items 2 and 3 on the previous menu.
			mToolModelManagerContextMenu					= null;
			mToolProjectModelManagerContextMenu				= null;
			mToolProjectFileModelManagerContextMenu			= null;
		}
		#endregion		
	}
}
