/*
 * Abstract wizard page showing a folder tree where the user picks a target directory. Subclasses
 * decide which folders to list and how to create a new one. The constructor subscribes to the
 * folder model manager's added, removed and edited events, creates the new-directory button, and
 * then calls InitControl. InitControl builds the label, the tree with its image list and a "Raíz"
 * root node, then asks PopulateFolders to fill it. Any folder change clears the page's controls
 * and reruns InitControl, which rebuilds the tree and drops the previous selection.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Actions;

namespace Minevan.Rentalin.Client.UI.Controls
{
	public abstract class SgClDirectoryWizardPage : DxWizardPage
	{
		protected SgClReportDirectoryTreeView mDirectoryTreeView;
		protected DxLabel mDirectoryLabel;
		protected DxButton mNewDirectoryButton;

		public SgClDirectoryWizardPage(SgClWizardControl aControl) : base(aControl)
		{
			mWizardControl = aControl;
			SgMainModel mainModel = (SgMainModel)SgClApplication.Application.MainModel;

			ISgFolderModelManager fmm = mainModel.FolderModelManager;
			// Adding, removing or editing any folder triggers a full rebuild of the tree.
			fmm.ModelAdded += new DxModelUpdateEventHandler(UpdateTreeView);
			fmm.ModelRemoved += new DxModelUpdateEventHandler(UpdateTreeView);
			fmm.ModelEdited += new DxModelUpdateEventHandler(UpdateTreeView);

			// Created here rather than in InitControl, so rebuilds reuse the same button and keep
			// its single Click subscription.
			mNewDirectoryButton = new DxButton(this.ContainerForm);
			mNewDirectoryButton.Click +=new EventHandler(NewDirectoryButton_Pressed);

			InitControl();
		}

		public SgFolderModel SelectedFolder
		{
			get
			{
				// Returns null when nothing is selected or when the selected node holds something
				// other than a folder, such as the root node.
				if (mDirectoryTreeView.SelectedNode != null && mDirectoryTreeView.SelectedNode.Tag is SgFolderModel)
					return (SgFolderModel)mDirectoryTreeView.SelectedNode.Tag;
				
				return null;
			}
		}

		protected virtual void InitControl()
		{
			SgMainModel mainModel = (SgMainModel)SgClApplication.Application.MainModel;

			mDirectoryLabel = new DxLabel(mContainerForm);
			mDirectoryLabel.Top = 18;
			mDirectoryLabel.Left = 8;
			mDirectoryLabel.Text = "Directorio:";
			mDirectoryLabel.Height += 5;
			this.Controls.Add(mDirectoryLabel);

			mNewDirectoryButton.Top = mDirectoryLabel.Top + mDirectoryLabel.Height + 5;
			mNewDirectoryButton.Left = mDirectoryLabel.Left;
			mNewDirectoryButton.Text = "Nuevo directorio";

			// Initialize directory tree view
			mDirectoryTreeView = new SgClReportDirectoryTreeView(mContainerForm);
			mDirectoryTreeView.Mandatory = true;
			mDirectoryTreeView.Name = "Directorio";
			mDirectoryTreeView.Height = 250;
			mDirectoryTreeView.Width = 300;
			mDirectoryTreeView.Top = 18;
			mDirectoryTreeView.Left = 125;
			mDirectoryTreeView.BorderStyle = BorderStyle.FixedSingle;

			// Node image indexes refer to positions in this list, counted from 0, so the order of
			// these four images matters.
			ImageList mImageList = new ImageList();
			mImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("ClosedFolder16"));
			mImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("OpenFolder16"));
			mImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("OpenFolder16"));
			mImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("DataBase16"));

			mDirectoryTreeView.ImageList = mImageList;
			mDirectoryTreeView.ImageIndex = 0;
			mDirectoryTreeView.SelectedImageIndex = 1;

			// Add root directory
			DxTreeNode rootNode = new DxTreeNode(ContainerForm, "Raíz");
			rootNode.SelectedImageIndex = 0;
			rootNode.ImageIndex = 0;
			mDirectoryTreeView.Nodes.Add(rootNode);

			// Because this first runs during the base constructor, a subclass override executes
			// before the subclass constructor body.
			PopulateFolders(rootNode, null, mainModel);
			mDirectoryTreeView.ExpandAll();

			this.Controls.Add(mDirectoryTreeView);
		}

		protected void UpdateTreeView(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			// Every control is removed, then InitControl creates and adds a new label, tree and
			// image list.
			this.Controls.Clear();
			InitControl();
		}

		protected abstract void PopulateFolders(TreeNode aNode, SgFolderModel aFolderModel, SgMainModel aMainModel);

		protected void NewDirectoryButton_Pressed(object aSource, EventArgs aEvent)
		{
			AddDirectory();
		}

		protected abstract void AddDirectory();

		public SgClWizardControl WizardControl
		{
			get
			{
				return (SgClWizardControl)mWizardControl;
			}
		}
	}
}
