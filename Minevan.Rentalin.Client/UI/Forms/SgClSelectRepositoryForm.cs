using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Dialog that picks a repository from the repository folders (the repositories whose IDs are excluded
	/// are not offered). On "Aceptar" the chosen repository is RepositoryFolderTreeView.SelectedNode.Tag.
	/// </summary>
	public class SgClSelectRepositoryForm : DxForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Creates the dialog.
		/// </summary>
		/// <param name="aExcludedRepositoryIDs">IDs (int) of the repositories not offered, or null</param>
		public SgClSelectRepositoryForm(ArrayList aExcludedRepositoryIDs)
		{
			// A null list becomes an empty one, so Contains below needs no null check.
			mExcludedRepositoryIDs = aExcludedRepositoryIDs == null ? new ArrayList() : aExcludedRepositoryIDs;
			InitControl();
		}

		/// <summary>
		/// Builds the tree and the button panel.
		/// </summary>
		private void InitControl()
		{
			Text = "Seleccionar repositorio";
			Width = 360;
			Height = 420;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			mRepositoryFolderTreeView = new DxTreeView(this);
			mRepositoryFolderTreeView.Dock = DockStyle.Fill;
			// HideSelection off keeps the chosen node highlighted while the focus is on the
			// buttons.
			mRepositoryFolderTreeView.HideSelection = false;
			mRepositoryFolderTreeView.DoubleClick += new EventHandler(ProcessTreeViewDoubleClick);
			Controls.Add(mRepositoryFolderTreeView);

			mButtonPanel = new DxButtonPanel(this, true, false, false, true);
			mButtonPanel.Dock = DockStyle.Bottom;
			mButtonPanel.OkButton.Click += new EventHandler(ProcessOkButtonClick);
			mButtonPanel.CancelButton.Click += new EventHandler(ProcessCancelButtonClick);
			Controls.Add(mButtonPanel);

			PopulateTree();
		}

		/// <summary>
		/// Fills the tree: root, folders and the repositories not excluded.
		/// </summary>
		protected void PopulateTree()
		{
			DxTreeNode lRootNode = new DxTreeNode(this, "Repositorios");
			// The root's tag is the manager, not a SgRepositoryModel, so Aceptar refuses the root.
			lRootNode.Tag = SgMainModel.MainModel.RepositoryModelManager;
			mRepositoryFolderTreeView.Nodes.Add(lRootNode);
			PopulateFolders(lRootNode, 0);
			lRootNode.ExpandAll();
		}

		/// <summary>
		/// Adds the folders under aFolderID, each with its repositories.
		/// </summary>
		protected void PopulateFolders(TreeNode aNode, int aFolderID)
		{
			foreach (SgFolderModel lFolderModel in SgMainModel.MainModel.FolderModelManager.GetModelsByParentFolderID(aFolderID, SgFolderType.Repository))
			{
				DxTreeNode lFolderNode = new DxTreeNode(this, lFolderModel.Name);
				lFolderNode.Tag = lFolderModel;
				foreach (SgRepositoryModel lRepositoryModel in SgMainModel.MainModel.RepositoryModelManager.GetModelsByFolderID(lFolderModel.ID))
				{
					// ArrayList.Contains compares boxed values with Equals, so the list must hold
					// ints, as the parameter note says; a boxed long 5 does not equal an int 5.
					if (mExcludedRepositoryIDs.Contains(lRepositoryModel.ID))
						continue;
					DxTreeNode lRepositoryNode = new DxTreeNode(this, lRepositoryModel.Name);
					lRepositoryNode.Tag = lRepositoryModel;
					lFolderNode.Nodes.Add(lRepositoryNode);
				}
				// Subfolders are added after the folder's own repositories, so inside a folder the
				// repositories come first.
				PopulateFolders(lFolderNode, lFolderModel.ID);
				// A folder is listed even when all of its repositories are excluded.
				aNode.Nodes.Add(lFolderNode);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// The tree of folders and repositories; its selected node holds the chosen repository.
		/// </summary>
		public DxTreeView RepositoryFolderTreeView
		{
			get { return mRepositoryFolderTreeView; }
		}

		/// <summary>
		/// Whether a repository was chosen with "Aceptar".
		/// </summary>
		public bool OkPressed
		{
			get { return mOkPressed; }
		}

		#endregion

		#region Event handling methods

		/// <summary>
		/// "Aceptar": a repository must be selected.
		/// </summary>
		protected void ProcessOkButtonClick(object aSender, EventArgs aEventArgs)
		{
			TreeNode lNode = mRepositoryFolderTreeView.SelectedNode;
			// Root and folder nodes carry other tags, so only a repository node gets past this
			// check.
			if (lNode == null || !(lNode.Tag is SgRepositoryModel))
			{
				MessageBox.Show(this, "Seleccione un repositorio", "Seleccionar repositorio", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			mOkPressed = true;
			// This dialog also sets DialogResult, so a caller may check the ShowDialog result as
			// well as OkPressed.
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// "Cancelar": closes without OkPressed.
		/// </summary>
		protected void ProcessCancelButtonClick(object aSender, EventArgs aEventArgs)
		{
			mOkPressed = false;
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// A double click on a repository chooses it.
		/// </summary>
		protected void ProcessTreeViewDoubleClick(object aSender, EventArgs aEventArgs)
		{
			TreeNode lNode = mRepositoryFolderTreeView.SelectedNode;
			// A double click on a folder or on the root does not close the dialog.
			if (lNode != null && lNode.Tag is SgRepositoryModel)
				ProcessOkButtonClick(aSender, aEventArgs);
		}

		#endregion

		#region Attributes

		/// <summary>
		/// IDs of the repositories not offered
		/// </summary>
		protected ArrayList mExcludedRepositoryIDs;

		/// <summary>
		/// Tree of folders and repositories
		/// </summary>
		protected DxTreeView mRepositoryFolderTreeView;

		/// <summary>
		/// Aceptar/Cancelar button panel
		/// </summary>
		protected DxButtonPanel mButtonPanel;

		/// <summary>
		/// Whether "Aceptar" closed the dialog
		/// </summary>
		protected bool mOkPressed = false;

		#endregion
	}
}
