namespace Minevan.Rentalin.Client.UI.Controls.Permissions
{
	using System.Windows.Forms;
	using Minevan.Core.UI;
	using Minevan.Rentalin.Client.App;
	using Minevan.Rentalin.Client.Managers;
	using Minevan.Rentalin.Common.Data;

	/// <summary>
	/// <para>Clase base de Rentalin_Client encargada de representar un Panel Acoplable que se muestra en un determinado DockingManager</para>
	/// <para>Representa el panel que contiene un control que se muestra en (y se envía a) un DxSybarliner</para>
	/// </summary>
	public class SgClPDockablePane : SgClDockablePane, ISgClPermissionVerificable
	{
		#region Attributes

		private SgPermissionModel mPermission;

		#endregion
		#region Constructors
		public SgClPDockablePane(DxDockingManager aDockingManager) 
			: base (aDockingManager)
		{
			
		}
		#endregion

		#region ISgClPermissionVerificable Members

		public SgPermissionModel Permission
		{
			get
			{
				return this.mPermission;
			}
			
			set
			{
				this.mPermission = value;
			}
		}
		#endregion
		#region ISgClPermissionVerificable Methods

		/// <summary>
		/// In any edition other than STANDARD, the pane is always shown. In STANDARD, a null
		/// permission leaves visibility unchanged. The pane is hidden when the user has no
		/// permission in the permission's role group, and this method never shows it again.
		/// </summary>
		public void VerifyPermission()
		{
			if(!(SgClApplication.Application.Edition == SgEdition.STANDARD))
			{
				this.Visible = true;
			}
			else
			{
				if (this.mPermission == null)
					return;

				// This checks the whole role group, unlike menu items and toolbar buttons, which
				// check the single permission.
				if (!SgClUserRolePermissionManager.UserHasAnyRoleGroupPermission(this.mPermission.UserRolePermissionGroupId))
				{
					this.Visible = false;
				}
			}
		}
		#endregion
	}
}
