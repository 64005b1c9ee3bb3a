/*
 * Supplies a context menu for a report directory tree, but only while ActiveContextMenu is true
 * and the selected node's Tag is an SgFolderModel. That menu has a single "Nuevo libro de
 * reportes" item bound to the NEW_REPORT_BOOK action and gated by the report book creation
 * permission. The menu is built lazily on first request and then reused for every later folder
 * node.
 */
using System;
using System.Windows.Forms;

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Core.UI;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Controls.Permissions;
using Minevan.Rentalin.Client.Managers;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;

namespace Minevan.Rentalin.Client.UI.Controls
{
  /// <summary>
  /// Summary description for SgClReportDirectoryTreeView.
  /// </summary>
  public class SgClReportDirectoryTreeView : SgClTreeView
  {
    protected DxContextMenu         mFolderModelContextMenu;

    /// <summary>
    /// Set to false in the constructor, so no node gets a menu until a caller turns this on.
    /// </summary>
    protected bool mActiveContextMenu;

    public bool ActiveContextMenu {
      get { return (mActiveContextMenu); }
      set { mActiveContextMenu = value; }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aContainerForm">Dx Form</param>
    public SgClReportDirectoryTreeView(DxForm aContainerForm)
      : base(aContainerForm)
    {
      mActiveContextMenu = false;
      mFolderModelContextMenu = null;
    }

    /// <summary>
    /// Retrieves the right DxContextMenu for the selected SgTreeNode
    /// </summary>
    /// <returns>A DxContextMenu</returns>
    protected override DxContextMenu GetContextMenu()
    {
      if (!mActiveContextMenu)
        return (null);

      if (SelectedNode == null)
        return (null);

      // A node with no Tag, or with a Tag of any type other than SgFolderModel, gets no menu.
      object lObject = SelectedNode.Tag;
      if (lObject == null)
        return (null);

      if (lObject is SgFolderModel)
        return FolderModelContextMenu;

      return null;
    }

    /// <summary>
    /// Gets properties context menu for SgFolderModel
    /// </summary>
    protected DxContextMenu FolderModelContextMenu
    {
      get
      {
        // The menu is created once and cached, so this property checks the permission only when it
        // first builds the item.
        if (mFolderModelContextMenu == null)
        {
          // Create the context menu
          mFolderModelContextMenu = new DxContextMenu(mContainerForm);

          SgClPMenuItem lMenuItem = new SgClPMenuItem(mContainerForm);
          lMenuItem.Action = (SgClApplication.Application.ActionController.GetActionByName(SgActionName.NEW_REPORT_BOOK));
          lMenuItem.Permission = ((SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCreate));
          lMenuItem.VerifyPermission();

          lMenuItem.Text = "Nuevo libro de reportes";
          mFolderModelContextMenu.MenuItems.Add(lMenuItem);
        }
        return mFolderModelContextMenu;
      }
    }
  } //end clas
} //end namespace
