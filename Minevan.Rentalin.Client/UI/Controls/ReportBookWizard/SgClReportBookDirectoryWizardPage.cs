/*
 * Lets the user pick the directory for a report book from a tree with a "Reportes" root and a
 * single child branch of the current user's private report folders. InitControl builds the label
 * and the tree, then PopulatePrivateFolders adds that branch and fills it through the recursive
 * four-argument PopulateFolders. The three-argument override does nothing. AddDirectory runs the
 * AddPrivateReportFolder action on the selected node's tag.
 */
using System;
using System.Collections;

using System.Windows.Forms;

using Minevan.Core.Actions;
using Minevan.Core.UI;

using Minevan.Rentalin.Client.App;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;

namespace Minevan.Rentalin.Client.UI.Controls.ReportBookWizard
{
    /// <summary>
    /// Summary description for SgClReportBookDirectoryWizardPage.
    /// </summary>
    public class SgClReportBookDirectoryWizardPage : SgClDirectoryWizardPage
    {
        public SgClReportBookDirectoryWizardPage(SgClReportBookWizardControl aControl) : base(aControl)
        {
            // Tags the tree's RootNode with the report book model manager from the main model.
            mDirectoryTreeView.RootNode.Tag = ((SgMainModel) SgClApplication.Application.MainModel).ReportBookModelManager;
        }

        protected override void InitControl()
        {
            SgMainModel lMainModel = (SgMainModel) SgClApplication.Application.MainModel;
			
            mDirectoryLabel = new DxLabel(mContainerForm);
            mDirectoryLabel.Top = 18;
            mDirectoryLabel.Left = 8;
            mDirectoryLabel.Text = "Directorio:";
            // Adds 5 to the label's default height.
            mDirectoryLabel.Height += 5;
            Controls.Add(mDirectoryLabel);

            mDirectoryTreeView = new SgClReportDirectoryTreeView(mContainerForm);

            mDirectoryTreeView.Mandatory = true;
            mDirectoryTreeView.Name = "Directorio";

            mDirectoryTreeView.Height = 250;
            mDirectoryTreeView.Width = 300;

            mDirectoryTreeView.Top = 18;
            mDirectoryTreeView.Left = 125;
            mDirectoryTreeView.BorderStyle = BorderStyle.Fixed3D;

            // Image 0 is the closed folder and image 1 the open folder; every node shows 0
            // normally and 1 when selected.
            ImageList lImages = new ImageList();

            lImages.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("ClosedFolder16"));
            lImages.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("OpenFolder16"));	
            	
            mDirectoryTreeView.ImageList = lImages;
            mDirectoryTreeView.ImageIndex = 0;
            mDirectoryTreeView.SelectedImageIndex = 1;

            DxTreeNode lRootNode = new DxTreeNode(this.ContainerForm, "Reportes", 0, 0);
            lRootNode.ImageIndex = 0;
            lRootNode.SelectedImageIndex = 1;

            mDirectoryTreeView.Nodes.Add(lRootNode);

            PopulatePrivateFolders(lRootNode, lMainModel);
            mDirectoryTreeView.ExpandAll();
            Controls.Add(mDirectoryTreeView);
        }

        protected override void PopulateFolders(TreeNode aNode, SgFolderModel aFolderModel, SgMainModel aMainModel)
        {            
        }

        protected void PopulateFolders(TreeNode aNode, SgFolderModel aFolderModel, SgMainModel aMainModel, bool aIsPublic)
        {
            ISgFolderModelManager lFolderManager = aMainModel.FolderModelManager;
            // A null folder model means the top level, queried with parent ID 0.
            int lFolderID = (aFolderModel == null) ? 0 : aFolderModel.ID;

            // Public folders are queried by parent alone; private folders also by the session
            // user's ID.
            IList lFolderModels = aIsPublic
                ? lFolderManager.GetPublicReportFoldersByParentFolderID(lFolderID)
                : lFolderManager.GetPrivateReportFoldersByParentFolderID(lFolderID, SgClApplication.Application.SessionModel.UserID);

            int lCount = lFolderModels.Count;
            for (int i = 0; i < lCount; i++)
            {
                SgFolderModel lFolder = (SgFolderModel) lFolderModels[i];
                DxTreeNode lNode = new DxTreeNode(ContainerForm, lFolder.Name);
                lNode.ImageIndex = 0;
                lNode.SelectedImageIndex = 1;
                lNode.Tag = lFolder;
                // Recursion fills each child's subtree before the child is attached, so nesting in
                // the tree matches the folder parent links.
                PopulateFolders(lNode, lFolder, aMainModel, aIsPublic);
                mDirectoryTreeView.AddTreeNode(aNode, lNode);
            }
        }
        protected void PopulatePrivateFolders(TreeNode aRootNode, SgMainModel aMainModel)
        {
            // The branch label depends on the application edition.
            string lSavedReportsName = (SgClApplication.Application.Edition == SgEdition.Professional) ? "Reportes privados" : "Reportes guardados";
            DxTreeNode lNode = new DxTreeNode(ContainerForm, lSavedReportsName);
            lNode.ImageIndex = 0;
            lNode.SelectedImageIndex = 1;

            // An unsaved folder model with ID 0, private type and private access tags the branch,
            // so selecting it stands for the private top level with parent ID 0.
            SgFolderModel lPrivateFolder = new SgFolderModel(0);
            lPrivateFolder.ParentFolderID = 0;
            lPrivateFolder.Name = lSavedReportsName;
            lPrivateFolder.Type = SgFolderType.Private;
            lPrivateFolder.AccessLevel = SgAccessLevel.Private;
            lNode.Tag = lPrivateFolder;
            aRootNode.Nodes.Add(lNode);

            // Passing false loads only private folders, starting from parent ID 0.
            PopulateFolders(lNode, null, aMainModel, false);
            lNode.Expand();
        }

        protected override void AddDirectory()
        {
            IDxAction lAction = SgClApplication.Application.ActionController.GetActionByName(SgActionName.AddPrivateReportFolder);
            // The selected node's Tag is handed to the action as its argument.
            lAction.Execute(this, mDirectoryTreeView.SelectedNode.Tag);
        }

    }

}
