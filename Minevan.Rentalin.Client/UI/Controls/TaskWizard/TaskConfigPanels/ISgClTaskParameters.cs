/*
 * Contract for task wizard panels: a settable panel type, and LoadInfo, which fills the panel from
 * a task model.
 */
#region Using Directives

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.TaskWizard.TaskConfigPanels
{
    public interface ISgClTaskParameters
    {
        DxPanelType PanelType { get; set; }

        void LoadInfo(SgTaskModel aTaskModel);
    }
}
