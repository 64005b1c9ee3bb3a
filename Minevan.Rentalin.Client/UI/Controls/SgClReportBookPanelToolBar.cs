using System;
using System.Drawing;
using System.Windows.Forms;

using Minevan.Core.App;
using Minevan.Core.UI;

using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

using Minevan.Rentalin.Client;
using Minevan.Rentalin.Client.UI.Controls.Permissions;
using Minevan.Rentalin.Client.Managers;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls {
  /// <summary>
  /// Summary description for SgClReportBookPanelToolBar.
  /// </summary>
  public class SgClReportBookPanelToolBar : DxToolBar
  {
    
    //Report book panels
    protected DxToolBarButton                   mTileReportButton;             //Button to perform the action for arranging the report book panels in tile mode
    protected DxToolBarButton                   mTabbedReportButton;           //Button to perform the action for arranging the report book panels in tab mode
    protected SgClPToolBarButton                mSaveButton;                   //Button to perform the action for saving the positions of a report book
    protected SgClPToolBarButton                mPropertiesButton;             //Button to perform the action for editing the properties (nombre y descripción) of the report book
    protected SgClPToolBarButton                mRemoveButton;                 //Button to perform the action for removing the report book
     
    protected DxToolBarButton                   mTileHorizontallyButton;       //Button to perform the action for arranging the report book panels in horizontal mode
    protected DxToolBarButton                   mTileVerticallyButton;         //Button to perform the action for arranging the report book panels in vertical mode
    protected DxToolBarButton                   mCascadeButton;                //Button to perform the action for arranging the report book panels in cascade mode

    protected SgClReportBookPanel               mReportBookPanel;              //Report book panel to which this tool bar belongs
    protected SgClReportToolBar                 mReportToolBar;                //Report Tool bar
    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aContainerForm"></param>
    /// <param name="aReportBookPanel"></param>
    public SgClReportBookPanelToolBar(DxForm aContainerForm, SgClReportBookPanel aReportBookPanel)
      : base(aContainerForm) {

      mReportBookPanel = aReportBookPanel;
      // Subscribed before InitializeControl, so every later change of the selected report swaps
      // the report toolbar shown on the left side.
      mReportBookPanel.SelectedReportChanged += new EventHandler(SelectedReportChanged);
      InitializeControl();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Initializes the contained controls
    /// </summary>
    private void InitializeControl() {

      this.BackColor = Color.FromArgb(192, 196, 210);

      //Get the current resource manager
      DxResourceManager lResourceManager = SgClApplication.Application.MainForm.ResourceManager;

      // The save button carries the report book model in Tag, next to its action and permission.
      mSaveButton = new SgClPToolBarButton(mContainerForm);
      mSaveButton.Image = lResourceManager.GetImage("Save16");
      mSaveButton.Tag = mReportBookPanel.ReportBookModel;
      mSaveButton.ToolTipText = "Salvar posición de reportes";
      mSaveButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.SAVE_REPORT_BOOK_POSITIONS);
      mSaveButton.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookSave);
      // Permission is checked as soon as the button is built; ApplyUserRoleRights checks it again
      // later.
      mSaveButton.VerifyPermission();

      // Right-side items are added in this order: separator, save, separator, then the view
      // buttons.
      AddItem(new DxToolBarSeparator(mContainerForm), DxToolBar.ControlPosition.Right);
      AddItem(mSaveButton, DxToolBar.ControlPosition.Right);
      AddItem(new DxToolBarSeparator(mContainerForm), DxToolBar.ControlPosition.Right);

      mTileReportButton = new DxToolBarButton(mContainerForm);
      mTileReportButton.Image = lResourceManager.GetImage("TileView16");
      mTileReportButton.ToolTipText = "Reportes en cascada";
      mTileReportButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.WindowsCascade);
      AddItem(mTileReportButton, DxToolBar.ControlPosition.Right);

      mTabbedReportButton = new DxToolBarButton(mContainerForm);
      mTabbedReportButton.Image = lResourceManager.GetImage("TabbedView16");
      mTabbedReportButton.ToolTipText = "Reportes con tabs";
      mTabbedReportButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.TABBED_REPORT_BOOK_VIEW);
      AddItem(mTabbedReportButton, DxToolBar.ControlPosition.Right);

      mTileHorizontallyButton = new DxToolBarButton(mContainerForm);
      mTileHorizontallyButton.Image = lResourceManager.GetImage("HorizontalView16");
      mTileHorizontallyButton.ToolTipText = "Organización horizontal";
      mTileHorizontallyButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.REPORT_BOOK_MOSAIC_VIEW);
      AddItem(mTileHorizontallyButton, DxToolBar.ControlPosition.Right);
      
      mCascadeButton = new DxToolBarButton(mContainerForm);
      mCascadeButton.Image = lResourceManager.GetImage("Cascade16");
      mCascadeButton.ToolTipText = "Cascada";
      mCascadeButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.WindowsCascade);

      UpdateControls();
    }    

    /// <summary>
    /// Updates the state rendered in the controls.
    /// </summary>
    public void UpdateControls() {     
    }

    /// <summary>
    /// This class never creates the properties and remove buttons, so each button is checked for
    /// null before its permission is verified again.
    /// </summary>
    public void ApplyUserRoleRights() {
      if (mSaveButton != null)
        mSaveButton.VerifyPermission();

      if (mPropertiesButton != null)
        mPropertiesButton.VerifyPermission();

      if (mRemoveButton != null)
        mRemoveButton.VerifyPermission();
    } //end method
    #endregion

    #region Private methods

    /// <summary>
    /// Add Report Tool bar
    /// </summary>
    /// <param name="aReportToolBar">Report Tool Bar</param>
    public void AddReportToolBar(SgClReportToolBar aReportToolBar) {
      
      // Layout stays suspended while the left-side report toolbar is replaced.
      base.SuspendLayout();
      // Only one report toolbar is kept on the left, so any previous one is removed before the new
      // one is added.
      if (mReportToolBar != null) {
        RemoveReportToolBar();
        mReportToolBar = null;
      }

      if (aReportToolBar == null)
        return;

      mReportToolBar = aReportToolBar;

      AddItem(mReportToolBar, DxToolBar.ControlPosition.Left);

      // Each child is resumed and laid out explicitly, so child sizes are settled before the
      // toolbar resumes without an immediate layout.
      for (int i = 0; i < base.Controls.Count; i++) {
        base.Controls[i].ResumeLayout(false);
        base.Controls[i].PerformLayout();
      }

      base.ResumeLayout(false);
    }
    

    /// <summary>
    /// Set Report Tool Bar
    /// </summary>
    private void PutReportToolBar() {

      // Re-adding the current toolbar removes and re-inserts it. The else branch needs a selected
      // report panel.
      if (mReportToolBar != null) {
        RemoveItem(mReportToolBar);
        AddReportToolBar(mReportToolBar);
      } else {
        AddReportToolBar(mReportBookPanel.SelectedReportPanel.ToolBar);
      }
    }

    /// <summary>
    /// Remove Report Tool Bar
    /// </summary>
    private void RemoveReportToolBar() {
      // The report toolbar is taken to be the first left-side item. Nothing happens when the left
      // side is empty.
      if (mLeftControls.Count > 0)
        RemoveItem((IDxControl)mLeftControls[0], DxToolBar.ControlPosition.Left);
    }


    /// <summary>
    /// Event delegate executed when selected report has changed
    /// </summary>
    /// <param name="sender">Sender object</param>
    /// <param name="e">Event parameters</param>
    private void SelectedReportChanged(object sender, EventArgs e) {

      // A branch runs only when the sender's panel type matches the book's report style, so events
      // from panels of another style are ignored. When no report is selected, the left side stays
      // empty.
      if (sender is SgClTabbedReportBookPanel && mReportBookPanel.ReportBookModel.ReportStyle == SgReportStyle.TABBED) {
        RemoveReportToolBar();
        mReportToolBar = null;

        if (mReportBookPanel.SelectedReportPanel == null)
          return;

        AddReportToolBar(mReportBookPanel.SelectedReportPanel.ToolBar);
      }

      if (sender is SgClTileReportBookPanel && mReportBookPanel.ReportBookModel.ReportStyle == SgReportStyle.TILE) {
        RemoveReportToolBar();
        mReportToolBar = null;

        if (mReportBookPanel.SelectedReportPanel == null)
          return;

        AddReportToolBar(mReportBookPanel.SelectedReportPanel.ToolBar);
      }

      // mReportToolBar is not cleared here; AddReportToolBar clears and replaces it itself.
      if (sender is SgClCascadeReportBookPanel && mReportBookPanel.ReportBookModel.ReportStyle == SgReportStyle.CASCADE) {
        RemoveReportToolBar();

        if (mReportBookPanel.SelectedReportPanel == null)
          return;

        AddReportToolBar(mReportBookPanel.SelectedReportPanel.ToolBar);
      }
    }
    
    #endregion
  } //end class

} //end namespace
