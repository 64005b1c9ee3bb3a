/*
 * Dockable pane titled "Repositorios" that holds an SgClRepositoryTreeView as its content and
 * passes user role rights on to that tree.
 */
using System.Windows.Forms;
using Minevan.Core.UI;

namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClRepositoryDockablePane : SgClDockablePane
	{
		protected SgClRepositoryTreeView mRepositoryTreeView;

		public SgClRepositoryTreeView RepositoryTreeView
		{
			get { return mRepositoryTreeView; }
		}

		public SgClRepositoryDockablePane(DxDockingManager aDockingManager) : base(aDockingManager)
		{
			base.Title = "Repositorios";
			FullTitle = "Repositorios";
			base.Icon = (System.Drawing.Icon)base.ContainerForm.ResourceManager.GetIcon("RepositoryMain16");

			mRepositoryTreeView = new SgClRepositoryTreeView(aDockingManager.ContainerForm);

			this.Control = mRepositoryTreeView;
		}

		/// <summary>
		/// Only forwards the call; the tree view decides what the user's role allows.
		/// </summary>
		public void ApplyUserRoleRights()
		{
			mRepositoryTreeView.ApplyUserRoleRights();
		}
	}
}
