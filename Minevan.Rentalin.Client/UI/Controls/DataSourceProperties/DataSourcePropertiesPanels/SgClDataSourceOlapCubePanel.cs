/*
 * Edits the connection of an OLAP data source: server, database, cube and query fields start from
 * the stored model, and the ISgClDataSourceParameters getters read back whatever the fields then
 * hold. The connect button opens an ADODB connection to the server and fills the database list
 * from its catalogs schema. Selecting a database reconnects with it as the initial catalog and
 * fills the cube list from the cubes schema. Both lookups build their connection string with
 * BuildConnectionString, and both catch any failure and show an error box instead of letting it
 * escape.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI.Controls.DataSourceWizard.DataSourceWizardPanels;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceProperties.DataSourcePropertiesPanels
{
    public class SgClDataSourceOlapCubePanel : DxPanel, ISgClDataSourceParameters
    {
		/// <summary>
		/// Taken from the container form in InitControl; that form must be an SgClPropertiesForm,
		/// or the cast throws InvalidCastException.
		/// </summary>
		protected DxIDETabControl mParentTabControl;
		/// <summary>
		/// Used only to prefill the fields; the getters below read the controls, never this model.
		/// </summary>
		protected SgDataSourceModel mDataSourceModel;

        protected DxLabel mServerLabel;
        protected DxTextBox mServerTextBox;

        protected DxButton mConnectCubeButton;

        protected DxLabel mDataBaseLabel;
        protected DxComboBox mDataBaseComboBox;

        protected DxLabel mCatalogLabel;
        protected DxComboBox mCatalogComboBox;

        protected DxLabel mOlapQueryLabel;
        protected DxTextArea mOlapQueryTextArea;

        public SgClDataSourceOlapCubePanel(DxForm aContainerForm, SgDataSourceModel aModel) : base(aContainerForm)
        {
			// Set before InitControl, which reads the stored values from it.
			mDataSourceModel = aModel;
            this.InitControl();
        }

        private void InitControl()
        {
            mParentTabControl = ((SgClPropertiesForm) this.ContainerForm).TabControl;

			mServerLabel = new DxLabel(mContainerForm);
            mServerLabel.Text = "Servidor:";
            mServerLabel.Left = 8;
            mServerLabel.Top = 18;
            mServerLabel.Width = 80;
            this.Controls.Add(mServerLabel);

            mServerTextBox = new DxTextBox(mContainerForm);
            mServerTextBox.Top = mServerLabel.Top;
            mServerTextBox.Left = 128;
            mServerTextBox.Width = 250;
            // Prefills the server with the stored address; DbIPAddress returns this text trimmed.
            mServerTextBox.Text = mDataSourceModel.DbIPAddress;
			mServerTextBox.MaxLength = 100;
            mServerTextBox.AllowCertainChars = false;
            this.Controls.Add(mServerTextBox);

			mConnectCubeButton = new DxButton(mContainerForm);
            mConnectCubeButton.Text = "Conectarse";
            mConnectCubeButton.Top = mServerLabel.Top + mServerLabel.Height + 5;
            // Right-aligns the button with the text box's right edge: 128 + 250 - width, so a
            // 75-pixel button starts at 303.
            mConnectCubeButton.Left = mServerTextBox.Left + mServerTextBox.Width - mConnectCubeButton.Width;
            mConnectCubeButton.Click += new EventHandler(this.ConnectToDataBase);
            this.Controls.Add(mConnectCubeButton);

            mDataBaseLabel = new DxLabel(mContainerForm);
            mDataBaseLabel.Top = mConnectCubeButton.Top + mConnectCubeButton.Height + 5;
            mDataBaseLabel.Left = 8;
            mDataBaseLabel.Text = "Base de Datos:";
            mDataBaseLabel.Width = 100;
            this.Controls.Add(mDataBaseLabel);

            mDataBaseComboBox = new DxComboBox(mContainerForm);
            mDataBaseComboBox.Top = mDataBaseLabel.Top;
            mDataBaseComboBox.Left = 128;
            mDataBaseComboBox.Width = 250;
            // The list starts with only the stored database, selected, so DbName answers without
            // any connection to the server.
            mDataBaseComboBox.Items.Add(mDataSourceModel.DbName);
            mDataBaseComboBox.SelectedIndex = 0;
			// The label text minus its last character, so "Base de Datos:" names the combo "Base
			// de Datos".
			mDataBaseComboBox.Name = mDataBaseLabel.Text.Remove(mDataBaseLabel.Text.Length -1 , 1);
            mDataBaseComboBox.Mandatory = true;
            // Attached after the initial selection, so building the panel never contacts the
            // server; from here on, any selection change runs the cube lookup.
            mDataBaseComboBox.SelectedIndexChanged += new EventHandler(this.DataBaseSelected);
			this.Controls.Add(mDataBaseComboBox);

            mCatalogLabel = new DxLabel(mContainerForm);
            mCatalogLabel.Top = mDataBaseLabel.Top + mDataBaseLabel.Height + 5;
            mCatalogLabel.Left = 8;
            mCatalogLabel.Text = "Cubo:";
            mCatalogLabel.Width = 100;
            this.Controls.Add(mCatalogLabel);

            mCatalogComboBox = new DxComboBox(mContainerForm);
            mCatalogComboBox.Top = mCatalogLabel.Top;
            mCatalogComboBox.Left = 128;
            mCatalogComboBox.Width = 250;
            // Like the database list, this starts with just the stored cube, already selected.
            mCatalogComboBox.Items.Add(mDataSourceModel.DbCatalog);
            mCatalogComboBox.SelectedIndex = 0;
			mCatalogComboBox.Name = mCatalogLabel.Text.Remove(mCatalogLabel.Text.Length -1 , 1);
            mCatalogComboBox.Mandatory = true;
      	    // No selection handler: choosing a cube only changes what DbCatalog and CsDataMember
      	    // return.
      	    this.Controls.Add(mCatalogComboBox);

			mOlapQueryLabel = new DxLabel(mContainerForm);
            mOlapQueryLabel.Left = 8;
            mOlapQueryLabel.Top = mCatalogLabel.Top + mCatalogLabel.Height + 5;
            mOlapQueryLabel.Text = "Consulta SQL:";
            mOlapQueryLabel.Width = 80;	
            this.Controls.Add(mOlapQueryLabel);

            mOlapQueryTextArea = new DxTextArea(mContainerForm);
            mOlapQueryTextArea.Left = 128;
            mOlapQueryTextArea.Top = mOlapQueryLabel.Top;
            mOlapQueryTextArea.Height = 100;
			mOlapQueryTextArea.Width =  250;
            // The stored command text; CsCommandText returns it as typed.
            mOlapQueryTextArea.Text = mDataSourceModel.CsCommandText;
            mOlapQueryTextArea.MaxLength = 125;
            this.Controls.Add(mOlapQueryTextArea);

            this.Width = 450;
            this.Height = 400;
        }

       /// <summary>
       /// Accepts every query and leaves aMessage as it was.
       /// </summary>
       public bool ExtraCheckSqlQuery(string aQuery, ref string aMessage)
        {
            return true;
        }

        #region ISgClDataSourceParameters Members
        public string DbName
        {
            get
            {
                // A disabled list yields "": LoadOlapDatabaseList disables it when the server
                // lists no catalogs.
                if (mDataBaseComboBox.Enabled)
                    return (string)mDataBaseComboBox.SelectedItem;
                else
                    return "";
            }
        }

        public string DbCatalog
        {
            get
            {
                // A disabled list yields "": a failed cube lookup, or a database with no cubes,
                // disables it.
                if (mCatalogComboBox.Enabled)
                    return (string)mCatalogComboBox.SelectedItem;
                else
                    return "";
            }
        }

        /// <summary>
        /// An OLAP connection here carries no credentials: this getter and both password getters
        /// return "".
        /// </summary>
        public string DbUserName
        {
            get
            {
                return "";
            }
        }

        public string DbUserPassword
        {
            get
            {
                return "";
            }
        }

        public string DbPassword
        {
            get
            {
                return "";
            }
        }

        public string DbIPAddress
        {
            get
            {
                return mServerTextBox.Text.Trim();
            }
        }

        public int DbPort
        {
            get
            {
                // -1 for port and timeout: the connection string carries neither.
                return -1;
            }
        }

        public int DbTimeout
        {
            get
            {
                return -1;
            }
        }

        public SgDataSourceDbType DbType
        {
            get
            {
                return SgDataSourceDbType.OLAP;
            }
        }

        public SgDataSourceDbDbms DbDbms
        {
            get
            {
                return SgDataSourceDbDbms.OLAP;
            }
        }

        public string CsCommandText
        {
            get
            {
                // Returns the text untrimmed unless it is blank: "  SELECT x " comes back as is, "
                // " becomes "".
                if (!(mOlapQueryTextArea.Text.Trim().Equals("")))
                    return mOlapQueryTextArea.Text;
                else
                    return "";
            }
        }

        public string CsDataMember
        {
            get
            {
                // Same value as DbCatalog, so it is "" whenever the cube list is disabled.
                return this.DbCatalog;
            }
        }

        public string CsConnectionString
        {
            get
            {
                // Uses the selected database even when its list is disabled; a null selection
                // joins as empty. Server "olap1" and database "Ventas" give
                // "Provider=MSOLAP.2;Location=;Data Source=olap1;Initial Catalog=Ventas".
                return BuildConnectionString("",
                mServerTextBox.Text.Trim(), (string)mDataBaseComboBox.SelectedItem);
            }
        }

        public string CsProvider
        {
            get
            {
                // The same provider that BuildConnectionString writes.
                return "MSOLAP.2";
            }
        }

        public int CsIsWinAuth
        {
            get
            {
                // 0 stands for false; the OLAP connection uses no Windows authentication flag.
                return 0;//false
            }
        }

        public int CsIsUseConnectionString
        {
            get
            {
                // 0: the parameters above, not a free connection string, describe this source.
                return 0;//false
            }
        }
        #endregion

        #region Mostrar Cubos OLAP

        protected void ConnectToDataBase(Object aSource, EventArgs aEvent)
        {
            // The connect button's only action; the cube list follows through the database
            // selection.
            GetDataBasesList();
        }

        protected void DataBaseSelected(Object aSource, EventArgs aEvent)
        {
            // Runs on every database selection, including the automatic one made after the
            // database list is reloaded.
            GetOlapCubes();
        }

        private void GetOlapCubes()
        {
            // Unlike CsConnectionString, this uses the server text untrimmed.
            string dbConnstr = BuildConnectionString("", mServerTextBox.Text, (string)mDataBaseComboBox.SelectedItem);

            ADODB.Connection Con = new ADODB.ConnectionClass();
            Con.ConnectionString = dbConnstr;
            // ADO's connection timeout, in seconds.
            Con.ConnectionTimeout = 15;
            try
            {
                // -1 is ADO's "options unspecified" value.
                Con.Open(dbConnstr, "", "", -1);

                LoadOlapCubeList(Con);

                Con.Close(); Con = null;

            }
            catch(Exception e)
            {
                // Any failure clears and disables the cube list, so DbCatalog and CsDataMember
                // return "" until a later lookup succeeds.
                mCatalogComboBox.Items.Clear();
                mCatalogComboBox.Enabled = false;
                MessageBox.Show(this.ContainerForm, "Base de datos incorrecta", "Error", 
                                MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        private void getOlapServerDataBasesList()
        {
            // An empty initial catalog lets the catalogs schema list every database on the server.
            string dbConnstr = BuildConnectionString("", mServerTextBox.Text, "");

            ADODB.Connection Con = new ADODB.ConnectionClass();
            Con.ConnectionString = dbConnstr;
            Con.ConnectionTimeout = 15;
            try
            {
                Con.Open(dbConnstr, "", "", -1);

                LoadOlapDatabaseList(Con);

                Con.Close(); Con = null;

            }
            catch(Exception e)
            {
                // The database list is not reset here, so a failure while opening leaves the
                // previous list in place.
                MessageBox.Show(this.ContainerForm, "Servidor incorrecto", "Error", 
                                MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        private string BuildConnectionString(string Location, string DataSource ,string InitialCatalog)
        {
            string dbConnstr = "";
            // Every part is appended as given, with no quoting, so a value holding ';' would split
            // into further keys.
            dbConnstr = "Provider=MSOLAP.2" + ";Location=" + Location + ";Data Source=" + DataSource + ";Initial Catalog=" + InitialCatalog;
            return dbConnstr;

        }

        private void GetDataBasesList()
        {
            getOlapServerDataBasesList();
        }


        private void LoadOlapDatabaseList(ADODB.Connection objConnection)
        {
            // One row per catalog; CATALOG_NAME holds its name.
            ADODB.Recordset Schema = objConnection.OpenSchema(ADODB.SchemaEnum.adSchemaCatalogs, null, Type.Missing);

            mDataBaseComboBox.Items.Clear();
            // Re-enabled before filling, so a list disabled by an earlier empty result can come
            // back.
            mDataBaseComboBox.Enabled = true;

            while (!Schema.EOF)
            {
                string aux = (string)Schema.Fields["CATALOG_NAME"].Value ;
                mDataBaseComboBox.Items.Add(aux);
                Schema.MoveNext();
            }

            if (mDataBaseComboBox.Items.Count > 0)
                mDataBaseComboBox.SelectedIndex=0;
            else
                mDataBaseComboBox.Enabled = false;

            Schema.Close();
		}

        private void LoadOlapCubeList(ADODB.Connection objConnection)
        {
            // One row per cube of the connection's initial catalog; CUBE_NAME holds its name.
            ADODB.Recordset Schema = objConnection.OpenSchema(ADODB.SchemaEnum.adSchemaCubes, null, Type.Missing);

            mCatalogComboBox.Items.Clear();
            mCatalogComboBox.Enabled = true;

            while (!Schema.EOF)
            {
                string aux = (string)Schema.Fields["CUBE_NAME"].Value ;
                mCatalogComboBox.Items.Add(aux);
                Schema.MoveNext();
            }

            if (mCatalogComboBox.Items.Count > 0)
                mCatalogComboBox.SelectedIndex=0;
            else
                mCatalogComboBox.Enabled = false;

            Schema.Close(); Schema = null;
        }
        #endregion
    }
}
