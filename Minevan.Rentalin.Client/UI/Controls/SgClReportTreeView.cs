/*
 * Shows the report catalogue as a WinForms tree under one top node. That node holds an external
 * root, a public root (SGEF edition only) and a private or saved root; each holds folders, report
 * books and reports, and every node's Tag is its model. Populate builds the tree from the main
 * model's managers, ordering sibling folders by how many reports they contain. It then subscribes
 * to the folder, report-book and report managers so single nodes are added, renamed or removed
 * later. Context menus are built on first use, cached in fields and re-enabled on each opening
 * from the node's access level, a settings flag and user permissions. Double-click and Enter open
 * the selected book or report through named actions after a permission check.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Core.Actions;
using Minevan.Core.App;
using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.Actions;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Managers;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.Permissions;

namespace Minevan.Rentalin.Client.UI.Controls
{
    public class SgClReportTreeView
        : SgClTreeView
    {
        /// <summary>
        /// Root node for public report folders; only assigned when the edition is SGEF, so it stays
        /// null otherwise. Its Tag is a synthetic folder model with ID 0 and public access level.
        /// </summary>
        protected DxTreeNode mPublicReportRootNode;
        /// <summary>
        /// Root node for the current user's private (or, outside SGEF, saved) reports. Tagged with
        /// a synthetic folder model of ID 0 and private access level.
        /// </summary>
        protected DxTreeNode mPrivateReportRootNode;
        /// <summary>
        /// Root node for the external report tree, tagged with a synthetic folder model of ID 0 and
        /// external access level.
        /// </summary>
        protected DxTreeNode mExternalReportRootNode;
        /// <summary>
        /// Cached context menu for ordinary folders. Built the first time FolderModelContextMenu is
        /// read and reused afterwards; only its enabled states and item tags are refreshed per
        /// opening.
        /// </summary>
        protected DxContextMenu mFolderModelContextMenu;
        /// <summary>
        /// Cached context menu for the three synthetic root folders (folder ID 0), built on first
        /// use by RootFolderModelContextMenu.
        /// </summary>
        protected DxContextMenu mRootFolderModelContextMenu;
        /// <summary>
        /// Cached context menu for report-book nodes. Its item set depends on the edition at build
        /// time, so it must be rebuilt (via ApplyUserRoleRights) if anything it was built from
        /// changes.
        /// </summary>
        protected DxContextMenu mReportBookModelContextMenu;
        /// <summary>
        /// Cached context menu for report nodes, built on first use by ReportModelContextMenu.
        /// </summary>
        protected DxContextMenu mReportModelContextMenu;
        /// <summary>
        /// Memo of report totals keyed by folder ID, filled by countReportsByFolders while the
        /// folder lists are sorted. It is cleared after the external tree is built; entries added
        /// while building the public and private trees stay in it.
        /// </summary>
        private Hashtable auxFolderCounter = new Hashtable();

        public SgClReportTreeView(DxForm aContainerForm)
            : base(aContainerForm)
        {
            // The base tree view's Action is set to the open-selected-report action, so the base
            // class has a default action for this control.
            Action = SgClApplication.Application.ActionController
                .GetActionByName(SgActionName.OpenSelectedReport);
            // Double-click and Enter both end up opening the selected book or report; the two
            // handlers repeat the same permission checks.
            DoubleClick += new EventHandler(ProcessDoubleClick);
            KeyDown += new KeyEventHandler(ReportTreeViewKeyDown);
            mFolderModelContextMenu = null;
            mReportBookModelContextMenu = null;
            mReportModelContextMenu = null;

            // The image list must exist before any node is created, because every node below
            // refers to images by index into it.
            PopulateImageList();
        }

        /// <summary>
        /// Fills the image list in a fixed order that all ImageIndex values in this class depend
        /// on. Indices 0 and 1 are the closed and open folder, 2 the report book, 3 a chart report,
        /// 4 a table report, 6 the top node and 7 the external root. Adding or reordering images
        /// shifts every index after the change.
        /// </summary>
        protected void PopulateImageList()
        {
            ImageList = new ImageList();
            ImageList.ColorDepth = ColorDepth.Depth32Bit;
            DxResourceManager lResourceManager = new DxResourceManager(typeof(SgClMainForm));
            ImageList.Images.Add(lResourceManager.GetImage("ClosedFolder16"));
            ImageList.Images.Add(lResourceManager.GetImage("OpenFolder16"));
            ImageList.Images.Add(lResourceManager.GetImage("Report16"));
            ImageList.Images.Add(lResourceManager.GetImage("ChartView16"));
            ImageList.Images.Add(lResourceManager.GetImage("TableView16"));
            ImageList.Images.Add(lResourceManager.GetImage("Rentalin16"));
            ImageList.Images.Add(lResourceManager.GetImage("ReportRoot16"));
            ImageList.Images.Add(lResourceManager.GetImage("Spim16"));
        }

        public override void Populate()
        {
            // The top node has a null Tag. GetContextMenu therefore returns no menu for it, and
            // tag lookups in the event handlers never match it.
            DxTreeNode lRootNode = new DxTreeNode(ContainerForm, "Reportes");
            lRootNode.ImageIndex = 6;
            lRootNode.SelectedImageIndex = 6;
            lRootNode.Tag = null;
            Nodes.Add(lRootNode);
            // The external tree is built first. Its folder sort fills the report-count memo, which
            // PupulateExternalFolders clears before the public and private trees are sorted.
            this.PupulateExternalFolders(SgMainModel.MainModel);
            // Only the SGEF edition gets a public root; in other editions mPublicReportRootNode
            // stays null and the private root is captioned as saved reports instead.
            if (SgClApplication.Application.Edition == SgEdition.SGEF)
            {
                PopulatePublicFolders(SgMainModel.MainModel);
            }
            PopulatePrivateFolders(SgMainModel.MainModel);
            // Event subscriptions come after the initial build, so the handlers only see changes
            // made after the tree exists. Each handler finds its node by matching the model
            // against node tags.
            RootNode.Expand();
            // Event assignment
            SgMainModel.MainModel.FolderModelManager.ModelAdded
                += new DxModelUpdateEventHandler(ProcessFolderModelAdded);
            SgMainModel.MainModel.FolderModelManager.ModelRemoved
                += new DxModelUpdateEventHandler(ProcessFolderModelRemoved);
            SgMainModel.MainModel.FolderModelManager.ModelEdited
                += new DxModelUpdateEventHandler(ProcessFolderModelEdited);
            SgMainModel.MainModel.ReportBookModelManager.ModelAdded
                += new DxModelUpdateEventHandler(ProcessReportBookModelAdded);
            SgMainModel.MainModel.ReportBookModelManager.ModelRemoved
                += new DxModelUpdateEventHandler(ProcessReportBookModelRemoved);
            SgMainModel.MainModel.ReportBookModelManager.ModelEdited
                += new DxModelUpdateEventHandler(ProcessReportBookModelEdited);
            SgMainModel.MainModel.ReportModelManager.ModelAdded
                += new DxModelUpdateEventHandler(ProcessReportModelAdded);
            SgMainModel.MainModel.ReportModelManager.ModelRemoved
                += new DxModelUpdateEventHandler(ProcessReportModelRemoved);
            SgMainModel.MainModel.ReportModelManager.ModelEdited
                += new DxModelUpdateEventHandler(ProcessReportModelEdited);

        }

        /// <summary>
        /// Builds the public root and its contents. Root-level report books (folder ID 0) are
        /// attached before the root is added to the tree; the folder hierarchy is added after it,
        /// starting from parent ID 0 because the folder argument is null.
        /// </summary>
        protected void PopulatePublicFolders(SgMainModel aMainModel)
        {
            mPublicReportRootNode = new DxTreeNode(ContainerForm, "Reportes públicos");
            mPublicReportRootNode.ImageIndex = 0;
            mPublicReportRootNode.SelectedImageIndex = 1;
            // A synthetic folder model with ID 0 stands for the root. ID 0 is what GetContextMenu
            // uses to pick the root menu, and what report-book lookups use to find books that sit
            // directly under the root.
            SgFolderModel lPublicReportRoot = new SgFolderModel(0);
            lPublicReportRoot.Name = "Reportes públicos";
            lPublicReportRoot.ParentFolderID = 0;
            lPublicReportRoot.Type = SgFolderType.ReportBookType;
            lPublicReportRoot.AccessLevel = SgAccessLevel.Public;
            mPublicReportRootNode.Tag = lPublicReportRoot;
            PopulateReportsForRootFolders(mPublicReportRootNode, lPublicReportRoot, aMainModel);
            RootNode.Nodes.Add(mPublicReportRootNode);
            PopulateFolders(mPublicReportRootNode, null, aMainModel, SgAccessLevel.Public);
        }

        protected void PopulatePrivateFolders(SgMainModel aMainModel)
        {
            // The caption chosen here is also the text that RootFolderModelContextMenu switches
            // on, so both captions must stay in step with the case labels there.
            String lFolderText =
                SgClApplication.Application.Edition == SgEdition.SGEF
                ? "Reportes privados" : "Reportes guardados";
            mPrivateReportRootNode = new DxTreeNode(ContainerForm, lFolderText);
            mPrivateReportRootNode.ImageIndex = 0;
            mPrivateReportRootNode.SelectedImageIndex = 1;
            SgFolderModel lPrivateReportRoot = new SgFolderModel(0);
            lPrivateReportRoot.Name = lFolderText;
            lPrivateReportRoot.ParentFolderID = 0;
            lPrivateReportRoot.Type = SgFolderType.ReportBookType;
            lPrivateReportRoot.AccessLevel = SgAccessLevel.Private;
            mPrivateReportRootNode.Tag = lPrivateReportRoot;
            RootNode.Nodes.Add(mPrivateReportRootNode);
            PopulateReportsForRootFolders(mPrivateReportRootNode, lPrivateReportRoot, aMainModel);
            PopulateFolders(mPrivateReportRootNode, null, aMainModel, SgAccessLevel.Private);
            // The private root is expanded explicitly, so it opens even though the public and
            // external roots are left to the expansion done by their populate calls.
            mPrivateReportRootNode.Expand();
        }

        /// <summary>
        /// Builds the external root the same way as the other roots, using the external access
        /// level for both its root-level report books and its folder hierarchy.
        /// </summary>
        protected void PupulateExternalFolders(SgMainModel aMainModel)
        {
            mExternalReportRootNode = new DxTreeNode(ContainerForm, "Reportes SPIM");
            mExternalReportRootNode.ImageIndex = 7;
            mExternalReportRootNode.SelectedImageIndex = 7;
            SgFolderModel lExternalReportRoot = new SgFolderModel(0);
            lExternalReportRoot.Name = "Reportes SPIM";
            lExternalReportRoot.ParentFolderID = 0;
            lExternalReportRoot.Type = SgFolderType.ReportBookType;
            lExternalReportRoot.AccessLevel = SgAccessLevel.External;
            mExternalReportRootNode.Tag = lExternalReportRoot;
            RootNode.Nodes.Add(mExternalReportRootNode);
            PopulateReportsForRootFolders(mExternalReportRootNode, lExternalReportRoot, aMainModel);
            PopulateFolders(mExternalReportRootNode, null, aMainModel, SgAccessLevel.External);
            // Clears the report-count memo filled while sorting the external folders, so the
            // public and private sorts compute their own counts.
            auxFolderCounter.Clear();
        }

        /// <summary>
        /// Adds the report books that sit directly under a root (the root model's ID is 0) as
        /// children of aNode, each with its reports already loaded. A book is kept only if its own
        /// access level equals the root's. For the private root it must also have been created by
        /// the current user. For example, a private book created by another user is skipped even
        /// though the manager returned it.
        /// </summary>
        protected void PopulateReportsForRootFolders
            (TreeNode aNode, SgFolderModel aFolderModel, SgMainModel aMainModel)
        {
            ISgReportBookModelManager lReportBookModelManager = aMainModel.ReportBookModelManager;
            IList lReportBooks =
                lReportBookModelManager.GetReportBooksByFolderID(aFolderModel.ID, aFolderModel.AccessLevel);
            Int32 lReportBookCount = lReportBooks.Count;
            SgReportBookModel lReportBookModel;
            DxTreeNode lNode;
            for (Int32 i = 0; i < lReportBookCount; i++)
            {
                lReportBookModel = (SgReportBookModel)lReportBooks[i];
                if (lReportBookModel.AccessLevel == aFolderModel.AccessLevel)
                {
                    if (aFolderModel.AccessLevel != SgAccessLevel.Private
                        || lReportBookModel.CreationUserID == SgClApplication.Application.CurrentUser.ID)
                    {
                        lNode = new DxTreeNode(ContainerForm, lReportBookModel.Name);
                        lNode.Tag = lReportBookModel;
                        lNode.ImageIndex = 2;
                        lNode.SelectedImageIndex = 2;
                        // Reports are attached to the book node before the book node joins the
                        // tree, so each branch is complete when it becomes visible.
                        PopulateReports(lNode, lReportBookModel, aMainModel);
                        AddTreeNode(aNode, lNode);
                    }
                }
            }
            aNode.Expand();
        }

        /// <summary>
        /// Recursively adds the folder hierarchy below aNode. A null aFolderModel means the root
        /// level and is turned into parent ID 0. The access level picks the manager query: public,
        /// private (filtered by the session's user ID) or, for any other value, external. Each
        /// child folder gets its report books and then its own subfolders, depth first, before it
        /// is attached to aNode.
        /// </summary>
        protected void PopulateFolders
            (TreeNode aNode, SgFolderModel aFolderModel, SgMainModel aMainModel, SgAccessLevel aAccessLevel)
        {
            ISgFolderModelManager lFolderModelManager = aMainModel.FolderModelManager;
            int lFolderId = aFolderModel == null ? 0 : aFolderModel.ID;
            IList lFolders =
                aAccessLevel.Equals(SgAccessLevel.Public)
                ? lFolderModelManager.GetPublicReportFoldersByParentFolderID(lFolderId)
                : (aAccessLevel.Equals(SgAccessLevel.Private)
                ? lFolderModelManager.GetPrivateReportFoldersByParentFolderID
                    (lFolderId, SgClApplication.Application.SessionModel.UserID)
                : lFolderModelManager.GetExternalReportFoldersByParentFolderID(lFolderId));

            // Sibling folders are reordered by report count before nodes are created, so the tree
            // shows fuller folders first.
            lFolders = ordenListFolders(lFolders);
            Int32 lFolderCount = lFolders.Count;
            SgFolderModel lCurrentFolderModel;
            DxTreeNode lNode;
            for (Int32 i = 0; i < lFolderCount; i++)
            {
                lCurrentFolderModel = (SgFolderModel)lFolders[i];
                lNode = (DxTreeNode)CreateFolderTreeNode(lCurrentFolderModel);
                PopulateReportBooks(lNode, lCurrentFolderModel, aMainModel);
                // The same access level is passed down unchanged, so a whole subtree is always
                // queried with its root's access level.
                PopulateFolders(lNode, lCurrentFolderModel, aMainModel, aAccessLevel);
                AddTreeNode(aNode, lNode);
            }
            aNode.Expand();
        }

        /// <summary>
        /// Sorts the list in place with a bubble sort, descending by report count, and returns the
        /// same list. Only neighbours with the same ParentFolderID are compared or swapped.
        /// External folders named "otros históricos", with or without the accent and in any letter
        /// case, get -1 so they sink below all others. For example, counts 2, 5, 0 become 5, 2, 0
        /// after the passes. A list of one is returned at once; an empty list passes through both
        /// loops unchanged.
        /// </summary>
        private IList ordenListFolders(IList aListorder)
        {
            if (aListorder.Count == 1)
            {
                return aListorder;
            }
            int j = aListorder.Count;
            for (int i = 0; i < j; i++)
            {
                // Each inner pass moves the smallest remaining count one place further toward the
                // end; j outer passes are enough for a list of j items.
                for (int k = 0; k < (j - 1); k++)
                {
                    SgFolderModel lValor1 = (SgFolderModel)aListorder[k];
                    SgFolderModel lValor2 = (SgFolderModel)aListorder[k + 1];
                    if (lValor1.ParentFolderID == lValor2.ParentFolderID)
                    {
                        // The lower-cased name is compared against both the accented and
                        // unaccented spelling, so this folder ranks last whatever its real report
                        // count.
                        int lCompNumReports = lValor1.AccessLevel == SgAccessLevel.External
                            && (lValor1.Name.ToLower() == "otros históricos"
                            || lValor1.Name.ToLower() == "otros historicos") ?
                            -1 : countReportsByFolders(lValor1);

                        int lCompNumReports1 = lValor2.AccessLevel == SgAccessLevel.External
                            && (lValor2.Name.ToLower() == "otros históricos"
                            || lValor2.Name.ToLower() == "otros historicos") ? -1
                            : countReportsByFolders(lValor2);

                        if (lCompNumReports < lCompNumReports1)
                        {
                            aListorder[k] = lValor2; aListorder[k + 1] = lValor1;
                        }
                    }
                }
            }            
            return aListorder;
        }
        
        /// <summary>
        /// Returns how many reports a folder holds, caching each result by folder ID. A folder with
        /// no report-book subfolders counts the reports in each of its report books. A folder with
        /// subfolders returns the sum of its subfolders' counts, so report books placed directly in
        /// it are not counted. A null subfolder list gives 0. For example, a folder with two leaf
        /// subfolders holding 3 and 4 reports returns 7, and 7 is stored under its ID.
        /// </summary>
        private int countReportsByFolders(SgFolderModel aFolderModel)
        {
            // The memo is checked first, so each folder is computed at most once until the cache
            // is cleared. The cached value is also returned for any folder already counted as part
            // of a parent's recursion.
            if (auxFolderCounter.ContainsKey(aFolderModel.ID))
            {
                return (int)auxFolderCounter[aFolderModel.ID];
            }
            Int32 lReportsQ = 0;
            IList lFolders = SgMainModel.MainModel.FolderModelManager.GetModelsByParentFolderID(aFolderModel.ID, SgFolderType.ReportBookType);
            int lContadorReport = 0;
            if (lFolders != null)
            {
                if (lFolders.Count == 0)
                {
                    IList lReportBooks = SgMainModel.MainModel.ReportBookModelManager
                        .GetReportBooksByFolderID(aFolderModel.ID, aFolderModel.AccessLevel);
                    foreach (SgReportBookModel lReportBook in lReportBooks)
                    {
                        IList lReports = SgMainModel.MainModel.ReportModelManager
                            .GetReportsByReportBookID(lReportBook.ID);
                        lContadorReport = lContadorReport + lReports.Count;
                    }
                }
                else
                {
                    foreach (SgFolderModel lFolderModel in lFolders)
                    {
                        lContadorReport = lContadorReport + countReportsByFolders(lFolderModel);
                    }
                }
                lReportsQ = lContadorReport;
            }
            // Hashtable.Add throws on an existing key; the ContainsKey check at the top keeps a
            // second insert for the same ID from reaching this call.
            auxFolderCounter.Add(aFolderModel.ID, lReportsQ);
            return lReportsQ;
        }

        /// <summary>
        /// Adds every report book of a real folder under aNode, each with its reports loaded, then
        /// expands aNode. Unlike PopulateReportsForRootFolders, it does not filter by access level
        /// or creator here. It relies on the manager query, which is given the folder's access
        /// level.
        /// </summary>
        protected void PopulateReportBooks
            (TreeNode aNode, SgFolderModel aCategoryModel, SgMainModel aMainModel)
        {
            ISgReportBookModelManager lReportBookModelManager = aMainModel.ReportBookModelManager;
            IList lReportBooks =
                lReportBookModelManager.GetReportBooksByFolderID(aCategoryModel.ID, aCategoryModel.AccessLevel);
            Int32 lReportBookCount = lReportBooks.Count;
            SgReportBookModel lReportBookModel;
            DxTreeNode lNode;
            for (Int32 i = 0; i < lReportBookCount; i++)
            {
                lReportBookModel = (SgReportBookModel)lReportBooks[i];
                lNode = new DxTreeNode(ContainerForm, lReportBookModel.Name);
                lNode.Tag = lReportBookModel;
                lNode.ImageIndex = 2;
                lNode.SelectedImageIndex = 2;
                PopulateReports(lNode, lReportBookModel, aMainModel);
                AddTreeNode(aNode, lNode);
            }
            aNode.Expand();
        }

        /// <summary>
        /// Adds one node per report of the given book, with the table image (4) for table reports
        /// and the chart image (3) for every other report type. Nothing here expands the book node.
        /// </summary>
        protected void PopulateReports
            (TreeNode aNode, SgReportBookModel aCategoryModel, SgMainModel aMainModel)
        {
            ISgReportModelManager lReportModelManager = aMainModel.ReportModelManager;
            IList lReports = lReportModelManager.GetReportsByReportBookID(aCategoryModel.ID);
            Int32 lReportCount = lReports.Count;
            SgReportModel lReportModel;
            DxTreeNode lNode;
            for (Int32 i = 0; i < lReportCount; i++)
            {
                lReportModel = (SgReportModel)lReports[i];
                lNode = new DxTreeNode(ContainerForm, lReportModel.Name);
                lNode.Tag = lReportModel;
                if (lReportModel.Type == SgReportType.TableReport)
                {
                    lNode.ImageIndex = 4;
                    lNode.SelectedImageIndex = 4;
                }
                else
                {
                    lNode.ImageIndex = 3;
                    lNode.SelectedImageIndex = 3;
                }
                AddTreeNode(aNode, lNode);
            }
        }

        /// <summary>
        /// Decides whether a changed model belongs in this user's tree. It returns false for null
        /// or for any model not implementing ISgAccessible, and for private models created by
        /// someone other than the current user. Every other case returns true. The event handlers
        /// call it before touching any node.
        /// </summary>
        protected bool VerifyModelAccessLevel(SgModel aModel)
        {
            ISgAccessible lModelAccessible;
            if (aModel is ISgAccessible)
            {
                lModelAccessible = (ISgAccessible)aModel;
            }
            else
            {
                return false;
            }
            if (lModelAccessible.AccessLevel == SgAccessLevel.Private
                && aModel.CreationUserID != SgClApplication.Application.CurrentUser.ID)
            {
                return false;
            }
            return true;
        }

        #region Process Events Methods

        /// <summary>
        /// Adds a node for a new report-book folder. Folders of other types are ignored. The parent
        /// node is the one tagged with the parent folder model. When no such node is found, the
        /// folder goes under the root matching its access level, with any level other than public
        /// or private treated as external. Its contents are not loaded, since a newly added folder
        /// is expected to start empty.
        /// </summary>
        protected void ProcessFolderModelAdded(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgFolderModel lFolderModel = (SgFolderModel)aEvent.Model;
            if (lFolderModel.Type != SgFolderType.ReportBookType)
            {
                return;
            }
            if (VerifyModelAccessLevel(lFolderModel) == false)
            {
                return;
            }
            Int32 lParentFolderID = lFolderModel.ParentFolderID;
            DxTreeNode lParentNode =
                (DxTreeNode)GetNodeByTag
                (SgMainModel.MainModel.FolderModelManager.GetModelByID(lParentFolderID));
            if (lParentNode == null)
            {
                lParentNode = (DxTreeNode)(lFolderModel.AccessLevel == SgAccessLevel.Public
                    ? mPublicReportRootNode
                    : ((lFolderModel.AccessLevel == SgAccessLevel.Private)
                    ? mPrivateReportRootNode : mExternalReportRootNode));
            }
            AddTreeNode(lParentNode, CreateFolderTreeNode(lFolderModel));
        }

        protected void ProcessFolderModelRemoved(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgFolderModel lFolderModel = (SgFolderModel)aEvent.Model;
            // Unlike the add handler, the access check runs before the type check; both must pass
            // before the folder's node is removed.
            if (!VerifyModelAccessLevel(lFolderModel))
            {
                return;
            }
            if (lFolderModel.Type != SgFolderType.ReportBookType)
            {
                return;
            }
            DxTreeNode lNode = (DxTreeNode)GetNodeByTag(lFolderModel);
            RemoveTreeNode(lNode);
        }

        /// <summary>
        /// Updates the folder node's caption and replaces its Tag with the edited model instance,
        /// so later lookups and menus see the new data. A folder with no node in this tree is
        /// ignored.
        /// </summary>
        protected void ProcessFolderModelEdited(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgFolderModel lFolderModel = (SgFolderModel)aEvent.Model;
            if (!VerifyModelAccessLevel(lFolderModel))
            {
                return;
            }
            if (lFolderModel.Type != SgFolderType.ReportBookType)
            {
                return;
            }
            DxTreeNode lNode = (DxTreeNode)GetNodeByTag(lFolderModel);
            if (lNode != null)
            {
                lNode.SetText(lFolderModel.Name);
                lNode.Tag = lFolderModel;
            }
        }

        /// <summary>
        /// Adds a new report book with its reports and selects it. A FolderID of 0 means it sits
        /// directly under a root, which AddReportBookToRootFolder picks by access level. Otherwise
        /// the parent is the node tagged with the folder model fetched by that ID.
        /// </summary>
        protected void ProcessReportBookModelAdded(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgReportBookModel lReportBookModel = (SgReportBookModel)aEvent.Model;
            if (!VerifyModelAccessLevel(lReportBookModel))
            {
                return;
            }
            Int32 lParentFolderID = lReportBookModel.FolderID;
            if (lParentFolderID == 0)
            {
                AddReportBookToRootFolder(lReportBookModel);
                return;
            }
            DxTreeNode lParentNode =
                (DxTreeNode)GetNodeByTag
                (SgMainModel.MainModel.FolderModelManager.GetModelByID(lParentFolderID));
            DxTreeNode lNode = (DxTreeNode)CreateReportBookTreeNode(lReportBookModel);
            PopulateReports(lNode, lReportBookModel, SgMainModel.MainModel);
            AddTreeNode(lParentNode, lNode);
            lNode.Expand();
            SetSelectedNode(lNode);
        }

        /// <summary>
        /// Picks the root for a root-level report book: public, private, or, for any other access
        /// level, external. It then re-checks visibility before adding, expanding and selecting the
        /// new node.
        /// </summary>
        protected void AddReportBookToRootFolder(SgReportBookModel aReportBookModel)
        {
            DxTreeNode lNode = aReportBookModel.AccessLevel == SgAccessLevel.Public
                ? mPublicReportRootNode : (aReportBookModel.AccessLevel == SgAccessLevel.Private
                ? mPrivateReportRootNode : mExternalReportRootNode);
            if (!VerifyModelAccessLevel(aReportBookModel))
            {
                return;
            }
            DxTreeNode lChildNode = (DxTreeNode)CreateReportBookTreeNode(aReportBookModel);
            PopulateReports(lChildNode, aReportBookModel, SgMainModel.MainModel);
            AddTreeNode(lNode, lChildNode);
            lChildNode.Expand();
            SetSelectedNode(lChildNode);
        }

        /// <summary>
        /// Removes the book's node and, with it, the report nodes beneath it. A book with no node
        /// is ignored.
        /// </summary>
        protected void ProcessReportBookModelRemoved(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgReportBookModel lReportBookModel = (SgReportBookModel)aEvent.Model;
            if (!VerifyModelAccessLevel(lReportBookModel))
            {
                return;
            }
            DxTreeNode lNode = (DxTreeNode)GetNodeByTag(lReportBookModel);
            if (lNode != null)
            {
                RemoveTreeNode(lNode);
            }
        }

        /// <summary>
        /// Finds the node through the model the manager now holds for this ID, rather than the
        /// event's instance. It then renames the node and re-tags it with the event's model so
        /// later tag lookups match it.
        /// </summary>
        protected void ProcessReportBookModelEdited(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgReportBookModel lReportBookModel = (SgReportBookModel)aEvent.Model;
            if (!VerifyModelAccessLevel(lReportBookModel))
            {
                return;
            }
            DxModel lFolderModel =
                SgMainModel.MainModel.ReportBookModelManager
                .GetModelByID(lReportBookModel.ID);
            DxTreeNode lNode = (DxTreeNode)GetNodeByTag(lFolderModel);
            if (lNode != null)
            {
                lNode.Text = lReportBookModel.Name;
                lNode.Tag = lReportBookModel;
            }
        }

        /// <summary>
        /// Visibility of a new report is judged by its report book rather than the report itself. A
        /// missing book fails VerifyModelAccessLevel because null is not ISgAccessible. The report
        /// node is added only if the book already has a node, and it is then expanded and selected.
        /// </summary>
        protected void ProcessReportModelAdded(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgReportModel lReportModel = (SgReportModel)aEvent.Model;
            SgReportBookModel lReportBook;
            Int32 lReportBookId = lReportModel.ReportBookID;
            lReportBook = (SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(lReportBookId);
            if (!VerifyModelAccessLevel(lReportBook))
            {
                return;
            }
            DxTreeNode lParentNode = (DxTreeNode)GetNodeByTag(lReportBook);
            if (lParentNode != null)
            {
                DxTreeNode lNode = (DxTreeNode)CreateReportTreeNode(lReportModel);
                AddTreeNode(lParentNode, lNode);
                lParentNode.Expand();
                SetSelectedNode(lNode);
            }
        }

        /// <summary>
        /// Removes a deleted report's node after the report itself passes the access check.
        /// </summary>
        protected void ProcessReportModelRemoved(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgReportModel lReportModel = (SgReportModel)aEvent.Model;
            if (!VerifyModelAccessLevel(lReportModel))
            {
                return;
            }
            DxTreeNode lNode = (DxTreeNode)GetNodeByTag(lReportModel);
            if (lNode != null)
            {
                RemoveTreeNode(lNode);
            }
        }

        /// <summary>
        /// Renames and re-tags a report node. Both the report and its book must pass the access
        /// check, and the node is found through the model the manager holds for the report's ID.
        /// </summary>
        protected void ProcessReportModelEdited(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgReportModel lReportModel = (SgReportModel)aEvent.Model;
            SgReportBookModel lReportBook;
            Int32 lReportBookId = lReportModel.ReportBookID;
            if (!VerifyModelAccessLevel(lReportModel))
            {
                return;
            }
            lReportBook = (SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(lReportBookId);
            if (!VerifyModelAccessLevel(lReportBook))
            {
                return;
            }
            DxModel lFolderModel = SgMainModel.MainModel.ReportModelManager.GetModelByID(lReportModel.ID);
            DxTreeNode lNode = (DxTreeNode)GetNodeByTag(lFolderModel);
            if (lNode != null)
            {
                lNode.Text = lReportModel.Name;
                lNode.Tag = lReportModel;
            }
        }

        #endregion Process Events Methods

        #region Process User Actions

        /// <summary>
        /// Opens the selected item on double-click. A report book runs the
        /// open-selected-report-book action and a report runs the open-report action, each only
        /// when the user has the matching permission. The tree node is passed as the action's
        /// source. Folders and roots do nothing.
        /// </summary>
        protected void ProcessDoubleClick(Object aSource, EventArgs aEvent)
        {
            DxTreeNode lTreeNode = (DxTreeNode)SelectedNode;
            if (lTreeNode == null)
            {
                return;
            }
            Object lModel = lTreeNode.Tag;
            if (lModel != null && lModel is SgReportBookModel)
            {
                if (SgClUserRolePermissionManager.UserHasPermission(
                    (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookOpen)))
                {
                    IDxAction lAction = SgClApplication.Application.ActionController
                        .GetActionByName(SgActionName.OpenSelectedReportBook);
                    lAction.Execute(lTreeNode, lModel);
                }
            }
            else if (lModel != null && lModel is SgReportModel)
            {
                if (SgClUserRolePermissionManager.UserHasPermission(
                    (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookOpenReport)))
                {
                    IDxAction lAction = SgClApplication.Application.ActionController
                        .GetActionByName(SgActionName.OpenReport);
                    lAction.Execute(lTreeNode, lModel);
                }
            }
        }

        /// <summary>
        /// Chooses the menu from the selected node's Tag. There is no menu for no selection, the
        /// top node, or a null tag. A folder model with ID 0 (one of the synthetic roots) gets the
        /// root menu and any other folder the folder menu. Books and reports get their own menus;
        /// any other tag gets none.
        /// </summary>
        protected override DxContextMenu GetContextMenu()
        {
            if (SelectedNode == null)
            {
                return null;
            }
            if (SelectedNode.Equals(RootNode))
            {
                return null;
            }
            if (SelectedNode.Tag == null)
            {
                return null;
            }
            if (SelectedNode.Tag is SgFolderModel)
            {
                SgFolderModel lFolderModel = (SgFolderModel)SelectedNode.Tag;
                if (lFolderModel.ID == 0)
                {
                    return RootFolderModelContextMenu;
                }
                return FolderModelContextMenu;
            }
            else if (SelectedNode.Tag is SgReportBookModel)
            {
                return ReportBookModelContextMenu;
            }
            else if (SelectedNode.Tag is SgReportModel)
            {
                return ReportModelContextMenu;
            }
            return null;
        }

        /// <summary>
        /// Builds, on first use, a menu with a single "Nuevo" submenu for adding a folder, a report
        /// book or a report, each bound to an action and a permission. Every opening then resets
        /// which items are enabled for the selected root.
        /// </summary>
        protected DxContextMenu RootFolderModelContextMenu
        {
            get
            {
                if (SelectedNode.Tag == null || !(SelectedNode.Tag is SgFolderModel))
                {
                    return null;
                }
                SgFolderModel lFolderModel = (SgFolderModel)SelectedNode.Tag;
                if (mRootFolderModelContextMenu == null)
                {
                    mRootFolderModelContextMenu = new DxContextMenu(mContainerForm);
                    DxMenuItem lAddMenuItem = new DxMenuItem(mContainerForm);
                    lAddMenuItem.Text = "Nuevo";
                    mRootFolderModelContextMenu.MenuItems.Add(lAddMenuItem);
                    SgClPMenuItem lAddFolderMenuItem = new SgClPMenuItem(mContainerForm);
                    lAddFolderMenuItem.Action = SgClApplication.Application.ActionController.
                        GetActionByName(SgActionName.AddFolder);
                    lAddFolderMenuItem.Permission =
                        (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCreateFolder);
                    lAddFolderMenuItem.Text = "Carpeta";
                    lAddMenuItem.MenuItems.Add(lAddFolderMenuItem);
                    SgClPMenuItem lAddReportBookMenuItem = new SgClPMenuItem(mContainerForm);
                    lAddReportBookMenuItem.Action =
                        SgClApplication.Application.ActionController.GetActionByName(SgActionName.AddReportBook);
                    lAddReportBookMenuItem.Permission =
                        (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCreate);
                    lAddReportBookMenuItem.Text = "Libro de reportes";
                    lAddMenuItem.MenuItems.Add(lAddReportBookMenuItem);
                    SgClPMenuItem lAddReportMenuItem = new SgClPMenuItem(mContainerForm);
                    lAddReportMenuItem.Action =
                        SgClApplication.Application.ActionController.GetActionByName(SgActionName.AddReport);
                    lAddReportMenuItem.Permission =
                        (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCreateReport);
                    lAddReportMenuItem.Text = "Reporte";
                    lAddMenuItem.MenuItems.Add(lAddReportMenuItem);
                }
                // The cached items are looked up with string keys identical to the Text values
                // assigned above; changing a caption in one place requires changing it in the
                // other.
                DxMenuItem lAddMenuItem0 = (DxMenuItem)this.mRootFolderModelContextMenu.MenuItems[0];
                SgClPMenuItem lAddFolderMenuItem0 = (SgClPMenuItem)lAddMenuItem0.MenuItems["Carpeta"];
                SgClPMenuItem lAddReportBookMenuItem0 = (SgClPMenuItem)lAddMenuItem0.MenuItems["Libro de reportes"];
                SgClPMenuItem lAddReportMenuItem0 = (SgClPMenuItem)lAddMenuItem0.MenuItems["Reporte"];

                //Verifying rights

                //Editando los nodos raices
                if (SgClApplication.Application.SettingsManager["Minevan"] == "true")
                {
                    lAddFolderMenuItem0.VerifyPermission();
                    lAddReportBookMenuItem0.VerifyPermission();
                    lAddReportMenuItem0.VerifyPermission();
                }
                else
                {
                    // The case labels must match the captions given to the roots in the populate
                    // methods. A caption with no matching case leaves the menu as the previous
                    // opening set it.
                    switch (SelectedNode.Text)
                    {
                        case "Reportes SPIM":
                            // This branch is only reached when the flag is not "true", so the
                            // external root never gets a menu in that configuration.
                            if (SgClApplication.Application.SettingsManager["Minevan"] != "true")
                            {
                                return null;
                            }
                            lAddFolderMenuItem0.VerifyPermission();
                            lAddReportBookMenuItem0.VerifyPermission();
                            lAddReportMenuItem0.VerifyPermission();
                            break;
                        case "Reportes privados":
                        case "Reportes guardados":
                            lAddFolderMenuItem0.VerifyPermission();
                            lAddReportBookMenuItem0.VerifyPermission();
                            lAddReportMenuItem0.VerifyPermission();
                            break;
                        case "Reportes públicos":
                            lAddFolderMenuItem0.VerifyPermission();
                            // Index 1 is the report-book item and index 2 the report item, in the
                            // order they were added; public roots accept new folders only.
                            lAddMenuItem0.MenuItems[1].Enabled = false;
                            lAddMenuItem0.MenuItems[2].Enabled = false;
                            break;
                    }
                }
                return mRootFolderModelContextMenu;
            }
        }

        /// <summary>
        /// Builds, on first use, a folder menu with the "Nuevo" submenu (folder, report book,
        /// report), a delete item and a properties item, separated by separators. Each opening tags
        /// the add and properties items with the selected folder so their actions know what to act
        /// on. It then enables items from the folder's access level.
        /// </summary>
        protected DxContextMenu FolderModelContextMenu
        {
            get
            {
                if (SelectedNode.Tag == null || !(SelectedNode.Tag is SgFolderModel))
                {
                    return null;
                }
                SgFolderModel lFolderModel = (SgFolderModel)SelectedNode.Tag;
                if (mFolderModelContextMenu == null)
                {
                    SgReportModel lReportModelTag = new SgReportModel(0);
                    mFolderModelContextMenu = new DxContextMenu(mContainerForm);
                    DxMenuItem lAddMenuItem = new DxMenuItem(mContainerForm);
                    lAddMenuItem.Text = "Nuevo";
                    lAddMenuItem.Tag = lReportModelTag;
                    mFolderModelContextMenu.MenuItems.Add(lAddMenuItem);
                    SgClPMenuItem lAddFolderMenuItem = new SgClPMenuItem(mContainerForm);
                    lAddFolderMenuItem.Action =
                        SgClApplication.Application.ActionController.GetActionByName(SgActionName.AddFolder);
                    lAddFolderMenuItem.Permission =
                        (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCreateFolder);
                    lAddFolderMenuItem.Text = "Carpeta";
                    // The "Nuevo" item's Tag is set more than once while building; only the last
                    // value matters, and it is overwritten with the current folder on every
                    // opening anyway.
                    lAddMenuItem.Tag = lFolderModel;
                    lAddMenuItem.MenuItems.Add(lAddFolderMenuItem);
                    SgClPMenuItem lAddReportBookMenuItem = new SgClPMenuItem(mContainerForm);
                    lAddReportBookMenuItem.Action =
                        SgClApplication.Application.ActionController.GetActionByName(SgActionName.AddReportBook);
                    lAddReportBookMenuItem.Permission =
                        (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCreate);
                    lAddReportBookMenuItem.Text = "Libro de reportes";
                    lAddMenuItem.MenuItems.Add(lAddReportBookMenuItem);
                    SgClPMenuItem lAddReportMenuItem = new SgClPMenuItem(mContainerForm);
                    lAddReportMenuItem.Action =
                        SgClApplication.Application.ActionController.GetActionByName(SgActionName.AddReport);
                    lAddReportMenuItem.Permission =
                        (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCreateReport);
                    lAddReportMenuItem.Text = "Reporte";
                    lAddMenuItem.MenuItems.Add(lAddReportMenuItem);
                    mFolderModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(mContainerForm));
                    SgClPMenuItem lDeleteMenuItem = new SgClPMenuItem(mContainerForm);
                    lDeleteMenuItem.Action =
                        SgClApplication.Application.ActionController.GetActionByName(SgActionName.DeleteFolder);
                    lDeleteMenuItem.Permission =
                        (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookDeleteFolder);
                    lDeleteMenuItem.Text = "Eliminar";
                    lAddMenuItem.Tag = lFolderModel;
                    mFolderModelContextMenu.MenuItems.Add(lDeleteMenuItem);
                    mFolderModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(mContainerForm));
                    SgClPMenuItem lEditMenuItem = new SgClPMenuItem(mContainerForm);
                    lEditMenuItem.Action =
                        SgClApplication.Application.ActionController.GetActionByName(SgActionName.EditFolder);
                    lEditMenuItem.Permission =
                        (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookFolderProperties);
                    lEditMenuItem.Text = "Propiedades";
                    lEditMenuItem.Tag = lFolderModel;
                    mFolderModelContextMenu.MenuItems.Add(lEditMenuItem);
                }
                DxMenuItem lAddMenuItem0 = (DxMenuItem)this.mFolderModelContextMenu.MenuItems[0];
                SgClPMenuItem lAddFolderMenuItem0 = (SgClPMenuItem)lAddMenuItem0.MenuItems["Carpeta"];
                SgClPMenuItem lAddReportBookMenuItem0 = (SgClPMenuItem)lAddMenuItem0.MenuItems["Libro de reportes"];
                SgClPMenuItem lAddReportMenuItem0 = (SgClPMenuItem)lAddMenuItem0.MenuItems["Reporte"];
                SgClPMenuItem lDeleteMenuItem0 = (SgClPMenuItem)this.mFolderModelContextMenu.MenuItems["Eliminar"];
                SgClPMenuItem lEditMenuItem0 = (SgClPMenuItem)this.mFolderModelContextMenu.MenuItems["Propiedades"];
                // Refreshing these tags on every opening is needed because the menu is shared by
                // all folders; without it, an action would get the folder the menu was first built
                // for.
                lAddMenuItem0.Tag = lFolderModel;
                lEditMenuItem0.Tag = lFolderModel;

                // External folders can only be changed when the settings flag is "true"; otherwise
                // adding and deleting are disabled and only properties follow permissions. Private
                // folders follow permissions for every item. Public folders disable adding report
                // books and reports.
                switch (lFolderModel.AccessLevel)
                {
                    case SgAccessLevel.External:
                        if (SgClApplication.Application.SettingsManager["Minevan"] != "true")
                        {
                            lAddMenuItem0.Enabled = false;
                            lAddFolderMenuItem0.Enabled = false;
                            lAddReportBookMenuItem0.Enabled = false;
                            lAddReportMenuItem0.Enabled = false;
                            lDeleteMenuItem0.Enabled = false;
                        }
                        else
                        {
                            lAddMenuItem0.Enabled = true;
                            lAddFolderMenuItem0.VerifyPermission();
                            lAddReportBookMenuItem0.VerifyPermission();
                            lAddReportMenuItem0.VerifyPermission();
                            lDeleteMenuItem0.VerifyPermission();
                        }
                        lEditMenuItem0.VerifyPermission();
                        break;
                    case SgAccessLevel.Private:
                        lAddMenuItem0.Enabled = true;
                        lAddFolderMenuItem0.VerifyPermission();
                        lAddReportBookMenuItem0.VerifyPermission();
                        lAddReportMenuItem0.VerifyPermission();
                        lDeleteMenuItem0.VerifyPermission();
                        lEditMenuItem0.VerifyPermission();
                        break;
                    case SgAccessLevel.Public:
                        lAddMenuItem0.Enabled = true;
                        lAddFolderMenuItem0.VerifyPermission();
                        lAddReportBookMenuItem0.Enabled = false;
                        lAddReportMenuItem0.Enabled = false;
                        lDeleteMenuItem0.VerifyPermission();
                        lEditMenuItem0.VerifyPermission();
                        break;
                }
                return mFolderModelContextMenu;
            }
        }

        /// <summary>
        /// Builds, on first use, the report-book menu with open, close, add report, save-as (or
        /// clone to private), delete and properties items. In the SGEF edition it also adds
        /// publish, export and offline-import items. On each opening it enables items from whether
        /// the book is open in a tab and from the parent folder's access level.
        /// </summary>
        protected DxContextMenu ReportBookModelContextMenu
        {
            get
            {
                SgReportBookModel lReportBookModel = (SgReportBookModel)SelectedNode.Tag;
                // The parent's Tag is cast to a folder model; for a book under a root this is the
                // root's synthetic model, which carries that root's access level.
                SgFolderModel lParentModel = (SgFolderModel)SelectedNode.Parent.Tag;
                if (this.mReportBookModelContextMenu == null)
                {
                    mReportBookModelContextMenu = new DxContextMenu(mContainerForm);
                    SgClPMenuItem lOpenMenuItem = new SgClPMenuItem(mContainerForm);
                    lOpenMenuItem.Action = SgClApplication.Application.ActionController
                        .GetActionByName(SgActionName.OpenSelectedReportBook);
                    lOpenMenuItem.Permission =
                        (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookOpen);
                    lOpenMenuItem.Text = "Abrir";
                    mReportBookModelContextMenu.MenuItems.Add(lOpenMenuItem);
                    SgClPMenuItem lCloseMenuItem = new SgClPMenuItem(mContainerForm);
                    lCloseMenuItem.Action = SgClApplication.Application.ActionController
                        .GetActionByName(SgActionName.CloseSelectedReportBook);
                    lCloseMenuItem.Permission =
                        (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCloseReport);
                    lCloseMenuItem.Text = "Cerrar";
                    mReportBookModelContextMenu.MenuItems.Add(lCloseMenuItem);
                    mReportBookModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(mContainerForm));
                    SgClPMenuItem lAddReportMenuItem = new SgClPMenuItem(mContainerForm);
                    lAddReportMenuItem.Action =
                        SgClApplication.Application.ActionController.GetActionByName(SgActionName.AddReport);
                    lAddReportMenuItem.Permission =
                        (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCreateReport);
                    lAddReportMenuItem.Text = "Añadir reporte al libro";
                    mReportBookModelContextMenu.MenuItems.Add(lAddReportMenuItem);
                    mReportBookModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(mContainerForm));
                    // SGEF-only items are created only if the edition is SGEF when the menu is
                    // first built, and the lookups below assume the same edition when they fetch
                    // them back.
                    if (SgClApplication.Application.Edition == SgEdition.SGEF)
                    {
                        SgClPMenuItem lCopyToPublicMenuItem = new SgClPMenuItem(mContainerForm);
                        lCopyToPublicMenuItem.Action =
                            SgClApplication.Application.ActionController.GetActionByName
                            (SgActionName.CopyRBToPublic);
                        lCopyToPublicMenuItem.Permission =
                            (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookPublish);
                        lCopyToPublicMenuItem.Text = "Publicar";
                        mReportBookModelContextMenu.MenuItems.Add(lCopyToPublicMenuItem);
                    }
                    SgClPMenuItem lSaveAsMenuItem = new SgClPMenuItem(mContainerForm);
                    lSaveAsMenuItem.Action =
                        SgClApplication.Application.ActionController.GetActionByName(SgActionName.ReportBookSaveAs);
                    lSaveAsMenuItem.Permission =
                        (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCloneToPrivateReport);
                    // The save-as caption depends on the edition, and the lookup for this item
                    // below picks its key with the same test.
                    lSaveAsMenuItem.Text =
                        SgClApplication.Application.Edition == SgEdition.SGEF ? "Clonar a privado" : "Guardar como";
                    mReportBookModelContextMenu.MenuItems.Add(lSaveAsMenuItem);
                    mReportBookModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(mContainerForm));
                    SgClPMenuItem lDeleteMenuItem = new SgClPMenuItem(mContainerForm);
                    lDeleteMenuItem.Action =
                        SgClApplication.Application.ActionController.GetActionByName(SgActionName.DeleteReportBook);
                    lDeleteMenuItem.Permission =
                        (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookDelete);
                    lDeleteMenuItem.Text = "Eliminar";
                    mReportBookModelContextMenu.MenuItems.Add(lDeleteMenuItem);
                    if (SgClApplication.Application.Edition == SgEdition.SGEF)
                    {
                        SgClPMenuItem lExportarMenuItem = new SgClPMenuItem(mContainerForm);
                        lExportarMenuItem.Action =
                            SgClApplication.Application.ActionController.GetActionByName(SgActionName.transferTask);
                        lExportarMenuItem.Permission =
                            (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookExport);
                        lExportarMenuItem.Text = "Exportar";
                        mReportBookModelContextMenu.MenuItems.Add(lExportarMenuItem);
                        mReportBookModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(mContainerForm));
                        SgClPMenuItem lloadTask = new SgClPMenuItem(mContainerForm);
                        lloadTask.Action =
                            SgClApplication.Application.ActionController.GetActionByName(SgActionName.loadTaskOffline);
                        lloadTask.Permission =
                            (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookOfflineImport);
                        lloadTask.Text = "Actualizar de archivo fuera de linea guardado";
                        mReportBookModelContextMenu.MenuItems.Add(lloadTask);
                    }
                    mReportBookModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(mContainerForm));
                    SgClPMenuItem lEditMenuItem = new SgClPMenuItem(mContainerForm);
                    lEditMenuItem.Action =
                        SgClApplication.Application.ActionController.GetActionByName(SgActionName.EditReportBook);
                    lEditMenuItem.Permission =
                        (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookProperties);
                    lEditMenuItem.Text = "Propiedades";
                    mReportBookModelContextMenu.MenuItems.Add(lEditMenuItem);
                }
                SgClPMenuItem lEditMenuItem0 = (SgClPMenuItem)this.mReportBookModelContextMenu.MenuItems["Propiedades"];
                // All roots live in this control, so each case reads this tree's selected node tag
                // and hands the selected book to the properties item.
                switch (lParentModel.AccessLevel)
                {
                    case SgAccessLevel.External:
                        lEditMenuItem0.Tag = mExternalReportRootNode.TreeView.SelectedNode.Tag;
                        break;
                    case SgAccessLevel.Public:
                        lEditMenuItem0.Tag = mPublicReportRootNode.TreeView.SelectedNode.Tag;
                        break;
                    case SgAccessLevel.Private:
                        lEditMenuItem0.Tag = mPrivateReportRootNode.TreeView.SelectedNode.Tag;
                        break;
                }
                SgClPMenuItem lOpenMenuItem0 = (SgClPMenuItem)this.mReportBookModelContextMenu.MenuItems["Abrir"];
                SgClPMenuItem lCloseMenuItem0 = (SgClPMenuItem)this.mReportBookModelContextMenu.MenuItems["Cerrar"];
                SgClPMenuItem lAddReportMenuItem0 = (SgClPMenuItem)this.mReportBookModelContextMenu.MenuItems["Añadir reporte al libro"];
                SgClPMenuItem lCopyToPublicMenuItem0 = null;
                SgClPMenuItem lExportarMenuItem0 = null;
                SgClPMenuItem lloadTask0 = null;
                if (SgClApplication.Application.Edition == SgEdition.SGEF)
                {
                    lCopyToPublicMenuItem0 = (SgClPMenuItem)this.mReportBookModelContextMenu.MenuItems["Publicar"];
                    lExportarMenuItem0 = (SgClPMenuItem)this.mReportBookModelContextMenu.MenuItems["Exportar"];
                    lloadTask0 = (SgClPMenuItem)this.mReportBookModelContextMenu.MenuItems["Actualizar de archivo fuera de linea guardado"];
                }
                SgClPMenuItem lSaveAsMenuItem0 = (SgClPMenuItem)this.mReportBookModelContextMenu.MenuItems[SgClApplication.Application.Edition == SgEdition.SGEF ? "Clonar a privado" : "Guardar como"];
                SgClPMenuItem lDeleteMenuItem0 = (SgClPMenuItem)this.mReportBookModelContextMenu.MenuItems["Eliminar"];
                SgClPMenuItem lEditMenuItem0_2 = (SgClPMenuItem)this.mReportBookModelContextMenu.MenuItems["Propiedades"];
                // A book that already has a tab in the main form's tab control can only be closed,
                // and one without a tab can only be opened. The enabled item still follows the
                // matching permission.
                if (SgClApplication.Application.MainForm.MainIDETabControl.
                    GetTabPageByReportBookModel(lReportBookModel) == null)
                {
                    lOpenMenuItem0.VerifyPermission();
                    lCloseMenuItem0.Enabled = false;
                }
                else
                {
                    lOpenMenuItem0.Enabled = false;
                    lCloseMenuItem0.VerifyPermission();
                }
                // The book's parent folder, not the book itself, decides the rest. External books
                // allow adding reports and deleting only with the settings flag, and allow publish
                // and save-as by permission. Public books never take new reports or publishing.
                // Private books never use save-as.
                switch (lParentModel.AccessLevel)
                {
                    case SgAccessLevel.External:
                        if (SgClApplication.Application.SettingsManager["Minevan"] == "true")
                        {
                            lAddReportMenuItem0.VerifyPermission();
                            lDeleteMenuItem0.VerifyPermission();
                        }
                        else
                        {
                            lAddReportMenuItem0.Enabled = false;
                            lDeleteMenuItem0.Enabled = false;
                        }
                        if (SgClApplication.Application.Edition == SgEdition.SGEF)
                        {
                            lCopyToPublicMenuItem0.VerifyPermission();
                        }
                        lSaveAsMenuItem0.VerifyPermission();
                        break;
                    case SgAccessLevel.Public:
                        lAddReportMenuItem0.Enabled = false;
                        if (SgClApplication.Application.Edition == SgEdition.SGEF)
                        {
                            lCopyToPublicMenuItem0.Enabled = false;
                        }
                        lSaveAsMenuItem0.VerifyPermission();
                        lDeleteMenuItem0.VerifyPermission();
                        break;
                    case SgAccessLevel.Private:
                        lAddReportMenuItem0.VerifyPermission();
                        if (SgClApplication.Application.Edition == SgEdition.SGEF)
                        {
                            lCopyToPublicMenuItem0.VerifyPermission();
                        }
                        lSaveAsMenuItem0.Enabled = false;
                        lDeleteMenuItem0.VerifyPermission();
                        break;
                }
                // In the SGEF edition the export and offline-import items are always disabled
                // whatever the permissions.
                if (SgClApplication.Application.Edition == SgEdition.SGEF)
                {
                    lExportarMenuItem0.Enabled = false;
                }
                if (SgClApplication.Application.Edition == SgEdition.SGEF)
                {
                    lloadTask0.Enabled = false;
                }
                lEditMenuItem0_2.VerifyPermission();
                return mReportBookModelContextMenu;
            }
        }

        /// <summary>
        /// Builds, on first use, a report menu with delete and properties items, then tags the
        /// properties item with the selected report. Delete follows permissions, except for
        /// external reports, where it also needs the settings flag to equal "true". Properties
        /// always follows permissions.
        /// </summary>
        protected DxContextMenu ReportModelContextMenu
        {
            get
            {
                if (SelectedNode.Tag == null || !(SelectedNode.Tag is SgReportModel))
                {
                    return null;
                }
                SgReportModel lReportModel = (SgReportModel)SelectedNode.Tag;
                if (mReportModelContextMenu == null)
                {
                    mReportModelContextMenu = new DxContextMenu(mContainerForm);
                    SgClPMenuItem lDeleteMenuItem = new SgClPMenuItem(mContainerForm);
                    lDeleteMenuItem.Action =
                        SgClApplication.Application.ActionController.GetActionByName(SgActionName.DeleteReport);
                    lDeleteMenuItem.Permission =
                        (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookDeleteReport);
                    lDeleteMenuItem.Text = "Eliminar";
                    mReportModelContextMenu.MenuItems.Add(lDeleteMenuItem);
                    mReportModelContextMenu.MenuItems.Add(new DxMenuItemSeparator(mContainerForm));
                    SgClPMenuItem lEditMenuItem = new SgClPMenuItem(mContainerForm);
                    lEditMenuItem.Action =
                        SgClApplication.Application.ActionController.GetActionByName(SgActionName.EditReport);
                    lEditMenuItem.Permission =
                        (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookReportProperties);
                    lEditMenuItem.Text = "Propiedades";
                    mReportModelContextMenu.MenuItems.Add(lEditMenuItem);
                }
                SgClPMenuItem lEditMenuItem0 = (SgClPMenuItem)this.mReportModelContextMenu.MenuItems["Propiedades"];
                SgClPMenuItem lDeleteMenuItem0 = (SgClPMenuItem)this.mReportModelContextMenu.MenuItems["Eliminar"];
                // Each case reads the selected node's Tag through the matching root's TreeView.
                // All roots belong to this control, so every branch hands over the selected
                // report.
                switch (lReportModel.AccessLevel)
                {
                    case SgAccessLevel.External:
                        lEditMenuItem0.Tag = mExternalReportRootNode.TreeView.SelectedNode.Tag;
                        if (SgClApplication.Application.SettingsManager["Minevan"] == "true")
                        {
                            lDeleteMenuItem0.VerifyPermission();
                        }
                        else
                        {
                            lDeleteMenuItem0.Enabled = false;
                        }
                        break;
                    case SgAccessLevel.Public:
                        lEditMenuItem0.Tag = mPublicReportRootNode.TreeView.SelectedNode.Tag;
                        lDeleteMenuItem0.VerifyPermission();
                        break;
                    case SgAccessLevel.Private:
                        lEditMenuItem0.Tag = mPrivateReportRootNode.TreeView.SelectedNode.Tag;
                        lDeleteMenuItem0.VerifyPermission();
                        break;
                }
                lEditMenuItem0.VerifyPermission();
                return mReportModelContextMenu;
            }
        }

        /// <summary>
        /// Creates a collapsed folder node with the closed (0) and open (1) folder images and the
        /// model as Tag. It is used by PopulateFolders and by the folder-added handler.
        /// </summary>
        protected TreeNode CreateFolderTreeNode(SgFolderModel aModel)
        {
            DxTreeNode lNode = new DxTreeNode(ContainerForm, aModel.Name);
            lNode.ImageIndex = 0;
            lNode.SelectedImageIndex = 1;
            lNode.Collapse();
            lNode.Tag = aModel;
            return lNode;
        }

        /// <summary>
        /// Creates a collapsed report-book node with image 2 and the model as Tag; callers load the
        /// reports into it themselves.
        /// </summary>
        protected TreeNode CreateReportBookTreeNode(SgReportBookModel aModel)
        {
            DxTreeNode lNode = new DxTreeNode(ContainerForm, aModel.Name);
            lNode.ImageIndex = 2;
            lNode.SelectedImageIndex = 2;
            lNode.Collapse();
            lNode.Tag = aModel;
            return lNode;
        }

        /// <summary>
        /// Creates a report node using the table image (4) for table reports and the chart image
        /// (3) otherwise, matching PopulateReports.
        /// </summary>
        protected TreeNode CreateReportTreeNode(SgReportModel aModel)
        {
            DxTreeNode lNode = new DxTreeNode(ContainerForm, aModel.Name);
            if (aModel.Type == SgReportType.TableReport)
            {
                lNode.ImageIndex = 4;
                lNode.SelectedImageIndex = 4;
            } else
            {
                lNode.ImageIndex = 3;
                lNode.SelectedImageIndex = 3;
            }
            lNode.Tag = aModel;
            return lNode;
        }

        #endregion Process User Actions

        /// <summary>
        /// Drops every cached context menu so the next opening rebuilds it. Rebuilding re-reads the
        /// actions, the permission models and the edition.
        /// </summary>
        public void ApplyUserRoleRights()
        {
            mFolderModelContextMenu = null;
            mRootFolderModelContextMenu = null;
            mReportBookModelContextMenu = null;
            mReportModelContextMenu = null;
        }

        /// <summary>
        /// Enter on a selected report book or report runs the same open action as a double-click
        /// after the same permission check. Here the control itself, not the tree node, is passed
        /// as the action's source. Other keys, and Enter on folders or roots, do nothing.
        /// </summary>
        private void ReportTreeViewKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && SelectedNode != null)
            {
                if (SelectedNode.Tag is SgReportBookModel || SelectedNode.Tag is SgReportModel)
                {
                    Object lModel = SelectedNode.Tag;
                    if (SelectedNode.Tag is SgReportBookModel)
                    {
                        if (SgClUserRolePermissionManager.UserHasPermission(
                            (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookOpen)))
                        {
                            IDxAction lOpenSelectedReportBookAction =
                                SgClApplication.Application.ActionController
                                .GetActionByName(SgActionName.OpenSelectedReportBook);
                            lOpenSelectedReportBookAction.Execute(this, lModel);
                        }
                    }
                    else
                    {
                        if (SgClUserRolePermissionManager.UserHasPermission(
                            (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookOpenReport)))
                        {
                            IDxAction lOpenAction =
                                SgClApplication.Application.ActionController.GetActionByName(SgActionName.OpenReport);
                            lOpenAction.Execute(this, lModel);
                        }
                    }
                }
            }
        }
    }
}
