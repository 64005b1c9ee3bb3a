/*
 * Provides the abstract base for a pivot chart hosted in a WinForms user control, along with
 * static factories that probe for the OWC 11 ChartSpace ActiveX control and return a DxPivotChart
 * wrapping it. Subclasses implement the abstract members for printing, image export, zoom,
 * connection handling and data binding. The base keeps the shared state: a cube-loaded event,
 * number-formatting characters, the zoom percentage and a one-second totals timer whose Tick goes
 * to the subclass's ProcessTotalTimerTick. GetVersion caches the detected major version in a
 * static field, so only its first successful call creates a control.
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
    public abstract class DxAPivotChart : System.Windows.Forms.UserControl
    {
        public event CubeLoadedDelegate CubeLoadedEvent;
        /// <summary>
        /// Subclasses call this to raise CubeLoadedEvent. The null check makes it do nothing when
        /// no handler is attached, and handlers run synchronously on the calling thread.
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
        /// This starts false here. CheckStatus in the subclass sets it, and the close path reads it
        /// to decide between disposing the whole control and tearing down only the inner chart.
        /// </summary>
        protected bool loaded = false;
        /// <summary>
        /// Zoom treats this as the current scale, so the first zoom is computed relative to 100
        /// percent.
        /// </summary>
        protected int mCurrentPercentage = 100;

        protected Hashtable factsFormats = new Hashtable();
        protected bool factsFormatLoaded = false;
        protected bool useInternalFormatting = false;
        protected string decimalChar = "";
        protected string groupingChar = "";
        protected string currencyChar = "";

        /// <summary>
        /// A Windows Forms timer ticks on the UI thread. It is created stopped, so
        /// ProcessTotalTimerTick runs only after something enables it.
        /// </summary>
        protected System.Windows.Forms.Timer mTotalsTimer;
        protected object previousColor = null;

        public DxAPivotChart()
        {
            this.mTotalsTimer = new Timer();
            this.mTotalsTimer.Interval = 1000;
            this.mTotalsTimer.Tick += new EventHandler(ProcessTotalTimerTick);
        }

        private static int OWCVersion = 0;
        /// <summary>
        /// Creates a ChartSpace and sites it in a throwaway Panel between BeginInit and EndInit,
        /// then reads and caches MajorVersion. Any failure is rethrown as a plain Exception with
        /// the original as the inner exception. Nothing is cached on failure, so a later call
        /// probes again.
        /// </summary>
        public static int GetVersion()
        {
            if (OWCVersion != 0)
            {
                return OWCVersion;
            }

            AxOWC11.AxChartSpace pivotChart = null;
            try
            {
                pivotChart = new AxOWC11.AxChartSpace();
                pivotChart.BeginInit();
                Panel panel = new Panel();
                panel.Controls.Add(pivotChart);
                pivotChart.EndInit();
                int major = pivotChart.MajorVersion;
                OWCVersion = major;
                return major;
            }
            catch (Exception error)
            {
                throw new Exception("Doesn't have an OWC library installed", error);
            }
        }

        /// <summary>
        /// Runs the same probe without touching the version cache and, on success, wraps the probed
        /// control itself in a DxPivotChart. Failures surface as NotSupportedException, whereas the
        /// other two methods throw a plain Exception.
        /// </summary>
        public static DxAPivotChart GetPivotChart()
        {
            AxOWC11.AxChartSpace pivotChart = null;
            try
            {
                pivotChart = new AxOWC11.AxChartSpace();
                pivotChart.BeginInit();
                Panel panel = new Panel();
                panel.Controls.Add(pivotChart);
                pivotChart.EndInit();
                int major = pivotChart.MajorVersion;
                // Detaches the control from the temporary panel before the DxPivotChart
                // constructor adds it to its own Controls collection.
                panel.Controls.Remove(pivotChart);
                return new DxPivotChart(pivotChart);
            }
            catch (Exception error)
            {
                throw new NotSupportedException("Doesn't have an OWC library installed", error);
            }
        }

        /// <summary>
        /// Only version 11 is accepted; any other number throws before a control is created. For
        /// 11, the probe and the wrapping match the parameterless overload, but failure is reported
        /// as a plain Exception naming version 11.
        /// </summary>
        public static DxAPivotChart GetPivotChart(int aVersion)
        {
            DxAPivotChart pChart;


            switch (aVersion)
            {
                case 11:
                    try
                    {
                        AxOWC11.AxChartSpace pivotChart = null;
                        pivotChart = new AxOWC11.AxChartSpace();
                        pivotChart.BeginInit();
                        Panel panel = new Panel();
                        panel.Controls.Add(pivotChart);
                        pivotChart.EndInit();
                        int major = pivotChart.MajorVersion;
                        panel.Controls.Remove(pivotChart);
                        pChart = new DxPivotChart(pivotChart);
                    }
                    catch (Exception error)
                    {
                        throw new Exception("OWC version 11 not installed", error);
                    }
                    break;

                default:
                    throw new Exception("OWC version " + aVersion + " not supported");
            }
            return pChart;
        }

        /// <summary>
        /// This is declared without override, so it hides Control.BringToFront. A call through a
        /// Control reference reaches the framework method, not this one or a subclass override.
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

        public abstract void PrintPivotChart(bool aLandscape, bool aViewPreview, string aCreationDate);

        public abstract void ExportImagePivotChart(string aDirectorySave, string aNameReport);

        public abstract void CopyImagePivotChart();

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

        protected abstract void ProcessTotalTimerTick(object sender, EventArgs args);
        protected abstract void ReformatTotals();
        #endregion
    }
}
