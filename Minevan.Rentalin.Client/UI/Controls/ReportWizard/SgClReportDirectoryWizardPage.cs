/*
 * Presents a wizard page where the user picks one of their own private report books, or a folder,
 * from a tree. InitControl builds the tree under a "Reportes" root with a synthetic private folder
 * node. It then fills the tree by recursing through the user's private report folders and, for
 * each folder, listing the private report books the current session user created. Afterwards the
 * page keeps the tree in step with the report book manager through its added, removed and edited
 * events, which InitControl subscribes to and Dispose unsubscribes from. SelectedReportBook and
 * ValidateControl read the selection through the model stored in each node's Tag.
 */
#region Using directives

using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.Actions;
using Minevan.Core.Data;
using Minevan.Core.UI;

using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

using Minevan.Rentalin.Client.App;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.ReportWizard
{
    public class SgClReportDirectoryWizardPage : SgClDirectoryWizardPage
    {
        #region Constructors

        /// <summary>
        /// Stores the report book manager in the tree's root node Tag, so that node holds the
        /// manager rather than a folder or report book model. AddDirectory ignores such a node and
        /// ValidateControl reports it as an error.
        /// </summary>
        public SgClReportDirectoryWizardPage(SgClReportWizardControl aControl)
            : base(aControl)
        {
            mDirectoryTreeView.RootNode.Tag =
                ((SgMainModel)SgClApplication.Application.MainModel).ReportBookModelManager;
        }

        #endregion

        #region Public methods

        protected override void InitControl()
        {
            // Each handler is removed before it is added, so calling InitControl more than once
            // still leaves a single subscription per event. Removing a delegate that was never
            // added does nothing.
            SgMainModel.MainModel.ReportBookModelManager.ModelAdded -=
                new DxModelUpdateEventHandler(ProcessReportBookModelAdded);
            SgMainModel.MainModel.ReportBookModelManager.ModelAdded +=
                new DxModelUpdateEventHandler(ProcessReportBookModelAdded);
            SgMainModel.MainModel.ReportBookModelManager.ModelRemoved -=
                new DxModelUpdateEventHandler(ProcessReportBookModelRemoved);
            SgMainModel.MainModel.ReportBookModelManager.ModelRemoved +=
                new DxModelUpdateEventHandler(ProcessReportBookModelRemoved);
            SgMainModel.MainModel.ReportBookModelManager.ModelEdited -=
                new DxModelUpdateEventHandler(ProcessReportBookModelEdited);
            SgMainModel.MainModel.ReportBookModelManager.ModelEdited +=
                new DxModelUpdateEventHandler(ProcessReportBookModelEdited);

            SgMainModel aModel =
                (SgMainModel)SgClApplication.Application.MainModel;

            //Label del TreeView:

            mDirectoryLabel = new DxLabel(mContainerForm);
            mDirectoryLabel.Top = 18;
            mDirectoryLabel.Left = 8;
            mDirectoryLabel.Text = "Directorio:";
            // The label text set here is replaced near the end of this method. Only the extra five
            // pixels of height last, and they feed into the Add button's position below.
            mDirectoryLabel.Height += 5;

            //TreeView:

            mDirectoryTreeView = new SgClReportDirectoryTreeView(mContainerForm);
            mDirectoryTreeView.Mandatory = true;
            mDirectoryTreeView.Name = "Directorio";
            mDirectoryTreeView.Dock = DockStyle.Fill;
            mDirectoryTreeView.Height = 250;
            mDirectoryTreeView.Width = 300;
            mDirectoryTreeView.Top = 18;
            mDirectoryTreeView.Left = 125;
            mDirectoryTreeView.ActiveContextMenu = true;
            mDirectoryTreeView.BorderStyle = BorderStyle.Fixed3D;

            //Lista de imagenes:

            ImageList aImageList = new ImageList();
            // Image indices used by every node on this page: 0 is the closed folder, 1 is the open
            // folder shown when selected, and 2 is a report book.
            aImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("ClosedFolder16"));
            aImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("OpenFolder16"));
            aImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("Report16"));
            mDirectoryTreeView.ImageList = aImageList;
            mDirectoryTreeView.ImageIndex = 0;
            mDirectoryTreeView.SelectedImageIndex = 1;

            //Nodo raiz del TreeView:

            DxTreeNode aRootNode = new DxTreeNode(mContainerForm, "Reportes", 0, 0);
            aRootNode.ImageIndex = 0;
            aRootNode.SelectedImageIndex = 1;
            mDirectoryTreeView.Nodes.Add(aRootNode);

            // The whole private subtree is built before the tree is expanded and added to the
            // page, so ExpandAll opens every folder level at once.
            PopulatePrivateFolders(aRootNode, aModel);
            mDirectoryTreeView.ExpandAll();
            Controls.Add(mDirectoryTreeView);

            //Configura los botones de la combinacion de Directorio:

            mDirectoryLabel.Text = "Libro de reportes:";

            mNewDirectoryButton.Left += 5;
            mNewDirectoryButton.Text = "Añadir";
            // Places the Add button five pixels below the label. With the label at 18 and a height
            // h, the button lands at 23 + h.
            mNewDirectoryButton.Top =
                mDirectoryLabel.Top + mDirectoryLabel.Height + 5;
        }

        /// <summary>
        /// Left empty so the inherited three-argument population contributes no nodes. Folders come
        /// from the four-argument overload that PopulatePrivateFolders calls.
        /// </summary>
        protected override void PopulateFolders(
            TreeNode aNode, SgFolderModel aFolderModel, SgMainModel aMainModel)
        {
        }

        protected void PopulateReports(TreeNode aNode, SgFolderModel aCategoryModel, SgMainModel aMainModel)
        {
            ISgReportBookModelManager aReportBookModelManager = aMainModel.ReportBookModelManager;

            // A null category means the top level, which the manager addresses with folder ID 0.
            int aFolderID = aCategoryModel == null ? 0 : aCategoryModel.ID;

            IList aReportBookList = aReportBookModelManager.GetReportBooksByFolderID(aFolderID, SgAccessLevel.Private);

            int aLength = aReportBookList.Count;

            for (int i = 0; i < aLength; i++)
            {
                SgReportBookModel aModel =
                    (SgReportBookModel)aReportBookList[i];

                // The manager is already asked for private books, but the list is filtered again
                // so only books created by the current session user get nodes. Other users'
                // private books are skipped.
                if (aModel.AccessLevel.Equals(SgAccessLevel.Private) &&
                    aModel.CreationUserID == SgClApplication.Application.SessionModel.UserID)
                {
                    DxTreeNode aTreeNode = new DxTreeNode(mContainerForm, aModel.Name);
                    aTreeNode.Tag = aModel;
                    aTreeNode.ImageIndex = 2;
                    aTreeNode.SelectedImageIndex = 2;
                    mDirectoryTreeView.AddTreeNode(aNode, aTreeNode);
                }
            }
            // Expands the parent even when no report book was added under it.
            aNode.Expand();
        }

        protected void PopulateFolders(
            TreeNode aNode, SgFolderModel aFolderModel, SgMainModel aMainModel, bool aIsPublic)
        {
            ISgFolderModelManager aFolderModelManager =
                aMainModel.FolderModelManager;

            int aFolderID = aFolderModel == null ? 0 : aFolderModel.ID;

            // aIsPublic only affects this level. The recursive call below always passes false, so
            // every nested level is read as the session user's private folders.
            IList aFolderList = aIsPublic ?
                aFolderModelManager.GetPublicReportFoldersByParentFolderID(aFolderID) :
                aFolderModelManager.GetPrivateReportFoldersByParentFolderID(aFolderID, SgClApplication.Application.SessionModel.UserID);

            int aLength = aFolderList.Count;

            for (int i = 0; i < aLength; i++)
            {
                SgFolderModel aModel = (SgFolderModel)aFolderList[i];

                DxTreeNode aTreeNode = new DxTreeNode(mContainerForm, aModel.Name);

                aTreeNode.ImageIndex = 0;
                aTreeNode.SelectedImageIndex = 1;
                aTreeNode.Tag = aModel;

                // The child node's subfolders and report books are filled in before it is attached
                // to aNode, so each folder's subtree is complete when it enters the tree.
                // Recursion goes as deep as the folder nesting.
                PopulateFolders(aTreeNode, aModel, aMainModel, false);
                PopulateReports(aTreeNode, aModel, aMainModel);
                mDirectoryTreeView.AddTreeNode(aNode, aTreeNode);
            }
        }

        protected void PopulatePrivateFolders(
            TreeNode aRootNode, SgMainModel aMainModel)
        {
            // The Municipal edition labels the node "Reportes privados"; any other edition uses
            // "Reportes guardados".
            string aNodeText = SgClApplication.Application.Edition == SgEdition.Municipal ? "Reportes privados" : "Reportes guardados";
            DxTreeNode aPrivateFoldersTreeNode = new DxTreeNode(mContainerForm, aNodeText);
            aPrivateFoldersTreeNode.ImageIndex = 0;
            aPrivateFoldersTreeNode.SelectedImageIndex = 1;
            // A folder model with ID 0 and parent 0 stands for the top level of private report
            // folders. Tagging the node with it lets AddDirectory create folders at that level and
            // lets ValidateControl accept this node.
            SgFolderModel aFolderModel = new SgFolderModel(0);
            aFolderModel.ParentFolderID = 0;
            aFolderModel.Name = aNodeText;
            aFolderModel.Type = SgFolderType.PrivateReport;
            aFolderModel.AccessLevel = SgAccessLevel.Private;
            aPrivateFoldersTreeNode.Tag = aFolderModel;
            aRootNode.Nodes.Add(aPrivateFoldersTreeNode);

            // Top-level report books (folder ID 0) are requested before the top-level folders.
            PopulateReports(aPrivateFoldersTreeNode, null, aMainModel);
            PopulateFolders(aPrivateFoldersTreeNode, null, aMainModel, false);
            aPrivateFoldersTreeNode.Expand();
        }

        protected override void AddDirectory()
        {
            // The action is looked up before the selection check but only executed when a folder
            // node is selected, with the selected folder model passed as its argument. Selecting a
            // report book node, or a node with any other tag, does nothing.
            IDxAction aAction = SgClApplication.Application.ActionController.GetActionByName(SgActionName.AddFolder);

            if (mDirectoryTreeView.SelectedNode == null)
            {
                return;
            }
            //Si el nodo seleccionado es un folder carpeta
            if (mDirectoryTreeView.SelectedNode.Tag is SgFolderModel)
            {
                aAction.Execute(this, mDirectoryTreeView.SelectedNode.Tag);
            }
        }

        /// <summary>
        /// Obtiene el libro de reportes seleccionado del TreeView.
        /// </summary>
        /// <value>El libro de reportes seleccionado del TreeView. Si ninguno
        /// se selecciono, o el nodo seleccionado no contiene un libro de reportes
        /// regresa null.</value>
        public SgReportBookModel SelectedReportBook
        {
            get
            {
                if (mDirectoryTreeView.SelectedNode != null &&
                    mDirectoryTreeView.SelectedNode.Tag is SgReportBookModel)
                {
                    return (SgReportBookModel)mDirectoryTreeView.SelectedNode.Tag;
                }
                return null;
            }
        }

        /// <summary>
        /// Valida el control.
        /// </summary>
        ///
        /// <seealso cref="SgClWizardPage.ValidateControl"></seealso>
        public override void ValidateControl(ArrayList aErrorControls)
        {
            // An empty selection fails immediately, so the tag test below never sees a null node.
            if ((mDirectoryTreeView.SelectedNode == null))
            {
                aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "Tiene que haber seleccionado un libro de reporte"));
                return;
            }

            // Report book and folder nodes both pass, including the synthetic top-level private
            // folder. A node tagged with anything else, such as the root tagged with the manager,
            // adds an error.
            if ((!(mDirectoryTreeView.SelectedNode.Tag is SgReportBookModel)) &&
                (!(mDirectoryTreeView.SelectedNode.Tag is SgFolderModel)))
            {
                aErrorControls.Add(new DxControlValidateErrorDescriptor(this,
                    "Tiene que haber seleccionado un libro de reporte \no un folder valido"));
            }
        }

        #endregion

        #region Protected methods

        protected void ProcessReportBookModelAdded(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgReportBookModel aModel = (SgReportBookModel)aEvent.Model;
            // Mirrors the population filter: books that are not private, or were created by
            // another user, never get a node.
            if (!aModel.AccessLevel.Equals(SgAccessLevel.Private) ||
                aModel.CreationUserID != SgClApplication.Application.SessionModel.UserID)
            {
                return;
            }
            int aFolderID = aModel.FolderID;
            // Folder ID 0 means the book sits at the top level, so it goes through
            // AddReportBookToRootFolder instead of a folder lookup.
            if ((aFolderID == 0))
            {
                AddReportBookToRootFolder(aModel);
                return;
            }
            // The parent node is found through the folder model that the folder manager returns
            // for the ID. This depends on that model matching the Tag stored when the folder node
            // was built.
            DxTreeNode aTreeNode = (DxTreeNode)mDirectoryTreeView.GetNodeByTag(
                SgMainModel.MainModel.FolderModelManager.GetModelByID(aFolderID));
            DxTreeNode aNewTreeNode = (DxTreeNode)CreateReportBookTreeNode(aModel);
            mDirectoryTreeView.AddTreeNode(aTreeNode, aNewTreeNode);
            aNewTreeNode.Expand();
            // The new node becomes the page's selection, which SelectedReportBook then returns.
            mDirectoryTreeView.SetSelectedNode(aNewTreeNode);
        }

        protected void AddReportBookToRootFolder(SgReportBookModel aReportBookModel)
        {
            // The parent is the tree view's RootNode. Non-private books are filtered here as well,
            // since this method can be called on its own.
            DxTreeNode aRootNode = (DxTreeNode)mDirectoryTreeView.RootNode;

            if (!aReportBookModel.AccessLevel.Equals(SgAccessLevel.Private))
            {
                return;   
            }

            DxTreeNode aTreeNode = (DxTreeNode)CreateReportBookTreeNode(aReportBookModel);
            mDirectoryTreeView.AddTreeNode(aRootNode, aTreeNode);
            aTreeNode.Expand();
            mDirectoryTreeView.SetSelectedNode(aTreeNode);
        }

        /// <summary>
        /// Builds the same node shape as PopulateReports: the report icon for both normal and
        /// selected state, and the model in Tag. This lets GetNodeByTag find the node on later
        /// remove or edit events.
        /// </summary>
        protected TreeNode CreateReportBookTreeNode(SgReportBookModel aModel)
        {
            DxTreeNode aNewTreeNode = new DxTreeNode(mContainerForm, aModel.Name);
            aNewTreeNode.ImageIndex = 2;
            aNewTreeNode.SelectedImageIndex = 2;
            aNewTreeNode.Tag = aModel;

            return aNewTreeNode;
        }

        protected void ProcessReportBookModelRemoved(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgReportBookModel aModel = (SgReportBookModel)aEvent.Model;
            // Only the access level is checked. A private book of another user never got a node,
            // so the lookup below finds nothing and nothing is removed.
            if (!aModel.AccessLevel.Equals(SgAccessLevel.Private))
            {
                return;
            }

            DxTreeNode aTreeNode = (DxTreeNode)mDirectoryTreeView.GetNodeByTag(aModel);

            if ((aTreeNode != null))
            {
                mDirectoryTreeView.RemoveTreeNode(aTreeNode);
            }
        }

        protected void ProcessReportBookModelEdited(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgReportBookModel aModel = (SgReportBookModel)aEvent.Model;

            if (!aModel.AccessLevel.Equals(SgAccessLevel.Private))
            {
                return;
            }
            // The node is located through the manager's model with the same ID rather than the
            // edited instance, then re-tagged with the edited model so later lookups by that model
            // find it. Only the text and tag change; the node stays under its current parent.
            DxModel oldModel = SgMainModel.MainModel.ReportBookModelManager.GetModelByID(aModel.ID);
            DxTreeNode aTreeNode = (DxTreeNode)mDirectoryTreeView.GetNodeByTag(oldModel);
            if (aTreeNode == null)
            {
                return;
            }
            aTreeNode.Text = aModel.Name;
            aTreeNode.Tag = aModel;
        }

        /// <summary>
        /// Removing the three handlers drops the manager's references to this page. A disposed page
        /// then stops receiving model events and is no longer kept alive by the manager.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SgMainModel.MainModel.ReportBookModelManager.ModelAdded -=
                    new DxModelUpdateEventHandler(ProcessReportBookModelAdded);
                SgMainModel.MainModel.ReportBookModelManager.ModelRemoved -=
                    new DxModelUpdateEventHandler(ProcessReportBookModelRemoved);
                SgMainModel.MainModel.ReportBookModelManager.ModelEdited -=
                    new DxModelUpdateEventHandler(ProcessReportBookModelEdited);
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
