/*
 * Builds the main window's toolbar: a portal button, a separator, a new-report button, a set of
 * administration buttons built only in the ISAGEF edition, and a search button. Buttons of type
 * SgClPToolBarButton carry an action looked up by name and a permission model. ApplyUserRoleRights
 * later asks each of those that exists to check its permission. The portal button selects the main
 * form's portal tab if one is open, and otherwise asks the main form to create it.
 */
using System;
using System.Windows.Forms;
using System.Drawing ;
using System.Collections;

using Minevan.Core.Data; 
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI.Controls.Permissions;
using Minevan.Rentalin.Client.Managers;
using Minevan.Rentalin.Client.Data;

namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClToolBar : DxToolBar
	{
		/// <summary>
		/// Fields built only in the ISAGEF edition stay null otherwise, which is why
		/// ApplyUserRoleRights checks for null.
		/// </summary>
		protected DxToolBarButton mPortalButton;
		/// <summary>
		/// Permission-aware button; its Permission is checked again in ApplyUserRoleRights.
		/// </summary>
		protected SgClPToolBarButton mNewReportButton;
		protected DxToolBarButton mNewViewButton;
		protected SgClPToolBarButton mNewDataSourceButton;
		protected DxToolBarButton mNewToolProjectButton;
		protected SgClPToolBarButton mNewUserButton;
		protected DxToolBarButton mNewUserRoleButton;
		protected DxToolBarButton mNewTaskButton;
		protected DxToolBarButton mNewDataMartButton;
		protected DxToolBarButton mSearchButton;

		#region CONSTRUCTORS

		/// <since>2.0</since>
		public SgClToolBar(DxForm aContainerForm) : base(aContainerForm)
		{
			InitializeToolBar();
		}

		#endregion

		#region INITIALIZERS

		/// <since>2.0</since>
		protected void InitializeToolBar()
		{
			InitializeViewToolBar();
		}

		/// <since>2.0</since>
		protected void InitializeViewToolBar()
		{
			mPortalButton = new DxToolBarButton(mContainerForm);
			mPortalButton.ToolTipText = "Portal";
			mPortalButton.Image = mContainerForm.ResourceManager.GetImage("Portal16");
			mPortalButton.Click += new EventHandler(mPortalButton_Click);
			AddItem(mPortalButton);
			//SEPARATOR
			AddItem(new DxToolBarSeparator(mContainerForm));
			//NUEVO REPORTE
			mNewReportButton = new SgClPToolBarButton(mContainerForm);
			mNewReportButton.ToolTipText = "Nuevo Reporte";
			mNewReportButton.Image = mContainerForm.ResourceManager.GetImage("ViewNew16");
			// The action is fetched by name from the application's action controller.
			mNewReportButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.NewReportTP);
			// The permission enum value is converted to an int ID, and the model with that ID is
			// taken from the main model's permission manager.
			mNewReportButton.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCreateReport);
			AddItem(mNewReportButton);
			//NUEVO REPORTE
			mNewViewButton = new DxToolBarButton(mContainerForm);
			mNewViewButton.ToolTipText = "Nuevo reporte";
			mNewViewButton.Image = mContainerForm.ResourceManager.GetImage("ViewNew16");
			// Only the ISAGEF edition builds the data source, tool project, user, user role, task
			// and data mart buttons.
			if(SgClApplication.Application.Edition == SgEdition.ISAGEF)
			{
				//NUEVA FUENTE DE DATOS
				mNewDataSourceButton = new SgClPToolBarButton(mContainerForm);
				mNewDataSourceButton.ToolTipText = "Nueva fuente de datos";
				mNewDataSourceButton.Image = mContainerForm.ResourceManager.GetImage("DataSourceNew16");
				mNewDataSourceButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.NewDataSource);
				mNewDataSourceButton.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataSourceNew);
				AddItem(mNewDataSourceButton);
				//NUEVA HERRAMIENTA
				mNewToolProjectButton = new DxToolBarButton(mContainerForm);
				mNewToolProjectButton.ToolTipText = "Nuevo projecto de herramientas";
				mNewToolProjectButton.Image = mContainerForm.ResourceManager.GetImage("ToolProjectNew16");
				//NUEVO USUARIO
				mNewUserButton = new SgClPToolBarButton(mContainerForm);
				mNewUserButton.ToolTipText = "Nuevo usuario";
				mNewUserButton.Image = mContainerForm.ResourceManager.GetImage("UserNew16");
				mNewUserButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.NewUser);
				mNewUserButton.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.AdministrationUserNew);
				AddItem(mNewUserButton);
				//NUEVO ROL DE USUARIO
				mNewUserRoleButton = new DxToolBarButton(mContainerForm);
				mNewUserRoleButton.ToolTipText = "Nuevo rol de usuario";
				mNewUserRoleButton.Image = mContainerForm.ResourceManager.GetImage("UserRole16");
				//NUEVA TAREA
				mNewTaskButton = new DxToolBarButton(mContainerForm);
				mNewTaskButton.ToolTipText = "Nueva tarea";
				mNewTaskButton.Image = mContainerForm.ResourceManager.GetImage("TaskNew16");
				//NUEVO MODULO DE INFORMACION
				mNewDataMartButton = new DxToolBarButton(mContainerForm);
				mNewDataMartButton.ToolTipText = "Nuevo módulo de información";
				mNewDataMartButton.Image = mContainerForm.ResourceManager.GetImage("DataMartNew16");
			}
			//BUSQUEDA
			mSearchButton = new DxToolBarButton(mContainerForm);
			mSearchButton.ToolTipText = "Búsqueda";
			mSearchButton.Image = mContainerForm.ResourceManager.GetImage("Search16");
			mSearchButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ShowSearchForm);
			AddItem(mSearchButton);
		}
		#endregion

		/// <since>2.0</since>
		public void UpdateControls()
		{
			SgClReportBookIDETabPage reportBookTabPage = null;

			// The selected main tab is taken only if it is a report book page; otherwise
			// reportBookTabPage stays null.
			if (SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab is SgClReportBookIDETabPage)
			{
				reportBookTabPage = (SgClReportBookIDETabPage)SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab;
			}
		}

		#region EVENTS

		/// <since>2.0</since>
		private void mPortalButton_Click(object sender, EventArgs e)
		{
			SgClMainForm mainForm = SgClApplication.Application.MainForm;
			try
			{
				ICollection collection = mainForm.MainIDETabControl.TabPages;
				// Every main tab must be an SgClMainIDETabPage, since the foreach casts each one.
				foreach(SgClMainIDETabPage tabPage in collection)
				{
					if (tabPage is SgClPortalIDETabPage)
					{
						SgClPortalIDETabPage portalIDETabPage = (SgClPortalIDETabPage)tabPage;
						mainForm.MainIDETabControl.SelectedTab = portalIDETabPage;
						// Returning here still runs the finally block below.
						return;
					}
				}
				// Reached only when no portal tab is open.
				mainForm.InitPortalTabPage();
			}
			finally
			{
				// The cursor is reset to default whether an existing tab was selected, the portal
				// tab was created or an exception escapes.
				SgClApplication.Application.MainForm.Cursor = Cursors.Default;
			}
		}

		#endregion //EVENTS

        public void ApplyUserRoleRights()
        {
            // Each permission button is checked only if it was built; in editions other than
            // ISAGEF only the new-report button exists.
            if (mNewReportButton != null)
            {
                mNewReportButton.VerifyPermission();
            }
            if (mNewDataSourceButton != null)
            {
                mNewDataSourceButton.VerifyPermission();
            }
            if (mNewUserButton != null)
			{
                mNewUserButton.VerifyPermission();
			}
        }
	}
}
