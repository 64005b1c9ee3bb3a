/*
 * Mirrors the chart base class for an OWC 11 PivotTable control. It is an abstract WinForms user
 * control with shared formatting state, a cube-loaded event and a stopped one-second totals timer
 * routed to the subclass's ProcessTotalTimerTick. Static factories probe for the ActiveX
 * PivotTable and return a DxPivotTable. GetVersion caches the detected major version in its own
 * static field, separate from the chart class's cache, so the two classes each probe once.
 * Subclasses supply printing, zoom, connection handling, data binding and AutoFit.
 */
using System;
using System.Collections;
using ADODB;
using System.Windows.Forms;

using Minevan.Core.ReportComponents;
using Minevan.Core.ReportComponents.OWCv11;

using OWC11;

namespace Minevan.Core.ReportComponents
{
    public abstract class DxAPivotTable : System.Windows.Forms.UserControl
    {
        public event CubeLoadedDelegate CubeLoadedEvent;
        /// <summary>
        /// Raises CubeLoadedEvent for subclasses. It does nothing when no handler is subscribed,
        /// and it calls handlers synchronously on the current thread.
        /// </summary>
        protected void TriggerCubeLoadedEvent()
        {
            if (this.CubeLoadedEvent != null)
            {
                this.CubeLoadedEvent();
            }
        }

        public bool FactsFormatLoaded
        {
            get
            {
                return factsFormatLoaded;
            }
        }
        public string DecimalChar
        {
            get
            {
                return decimalChar;
            }
        }
        public string GroupingChar
        {
            get
            {
                return groupingChar;
            }
        }
        public string CurrencyChar
        {
            get
            {
                return currencyChar;
            }
        }

        public abstract bool UseInternalFormatting { get; set; }

        /// <summary>
        /// This starts true, unlike the chart base where it starts false, so a table wrapper counts
        /// as loaded until a subclass changes it.
        /// </summary>
        protected bool loaded = true;
        /// <summary>
        /// This is the scale Zoom starts from; the first zoom request is measured against 100
        /// percent.
        /// </summary>
        protected int mCurrentPercentage = 100;

        protected Hashtable factsFormats = new Hashtable();
        protected bool factsFormatLoaded = false;
        protected string decimalChar = "";
        protected string groupingChar = "";
        protected string currencyChar = "";
        protected bool useInternalFormatting = false;

        /// <summary>
        /// The timer fires every 1000 ms on the UI thread. It is not started here, so the Tick
        /// handler stays idle until a subclass enables it.
        /// </summary>
        protected System.Windows.Forms.Timer mTotalsTimer;
        protected object previousColor = null;
        /// <summary>
        /// Zero means the control has not been probed yet. The field is static, so one successful
        /// detection serves every table instance.
        /// </summary>
        private static int OWCVersion = 0;

        public DxAPivotTable()
        {
            this.mTotalsTimer = new Timer();
            this.mTotalsTimer.Interval = 1000;
            this.mTotalsTimer.Tick += new EventHandler(ProcessTotalTimerTick);
        }

        /// <summary>
        /// Builds an AxPivotTable, sites it in a temporary Panel between BeginInit and EndInit,
        /// reads MajorVersion and stores it. Any error is wrapped in a plain Exception with the
        /// cause as the inner exception, and nothing is cached, so the next call probes again.
        /// </summary>
        public static int GetVersion()
        {
            if (OWCVersion != 0)
            {
                return OWCVersion;
            }

            AxOWC11.AxPivotTable pivotTable = null;
            try
            {
                pivotTable = new AxOWC11.AxPivotTable();
                pivotTable.BeginInit();
                Panel panel = new Panel();
                panel.Controls.Add(pivotTable);
                pivotTable.EndInit();
                int major = pivotTable.MajorVersion;
                OWCVersion = major;
                return major;
            }
            catch (Exception error)
            {
                throw new Exception("Doesn't have an OWC library installed", error);
            }
        }

        /// <summary>
        /// Probes the PivotTable control the same way, skipping the cache, then returns a
        /// DxPivotTable made with its parameterless constructor. The probed control only confirms
        /// that the ActiveX library loads and initializes. Failures are rethrown as plain
        /// Exception.
        /// </summary>
        public static DxAPivotTable GetPivotTable()
        {
            AxOWC11.AxPivotTable pivotTable = null;
            try
            {
                pivotTable = new AxOWC11.AxPivotTable();
                pivotTable.BeginInit();
                Panel panel = new Panel();
                panel.Controls.Add(pivotTable);
                pivotTable.EndInit();
                int major = pivotTable.MajorVersion;
                panel.Controls.Remove(pivotTable);
                return new DxPivotTable();
            }
            catch (Exception error)
            {
                throw new Exception("Doesn't have an OWC library installed", error);
            }
        }

        /// <summary>
        /// Accepts only version 11 and throws for any other number without creating a control.
        /// Version 11 follows the same probe as the parameterless overload, with a failure message
        /// naming version 11.
        /// </summary>
        public static DxAPivotTable GetPivotTable(int aVersion)
        {
            DxAPivotTable pTable;


            switch (aVersion)
            {
                case 11:
                    try
                    {
                        AxOWC11.AxPivotTable pivotTable = null;
                        pivotTable = new AxOWC11.AxPivotTable();
                        pivotTable.BeginInit();
                        Panel panel = new Panel();
                        panel.Controls.Add(pivotTable);
                        pivotTable.EndInit();
                        int major = pivotTable.MajorVersion;
                        panel.Controls.Remove(pivotTable);
                        pTable = new DxPivotTable();
                    }
                    catch (Exception error)
                    {
                        throw new Exception("OWC version 11 not installed", error);
                    }
                    break;

                default:
                    throw new Exception("OWC version " + aVersion + " not supported");
            }
            return pTable;
        }

        /// <summary>
        /// Because this is not marked override, it hides Control.BringToFront. Calls made through a
        /// Control-typed reference bypass it and any subclass override.
        /// </summary>
        public virtual void BringToFront()
        {

        }

        public virtual DataSourceTypeEnum DataSourceType
        {
            get
            {
                return DataSourceTypeEnum.Unknown;
            }
        }

        public abstract object GetOcx();

        public abstract void Zoom(int percentage);

        public abstract void CloseConnection();

        public abstract void CheckStatus();

        public abstract void printPivot(bool aLandscape, bool aViewPreview, string aCreationDate);

        public abstract void ClickEventEnable(bool aEnable);

        public abstract void Select();

        public abstract void BeginInit();
        public abstract void Initialize();
        public abstract void EndInit();
        //
        // Propiedades
        //
        #region Propiedades
        public abstract ADODB.Connection Connection { get; }
        public abstract int Version { get; }
        public abstract object DataSource { get; set; }
        public abstract string XMLData { get; set; }
        public abstract string ConnectionString { get; set; }
        public abstract string Title { get; set; }
        public abstract string CommandText { get; set; }
        public abstract string DataMember { get; set; }
        /// <summary>
        /// This is the one abstract member with no counterpart in the chart base class.
        /// </summary>
        public abstract bool AutoFit { get; set; }

        protected abstract void ProcessTotalTimerTick(object sender, EventArgs args);
        protected abstract void ReformatTotals();
        #endregion
    }
}
