/*
 * Builds a toolbar for one report panel. The constructor stores the panel and fills the bar
 * through InitializeToolBar. That method creates the save, save-as, properties, remove, zoom,
 * chart, print, preview, export, copy and source-properties items, binds most of them to actions
 * looked up by name, and gates the permission buttons by the user's role. The two chart buttons
 * are created up front but are placed on the bar only when ShowCreateChartButton is set to true,
 * and EnableCreateChartButton acts only while they are placed. Afterwards, ApplyUserRoleRights
 * re-checks role rights, EnableSaveReportButton toggles the save button, and read-only properties
 * return the print, export, copy and zoom items.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Controls.Permissions;
using Minevan.Rentalin.Client.Managers;

namespace Minevan.Rentalin.Client.UI.Controls {

  public class SgClReportToolBar : DxToolBar {

    // toolbar buttons

    protected SgClPToolBarButton mSaveReportButton;
    protected SgClPToolBarButton mSaveAsReportButton;
    protected DxZoom mZoom;
    protected DxToolBarButton mSaveButton;
    protected DxToolBarButton mSaveAsButton;

    protected SgClPToolBarButton mPropertiesButton;
    protected SgClPToolBarButton mRemoveButton;

    /// <summary>
    /// Built in InitializeToolBar but kept off the bar until ShowCreateChartButton is set to true;
    /// this separator is added and removed together with both chart buttons.
    /// </summary>
    protected DxToolBarSeparator mCreateChartSeparator;
    protected SgClPToolBarButton mCreateChartButton;
    protected SgClPToolBarButton mCreateIndependentChartButton;

    protected SgClReportPanel mReportPanel;

    protected DxToolBarButton mPrintButton;
    protected DxToolBarButton mPreviewPrintButton;
    protected DxToolBarButton mExportImageButton;
    protected DxToolBarButton mCopyImageButton;
    protected DxToolBarButton mCubePropertiesButton;

    /// <summary>
    /// Requested visibility of the chart buttons; ShowCreateChartButton compares against it and
    /// returns early when the value is unchanged.
    /// </summary>
    protected bool mShowCreateChartButton = false;
    /// <summary>
    /// Whether the chart separator and buttons are currently items of the bar; it guards against
    /// adding them twice or removing them when they are absent.
    /// </summary>
    private bool mCreateChartButtonsAdded = false;

    /// <summary>
    /// Last value given to EnableSaveReportButton. It starts true even when InitializeToolBar
    /// disables the save button.
    /// </summary>
    private bool mEnableSaveReportButton = true;

    public SgClReportToolBar(DxForm aContainerForm, SgClReportPanel aReportPanel)
      : base(aContainerForm) {
      // The panel must be stored before InitializeToolBar runs, because every button reads the
      // panel or its ReportModel for its Tag, and the access-level and data-source checks read the
      // ReportModel.
      mReportPanel = aReportPanel;
      this.Dock = DockStyle.None;
      InitializeToolBar();
    }

    // initialize toolbar

    private void InitializeToolBar() {
      //toolbar buttons

      // save
      mSaveReportButton = new SgClPToolBarButton(mContainerForm);
      // Each permission button gets an action looked up by name, an image from the main form's
      // resource manager, a Tag and a permission model. The two save buttons tag the panel itself,
      // while the later buttons tag its ReportModel.
      mSaveReportButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.SaveExistingReport);
      mSaveReportButton.Image = SgClApplication.Application.MainForm.ResourceManager.GetImage("Save16");
      mSaveReportButton.Tag = mReportPanel;
      // Save and save-as share the same save permission model.
      mSaveReportButton.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookSaveReport);
      mSaveReportButton.VerifyPermission();
      // Width grows by each item's width as it is built; separators are added without adding to
      // Width.
      this.Width += mSaveReportButton.Width;
      this.AddItem(mSaveReportButton);

      // save as
      mSaveAsReportButton = new SgClPToolBarButton(mContainerForm);
      mSaveAsReportButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.SaveReportAs);
      mSaveAsReportButton.Image = SgClApplication.Application.MainForm.ResourceManager.GetImage("SaveAs16");
      mSaveAsReportButton.Tag = mReportPanel;
      mSaveAsReportButton.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookSaveReport);
      mSaveAsReportButton.VerifyPermission();
      this.Width += mSaveAsReportButton.Width;
      this.AddItem(mSaveAsReportButton);

      // properties
      mPropertiesButton = new SgClPToolBarButton(mContainerForm);
      mPropertiesButton.Image = SgClApplication.Application.MainForm.ResourceManager.GetImage("Properties16");
      mPropertiesButton.ToolTipText = "Propiedades";
      mPropertiesButton.Tag = mReportPanel.ReportModel;
      mPropertiesButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ShowReportProperties);
      mPropertiesButton.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookReportProperties);
      mPropertiesButton.VerifyPermission();
      this.Width += mPropertiesButton.Width;
      this.AddItem(mPropertiesButton);

      // remove
      mRemoveButton = new SgClPToolBarButton(mContainerForm);
      mRemoveButton.Image = SgClApplication.Application.MainForm.ResourceManager.GetImage("Remove16");
      mRemoveButton.ToolTipText = "Eliminar";
      mRemoveButton.Tag = mReportPanel.ReportModel;
      mRemoveButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.RemoveReport);
      mRemoveButton.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookDeleteReport);
      mRemoveButton.VerifyPermission();
      this.Width += mRemoveButton.Width;
      this.AddItem(mRemoveButton);

      // separator
      this.AddItem(new DxToolBarSeparator(mContainerForm));

      // zoom
      mZoom = new DxZoom(mContainerForm);
      this.Width += mZoom.Width;
      this.AddItem(mZoom);

      // create chart
      mCreateChartSeparator = new DxToolBarSeparator(mContainerForm);
      mCreateChartButton = new SgClPToolBarButton(mContainerForm);
      mCreateChartButton.Image = SgClApplication.Application.MainForm.ResourceManager.GetImage("ChartView16");
      mCreateChartButton.ToolTipText = "Crear chart asociado a esta tabla";
      mCreateChartButton.Tag = mReportPanel.ReportModel;
      mCreateChartButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.CreateReportChart);
      // Both chart buttons use the create-report permission.
      mCreateChartButton.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCreateReport);
      mCreateChartButton.VerifyPermission();
      this.Width += mCreateChartButton.Width;

      //create independent chart
      mCreateIndependentChartButton = new SgClPToolBarButton(mContainerForm);
      mCreateIndependentChartButton.Image = SgClApplication.Application.MainForm.ResourceManager.GetImage("ChartNew16");
      mCreateIndependentChartButton.ToolTipText = "Crear chart independiente a partir de esta tabla";
      mCreateIndependentChartButton.Tag = mReportPanel.ReportModel;
      mCreateIndependentChartButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.CreateReportIndependentChart);
      mCreateIndependentChartButton.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCreateReport);
      mCreateIndependentChartButton.VerifyPermission();
      this.Width += mCreateIndependentChartButton.Width;

      // separator 2
      this.AddItem(new DxToolBarSeparator(mContainerForm));

      // print       
      mPrintButton = new DxToolBarButton(mContainerForm);
      mPrintButton.Image = SgClApplication.Application.MainForm.ResourceManager.GetImage("Printer16");
      mPrintButton.ToolTipText = "Imprimir";
      mPrintButton.Tag = mReportPanel.ReportModel;
      mPrintButton.Enabled = true;
      this.Width += mPrintButton.Width;
      this.AddItem(mPrintButton);

      // preview print
      mPreviewPrintButton = new DxToolBarButton(mContainerForm);
      mPreviewPrintButton.Image = SgClApplication.Application.MainForm.ResourceManager.GetImage("PreView16");
      mPreviewPrintButton.ToolTipText = "Vista previa";
      mPreviewPrintButton.Tag = mReportPanel.ReportModel;
      mPreviewPrintButton.Enabled = true;
      this.Width += mPreviewPrintButton.Width;
      this.AddItem(mPreviewPrintButton);

      // export image
      mExportImageButton = new DxToolBarButton(mContainerForm);
      mExportImageButton.Image = SgClApplication.Application.MainForm.ResourceManager.GetImage("Export16");
      mExportImageButton.ToolTipText = "Exportar";
      mExportImageButton.Tag = mReportPanel.ReportModel;
      mExportImageButton.Enabled = false;
      this.Width += mExportImageButton.Width;
      this.AddItem(mExportImageButton);

      // copy image
      mCopyImageButton = new DxToolBarButton(mContainerForm);
      mCopyImageButton.Image = SgClApplication.Application.MainForm.ResourceManager.GetImage("Copy16");
      mCopyImageButton.ToolTipText = "Copiar";
      mCopyImageButton.Tag = mReportPanel.ReportModel;
      mCopyImageButton.Enabled = false;
      this.Width += mCopyImageButton.Width;
      this.AddItem(mCopyImageButton);

      // cube properties
      mCubePropertiesButton = new DxToolBarButton(mContainerForm);
      mCubePropertiesButton.Image = SgClApplication.Application.MainForm.ResourceManager.GetImage("Cube16");
      mCubePropertiesButton.ToolTipText = "Propiedades de la base de datos fuente";
      mCubePropertiesButton.Tag = mReportPanel.ReportModel;
      mCubePropertiesButton.Enabled = true;
      // Unlike the print and export items, this plain button is bound to an action, but it has no
      // permission model.
      mCubePropertiesButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ShowReportCubeProperties);
      this.Width += mCubePropertiesButton.Width;
      this.AddItem(mCubePropertiesButton);

      // enable remove depending on user role
      switch (mReportPanel.ReportModel.AccessLevel) {
        case SgAccessLevel.ReadOnly:
          if (SgClApplication.Application.SettingsManager["Minevan"] == "true") {
            mRemoveButton.VerifyPermission();
          }
          else {
            mRemoveButton.Enabled = false;
          }
          break;
        case SgAccessLevel.Autorized:
          break;
        case SgAccessLevel.Administrator:
          break;
        case SgAccessLevel.SuperUser:
          break;
        default:
          break;
      }

      // enable save depending on report source
      switch (mReportPanel.ReportModel.DataSourceType) {
        case SgReportDataSourceType.AnalysisServer:
          mSaveReportButton.VerifyPermission();
          break;
        case SgReportDataSourceType.OleDb:
          mSaveReportButton.Enabled = false;
          break;
        case SgReportDataSourceType.ODBC:
          mSaveReportButton.VerifyPermission();
          break;
      }

      mPropertiesButton.VerifyPermission();

      // charts security
      mCreateChartButton.VerifyPermission();
      mCreateIndependentChartButton.VerifyPermission();
    }

    // properties

    public SgClReportPanel ReportPanel {
      get { return mReportPanel; }
    }

    /// <summary>
    /// The zoom item created in InitializeToolBar, placed after the first separator.
    /// </summary>
    public DxZoom Zoom {
      get { return mZoom; }
    }

    /// <summary>
    /// Write-only. It is ignored while the chart buttons are off the bar, and the value is not
    /// stored, so showing the buttons later does not apply it.
    /// </summary>
    public bool EnableCreateChartButton {
      set {
        if (mCreateChartButtonsAdded) {
          mCreateChartButton.Enabled = value;
          mCreateIndependentChartButton.Enabled = value;
        }
      }
    }

    public bool ShowCreateChartButton {
      get { return mShowCreateChartButton; }
      set {
        if (value == mShowCreateChartButton)
          return;

        mShowCreateChartButton = value;

        if (this.mShowCreateChartButton) {
          if (!mCreateChartButtonsAdded) {
            // Items are added as separator, chart, then independent chart, and removed in reverse
            // order, so the separator always sits before the pair.
            this.AddItem(mCreateChartSeparator);
            this.AddItem(mCreateChartButton);
            this.AddItem(mCreateIndependentChartButton);
            mCreateChartButtonsAdded = true;
          }
        }
        else {
          if (mCreateChartButtonsAdded) {
            this.RemoveItem(mCreateIndependentChartButton);
            this.RemoveItem(mCreateChartButton);
            this.RemoveItem(mCreateChartSeparator);
            mCreateChartButtonsAdded = false;
          }
        }

        // When the OWCVersion setting is "9", both chart buttons are disabled after every real
        // change of this property, whether showing or hiding. This check sits after the early
        // return, so setting the same value again skips it.
        if (SgClApplication.Application.SettingsManager["OWCVersion"] == "9") {
          mCreateChartButton.Enabled = false;
          mCreateIndependentChartButton.Enabled = false;
        }
      }
    }

    public DxToolBarButton PrintButton {
      get { return mPrintButton; }
    }

    public DxToolBarButton PreviewPrintButton {
      get { return mPreviewPrintButton; }
    }

    public DxToolBarButton ExportImageButton {
      get { return mExportImageButton; }
    }

    public DxToolBarButton CopyImageButton {
      get { return mCopyImageButton; }
    }

    public DxToolBarButton CubePropertiesButton {
      get { return mCubePropertiesButton; }
    }

    /// <summary>
    /// Re-runs the permission checks for save, properties and remove only. It does not repeat the
    /// access-level or data-source rules from InitializeToolBar, so, for example, an OleDb report's
    /// save button takes whatever VerifyPermission decides.
    /// </summary>
    public void ApplyUserRoleRights() {
      mSaveReportButton.VerifyPermission();
      mPropertiesButton.VerifyPermission();
      mRemoveButton.VerifyPermission();
    }

    /// <summary>
    /// Returns the stored flag, not the button's Enabled state. For an OleDb report the button is
    /// disabled at build time while the flag is still true, so setting true returns early and
    /// leaves it disabled; setting false and then true enables it.
    /// </summary>
    public bool EnableSaveReportButton {
      get { return mEnableSaveReportButton; }
      set {
        if (mEnableSaveReportButton == value)
          return;

        mEnableSaveReportButton = value;
        mSaveReportButton.Enabled = value;
      }
    }
  }
}
