/*
 * Shows folders, data marts and cubes as a tree under one fixed top node, lets the user pick a
 * cube, and keeps the tree in step with the shared main model. The constructor builds the image
 * list, then fills the tree from the folder, data-mart and cube managers of SgMainModel.MainModel,
 * then subscribes to their add, edit, remove and cube-state events. Each node's Tag holds the
 * model it shows, and every handler finds its node by that tag through GetNodeByTag. Cube icons
 * are picked from cube state through fixed positions in the image list. ValidateControl reports an
 * error unless the selected node is a cube in the Created state.
 */
using System;
using System.Windows.Forms;
using System.Collections;

using Minevan.Core.Data;
using Minevan.Core.UI;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.App;


namespace Minevan.Rentalin.Client.UI.Controls {
	/// <summary>
	/// Tree control whose nodes carry their models in Tag; the selection is meant to be a cube.
	/// </summary>
	public class SgClSelectDataMartCubeTreeView : DxTreeView {

		//================================================================================ 
		// PROTECTED ATTRIBUTES
		//================================================================================ 

		protected DxTreeNode mDataMartTreeNode;


		//================================================================================ 
		// CONSTRUCTORS
		//================================================================================ 

		public SgClSelectDataMartCubeTreeView( DxForm aContainerForm ) : base(aContainerForm) {
			// The image list must exist before Populate, because nodes are given image indices as
			// they are created. Events are wired last, so no handler runs before the initial tree
			// is built.
			PopulateImageList();
			Populate();
			InitEvents();
		}


		//================================================================================ 
		// INITIALIZATION METHODS
		//================================================================================ 

		protected void InitEvents() {
			SgMainModel vMainModel = SgMainModel.MainModel;

			// Each add, edit and remove event of the three managers gets its own handler. All of
			// them look up nodes by the model stored in Tag.
			vMainModel.FolderModelManager.ModelAdded += new DxModelUpdateEventHandler(this.ProcessFolderModelAdded);
			vMainModel.FolderModelManager.ModelEdited += new DxModelUpdateEventHandler(this.ProcessFolderModelEdited);
			vMainModel.FolderModelManager.ModelRemoved += new DxModelUpdateEventHandler(this.ProcessFolderModelRemoved);
			vMainModel.DataMartModelManager.ModelAdded += new DxModelUpdateEventHandler(this.ProcessDataMartModelAdded);
			vMainModel.DataMartModelManager.ModelEdited += new DxModelUpdateEventHandler(this.ProcessDataMartModelEdited);
			vMainModel.DataMartModelManager.ModelRemoved += new DxModelUpdateEventHandler(this.ProcessDataMartModelRemoved);
			vMainModel.CubeModelManager.ModelAdded += new DxModelUpdateEventHandler(this.ProcessCubeModelAdded);
			vMainModel.CubeModelManager.ModelEdited += new DxModelUpdateEventHandler(this.ProcessCubeModelEdited);
			vMainModel.CubeModelManager.ModelRemoved += new DxModelUpdateEventHandler(this.ProcessCubeModelRemoved);
			((SgClCubeModelManager) vMainModel.CubeModelManager).ModelStateChanged += new DxModelUpdateEventHandler(this.ProcessCubeStateChanged);
			((SgClCubeModelManager) vMainModel.CubeModelManager).ModelLocalStateChanged += new DxModelUpdateEventHandler(this.ProcessCubeLocalStateChanged);
		}
		
		protected void ProcessCubeStateChanged(object aSource, DxModelUpdatedEventArgs aEvent) {
			SgCubeModel vModel = (SgCubeModel) aEvent.Model;
			// The node is looked up by the instance the manager holds for this ID, not by the
			// event's object. When the lookup yields null the cube is not shown and nothing
			// changes.
			DxTreeNode vNode = (DxTreeNode) GetNodeByTag(SgMainModel.MainModel.CubeModelManager.GetModelByID(vModel.ID));

			if( vNode == null ) {
				return;
			}

			vNode.Text = vModel.Name;
			// Tag is replaced with the event's model, so later lookups by tag find this instance.
			vNode.Tag = vModel;

			// Created maps to 4 (Cube16), NotCreated to 9, Failed to 10 and Building to 11. Any
			// other state, Downloading included, falls back to 4.
			switch( vModel.CubeState ) {
				case SgCubeState.Created:
					vNode.ImageIndex = 4;
					vNode.SelectedImageIndex = 4;
					break;
				case SgCubeState.NotCreated:
					vNode.ImageIndex = 9;
					vNode.SelectedImageIndex = 9;
					break;
				case SgCubeState.Failed:
					vNode.ImageIndex = 10;
					vNode.SelectedImageIndex = 10;
					break;
				case SgCubeState.Building:
					vNode.ImageIndex = 11;
					vNode.SelectedImageIndex = 11;
					break;
				default:
					vNode.ImageIndex = 4;
					vNode.SelectedImageIndex = 4;
					break;
			}
		}
		
		protected void ProcessCubeLocalStateChanged(object aSource, DxModelUpdatedEventArgs aEvent) {
			SgCubeModel vModel = (SgCubeModel) aEvent.Model;
			DxTreeNode vNode = (DxTreeNode) GetNodeByTag(SgMainModel.MainModel.CubeModelManager.GetModelByID(vModel.ID));

			if( vNode == null ) {
				return;
			}

			vNode.Text = vModel.Name;
			vNode.Tag = vModel;

			// A local download outranks the server state. A cube with CubeLocalState Downloading
			// shows icon 14 (CubeDownloading16) whatever its CubeState is; otherwise the usual
			// state mapping applies.
			if( vModel.CubeLocalState == SgCubeState.Downloading ) {
				vNode.ImageIndex = 14;
				vNode.SelectedImageIndex = 14;
				return;
			}

			switch( vModel.CubeState ) {
				case SgCubeState.Created:
					vNode.ImageIndex = 4;
					vNode.SelectedImageIndex = 4;
					break;
				case SgCubeState.NotCreated:
					vNode.ImageIndex = 9;
					vNode.SelectedImageIndex = 9;
					break;
				case SgCubeState.Failed:
					vNode.ImageIndex = 10;
					vNode.SelectedImageIndex = 10;
					break;
				case SgCubeState.Building:
					vNode.ImageIndex = 11;
					vNode.SelectedImageIndex = 11;
					break;
				default:
					vNode.ImageIndex = 4;
					vNode.SelectedImageIndex = 4;
					break;
			}
		}

		protected void ProcessFolderModelAdded(object aSource, DxModelUpdatedEventArgs aEvent) {
			SgFolderModel vModel = (SgFolderModel) aEvent.Model;

			// Only folders of type Folder appear in this tree. The add, edit and remove handlers
			// all skip other folder types.
			if( vModel.Type != SgFolderType.Folder ) {
				return;
			}

			int vParentFolderID  = vModel.ParentFolderID;

			DxTreeNode  vParentNode;

			// If no node is tagged with the parent folder's model, the new folder is attached
			// under RootNode instead.
			vParentNode = (DxTreeNode) GetNodeByTag(SgMainModel.MainModel.FolderModelManager.GetModelByID(vParentFolderID));


			if( vParentNode == null ) {
				vParentNode = (DxTreeNode) RootNode;
			}

			// CreateFolderTreeNode returns an empty node. Data marts and subfolders are not loaded
			// here the way PopulateFolders loads them.
			AddTreeNode(vParentNode, CreateFolderTreeNode(vModel));
		}

		protected void ProcessFolderModelRemoved(object aSource, DxModelUpdatedEventArgs aEvent) {
			SgFolderModel vModel = (SgFolderModel) aEvent.Model;

			if( vModel.Type != SgFolderType.Folder ) {
				return;
			}

			// The event's own model object is used as the lookup key, so it must be the instance
			// stored in the node's Tag.
			DxTreeNode vNode = (DxTreeNode) GetNodeByTag(vModel);

			RemoveTreeNode(vNode);
		}

		protected void ProcessFolderModelEdited(object aSource, DxModelUpdatedEventArgs aEvent) {
			SgFolderModel vModel = (SgFolderModel) aEvent.Model;

			if( vModel.Type != SgFolderType.Folder ) {
				return;
			}
		
			DxTreeNode vNode = (DxTreeNode) GetNodeByTag(vModel);

			vNode.Text = vModel.Name;
			vNode.Tag = vModel;
		}

		protected void ProcessDataMartModelAdded(object aSource, DxModelUpdatedEventArgs aEventArgs) {
			SgDataMartModel vModel = (SgDataMartModel) aEventArgs.Model;
			// A new data mart goes under the node of the folder named by its FolderID.
			// CreateDataMartTreeNode also loads the cubes the mart already has.
			SgFolderModel vFolderModel = (SgFolderModel) SgMainModel.MainModel.FolderModelManager.GetModelByID(vModel.FolderID);
			DxTreeNode vFolderNode = (DxTreeNode) GetNodeByTag(vFolderModel);

			AddTreeNode(vFolderNode, CreateDataMartTreeNode(vModel));
		}

		protected void ProcessDataMartModelEdited(object aSource, DxModelUpdatedEventArgs aEventArgs) {
			SgDataMartModel vModel = (SgDataMartModel) aEventArgs.Model;

			// Edits to a data mart that is not shown are ignored.
			DxTreeNode vNode = (DxTreeNode) GetNodeByTag(SgMainModel.MainModel.DataMartModelManager.GetModelByID(vModel.ID));

			if( vNode == null ) {
				return;
			}

			vNode.Text = vModel.Name;
			vNode.Tag = vModel;
		}

		protected void ProcessDataMartModelRemoved(object aSource, DxModelUpdatedEventArgs aEventArgs) {
			SgDataMartModel vModel = (SgDataMartModel) aEventArgs.Model;
			DxTreeNode vNode = (DxTreeNode) GetNodeByTag(vModel);

			RemoveTreeNode(vNode);
		}

		protected void ProcessCubeModelAdded(object aSource, DxModelUpdatedEventArgs aEvent) {
			SgCubeModel vModel = (SgCubeModel) aEvent.Model;
			// The cube is placed under the node of its data mart. If that mart is not in the tree,
			// the cube is not added.
			SgDataMartModel vDataMartModel = (SgDataMartModel) SgMainModel.MainModel.DataMartModelManager.GetModelByID(vModel.DataMartID);
			DxTreeNode vDataMartNode = (DxTreeNode) GetNodeByTag(vDataMartModel);

			if( vDataMartNode == null ) {
				return;
			}

			AddTreeNode(vDataMartNode, CreateCubeTreeNode(vModel));
		}

		protected void ProcessCubeModelEdited(object aSource, DxModelUpdatedEventArgs aEvent) {
			SgCubeModel vModel = (SgCubeModel) aEvent.Model;

			DxTreeNode vNode = (DxTreeNode) GetNodeByTag(SgMainModel.MainModel.CubeModelManager.GetModelByID(vModel.ID));

			if( vNode == null ) {
				return;
			}

			vNode.Text = vModel.Name;
			vNode.Tag = vModel;

			// Unlike ProcessCubeStateChanged, this mapping handles Downloading itself, showing
			// icon 14.
			switch( vModel.CubeState ) {
				case SgCubeState.Created:
					vNode.ImageIndex = 4;
					vNode.SelectedImageIndex = 4;
					break;
				case SgCubeState.NotCreated:
					vNode.ImageIndex = 9;
					vNode.SelectedImageIndex = 9;
					break;
				case SgCubeState.Failed:
					vNode.ImageIndex = 10;
					vNode.SelectedImageIndex = 10;
					break;
				case SgCubeState.Building:
					vNode.ImageIndex = 11;
					vNode.SelectedImageIndex = 11;
					break;
				case SgCubeState.Downloading:
					vNode.ImageIndex = 14;
					vNode.SelectedImageIndex = 14;
					break;
				default:
					vNode.ImageIndex = 4;
					vNode.SelectedImageIndex = 4;
					break;
			}
		}
		
		protected void ProcessCubeModelRemoved(object aSource, DxModelUpdatedEventArgs aEvent) {
			SgCubeModel vModel = (SgCubeModel) aEvent.Model;
			DxTreeNode vNode = (DxTreeNode) GetNodeByTag(vModel);

			if( vNode == null ) {
				return;
			}

			// Removal is skipped when the cube has no node.
			RemoveTreeNode(vNode);
		}

		protected void PopulateImageList() {
			// The order of the Add calls fixes each image's index: ClosedFolder16=0,
			// OpenFolder16=1, DataMart16=2, Cube16=4, CubeNotCreated16=9, CubeFailed16=10,
			// CubeBuilding16=11, CubeDownloading16=14, DataMartMain16=15. Inserting or reordering
			// images shifts every index the node code relies on.
			ImageList = new ImageList();

			ImageList.ColorDepth = ColorDepth.Depth32Bit;
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("ClosedFolder16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("OpenFolder16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("DataMart16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("DataBase16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("Cube16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("Task16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("Job16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("TaskQueued16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("TaskRunning16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("CubeNotCreated16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("CubeFailed16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("CubeBuilding16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("JobQueued16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("JobRunning16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("CubeDownloading16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("DataMartMain16"));
		}


		//================================================================================ 
		// PUBLIC METHODS
		//================================================================================ 

		public override void Populate() {
			// Rebuilds from the shared main model. Only data marts inside folders are reached,
			// through PopulateFolders.
			PopulateFolders(SgMainModel.MainModel);
		}


		//================================================================================ 
		// PROTECTED METHODS
		//================================================================================ 

		protected void PopulateFolders( SgMainModel aMainModel ) {
			// The fixed top node uses icon 15 and is tagged with the data-mart manager rather than
			// a model. ValidateControl therefore rejects it as a selection.
			mDataMartTreeNode = new DxTreeNode(ContainerForm, "Módulos de información");
			mDataMartTreeNode.ImageIndex = 15;
			mDataMartTreeNode.SelectedImageIndex = 15;
			mDataMartTreeNode.Tag = aMainModel.DataMartModelManager;
			Nodes.Add(mDataMartTreeNode);
						
			// A null folder means top level: PopulateFolders turns it into parent ID 0.
			PopulateFolders(mDataMartTreeNode, null);

			mDataMartTreeNode.ExpandAll();
		}

		protected void PopulateFolders( TreeNode aNode, SgFolderModel aFolderModel ) {
			ISgFolderModelManager vFolderModelManager = SgMainModel.MainModel.FolderModelManager;
			// Zero is the parent ID asked for when listing top-level folders.
			int vFolderId = ( aFolderModel == null ) ? 0 : aFolderModel.ID;
			IList vFolderModels = vFolderModelManager.GetModelsByParentFolderID(vFolderId, SgFolderType.Folder);

			int vFolderModelsCount = vFolderModels.Count;
			for( int i = 0; i < vFolderModelsCount; i++ ) {
				SgFolderModel vModel = (SgFolderModel) vFolderModels[i];
				DxTreeNode vNode = new DxTreeNode(ContainerForm, vModel.Name);

				vNode.ImageIndex = 0;
				vNode.SelectedImageIndex = 1;	
				vNode.Tag = vModel;

				// Each folder's data marts are added before its subfolders, so marts come first
				// under a folder. The whole subtree is filled before the node is attached to its
				// parent.
				PopulateDataMarts(vNode, vModel);
				PopulateFolders(vNode, vModel);

				AddTreeNode(aNode, vNode);
			}

			// Every level is expanded as it is built, and the caller also calls ExpandAll on the
			// top node.
			aNode.Expand();
		}

		protected void PopulateDataMarts( TreeNode aNode, SgFolderModel aFolderModel ) {
			ISgDataMartModelManager vDataMartModelManager = SgMainModel.MainModel.DataMartModelManager;
			ISgCubeModelManager vCubeModelManager = SgMainModel.MainModel.CubeModelManager;
			// aFolderModel is dereferenced, so a real folder is required. PopulateFolders only
			// ever passes a folder taken from the manager's list.
			int vFolderId = aFolderModel.ID;
			IList vDataMartModels = vDataMartModelManager.GetModelsByFolderID(vFolderId);

			int vDataMartModelsCount = vDataMartModels.Count;
			for( int i = 0; i < vDataMartModelsCount; i++ ) {
				AddTreeNode(aNode, CreateDataMartTreeNode((SgDataMartModel) vDataMartModels[i]));
			}
		}

		protected void PopulateCubes( TreeNode aNode, SgDataMartModel aModel ) {
			ISgCubeModelManager vCubeModelManager = SgMainModel.MainModel.CubeModelManager;
			IList vCubeModels = vCubeModelManager.GetModelsByDataMartID(aModel.ID);

			// A null list from the manager counts as zero cubes.
			int vCubeModelsCount = ( vCubeModels == null ) ? 0 : vCubeModels.Count;
			for( int i = 0; i < vCubeModelsCount; i++ ) {
				SgCubeModel vCubeModel = (SgCubeModel) vCubeModels[i];
				AddTreeNode(aNode, CreateCubeTreeNode(vCubeModel));
			}

			aNode.Expand();		
		}

		protected TreeNode CreateFolderTreeNode( SgFolderModel aModel ) {
			DxTreeNode vFolderNode = new DxTreeNode(ContainerForm, aModel.Name);

			vFolderNode.ImageIndex = 0;
			vFolderNode.SelectedImageIndex = 1;
			vFolderNode.Tag = aModel;

			return vFolderNode;
		}

		protected TreeNode CreateDataMartTreeNode(SgDataMartModel aModel) {
			DxTreeNode vDataMartNode = new DxTreeNode(ContainerForm, aModel.Name);
			vDataMartNode.Tag = aModel;
			vDataMartNode.ImageIndex = 2;
			vDataMartNode.SelectedImageIndex = 2;

			// Cubes load as soon as a data mart node is created, so the first Populate builds the
			// whole tree in one pass.
			PopulateCubes(vDataMartNode, aModel);

			return vDataMartNode;
		}

		protected TreeNode CreateCubeTreeNode(SgCubeModel aCubeModel) {
			DxTreeNode vCubeNode = new DxTreeNode(ContainerForm, aCubeModel.Name);

			// Same mapping as ProcessCubeModelEdited: Downloading maps to 14 and unknown states to
			// 4. Only CubeState is read here, not CubeLocalState.
			switch( aCubeModel.CubeState ) {
				case SgCubeState.Created:
					vCubeNode.ImageIndex = 4;
					vCubeNode.SelectedImageIndex = 4;
					break;
				case SgCubeState.NotCreated:
					vCubeNode.ImageIndex = 9;
					vCubeNode.SelectedImageIndex = 9;
					break;
				case SgCubeState.Failed:
					vCubeNode.ImageIndex = 10;
					vCubeNode.SelectedImageIndex = 10;
					break;
				case SgCubeState.Building:
					vCubeNode.ImageIndex = 11;
					vCubeNode.SelectedImageIndex = 11;
					break;
				case SgCubeState.Downloading:
					vCubeNode.ImageIndex = 14;
					vCubeNode.SelectedImageIndex = 14;
					break;
				default:
					vCubeNode.ImageIndex = 4;
					vCubeNode.SelectedImageIndex = 4;
					break;
			}

			// The cube model is stored in Tag so the cube handlers and ValidateControl can find
			// and test this node.
			vCubeNode.Tag = aCubeModel;

			return vCubeNode;
		}

		public override void ValidateControl( ArrayList aErrorControls ) {
			// The || order keeps SelectedNode.Tag from being read when nothing is selected.
			// Folders, data marts and the fixed top node fail the SgCubeModel test and raise the
			// same error.
			if( RootNode == SelectedNode || SelectedNode == null || (! ( SelectedNode.Tag is SgCubeModel )) ) {
				aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "Una base de datos debe ser seleccionado como fuente de datos del reporte"));
				return;
			}

			// Only a cube whose CubeState is Created passes. Any other state adds exactly one
			// error message.
			if( ! ((SgCubeModel)SelectedNode.Tag).CubeState.Equals(SgCubeState.Created) ) {
				string vErrorMessage = "";

				// The local download check runs first, matching the icon logic. For example, a
				// cube with CubeState Building that is also downloading locally gets the download
				// message, not the building one.
				if( ((SgCubeModel)SelectedNode.Tag).CubeLocalState == SgCubeState.Downloading ) {
					vErrorMessage = "La base de datos esta siendo descargada en estos momentos";
				}
				else {
					switch( ((SgCubeModel)SelectedNode.Tag).CubeState ) {
						case SgCubeState.NotCreated:
							vErrorMessage = "La base de datos no fue creada físicamente todavía";
							break;
						case SgCubeState.Failed:
							vErrorMessage = "La base de datos no pudo ser creada físicamente";
							break;
						case SgCubeState.Building:
							vErrorMessage = "La base de datos esta en construcción";
							break;
						default:
							vErrorMessage = "La base de datos en que estado se encontrara";
							break;
					}								
				}

				// Errors go into the caller's list rather than being thrown, so several controls
				// can be checked in one pass.
				aErrorControls.Add(new DxControlValidateErrorDescriptor(this, vErrorMessage));
			}
		}

	}
}
