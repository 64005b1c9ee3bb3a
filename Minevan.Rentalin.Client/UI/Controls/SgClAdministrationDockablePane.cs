/*
 * Wraps an administration tree view in a dockable pane with its own title and icon, and exposes
 * that tree view both directly and through a call that reapplies the current user's role rights to
 * it.
 */
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls
{
  public class SgClAdministrationDockablePane : SgClDockablePane
  {
    protected SgClAdministrationTreeView mAdministrationTreeView;
		
    public SgClAdministrationDockablePane(DxDockingManager aDockingManager) : base(aDockingManager)
    {
      this.Title          = "Administración";
      this.FullTitle      = "Administración";
      this.Icon           = this.ContainerForm.ResourceManager.GetIcon("Administration16");

      mAdministrationTreeView = new SgClAdministrationTreeView(aDockingManager.ContainerForm);
      this.Control          = mAdministrationTreeView; 
    }

    /// <summary>
    /// Delegates to the tree view, so callers holding only the pane can refresh what the tree
    /// offers for the user's role.
    /// </summary>
    public void ApplyUserRoleRights()
    {
      mAdministrationTreeView.ApplyUserRoleRights();
    }

    public SgClAdministrationTreeView AdministrationTreeView
    {
      get
      {
        return mAdministrationTreeView;
      }
    }

  }
}
