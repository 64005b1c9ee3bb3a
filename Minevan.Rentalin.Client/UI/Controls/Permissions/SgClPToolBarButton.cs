namespace Minevan.Rentalin.Client.UI.Controls.Permissions
{
	using System.Windows.Forms;
	using Minevan.Core.UI;
	using Minevan.Rentalin.Client.App;
	using Minevan.Rentalin.Client.Managers;
	using Minevan.Rentalin.Common.Data;

	/// <summary>
	/// <para>Clase base de SigClient encargada de representar un ToolBarButton</para>
	/// <para>Modela todas las características y comportamiento generales de los tol-bar de Minevan</para>
	/// </summary>
	public class SgClPToolBarButton : SgClToolBarButton, ISgClPermissionVerificable
	{
		#region Attributes

		private SgPermissionModel mPermission;

		#endregion
		#region ClassConstructor

		/// <summary>
		/// Clase Constructora.
		/// </summary>
		/// <param name="aContainerForm">
		/// Formulario que contendrá el botón a crear. Todos los componentes Minevan necesitan ser colocados en un formulario.
		/// </param>
		public SgClPToolBarButton(DxForm aContainerForm) : 
			base(aContainerForm)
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
		/// In any edition other than STANDARD, the button is always enabled. In STANDARD, a null
		/// permission leaves Enabled as it is. Otherwise Enabled tracks UserHasPermission in both
		/// directions, so repeated calls reflect the current user's rights.
		/// </summary>
		public void VerifyPermission()
		{
			if(!(SgClApplication.Application.Edition == SgEdition.STANDARD))
			{
				this.Enabled = true;
			}
			else
			{
				if (this.mPermission == null)
					return;

				if (!SgClUserRolePermissionManager.UserHasPermission(this.mPermission))
				{
					this.Enabled = false;						
				}
				else
				{
					this.Enabled = true;
				}
			}
		}
		#endregion
		#region DelegateInvocation

		#region OnEnabledChanged

		private delegate void OnEnabledChangedDelegate(System.EventArgs e);

		#endregion
		#endregion
	}
}
