/*
 * A folder-picker step for data sources: it fills a tree recursively with data-source folders from
 * the main model's folder manager. Creating a folder runs the CreateDataSourceFolder action on
 * whatever the selected node carries in its Tag.
 */
#region Using directives

using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Core.Actions;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;

using Minevan.Rentalin.Client.App;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceWizard
{
	public class SgClDataSourceDirectoryWizardPage : SgClDirectoryWizardPage
	{
		#region Public methods

		public SgClDataSourceDirectoryWizardPage(SgClDataSourceWizardControl aControl) : base(aControl)
		{
			// The root node carries the data source model manager, so creating a folder at the
			// root passes the manager instead of a folder model.
			mDirectoryTreeView.RootNode.Tag = ((SgMainModel)SgClApplication.Application.MainModel).DataSourceModelManager;
		}

		#endregion

		#region Protected methods
		
		/// <summary>
		/// Recursive: a null folder model means the top level, id 0. Each child node gets its own
		/// subtree filled before it is attached under aNode.
		/// </summary>
		protected override void PopulateFolders(TreeNode aNode, SgFolderModel aFolderModel, SgMainModel aMainModel)
		{
			ISgFolderModelManager iFolderModelManager	= aMainModel.FolderModelManager;
			int folderId								= (aFolderModel == null ? 0 : aFolderModel.ID);
			IList tFolderModels 						= iFolderModelManager.GetModelsByParentFolderID(folderId, SgFolderType.DataSourceFolder);
			
			int sizeFi	= tFolderModels.Count;
			for (int i = 0; i < sizeFi; i++)
			{
				SgFolderModel tFolderModel =  (SgFolderModel)tFolderModels[i];
				DxTreeNode tTreeNode = new DxTreeNode(ContainerForm, tFolderModel.Name);

				tTreeNode.ImageIndex 		= 1;
				tTreeNode.SelectedImageIndex	= 2;
				tTreeNode.Tag 			= tFolderModel;

				PopulateFolders(tTreeNode, tFolderModel, aMainModel);
				mDirectoryTreeView.AddTreeNode(aNode, tTreeNode);
			}
		}

		protected override void AddDirectory()
		{
			IDxAction tCreateDataSourceFolderAction	= SgClApplication.Application.ActionController.GetActionByName(SgActionName.CreateDataSourceFolder);
			// The selected node's Tag is either a folder model or, at the root, the data source
			// model manager.
			tCreateDataSourceFolderAction.Execute(this, mDirectoryTreeView.SelectedNode.Tag);
		}

		#endregion
	}
}
