/*
 * Shows one job as a root node with its tasks as child nodes, and lets the user reorder those
 * tasks. Assigning JobModel, directly or through the second constructor, builds the tree from the
 * task manager's models for that job. MoveUp and MoveDown then swap neighbouring tasks'
 * ExecutionOrder, text and Tag in place. TaskModelsList reads the tasks back in display order. The
 * image list is filled before any node is created, because nodes refer to its images by index.
 */
using System;
using System.Collections;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClOrderTasksTreeView : DxTreeView
	{
		/// <summary>
		/// Job whose tasks are shown; PopulateTasks reads its ID, so it must be set before Populate
		/// runs.
		/// </summary>
		protected SgJobModel mJobModel;
		/// <summary>
		/// Root node; the move methods and TaskModelsList work only on its direct children.
		/// </summary>
		protected DxTreeNode mJobTreeNode;
		public SgClOrderTasksTreeView(DxForm aContainerForm): base(aContainerForm)
		{
			PopulateImageList();
		}
		public SgClOrderTasksTreeView(DxForm aContainerForm, SgJobModel aJobModel): base(aContainerForm)
		{
			PopulateImageList();
			JobModel = aJobModel;
		}
		/// <summary>
		/// Index 0 is the first image added and index 1 the second; PopulateJob and PopulateTasks
		/// rely on that order.
		/// </summary>
		protected void PopulateImageList()
		{
			this.ImageList = new System.Windows.Forms.ImageList();
			this.ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.ImageList.Images.Add(Minevan.Rentalin.Client.App.SgClApplication.Application.MainForm.ResourceManager.GetImage("Task16"));
			this.ImageList.Images.Add(Minevan.Rentalin.Client.App.SgClApplication.Application.MainForm.ResourceManager.GetImage("Job16"));
		}
		public override void Populate()
		{
			PopulateJob();
		}
		protected void PopulateJob()
		{
			// Each call adds another root node, so the JobModel setter removes the old root before
			// it calls Populate again.
			this.mJobTreeNode = new DxTreeNode(mContainerForm, "Tareas");
			this.mJobTreeNode.ImageIndex = 0;
			this.mJobTreeNode.SelectedImageIndex = 0;
			this.mJobTreeNode.Tag = mJobModel;
			Nodes.Add(mJobTreeNode);

			PopulateTasks(mJobTreeNode);
			mJobTreeNode.ExpandAll();
		}
		protected void PopulateTasks(System.Windows.Forms.TreeNode aNode)
		{
			ISgTaskModelManager lManager=SgMainModel.MainModel.TaskModelManager;
			IList lModels = lManager.GetModelsByJobID(mJobModel.ID);
			int lCount = lModels.Count;
			SgTaskModel lModel;
			DxTreeNode lNode;
			for (int i = 0; i<lCount; i++) 
			{
				lModel = (SgTaskModel)lModels[i];
				SgTaskModel mTask = (SgTaskModel)lModel.Clone();
				lNode = new DxTreeNode(mContainerForm, lModel.Name);
				lNode.ImageIndex = 1;
				lNode.SelectedImageIndex = 1;
				// The Tag holds the object returned by Clone, while the node text comes from the
				// listed model.
				lNode.Tag = mTask;
				this.AddTreeNode(aNode, lNode);
			}
		}
		public void MoveUp()
		{
			if (SelectedNode == null)
			{
				return;
			}
			if (SelectedNode == mJobTreeNode)
			{
				return;
			}
			if (this.mJobTreeNode.Nodes.Count <= 0)
			{
				return;
			}
			if (this.mJobTreeNode.FirstNode == SelectedNode)
			{
				return;
			}
			// The nodes stay where they are; only their text and tags are swapped, so the task
			// appears to move up.
			DxTreeNode lActualNode = (DxTreeNode)this.SelectedNode;
			DxTreeNode lPrevNode = (DxTreeNode)this.SelectedNode.PrevNode;
			SgTaskModel lPrevTask = (SgTaskModel)lPrevNode.Tag;
			SgTaskModel lActualTask = (SgTaskModel)lActualNode.Tag;
			// Worked case: A (order 1) sits above B (order 2) and B is selected. B gets 1 and A
			// gets 2, then the first node shows B and the second shows A.
			int lIndex = lActualTask.ExecutionOrder;
			lActualTask.ExecutionOrder = lPrevTask.ExecutionOrder;
			lPrevTask.ExecutionOrder = lIndex;
			lPrevNode.Text = lActualTask.Name;
			lPrevNode.Tag = lActualTask;
			lActualNode.Text = lPrevTask.Name;
			lActualNode.Tag = lPrevTask;

			// Selection moves to the upper node, which now holds the moved task, so repeated calls
			// keep moving the same task.
			this.SetSelectedNode(lPrevNode);
		}
		public void MoveDown()
		{
			if (SelectedNode == null)
			{
				return;
			}
			if (SelectedNode == mJobTreeNode)
			{
				return;
			}
			if (this.mJobTreeNode.Nodes.Count <= 0)
			{
				return;
			}
			// The last child cannot move any further down.
			if (this.mJobTreeNode.LastNode == SelectedNode)
			{
				return;
			}
			DxTreeNode lActualNode = (DxTreeNode)this.SelectedNode;
			DxTreeNode lNextNode = (DxTreeNode)this.SelectedNode.NextNode;
			SgTaskModel lNextTask = (SgTaskModel)lNextNode.Tag;
			SgTaskModel lActualTask = (SgTaskModel)lActualNode.Tag;
			int lIndex = lActualTask.ExecutionOrder;
			lActualTask.ExecutionOrder = lNextTask.ExecutionOrder;
			lNextTask.ExecutionOrder = lIndex;
			lNextNode.Text = lActualTask.Name;
			lNextNode.Tag = lActualTask;
			lActualNode.Text=lNextTask.Name;
			lActualNode.Tag=lNextTask;

			this.SetSelectedNode(lNextNode);
		}

		public SgJobModel JobModel 
		{
			get { return mJobModel; }
			set 
			{
				// For an equal model nothing is rebuilt, so order edits already made in the tree
				// are kept.
				if (mJobModel != null) 
				{
					if (mJobModel.Equals(value)) 
					{
						return;
					}
					Nodes.Remove(mJobTreeNode);
				}
				mJobModel = value;
				this.Populate();
			}
		}
		public System.Collections.IList TaskModelsList
		{
			get
			{
				System.Collections.ArrayList aList=new System.Collections.ArrayList();
				// The order shown is the execution order.
				foreach (System.Windows.Forms.TreeNode aNode in mJobTreeNode.Nodes)
				{
					((SgTaskModel)aNode.Tag).ExecutionOrder = aList.Count + 1;
					// ExecutionOrder is set from aList.Count + 1 before each add, so three nodes
					// get 1, 2 and 3, overwriting the values the move methods swapped.
					aList.Add(aNode.Tag);
				}
				return aList;
			}
		}
	}
	

}
