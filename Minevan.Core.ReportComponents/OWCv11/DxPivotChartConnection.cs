using System;
using OWC11;

namespace Minevan.Core.ReportComponents.OWCv11
{
    /// <summary>
    /// The connection, the click forwarding and the totals formatting of the pivot chart.
    /// </summary>
    public partial class DxPivotChart
    {
        #region Propiedades
        /// <summary>
        /// The connection behind the chart: that of the pivot table feeding it, or else one carrying the
        /// chart's own connection string.
        /// </summary>
        public override ADODB.Connection Connection
        {
            get
            {
                // When the chart is fed by a pivot table, that table's connection is returned, so
                // both share one connection.
                PivotTableClass lTable = this.mPivotChart.DataSource as PivotTableClass;
                if (lTable != null)
                    return lTable.Connection;
                // Otherwise a new, unopened connection object is built on every read, carrying
                // only the chart's connection string.
                ADODB.Connection lConnection = new ADODB.Connection();
                lConnection.ConnectionString = this.mPivotChart.ConnectionString;
                return lConnection;
            }
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Passes (or stops passing) the chart's clicks on as this control's Click.
        /// </summary>
        public override void ClickEventEnable(bool aEnable)
        {
            // Unsubscribing first means repeated calls with true still leave a single handler, so
            // each click raises Click once.
            this.mPivotChart.ClickEvent -= new EventHandler(ClickEventRaise);
            if (aEnable)
                this.mPivotChart.ClickEvent += new EventHandler(ClickEventRaise);
        }

        protected override void ProcessTotalTimerTick(object aSender, EventArgs aArgs)
        {
            // The timer is stopped before reformatting, so one enable gives one tick.
            this.mTotalsTimer.Enabled = false;
            ReformatTotals();
        }

        /// <summary>
        /// The chart has no totals of its own: the values it shows are formatted by their pivot table.
        /// </summary>
        protected override void ReformatTotals()
        {
        }
        #endregion
    }
}
