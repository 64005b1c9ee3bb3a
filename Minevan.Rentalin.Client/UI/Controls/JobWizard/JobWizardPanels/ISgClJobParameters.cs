/*
 * Lets the job wizard read a panel's schedule settings: start date and time as integers, schedule
 * and frequency types, the interval, and day and month choices held in untyped ArrayLists.
 * LoadInfo fills the panel from a job model.
 */
#region Using Directives

using System.Collections;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.JobWizard.JobWizardPanels
{
    public interface ISgClJobParameters
    {
        DxPanelType PanelType { get; set; }
        void LoadInfo(SgJobModel aJobModel);
        int StartTime { get; }
        int StartDate { get; }
        SgScheduleType ScheduleType { get; }
        SgFrequencyType FrequencyType { get; }
        int Frequency { get; }
        ArrayList Days { get; }
        ArrayList Months { get; }
        string MonthlyDay { get; }
    }
}
