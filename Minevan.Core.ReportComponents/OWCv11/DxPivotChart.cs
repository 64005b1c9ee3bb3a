/*
 * Implements the chart base class over an OWC 11 ChartSpace ActiveX control held in mPivotChart
 * and added as a child of this user control. Most properties forward straight to that control.
 * Title also applies a fixed font, Dock is applied to both the wrapper and the inner control, and
 * DataSourceType maps OWC source kinds onto the shared enum. Printing, image export and clipboard
 * copy share one sequence: save display settings, switch the thread culture to en-US, hide the
 * toolbar, title and border, render a PNG, then restore them. Printing also pastes that image into
 * a new Excel workbook and opens Excel's print preview or print dialog.
 */
using System;
using ADODB;
using System.Windows.Forms;
using System.Data.SqlTypes;

using Minevan.Core.ReportComponents;
using System.Threading;

using OWC11;
using System.Reflection;
using Excel = Microsoft.Office.Interop.Excel;
using System.Drawing;

using System.Collections.Generic;

namespace Minevan.Core.ReportComponents.OWCv11
{
    public partial class DxPivotChart : DxAPivotChart
    {

        #region Variables
        /// <summary>
        /// This is the wrapped ActiveX control. Every forwarding member dereferences it, so nothing
        /// should call into this wrapper after ProcessCloseConnection has disposed it.
        /// </summary>
        protected AxOWC11.AxChartSpace mPivotChart;

        public override bool UseInternalFormatting
        {
            get
            {
                return this.useInternalFormatting;
            }

            set
            {
                this.useInternalFormatting = value;
            }
        }
        #endregion
        /// <summary>
        /// Creates a fresh ChartSpace with events enabled and adds it as a child, so it is sited
        /// and drawn inside this control.
        /// </summary>
        public DxPivotChart()
        {
            this.mPivotChart = new AxOWC11.AxChartSpace();
            this.mPivotChart.EnableEvents = true;

            this.Controls.Add(this.mPivotChart);
        }

        /// <summary>
        /// The base-class factories use this constructor, passing a control that has already been
        /// probed and detached from its temporary panel.
        /// </summary>
        public DxPivotChart(AxOWC11.AxChartSpace pChart)
        {
            mPivotChart = pChart;
            mPivotChart.EnableEvents = true;

            this.Controls.Add(this.mPivotChart);
        }

        public override object GetOcx()
        {
            return this.mPivotChart.GetOcx();
        }

        /// <summary>
        /// Overrides the base method and forwards to the inner control. That control is this
        /// wrapper's child, so only its z-order among the wrapper's children changes.
        /// </summary>
        public override void BringToFront()
        {
            this.mPivotChart.BringToFront();
        }

        /// <summary>
        /// Pairs with EndInit; both forward to the ActiveX host's ISupportInitialize bracket.
        /// </summary>
        public override void BeginInit()
        {
            this.mPivotChart.BeginInit();
        }
        /// <summary>
        /// Turns on the toolbar, legend and branding, hides the Office logo, and leaves the
        /// property toolbox closed while still letting the user open it.
        /// </summary>
        public override void Initialize()
        {
            this.mPivotChart.DisplayToolbar = true;
            this.mPivotChart.DisplayOfficeLogo = false;

            this.mPivotChart.HasChartSpaceLegend = true;
            this.mPivotChart.DisplayToolbar = true;

            this.mPivotChart.DisplayBranding = true;
            this.mPivotChart.DisplayPropertyToolbox = false;
            this.mPivotChart.AllowPropertyToolbox = true;

        }
        public override void EndInit()
        {
            this.mPivotChart.EndInit();
        }

        //
        // Propiedades
        //

        #region Propiedades

        public override int Version
        {
            // This is fixed at 11 because this class only wraps the OWC11 ChartSpace.
            get
            {
                return 11;
            }
        }

        public override object DataSource
        {
            // The value must be an msdatasrc.DataSource. Any other type throws
            // InvalidCastException, while null passes the cast as a null reference.
            set
            {
                this.mPivotChart.DataSource = (msdatasrc.DataSource)value;

            }
            get
            {
                return this.mPivotChart.DataSource;
            }
        }

        /// <summary>
        /// The setter docks both the wrapper and the inner chart. The getter reports only the inner
        /// chart's value, so the two can differ if the wrapper's Dock is changed through base.
        /// </summary>
        public override System.Windows.Forms.DockStyle Dock
        {
            set
            {
                base.Dock = value;
                this.mPivotChart.Dock = value;
            }
            get
            {
                return this.mPivotChart.Dock;
            }
        }

        public override string XMLData
        {
            get
            {
                return this.mPivotChart.XMLData;
            }
            set
            {
                this.mPivotChart.XMLData = value;
            }
        }
        public override string ConnectionString
        {
            set
            {
                this.mPivotChart.ConnectionString = value;
            }
            get
            {
                return this.mPivotChart.ConnectionString;
            }
        }

        public override string Title
        {
            // Setting a title always switches the chart title on and applies 8-point bold Arial
            // before setting the caption.
            set
            {
                this.mPivotChart.HasChartSpaceTitle = true;
                this.mPivotChart.ChartSpaceTitle.Font.Size = 8;
                this.mPivotChart.ChartSpaceTitle.Font.Bold = true;
                this.mPivotChart.ChartSpaceTitle.Font.Name = "Arial";
                this.mPivotChart.ChartSpaceTitle.Caption = value;
            }
            get
            {
                // Returns an empty string when the chart has no title, instead of reading
                // ChartSpaceTitle.
                if (!this.mPivotChart.HasChartSpaceTitle)
                    return "";
                return this.mPivotChart.ChartSpaceTitle.Caption;
            }
        }

        public override string CommandText
        {
            set
            {
                this.mPivotChart.CommandText = value;
            }
            get
            {
                return this.mPivotChart.CommandText;
            }
        }

        public override string DataMember
        {
            set
            {
                this.mPivotChart.DataMember = value;
            }
            get
            {
                return this.mPivotChart.DataMember;
            }
        }
        #endregion

        //
        // Metodos
        //

        #region Metodos
        private delegate void AddCloseConnectionInvoker();
        /// <summary>
        /// Marshals the teardown onto the thread that owns the control when called from another
        /// thread. Invoke blocks until ProcessCloseConnection finishes there.
        /// </summary>
        public override void CloseConnection()
        {
            if (this.InvokeRequired)
            {
                AddCloseConnectionInvoker aInvoker = new AddCloseConnectionInvoker(ProcessCloseConnection);
                this.Invoke(aInvoker, new object[] { });
            }
            else
            {
                ProcessCloseConnection();
            }
        }
        /// <summary>
        /// If the chart is not marked loaded, the whole wrapper is disposed. Otherwise the wrapper
        /// leaves its parent and the inner chart is removed and disposed, which leaves the wrapper
        /// alive but empty, with loaded set to false.
        /// </summary>
        private void ProcessCloseConnection()
        {
            if (!loaded)
            {
                this.Dispose();
                return;
            }
            this.Parent.Controls.Remove(this);
            this.Controls.Remove(this.mPivotChart);
            this.mPivotChart.Dispose();
            loaded = false;
        }

        /// <summary>
        /// Marks the chart loaded when reading Connection succeeds and unloaded when it throws. The
        /// connection object itself is not kept.
        /// </summary>
        public override void CheckStatus()
        {
            try
            {
                ADODB.Connection lConnection = this.Connection;
                this.loaded = true;
            }
            catch (Exception error)
            {
                this.loaded = false;
            }
            return;
        }

        public override void Zoom(int percentage)
        {
            this.Dock = DockStyle.None;
            // Docking is cleared before the early return, so even a request for the current
            // percentage undocks the chart.
            if (percentage == mCurrentPercentage)
                return;
            int tHeight = this.mPivotChart.Height;
            int tWidth = this.mPivotChart.Width;

            // The size scales by the ratio of the new to the current percentage. For example, at
            // 100 percent with a 400 by 300 chart, Zoom(50) gives 0.5 and resizes it to 200 by
            // 150; a later Zoom(100) gives 2.0 and returns it to 400 by 300.
            double dAuxiliarDelPorcentajeAplicado = ((double)percentage) / ((double)mCurrentPercentage);
            mCurrentPercentage = percentage;

            double dnHeight = (double)tHeight * dAuxiliarDelPorcentajeAplicado;
            double dnWidth = (double)tWidth * dAuxiliarDelPorcentajeAplicado;



            // The cast truncates, so odd sizes lose a pixel: a width of 301 at ratio 0.5 becomes
            // 150.
            this.mPivotChart.Height = (int)dnHeight;
            this.mPivotChart.Width = (int)dnWidth;
        }

        /// <summary>
        /// Re-raises a click as this control's own Click event.
        /// </summary>
        private void ClickEventRaise(object sender, EventArgs e)
        {
            this.OnClick(e);
        }

        public override void PrintPivotChart(bool aLandscape, bool aViewPreview, string aCreationDate)
        {
            // When isEmptyChart reports true, a warning box is shown and nothing is printed.
            if (isEmptyChart())
            {
                MessageBox.Show("El grafico que desea imprimir esta vació,\npor lo que no se imprimirá", "Aviso", MessageBoxButtons.OK);
                return;
            }

            string sDirectorySave = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            Excel.Workbook workbook;
            Excel.Worksheet sheet;
            Excel.Application excel = new Excel.ApplicationClass();
            Excel.PageSetup pageSetup;

            // This is the number of stacked charts in the capture. Each counts as 620 pixels of
            // image height.
            int lChartCount = 1;

            //Preservation of settings
            bool bAuxFieldButtons = this.mPivotChart.DisplayFieldButtons;
            bool bAuxUnifiedScale = this.mPivotChart.HasUnifiedScales;
            string sLegendPosition = this.mPivotChart.ChartSpaceLegend.Position.ToString();
            string sChartLayout = this.mPivotChart.ChartLayout.ToString();


            //Set display parameters
            if (this.mPivotChart.HasMultipleCharts == true)
            {
                // With several charts, the field buttons are hidden, scales are unified, the
                // legend moves to the bottom and charts stack vertically, so the capture prints as
                // one column.
                this.mPivotChart.DisplayFieldButtons = false;

                // Any error from this setting is ignored so the capture continues.
                try
                {
                    this.mPivotChart.HasUnifiedScales = true;
                }
                catch (Exception) { }

                this.mPivotChart.ChartSpaceLegend.Position = ChartLegendPositionEnum.chLegendPositionBottom;
                this.mPivotChart.ChartLayout = ChartChartLayoutEnum.chChartLayoutVertical;

                // The wrap count follows the chart count up to 4. With 3 charts the image is 792
                // by 1860 pixels; with 6 the count is capped at 4 and the image is 792 by 2480.
                lChartCount = this.mPivotChart.Charts.Count;
                this.mPivotChart.ChartWrapCount = lChartCount;

                if (lChartCount > 4)
                {
                    lChartCount = 4;
                    this.mPivotChart.ChartWrapCount = lChartCount;
                }
            }

            if (excel != null)
            {
                //Set English culture (for Excel2007)
                System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                // The thread culture is switched to en-US for the Excel calls. It is restored on
                // both exits below: the capture-failure branch and the finally block.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-Us");

                //Perform Capture
                System.Drawing.Image aImagenCopia;

                string ChartTitle = "";
                bool lHasTitle = false;
                // If reading the caption throws, lHasTitle stays false. The title is then not
                // restored after capture, and the page header gets an empty title.
                try
                {
                    ChartTitle = this.mPivotChart.ChartSpaceTitle.Caption;
                    lHasTitle = true;
                }
                catch (Exception)
                {
                }

                string fileTemporality = sDirectorySave + "\\" + this.GetHashCode() + "-" + this.mPivotChart.GetHashCode() + "";
                try
                {
                    // The toolbar, title and border are hidden only for the capture. They are put
                    // back right after it, or in the catch if rendering fails.
                    this.mPivotChart.DisplayToolbar = false;//Change VisualProperties
                    this.mPivotChart.HasChartSpaceTitle = false;//Change VisualProperties
                    this.mPivotChart.Border.Color = ChartColorIndexEnum.chColorNone;//Change VisualProperties

                    // GetPicture returns the PNG as a byte array, which is decoded into an Image
                    // that is later placed on the clipboard for pasting.
                    System.IO.MemoryStream aImagenCopiaMemoria = new System.IO.MemoryStream((byte[])(this.mPivotChart.GetPicture("png", 792, lChartCount * 620)));
                    aImagenCopia = Image.FromStream(aImagenCopiaMemoria);

                    this.mPivotChart.DisplayToolbar = true;//Change VisualProperties
                    if (lHasTitle == true)//Change VisualProperties
                    {
                        this.mPivotChart.HasChartSpaceTitle = true;//Change VisualProperties
                        this.mPivotChart.ChartSpaceTitle.Caption = ChartTitle;//Change VisualProperties
                    }
                }
                catch (Exception)
                {
                    // On failure, the toolbar and title are turned back on, the user is told, the
                    // culture is restored and Excel is quit before returning without printing.
                    this.mPivotChart.DisplayToolbar = true;//Change VisualProperties
                    this.mPivotChart.HasChartSpaceTitle = true;//Change VisualProperties
                    MessageBox.Show("Se produjo un error al imprimir el grafico\nNo se detendra el proceso", "Error impresión grafico",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                    excel.Quit();
                    return;
                }




                //Change display properties
                if (this.mPivotChart.HasMultipleCharts == true)
                {
                    // Restores field buttons and unified scales from the saved values. The layout
                    // is restored by matching the saved enum name and falls back to automatic,
                    // while the legend goes to the automatic position.
                    lChartCount = 1;
                    this.mPivotChart.DisplayFieldButtons = bAuxFieldButtons;

                    try
                    {
                        this.mPivotChart.HasUnifiedScales = bAuxUnifiedScale;
                    }
                    catch (Exception)
                    {
                    }

                    if (sChartLayout == ChartChartLayoutEnum.chChartLayoutVertical.ToString())
                        this.mPivotChart.ChartLayout = ChartChartLayoutEnum.chChartLayoutVertical;
                    else if (sChartLayout == ChartChartLayoutEnum.chChartLayoutHorizontal.ToString())
                        this.mPivotChart.ChartLayout = ChartChartLayoutEnum.chChartLayoutHorizontal;
                    else
                        this.mPivotChart.ChartLayout = ChartChartLayoutEnum.chChartLayoutAutomatic;

                    this.mPivotChart.ChartSpaceLegend.Position = ChartLegendPositionEnum.chLegendPositionAutomatic;

                }
                // The border is restored here for both single and multiple charts.
                this.mPivotChart.Border.Color = ChartColorIndexEnum.chColorAutomatic;


                // Passing false means the image is not kept on the clipboard after the application
                // exits. The paste below reads it back from the clipboard.
                Clipboard.SetDataObject(aImagenCopia, false);

                try
                {
                    workbook = excel.Workbooks.Add(Missing.Value);
                    sheet = (Excel.Worksheet)workbook.Worksheets[1];

                    // The image is pasted with its top-left corner at cell A1 of the first sheet.
                    Excel.Range ran = sheet.get_Range("A1", Missing.Value);
                    sheet.Paste(ran, false);

                    sheet.UsedRange.Columns.AutoFit();

                    pageSetup = sheet.PageSetup;

                    // Row 1 and column A repeat on every printed page. In the header, &14 and &B
                    // select 14-point bold text. In the footer, &P, &N, &D and &T are Excel codes
                    // for page number, page count, date and time.
                    pageSetup.PrintTitleRows = "$1:$1";
                    pageSetup.PrintTitleColumns = "$A:$A";
                    pageSetup.PrintGridlines = false;
                    pageSetup.CenterHeader = "&14 &B" + ChartTitle;
                    pageSetup.CenterFooter = "&10 Pagina &P de &N. Impreso el: &D &T\n" + "Creado el: " + aCreationDate;

                    // Letter paper is forced only when Excel reports version 11.0; other versions
                    // keep their default size.
                    if (excel.Version.Equals("11.0"))
                        pageSetup.PaperSize = Excel.XlPaperSize.xlPaperLetter;

                    if (aLandscape)
                    {
                        pageSetup.Orientation = Excel.XlPageOrientation.xlLandscape;
                    }
                    else
                    {
                        pageSetup.Orientation = Excel.XlPageOrientation.xlPortrait;
                    }

                    if (aViewPreview)
                    {
                        // Excel is made visible and placed under user control in both branches, so
                        // the user can work in the preview window or print dialog.
                        excel.UserControl = true;
                        excel.Visible = true;
                        sheet.PrintPreview(false);
                    }
                    else
                    {
                        excel.UserControl = true;
                        excel.Visible = true;
                        excel.Dialogs[Excel.XlBuiltInDialog.xlDialogPrint].Show(Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                    }
                }
                catch (Exception)
                {
                    // Any exception in the workbook or print steps lands here and shows this same
                    // message.
                    MessageBox.Show("No se pudo detectar una impresora instalada en su sistema", "Aviso", MessageBoxButtons.OK);
                }
                finally
                {
                    // Excel is hidden and quit with alerts off so no save prompt appears. The
                    // thread culture is then put back.
                    excel.Visible = false;
                    excel.DisplayAlerts = false;
                    excel.Quit();
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;

                    // Dropping the reference and running two collect-and-finalize passes lets the
                    // runtime release the COM wrappers, so the Excel process can exit.
                    excel = null; //Kill
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                    GC.WaitForPendingFinalizers();


                    aImagenCopia.Dispose(); //Kill Image
                    System.IO.File.Delete(fileTemporality + ".png");
                }
            }

        }

        private bool isEmptyChart()
        {
            bool isEmpty = false;

            return isEmpty;
        }

        /// <summary>
        /// Renders the chart straight to a PNG file. The path is a plain concatenation, so
        /// aDirectorySave must end with a separator: C:\out\ and sales give C:\out\sales.png.
        /// </summary>
        public override void ExportImagePivotChart(string aDirectorySave, string aNameReport)
        {
            if (isEmptyChart())
            {
                MessageBox.Show("El grafico que desea imprimir esta vació,\npor lo que no se imprimirá", "Aviso", MessageBoxButtons.OK);
                return;
            }

            // This stays 1 here, so the exported image is always 792 by 620 pixels.
            int lChartCount = 1;

            //Preservation of settings
            bool bAuxFieldButtons = this.mPivotChart.DisplayFieldButtons;
            bool bAuxUnifiedScale = this.mPivotChart.HasUnifiedScales;
            string sLegendPosition = this.mPivotChart.ChartSpaceLegend.Position.ToString();
            string sChartLayout = this.mPivotChart.ChartLayout.ToString();



            //Set English culture (for Excel2007)
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The culture is restored on both exits: after a successful export and in the catch.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-Us");

            //Perform Capture
            string ChartTitle = "Desconocido";
            bool lHasTitle = false;
            try
            {
                ChartTitle = this.mPivotChart.ChartSpaceTitle.Caption;
                lHasTitle = true;
            }
            catch (Exception)
            {
            }

            try
            {
                // ExportPicture writes the file while the toolbar, title and border are hidden. On
                // success only the toolbar and the saved title are put back.
                this.mPivotChart.DisplayToolbar = false;//Change VisualProperties
                this.mPivotChart.HasChartSpaceTitle = false;//Change VisualProperties
                this.mPivotChart.Border.Color = ChartColorIndexEnum.chColorNone;//Change VisualProperties


                //Exportar el png
                mPivotChart.ExportPicture(aDirectorySave + aNameReport + ".png", "png", 792, lChartCount * 620);
                //Fin exportar png

                this.mPivotChart.DisplayToolbar = true;//Change VisualProperties
                if (lHasTitle == true)//Change VisualProperties
                {
                    this.mPivotChart.HasChartSpaceTitle = true;//Change VisualProperties
                    this.mPivotChart.ChartSpaceTitle.Caption = ChartTitle;//Change VisualProperties
                }
            }
            catch (Exception)
            {
                // On failure, the toolbar and title are re-enabled, the user is told and the
                // culture is restored before returning.
                this.mPivotChart.DisplayToolbar = true;//Change VisualProperties
                this.mPivotChart.HasChartSpaceTitle = true;//Change VisualProperties
                MessageBox.Show("Se produjo un error al imprimir el grafico\nNo se detendra el proceso", "Error impresión grafico",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                return;
            }



            System.Threading.Thread.CurrentThread.CurrentCulture = culture;


        }

        /// <summary>
        /// Renders the same 792 by 620 PNG as the export, but keeps it in memory and puts it on the
        /// clipboard instead of writing a file.
        /// </summary>
        public override void CopyImagePivotChart()
        {
            if (isEmptyChart())
            {
                MessageBox.Show("El grafico que desea imprimir esta vació,\npor lo que no se imprimirá", "Aviso", MessageBoxButtons.OK);
                return;
            }

            int lChartCount = 1;

            //Preservation of settings
            bool bAuxFieldButtons = this.mPivotChart.DisplayFieldButtons;
            bool bAuxUnifiedScale = this.mPivotChart.HasUnifiedScales;
            string sLegendPosition = this.mPivotChart.ChartSpaceLegend.Position.ToString();
            string sChartLayout = this.mPivotChart.ChartLayout.ToString();



            //Set English culture (for Excel2007)
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-Us");

            //Perform Capture
            System.Drawing.Image aImagenCopia;

            string ChartTitle = "Desconocido";
            bool lHasTitle = false;
            try
            {
                ChartTitle = this.mPivotChart.ChartSpaceTitle.Caption;
                lHasTitle = true;
            }
            catch (Exception)
            {
            }

            try
            {
                this.mPivotChart.DisplayToolbar = false;//Change VisualProperties
                this.mPivotChart.HasChartSpaceTitle = false;//Change VisualProperties
                this.mPivotChart.Border.Color = ChartColorIndexEnum.chColorNone;//Change VisualProperties

                System.IO.MemoryStream aImagenCopiaMemoria = new System.IO.MemoryStream((byte[])(this.mPivotChart.GetPicture("png", 792, lChartCount * 620)));
                aImagenCopia = Image.FromStream(aImagenCopiaMemoria);

                this.mPivotChart.DisplayToolbar = true;//Change VisualProperties
                if (lHasTitle == true)//Change VisualProperties
                {
                    this.mPivotChart.HasChartSpaceTitle = true;//Change VisualProperties
                    this.mPivotChart.ChartSpaceTitle.Caption = ChartTitle;//Change VisualProperties
                }
            }
            catch (Exception)
            {
                this.mPivotChart.DisplayToolbar = true;//Change VisualProperties
                this.mPivotChart.HasChartSpaceTitle = true;//Change VisualProperties
                MessageBox.Show("Se produjo un error al imprimir el grafico\nNo se detendra el proceso", "Error impresión grafico",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                return;
            }



            // Passing true keeps the image on the clipboard after the application exits.
            Clipboard.SetDataObject(aImagenCopia, true);

            // The border is restored only after the clipboard copy succeeds; the failure branch
            // returns before this point.
            this.mPivotChart.Border.Color = ChartColorIndexEnum.chColorAutomatic;

            System.Threading.Thread.CurrentThread.CurrentCulture = culture;

        }

        /// <summary>
        /// Raises this control's Click event with empty event arguments.
        /// </summary>
        private void ToolBarClickRaise()
        {
            this.OnClick(new EventArgs());
        }

        /// <summary>
        /// Overrides the base's abstract Select, which hides Control.Select, and moves focus to the
        /// inner chart.
        /// </summary>
        public override void Select()
        {
            this.mPivotChart.Select();
        }

        /// <summary>
        /// Events on the inner chart are switched off before disposal. Errors are ignored so that
        /// base disposal always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                this.mPivotChart.EnableEvents = false;
            }
            catch (System.Exception)
            {
            }

            base.Dispose(disposing);
        }

        public override DataSourceTypeEnum DataSourceType
        {
            get
            {
                // Pivot cube and pivot table sources both map to PivotTable. Any kind not listed
                // maps to Unknown.
                switch (this.mPivotChart.DataSourceType)
                {
                    case ChartDataSourceTypeEnum.chDataSourceMultidimensional:
                        return DataSourceTypeEnum.Multidimensional;
                    case ChartDataSourceTypeEnum.chDataSourcePivotCube:
                    case ChartDataSourceTypeEnum.chDataSourcePivotTable:
                        return DataSourceTypeEnum.PivotTable;
                    case ChartDataSourceTypeEnum.chDataSourceRelational:
                        return DataSourceTypeEnum.Relational;
                    default:
                        return DataSourceTypeEnum.Unknown;

                }
            }
        }
        #endregion
    }
}
