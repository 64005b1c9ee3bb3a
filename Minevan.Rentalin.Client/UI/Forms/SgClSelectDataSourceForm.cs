using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Dialog that picks a data source from the data source folders (data sources of cubes are not offered).
	/// On "Aceptar" the chosen data source is DataSourceFolderTreeView.SelectedNode.Tag.
	/// </summary>
	public class SgClSelectDataSourceForm : DxForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Creates the dialog.
		/// </summary>
		public SgClSelectDataSourceForm()
		{
			InitControl();
		}

		/// <summary>
		/// Builds the tree and the button panel.
		/// </summary>
		private void InitControl()
		{
			Text = "Seleccionar fuente de datos";
			Width = 360;
			Height = 420;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			mDataSourceFolderTreeView = new DxTreeView(this);
			mDataSourceFolderTreeView.Dock = DockStyle.Fill;
			// HideSelection off keeps the chosen node highlighted while the focus is on the
			// buttons.
			mDataSourceFolderTreeView.HideSelection = false;
			mDataSourceFolderTreeView.DoubleClick += new EventHandler(ProcessTreeViewDoubleClick);
			Controls.Add(mDataSourceFolderTreeView);

			mButtonPanel = new DxButtonPanel(this, true, false, false, true);
			mButtonPanel.Dock = DockStyle.Bottom;
			mButtonPanel.OkButton.Click += new EventHandler(ProcessOkButtonClick);
			mButtonPanel.CancelButton.Click += new EventHandler(ProcessCancelButtonClick);
			Controls.Add(mButtonPanel);

			PopulateTree();
		}

		/// <summary>
		/// Fills the tree: root, folders and the data sources.
		/// </summary>
		protected void PopulateTree()
		{
			DxTreeNode lRootNode = new DxTreeNode(this, "Fuentes de datos");
			// The root's tag is the manager, not a SgDataSourceModel, so Aceptar refuses the root.
			lRootNode.Tag = SgMainModel.MainModel.DataSourceModelManager;
			mDataSourceFolderTreeView.Nodes.Add(lRootNode);
			// Starts from parent folder ID 0; the folders returned for it become the root's
			// children.
			PopulateFolders(lRootNode, 0);
			// Expanded only after the whole tree is filled, so every level opens.
			lRootNode.ExpandAll();
		}

		/// <summary>
		/// Adds the folders under aFolderID, each with its data sources.
		/// </summary>
		protected void PopulateFolders(TreeNode aNode, int aFolderID)
		{
			foreach (SgFolderModel lFolderModel in SgMainModel.MainModel.FolderModelManager.GetModelsByParentFolderID(aFolderID, SgFolderType.DataSource))
			{
				DxTreeNode lFolderNode = new DxTreeNode(this, lFolderModel.Name);
				lFolderNode.Tag = lFolderModel;
				foreach (SgDataSourceModel lDataSourceModel in SgMainModel.MainModel.DataSourceModelManager.GetModelsByFolderID(lFolderModel.ID))
				{
					// Data sources that belong to a cube (CubeID not 0) are left out, and so can
					// never be chosen here.
					if (lDataSourceModel.CubeID != 0)
						continue;
					DxTreeNode lDataSourceNode = new DxTreeNode(this, lDataSourceModel.Name);
					lDataSourceNode.Tag = lDataSourceModel;
					lFolderNode.Nodes.Add(lDataSourceNode);
				}
				// Subfolders are added after the folder's own data sources, so inside a folder the
				// data sources come first.
				PopulateFolders(lFolderNode, lFolderModel.ID);
				// A folder is listed even when none of its data sources are offered.
				aNode.Nodes.Add(lFolderNode);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// The tree of folders and data sources; its selected node holds the chosen data source.
		/// </summary>
		public DxTreeView DataSourceFolderTreeView
		{
			get { return mDataSourceFolderTreeView; }
		}

		/// <summary>
		/// Whether a data source was chosen with "Aceptar".
		/// </summary>
		public bool OkPressed
		{
			get { return mOkPressed; }
		}

		#endregion

		#region Event handling methods

		/// <summary>
		/// "Aceptar": a data source must be selected.
		/// </summary>
		protected void ProcessOkButtonClick(object aSender, EventArgs aEventArgs)
		{
			TreeNode lNode = mDataSourceFolderTreeView.SelectedNode;
			// Root and folder nodes carry other tags, so only a data source node gets past this
			// check.
			if (lNode == null || !(lNode.Tag is SgDataSourceModel))
			{
				MessageBox.Show(this, "Seleccione una fuente de datos", "Seleccionar fuente de datos", MessageBoxButtons.OK, MessageBoxIcon.Information);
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
		/// A double click on a data source chooses it.
		/// </summary>
		protected void ProcessTreeViewDoubleClick(object aSender, EventArgs aEventArgs)
		{
			TreeNode lNode = mDataSourceFolderTreeView.SelectedNode;
			// A double click on a folder or on the root does not close the dialog.
			if (lNode != null && lNode.Tag is SgDataSourceModel)
				ProcessOkButtonClick(aSender, aEventArgs);
		}

		#endregion

		#region Attributes

		/// <summary>
		/// Tree of folders and data sources
		/// </summary>
		protected DxTreeView mDataSourceFolderTreeView;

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
