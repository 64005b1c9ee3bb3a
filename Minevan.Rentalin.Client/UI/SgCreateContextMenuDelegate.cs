/*
 * Factory signature that builds a context menu for a model inside a container form.
 */
#region Using Directives


using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;

#endregion

namespace Minevan.Rentalin.Client.UI
{
    public delegate DxContextMenu SgCreateContextMenuDelegate(DxForm aContainerForm, SgModel aModel);
}
