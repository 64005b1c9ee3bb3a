/*
 * Reuses the directory wizard page to pick a target repository, listing every repository from the
 * repository manager under the root. The new-directory button is hidden and AddDirectory does
 * nothing. Each time the wizard switches to this page, the list is rebuilt and any repository
 * chosen on the sources page is removed. TargetRepository exposes the selection, which the sources
 * page excludes from its own picker.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Core.App;
using System.Collections;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls.DataMartWizard
{
	/// <summary>
	/// Summary description for SgClDataMartTargetWizardPage.
	/// </summary>
	public class SgClDataMartTargetWizardPage : SgClDirectoryWizardPage
	{
		public SgClDataMartTargetWizardPage(SgClDataMartWizardControl aControl): base(aControl)
		{
			// The root is tagged with the data mart manager, while its children are tagged with
			// repositories.
			mDirectoryTreeView.RootNode.Tag = ((SgMainModel)SgClApplication.Application.MainModel).DataMartModelManager; 
			mNewDirectoryButton.Visible = false;
			mDirectoryLabel.Text="Repositorio destino:";
			mDirectoryTreeView.Name="Repositorio destino";
			aControl.SelectedPageChanged+=new EventHandler(aControl_SelectedPageChanged);
		}
		public SgRepositoryModel TargetRepository
		{
			get
			{
				// Returns null when nothing is selected or when the root is selected, since the
				// root's tag is not a repository.
				if(mDirectoryTreeView.SelectedNode != null && mDirectoryTreeView.SelectedNode.Tag is SgRepositoryModel)
				{
					return (SgRepositoryModel)mDirectoryTreeView.SelectedNode.Tag;
				}
				return null;
			}
		}

		/// <summary>
		/// Ignores aFolderModel and adds one node per repository returned by GetModels, in list
		/// order.
		/// </summary>
		protected override void PopulateFolders(System.Windows.Forms.TreeNode aNode, SgFolderModel aFolderModel, SgMainModel aMainModel)
		{
			ISgRepositoryModelManager aRepositoryManager = aMainModel.RepositoryModelManager;
			IList aRepositoryModelList = aRepositoryManager.GetModels();
			int aCount = aRepositoryModelList.Count;
			for(int i=0; i<aCount; i++)
			{
				SgRepositoryModel aRepositoryModel = (SgRepositoryModel) aRepositoryModelList[i];
				DxTreeNode aNewNode = new DxTreeNode(ContainerForm, aRepositoryModel.Name);
        aNewNode.ImageIndex = 3;
        aNewNode.SelectedImageIndex = 3;
				aNewNode.Tag = aRepositoryModel;        
				mDirectoryTreeView.AddTreeNode(aNode,aNewNode);
			}
		}	
		
		protected override void AddDirectory()
		{
		}
		
		protected void aControl_SelectedPageChanged(object aSource, EventArgs aEvent)
		{
			DxPanel aSelectedPanel = ((SgClDataMartWizardControl)aSource).SelectedPage;
			//Si la actual es esta
			if(aSelectedPanel.GetType() == this.GetType())
			{
				SgClDataMartWizardControl aWizardControl = (SgClDataMartWizardControl)WizardControl;
				//Si no tiene repositorios de origen no modifica la página de destino
				if(aWizardControl.DataMartSourcesWizardPage.SourceRepositoryModels==null) return;
				if(mDirectoryTreeView.RootNode.Nodes.Count == 0)return;
				// The list is cleared before repopulating so that repositories do not appear
				// twice.
				mDirectoryTreeView.RootNode.Nodes.Clear();
				PopulateFolders(mDirectoryTreeView.RootNode, null, ((SgMainModel)SgClApplication.Application.MainModel));
				//Remueve los Repositorios que se hallen en las fuentes
				foreach(SgRepositoryModel aRepoModel in aWizardControl.DataMartSourcesWizardPage.SourceRepositoryModels)
				{
					// Looks up each source model by node tag and skips any that have no node.
					DxTreeNode aRemovedTreeNode = (DxTreeNode)mDirectoryTreeView.GetNodeByTag(aRepoModel);
					if(aRemovedTreeNode==null) continue;
					mDirectoryTreeView.RemoveTreeNode(aRemovedTreeNode);	
				}
			}
		}
	}
}
