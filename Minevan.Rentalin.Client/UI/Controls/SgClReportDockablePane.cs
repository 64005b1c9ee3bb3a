using System.Windows.Forms;
using System.Drawing;

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Core.UI;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Controls.Permissions;

using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls {
  /// <summary>
  /// Summary description for SgClReportDockablePane.
  /// </summary>
  public class SgClReportDockablePane : SgClDockablePane {
    protected SgClReportTreeView          mReportTreeView;           //Tree view control

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aDockingManager"></param>
    public SgClReportDockablePane(DxDockingManager aDockingManager)
      : base(aDockingManager) {
        Title = "Reportes";
        FullTitle = "Reportes";
        // The pane icon comes from the container form's resources, cast to Icon.
        Icon = (Icon)ContainerForm.ResourceManager.GetIcon("ReportMain16");

        // The tree view is created on the docking manager's form and becomes the content the pane
        // shows.
        mReportTreeView = new SgClReportTreeView(aDockingManager.ContainerForm);
        this.Control = mReportTreeView;
    } //end constructor


    /// <summary>
    /// Sets or gets report tree view
    /// </summary>
    public SgClReportTreeView ReportTreeView {
      get { return mReportTreeView; }
    }

    /// <summary>
    /// Apply user role rights
    /// </summary>
    public void ApplyUserRoleRights() {
      // Permission checks are passed on to the tree view.
      mReportTreeView.ApplyUserRoleRights();
    }
  } //end class
} //end namespace
