/*
 * Event handler signature that carries the source and the access history change arguments.
 */
#region Using Directives


#endregion

namespace Minevan.Rentalin.Client.Managers
{
    public delegate void SgClReportBookAccessHistoryModifiedEventHandler(object aSource, SgClReportBookAccessHistoryModifiedEventArgs aEvent);
}
