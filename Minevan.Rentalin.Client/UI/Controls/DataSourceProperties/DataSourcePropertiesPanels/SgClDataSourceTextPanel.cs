/*
 * Collects the settings for a delimited text-file data source and exposes them through the
 * ISgClDataSourceParameters getters, which build a Jet OLE DB text connection string from the
 * chosen file's folder. The constructor lays out the controls, fills the delimiter choices and
 * then restores values from the model: DbName plus DbCatalog give the file path, and DbUserName
 * packs the delimiter type, the delimiter and the header flag. ExtraCheckSqlQuery lets the consult
 * tab page reject queries that do not name the chosen file. Once a consult page is attached
 * through ConsultTabPage, edits to the file path or delimiter notify it so it can clear its
 * preview.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Crownwood.Magic.Controls;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls.DataSourceWizard.DataSourceWizardPanels;
using Minevan.Rentalin.Client.UI.Forms;
using ADODB;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceProperties.DataSourcePropertiesPanels
{	
	/// <summary>
	/// Summary description for SgClDataSourceTextPanel.
	/// </summary>
	public class SgClDataSourceTextPanel : DxPanel, ISgClDataSourceParameters
	{
		/// <summary>
		/// Taken from the container form in InitControl; CsDataMember searches its pages for the
		/// consult tab page.
		/// </summary>
		protected DxIDETabControl mParentTabControl = null;
		protected SgDataSourceModel mDataSourceModel = null;
		
		protected DxLabel mFileLabel = null;
		protected DxTextBox mFileTextBox = null;
		protected DxButton mFileButton = null;
		protected DxLabel mDelimiterTypeLabel = null;
		protected DxComboBox mDelimiterTypeComboBox = null;
		protected DxLabel mDelimiterLabel = null;
		protected DxTextBox mDelimiterTextBox = null;
		protected DxLabel mHasHeaderLabel = null;
		protected DxCheckBox mHasHeaderCheckBox = null;
    
		/// <summary>
		/// Stays null until the ConsultTabPage setter runs, so text changes made during
		/// construction notify nobody.
		/// </summary>
		protected SgClDataSourceConsultTabPage mConsultTabPage = null;
		                                                  
		public SgClDataSourceTextPanel(DxForm aContainerForm, SgDataSourceModel aModel) : base(aContainerForm)
		{						
			mDataSourceModel = aModel;
			
			InitControl();		
		}
		
		private void InitControl() 
		{
			// The container form must be an SgClPropertiesForm, or this cast throws
			// InvalidCastException.
			mParentTabControl = ((SgClPropertiesForm)base.ContainerForm).TabControl;
      
      		//Archivo de texto
			mFileLabel = new DxLabel(mContainerForm);
			mFileLabel.Text = "Archivo de texto:";
			mFileLabel.Left = 8;
			mFileLabel.Top = 18;
			mFileLabel.Width = 80;
			mFileLabel.Height += 2;

			Controls.Add(mFileLabel);

			mFileTextBox = new DxTextBox(mContainerForm);
			mFileTextBox.Top = mFileLabel.Top;
			mFileTextBox.Text = "";
			mFileTextBox.Left = 128;
			mFileTextBox.Width = 250;
			// Disabled so the path changes only through the Buscar dialog, which keeps it a full
			// path that DbName and DbCatalog can split.
			mFileTextBox.Enabled = false;
			mFileTextBox.Multiline = false;
			mFileTextBox.AllowCertainChars = false;
			mFileTextBox.RemoveValidationChars('\\');
			// Rebuilds the full path from the folder and file name that DbName and DbCatalog
			// stored, e.g. C:\data\ plus a.txt.
			mFileTextBox.Text = mDataSourceModel.DbName + mDataSourceModel.DbCatalog;
			mFileTextBox.TextChanged +=new EventHandler(ChanceText);

			Controls.Add(mFileTextBox);

			mFileButton = new DxButton(mContainerForm);
			mFileButton.Text = "Buscar";
			mFileButton.Top = mFileLabel.Top + mFileLabel.Height + 5;
			mFileButton.Left = mFileTextBox.Left + mFileTextBox.Width - mFileButton.Width;
			mFileButton.Click +=new EventHandler(ProccessSearchFile);

			Controls.Add(mFileButton);
			//-----------------------------------------------

			//Tipo de delimitador
			mDelimiterTypeLabel = new DxLabel(mContainerForm);
			mDelimiterTypeLabel.Text = "Tipo de delimitador:";
			mDelimiterTypeLabel.Left = 8;
			mDelimiterTypeLabel.Top = mFileButton.Top + mFileButton.Height + 15;
			mDelimiterTypeLabel.Width = 100;
			mDelimiterTypeLabel.Height += 10;

			Controls.Add(mDelimiterTypeLabel);

			mDelimiterTypeComboBox = new DxComboBox(mContainerForm);
			mDelimiterTypeComboBox.Left = 128;
			mDelimiterTypeComboBox.Top = mDelimiterTypeLabel.Top;
			mDelimiterTypeComboBox.Width = 250;
			// The handler reads mDelimiterTextBox, which is created further down, so the combo
			// must not receive a selection before that text box exists.
			mDelimiterTypeComboBox.SelectedIndexChanged +=new EventHandler(ProccessDelimiterTypeChanged);

			Controls.Add(mDelimiterTypeComboBox);
			//-----------------------------------------------

			//Delimitador
			mDelimiterLabel = new DxLabel(mContainerForm);
			mDelimiterLabel.Text = "Delimitador";
			mDelimiterLabel.Top = mDelimiterTypeLabel.Top + mDelimiterTypeLabel.Height + 15;
			mDelimiterLabel.Left = 8;
			mDelimiterLabel.Width = 100;

			Controls.Add(mDelimiterLabel);
			//-----
			mDelimiterTextBox = new DxTextBox(mContainerForm);
			mDelimiterTextBox.Width = 25;
			mDelimiterTextBox.Left = 128;
			mDelimiterTextBox.Top = mDelimiterLabel.Top;
			mDelimiterTextBox.Text = "";
			// A custom delimiter is a single character.
			mDelimiterTextBox.MaxLength = 1;
			mDelimiterTextBox.TextChanged +=new EventHandler(ChanceText);

			Controls.Add(mDelimiterTextBox);
			//-----------------------------------------------

			//Cabecera
			mHasHeaderCheckBox = new DxCheckBox(mContainerForm);
			mHasHeaderCheckBox.Top = mDelimiterLabel.Top + mDelimiterLabel.Height + 15;
			mHasHeaderCheckBox.Text = "Tiene Cabecera";
			mHasHeaderCheckBox.Left = 128;
			mHasHeaderCheckBox.Width = 250;
			mHasHeaderCheckBox.Checked = false;

			Controls.Add(mHasHeaderCheckBox);			
			//-----------------------------------------------

			Width = 450;
			Height = 450;

			// Populating first matters: selecting index 0 fires the handler that sets the
			// delimiter box's enabled state, and InitModelParameters needs the items in place so
			// its SelectedItem assignment can match one.
			this.PopulateDelmiterComboBox();
			this.InitModelParameters();
		}

		protected void PopulateDelmiterComboBox()
		{
			//Estos son los distintos tipos de delimitadores que se pueden seleccionar
			mDelimiterTypeComboBox.Items.Add("CSV delimitado");
			mDelimiterTypeComboBox.Items.Add("TAB delimitado");
			mDelimiterTypeComboBox.Items.Add("Propio");

			//Selecciono por defecto la primera opcion
			mDelimiterTypeComboBox.SelectedIndex = 0;
		}

		/// <summary>
		/// Unpacks the model's DbUserName in the form the DbUserName getter writes, e.g.
		/// "Propio;|;TRUE" gives type Propio, delimiter | and a checked header box. Boolean.Parse
		/// accepts TRUE and FALSE in any case. Fewer than three parts throw
		/// IndexOutOfRangeException, and a non-boolean third part throws FormatException.
		/// </summary>
		protected void InitModelParameters()
		{
			char[] delimitador = {';'};
			string[] info = mDataSourceModel.DbUserName.Split(delimitador);

			// When this changes the selection, the type-changed handler runs and enables the
			// delimiter box only for Propio.
			this.mDelimiterTypeComboBox.SelectedItem = info[0];
			this.mDelimiterTextBox.Text = info[1];
			this.mHasHeaderCheckBox.Checked = System.Boolean.Parse(info[2]);
		}

    #region ISgClDataSourceParameters methods
    /// <summary>
		/// Check if the query is valid
		/// </summary>
		public bool ExtraCheckSqlQuery(string aQuery, ref string aMessage) 
		{
			// Takes the text after the last slash or backslash as the file name, e.g.
			// C:\data\Ventas.txt gives ventas.txt once trimmed and lowercased. The query is
			// accepted only if that name occurs in the lowercased query past its first character;
			// otherwise aMessage is set for the caller to show.
			int index = this.mFileTextBox.Text.LastIndexOfAny(new char[] { '\\', '/' });
			string file = this.mFileTextBox.Text.Substring(index + 1, this.mFileTextBox.Text.Length - (index + 1));

			file = file.Trim().ToLower();

			aQuery = aQuery.ToLower();
			
			if (aQuery.IndexOf(file) > 0)
				return true;

			aMessage = "No se esta utilizando el nombre del archivo \"" + file + "\" en la consulta";
			return false;
		}

		#region Getters
		//Path al archivo
		public string DbName
		{
			// Everything up to and including the last separator, e.g. C:\data\; with no separator
			// LastIndexOfAny returns -1 and this is empty.
			get {
				int index = this.mFileTextBox.Text.LastIndexOfAny(new char[] { '\\', '/' });
				return this.mFileTextBox.Text.Substring(0, index + 1);
			}
		}
		//Archivo de texto 
		public string DbCatalog 
		{
			get
			{
				// The part after the last separator; with no separator it is the whole text.
				int index = this.mFileTextBox.Text.LastIndexOfAny(new char[] { '\\', '/' });
				return this.mFileTextBox.Text.Substring(index + 1);
			}
		}
		//Tipo de delimitador + cadena del delimitador + tiene cabecera o no		
		public string DbUserName
		{
			get
			{
				// Joins the three settings with semicolons, e.g. "CSV delimitado;;FALSE" when the
				// delimiter box is disabled; InitModelParameters splits this back apart.
				string dbUserName = (string) this.mDelimiterTypeComboBox.SelectedItem;
				string delimitador = this.mDelimiterTextBox.Enabled ? this.mDelimiterTextBox.Text : "";
				string hasHeader = this.mHasHeaderCheckBox.Checked ? "TRUE" : "FALSE";

				dbUserName = dbUserName + ";" + delimitador + ";" + hasHeader;		

				return dbUserName;
			}
		}
		//Campos vacios e irrelevantes
		public string DbUserPassword { get { return null;}}
		public string DbPassword { get { return null;}}
		public string DbIPAddress { get { return null;}}
		public int DbPort { get { return 0;}}
		public int DbTimeout { get { return 0;}}
		public SgDataSourceDbType DbType { get { return SgDataSourceDbType.DbTypeSql;}}
		
		//DBDms SgDataSourceDbDbms.DbDmsTxt
		public SgDataSourceDbDbms DbDbms { get { return SgDataSourceDbDbms.DbDmsTxt;}}

		//El texto ingresado en el area de consulta sql
		public string CsCommandText 
		{
			get 
			{ 
				// Needs the container form to be an SgClDataSourcePropertiesForm and reads the
				// trimmed query from its consult page.
				SgClDataSourcePropertiesForm parent = (SgClDataSourcePropertiesForm) this.mContainerForm;

				return parent.ConsultTabPage.QueryTextArea.Text.Trim();
			}
		}
	
		//El texto del area de consulta sql
		public string CsDataMember 
		{
			get {
				// Returns the untrimmed query text of the first consult page in the tab control,
				// or empty when there is none.
				foreach (DxIDETabPage aPage in this.mParentTabControl.TabPages) 							
					if (aPage is SgClDataSourceConsultTabPage)
						return ((SgClDataSourceConsultTabPage) aPage).QueryTextArea.Text;
				return "";
			}			
		}
		//La cadena de conexion
		public string CsConnectionString 
		{
			get
			{
				string connString = "";

				connString = "Provider=Microsoft.Jet.OLEDB.4.0;";
				// Jet's text driver takes the folder as the data source and the file is named as a
				// table in the query, which is why ExtraCheckSqlQuery looks for the file name
				// there.
				connString += "Data Source=" + this.DbName + ";";

				string hasHeader = null;

				if (this.mHasHeaderCheckBox.Checked)
					hasHeader = "YES"; 
				else
					hasHeader = "NO"; 

				// HDR follows the header check box, e.g. when it is checked this gives Extended
				// Properties="text;HDR=YES;FMT=Delimited".
				connString += "Extended Properties=\"text;HDR=" + hasHeader + ";FMT=Delimited\"";

				return connString;
			}
		}
		//El OLEDB
		public string CsProvider { get { return "Microsoft.Jet.OLEDB.4.0";}}
		//Campos vacios e irrelevantes
		public int CsIsWinAuth { get { return 0;}}
		public int CsIsUseConnectionString { get { return 0;}}

		#endregion
		#endregion

		#region Private and Protected methods

		/// <summary>
		/// Opens a single-file dialog that accepts only existing files; on OK the full path goes
		/// into the disabled text box, whose TextChanged then notifies the consult page.
		/// </summary>
		private void ProccessSearchFile(object sender, System.EventArgs e)
		{
			OpenFileDialog fileDialog = new OpenFileDialog();

			fileDialog.Filter = "Archivo de texto(*.txt)|*.txt|Todos los archivos (*.*)|*.*";
			fileDialog.Multiselect = false;
			fileDialog.ReadOnlyChecked = true;
			fileDialog.RestoreDirectory = true;
			fileDialog.Title = "Seleccione un archivo de texto";
			fileDialog.CheckFileExists = true;

			if (fileDialog.ShowDialog() == DialogResult.OK)
				this.mFileTextBox.Text = fileDialog.FileName;
		}
        		
		/// <summary>
		/// Enables the delimiter box only for Propio; DbUserName and ValidateControl both depend on
		/// this state.
		/// </summary>
		private void ProccessDelimiterTypeChanged(object sender, System.EventArgs e)
		{
			if (this.mDelimiterTypeComboBox.SelectedItem.Equals("Propio"))
			{
				if (!this.mDelimiterTextBox.Enabled)
					this.mDelimiterTextBox.Enabled = true;	
			}
			else
			{
				if (this.mDelimiterTextBox.Enabled)
					this.mDelimiterTextBox.Enabled = false;
			}
		}

		/// <summary>
		/// Any edit to the path or delimiter invalidates the consult page's last preview and its OK
		/// marker.
		/// </summary>
		private void ChanceText(object sender, System.EventArgs e)
		{
			if (this.mConsultTabPage != null)
				this.mConsultTabPage.ChanceDataSourceModel();
		}

		/// <summary>
		/// Adds one descriptor per failed rule to the caller's list and removes none: one for an
		/// empty path, and one for Propio chosen with no delimiter typed.
		/// </summary>
		public override void ValidateControl(System.Collections.ArrayList aErrorControls)
		{
			if (this.mFileTextBox.Text == "")
				aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "Tiene que haber seleccionado un archivo"));

			if ((string) this.mDelimiterTypeComboBox.SelectedItem == "Propio" && this.mDelimiterTextBox.Text == "")
				aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "Tiene que ingresar un delimitador"));
		}

		#endregion

		/// <summary>
		/// Write-only link to the consult page that ChanceText notifies.
		/// </summary>
		public SgClDataSourceConsultTabPage ConsultTabPage 
		{
			set{ mConsultTabPage = value;}
		}
	}
}
