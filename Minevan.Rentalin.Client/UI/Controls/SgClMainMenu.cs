/*
 * Builds and maintains the Spanish main menu of the client's main form, a DxMainMenu subclass
 * whose items are bound to named actions from the application's action controller. The constructor
 * runs Initialize, which creates the top-level entries first and then fills each submenu. Several
 * entries are skipped unless the application edition is Professional, so those fields stay null in
 * other editions. Items of type SgClPMenuItem also carry a permission model, and
 * ApplyUserRoleRights and the File popup handler call VerifyPermission on them. Popup handlers
 * refresh check marks, the save-copy entries and the window list from the main form's current tabs
 * and docking panes each time a menu opens.
 */
using System;
using Crownwood.Magic.Menus;
using Crownwood.Magic.Docking;
using Minevan.Core.UI;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.Managers;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.Actions;
using Minevan.Rentalin.Client.UI.Controls.Permissions;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Client.UI.Controls
{
    /// <summary>
    /// SgClMainMenu
    /// </summary>
    public class SgClMainMenu : DxMainMenu
    {

        //--------------------------------------------------------------------------
        // Declaración de atributos
        //--------------------------------------------------------------------------

        protected DxMenuItem mFileMenuItem;
        /// <summary>
        /// Exit is the last item InitializeFileMenuItem adds to the File submenu, so it sits at the
        /// bottom, after search.
        /// </summary>
        protected DxMenuItem mFileExitMenuItem;
        /// <summary>
        /// Save-copy entries whose enabled state is recomputed each time the File menu opens,
        /// depending on whether a report book tab is selected; the public one is created only in
        /// the Professional edition and is null otherwise.
        /// </summary>
        protected SgClPMenuItem mPrivateCopyMenuItem;
        protected SgClPMenuItem mPublicCopyMenuItem;

        /// <summary>
        /// The Nuevo submenu's report item is built in every edition, but the submenu itself is
        /// attached to File only in the Professional edition; the data source and user items are
        /// created only there and stay null otherwise.
        /// </summary>
        protected DxMenuItem mNewMenuItem;
        protected SgClPMenuItem mNewReportMenuItem;
        protected SgClPMenuItem mNewDataSourceMenuItem;
        protected SgClPMenuItem mNewUserMenuItem;

        /// <summary>
        /// Permission-checked item whose enabled state is set by ApplyUserRoleRights.
        /// </summary>
        protected SgClPMenuItem mShowCubeDownloadMenuItem;

        /// <summary>
        /// Built only in the Professional edition and null otherwise, so every use checks the
        /// edition first.
        /// </summary>
        protected SgClPMenuItem mImportReportMenuItem;

        /// <summary>
        /// View entries toggle docking panes, and their check marks mirror pane visibility when
        /// View opens; data sources, repositories, tools and administration exist only in the
        /// Professional edition.
        /// </summary>
        protected DxMenuItem mViewMenuItem;
        protected DxMenuItem mViewReportsMenuItem;
        protected DxMenuItem mViewDataSourcesMenuItem;
        protected DxMenuItem mViewRepositoriesMenuItem;
        protected DxMenuItem mViewDataMartsMenuItem;
        protected DxMenuItem mViewToolsMenuItem;
        protected DxMenuItem mViewAdministrationMenuItem;

        /// <summary>
        /// The Usuario menu and its change-password item are created only in the Professional
        /// edition.
        /// </summary>
        protected DxMenuItem mUserMenuItem;
        protected DxMenuItem mUserChangePasswordMenuItem;

        /// <summary>
        /// The Window submenu is rebuilt on every popup, so its contents after construction are
        /// only a starting state.
        /// </summary>
        protected DxMenuItem mWindowMenuItem;
        protected DxMenuItem mWindowCloseAllMenuItem;

        protected DxMenuItem mHelpMenuItem;
        protected DxMenuItem mHelpContentsUserMenuItem;
        protected DxMenuItem mHelpContentsAdminMenuItem;
        protected DxMenuItem mHelpAboutMenuItem;
        /// <summary>
        /// License upload and task history sit in the Help menu but are permission-checked items
        /// verified by ApplyUserRoleRights.
        /// </summary>
        protected SgClPMenuItem mHelpLicenseUploadItem;
        protected SgClPMenuItem mViewTaskHistoryItem;

        /// <summary>
        /// Search index maintenance commands placed in the Help menu, with no permission check.
        /// </summary>
        protected DxMenuItem mRecreateIndexesItem;
        protected DxMenuItem mGetIndexesStateItem;

        /// <summary>
        /// Search entry in the File menu, bound to the ShowSearch action without a permission
        /// check.
        /// </summary>
        protected DxMenuItem mSearchMenuItem;

        //--------------------------------------------------------------------------
        // Declaración de métodos
        //--------------------------------------------------------------------------

        public SgClMainMenu(DxForm aContainerForm)
            : base(aContainerForm)
        {
            // Builds the whole menu during construction, so every field for the current edition is
            // set before a caller can reach ApplyUserRoleRights.
            Initialize();
        }

        /// <summary>
        /// Order matters: InitializeMainMenu creates the top-level items that every later step adds
        /// children to, and InitializeUserMenuItem is skipped outside Professional because
        /// mUserMenuItem is then null.
        /// </summary>
        protected void Initialize()
        {
            InitializeMainMenu();
            InitializeFileMenuItem();
            InitializeViewMenuItem();
            if (SgClApplication.Application.Edition == SgEdition.Professional)
            {
                InitializeUserMenuItem();
            }
            InitializeWindowMenuItem();
            InitializeHelpMenuItem();
        }

        /// <summary>
        /// Creates the top-level entries in display order, five in Professional and four otherwise,
        /// and hooks the popup handlers that refresh state when a submenu opens; the Help entry
        /// gets no popup handler.
        /// </summary>
        protected virtual void InitializeMainMenu()
        {
            mFileMenuItem = new DxMenuItem(mContainerForm);
            mFileMenuItem.Text = "&Archivo";
            mFileMenuItem.Popup += new EventHandler(ProcessFileMenuItemPopup);
            MenuItems.Add(mFileMenuItem);

            mViewMenuItem = new DxMenuItem(mContainerForm);
            mViewMenuItem.Text = "&Ver";
            mViewMenuItem.Popup += new EventHandler(ProcessViewMenuItemPopup);
            MenuItems.Add(mViewMenuItem);

            if (SgClApplication.Application.Edition == SgEdition.Professional)
            {
                mUserMenuItem = new DxMenuItem(mContainerForm);
                mUserMenuItem.Text = "&Usuario";
                mViewMenuItem.Popup += new EventHandler(ProcessUserMenuItemPopup);
                MenuItems.Add(mUserMenuItem);
            }

            mWindowMenuItem = new DxMenuItem(mContainerForm);
            mWindowMenuItem.Text = "Ve&ntana";
            mWindowMenuItem.Popup += new EventHandler(ProcessWindowMenuItemPopup);
            MdiListMenuItem = mWindowMenuItem;
            MenuItems.Add(mWindowMenuItem);

            mHelpMenuItem = new DxMenuItem(mContainerForm);
            mHelpMenuItem.Text = "A&yuda";
            MenuItems.Add(mHelpMenuItem);
        }

        /// <summary>
        /// Fills the File submenu in order: the Nuevo submenu (Professional only), the save-copy
        /// commands, cube download, report import (Professional only), search and exit. Each item
        /// gets its action by name from the action controller, and permission items also receive a
        /// permission model looked up by the numeric value of a
        /// SgClUserRolePermissionManager.Permission member.
        /// </summary>
        protected virtual void InitializeFileMenuItem()
        {
            mNewMenuItem = new DxMenuItem(mContainerForm);
            mNewMenuItem.Text = "&Nuevo";
            
            mNewReportMenuItem = new SgClPMenuItem(mContainerForm);
            mNewReportMenuItem.Text = "&Reporte";
            mNewReportMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.CreateReportBook);
            mNewReportMenuItem.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCreateReport);
            // The report item is built even when the Nuevo submenu is never attached, because
            // ApplyUserRoleRights verifies it in every edition.
            mNewReportMenuItem.Tag = null;
            mNewMenuItem.MenuItems.Add(mNewReportMenuItem);

            if (SgClApplication.Application.Edition == SgEdition.Professional)
            {
                mNewDataSourceMenuItem = new SgClPMenuItem(mContainerForm);
                mNewDataSourceMenuItem.Text = "&Fuente de datos";
                mNewDataSourceMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.CreateDataSource);
                mNewDataSourceMenuItem.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataSourceNew);
                mNewMenuItem.MenuItems.Add(mNewDataSourceMenuItem);

                mNewUserMenuItem = new SgClPMenuItem(mContainerForm);
                mNewUserMenuItem.Text = "&Usuario";
                mNewUserMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.CreateUser);
                mNewUserMenuItem.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.AdministrationUserNew);
                mNewMenuItem.MenuItems.Add(mNewUserMenuItem);

                mFileMenuItem.MenuItems.Add(mNewMenuItem);
            }

            // Outside Professional there is no public copy, so the private copy is labelled as a
            // plain save-as.
            string lPrivateMenuItemText = (SgClApplication.Application.Edition == SgEdition.Professional) ? "Guardar como privado" : "Guardar como";

            mPrivateCopyMenuItem = new SgClPMenuItem(mContainerForm);
            mPrivateCopyMenuItem.Text = lPrivateMenuItemText;
            mPrivateCopyMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.CreateReportBookPrivateCopy);
            mPrivateCopyMenuItem.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCloneToPrivateReport);
            // Besides its action, the item has a Click handler that passes the open report book's
            // model as the action parameter.
            mPrivateCopyMenuItem.Click += new EventHandler(ProcessPrivateCopyClick);
            // The save-copy items go into MenuCommands rather than MenuItems, unlike the other
            // File entries.
            mFileMenuItem.MenuCommands.Add(mPrivateCopyMenuItem);

            if (SgClApplication.Application.Edition == SgEdition.Professional)
            {
                mPublicCopyMenuItem = new SgClPMenuItem(mContainerForm);
                mPublicCopyMenuItem.Text = "Guardar como público";
                mPublicCopyMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.CreateReportBookPublicCopy);
                mPublicCopyMenuItem.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookPublish);
                mPublicCopyMenuItem.Click += new EventHandler(ProcessPublicCopyClick);
                mFileMenuItem.MenuCommands.Add(mPublicCopyMenuItem);
            }

            mShowCubeDownloadMenuItem = new SgClPMenuItem(mContainerForm);
            mShowCubeDownloadMenuItem.Text = "Mostrar descarga de &bases de datos";
            mShowCubeDownloadMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ShowCubeDownload);
            mShowCubeDownloadMenuItem.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookShowCubeDownload);
            mFileMenuItem.MenuItems.Add(mShowCubeDownloadMenuItem);

            if (SgClApplication.Application.Edition == SgEdition.Professional)
            {
                mImportReportMenuItem = new SgClPMenuItem(mContainerForm);
                mImportReportMenuItem.Text = "Importar &reportes";
                mImportReportMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ShowImportReport);
                mImportReportMenuItem.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookImport);
                mFileMenuItem.MenuItems.Add(mImportReportMenuItem);
            }

            mSearchMenuItem = new DxMenuItem(mContainerForm);
            mSearchMenuItem.Text = "&Buscar";
            mSearchMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ShowSearch);
            mFileMenuItem.MenuItems.Add(mSearchMenuItem);

            mFileExitMenuItem = new DxMenuItem(mContainerForm);
            mFileExitMenuItem.Text = "&Salir";
            mFileExitMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.Exit);
            mFileMenuItem.MenuItems.Add(mFileExitMenuItem);

        }

        /// <summary>
        /// Adds pane toggles for reports and data marts in every edition and for data sources,
        /// repositories, tools and administration only in Professional; the role-dependent ones get
        /// their enabled state later from ApplyUserRoleRights.
        /// </summary>
        protected virtual void InitializeViewMenuItem()
        {

            mViewReportsMenuItem = new DxMenuItem(mContainerForm);
            mViewReportsMenuItem.Text = "&Reportes";
            mViewReportsMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ToggleReportDockablePane);
            mViewMenuItem.MenuItems.Add(mViewReportsMenuItem);

            if (SgClApplication.Application.Edition == SgEdition.Professional)
            {
                mViewDataSourcesMenuItem = new DxMenuItem(mContainerForm);
                mViewDataSourcesMenuItem.Text = "&Fuentes de datos";
                mViewDataSourcesMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ToggleDataSourceDockablePane);
                mViewMenuItem.MenuItems.Add(mViewDataSourcesMenuItem);

                mViewRepositoriesMenuItem = new DxMenuItem(mContainerForm);
                mViewRepositoriesMenuItem.Text = "&Repositorios";
                mViewRepositoriesMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ToggleRepositoryDockablePane);
                mViewMenuItem.MenuItems.Add(mViewRepositoriesMenuItem);
            }

            mViewDataMartsMenuItem = new DxMenuItem(mContainerForm);
            mViewDataMartsMenuItem.Text = "&Módulos de información";
            mViewDataMartsMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ToggleDataMartDockablePane);
            mViewMenuItem.MenuItems.Add(mViewDataMartsMenuItem);

            if (SgClApplication.Application.Edition == SgEdition.Professional)
            {
                mViewToolsMenuItem = new DxMenuItem(mContainerForm);
                mViewToolsMenuItem.Text = "&Herramientas";
                mViewToolsMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ToggleToolDockablePane);
                mViewMenuItem.MenuItems.Add(mViewToolsMenuItem);

                mViewAdministrationMenuItem = new DxMenuItem(mContainerForm);
                mViewAdministrationMenuItem.Text = "&Administración";
                mViewAdministrationMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ToggleAdministrationDockablePane);
                mViewMenuItem.MenuItems.Add(mViewAdministrationMenuItem);
            }

        }

        /// <summary>
        /// Only called in the Professional edition, when mUserMenuItem exists.
        /// </summary>
        protected virtual void InitializeUserMenuItem()
        {
            mUserChangePasswordMenuItem = new DxMenuItem(mContainerForm);
            mUserChangePasswordMenuItem.Text = "&Cambiar contraseña";
            // Offline sessions get the password change disabled from the start; nothing in this
            // class re-enables it.
            if (SgClApplication.Application.WorkingOffline)
            {
                mUserChangePasswordMenuItem.Enabled = false;
            }
            mUserChangePasswordMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ChangeUserPassword);
            mUserMenuItem.MenuItems.Add(mUserChangePasswordMenuItem);
        }

        /// <summary>
        /// Seeds the Window submenu with the close-all command and a separator;
        /// ProcessWindowMenuItemPopup clears and rebuilds this list each time it opens.
        /// </summary>
        protected virtual void InitializeWindowMenuItem()
        {
            mWindowCloseAllMenuItem = new DxMenuItem(mContainerForm);
            mWindowCloseAllMenuItem.Text = "Cerrar todas las ventanas";
            mWindowCloseAllMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.CloseAllWindow);

            mWindowMenuItem.MenuItems.Add(mWindowCloseAllMenuItem);
            mWindowMenuItem.MenuItems.Add(new DxMenuItemSeparator(mContainerForm));
        }

        /// <summary>
        /// Groups the Help submenu into blocks split by separators: user and administrator help
        /// topics, search index maintenance, license upload with task history, and finally About.
        /// </summary>
        protected virtual void InitializeHelpMenuItem()
        {
            mHelpContentsUserMenuItem = new DxMenuItem(mContainerForm);
            mHelpContentsUserMenuItem.Text = "Temas de ayuda de Usuario";
            mHelpContentsUserMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ShowUserHelp);
            mHelpMenuItem.MenuItems.Add(mHelpContentsUserMenuItem);

            mHelpContentsAdminMenuItem = new DxMenuItem(mContainerForm);
            mHelpContentsAdminMenuItem.Text = "Temas de ayuda de Administrador";
            mHelpContentsAdminMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ShowAdministratorHelp);
            mHelpMenuItem.MenuItems.Add(mHelpContentsAdminMenuItem);

            mHelpMenuItem.MenuItems.Add(new DxMenuItemSeparator(mContainerForm));

            mRecreateIndexesItem = new DxMenuItem(mContainerForm);
            mRecreateIndexesItem.Text = "Recrear Índices de Búsqueda";
            mRecreateIndexesItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.RecreateSearchIndexes);
            mHelpMenuItem.MenuItems.Add(mRecreateIndexesItem);

            mGetIndexesStateItem = new DxMenuItem(mContainerForm);
            mGetIndexesStateItem.Text = "Obtener Estado de Índices";
            mGetIndexesStateItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.GetIndexesState);
            mHelpMenuItem.MenuItems.Add(mGetIndexesStateItem);

            mHelpMenuItem.MenuItems.Add(new DxMenuItemSeparator(mContainerForm));

            mHelpLicenseUploadItem = new SgClPMenuItem(mContainerForm);
            mHelpLicenseUploadItem.Text = "Cargar licencia";
            mHelpLicenseUploadItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ShowLicenseUpload);
            // This permission model is looked up by a literal ID rather than through a Permission
            // member like the other items.
            mHelpLicenseUploadItem.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID(58);
            mHelpMenuItem.MenuItems.Add(mHelpLicenseUploadItem);

            mViewTaskHistoryItem = new SgClPMenuItem(mContainerForm);
            mViewTaskHistoryItem.Text = "Ver histórico de tareas";
            mViewTaskHistoryItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ShowTaskHistory);
            mViewTaskHistoryItem.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.TaskShowHistory);
            mHelpMenuItem.MenuItems.Add(mViewTaskHistoryItem);

            mHelpMenuItem.MenuItems.Add(new DxMenuItemSeparator(mContainerForm));

            mHelpAboutMenuItem = new DxMenuItem(mContainerForm);
            // The application name loses any ".Console" part, so a name such as "App.Console"
            // shows as "Acerca de App".
            mHelpAboutMenuItem.Text = "Acerca de " + SgClApplication.Application.Name.Replace(".Console", "");
            mHelpAboutMenuItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ShowAbout);
            mHelpMenuItem.MenuItems.Add(mHelpAboutMenuItem);


        }


        /// <summary>
        /// Enables or disables role-dependent items for the current user; it must run after
        /// construction, and the menu reflects permissions only as of the last call. Fields created
        /// only in Professional are touched only under an edition check, since they are null in
        /// other editions. The save-copy items are not handled here because
        /// ProcessFileMenuItemPopup verifies them each time File opens.
        /// </summary>
        public void ApplyUserRoleRights()
        {
            //VERIFY SIMPLE PERMISSIONS
            mShowCubeDownloadMenuItem.VerifyPermission();

            if (SgClApplication.Application.Edition == SgEdition.Professional)
            {
                mImportReportMenuItem.VerifyPermission();
            }
            
            mViewTaskHistoryItem.VerifyPermission();
            

            //VERIFY USER PERMISSIONS TO CREATE
            mNewReportMenuItem.VerifyPermission();
            if (SgClApplication.Application.Edition == SgEdition.Professional)
            {
                mNewDataSourceMenuItem.VerifyPermission();
                
            }
            
            if (SgClApplication.Application.Edition == SgEdition.Professional)
            {
                mNewUserMenuItem.VerifyPermission();
            }

            mHelpLicenseUploadItem.VerifyPermission();

            // Each View pane entry is enabled when the user holds any permission of the matching
            // role group and disabled otherwise; both branches are set so a later call can
            // re-enable an entry.
            if (SgClApplication.Application.Edition == SgEdition.Professional )
            {
                if (!SgClUserRolePermissionManager.UserHasAnyRoleGroupPermission(SgClUserRolePermissionManager.PERMISSION_GROUP_DATA_SOURCE))
                {
                    mViewDataSourcesMenuItem.Enabled = false;
                }
                else
                {
                    mViewDataSourcesMenuItem.Enabled = true;
                }

                if (!SgClUserRolePermissionManager.UserHasAnyRoleGroupPermission(SgClUserRolePermissionManager.PERMISSION_GROUP_REPOSITORIES))
                {
                    mViewRepositoriesMenuItem.Enabled = false;
                }
                else
                {
                    mViewRepositoriesMenuItem.Enabled = true;
                }

            }

            // Data marts are checked in every edition, unlike the Professional-only panes around
            // it.
            if (!SgClUserRolePermissionManager.UserHasAnyRoleGroupPermission(SgClUserRolePermissionManager.PERMISSION_GROUP_DATAMARTS))
            {
                mViewDataMartsMenuItem.Enabled = false;
            }
            else
            {
                mViewDataMartsMenuItem.Enabled = true;
            }

            if (SgClApplication.Application.Edition == SgEdition.Professional)
            {
                if (!SgClUserRolePermissionManager.UserHasAnyRoleGroupPermission(SgClUserRolePermissionManager.PERMISSION_GROUP_TOOLS))
                {
                    mViewToolsMenuItem.Enabled = false;
                }
                else
                {
                    mViewToolsMenuItem.Enabled = true;
                }

                if (!SgClUserRolePermissionManager.UserHasAnyRoleGroupPermission(SgClUserRolePermissionManager.PERMISSION_GROUP_ADMINISTRATION))
                {
                    mViewAdministrationMenuItem.Enabled = false;
                }
                else
                {
                    mViewAdministrationMenuItem.Enabled = true;
                }
            }

        }


        /// <summary>
        /// Syncs each pane toggle's check mark with the current Visible state of its docking pane
        /// on the main form, so the marks are right every time View opens even if a pane was closed
        /// by other means.
        /// </summary>
        protected void ProcessViewMenuItemPopup(object aSource, EventArgs aEvent)
        {
            SgClMainForm lMainForm = SgClApplication.Application.MainForm;
            mViewReportsMenuItem.Checked = lMainForm.ReportDockablePane.Visible;
            if (SgClApplication.Application.Edition == SgEdition.Professional)
            {
                mViewDataSourcesMenuItem.Checked = lMainForm.DataSourceDockablePane.Visible;
                mViewRepositoriesMenuItem.Checked = lMainForm.RepositoryDockablePane.Visible;
                mViewToolsMenuItem.Checked = lMainForm.ToolDockablePane.Visible;
                mViewAdministrationMenuItem.Checked = lMainForm.AdministrationDockablePane.Visible;
            }

            mViewDataMartsMenuItem.Checked = lMainForm.DataMartDockablePane.Visible;

        }

        /// <summary>
        /// Save-copy commands apply only to a selected report book tab: if the selected tab is one,
        /// permissions decide enablement; if it is another tab type or none is selected, both are
        /// disabled. The public item is null outside Professional, hence the null checks.
        /// </summary>
        protected void ProcessFileMenuItemPopup(object sender, EventArgs e)
        {
            SgClReportBookIDETabPage lcurrent_report = SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab as SgClReportBookIDETabPage;
            //determinar si tengo un informe abierto
            if (lcurrent_report != null)
            {
                mPrivateCopyMenuItem.VerifyPermission();
                if (mPublicCopyMenuItem != null)
                {
                    mPublicCopyMenuItem.VerifyPermission();
                }
            }
            else
            {
                mPrivateCopyMenuItem.Enabled = false;
                if (mPublicCopyMenuItem != null)
                {
                    mPublicCopyMenuItem.Enabled = false;
                }
            }
        }

        protected void ProcessUserMenuItemPopup(object aSource, EventArgs aEvent)
        {
        }

        /// <summary>
        /// Rebuilds the Window submenu on each opening: close-all first, enabled only when at least
        /// one tab exists, then a separator and one SelectWindow item per tab page. For three tabs
        /// titled A, B and C with B selected, it lists "&amp;1 A", "&amp;2 B" (checked) and "&amp;3
        /// C". Each item's Tag holds the tab page it stands for.
        /// </summary>
        protected void ProcessWindowMenuItemPopup(object aSource, EventArgs aEvent)
        {
            // Clearing also drops the separator added during initialization, so entries from
            // earlier openings never accumulate.
            mWindowMenuItem.MenuItems.Clear();
            mWindowMenuItem.MenuItems.Add(mWindowCloseAllMenuItem);

            SgClMainIDETabControl lMainIDETabControl = SgClApplication.Application.MainForm.MainIDETabControl;
            int lDocuments = lMainIDETabControl.TabPages.Count;
            mWindowCloseAllMenuItem.Enabled = lDocuments > 0;
            if (lDocuments > 0)
            {
                mWindowMenuItem.MenuItems.Add(new DxMenuItemSeparator(mContainerForm));
            }

            for (int lIndex = 0; lIndex < lDocuments; lIndex++)
            {
                // Every tab page is expected to be a SgClMainIDETabPage; any other type would make
                // this cast throw.
                SgClMainIDETabPage lDocumentTabPage =
                    (SgClMainIDETabPage)lMainIDETabControl.TabPages[lIndex];

                DxMenuItem lItem = new DxMenuItem(mContainerForm);
                lItem.Text = "&" + (lIndex + 1) + " " + lDocumentTabPage.Title;
                lItem.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.SelectWindow);
                lItem.Checked = lDocumentTabPage.Selected;
                lItem.Tag = lDocumentTabPage;
                mWindowMenuItem.MenuItems.Add(lItem);
            }
        }

        /// <summary>
        /// Runs the private-copy action with the selected report book's model as its parameter; if
        /// no report book tab is selected or the item has no action, nothing happens. Any exception
        /// goes to the application's exception handler with the container form, so it does not
        /// escape the click event.
        /// </summary>
        private void ProcessPrivateCopyClick(object sender, EventArgs e)
        {
            try
            {
                SgClReportBookIDETabPage lcurrent_report = SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab as SgClReportBookIDETabPage;
                // determinar si tengo un informe abierto
                if (lcurrent_report != null)
                {
                    // The sender is the clicked menu item, so the action executed is the one bound
                    // to that item.
                    DxMenuItem lActionSender = (DxMenuItem)sender;
                    if (lActionSender.Action != null)
                    {
                        object aActionParameter = lcurrent_report.ReportBookModel;

                        lActionSender.Action.Execute(sender, aActionParameter);
                    }
                }

            }
            catch (Exception lException)
            {
                DxApplication.Application.ProcessException(mContainerForm, lException);
            }

        }
        /// <summary>
        /// Same flow as the private copy, running the public-copy item's action against the
        /// selected report book's model and routing exceptions to the application's handler.
        /// </summary>
        private void ProcessPublicCopyClick(object sender, EventArgs e)
        {
            try
            {
                SgClReportBookIDETabPage lcurrent_report = SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab as SgClReportBookIDETabPage;
                // determinar si tengo un informe abierto
                if (lcurrent_report != null)
                {
                    DxMenuItem lActionSender = (DxMenuItem)sender;
                    if (lActionSender.Action != null)
                    {
                        object aActionParameter = lcurrent_report.ReportBookModel;

                        lActionSender.Action.Execute(sender, aActionParameter);
                    }
                }

            }
            catch (Exception lException)
            {
                DxApplication.Application.ProcessException(mContainerForm, lException);
            }

        }
    }
}
