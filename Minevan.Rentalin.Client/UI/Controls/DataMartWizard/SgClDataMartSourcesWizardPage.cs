/*
 * Keeps the chosen source repositories as child nodes under a single "Repositorios" root in a tree
 * view. A hidden, mandatory, zero-size text box is set to "a" while any child exists and to ""
 * otherwise, so it reflects whether sources have been picked. The page subscribes to the
 * repository manager's removed and edited events so that deleted repositories drop out of the tree
 * and edited ones replace the stored model. The target page reads SourceRepositoryModels, and this
 * page reads the target page's selection to exclude it when adding.
 */
using System;
using System.Windows.Forms;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Core.UI;
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.UI.Forms;

namespace Minevan.Rentalin.Client.UI.Controls.DataMartWizard
{
	public class SgClDataMartSourcesWizardPage : DxWizardPage
	{
		//TreeView
		protected DxTreeView mSourcesTreeView;
		//Label
		protected DxLabel mSourcesLabel;
		//Buttons
		protected DxButton mAddSourceButton;
		protected DxButton mRemoveSourceButton;
		protected DxTextBox mMandatoryTextBox;
		/// <summary>
		/// Create and initialize a new SgClDataMartSourcesWizardPage. 
		/// </summary>
		public SgClDataMartSourcesWizardPage(SgClDataMartWizardControl aControl) : base(aControl)
		{
			// These subscriptions are made in the constructor and are not undone anywhere on this
			// page.
			ISgRepositoryModelManager aRepositoryManager = ((SgMainModel) SgClApplication.Application.MainModel).RepositoryModelManager;
			aRepositoryManager.ModelRemoved+=new DxModelUpdateEventHandler(modelRemovedEvent);
			aRepositoryManager.ModelEdited+=new DxModelUpdateEventHandler(modelEditedEvent);
			// InitControl must run first because PopulateSourcesTreeView sets the ImageList and
			// root on the tree created there.
			InitControl();
			PopulateSourcesTreeView();
		}

		public System.Collections.IList SourceRepositoryModels
		{
			get
			{
				System.Collections.ArrayList aRepositoryList = new System.Collections.ArrayList();
				int aSourcesCount = mSourcesTreeView.RootNode.Nodes.Count;
				// Returns null rather than an empty list when there are no sources; the target
				// page tests for null to skip its refresh.
				if(aSourcesCount ==0) return null;
				foreach(TreeNode aChildNode in mSourcesTreeView.RootNode.Nodes)
				{
					// Each child tag is the SgRepositoryModel stored by AddSourceEvent.
					aRepositoryList.Add(aChildNode.Tag);
				}
				return aRepositoryList;
			}
		}

		private void InitControl()
		{	
			//SourcesTreeView
			SgMainModel aMainModel = (SgMainModel)SgClApplication.Application.MainModel;

			// Sources Label
			mSourcesLabel = new DxLabel(mContainerForm);
			mSourcesLabel.Top = 18;
			mSourcesLabel.Left = 8;
			mSourcesLabel.Text="Repositorios\nfuente:";
			// The label text has two lines, so the height grows by 5.
			mSourcesLabel.Height = mSourcesLabel.Height + 5;
			this.Controls.Add(mSourcesLabel);


			// Its Text is kept at "a" or "" by the add, remove and model-removed handlers, so its
			// Mandatory flag under the name "Repositorios" follows whether any source exists.
			mMandatoryTextBox = new DxTextBox(mContainerForm);
			//siempre al fondo
			mMandatoryTextBox.Top = 500;
			mMandatoryTextBox.Left = 500;
			mMandatoryTextBox.Width = 0;
			mMandatoryTextBox.Height = 0;
			mMandatoryTextBox.Text = "";
			mMandatoryTextBox.Name = "Repositorios";
			mMandatoryTextBox.Mandatory = true;
			this.Controls.Add(mMandatoryTextBox);
			
			mSourcesTreeView= new DxTreeView(mContainerForm);
			mSourcesTreeView.Top = mSourcesLabel.Top + 2;
			mSourcesTreeView.Left = 125;
			mSourcesTreeView.Width = 300;
			mSourcesTreeView.Height = 200;
			this.Controls.Add(mSourcesTreeView);

			//Add Source Button
			mAddSourceButton = new DxButton(mContainerForm);
			mAddSourceButton.Top = mSourcesTreeView.Top + mSourcesTreeView.Height + 5;
			mAddSourceButton.Left = 125;
			mAddSourceButton.Text = "Aumentar";
			mAddSourceButton.Click += new EventHandler(AddSourceEvent);
			this.Controls.Add(mAddSourceButton);
			
			//Remove Source Button
			mRemoveSourceButton = new DxButton(mContainerForm);
			mRemoveSourceButton.Top = mAddSourceButton.Top;
			// Right-aligns the button with the tree: 125 + 300 minus the button's own width.
			mRemoveSourceButton.Left = mSourcesTreeView.Left + mSourcesTreeView.Width - mRemoveSourceButton.Width;
			mRemoveSourceButton.Text = "Remover";
			mRemoveSourceButton.Click += new EventHandler(RemoveSourceEvent);
			this.Controls.Add(mRemoveSourceButton);
		}
		
		protected void PopulateSourcesTreeView()
		{	
			DxResourceManager aResourceManager = SgClApplication.Application.MainForm.ResourceManager;
			ImageList aTestImagesList = new ImageList();
			aTestImagesList.ColorDepth=ColorDepth.Depth32Bit;
			//Los inserto en orden de indice para dejarlos referenciadas
			aTestImagesList.Images.Add(aResourceManager.GetImage("ClosedFolder16"));
			aTestImagesList.Images.Add(aResourceManager.GetImage("OpenFolder16"));
			aTestImagesList.Images.Add(aResourceManager.GetImage("DataBase16"));
			mSourcesTreeView.ImageList = aTestImagesList;
			DxTreeNode aRootNode = new DxTreeNode(ContainerForm,"Repositorios");
			aRootNode.ImageIndex = 0;
			aRootNode.SelectedImageIndex = 1;
			// The root's tag is the repository manager, not a repository. Tag checks elsewhere use
			// this to tell the root apart from source nodes.
			aRootNode.Tag = ((SgClMainModel)SgClApplication.Application.MainModel).RepositoryModelManager; 
			mSourcesTreeView.Nodes.Add(aRootNode);
		}

		/// <summary>
		/// Collects repository IDs for the selection form to exclude: the target page's repository
		/// if one is selected, plus any top-level node tagged with a repository.
		/// </summary>
		private void AddSourceEvent(object sender, EventArgs e)
		{
			SgClDataMartWizardControl aWizardControl = (SgClDataMartWizardControl)mWizardControl;
			//Table of References used to Exclude repositories
			System.Collections.ArrayList ReferencesTable = new System.Collections.ArrayList();
			if(aWizardControl.DataMartTargetWizardPage.TargetRepository!=null)
			{
				ReferencesTable.Add(aWizardControl.DataMartTargetWizardPage.TargetRepository.ID);
			}
			if(mSourcesTreeView.Nodes.Count > 0)
			{
				foreach(TreeNode aRepositoryNode in mSourcesTreeView.Nodes)
				{
					if(aRepositoryNode.Tag is SgRepositoryModel)
					{
						ReferencesTable.Add(((SgRepositoryModel)aRepositoryNode.Tag).ID);
					}
				}
			}
			// An empty exclusion list is passed as null.
			if(ReferencesTable.Count ==0) ReferencesTable = null;

			SgClSelectRepositoryForm aForm = new SgClSelectRepositoryForm(ReferencesTable);
			aForm.ShowDialog();
			if(aForm.OkPressed)
			{
				// Takes the tag of the node selected in the form as the chosen repository.
				SgRepositoryModel aRepositoryModel = (SgRepositoryModel)aForm.RepositoryFolderTreeView.SelectedNode.Tag;
				// A repository that is already listed is not added a second time.
				if(mSourcesTreeView.GetNodeByTag(aRepositoryModel) == null)
				{
					DxTreeNode aNode = new DxTreeNode(ContainerForm,aRepositoryModel.Name);
					aNode.Tag = aRepositoryModel;
					aNode.ImageIndex = 2;
					aNode.SelectedImageIndex = 2;
					mSourcesTreeView.RootNode.Nodes.Add(aNode);
				}
				// Re-syncs the hidden mandatory box even when nothing new was added.
				if(mSourcesTreeView.RootNode.Nodes.Count >0)
				{
					mMandatoryTextBox.Text = "a";
				}
				else
				{
					mMandatoryTextBox.Text = "";
				}
			}
		}

		private void RemoveSourceEvent(object sender, System.EventArgs e)
		{
			if (mSourcesTreeView.SelectedNode != null)
			{
				//Chequeo que sea un Repositorio
				if(mSourcesTreeView.SelectedNode.Tag is SgRepositoryModel)
				{
					DxTreeNode aRemovedTreeNode = (DxTreeNode)mSourcesTreeView.SelectedNode;
					// Moves the selection to the root before the removal so the selection never
					// points at the removed node.
					mSourcesTreeView.SetSelectedNode(mSourcesTreeView.RootNode);
					mSourcesTreeView.RemoveTreeNode(aRemovedTreeNode);
				}
				if(mSourcesTreeView.RootNode.Nodes.Count >0)
				{
					mMandatoryTextBox.Text = "a";
				}
				else
				{
					mMandatoryTextBox.Text = "";
				}
			}
		}
		
		/// <summary>
		/// Called when a repository is deleted elsewhere. It does nothing if that repository is not
		/// listed as a source.
		/// </summary>
		protected void modelRemovedEvent(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgRepositoryModel aRepositoryModel = (SgRepositoryModel)aEvent.Model;
			DxTreeNode aRemovedTreeNode= (DxTreeNode)mSourcesTreeView.GetNodeByTag(aRepositoryModel);
			if(aRemovedTreeNode == null) return;
			mSourcesTreeView.RemoveTreeNode(aRemovedTreeNode);
			if(mSourcesTreeView.RootNode.Nodes.Count >0)
			{
				mMandatoryTextBox.Text = "a";
			}
			else
			{
				mMandatoryTextBox.Text = "";
			}
		}
		
		/// <summary>
		/// Matches nodes by repository ID, not by object, and swaps in the edited model object as
		/// the node's tag.
		/// </summary>
		protected void modelEditedEvent(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgRepositoryModel aRepositoryModel = (SgRepositoryModel)aEvent.Model;
			int ChildNodesCount = mSourcesTreeView.RootNode.Nodes.Count;
			if(ChildNodesCount == 0)return;
			foreach(TreeNode aRepositoryNode in mSourcesTreeView.RootNode.Nodes)
			{
				SgRepositoryModel ActualRepositoryModel = (SgRepositoryModel)aRepositoryNode.Tag;
				if(ActualRepositoryModel.ID == aRepositoryModel.ID)
				{
					aRepositoryNode.Tag = aRepositoryModel;
					break;
				}
			}
		}
	}
}
