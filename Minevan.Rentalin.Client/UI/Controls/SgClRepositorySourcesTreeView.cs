/*
 * Tree view with a single root node, "Repositorios", tagged with the main model's repository
 * manager. Repository models are added under it one node each and found again by their tag.
 * Validation reports an error while the root has no children, unless RemoteLoading is set.
 */
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClRepositorySourcesTreeView : DxTreeView
	{
		protected DxTreeNode mRepositoryTreeNode;

		protected bool mRemoteLoading;

		public SgClRepositorySourcesTreeView(DxForm aContainerForm) : base(aContainerForm)
		{
			mRemoteLoading = false;

			PopulateImageList();

			Populate();
		}

		/// <summary>
		/// The order of Add calls sets the image indices used below: 0 closed folder, 1 open
		/// folder, 2 database.
		/// </summary>
		protected void PopulateImageList()
		{
			base.ImageList = new ImageList();
			base.ImageList.ColorDepth = ColorDepth.Depth32Bit;
			base.ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("ClosedFolder16"));
			base.ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("OpenFolder16"));
			base.ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("DataBase16"));
		}

		/// <summary>
		/// Builds only the root node; repository nodes are added later through AddModel.
		/// </summary>
		public override void Populate()
		{
			PopulateFolders(SgMainModel.MainModel);

			SetSelectedNode(RootNode);
		}

		protected void PopulateFolders(SgMainModel aMainModel)
		{
			// The root shows the closed-folder image normally and the open-folder image when
			// selected.
			mRepositoryTreeNode = new DxTreeNode(ContainerForm, @"Repositorios");
			mRepositoryTreeNode.ImageIndex = 0;
			mRepositoryTreeNode.SelectedImageIndex = 1;
			mRepositoryTreeNode.Tag = aMainModel.RepositoryModelManager;
			mRepositoryTreeNode.ExpandAll();
			base.Nodes.Add(mRepositoryTreeNode);
		}

		protected TreeNode CreateRepositoryTreeNode(SgRepositoryModel aModel)
		{
			DxTreeNode lNode = new DxTreeNode(base.ContainerForm, aModel.Name);
			lNode.Tag = aModel;
			lNode.ImageIndex = 2;
			lNode.SelectedImageIndex = 2;

			return lNode;
		}

		/// <summary>
		/// Does nothing if a node already carries this model as its tag, so adding the same model
		/// twice leaves one node.
		/// </summary>
		public void AddModel(SgRepositoryModel aModel)
		{
			DxTreeNode lTreeNode = (DxTreeNode)GetNodeByTag(aModel);

			if (lTreeNode != null)
			{
				return;
			}

			AddTreeNode(mRepositoryTreeNode, CreateRepositoryTreeNode(aModel));
		}

		/// <summary>
		/// Does nothing when no node carries this model as its tag.
		/// </summary>
		public void RemoveModel(SgRepositoryModel aModel)
		{
			DxTreeNode lTreeNode = (DxTreeNode)GetNodeByTag(aModel);

			if (lTreeNode == null)
			{
				return;
			}

			RemoveTreeNode(lTreeNode);
		}

		/// <summary>
		/// The root node is never removed. Selection moves to the root before the node is removed,
		/// so the selection never points at the removed node.
		/// </summary>
		public void RemoveSelectedModel()
		{
			if (this.SelectedNode == mRepositoryTreeNode)
			{
				return;
			}

			DxTreeNode lTreeNode = (DxTreeNode)this.SelectedNode;
			this.SetSelectedNode(this.RootNode);

			RemoveTreeNode(lTreeNode);
		}

		/// <summary>
		/// While true, an empty root passes ValidateControl.
		/// </summary>
		public bool RemoteLoading
		{
			get { return mRemoteLoading; }
			set { mRemoteLoading = value; }
		}

		/// <summary>
		/// Adds one error descriptor when the root has no repository children and RemoteLoading is
		/// false.
		/// </summary>
		public override void ValidateControl(ArrayList aErrorControls)
		{
			if (RootNode.Nodes.Count == 0 && !mRemoteLoading)
			{
				aErrorControls.Add(new DxControlValidateErrorDescriptor(this, @"Tiene que existir repositorios fuente"));
			}
		}		
	}
}
