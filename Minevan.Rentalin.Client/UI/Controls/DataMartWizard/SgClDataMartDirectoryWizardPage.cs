/*
 * Directory step of the data mart wizard. It fills the inherited folder tree with data-mart
 * folders only and creates folders through the application's AddFolder action. PopulateFolders
 * recurses from the root, using folder ID 0 when no folder model is given, and fills each subtree
 * before attaching its node to the parent. The constructor tags the root node with the data mart
 * model manager, so adding a folder while the root is selected passes that manager to the action
 * instead of a folder model.
 */
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Core.Actions;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Actions;

namespace Minevan.Rentalin.Client.UI.Controls.DataMartWizard
{
	public class SgClDataMartDirectoryWizardPage : SgClDirectoryWizardPage
	{
		public SgClDataMartDirectoryWizardPage(SgClDataMartWizardControl aControl) : base(aControl)
		{
			mDirectoryTreeView.RootNode.Tag = ((SgMainModel)SgClApplication.Application.MainModel).DataMartModelManager;
		}

		protected override void PopulateFolders(TreeNode aNode, SgFolderModel aFolderModel, SgMainModel aMainModel)
		{
			ISgFolderModelManager fmm = aMainModel.FolderModelManager;
			// A null folder model means the tree root, which is looked up as parent ID 0.
			int folderID = (aFolderModel == null)? 0 : aFolderModel.ID;

			IList folders = fmm.GetModelsByParentFolderID(folderID, SgFolderType.DataMart);
			
			for (int i=0, count=folders.Count; i<count; i++)
			{
				SgFolderModel subFolder = (SgFolderModel) folders[i];
				DxTreeNode node = new DxTreeNode(ContainerForm, subFolder.Name);
				// Indexes 1 and 2 select the second and third images of the list built in the base
				// InitControl.
				node.ImageIndex = 1;
				node.SelectedImageIndex = 2;
				node.Tag = subFolder;
				// Recursing before AddTreeNode means each node is fully filled before it joins the
				// tree.
				this.PopulateFolders(node, subFolder, aMainModel);
				mDirectoryTreeView.AddTreeNode(aNode, node);
			}
		}

		protected override void AddDirectory()
		{
			// Add new folder
			IDxAction addFolderAction = SgClApplication.Application.ActionController.GetActionByName(
				SgActionName.AddFolder);
			// SelectedNode must not be null here; its Tag is handed to the action as the parent of
			// the new folder.
			addFolderAction.Execute(this, mDirectoryTreeView.SelectedNode.Tag);
		}
	}
}
