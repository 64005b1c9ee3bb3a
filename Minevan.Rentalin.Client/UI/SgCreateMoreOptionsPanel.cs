/*
 * Factory signature that builds a more options panel for a model inside the given container form.
 */
#region Using Directives


using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls.Search;
using Minevan.Rentalin.Common.Data;

#endregion

namespace Minevan.Rentalin.Client.UI
{
    public delegate DxPanel SgCreateMoreOptionsPanel(DxForm aContainerForm, SgModel aModel);
}
