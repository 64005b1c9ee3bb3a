/*
 * Lets the user pick an offline OLAP cube file and one cube inside it, then reports those choices
 * as data source parameters. The constructor builds the controls and seeds them from the model:
 * the file path comes from the model's DbIPAddress with doubled backslashes collapsed, and the
 * cube list starts with the model's CsDataMember. Browsing for a .cub file, or pressing the
 * connect button, opens an ADODB connection through the MSOLAP.2 provider and refills the cube
 * list from the cubes schema rowset. The interface getters read back from the controls, doubling
 * backslashes in the path again, and return empty strings or -1 for parameters an offline cube has
 * no use for.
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
    public class SgClDataSourceOfflineCubePanel : DxPanel, ISgClDataSourceParameters
    {
		protected DxIDETabControl mParentTabControl;
		/// <summary>
		/// Supplies the starting path and cube name in InitControl; the getters below read the
		/// controls, not this model.
		/// </summary>
		protected SgDataSourceModel mDataSourceModel;

        protected DxLabel mCubeFileLabel;
        protected DxTextBox mCubeFileTextBox;
        protected DxButton mBrowseCubeButton;

        protected DxButton mConnectCubeButton;

        protected DxLabel mCubeNameLabel;
        protected DxComboBox mCubeNameComboBox;

        public SgClDataSourceOfflineCubePanel(DxForm aContainerForm, SgDataSourceModel aModel) : base(aContainerForm)
        {
			mDataSourceModel = aModel;
            this.InitControl();

        }
        private void InitControl()
        {
            // The cast requires the container form to be an SgClPropertiesForm; any other form
            // type throws InvalidCastException here.
            mParentTabControl = ((SgClPropertiesForm) this.ContainerForm).TabControl;

			mCubeFileLabel = new DxLabel(mContainerForm);
            mCubeFileLabel.Text = "Archivo del cubo:";
			mCubeFileLabel.Left = 8;
			mCubeFileLabel.Top = 18;
			mCubeFileLabel.Width = 100;
			
            this.Controls.Add(mCubeFileLabel);

            mCubeFileTextBox = new DxTextBox(mContainerForm);
            mCubeFileTextBox.Top = mCubeFileLabel.Top;
            mCubeFileTextBox.Left = 128;
			mCubeFileTextBox.Width = 250;

            // Reverses the doubling done by the DbIPAddress getter, so a stored C:\\cubes\\a.cub
            // is shown as C:\cubes\a.cub.
            mCubeFileTextBox.Text = mDataSourceModel.DbIPAddress.Replace("\\\\", "\\");
            
            // Takes the label text without its last character, the colon, giving "Archivo del
            // cubo".
            mCubeFileTextBox.Name = mCubeFileLabel.Text.Remove(mCubeFileLabel.Text.Length - 1, 1);
			mCubeFileTextBox.Mandatory = true;
            mCubeFileTextBox.AllowCertainChars = false;
            mCubeFileTextBox.RemoveValidationChars('\\');
			mCubeFileTextBox.MaxLength = 100;
            // The box is disabled, so its path can only be changed by the file dialog in
            // LookForCubeFile.
            mCubeFileTextBox.Enabled = false;

            this.Controls.Add(mCubeFileTextBox);

			mConnectCubeButton = new DxButton(mContainerForm);
            mConnectCubeButton.Text = "Conectarse";
            // Places the connect button 5 pixels under the text box, right-aligned with it: its
            // left edge is 128 + 250 minus the button width.
            mConnectCubeButton.Top = mCubeFileTextBox.Top + mCubeFileTextBox.Height + 5;
            mConnectCubeButton.Left = mCubeFileTextBox.Left + mCubeFileTextBox.Width - mConnectCubeButton.Width;
            mConnectCubeButton.Click += new EventHandler(this.ConnectCubeFile);
            this.Controls.Add(mConnectCubeButton);

			mBrowseCubeButton = new DxButton(mContainerForm);
            mBrowseCubeButton.Text = "Buscar";
            mBrowseCubeButton.Top = mConnectCubeButton.Top;
            // The browse button sits to the left of the connect button, with a 5-pixel gap.
            mBrowseCubeButton.Left = mConnectCubeButton.Left - mBrowseCubeButton.Width - 5;
            mBrowseCubeButton.Click += new EventHandler(this.LookForCubeFile);
            this.Controls.Add(mBrowseCubeButton);
            
			mCubeNameLabel = new DxLabel(mContainerForm);
            mCubeNameLabel.Top = mConnectCubeButton.Top + mConnectCubeButton.Height + 5;
            mCubeNameLabel.Left = 8;
            mCubeNameLabel.Text = "Cubo:";
            mCubeNameLabel.Width = 60;
            this.Controls.Add(mCubeNameLabel);

            mCubeNameComboBox = new DxComboBox(mContainerForm);
            mCubeNameComboBox.Top = mCubeNameLabel.Top;
            mCubeNameComboBox.Left = 128;
            mCubeNameComboBox.Width = 250;
            // Seeding the list with the stored cube name makes index 0 valid before any connection
            // is made.
            mCubeNameComboBox.Items.Add(mDataSourceModel.CsDataMember);
            mCubeNameComboBox.SelectedIndex = 0;
            mCubeNameComboBox.Mandatory = true;

			mCubeNameComboBox.Name = mCubeNameLabel.Text.Remove(mCubeNameLabel.Text.Length -1 , 1);
		
			this.Controls.Add(mCubeNameComboBox);

            this.Width = 450;
            this.Height = 450;
        }

        protected void ConnectCubeFile(Object aSource, EventArgs aEvent)
        {
            GetOfflineCubeList();
        }

        protected void LookForCubeFile(Object aSource, EventArgs aEvent)
		{
			OpenFileDialog dialog = new OpenFileDialog();

			dialog.InitialDirectory = @"c:\";
			dialog.Filter = "Archivos cubos offline (*.cub)|*.cub";
			
			dialog.Multiselect = false;
			dialog.ReadOnlyChecked = true;
			dialog.RestoreDirectory = true;
			dialog.Title = "Escoja un archivo .cub";
			dialog.CheckFileExists = true;

			// Only an OK result changes the path and reloads the list; cancelling leaves both as
			// they were.
			if(dialog.ShowDialog() == DialogResult.OK)
            {
                mCubeFileTextBox.Text = dialog.FileName;
                GetOfflineCubeList();
            }
		}

        #region Mostrar Cubos OLAP
        
        /// <summary>
        /// Adds one item per row of the cubes schema rowset, taken from its CUBE_NAME field. It
        /// then selects the first cube, or disables the list when the file holds no cubes, which
        /// makes CsDataMember return an empty string.
        /// </summary>
        private void LoadOfflineCubeList(ADODB.Connection objConnection)
        {
            ADODB.Recordset Schema = objConnection.OpenSchema(ADODB.SchemaEnum.adSchemaCubes, null, Type.Missing);

            mCubeNameComboBox.Items.Clear();
            mCubeNameComboBox.Enabled = true;

            while (!Schema.EOF)
            {
                string aux = (string)Schema.Fields["CUBE_NAME"].Value;
                mCubeNameComboBox.Items.Add(aux);
                Schema.MoveNext();
            }

            if (mCubeNameComboBox.Items.Count > 0)
                mCubeNameComboBox.SelectedIndex=0;
            else
                mCubeNameComboBox.Enabled = false;

            Schema.Close(); Schema = null;
        }

        /// <summary>
        /// Opens the cube file named in the text box and hands the connection to
        /// LoadOfflineCubeList, which refills the cube list.
        /// </summary>
        private void GetOfflineCubeList()
        {
            //if database path is void then it is not required connect to data base to get cubes
            if (mCubeFileTextBox.Text.Trim() == "")
                return;
            
            // The file path goes into Location, with Data Source and Initial Catalog empty, e.g.
            // "Provider=MSOLAP.2;Location=C:\a.cub;Data Source=;Initial Catalog=".
            string connectionString = BuildConnectionString(mCubeFileTextBox.Text.Trim(), "", "");

            ADODB.Connection Con = new ADODB.ConnectionClass();
            Con.ConnectionTimeout = 15;
            try
            {
                Con.Open(connectionString, "", "", -1);

                LoadOfflineCubeList(Con);

                Con.Close(); Con = null;

            }
            catch(Exception e)
            {
                // A failure in either the open or the schema read leaves an empty, disabled list,
                // so no cube name from an earlier file stays selectable.
                mCubeNameComboBox.Items.Clear();
                mCubeNameComboBox.Enabled = false;
                MessageBox.Show(this.ContainerForm, "Archivo incorrecto o no encontrado", "Error", 
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        private string BuildConnectionString(string Location, string DataSource ,string InitialCatalog)
        {
            // Joins the three values as given, with no quoting, after the fixed provider name.
            return "Provider=MSOLAP.2" + ";Location=" + Location + ";Data Source=" + DataSource + ";Initial Catalog=" + InitialCatalog;
        }
        #endregion Mostrar Cubos OLAP

        /// <summary>
        /// Offline cubes accept every query; the message is left untouched.
        /// </summary>
        public bool ExtraCheckSqlQuery(string aQuery, ref string aMessage)
        {
            return true;
        }

        #region ISgClDataSourceParameters Members
        /// <summary>
        /// Offline cubes have no database name, catalog, user or passwords, so these getters return
        /// empty strings.
        /// </summary>
        public string DbName
        {
            get
            {
                return "";
            }
        }

        public string DbCatalog
        {
            get
            {
                return "";
            }
        }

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
                // Doubles each backslash, the inverse of the step in InitControl, so C:\a.cub is
                // returned as C:\\a.cub.
                return mCubeFileTextBox.Text.Trim().Replace("\\", "\\\\");
            }
        }

        public int DbPort
        {
            get
            {
                // Port and timeout have no meaning for a local cube file and are reported as -1.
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
                return SgDataSourceDbType.OlapCube;
            }
        }

        public SgDataSourceDbDbms DbDbms
        {
            get
            {
                return SgDataSourceDbDbms.OfflineCube;
            }
        }

        public string CsCommandText
        {
            get
            {
                return "";
            }
        }

        public string CsDataMember
        {
            get
            {
                // A disabled list means no cubes were found or the connection failed, so an empty
                // string is returned instead of a stale item.
                if (mCubeNameComboBox.Enabled)
                    return (string)mCubeNameComboBox.SelectedItem;
                else
                    return "";
            }
        }

        public string CsConnectionString
        {
            get
            {
                // Unlike GetOfflineCubeList, this puts the doubled-backslash path in Data Source
                // with Location empty, and uses the selected cube as the catalog. It does not
                // check Enabled: with no selection the null item concatenates as an empty catalog.
                return BuildConnectionString("",
               mCubeFileTextBox.Text.Trim().Replace("\\", "\\\\") , (string)mCubeNameComboBox.SelectedItem);
            }
        }

        public string CsProvider
        {
            get
            {
                // Matches the provider name that BuildConnectionString writes into every
                // connection string.
                return "MSOLAP.2";
            }
        }

        public int CsIsWinAuth
        {
            get
            {
                return 0;//false
            }
        }

  		public int CsIsUseConnectionString
        {
            get
            {
                return 0;//false
            }
        }

        #endregion ISgClDataSourceParameters Members
    }
}
