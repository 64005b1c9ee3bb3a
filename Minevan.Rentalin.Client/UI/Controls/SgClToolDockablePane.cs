/*
 * Dockable pane titled "Herramientas" whose content is an SgClToolTreeView, with role rights
 * passed straight to that tree view.
 */
using System.Windows.Forms;

using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common;

namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClToolDockablePane : SgClDockablePane
	{
		protected SgClToolTreeView mToolTreeView;

        #region CONSTRUCTORS
		
		/// <since>2.0</since>
		public SgClToolDockablePane(DxDockingManager aDockingManager) : base(aDockingManager)
		{
			Title = "Herramientas";
            FullTitle = "Herramientas";
            // The icon is taken by name from the container form's resource manager.
            Icon = (System.Drawing.Icon) ContainerForm.ResourceManager.GetIcon("ToolsMain16");

            mToolTreeView = new SgClToolTreeView(aDockingManager.ContainerForm);

			Control = mToolTreeView;
		}

		#endregion

		/// <summary>
		/// Delegates the role check to the tree view, which holds the controls being checked.
		/// </summary>
		public void ApplyUserRoleRights()
		{
			mToolTreeView.ApplyUserRoleRights();
		}

        public SgClToolTreeView ToolTreeView
        { 
            get { return mToolTreeView;} 
        }
	}
}
