/*
 * Ties a check box's Enabled state to a permission check in the same way as the permission button.
 * When the STANDARD edition denies the permission, it also sets Checked according to
 * UserHasNotPermissionCheckboxState. That setting can force the box checked, force it unchecked,
 * or leave it unchanged.
 */
namespace Minevan.Rentalin.Client.UI.Controls.Permissions
{
	using System.Windows.Forms;
	using Minevan.Core.UI;
	using Minevan.Rentalin.Client.App;
	using Minevan.Rentalin.Client.Managers;
	using Minevan.Rentalin.Common.Data;

	/// <summary>
	/// <para>Clase base de SigClient encargada de representar una casilla de verificación</para>
	/// <para>Modela todas las características y comportamiento generales de las casillas de verificación de Minevan</para>
	/// </summary>
	public class SgClPCheckBox : SgClCheckBox, ISgClPermissionVerificable
	{
		#region Attributes

		protected SgPermissionModel mPermission;

		public enum CheckBoxStatePermission {Checked, Unchecked, LeaveAsIs};
		/// <summary>
		/// LeaveAsIs by default, so denying the permission only disables the box unless a caller
		/// picks Checked or Unchecked.
		/// </summary>
		protected CheckBoxStatePermission userHasNotPermissionCheckboxState = CheckBoxStatePermission.LeaveAsIs;

		#endregion
		#region Constructors
		public SgClPCheckBox(DxForm aContainerForm) : 
			base(aContainerForm)
		{

		}

		#endregion
		#region Properties of Permission

		public CheckBoxStatePermission UserHasNotPermissionCheckboxState
		{
            get
            {
                return this.userHasNotPermissionCheckboxState;
            }
            set
            {
                this.userHasNotPermissionCheckboxState = value;
            }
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

        public void VerifyPermission()
		{
			if(!(SgClApplication.Application.Edition == SgEdition.STANDARD))
			{
				this.Enabled = true;
			}
			else
			{
				// With no permission assigned, neither Enabled nor Checked is touched.
				if (this.mPermission == null)
					return;

				if (!SgClUserRolePermissionManager.UserHasPermission(this.mPermission))
				{
					this.Enabled = false;						
					// A forced value is applied while the box is disabled, so the user sees a
					// fixed state they cannot change. For example, with Unchecked set, a box that
					// was ticked shows as unticked and greyed.
					switch(this.userHasNotPermissionCheckboxState)
					{
						case CheckBoxStatePermission.Checked:
							this.Checked = true;
							break;
						case CheckBoxStatePermission.Unchecked:
							this.Checked = false;
							break;
						case CheckBoxStatePermission.LeaveAsIs:
							break;
					}
				}
				else
				{
					// Re-enabling does not restore the Checked value that was in place before it
					// was forced above.
					this.Enabled = true;
				}
			}
		}
		#endregion
	}
}
