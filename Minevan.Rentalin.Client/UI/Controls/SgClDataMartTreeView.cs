/*
 * Shows data-mart folders, data marts and their cubes as a tree, and in the SGEN_AEX edition also
 * jobs and their tasks. Populate builds the whole tree from SgMainModel and then calls InitEvents,
 * so that add, edit and remove events from the model managers keep single nodes in step
 * afterwards. Each node's Tag holds the model or manager it stands for. Handlers find nodes
 * through GetNodeByTag on that Tag, and GetContextMenu picks a menu by the Tag's type. Every icon
 * is a position in the ImageList filled by the constructor, and each menu item is enabled or
 * disabled through its permission model.
 */
using System;
using System.Windows.Forms;

using Minevan.Core.Data;
using Minevan.Core.UI;

using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.Managers;
using Minevan.Rentalin.Client.UI.Controls.Permissions;

namespace Minevan.Rentalin.Client.UI.Controls
{
	/// <summary>
	/// Tree control whose nodes are tagged with folder, data mart, job, task and cube models, or
	/// with their managers for the root and group nodes. That Tag is the only link between a node
	/// and the data behind it, so any code that re-tags a node decides how it is found later.
	/// </summary>
	public class SgClDataMartTreeView : SgClTreeView
	{
		/// <summary>
		/// Root node. PopulateFolders(SgMainModel) creates it and tags it with the
		/// DataMartModelManager, so right-clicking it gives the data-mart manager menu.
		/// </summary>
		protected DxTreeNode mDataMartTreeNode;
		/// <summary>
		/// Backing fields for the context menus. Some getters build a new menu on every read and
		/// overwrite their field. Others build the menu only while the field is null and then reuse
		/// it until ApplyUserRoleRights clears it.
		/// </summary>
		protected DxContextMenu mFolderModelContextMenu;
		protected DxContextMenu mDataMartModelManagerContextMenu;
		protected DxContextMenu mDataMartModelContextMenu;
		protected DxContextMenu mRepositoryModelManagerContextMenu;
		protected DxContextMenu mRepositoryModelContextMenu;
		protected DxContextMenu mJobModelManagerContextMenu;
		protected DxContextMenu mJobModelContextMenu;
		protected DxContextMenu mTaskModelContextMenu;
		protected DxContextMenu mCubeModelManagerContextMenu;
		protected DxContextMenu mCubeModelContextMenu;
        /// <summary>
        /// Menu used for data marts whose CanBeModified is false. It is built once while null, and
        /// ApplyUserRoleRights does not reset this field.
        /// </summary>
        protected DxContextMenu mDataMartModelContextMenuGrabar;

        /// <summary>
        /// Only prepares the control: it sets the view action, clears the menu fields and loads the
        /// icons. Populate must be called afterwards to build nodes and subscribe to model events.
        /// </summary>
        public SgClDataMartTreeView(DxForm aContainerForm) : base(aContainerForm)
        {
            this.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.VIEW_DATA_MARTS);

            mFolderModelContextMenu = null;
			mDataMartModelManagerContextMenu = null;
			mDataMartModelContextMenu = null;
			mRepositoryModelManagerContextMenu = null;
			mRepositoryModelContextMenu = null;
			mJobModelManagerContextMenu = null;
			mJobModelContextMenu = null;
			mTaskModelContextMenu = null;
			mCubeModelManagerContextMenu = null;
			mCubeModelContextMenu = null;
            mDataMartModelContextMenuGrabar=null;

			// Must run before any node is created, because every ImageIndex set later refers to
			// positions in this list.
			PopulateImageList();
		}

		/// <summary>
		/// Each image's index is the order in which it is added, starting at 0. All ImageIndex
		/// values in this class are these positions, so inserting, removing or reordering an Add
		/// shifts every icon after it. Jobs use positions 5, 7 and 8, and tasks use 6, 12 and 13.
		/// </summary>
		protected void PopulateImageList()
		{
			this.ImageList = new ImageList();
			this.ImageList.ColorDepth = ColorDepth.Depth32Bit;

			// 0. Closed folder    16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("ClosedFolder16"));

			// 1. Open Folder      16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("OpenFolder16"));

			// 2. Data Mart         16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("DataMart16"));

			// 3. DataBase        16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("DataBase16"));

			// 4. Cube     16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("Cube16"));

			// 5. Task     16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("Task16"));

			// 6. Job     16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("Job16"));

			// 7. Queued Task Module     16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("TaskQueued16"));

			// 8. Running Task Module     16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("TaskRunning16"));

			// 9. Cube Not Created     16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("CubeNotCreated16"));

			// 10. Cube Failed     16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("CubeFailed16"));

			// 11. Cube Building     16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("CubeBuilding16"));

			// 12. Queued Job Module     16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("JobQueued16"));

			// 13. Running Job Module     16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("JobRunning16"));

			// 14. Cube Downloading     16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("CubeDownloading16"));

			// 15. Data Mart Root     16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("DataMartRoot16"));

			// 16. Job Folder     16x16
			this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("JobMain16"));

            // 17. Cube Folder     16x16
            this.ImageList.Images.Add(this.mContainerForm.ResourceManager.GetImage("CubeMain16"));
		}

		/// <summary>
		/// Subscribes the handlers that keep the tree in step with the model managers. Populate
		/// calls it once, after the initial build. Each further call adds every handler again, so
		/// each event would then be handled more than once.
		/// </summary>
		protected void InitEvents()
		{
			SgMainModel lMainModel = SgMainModel.MainModel;

			lMainModel.FolderModelManager.ModelAdded += new DxModelUpdateEventHandler(this.ProcessFolderModelAdded);
			lMainModel.FolderModelManager.ModelEdited += new DxModelUpdateEventHandler(this.ProcessFolderModelEdited);
			lMainModel.FolderModelManager.ModelRemoved += new DxModelUpdateEventHandler(this.ProcessFolderModelRemoved);

			lMainModel.DataMartModelManager.ModelAdded += new DxModelUpdateEventHandler(this.ProcessDataMartModelAdded);
			lMainModel.DataMartModelManager.ModelEdited += new DxModelUpdateEventHandler(this.ProcessDataMartModelEdited);
			lMainModel.DataMartModelManager.ModelRemoved += new DxModelUpdateEventHandler(this.ProcessDataMartModelRemoved);

			// Job and task events are wired only in this edition, because only
			// CreateDataMartTreeNode under this edition builds the job group nodes those handlers
			// add to.
			if (SgClApplication.Application.Edition == SgEdition.SGEN_AEX)
			{
				lMainModel.JobModelManager.ModelAdded += new DxModelUpdateEventHandler(this.ProcessJobModelAdded);
				lMainModel.JobModelManager.ModelEdited += new DxModelUpdateEventHandler(this.ProcessJobModelEdited);
				lMainModel.JobModelManager.ModelRemoved += new DxModelUpdateEventHandler(this.ProcessJobModelRemoved);

				lMainModel.TaskModelManager.ModelAdded += new DxModelUpdateEventHandler(this.ProcessTaskModelAdded);
				lMainModel.TaskModelManager.ModelEdited += new DxModelUpdateEventHandler(this.ProcessTaskModelEdited);
				lMainModel.TaskModelManager.ModelRemoved += new DxModelUpdateEventHandler(this.ProcessTaskModelRemoved);
			}

			// Besides add, edit and remove, the cube manager is cast to SgClCubeModelManager to
			// reach its server-state and local-state events. The cast throws if the manager is of
			// another type.
			lMainModel.CubeModelManager.ModelAdded += new DxModelUpdateEventHandler(this.ProcessCubeModelAdded);
			lMainModel.CubeModelManager.ModelEdited += new DxModelUpdateEventHandler(this.ProcessCubeModelEdited);
			lMainModel.CubeModelManager.ModelRemoved += new DxModelUpdateEventHandler(this.ProcessCubeModelRemoved);
			((SgClCubeModelManager)lMainModel.CubeModelManager).ModelStateChanged += new DxModelUpdateEventHandler(this.ProcessCubeStateChanged);
			((SgClCubeModelManager)lMainModel.CubeModelManager).ModelLocalStateChanged += new DxModelUpdateEventHandler(this.ProcessCubeLocalStateChanged);
		}

		/// <summary>
		/// Refreshes a cube node when its server-side state changes. The node is found through the
		/// manager's current model for the event's ID, not through the event object itself. The
		/// node is then renamed, re-tagged with the event's model and given an icon by CubeState.
		/// For example, FAILED gives 10 and BUILDING gives 11. This switch has no DOWNLOADING case,
		/// so that state falls to the default icon 4.
		/// </summary>
		protected void ProcessCubeStateChanged(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgCubeModel lCubeModel = (SgCubeModel)aEvent.Model;
			TreeNode lNode = this.GetNodeByTag(SgMainModel.MainModel.CubeModelManager.GetModelByID(lCubeModel.ID));

			// The cube has no node in the tree, so there is nothing to update.
			if (lNode == null) { return; }

			lNode.Text = lCubeModel.Name;
			// Re-tagging with the event's object makes later lookups and context menus work on the
			// newest model instance.
			lNode.Tag = lCubeModel;
			switch (lCubeModel.CubeState)
			{
				case SgCubeState.CREATED:
					// 4. Cube
					lNode.ImageIndex = 4;
					lNode.SelectedImageIndex = 4;
					break;
				case SgCubeState.NOT_CREATED:
					// 9. Cube Not Created
					lNode.ImageIndex = 9;
					lNode.SelectedImageIndex = 9;
					break;
				case SgCubeState.FAILED:
					// 10. Cube Failed
					lNode.ImageIndex = 10;
					lNode.SelectedImageIndex = 10;
					break;
				case SgCubeState.BUILDING:
					// 11. Cube Building
					lNode.ImageIndex = 11;
					lNode.SelectedImageIndex = 11;
					break;
				default:
					// 4. Cube
					lNode.ImageIndex = 4;
					lNode.SelectedImageIndex = 4;
					break;
			}
		}

		/// <summary>
		/// Refreshes a cube node when its local state changes. A local DOWNLOADING state takes
		/// priority and gives icon 14 whatever CubeState is. Otherwise the server-state mapping
		/// applies. For example, local DOWNLOADING with server FAILED shows 14, while local CREATED
		/// with server BUILDING shows 11.
		/// </summary>
		protected void ProcessCubeLocalStateChanged(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgCubeModel lCubeModel = (SgCubeModel)aEvent.Model;
			TreeNode lNode = this.GetNodeByTag(SgMainModel.MainModel.CubeModelManager.GetModelByID(lCubeModel.ID));

			if (lNode == null) { return; }

			lNode.Text = lCubeModel.Name;
			lNode.Tag = lCubeModel;

			SgCubeState lLocalState = lCubeModel.CubeLocalState;

			if (lLocalState == SgCubeState.DOWNLOADING)
			{
				// 14. Cube Downloading
				lNode.ImageIndex = 14;
				lNode.SelectedImageIndex = 14;
			}
			else
			{

				switch (lCubeModel.CubeState)
				{
					case SgCubeState.CREATED:
						// 4. Cube
						lNode.ImageIndex = 4;
						lNode.SelectedImageIndex = 4;
						break;
					case SgCubeState.NOT_CREATED:
						// 9. Cube Not Created
						lNode.ImageIndex = 9;
						lNode.SelectedImageIndex = 9;
						break;
					case SgCubeState.FAILED:
						// 10. Cube Failed
						lNode.ImageIndex = 10;
						lNode.SelectedImageIndex = 10;
						break;
					case SgCubeState.BUILDING:
						// 11. Cube Building
						lNode.ImageIndex = 11;
						lNode.SelectedImageIndex = 11;
						break;
					default:
						// 4. Cube
						lNode.ImageIndex = 4;
						lNode.SelectedImageIndex = 4;
						break;
				}
			}
		}

		/// <summary>
		/// Adds a node for a new folder, ignoring folders of any type other than FT_SGEN_DATA_MART.
		/// The parent is the node tagged with the folder manager's model for ParentFolderID.
		/// </summary>
		protected void ProcessFolderModelAdded(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgFolderModel lFolderModel = (SgFolderModel)aEvent.Model;

			if (lFolderModel.Type != SgFolderType.FT_SGEN_DATA_MART) { return; }

			int lParentFolderID = lFolderModel.ParentFolderID;
			TreeNode lParentNode = GetNodeByTag(SgMainModel.MainModel.FolderModelManager.GetModelByID(lParentFolderID));

			// When no node matches the parent ID, for instance a top-level folder, the folder is
			// placed under the base class's RootNode.
			if (lParentNode == null)
			{
                lParentNode = RootNode;
			}

			// The new folder node starts empty. Data marts and subfolders created later arrive
			// through their own add events.
			AddTreeNode(lParentNode, CreateFolderTreeNode(lFolderModel));
		}

		/// <summary>
		/// Removes a folder's node, found by the event's model object itself. Non-data-mart folders
		/// are ignored.
		/// </summary>
		protected void ProcessFolderModelRemoved(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgFolderModel lFolderModel = (SgFolderModel)aEvent.Model;

			if (lFolderModel.Type != SgFolderType.FT_SGEN_DATA_MART) { return; }

			TreeNode lNode = GetNodeByTag(lFolderModel);
			RemoveTreeNode(lNode);
		}

		/// <summary>
		/// Renames and re-tags a data-mart folder's node. Unlike most other handlers, it has no
		/// null check, so GetNodeByTag must find the node for this to succeed.
		/// </summary>
		protected void ProcessFolderModelEdited(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgFolderModel lFolderModel = (SgFolderModel)aEvent.Model;

			if (lFolderModel.Type != SgFolderType.FT_SGEN_DATA_MART) { return; }

			TreeNode lNode = GetNodeByTag(lFolderModel);

			lNode.Text = lFolderModel.Name;
			lNode.Tag = lFolderModel;
		}

		/// <summary>
		/// Adds a data mart under the node of its folder, found by FolderID. CreateDataMartTreeNode
		/// builds the whole subtree at once, including any jobs and cubes the managers already hold
		/// for it.
		/// </summary>
		protected void ProcessDataMartModelAdded(object aSource, DxModelUpdatedEventArgs aEventArgs)
		{
			SgDataMartModel lModel = (SgDataMartModel)aEventArgs.Model;
            SgFolderModel lParentFolderModel = (SgFolderModel)SgMainModel.MainModel.FolderModelManager.GetModelByID(lModel.FolderID);
			TreeNode lParentNode = this.GetNodeByTag(lParentFolderModel);

			AddTreeNode(lParentNode, CreateDataMartTreeNode(lModel));
		}

		/// <summary>
		/// Renames and re-tags a data mart's node, found through the manager's model with the same
		/// ID. Child job, cube and group nodes are left as they are.
		/// </summary>
		protected void ProcessDataMartModelEdited(object aSource, DxModelUpdatedEventArgs aEventArgs)
		{
			SgDataMartModel lDataMartModel = (SgDataMartModel)aEventArgs.Model;
			TreeNode lNode = this.GetNodeByTag(SgMainModel.MainModel.DataMartModelManager.GetModelByID(lDataMartModel.ID));

			if (lNode == null) { return; }

			lNode.Text = lDataMartModel.Name;
			lNode.Tag = lDataMartModel;
		}

		/// <summary>
		/// Removes the data mart's node, found by the event's model object.
		/// </summary>
		protected void ProcessDataMartModelRemoved(object aSource, DxModelUpdatedEventArgs aEventArgs)
		{
			SgDataMartModel lModel = (SgDataMartModel)aEventArgs.Model;
			TreeNode lNode = GetNodeByTag(lModel);

			RemoveTreeNode(lNode);
		}

		/// <summary>
		/// Adds a job node under the data mart's "Trabajos" group, which is the first child tagged
		/// with an ISgJobModelManager. The loop stops at the first match. The new node has no task
		/// children; tasks arrive through ProcessTaskModelAdded.
		/// </summary>
		protected void ProcessJobModelAdded(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgJobModel lJobModel = (SgJobModel)aEvent.Model;
			TreeNode lDataMartNode = this.GetNodeByTag(SgMainModel.MainModel.DataMartModelManager.GetModelByID(lJobModel.DataMartID));

			foreach (TreeNode lNode in lDataMartNode.Nodes)
			{
				if (lNode.Tag is ISgJobModelManager)
				{
					AddTreeNode(lNode, this.CreateJobTreeNode(lJobModel));
					break;
				}
			}
		}

		/// <summary>
		/// Updates a job node's text, Tag and icon: QUEUED gives 7, RUNNING gives 8, and INACTIVE
		/// or any other state gives 5. The node is found through the manager's model for the job's
		/// ID.
		/// </summary>
		protected void ProcessJobModelEdited(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgJobModel lJobModel = (SgJobModel)aEvent.Model;
			TreeNode lNode = this.GetNodeByTag(SgMainModel.MainModel.JobModelManager.GetModelByID(lJobModel.ID));
			if (lNode == null) { return; }

			lNode.Text = lJobModel.Name;
			lNode.Tag = lJobModel;
            switch (lJobModel.State)
			{
				case SgJobState.QUEUED:
					lNode.ImageIndex = 7;
					lNode.SelectedImageIndex = 7;
					break;
				case SgJobState.RUNNING:
					lNode.ImageIndex = 8;
					lNode.SelectedImageIndex = 8;
					break;
				case SgJobState.INACTIVE:
					lNode.ImageIndex = 5;
					lNode.SelectedImageIndex = 5;
					break;
				default:
					lNode.ImageIndex = 5;
					lNode.SelectedImageIndex = 5;
					break;
			}

            // With more than one child, the task nodes are rebuilt from the task manager. For
            // example, 3 task nodes are cleared and refilled, while 0 or 1 are kept. PopulateTasks
            // reads the job from the node's Tag, which was just set above, so passing null is
            // enough.
            if (lNode.Nodes.Count > 1)
            {
                lNode.Nodes.Clear();
                this.PopulateTasks(lNode, null);
            }
		}

		/// <summary>
		/// Removes a job's node, found by the event's model object. Nothing happens when it is not
		/// shown.
		/// </summary>
		protected void ProcessJobModelRemoved(object aSource, DxModelUpdatedEventArgs aEvent)
		{
            SgJobModel lModel = (SgJobModel)aEvent.Model;
			TreeNode lNode = this.GetNodeByTag(lModel);

			if (lNode == null) { return; }

			RemoveTreeNode(lNode);
		}

		/// <summary>
		/// Adds a cube node under its data mart. Outside SGEN_AEX, cubes hang directly under the
		/// data-mart node. In SGEN_AEX, they go under each child tagged with an
		/// ISgCubeModelManager, which CreateDataMartTreeNode makes exactly once per data mart
		/// ("Bases de datos").
		/// </summary>
		protected void ProcessCubeModelAdded(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgCubeModel lCubeModel = (SgCubeModel)aEvent.Model;
			TreeNode lDataMartNode = this.GetNodeByTag(SgMainModel.MainModel.DataMartModelManager.GetModelByID(lCubeModel.DataMartID));

			if (SgClApplication.Application.Edition != SgEdition.SGEN_AEX)
			{
				AddTreeNode(lDataMartNode, CreateCubeTreeNode(lCubeModel));
				return;
			}

			foreach (TreeNode lNode in lDataMartNode.Nodes)
			{
				if (lNode.Tag is ISgCubeModelManager)
				{
					AddTreeNode(lNode, CreateCubeTreeNode(lCubeModel));
				}
			}
		}

		/// <summary>
		/// Renames, re-tags and re-icons a cube after an edit. Unlike ProcessCubeStateChanged, this
		/// mapping also turns DOWNLOADING into icon 14. Unknown states fall back to icon 4.
		/// </summary>
		protected void ProcessCubeModelEdited(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgCubeModel lCubeModel = (SgCubeModel)aEvent.Model;
			TreeNode lNode = this.GetNodeByTag(SgMainModel.MainModel.CubeModelManager.GetModelByID(lCubeModel.ID));
			if (lNode == null) { return; }

			lNode.Text = lCubeModel.Name;
			lNode.Tag = lCubeModel;

			switch (lCubeModel.CubeState)
			{
				case SgCubeState.CREATED:
					// 4. Cube
					lNode.ImageIndex = 4;
					lNode.SelectedImageIndex = 4;
					break;
				case SgCubeState.NOT_CREATED:
					// 9. Cube Not Created
					lNode.ImageIndex = 9;
					lNode.SelectedImageIndex = 9;
					break;
				case SgCubeState.FAILED:
					// 10. Cube Failed
					lNode.ImageIndex = 10;
					lNode.SelectedImageIndex = 10;
					break;
				case SgCubeState.BUILDING:
					// 11. Cube Building
					lNode.ImageIndex = 11;
					lNode.SelectedImageIndex = 11;
					break;
				case SgCubeState.DOWNLOADING:
					// 14. Cube Downloading
					lNode.ImageIndex = 14;
					lNode.SelectedImageIndex = 14;
					break;
				default:
					// 4. Cube
					lNode.ImageIndex = 4;
					lNode.SelectedImageIndex = 4;
					break;
			}
		}

		/// <summary>
		/// Removes a cube's node, found by the event's model object. Nothing happens when it is not
		/// shown.
		/// </summary>
		protected void ProcessCubeModelRemoved(object aSource, DxModelUpdatedEventArgs aEvent)
		{
            SgCubeModel lModel = (SgCubeModel)aEvent.Model;
			TreeNode lNode = this.GetNodeByTag(lModel);

			if (lNode == null) { return; }

			RemoveTreeNode(lNode);
		}

		/// <summary>
		/// Adds a task under its job's node, found through the job manager by JobID. When the job
		/// has no node, for example outside SGEN_AEX, the task is not shown.
		/// </summary>
		protected void ProcessTaskModelAdded(object aSource, DxModelUpdatedEventArgs aEvent)
		{
            SgTaskModel lTaskModel = (SgTaskModel)aEvent.Model;
			TreeNode lJobNode = this.GetNodeByTag(SgMainModel.MainModel.JobModelManager.GetModelByID(lTaskModel.JobID));

			if (lJobNode == null) { return; }

			AddTreeNode(lJobNode, CreateTaskTreeNode(lTaskModel));
		}

		/// <summary>
		/// Finds the task's node by scanning the job node's children and comparing IDs, then
		/// updates its text, Tag and icon. QUEUED gives 12, RUNNING gives 13, and SCHEDULED or any
		/// other state gives 6. Every child of a job node is built by CreateTaskTreeNode, so the
		/// cast to SgTaskModel holds. The scan does not stop at the first match.
		/// </summary>
		protected void ProcessTaskModelEdited(object aSource, DxModelUpdatedEventArgs aEvent)
		{
            SgTaskModel lTaskModel = (SgTaskModel)aEvent.Model;
			TreeNode lJobNode = this.GetNodeByTag(SgMainModel.MainModel.JobModelManager.GetModelByID(lTaskModel.JobID));
			if (lJobNode == null) { return; }

			foreach (TreeNode lNode in lJobNode.Nodes)
			{
                SgTaskModel lJobTask = (SgTaskModel)lNode.Tag;
				if (lTaskModel.ID == lJobTask.ID)
				{
					lNode.Text = lTaskModel.Name;
					lNode.Tag = lTaskModel;
					switch (lTaskModel.State)
					{
						case SgTaskState.QUEUED:
							lNode.ImageIndex = 12;
							lNode.SelectedImageIndex = 12;
							break;
						case SgTaskState.RUNNING:
							lNode.ImageIndex = 13;
							lNode.SelectedImageIndex = 13;
							break;
						case SgTaskState.SCHEDULED:
							lNode.ImageIndex = 6;
							lNode.SelectedImageIndex = 6;
							break;
						default:
							lNode.ImageIndex = 6;
							lNode.SelectedImageIndex = 6;
							break;
					}

				}
			}
		}

		/// <summary>
		/// Removes a task's node, found by the event's model object. Nothing happens when it is not
		/// shown.
		/// </summary>
		protected void ProcessTaskModelRemoved(object aSource, DxModelUpdatedEventArgs aEvent)
		{
            SgTaskModel lTask = (SgTaskModel)aEvent.Model;
			TreeNode lTaskNode = this.GetNodeByTag(lTask);

			if (lTaskNode == null) { return; }

			RemoveTreeNode(lTaskNode);
		}

		/// <summary>
		/// Builds the tree first and subscribes afterwards. Model changes raised before InitEvents
		/// runs are not reflected in the tree.
		/// </summary>
		public override void Populate()
		{
			PopulateFolders(SgMainModel.MainModel);
            this.InitEvents();
		}

		/// <summary>
		/// Creates the root node with icon 15 and fills it recursively with the data-mart folders.
		/// The root is expanded so the first level is visible.
		/// </summary>
		protected void PopulateFolders(SgMainModel aMainModel)
		{
			// Add root node
			this.mDataMartTreeNode = new DxTreeNode(this.ContainerForm, "Módulos de información");
			this.mDataMartTreeNode.ImageIndex = 15;
			this.mDataMartTreeNode.SelectedImageIndex = 15;
			this.mDataMartTreeNode.Tag = aMainModel.DataMartModelManager;
			Nodes.Add(mDataMartTreeNode);

			// A null folder turns into parent ID 0 inside the recursive overload, which asks for
			// the top-level data-mart folders.
			PopulateFolders(this.mDataMartTreeNode, null);
			this.mDataMartTreeNode.Expand();
		}

		/// <summary>
		/// Depth-first build. For each child folder of aFolderModel (ID 0 when null), it creates a
		/// node with icon 0 when closed and 1 when selected. It then fills the node with that
		/// folder's data marts, then with its subfolders, and only then attaches it to aNode, so
		/// each subtree is complete before it joins the tree. Sibling order comes from
		/// ordenListFolders.
		/// </summary>
		protected void PopulateFolders(TreeNode aNode, SgFolderModel aFolderModel)
		{
			ISgFolderModelManager lFolderModelManager = SgMainModel.MainModel.FolderModelManager;
			int lFolderModelID = aFolderModel == null ? 0 : aFolderModel.ID;			

			System.Collections.IList lList = lFolderModelManager.GetModelsByParentFolderID(lFolderModelID, SgFolderType.FT_SGEN_DATA_MART);
            // Counted before sorting. ordenListFolders only swaps entries within the same list and
            // returns it, so the count stays valid.
            int lListCount = lList.Count;
            lList = ordenListFolders(lList);
			for (int i = 0; i < lListCount; i++)
			{
				SgFolderModel lCurrentFolderModel = (SgFolderModel)lList[i];
				DxTreeNode lCurrentNode = new DxTreeNode(this.ContainerForm, lCurrentFolderModel.Name);

				lCurrentNode.ImageIndex = 0;
				lCurrentNode.SelectedImageIndex = 1;
				lCurrentNode.Tag = lCurrentFolderModel;

				// Data marts are added to the folder node before its subfolders.
				this.PopulateDataMarts(lCurrentNode, lCurrentFolderModel);
				this.PopulateFolders(lCurrentNode, lCurrentFolderModel);
                this.AddTreeNode(aNode, lCurrentNode);
			}
			aNode.Expand();
		}

        /// <summary>
        /// Sorts sibling folders in place by total cube count, highest first, with a bubble sort.
        /// It makes Count passes over adjacent pairs and swaps only when the left count is strictly
        /// lower, so ties keep their order. For example, counts [1,3,2] become [3,1,2] and then
        /// [3,2,1] in the first pass. Each comparison calls countCubesByFolders twice, and that
        /// call walks the folder subtree. An empty list skips both loops and comes back unchanged.
        /// </summary>
        private System.Collections.IList ordenListFolders(System.Collections.IList aListorder)
        {
            if (aListorder.Count == 1)
            {
                return aListorder;
            }
            else
            {
                for (int nndx = 0; nndx < aListorder.Count; nndx++)
                {
                    for (int i = 0; i < aListorder.Count - 1; i++)
                    {
                        SgFolderModel model = (SgFolderModel)aListorder[i];
                        SgFolderModel model2 = (SgFolderModel)aListorder[i + 1];
                        // Pairs are compared only when they share a parent. Lists from
                        // GetModelsByParentFolderID already do.
                        if (model.ParentFolderID == model2.ParentFolderID)
                        {
                            int cubesfolder1 = countCubesByFolders(model);
                            int cubesfolder2 = countCubesByFolders(model2);
                            if (cubesfolder1 < cubesfolder2)
                            {
                                aListorder[i] = model2;
                                aListorder[i + 1] = model;
                            }
                        }
                    }
                }
            }
            return aListorder;
        }

        /// <summary>
        /// Counts cubes below a folder recursively. A folder with data-mart subfolders returns the
        /// sum of its subfolders' counts, and its own data marts are not added then. A folder
        /// without subfolders returns the cubes of all data marts directly in it. For example,
        /// folder A with subfolder B, where B holds data marts with 1 and 2 cubes, gives B = 3 and
        /// A = 3. A null subfolder list gives 0.
        /// </summary>
        private int countCubesByFolders(SgFolderModel aFolderModel)
        {
            System.Collections.IList list = SgMainModel.MainModel.FolderModelManager.GetModelsByParentFolderID(aFolderModel.ID, SgFolderType.FT_SGEN_DATA_MART);
            int cantCubes = 0;
            if (list != null)
            {


                if (list.Count == 0)
                {
                    foreach (SgDataMartModel dataMart in SgMainModel.MainModel.DataMartModelManager.GetModelsByFolderID(aFolderModel.ID))
                    {

                        System.Collections.IList listcube = SgMainModel.MainModel.CubeModelManager.GetModelsByDataMartID(dataMart.ID);
                        cantCubes += listcube.Count;
                    }
                    return cantCubes;
                }
                else
                {
                    foreach (SgFolderModel folder in (list))
                    {
                        cantCubes += countCubesByFolders(folder);
                     }
                    return cantCubes;
                }

            }
            return 0;
        }


        /// <summary>
        /// Sorts data marts in place by their own cube count, highest first, with the same
        /// adjacent-swap passes as ordenListFolders. For example, counts [0,2,5] become [2,5,0] and
        /// then [5,2,0]. A pair is left alone when either cube list is null. A single entry is
        /// returned as is.
        /// </summary>
        private System.Collections.IList ordenListDatamarts(System.Collections.IList aListorder)
        {
            if (aListorder.Count == 1)
            {
                return aListorder;
            }
            else
            {
                for (int nndx = 0; nndx < aListorder.Count; nndx++)
                {
                    for (int i = 0; i < aListorder.Count - 1; i++)
                    {
                        SgDataMartModel model = (SgDataMartModel)aListorder[i];
                        SgDataMartModel model2 = (SgDataMartModel)aListorder[i + 1];
                        System.Collections.IList list1 = SgMainModel.MainModel.CubeModelManager.GetModelsByDataMartID(model.ID);
                        System.Collections.IList list2 = SgMainModel.MainModel.CubeModelManager.GetModelsByDataMartID(model2.ID);
                        if (list1 != null && list2 != null)
                        {
                            if (list1.Count < list2.Count)
                            {
                                aListorder[i] = model2;
                                aListorder[i + 1] = model;
                            }
                        }
                    }
                }
            }
            return aListorder;
        }

		/// <summary>
		/// Adds one fully built data-mart node per data mart in aFolderModel, in the order given by
		/// ordenListDatamarts. aFolderModel is dereferenced, so it must not be null.
		/// PopulateFolders always passes a real folder here.
		/// </summary>
		protected void PopulateDataMarts(TreeNode aNode, SgFolderModel aFolderModel)
		{
			ISgDataMartModelManager lDataMartModelManager = SgMainModel.MainModel.DataMartModelManager;
			ISgJobModelManager lJobModelManager = SgMainModel.MainModel.JobModelManager;
			ISgCubeModelManager lCubeModelManager = SgMainModel.MainModel.CubeModelManager;

            System.Collections.IList lList = lDataMartModelManager.GetModelsByFolderID(aFolderModel.ID);

            lList  = ordenListDatamarts(lList);
			int lListCount = lList.Count;

			for (int i = 0; i < lListCount; i++)
			{
				this.AddTreeNode(aNode, this.CreateDataMartTreeNode((SgDataMartModel)lList[i]));
			}
		}

		/// <summary>
		/// Adds a node per job of the data mart, each with its tasks filled in before the node is
		/// attached. Every job here gets icon 5 whatever its state, while CreateJobTreeNode picks
		/// the icon by state. A null or empty list adds nothing.
		/// </summary>
		protected void PopulateJobs(TreeNode aNode, SgDataMartModel aModel)
		{
			ISgJobModelManager lJobModelManager = SgMainModel.MainModel.JobModelManager;
			System.Collections.IList lList = lJobModelManager.GetModelsByDataMartID(aModel.ID);
			int lListCount = lList == null ? 0 : lList.Count;
			if (lList == null) { return; }
			if (lList.Count == 0) { return; }

			for (int i = 0; i < lListCount; i++)
			{
                SgJobModel lModel = (SgJobModel)lList[i];
				DxTreeNode lNode = new DxTreeNode(this.ContainerForm, lModel.Name);
				lNode.Tag = lModel;
				lNode.ImageIndex = 5;
				lNode.SelectedImageIndex = 5;

				this.PopulateTasks(lNode, aModel);
				this.AddTreeNode(aNode, lNode);
			}
		}

		/// <summary>
		/// Adds a task node for each task of the job. The job is read from aNode.Tag, so aNode must
		/// already be tagged with an SgJobModel before this runs. A null task list adds nothing.
		/// </summary>
		protected void PopulateTasks(TreeNode aNode, SgDataMartModel aModel)
		{
            SgJobModel lJobModel = (SgJobModel)aNode.Tag;
			ISgTaskModelManager lTaskModelManager = SgMainModel.MainModel.TaskModelManager;

			System.Collections.IList lList = lTaskModelManager.GetModelsByJobID(lJobModel.ID);
			int lListCount = lList == null ? 0 : lList.Count;

			for (int i = 0; i < lListCount; i++)
			{
                SgTaskModel lTaskModel = (SgTaskModel)lList[i];
				DxTreeNode lNode = (DxTreeNode)CreateTaskTreeNode(lTaskModel);

				this.AddTreeNode(aNode, lNode);
			}

		}

		/// <summary>
		/// Adds a cube node per cube of the data mart, with icons chosen by CreateCubeTreeNode. A
		/// null list adds nothing.
		/// </summary>
		protected void PopulateCubes(TreeNode aNode, SgDataMartModel aModel)
		{
			ISgCubeModelManager lManager = SgMainModel.MainModel.CubeModelManager;
			System.Collections.IList lList = lManager.GetModelsByDataMartID(aModel.ID);
			int lListCount = lList == null ? 0 : lList.Count;

			for (int i = 0; i < lListCount; i++)
			{
                SgCubeModel lModel = (SgCubeModel)lList[i];
				this.AddTreeNode(aNode, this.CreateCubeTreeNode(lModel));
			}
		}

		/// <summary>
		/// Builds a job node without children. QUEUED gives icon 7, RUNNING gives 8, and INACTIVE
		/// or any other state gives 5.
		/// </summary>
		protected TreeNode CreateJobTreeNode(SgJobModel aModel)
		{
			DxTreeNode lNode = new DxTreeNode(this.ContainerForm, aModel.Name);
            switch (aModel.State)
			{
				case SgJobState.QUEUED:
					lNode.ImageIndex = 7;
					lNode.SelectedImageIndex = 7;
					break;
				case SgJobState.RUNNING:
					lNode.ImageIndex = 8;
					lNode.SelectedImageIndex = 8;
					break;
				case SgJobState.INACTIVE:
					lNode.ImageIndex = 5;
					lNode.SelectedImageIndex = 5;
					break;
				default:
					lNode.ImageIndex = 5;
					lNode.SelectedImageIndex = 5;
					break;
			}

			lNode.Tag = aModel;

			return lNode;
		}

		/// <summary>
		/// Folder nodes show the closed icon 0, and the open icon 1 when selected.
		/// </summary>
		protected TreeNode CreateFolderTreeNode(SgFolderModel aModel)
		{
			DxTreeNode lNode = new DxTreeNode(this.ContainerForm, aModel.Name);
			lNode.ImageIndex = 0;
			lNode.SelectedImageIndex = 1;
			lNode.Tag = aModel;
			return lNode;
		}

		/// <summary>
		/// Builds a data-mart node with icon 2 and its whole subtree. In SGEN_AEX it has two group
		/// children. "Trabajos" is tagged with the JobModelManager (icon 16) and holds jobs and
		/// their tasks. "Bases de datos" is tagged with the CubeModelManager (icon 17) and holds
		/// cubes. Those tags are what the add handlers and GetContextMenu look for. In other
		/// editions, cubes go straight under the data-mart node and the group nodes are never
		/// attached.
		/// </summary>
		protected TreeNode CreateDataMartTreeNode(SgDataMartModel aModel)
		{
			DxTreeNode lNode = new DxTreeNode(this.ContainerForm, aModel.Name);
			lNode.Tag = aModel;

			lNode.ImageIndex = 2;
			lNode.SelectedImageIndex = 2;

            // Both group nodes are created in every edition, but they get tags, icons and a parent
            // only in SGEN_AEX.
            DxTreeNode lJobRoot = new DxTreeNode(this.ContainerForm, "Trabajos");
            DxTreeNode lCubeRoot = new DxTreeNode(this.ContainerForm, "Bases de datos");

            if (SgClApplication.Application.Edition == SgEdition.SGEN_AEX)
			{
                lJobRoot.Tag = SgMainModel.MainModel.JobModelManager;
                lJobRoot.ImageIndex = 16;
                lJobRoot.SelectedImageIndex = 16;
                lCubeRoot.Tag = SgMainModel.MainModel.CubeModelManager;
                lCubeRoot.ImageIndex = 17;
                lCubeRoot.SelectedImageIndex = 17;
				this.PopulateJobs(lJobRoot, aModel);
			}

            if (SgClApplication.Application.Edition == SgEdition.SGEN_AEX)
            {
                this.PopulateCubes(lCubeRoot, aModel);
            }
            else
            {
                this.PopulateCubes(lNode, aModel);
            }

            // The groups are attached after being filled, jobs first and then cubes.
            if (SgClApplication.Application.Edition == SgEdition.SGEN_AEX)
            {
                AddTreeNode(lNode, lJobRoot);
                AddTreeNode(lNode, lCubeRoot);
            }

			return lNode;
		}

		/// <summary>
		/// Builds a cube node with an icon chosen by CubeState: CREATED gives 4, NOT_CREATED gives
		/// 9, FAILED gives 10, BUILDING gives 11, DOWNLOADING gives 14, and anything else gives 4.
		/// CubeLocalState is not consulted here.
		/// </summary>
		protected TreeNode CreateCubeTreeNode(SgCubeModel aCubeModel)
		{
			DxTreeNode lNode = new DxTreeNode(this.ContainerForm, aCubeModel.Name);
			switch (aCubeModel.CubeState)
			{
				case SgCubeState.CREATED:
					// 4. Cube
					lNode.ImageIndex = 4;
					lNode.SelectedImageIndex = 4;
					break;
				case SgCubeState.NOT_CREATED:
					// 9. Cube Not Created
					lNode.ImageIndex = 9;
					lNode.SelectedImageIndex = 9;
					break;
				case SgCubeState.FAILED:
					// 10. Cube Failed
					lNode.ImageIndex = 10;
					lNode.SelectedImageIndex = 10;
					break;
				case SgCubeState.BUILDING:
					// 11. Cube Building
					lNode.ImageIndex = 11;
					lNode.SelectedImageIndex = 11;
					break;
				case SgCubeState.DOWNLOADING:
					// 14. Cube Downloading
					lNode.ImageIndex = 14;
					lNode.SelectedImageIndex = 14;
					break;
				default:
					// 4. Cube
					lNode.ImageIndex = 4;
					lNode.SelectedImageIndex = 4;
					break;
			}
			lNode.Tag = aCubeModel;
			return lNode;
		}

		/// <summary>
		/// Builds a task node. QUEUED gives icon 12, RUNNING gives 13, and SCHEDULED or any other
		/// state gives 6.
		/// </summary>
		protected TreeNode CreateTaskTreeNode(SgTaskModel aTaskModel)
		{
			DxTreeNode lNode = new DxTreeNode(this.ContainerForm, aTaskModel.Name);
			lNode.Tag = aTaskModel;
			switch (aTaskModel.State)
			{
				case SgTaskState.QUEUED:
					lNode.ImageIndex = 12;
					lNode.SelectedImageIndex = 12;
					break;
				case SgTaskState.RUNNING:
					lNode.ImageIndex = 13;
					lNode.SelectedImageIndex = 13;
					break;
				case SgTaskState.SCHEDULED:
					lNode.ImageIndex = 6;
					lNode.SelectedImageIndex = 6;
					break;
				default:
					lNode.ImageIndex = 6;
					lNode.SelectedImageIndex = 6;
					break;
			}

			return lNode;
		}

		/// <summary>
		/// Chooses the menu by the type of the selected node's Tag, and the first matching branch
		/// wins. A data mart with CanBeModified false gets the single-item save menu. For jobs,
		/// tasks and cubes, every permission item is then disabled or re-checked against the
		/// model's state. Any other Tag type returns null.
		/// </summary>
		protected override DxContextMenu GetContextMenu()
		{
			// All the menu getters read SelectedNode.Tag, so they must not run without a
			// selection.
			if (this.SelectedNode == null) { return null; }

			object lObject = this.SelectedNode.Tag;

			if (lObject == null) { return null; }

			if (lObject is SgFolderModel)
			{
				return this.FolderModelContextMenu;
			}
			else if (lObject is ISgDataMartModelManager)
			{
				return this.DataMartModelManagerContextMenu;
			}
			else if (lObject is SgDataMartModel)
			{
				SgDataMartModel lModel = (SgDataMartModel) lObject;
                if (!lModel.CanBeModified)
                {
                    return this.DataMartModelContextMenuGrabar;
                }
                else
                {
                    return this.DataMartModelContextMenu;
                }
                
			}
			else if (lObject is ISgRepositoryModelManager)
			{
				return this.RepositoryModelManagerContextMenu;
			}
			else if (lObject is SgRepositoryModel)
			{
				return this.RepositoryModelContextMenu;
			}
			else if (lObject is ISgJobModelManager)
			{
				return this.JobModelManagerContextMenu;
			}
			else if (lObject is SgJobModel)
			{
				// An INACTIVE job disables every permission item in its menu, including "Eliminar"
				// and "Propiedades". Other states let each item's own permission decide.
				DxContextMenu lContextMenu = this.JobModelContextMenu;
				foreach (DxMenuItem lMenuItem in lContextMenu.MenuItems)
				{
					if (lMenuItem is SgClPMenuItem)
					{
						SgClPMenuItem lPMenu = (SgClPMenuItem)lMenuItem;
                        SgJobModel lJob = (SgJobModel)lObject;
                        if (lJob.State == SgJobState.INACTIVE)
                        {
                            lPMenu.Enabled = false;
                        }
                        else
                        {
                            lPMenu.VerifyPermission();
                        }
					}
				}
				return lContextMenu;
			}
			else if (lObject is SgTaskModel)
			{
				// A FAILED task disables every permission item in its menu. Other states fall back
				// to the permission check.
				DxContextMenu lContextMenu = this.TaskModelContextMenu;
				foreach (DxMenuItem lMenuItem in lContextMenu.MenuItems)
				{
					if (lMenuItem is SgClPMenuItem)
					{
						SgClPMenuItem lPMenu = (SgClPMenuItem)lMenuItem;
                        SgTaskModel lTask = (SgTaskModel)lObject;
                        if(lTask.State == SgTaskState.FAILED){
                            lPMenu.Enabled = false;
                        }else{
                            lPMenu.VerifyPermission();
                        }
					}
				}
				return lContextMenu;
			}
			else if (lObject is ISgCubeModelManager)
			{
				return this.CubeModelManagerContextMenu;
			}
			else if (lObject is SgCubeModel)
			{
				// A cube whose server or local state is FAILED disables every permission item.
				// Otherwise each item's permission decides.
				DxContextMenu lContextMenu = this.CubeModelContextMenu;
				foreach (DxMenuItem lMenuItem in lContextMenu.MenuItems)
				{
					if (lMenuItem is SgClPMenuItem)
					{
						SgClPMenuItem lPMenu = (SgClPMenuItem)lMenuItem;
                        SgCubeModel lCube = (SgCubeModel)lObject;
                        if (lCube.CubeState.Equals(SgCubeState.FAILED) || lCube.CubeLocalState.Equals(SgCubeState.FAILED))
                        {
                            lPMenu.Enabled = false;
                        }
                        else
                        {
                         lPMenu.VerifyPermission();
                        }
					}
                }
                return lContextMenu;
			}

			return null;
		}

		/// <summary>
		/// Rebuilt on every read, replacing the field. The menu has a "Nuevo" submenu with folder
		/// and data-mart creation, then delete and properties, each separated. Every action item
		/// carries the selected folder as its Tag so the action knows its target. Each item's
		/// Enabled comes from VerifyPermission against the permission model looked up by enum
		/// value.
		/// </summary>
		protected DxContextMenu FolderModelContextMenu
		{
			get
			{
				this.mFolderModelContextMenu = new DxContextMenu(this.mContainerForm);
				DxMenuItem lSubMenu = new DxMenuItem(this.mContainerForm);
				lSubMenu.Text = "Nuevo";
				lSubMenu.Tag = this.SelectedNode.Tag;
				this.mFolderModelContextMenu.MenuItems.Add(lSubMenu);

				SgClPMenuItem lMenu = new SgClPMenuItem(this.mContainerForm);
				lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.NEW_FOLDER);
				lMenu.Text = "Carpeta";
				lMenu.Tag = this.SelectedNode.Tag;
				lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.NEW_FOLDER);
				lMenu.VerifyPermission();
				lSubMenu.MenuItems.Add(lMenu);

				lMenu = new SgClPMenuItem(this.mContainerForm);
				lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.NEW_DATAMART);
				lMenu.Text = "Módulo de información";
				lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.NEW_DATAMART);
				lMenu.VerifyPermission();
				lMenu.Tag = this.SelectedNode.Tag;
                lSubMenu.MenuItems.Add(lMenu);

				this.mFolderModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(this.mContainerForm));

				lMenu = new SgClPMenuItem(this.mContainerForm);
				lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.DELETE_FOLDER);
				lMenu.Text = "Eliminar";
				lMenu.Tag = this.SelectedNode.Tag;
				lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.DELETE_FOLDER);
				lMenu.VerifyPermission();
				this.mFolderModelContextMenu.MenuItems.Add(lMenu);

				this.mFolderModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(this.mContainerForm));

				lMenu = new SgClPMenuItem(this.mContainerForm);
				lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.EDIT_FOLDER);
				lMenu.Text = "Propiedades";
				lMenu.Tag = this.SelectedNode.Tag;
				lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.EDIT_FOLDER);
				lMenu.VerifyPermission();
				this.mFolderModelContextMenu.MenuItems.Add(lMenu);

				return this.mFolderModelContextMenu;
			}
		}

		/// <summary>
		/// Rebuilt on every read for the root node. It always offers a new folder, tagged with the
		/// manager in the root's Tag. The XML generation item is added only when the admin
		/// permission model exists and the current user holds it. That item gets no Permission or
		/// Tag.
		/// </summary>
		protected DxContextMenu DataMartModelManagerContextMenu
		{
			get
			{
				this.mDataMartModelManagerContextMenu = new DxContextMenu(this.mContainerForm);

				SgClPMenuItem lMenu = new SgClPMenuItem(this.mContainerForm);
				lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.NEW_FOLDER);
				lMenu.Text = "Nueva carpeta";
				lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.NEW_FOLDER);
				lMenu.VerifyPermission();
				lMenu.Tag = this.SelectedNode.Tag;
				this.mDataMartModelManagerContextMenu.MenuItems.Add(lMenu);

                // Si el usuario tiene permisos de administrador, se le da la opción de generar el XML para la actualización de
                // fuentes externas
                SgPermissionModel lPermissionAdmin = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.UPDATE_EXTERNAL_SOURCE_ADMIN);
                if (lPermissionAdmin != null && SgClUserRolePermissionManager.UserHasPermission(lPermissionAdmin))
                {
                    lMenu = new SgClPMenuItem(this.mContainerForm);
                    lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.GENERATE_EXT_SOURCE_UPDATE_XML);
                    lMenu.Text = "Generar XML de actualización de fuentes externas";

                    this.mDataMartModelManagerContextMenu.MenuItems.Add(lMenu);
                }

				return this.mDataMartModelManagerContextMenu;
			}
		}

        /// <summary>
        /// Built only while its field is null and then reused for every non-modifiable data mart.
        /// Its single save item has no permission model attached.
        /// </summary>
        protected DxContextMenu DataMartModelContextMenuGrabar
        {
            get
            {
                if (this.mDataMartModelContextMenuGrabar == null)
                {
                    this.mDataMartModelContextMenuGrabar = new DxContextMenu(this.mContainerForm);
                    DxMenuItem lSubMenu = new DxMenuItem(this.mContainerForm);
                    SgClPMenuItem lMenu = new SgClPMenuItem(this.mContainerForm);
                    lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.SAVE_DATAMART);
                    lMenu.Text = "Grabar";
                    this.mDataMartModelContextMenuGrabar.MenuItems.Add(lMenu);
                }

                // The menu is shared across data marts, so every read re-points each item's Tag at
                // the currently selected node's model.
                foreach (DxMenuItem lMenuItem in this.mDataMartModelContextMenuGrabar.MenuItems)
                {
                    lMenuItem.Tag = this.SelectedNode.Tag;
                }

                return this.mDataMartModelContextMenuGrabar;
            }
        }

        /// <summary>
        /// Rebuilt on every read: delete and properties are permission-checked, and the save item
        /// between them has no permission model. All three are tagged with the selected data mart.
        /// </summary>
        protected DxContextMenu DataMartModelContextMenu
        {
            get
            {
                this.mDataMartModelContextMenu = new DxContextMenu(this.mContainerForm);

                DxMenuItem lSubMenu = new DxMenuItem(this.mContainerForm);

                SgClPMenuItem lMenu = new SgClPMenuItem(this.mContainerForm);
                lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.DELETE_DATAMART);
                lMenu.Text = "Eliminar";
                lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.DELETE_DATAMART);
                lMenu.VerifyPermission();
                lMenu.Tag = this.SelectedNode.Tag;
                this.mDataMartModelContextMenu.MenuItems.Add(lMenu);

                this.mDataMartModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(this.mContainerForm));

                lMenu = new SgClPMenuItem(this.mContainerForm);
                lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.SAVE_DATAMART);
                lMenu.Text = "Grabar";
                lMenu.Tag = this.SelectedNode.Tag;
                this.mDataMartModelContextMenu.MenuItems.Add(lMenu);

                this.mDataMartModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(this.mContainerForm));

                lMenu = new SgClPMenuItem(this.mContainerForm);
                lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.EDIT_DATAMART);
                lMenu.Text = "Propiedades";
                lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.EDIT_DATAMART);
                lMenu.VerifyPermission();
                lMenu.Tag = this.SelectedNode.Tag;
                
                this.mDataMartModelContextMenu.MenuItems.Add(lMenu);

                return this.mDataMartModelContextMenu;
            }
        }

		/// <summary>
		/// Built once, with no items, and kept until ApplyUserRoleRights clears it.
		/// </summary>
		protected DxContextMenu RepositoryModelManagerContextMenu
		{
			get
			{
				if (this.mRepositoryModelManagerContextMenu == null)
				{
					this.mRepositoryModelManagerContextMenu = new DxContextMenu(this.mContainerForm);
				}
				return this.mRepositoryModelManagerContextMenu;
			}
		}

		/// <summary>
		/// Built once, with no items, and kept until ApplyUserRoleRights clears it.
		/// </summary>
		protected DxContextMenu RepositoryModelContextMenu
		{
			get
			{
				if (this.mRepositoryModelContextMenu == null)
				{
					this.mRepositoryModelContextMenu = new DxContextMenu(this.mContainerForm);
				}
				return this.mRepositoryModelContextMenu;
			}
		}

		/// <summary>
		/// Built only while the field is null. Its permission check therefore reflects the user's
		/// rights at build time until ApplyUserRoleRights clears the field. The single item carries
		/// no Tag.
		/// </summary>
		protected DxContextMenu JobModelManagerContextMenu
		{
			get
			{
				if (this.mJobModelManagerContextMenu == null)
				{
					this.mJobModelManagerContextMenu = new DxContextMenu(this.mContainerForm);

					SgClPMenuItem lMenu = new SgClPMenuItem(this.mContainerForm);
					lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.NEW_JOB);
					lMenu.Text = "Adicionar trabajo";
					lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.NEW_JOB);
					lMenu.VerifyPermission();
					this.mJobModelManagerContextMenu.MenuItems.Add(lMenu);
				}

				return this.mJobModelManagerContextMenu;
			}
		}

		/// <summary>
		/// Rebuilt on every read, with new task, delete, properties and run-now items, each tagged
		/// with the selected job and checked against its own permission. GetContextMenu may then
		/// override Enabled for inactive jobs.
		/// </summary>
		protected DxContextMenu JobModelContextMenu
		{
			get
			{
				this.mJobModelContextMenu = new DxContextMenu(this.mContainerForm);

				SgClPMenuItem lMenu = new SgClPMenuItem(this.mContainerForm);
				lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.NEW_TASK);
				lMenu.Text = "Nueva tarea";
				lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.NEW_TASK);
				lMenu.VerifyPermission();
				lMenu.Tag = this.SelectedNode.Tag;
				this.mJobModelContextMenu.MenuItems.Add(lMenu);

				this.mJobModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(this.mContainerForm));

				lMenu = new SgClPMenuItem(this.mContainerForm);
				lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.DELETE_JOB);
				lMenu.Text = "Eliminar";
				lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.DELETE_JOB);
				lMenu.VerifyPermission();
				lMenu.Tag = this.SelectedNode.Tag;
				this.mJobModelContextMenu.MenuItems.Add(lMenu);

				this.mJobModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(this.mContainerForm));

				lMenu = new SgClPMenuItem(this.mContainerForm);
				lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.EDIT_JOB);
				lMenu.Text = "Propiedades";
				lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.EDIT_JOB);
				lMenu.VerifyPermission();
				lMenu.Tag = this.SelectedNode.Tag;
				this.mJobModelContextMenu.MenuItems.Add(lMenu);

				this.mJobModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(this.mContainerForm));

				lMenu = new SgClPMenuItem(this.mContainerForm);
				lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.EXECUTE_JOB);
				lMenu.Text = "Ejecutar ahora";
				lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.EXECUTE_JOB_NOW);
				lMenu.VerifyPermission();
				lMenu.Tag = this.SelectedNode.Tag;
				this.mJobModelContextMenu.MenuItems.Add(lMenu);

				return this.mJobModelContextMenu;
			}
		}

		/// <summary>
		/// Rebuilt on every read, with delete, properties and run-now items for the selected task,
		/// each permission-checked. GetContextMenu disables them for FAILED tasks.
		/// </summary>
		protected DxContextMenu TaskModelContextMenu
		{
			get
			{
				this.mTaskModelContextMenu = new DxContextMenu(this.mContainerForm);

				SgClPMenuItem lMenu = new SgClPMenuItem(this.mContainerForm);
				lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.DELETE_TASK);
				lMenu.Text = "Eliminar";
				lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.DELETE_TASK);
				lMenu.VerifyPermission();
				lMenu.Tag = this.SelectedNode.Tag;
				this.mTaskModelContextMenu.MenuItems.Add(lMenu);

				this.mTaskModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(this.mContainerForm));

				lMenu = new SgClPMenuItem(this.mContainerForm);
				lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.EDIT_TASK);
				lMenu.Text = "Propiedades";
				lMenu.Tag = this.SelectedNode.Tag;
				lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.EDIT_TASK);
				lMenu.VerifyPermission();
				this.mTaskModelContextMenu.MenuItems.Add(lMenu);

				this.mTaskModelContextMenu.MenuCommands.Add(new DxMenuItemSeparator(this.mContainerForm));
                lMenu = new SgClPMenuItem(this.mContainerForm);
				lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.EXECUTE_TASK);
				lMenu.Text = "Ejecutar ahora";
				lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.EXECUTE_TASK_NOW);
				lMenu.VerifyPermission();
				lMenu.Tag = this.SelectedNode.Tag;
				this.mTaskModelContextMenu.MenuItems.Add(lMenu);

				return this.mTaskModelContextMenu;
			}
		}

		/// <summary>
		/// Rebuilt on every read, with report creation, delete and properties items for the
		/// selected cube, each permission-checked.
		/// </summary>
		protected DxContextMenu CubeModelContextMenu
		{
			get
			{
				this.mCubeModelContextMenu = new DxContextMenu(this.mContainerForm);

				SgClPMenuItem lMenu = new SgClPMenuItem(this.mContainerForm);
				lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.OPEN_CUBE_IN_CLIENT);
				lMenu.Text = "Crear reporte";
				lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.OPEN_CUBE);
				lMenu.VerifyPermission();
				lMenu.Tag = this.SelectedNode.Tag;
				this.mCubeModelContextMenu.MenuCommands.Add(lMenu);

				this.mCubeModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(this.mContainerForm));

				lMenu = new SgClPMenuItem(this.mContainerForm);
				lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.DELETE_CUBE);
				lMenu.Text = "Eliminar";
				lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.DELETE_CUBE);
				lMenu.VerifyPermission();
				lMenu.Tag = this.SelectedNode.Tag;
				this.mCubeModelContextMenu.MenuItems.Add(lMenu);

				lMenu = new SgClPMenuItem(this.mContainerForm);
				lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.EDIT_CUBE);
				lMenu.Text = "Propiedades";
				lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.EDIT_CUBE);
				lMenu.VerifyPermission();
				lMenu.Tag = this.SelectedNode.Tag;
				this.mCubeModelContextMenu.MenuItems.Add(lMenu);

				return this.mCubeModelContextMenu;
			}
		}

		/// <summary>
		/// Built only while the field is null. Both the permission check and the item's Tag reflect
		/// the selection and rights at build time until ApplyUserRoleRights clears the field.
		/// </summary>
		protected DxContextMenu CubeModelManagerContextMenu
		{
			get
			{
				if (this.mCubeModelManagerContextMenu == null)
				{
					this.mCubeModelManagerContextMenu = new DxContextMenu(this.mContainerForm);

					SgClPMenuItem lMenu = new SgClPMenuItem(this.mContainerForm);
					lMenu.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.NEW_CUBE);
					lMenu.Text = "Nueva base de datos";
					lMenu.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgPermissionEnum.NEW_CUBE);
					lMenu.VerifyPermission();
					lMenu.Tag = this.SelectedNode.Tag;
					this.mCubeModelManagerContextMenu.MenuItems.Add(lMenu);
				}

				return this.mCubeModelManagerContextMenu;
			}
		}

		/// <summary>
		/// Clears the menu fields so the next read rebuilds them with a fresh VerifyPermission.
		/// This changes what users see only for the lazily built menus: the repository, job-manager
		/// and cube-manager menus. The other getters rebuild on every read anyway.
		/// mDataMartModelContextMenuGrabar is not reset here.
		/// </summary>
		public void ApplyUserRoleRights()
		{
			mFolderModelContextMenu = null;
			mDataMartModelManagerContextMenu = null;
			mDataMartModelContextMenu = null;
			mRepositoryModelManagerContextMenu = null;
			mRepositoryModelContextMenu = null;
			mJobModelManagerContextMenu = null;
			mJobModelContextMenu = null;
			mTaskModelContextMenu = null;
			mCubeModelManagerContextMenu = null;
			mCubeModelContextMenu = null;
		}

	}
}
