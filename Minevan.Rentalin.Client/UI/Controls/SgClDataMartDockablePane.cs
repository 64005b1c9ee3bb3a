/*
 * Dockable pane titled "Módulos de Información" that hosts a data mart tree view as its only
 * control and passes role-rights updates on to that tree.
 */
using System.Drawing;
using System.Windows.Forms;

using Minevan.Core.UI;

namespace Minevan.Rentalin.Client.UI.Controls {
	public class SgClDataMartDockablePane : SgClDockablePane
	{
		
	#region Miembros

	protected SgClDataMartTreeView mDataMartTreeView;
	#endregion

	public SgClDataMartDockablePane( DxDockingManager aDockingManager ) : base ( aDockingManager ) {
		Title="Módulos de Información";
		FullTitle="Módulos de Información";
		Icon = ContainerForm.ResourceManager.GetIcon("DataMartMain16");
	
		// The tree is built for the docking manager's container form, the same form whose resource
		// manager supplies the icon.
		mDataMartTreeView = new SgClDataMartTreeView( aDockingManager.ContainerForm );

		this.Control = mDataMartTreeView;
	}


	#region Propiedaes de Instancia

	public SgClDataMartTreeView DataMartTreeView {
		get {
			return mDataMartTreeView;
		}
	}
		

	#endregion

	#region Metodos de Instancia

	/// <summary>
	/// Delegates entirely to the tree view, which applies the current user's role rights.
	/// </summary>
	public void ApplyUserRoleRights() {
		mDataMartTreeView.ApplyUserRoleRights();		
	}
			
	#endregion

	
	}
}
