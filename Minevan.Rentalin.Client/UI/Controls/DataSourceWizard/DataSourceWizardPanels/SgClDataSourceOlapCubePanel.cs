/*
 * Collects the settings for an OLAP data source and offers the server's databases and cubes as
 * choices. The user types a server name and clicks the connect button. The panel then opens an
 * ADODB connection through the MSOLAP provider and fills the database combo from the server's
 * catalogs schema rowset. Choosing a database opens a second connection with that database as the
 * initial catalog and fills the cube combo from the cubes schema rowset. So a cube list needs a
 * database selection first, and a database list needs a successful connect first. The
 * ISgClDataSourceParameters properties then read the server text and the combo selections,
 * returning empty strings or -1 for settings OLAP does not use here.
 */
using System;
using System.Windows.Forms;
using System.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceWizard.DataSourceWizardPanels
{
	public class SgClDataSourceOlapCubePanel : DxPanel, ISgClDataSourceParameters
	{
		protected SgClDataSourceWizardControl mParentWizardControl;

		protected DxLabel mServerLabel;
		protected DxTextBox mServerTextBox;
		protected DxButton mConnectCubeButton;

		protected DxLabel mDataBaseLabel;
		protected DxComboBox mDataBaseComboBox;

		protected DxLabel mCatalogLabel;
		protected DxComboBox mCatalogComboBox;

		protected DxLabel mOlapQueryLabel;
		protected DxTextArea mOlapQueryTextArea;

		/// <summary>
		/// Only stored and returned through Selected; nothing in this panel reads it.
		/// </summary>
		protected bool mSelected = false;

		public SgClDataSourceOlapCubePanel(SgClDataSourceWizardControl aControl, DxForm aContainerForm): base(aContainerForm)
		{
            mParentWizardControl = aControl;
            InitControl();
        }

        private void InitControl()
		{
			// Server Label
			mServerLabel = new DxLabel(mContainerForm);
			mServerLabel.Text = "Servidor:";
			mServerLabel.Left = 8;
			mServerLabel.Top = 18;
			mServerLabel.Width = 80;
			this.Controls.Add(mServerLabel);

			// machine name textbox
			mServerTextBox = new DxTextBox(mContainerForm);
			mServerTextBox.Top = mServerLabel.Top;
			mServerTextBox.Left = 128;
			mServerTextBox.Width = 300;
			mServerTextBox.MaxLength = 100;
			mServerTextBox.AllowCertainChars = false;
			this.Controls.Add(mServerTextBox);

			// connect to database button
			mConnectCubeButton = new DxButton(mContainerForm);
			mConnectCubeButton.Text = "Conectarse";
			// The button goes one row below the server label, and its right edge lines up with the
			// text box's right edge: Left = 128 + 300 - button width.
			mConnectCubeButton.Top = mServerLabel.Top + mServerLabel.Height + 5;
			mConnectCubeButton.Left = mServerTextBox.Left + mServerTextBox.Width - mConnectCubeButton.Width;
			mConnectCubeButton.Click += new EventHandler(ConnectToDataBase);
			this.Controls.Add(mConnectCubeButton);

			// database combobox & label
			mDataBaseLabel = new DxLabel(mContainerForm);
			mDataBaseLabel.Top = this.mConnectCubeButton.Top + this.mConnectCubeButton.Height + 5;
			mDataBaseLabel.Left = 8;
			mDataBaseLabel.Text = "Base de Datos:";
			mDataBaseLabel.Width = 100;
			Controls.Add(mDataBaseLabel);

			mDataBaseComboBox = new DxComboBox(mContainerForm);
			mDataBaseComboBox.Top = mDataBaseLabel.Top;
			mDataBaseComboBox.Left = 128;
			mDataBaseComboBox.Width = 300;
			// Stays disabled until LoadOlapDatabaseList finds at least one catalog, and DbName
			// returns an empty string while it is disabled.
			mDataBaseComboBox.Enabled = false;
			// The label text minus its trailing colon, so "Base de Datos:" gives the name "Base de
			// Datos".
			mDataBaseComboBox.Name = mDataBaseLabel.Text.Remove(mDataBaseLabel.Text.Length - 1, 1);
			mDataBaseComboBox.Mandatory = true;
			// LoadOlapDatabaseList selects index 0 after filling the list; if that raises
			// SelectedIndexChanged, as it does for a WinForms ComboBox, connecting also loads the
			// cubes of the first database.
			mDataBaseComboBox.SelectedIndexChanged += new EventHandler(DataBaseSelected);
			Controls.Add(mDataBaseComboBox);

			// catalog combobox & label
			mCatalogLabel = new DxLabel(mContainerForm);
			mCatalogLabel.Top = this.mDataBaseLabel.Top + this.mDataBaseLabel.Height + 5;
			mCatalogLabel.Left = 8;
			mCatalogLabel.Text = "Cubo:";
			mCatalogLabel.Width = 100;
			Controls.Add(mCatalogLabel);

			mCatalogComboBox = new DxComboBox(mContainerForm);
			mCatalogComboBox.Top = mCatalogLabel.Top;
			mCatalogComboBox.Left = 128;
			mCatalogComboBox.Width = 300;
			mCatalogComboBox.Enabled = false;
			mCatalogComboBox.Name = mCatalogLabel.Text.Remove(mCatalogLabel.Text.Length - 1, 1);
			mCatalogComboBox.Mandatory = true;
			Controls.Add(this.mCatalogComboBox);

			// olap query
			mOlapQueryLabel = new DxLabel(mContainerForm);
			mOlapQueryLabel.Left = 8;			
			mOlapQueryLabel.Top = mCatalogLabel.Top + mCatalogLabel.Height + 5;
			mOlapQueryLabel.Text = "Consulta SQL:";
			mOlapQueryLabel.Width = 80;
			Controls.Add(mOlapQueryLabel);

			mOlapQueryTextArea = new DxTextArea(mContainerForm);
			mOlapQueryTextArea.Left = 128;
			mOlapQueryTextArea.Top = mOlapQueryLabel.Top;
			mOlapQueryTextArea.Height = 100;
			mOlapQueryTextArea.Width = 300;
			mOlapQueryTextArea.MaxLength = 125;
			Controls.Add(mOlapQueryTextArea);
			Width  = 450;
			Height = 400;
		}

		protected void ConnectToDataBase(Object aSource, EventArgs aEvent)
		{
			GetDataBasesList();
        }

		protected void DataBaseSelected(Object aSource, EventArgs aEvent)
		{
			GetOlapCubes();
		}

		/// <summary>
		/// Does no OLAP-specific validation, so every query passes this check.
		/// </summary>
		public bool ExtraCheckSqlQuery(string aQuery, ref string aMessage)
		{
			return true;
		}

		public string DbName {
			get {
				if (mDataBaseComboBox.Enabled) {
					// The items are the CATALOG_NAME strings added by LoadOlapDatabaseList, so the
					// cast holds; with nothing selected it yields null.
					return (string)mDataBaseComboBox.SelectedItem;
				} else {
					return "";
				}
			}
		}
		public string DbCatalog {
			get {
				if (mCatalogComboBox.Enabled) {
					return (string)mCatalogComboBox.SelectedItem;
				} else {
					return "";
				}
			}
		}
		/// <summary>
		/// The ADODB connections in this panel open with empty user and password, so every
		/// credential property returns an empty string.
		/// </summary>
		public string DbUserName {
			get {
				return "";
			}
		}

		public string DbUserPassword {
			get {
				return "";
			}
		}

		public string DbPassword {
			get {
				return "";
			}
		}

		public string DbIPAddress {
			get {
				return this.mServerTextBox.Text.Trim();
			}
		}

		/// <summary>
		/// -1 here means no port or timeout is supplied; the OLAP connection string carries
		/// neither.
		/// </summary>
		public int DbPort {
			get {
				return -1;
			}
		}

		public int DbTimeout {
			get {
				return -1;
			}
		}

		public SgDataSourceDbType DbType {
			get {
				return SgDataSourceDbType.OLAP;
			}
		}

		public SgDataSourceDbDbms DbDbms {
			get {
				return SgDataSourceDbDbms.OLAP;
			}
		}

		public string CsCommandText {
			get {
			    // Text made only of whitespace gives "", and any other text is returned untrimmed.
			    if (!this.mOlapQueryTextArea.Text.Trim().Equals(""))
			        return this.mOlapQueryTextArea.Text;
			    else
			        return "";
			}
		}

		public string CsDataMember {
			get {
				// For OLAP the data member is the selected cube name, or "" while the cube combo
				// is disabled.
				return this.DbCatalog; 
			}
		}

		public string CsConnectionString {
			get {
				// Rebuilt on each read from the trimmed server text and the current database
				// selection, with an empty Location.
				return BuildConnectionString("", mServerTextBox.Text.Trim(), (string)mDataBaseComboBox.SelectedItem);
			}
		}

		public string CsProvider {
			get {
				return "MSOLAP.2";
			}
		}

		public int CsIsWinAuth {
			get {
				return 0;
			}
		}		

		public int CsIsUseConnectionString {
			get {
				return 0;
			}
		}

		/// <summary>
		/// Does nothing for this panel; the selections stay as they are.
		/// </summary>
		public void Reboot()
		{
			
		}

		#region
		public bool Selected {
			get {
				return mSelected;
			}

			set {
				mSelected = value;
			}
		}
		#endregion

		/// <summary>
		/// Runs on every database selection, and each run opens a fresh connection whose Initial
		/// Catalog is the chosen database.
		/// </summary>
		private void GetOlapCubes()
		{
			string lConnectionString = BuildConnectionString("", this.mServerTextBox.Text, (string) mDataBaseComboBox.SelectedItem);
			ADODB.Connection lConnection = new ADODB.ConnectionClass();
			lConnection.ConnectionString = lConnectionString;
			// ADO counts ConnectionTimeout in seconds, so opening gives up after 15 seconds.
			lConnection.ConnectionTimeout = 15;

			try
			{
				// Passing -1 as the options value asks ADO for an unspecified, synchronous open.
				lConnection.Open(lConnectionString, "", "", -1);
				LoadOlapCubeList(lConnection);
				lConnection.Close();
				lConnection = null;
			}
			catch (System.Exception)
			{
				// On any failure the cube list is emptied and disabled, so DbCatalog and
				// CsDataMember fall back to "".
				mCatalogComboBox.Items.Clear();
				mCatalogComboBox.Enabled = false;
				MessageBox.Show(mContainerForm, "No se pudieron obtener los cubos de la base de datos", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Passes an empty Initial Catalog, so the connection targets the server alone, which is
		/// enough to list its catalogs.
		/// </summary>
		private void getOlapServerDataBasesList()
		{
			string lConnectionString = BuildConnectionString("", this.mServerTextBox.Text, "");
			ADODB.Connection lConnection = new ADODB.ConnectionClass();
			lConnection.ConnectionString = lConnectionString;
			lConnection.ConnectionTimeout = 15;

			try
			{
				lConnection.Open(lConnectionString, "", "", -1);
				LoadOlapDatabaseList(lConnection);
				lConnection.Close();
				lConnection = null;
			}
			catch (System.Exception)
			{
				// The database combo keeps whatever it held before the failed attempt.
				MessageBox.Show(mContainerForm, "Servidor incorrecto", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private string BuildConnectionString(string Location, string DataSource, string InitialCatalog)
		{
			string lConnectionString = "";
			// Values are joined as given, so ("", "srv", "Sales") becomes
			// "Provider=MSOLAP.2;Location=;Data Source=srv;Initial Catalog=Sales".
			lConnectionString = "Provider=MSOLAP.2;Location="+ Location + ";Data Source=" + DataSource +";Initial Catalog="+ InitialCatalog;
			return lConnectionString;
		}

		private  void GetDataBasesList()
		{
			getOlapServerDataBasesList();
		}

		private void LoadOlapDatabaseList(ADODB.Connection objConnection)
		{
			//Open Schema rowset
			ADODB.Recordset objRS = objConnection.OpenSchema(ADODB.SchemaEnum.adSchemaCatalogs, null, System.Reflection.Missing.Value);
			mDataBaseComboBox.Items.Clear();
			// Enabled before filling, so an empty result has to disable it again below.
			mDataBaseComboBox.Enabled = true;
			while(!objRS.EOF) 
			{
				string lDbName = (string)objRS.Fields["CATALOG_NAME"].Value; 
				mDataBaseComboBox.Items.Add(lDbName);
				objRS.MoveNext();
			}

			if (mDataBaseComboBox.Items.Count > 0) {
				mDataBaseComboBox.SelectedIndex = 0;			
			} else {							
				MessageBox.Show(mContainerForm, "No existen bases de datos en el servidor", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				mDataBaseComboBox.Enabled = false;								
			}					
			objRS.Close();
		}

		/// <summary>
		/// Same pattern as LoadOlapDatabaseList, but it reads CUBE_NAME rows from the cubes schema
		/// rowset of the database the connection was opened on.
		/// </summary>
		private void LoadOlapCubeList(ADODB.Connection objConnection)
		{
				ADODB.Recordset objRS = objConnection.OpenSchema(ADODB.SchemaEnum.adSchemaCubes, null, System.Reflection.Missing.Value);
				mCatalogComboBox.Items.Clear();
				mCatalogComboBox.Enabled = true;
				while(!objRS.EOF) 
				{
					string lCubeName = (string)objRS.Fields["CUBE_NAME"].Value;
					mCatalogComboBox.Items.Add(lCubeName);
					objRS.MoveNext();
				}
				
				if (mCatalogComboBox.Items.Count > 0) {
					mCatalogComboBox.SelectedIndex = 0;
				} else {
					mCatalogComboBox.Enabled = false;
					MessageBox.Show(mContainerForm, "No existen cubos en la base de datos", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				objRS.Close();
				objRS = null;
		}
	}
}
