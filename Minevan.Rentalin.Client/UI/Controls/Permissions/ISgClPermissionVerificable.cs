/*
 * Contract for controls that hold a permission model and check it when VerifyPermission is called.
 */
#region Using Directives

using Minevan.Rentalin.Common.Data;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.Permissions
{
    public interface ISgClPermissionVerificable
    {
        SgPermissionModel Permission { get; set; }
        void VerifyPermission();
    }
}
