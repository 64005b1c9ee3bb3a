/*
 * Shows the tasks chosen as targets under one root node labelled "Seleccionados", with each task
 * node tagged with its SgTaskModel. Populate rebuilds that root, AddTaskModel appends task nodes
 * beneath it, and the removal methods take nodes back out. TaskDependsList then collects the IDs
 * of the root's children.
 */
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls
{
	/// <summary>
	/// Summary description for SgClSelectTargetTaskTreeView.
	/// </summary>
	public class SgClSelectTargetTaskTreeView: DxTreeView
	{
		#region Constructors

		public SgClSelectTargetTaskTreeView(DxForm aContainerForm) : base(aContainerForm)
		{
			// The image list is filled before any node is created, so that the image indexes used
			// by Populate and CreateTaskTreeNode already point to images.
			PopulateImageList();
		}
		#endregion

		#region Protected Methods

		protected void PopulateImageList()
		{
			// An image's index is its position in the order added here, so Populate's 2 is the
			// third image and CreateTaskTreeNode's 6 is the seventh; reordering these lines
			// changes which icons are shown.
			ImageList = new ImageList();
			ImageList.ColorDepth = ColorDepth.Depth32Bit;
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("ClosedFolder16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("OpenFolder16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("DataMart16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("DataBase16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("Cube16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("Task16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("Job16"));
		}
		#endregion

		#region Public Properties

		public Hashtable TaskDependsList
		{
			get
			{
				Hashtable lHashtable = new Hashtable();
				// Only the root's direct children are read, and every Tag is cast to SgTaskModel;
				// Hashtable.Add throws if two children share an ID.
				int lChildCount = RootNode.Nodes.Count;
				for (int i = 0; i < lChildCount; i++)
				{
					SgTaskModel lSgTaskModel = (SgTaskModel)(RootNode.Nodes[i].Tag);
					lHashtable.Add(lSgTaskModel.ID, lSgTaskModel.ID);
				}
				return lHashtable;
			}
		}
		#endregion

		#region Public Methods and Functions

		public override void Populate()
		{
			if (RootNode != null)
			{
				// Removing the old root drops every selected task, so Populate and Reset both
				// start from an empty list.
				base.RemoveTreeNode(RootNode);
			}

			DxTreeNode lDxTreeNode = new DxTreeNode(ContainerForm, "Seleccionados");
			lDxTreeNode.ImageIndex = 2;
			lDxTreeNode.SelectedImageIndex = 2;
			Nodes.Add(lDxTreeNode);
		}

		protected TreeNode CreateTaskTreeNode(SgTaskModel aTaskModel)
		{
			DxTreeNode lTreeNode = new DxTreeNode(ContainerForm, aTaskModel.Name);
			lTreeNode.Tag = aTaskModel;
			lTreeNode.ImageIndex = 6;
			lTreeNode.SelectedImageIndex = 6;

			return lTreeNode;
		}

		public void AddTaskModel(SgTaskModel aTaskModel)
		{
			// The lookup by tag makes adding a task that is already listed do nothing.
			DxTreeNode lDxTreeNode = (DxTreeNode)GetNodeByTag(aTaskModel);
			if (lDxTreeNode == null)
			{
				base.AddTreeNode(RootNode, (TreeNode)CreateTaskTreeNode(aTaskModel));
			}
		}

		public SgTaskModel RemoveTaskNode(SgTaskModel aTaskModel)
		{
			SgTaskModel lSgSgTaskModelRes = null;
			DxTreeNode lDxTreeNode = null;
			// Returns null without touching the tree when the task manager does not know the ID,
			// even if a node for that task is shown.
			if (((SgClModelManager)SgMainModel.MainModel.TaskModelManager).ContainsModelByID(aTaskModel.ID))
			{
				lSgSgTaskModelRes = aTaskModel;
				lDxTreeNode = (DxTreeNode)GetNodeByTag(aTaskModel);
				RemoveTreeNode(lDxTreeNode);
			}
			return lSgSgTaskModelRes;
		}

		public SgTaskModel RemoveTaskNode(int aTaskModelID)
		{
			SgTaskModel lSgSgTaskModelRes = null;
			DxTreeNode lDxTreeNode = null;
			if (((SgClModelManager)SgMainModel.MainModel.TaskModelManager).ContainsModelByID(aTaskModelID))
			{
				SgTaskModel lTaskModel = (SgTaskModel)SgMainModel.MainModel.TaskModelManager.GetModelByID(aTaskModelID);

				lSgSgTaskModelRes = lTaskModel;
				lDxTreeNode = (DxTreeNode)GetNodeByTag(lTaskModel);
				RemoveTreeNode(lDxTreeNode);
			}
			return lSgSgTaskModelRes;
		}

		public SgTaskModel RemoveSelectedTaskNode()
		{
			// Only task nodes can be removed; if the root is selected, the tree stays the same and
			// null is returned.
			if (SelectedNode.Tag is SgTaskModel)
			{
				DxTreeNode lDxTreeNode = (DxTreeNode)SelectedNode;
				// Selection moves to the previous visible node before removal, so the selection
				// does not stay on the removed node.
				SetSelectedNode(SelectedNode.PrevVisibleNode);
				base.RemoveTreeNode(lDxTreeNode);
				return (SgTaskModel)lDxTreeNode.Tag;
			}
			
			return null;
		}

		public void Reset()
		{
			Populate();
		}
		#endregion
	}
}
