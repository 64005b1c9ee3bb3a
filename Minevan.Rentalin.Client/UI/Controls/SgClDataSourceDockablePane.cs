/*
 * Dockable pane titled "Fuentes de datos" whose content is a data source tree view; the pane
 * exposes that tree and forwards role-rights refreshes to it.
 */
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Actions;

namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClDataSourceDockablePane : SgClDockablePane
	{
		protected SgClDataSourceTreeView mDataSourceTreeView;

		public SgClDataSourceDockablePane(DxDockingManager aDockingManager) : base(aDockingManager)
		{
			Title = "Fuentes de datos";
			FullTitle = "Fuentes de datos";
			Icon = ContainerForm.ResourceManager.GetIcon("DataSourceMain16");
			mDataSourceTreeView = new SgClDataSourceTreeView(aDockingManager.ContainerForm);
			Control = mDataSourceTreeView;
		}

		public SgClDataSourceTreeView DataSourceTreeView
		{
			get { return mDataSourceTreeView; }
		}

		public void ApplyUserRoleRights(){ mDataSourceTreeView.ApplyUserRoleRights(); }
	}
}
