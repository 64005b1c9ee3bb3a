namespace Minevan.Rentalin.Client.UI.Controls.Permissions
{
	using System.Windows.Forms;
	using Minevan.Core.UI;
	using Minevan.Rentalin.Client.App;
	using Minevan.Rentalin.Client.Managers;
	using Minevan.Rentalin.Common.Data;

	/// <summary>
	/// <para>Clase base de SigClient encargada de representar un elemento de menú</para>
	/// <para>Modela todas las características y comportamiento generales de los elementos de menú de Minevan</para>
	/// </summary>
	public class SgClPMenuItem : SgClMenuItem, ISgClPermissionVerificable
	{
		#region Attributes

		protected SgPermissionModel mPermission;

		#endregion
		#region Constructors
		public SgClPMenuItem(DxForm aContainerForm, object aTag) : 
			base(aContainerForm, aTag)
		{

		}

		public SgClPMenuItem(DxForm aContainerForm) : 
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
		/// In any edition other than STANDARD, the item is always enabled. In STANDARD, a null
		/// permission keeps the current Enabled state. Otherwise Enabled follows UserHasPermission,
		/// so calling this again can re-enable the item.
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
	}
}
