using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using AxOWC11;
using Excel = Microsoft.Office.Interop.Excel;
using System.Reflection;
using OWC11;


namespace Minevan.Core.ReportComponents.OWCv11{
	/// <summary>
	/// Provides an encapsulated version of the Microsoft PivotTable,
	/// that simplifies some complex issues.
	/// </summary>
	public class DxPivotTable: DxAPivotTable{
		#region Delegates
		//This delegate is used to handle the connection closing in the same thread
		// that created the component.
		private delegate void AddCloseConnectionInvoker();
		#endregion
		
		#region Variables
		//Pivot Table Component
		protected AxPivotTable mPivotTable;
		//Record the current percentage of zoom
		protected int mPercentage;
		#endregion
		
		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxPivotTable(){			
			mPivotTable = new AxPivotTable();
			// 100 means no zoom saved; printPivot re-applies the zoom only when this differs from
			// 100.
			mPercentage = 100;
			base.Controls.Add(mPivotTable);
			// Kept behind the other child controls until BringToFront is called, as EndInit
			// expects.
			mPivotTable.SendToBack();
		}
		
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxPivotTable(AxPivotTable pTable){
			mPivotTable = pTable;
			mPercentage = 100;
			base.Controls.Add(mPivotTable);

		}
		#endregion
		
		#region Public Properties
		/// <summary>
		/// Returns the OCX of the componmentn.
		/// </summary>
		public override object GetOcx(){
			return mPivotTable.GetOcx();
		}
		
		public override void BringToFront(){
			mPivotTable.BringToFront();
		}
		
		public  override void BeginInit(){
			mPivotTable.BeginInit();
		}
		
		public override void Initialize()
		{	
			mPivotTable.DisplayToolbar=true;
			mPivotTable.DisplayOfficeLogo = false;
			mPivotTable.DisplayToolbar=true;
			mPivotTable.DisplayBranding=true;
			mPivotTable.DisplayPropertyToolbox = false;
			mPivotTable.AllowPropertyToolbox = true;
			mPivotTable.AllowDetails = true;
			mPivotTable.AllowDrop = true;
			mPivotTable.AllowCustomOrdering = true;
			// The title bar stays hidden until Title is set, whose setter shows it again.
			mPivotTable.ActiveView.TitleBar.Visible = false;
		}
		
		/// <summary>
		/// No es lo mismo que en access 2000, aqui no se pone la propiedad visible a true, se hace por medio
		/// del método BringToFront().
		/// </summary> 
		public override void EndInit() 
		{
			try			
			{
				// An ArgumentException from the control's EndInit is ignored so initialisation
				// carries on.
				mPivotTable.EndInit();
			}
			catch(ArgumentException)
			{
			}
		}

		/// <summary>
		///Returns the connection used by the pivot component.
		/// </summary>
		public override ADODB.Connection Connection{
			get{
				return mPivotTable.Connection;
			}
		}

		/// <summary>
		/// Return the version of the multidimensional component in use.
		/// </summary>
		public override int Version{
			get{
				// Fixed at 11, the version of the OWC11 control wrapped here.
				return 11;
			}
		}
		
		/// <summary>
		/// Provides access over the DataSource of the pivot table component.
		/// </summary>
		public override object DataSource
		{
			get
			{
				return mPivotTable.DataSource;
			}
			set
			{
				// Anything that does not implement msdatasrc.DataSource throws
				// InvalidCastException here.
				mPivotTable.DataSource = (msdatasrc.DataSource)value;
			}
		}
		
		/// <summary>
		/// Provides Dock property access for the pivot table component.
		/// </summary>
		public override DockStyle Dock
		{
			get
			{
				return mPivotTable.Dock;
			}
			set
			{
				// The wrapper and the inner control are docked alike, so the pivot fills the
				// wrapper.
				base.Dock = value;
				mPivotTable.Dock = value;
			}
		}

		/// <summary>
		/// Gets or sets de XML definition of the pivot table component.
		/// </summary>
		public override string XMLData
		{
			get
			{
				return mPivotTable.XMLData;
			}
			set
			{
				mPivotTable.XMLData = value;
				// CubeLoaded is raised only when a cube name is already set; the DataMember setter
				// always raises it.
				if(this.DataMember != null && this.DataMember.Length > 0)
				{
					//Trigger the CubeLoaded event;
					TriggerCubeLoadedEvent();
				}
			}
		}

		/// <summary>
		/// Provides access to the ConnectionString property of the pivot control.		
		/// </summary>
		public override string ConnectionString{
			get{
				return mPivotTable.ConnectionString;
			}
			set{
				mPivotTable.ConnectionString = value;
			}
		}

		/// <summary>
		/// Gets or sets the title of the pivot table component.
		/// </summary>
		public override String Title{
			get{
				// A hidden title bar reads as "", even if its caption still holds text.
				if(!mPivotTable.ActiveView.TitleBar.Visible){
					return "";
				}
				else{
					return mPivotTable.ActiveView.TitleBar.Caption;
				}
			}
			set{
				// Setting a title also fixes its font to Arial 8 bold and makes the bar visible.
				mPivotTable.ActiveView.TitleBar.Font.Size = 8;
				mPivotTable.ActiveView.TitleBar.Font.Bold = true;
				mPivotTable.ActiveView.TitleBar.Font.Name = "Arial";
				mPivotTable.ActiveView.TitleBar.Caption = value;
				mPivotTable.ActiveView.TitleBar.Visible = true;
			}
		}

		/// <summary>
		///Gets or sets de current MDX querie.
		/// </summary>
		public override string CommandText{
			get{
				return mPivotTable.CommandText;
			}
			set{
				mPivotTable.CommandText = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the multidimensional cube containing the data.
		/// </summary>
		public override string DataMember{
			get{
				return mPivotTable.DataMember;
			}
			set{
				mPivotTable.DataMember = value;
				this.TriggerCubeLoadedEvent();
			}
		}
		public override bool AutoFit
		{
			get
			{
				return mPivotTable.AutoFit;
			}
			set
			{
				mPivotTable.AutoFit = value;
			}
		}

		/// <summary>
		/// Gives access to the inner pivot table control.
		/// </summary>
		public AxPivotTable PivotTable{
			get{
				return mPivotTable;
			}
		}

		public override bool UseInternalFormatting {
			get {
				return useInternalFormatting;
			}
			set {
				useInternalFormatting = value;
			}
		}

		#endregion

		#region DataEvents
		/// <summary>
		/// On a recalc the totals are reformatted at once if the data is reachable; if reading
		/// ActiveData throws, the timer retries later. Sort changes are ignored, and any other
		/// exception is swallowed.
		/// </summary>
		private void DataChangeEvent(object sender, AxOWC11.IPivotControlEvents_DataChangeEvent e)
		{
			bool connOk = true;
			try {
				switch (e.reason) {
					case (OWC11.PivotDataReasonEnum.plDataReasonRecalc):
						//Try to access the PivotTable
						try {
							if (mPivotTable.ActiveData == null) {
								connOk = false;
							}
						}
						catch (Exception) {
							connOk = false;
							//Start a delayed timer
							//Some time will be needed to access the PivotTable properties again
							mTotalsTimer.Enabled = true;
						}
						if (connOk) {
							ReformatTotals();
						}
						break;
					case (OWC11.PivotDataReasonEnum.plDataReasonSort):
						break;
				}
			}
			catch (Exception) {
			}
		}
		#endregion

		#region Private and Protected Methods

		#endregion

		#region Public Methods
		/// <summary>
		/// Close the connection of the pivot table component.
		/// </summary>
		public override void CloseConnection(){
			// The close must run on the thread that created the control; Invoke waits until it has
			// finished there.
			if (this.InvokeRequired) {
				AddCloseConnectionInvoker lInvoker = new AddCloseConnectionInvoker(ProcessCloseConnection);
				Object[] args = new object[] {};
				this.Invoke(lInvoker,args);
			}
			else {
				ProcessCloseConnection();
			}
		}

		private void ProcessCloseConnection() {
			//Remove from the control collection and dispose
			//the object
			try{
				// A control that CheckStatus never found loaded is disposed whole; a loaded one is
				// detached from its parent, its pivot disposed, and loaded cleared. Failures are
				// only traced.
				if(!loaded)
				{
					base.Dispose();
				}
				else
				{
					Parent.Controls.Remove(this);
					Controls.Remove(mPivotTable);
					mPivotTable.Dispose();
					loaded=false;
				}
			}
			catch(Exception exc){
				System.Diagnostics.Trace.WriteLine("No se pudo cerrar la fuente de datos"+exc.Message + " " + exc.GetType().ToString());

			}
		}
		
		/// <summary>
		/// This method will be used to be sure that the component is loaded
		/// before trying to remove some component from it's parents control, not
		/// necesarily for pivot tables until the "dispose" method is created.
		/// </summary> 
		public override void CheckStatus()
		{
			//return if the component has been loaded or not
			try 
			{
				// Reading Connection is the probe: it throws while the control is not ready, which
				// marks it not loaded.
				object connection = Connection;
				loaded = true;
			}
			catch(Exception)
			{
				loaded = false;
			}
		}
		
		/// <summary>
		/// This method will permit the zooming of the component, not available for Access versions
		/// greater than 97.
		///</summary>
		public override void Zoom(int percentage)
		{
			//Always save the asked percentage
			if (percentage != 100) {
				// 100 is never saved, so mPercentage keeps the last non-100 zoom for printPivot to
				// restore.
				mPercentage = percentage;
			}

			//Check the maquetation of the component
			int stepAsked = percentage/10;
			// Zoom works in steps of 10 by integer division: asking for 115 when at 110 gives step
			// 11 both times and changes nothing.
			int lCurrentStep=mCurrentPercentage/10;
			if(stepAsked == lCurrentStep)return;

			//Change the percentage to a source step. Ex. from 115% to 110%
			percentage = stepAsked*10;
			

			// The new size is scaled from the current font size, so rounding builds up: 9 at 100%
			// becomes 10 at 110% (9.9) and 9 again at 100% (9.09).
			int lCurrentSize=mPivotTable.ActiveView.FieldLabelFont.Size;
			//Increment / decrement percentage
			double lScale=((double)percentage)/(double)mCurrentPercentage;
			//set actual percentage
			mCurrentPercentage = percentage;

			//get the new right value for the zoom
			int new_size = (int)Math.Round(lCurrentSize*lScale);

			//Apply the zoom to the different components of the asked component
			mPivotTable.ActiveView.FieldLabelFont.Size = new_size;
			mPivotTable.ActiveView.TotalFont.Size = new_size;
			mPivotTable.ActiveView.HeaderFont.Size = new_size;
			mPivotTable.ActiveView.PropertyCaptionFont.Size = new_size;
			mPivotTable.ActiveView.PropertyValueFont.Size = new_size;
			
			//Apply the new zoom to the fields of each field set
			PivotFieldSets tempPivotFieldSet = mPivotTable.ActiveView.ColumnAxis.FieldSets;
			tempPivotFieldSet = mPivotTable.ActiveView.FieldSets;
			// Every field of every field set in the view gets the new size, whether or not it sits
			// on an axis.
			if(tempPivotFieldSet.Count > 0)
			{
				for(int lSetIndex=0; lSetIndex < tempPivotFieldSet.Count; lSetIndex++)
				{
					PivotFieldSet lFieldSet = tempPivotFieldSet[lSetIndex];
					for(int lFieldIndex=0; lFieldIndex < lFieldSet.Fields.Count ;lFieldIndex++)
					{
						PivotField lField = lFieldSet.Fields[lFieldIndex];
						lField.DetailFont.Size = new_size;
						lField.SubtotalFont.Size = new_size;
						lField.SubtotalLabelFont.Size = new_size;
						lField.GroupedFont.Size = new_size;
					}
				}
			}
		}
		
		/// <summary>
		/// This is a recursive method to apply zooming to each member of a pivottable
		/// </summary>
		private void ZoomMember(PivotMember PMember, int newSize)
		{
			// Members without a field only pass the size on to their children.
			if(PMember.Field != null)
			{
				PMember.Field.DetailFont.Size = newSize;
				PMember.Field.GroupedFont.Size = newSize;
				PMember.Field.SubtotalFont.Size = newSize;
				PMember.Field.SubtotalLabelFont.Size = newSize;
			}

			foreach(PivotMember tempPMember in PMember.ChildMembers)
				ZoomMember(tempPMember, newSize);
		}

		private void ClickEventRaise(object sender, System.EventArgs e) 
		{
			this.OnClick(e);						
		}

		private void ToolBarClickRaise()
		{
			this.OnClick(new EventArgs());
		}

		/// <summary>
		/// Passes (or stops passing) the pivot table's clicks on as this control's Click.
		/// </summary>
		public override void ClickEventEnable(bool aEnable){
			// Same unsubscribe-then-subscribe rule as the chart, keeping at most one handler.
			mPivotTable.ClickEvent -= new EventHandler(ClickEventRaise);
			if(aEnable)
				mPivotTable.ClickEvent += new EventHandler(ClickEventRaise);
		}
		
		/// <summary>
		/// Convert the entire number format of a pivot axis in standar format
		/// </summary>
		public void ConvertNumberFormatStandard()
		{
			// Only active totals are changed, but every field of every field set gets "Standard".
			PivotTotals tempPivotTotal = mPivotTable.ActiveView.Totals;
			//Apply the change to pivotTotals
			foreach(PivotTotal tempTotal in tempPivotTotal)
				if(tempTotal.IsActive)
					tempTotal.NumberFormat = "Standard";

			//Apply the change to the pivotField
			PivotFieldSets tempPivotFieldSet = mPivotTable.ActiveView.FieldSets;
			PivotFieldSet temppFieldSet;
			if(tempPivotFieldSet.Count > 0)
			{
				for(int i=0; i<tempPivotFieldSet.Count; i++)
				{
					temppFieldSet = tempPivotFieldSet[i];
					for(int l=0; l < temppFieldSet.Fields.Count; l++)
						temppFieldSet.Fields[l].NumberFormat="Standard";
				}
			}	
		}
		
		/// <summary>
		/// Prints the current pivot table using Excel
		/// </summary>
		/// <param name="aLandscape">Print orientation (true: landscape)</param>
		/// <param name="aViewPreview">View the print preview</param>
		/// <param name="aCreationDate">Creation date shown in the footer</param>
		public override void printPivot(bool aLandscape, bool aViewPreview, string aCreationDate)
		{
			// The emptiness check comes first, so an empty table never starts Excel.
			if(isEmptyPivotTable())
			{
				MessageBox.Show("La tabla que desea imprimir esta vacía,\npor lo que no se imprimirá", "Aviso", MessageBoxButtons.OK);
				return;
			}
			if (mPercentage != 100) {
				// Going back to 100 and again to the saved zoom re-sets every font, including
				// those of fields added since the zoom was last applied.
				Zoom(100);
				Zoom(mPercentage);
			}
			Excel.Workbook ExcelWorkBook;
			Excel.Worksheet ExcelWorkSheet;
			//Copy the pivottable
			Excel.Application ExcelApp = new Excel.ApplicationClass();

			if(ExcelApp != null)
			{
				// The active view goes to the clipboard and is pasted at A1 of a new workbook
				// below.
				mPivotTable.Copy(mPivotTable.ActiveView);
				Excel.PageSetup pageSetup;
				//Asignamos el CurrentCulture del hilo del sistema a un tipo distinto, y al termino
				//de la impresion lo reasignamos al tipo de sistema.
				CultureInfo appCultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture; 
				// Excel automation calls can fail when the thread culture does not match Excel's
				// language, so en-US is used throughout; the finally block restores the original.
				System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-Us");
				try
				{
					ExcelWorkBook = ExcelApp.Workbooks.Add(Missing.Value);
					ExcelWorkSheet = (Excel.Worksheet)ExcelWorkBook.Worksheets[1];
					Excel.Range _Range= ExcelWorkSheet.get_Range("A1", Missing.Value);
					ExcelWorkSheet.Paste(_Range,false);
					ExcelWorkSheet.UsedRange.Columns.AutoFit();
					pageSetup = ExcelWorkSheet.PageSetup;
					if(pageSetup == null)
					{
						MessageBox.Show("No se pudo detectar una impresora instalada en su sistema", "Aviso", MessageBoxButtons.OK);
						// This return still passes through finally, so Excel is quit and the
						// culture restored.
						return;
					}
				
					int nRows = CountRow();
					if(nRows > 0)
					{
						// Example: 2 included column fields give CountRow 3, so rows "$1:$3"
						// repeat on every page.
						pageSetup.PrintTitleRows = "$1:$" + nRows.ToString();
					}
				
					int nColumns;
					if(CountColumn() > 0)
					{
						//se resta uno mas, porque siempre va a existir una columna auxiliar a la izquierda al importar el reporte a excel
						nColumns = CountColumn() - 1;
						// 65 is 'A': CountColumn 3 gives nColumns 2 and "$A:$C". A single letter
						// reaches only column Z (nColumns 25).
						pageSetup.PrintTitleColumns = "$A:$" + (char)(65 + nColumns);
					}

			
					pageSetup.PrintGridlines = true;
					// Excel header codes: &14 is the font size, &B bold; in the footer, &P page,
					// &N page count, &D date, &T time.
					pageSetup.CenterHeader = "&14 &B" + mPivotTable.ActiveView.TitleBar.Caption;
					pageSetup.CenterFooter = "&10 Pagina &P de &N. Impreso el: &D &T\nCreado el: " + aCreationDate;	
					//Si es una impresión desde office 2003, se cambia el tamaño de papel al tamaño estandar "Carta"
					if (ExcelApp.Version.Equals("11.0"))
					{
				
						pageSetup.PaperSize = Excel.XlPaperSize.xlPaperLetter;
					}
					if(aLandscape)
					{
						pageSetup.Orientation = Excel.XlPageOrientation.xlLandscape;
					}
					else
					{
						pageSetup.Orientation = Excel.XlPageOrientation.xlPortrait;
					}
					
					if(aViewPreview)
					{
						// Excel is handed to the user, so its preview or print dialog stays open.
						ExcelApp.UserControl = true;
						ExcelApp.Visible = true;
						ExcelWorkSheet.PrintPreview(true);
					}
					else
					{
						ExcelApp.UserControl = true;
						ExcelApp.Visible = true;
						ExcelApp.Dialogs[Excel.XlBuiltInDialog.xlDialogPrint].Show(Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
					}
					//Se pone en mensaje en el catch, en caso de que el diálogo del applicacion para imprimir se cierre
					//entonces, le mandamos el mensaje que indique que no se pudo detectar la impresora.
				}
				catch(Exception)
				{
					// Any failure, including closing the print dialog, is reported as no printer
					// being found.
					MessageBox.Show("No se pudo detectar una impresora,\ninstalada en su sistema por lo que no se imprimirá el reporte seleccionado", "Aviso", MessageBoxButtons.OK);
				}
				finally
				{
					// Excel is always quit. The double collect releases the COM wrappers so the
					// Excel process can end.
					ExcelApp.Visible = false;
					ExcelApp.DisplayAlerts = false;
					ExcelApp.Quit();
					System.Threading.Thread.CurrentThread.CurrentCulture = appCultureInfo;
					ExcelApp = null;
					GC.Collect();
					GC.WaitForPendingFinalizers(); 
					GC.Collect();
					GC.WaitForPendingFinalizers(); 
				}
			}

		}

		/// <summary>
		/// Función para contar las filas que ocupan cada uno de los campos 
		/// en el eje de la tabla dinamica
		/// </summary>
		/// <returns>retorna el número de filas que ocupan los campos del eje</returns>
		private int CountRow()
		{
			// Each included field on the column axis takes one header row; with none, one row is
			// still counted, and one more is added at the end.
			int nRow=0;
			PivotFieldSets tempPivotFieldSet = mPivotTable.ActiveView.ColumnAxis.FieldSets;
			foreach(PivotFieldSet tempFieldSet in tempPivotFieldSet)
				foreach(PivotField tempPivotField in tempFieldSet.Fields)
					if(tempPivotField.IsIncluded)
						nRow ++;
			if(nRow==0)
			{
				if(mPivotTable.ActiveView.ColumnAxis.Label.Visible)
					nRow++;
				else
					nRow++;
			}
			nRow++;
			return nRow;

		}

		/// <summary>
		/// Función para contar las columnas que ocupan cada uno de los campos 
		/// en el eje de la tabla dinamica
		/// </summary>
		/// <returns>retorna el número de columnas que ocupan los campos del eje</returns>
		private int CountColumn()
		{
			int nColumn = 0;
			PivotFieldSets tempPivotFieldSet = mPivotTable.ActiveView.RowAxis.FieldSets;
			foreach(PivotFieldSet tempFieldSet in tempPivotFieldSet)
				foreach(PivotField tempPivotField in tempFieldSet.Fields)
					if(tempPivotField.IsIncluded)
						nColumn ++;
			// A visible empty row axis still takes one column.
			if(nColumn==0 && mPivotTable.ActiveView.RowAxis.Label.Visible)
				nColumn=1;
			return nColumn;

		}

		/// <summary>
		/// Devuelve verdadero si en la tabla dinámica ninguno de los campos tiene resultado que mostrar en una impresión (caso de los campos "tipo de edificio" o "tipo de comparación" en las tablas cruzadas por condiciones del área de comparables)
		/// </summary>
		/// <returns></returns>
		public bool isEmptyPivotTable()
		{
			bool ret=true;
			// Empty only when both row and column members are empty; reading ActiveData can throw
			// if the data is not ready.
			PivotRowMembers tempPivotRows = mPivotTable.ActiveData.RowMembers;
			PivotColumnMembers tempPivotColumns = mPivotTable.ActiveData.ColumnMembers;
			//verificamos que ningún campo tenga resultado
			if(tempPivotRows.Count==0 && tempPivotColumns.Count==0)
			{
				ret=true;
			}
			//la tabla no está vacía
			else
			{
				ret = false;
			}
			return ret;
		}


		/// <summary>
		/// Force the activexComponent to get the focus
		/// </summary>
		public override void Select(){
			mPivotTable.Select();
		}
		#endregion

		#region TotalTimerProcess
		
		protected override void ProcessTotalTimerTick(object sender, EventArgs args) {
			bool connOk = true;
			//Try to access the PivotTable
			try {
				if (mPivotTable.ActiveData == null) {
					connOk = false;
				}
			}
			catch (Exception) {
				// Returning with the timer still enabled makes it retry on the next tick while the
				// data cannot be read.
				connOk = false;
				return;
			}
			if (!connOk) {
				//Remove the timer
				mTotalsTimer.Enabled = false;
				return;
			}
			ReformatTotals();
			//Remove the timer
			mTotalsTimer.Enabled = false;
		}

		protected override void ReformatTotals() {
			// Formats are applied only while internal formatting is on.
			if (!UseInternalFormatting) return;
			//Apply the format to the counter fields
			foreach (PivotTotal pTotal in mPivotTable.ActiveView.Totals) {
				if (factsFormats.ContainsKey(pTotal.UniqueName)) {
					String aFormat = (string) factsFormats[pTotal.UniqueName];
					// Only single-section formats are applied, prefixed with [Black]: "#,##0"
					// becomes "[Black]#,##0". Formats with ';' leave the total unchanged.
					if (aFormat.IndexOf(";") < 0) {
						pTotal.NumberFormat = "[Black]" + (string) factsFormats[pTotal.UniqueName];
					}
				}
			}
		}
		#endregion

		public override DataSourceTypeEnum DataSourceType {
			get {
				// Any provider other than OLAP or relational maps to Unknown.
				switch (mPivotTable.ProviderType) {
					case ProviderType.plProviderTypeOLAP:
						return DataSourceTypeEnum.Multidimensional;
					case ProviderType.plProviderTypeRelational:
						return DataSourceTypeEnum.Relational;
					case ProviderType.plProviderTypeUnknown:
					default:
						return DataSourceTypeEnum.Unknown;
				}

			}
		}
	}
}
