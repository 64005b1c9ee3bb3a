/*
 * Provides a wizard panel that collects server, port, user, password and timeout for a relational
 * data source, connects on request to list the server's databases, and exposes the entered values
 * through read-only properties. InitControl builds and positions every child control once from the
 * constructor; the getters then read those controls directly, so nothing is cached. Pressing the
 * connect button builds a connection string for the DBMS chosen on the parent wizard's type page,
 * opens it through ADODB, and fills the database combo from the catalog schema. The combo stays
 * disabled until a list is loaded or LoadInfo supplies a stored name, and DbName returns a name
 * only while it is enabled.
 */
namespace Minevan.Rentalin.Client.UI.Controls.RepositoryWizard.DbmsParameterPanels
{
	using System;
	using System.Windows.Forms;
	using System.Reflection;


	using Minevan.Core.UI;
	using Minevan.Rentalin.Common.Data;
	using Minevan.Rentalin.Client.UI;


	/// <summary>
	/// Sumary: This control allow to set a standard connection configuration parameters
	/// </summary>
	public class SgClStandardConnectionParametersPanel: DxPanel, ISgClRepositoryConnectionParameters
	{

		/// <summary>
		/// Source of the DBMS choice read by DbDbms; the getter tolerates null and then falls back
		/// to MYSQL.
		/// </summary>
		protected   SgClRepositoryWizardControl mParentWizardControl;
		/// <summary>Datasource server label</summary>
		protected   DxLabel          mServerLabel;
		/// <summary>Datasource server textbox</summary>
		protected   DxTextBox	     mServerTextBox;
		
		/// <summary>Datasource port label</summary>
		protected   DxLabel          mServerPortLabel;
		/// <summary>Datasource port textbox</summary>
		protected   DxTextBox	     mServerPortTextBox;

		/// <summary>Dastasource user label</summary>
		protected   DxLabel          mUserLabel;
		/// <summary>Dastasource user textbox</summary>
		protected   DxTextBox	     mUserTextBox;

		/// <summary>Datasource user password label</summary>
		protected   DxLabel          mUserPasswordLabel;
		/// <summary>Datasource password textbox</summary>
		protected   DxTextBox	     mUserPasswordTextBox;
		
		
		/// <summary>Datasource DB name for standard connection configuration label</summary>
		protected   DxLabel          mDataBaseLabel;
		/// <summary>Datasource DB name for standard connection combobox</summary>
		protected   DxComboBox	     mDataBaseComboBox;

		/// <summary>Datasource timeout label</summary>
		protected   DxLabel          mTimeoutLabel;
		/// <summary>Datasource timeout numeric up down</summary>
		protected   DxNumericUpDown  mTimeoutNumericUpDown;

        /// <summary>Button for connect to standad configuration datasource</summary>
		protected   DxButton mConnectRelationalButton;

		/// <summary>This panel was selected</summary>
		protected   bool mSelected = false;

		/// <summary>
		/// Backing value for Mandatary; the setter copies it onto the database combo's Mandatory
		/// flag.
		/// </summary>
		private bool mMandatory = true;

		/// <summary>
		/// Backing value for PanelType; assigning MASTER narrows the input controls.
		/// </summary>
		private DxPanelType mPanelType = DxPanelType.DETAIL;


		/// <summary>constructor</summary>
		public SgClStandardConnectionParametersPanel(SgClRepositoryWizardControl aControl, DxForm aContainerForm): base(aContainerForm)
		{		
			mParentWizardControl = aControl;
			// All child controls are created here, so every property getter below depends on the
			// constructor having finished.
			InitControl();
		}


		/// <summary>Creates all controls</summary>
		private void InitControl()
		{
            #region Datasource Server
			this.mServerLabel = new DxLabel(this.mContainerForm);
			this.mServerLabel.Text = "Servidor:";
			this.mServerLabel.Left = 8;
			// Rows are stacked from this first top of 18: each following label sits at the
			// previous label's Top plus its Height plus 5, and each input copies its label's Top.
			this.mServerLabel.Top =  (20 - 2);
			this.mServerLabel.Width = 80;
			this.Controls.Add(mServerLabel);

			mServerTextBox = new DxTextBox(this.mContainerForm);
			mServerTextBox.Top = mServerLabel.Top;
			mServerTextBox.Left = 128;
			mServerTextBox.Width = 300;
		    mServerTextBox.MaxLength = 100;
			this.Controls.Add(mServerTextBox);
            #endregion

            #region Datasource Server port

            mServerPortLabel = new DxLabel(this.mContainerForm);
            mServerPortLabel.Text = "Puerto:";
            mServerPortLabel.Top = mServerLabel.Top + mServerLabel.Height + 5;
            mServerPortLabel.Left = 8;
            mServerPortLabel.Width = 70;
            this.Controls.Add(mServerPortLabel);

            mServerPortTextBox = new DxTextBox(this.mContainerForm);
            mServerPortTextBox.Top = mServerPortLabel.Top;
            mServerPortTextBox.Left = 128;
            mServerPortTextBox.Width = 300;
            // Seven characters bound the raw port text; DbPort and BuildSQLConnectionString still
            // parse it and drop a non-numeric value.
            mServerPortTextBox.MaxLength = 7;
            this.Controls.Add(mServerPortTextBox);

            #endregion

			#region Datasource User for connect
			mUserLabel = new DxLabel(this.mContainerForm);
			mUserLabel.Text = "Usuario:";
			mUserLabel.Left = 8;
			mUserLabel.Top = mServerPortLabel.Top + mServerPortLabel.Height + 5;
			mUserLabel.Width = 80;
			this.Controls.Add(mUserLabel);

			mUserTextBox = new DxTextBox(this.mContainerForm);
			mUserTextBox.Top = mUserLabel.Top;
			mUserTextBox.Left = 128;
			mUserTextBox.Width = 300;
            mUserTextBox.MaxLength = 100;
			this.Controls.Add(mUserTextBox);

			
			mUserPasswordLabel = new DxLabel(this.mContainerForm);
			mUserPasswordLabel.Text = "Contraseña:";
			mUserPasswordLabel.Top = mUserLabel.Top + mUserLabel.Height + 5;
			mUserPasswordLabel.Left = 8;
			mUserPasswordLabel.Width = 70;
			this.Controls.Add(mUserPasswordLabel);

			mUserPasswordTextBox = new DxTextBox(this.mContainerForm);
			mUserPasswordTextBox.Top = mUserPasswordLabel.Top;
			mUserPasswordTextBox.Left = 128;
			mUserPasswordTextBox.Width = 300;
            mUserPasswordTextBox.MaxLength = 100;
			mUserPasswordTextBox.PasswordChar = '*';
			this.Controls.Add(mUserPasswordTextBox);
			#endregion
		
			#region Datasource connection timeout

			mTimeoutLabel = new DxLabel(this.mContainerForm);
			mTimeoutLabel.Text = "Timeout:";
			mTimeoutLabel.Top = mUserPasswordLabel.Top + mUserPasswordLabel.Height + 5;
			mTimeoutLabel.Left = 8;
			mTimeoutLabel.Width = 70;
			this.Controls.Add(mTimeoutLabel);

			mTimeoutNumericUpDown = new DxNumericUpDown(this.mContainerForm);
			mTimeoutNumericUpDown.Top = mTimeoutLabel.Top;
			mTimeoutNumericUpDown.Left = 128;
			mTimeoutNumericUpDown.Width = 75;
			mTimeoutNumericUpDown.Minimum = 1;
			mTimeoutNumericUpDown.Maximum = 100;
			// The timeout defaults to 30 within a range of 1 to 100; DbTimeout reads it as whole
			// seconds.
			mTimeoutNumericUpDown.Value = 30;
			this.Controls.Add(mTimeoutNumericUpDown);

			DxLabel lSecondsLabel = new DxLabel(this.ContainerForm);
			// Placed 10 pixels right of the spinner's right edge, which is 128 + 75 = 203, so at
			// 213.
			lSecondsLabel.Left = this.mTimeoutNumericUpDown.Left + this.mTimeoutNumericUpDown.Width + 10;
			lSecondsLabel.AutoSize = true;
			lSecondsLabel.Text = "segundos";
			lSecondsLabel.Top = this.mTimeoutLabel.Top;
			this.Controls.Add(lSecondsLabel);
			#endregion

            #region Connect button
            mConnectRelationalButton = new DxButton(this.mContainerForm);
            mConnectRelationalButton.Text = "Conectarse";
            mConnectRelationalButton.Top = mTimeoutLabel.Top + mTimeoutLabel.Height + 5;
            // Right-aligns the button with the text boxes: 128 + 300 minus the button width;
            // PanelType repeats this when widths change.
            mConnectRelationalButton.Left = this.mUserPasswordTextBox.Left + this.mUserPasswordTextBox.Width - this.mConnectRelationalButton.Width;
            // The click only loads the database list; it does not store or test the other values.
            mConnectRelationalButton.Click += new EventHandler(ConnectToDataBase);
            this.Controls.Add(mConnectRelationalButton);
            #endregion

            #region Relational database name
            mDataBaseLabel = new DxLabel(this.mContainerForm);
			mDataBaseLabel.Top = mConnectRelationalButton.Top + mConnectRelationalButton.Height + 5;
			mDataBaseLabel.Left = 8;
			mDataBaseLabel.Text = "Base de Datos:";
			mDataBaseLabel.Width = 100;
			this.Controls.Add(mDataBaseLabel);

			mDataBaseComboBox = new DxComboBox(this.mContainerForm);
			mDataBaseComboBox.Top = mDataBaseLabel.Top;
			mDataBaseComboBox.Left = 128;
			mDataBaseComboBox.Width = 300;
			// Disabled until a database list is loaded or LoadInfo supplies a name, and DbName
			// returns "" while it stays disabled.
			mDataBaseComboBox.Enabled = false;
            // Name drops the trailing colon from the label text, so "Base de Datos:" becomes "Base
            // de Datos".
            mDataBaseComboBox.Name = this.mDataBaseLabel.Text.Substring(0, mDataBaseLabel.Text.Length - 1);
            mDataBaseComboBox.Mandatory = true;
			this.Controls.Add(mDataBaseComboBox); 
            #endregion

				
			this.Width = 450;
			this.Height = 400;		
		}//end of InitControl


		/// <summary>Reboot panel info</summary>
		public void Reboot()
		{
			// Only a combo that was enabled by a load is emptied and disabled again, which makes
			// DbName return "" afterwards.
			if (this.mDataBaseComboBox.Enabled)
			{
				this.mDataBaseComboBox.Items.Clear();
				this.mDataBaseComboBox.Enabled = false;
			}
		}//end of Reboot


		/// <summary>Database name for relational repositories of DBMS type</summary>
		public string DbName
		{
			get
			{
				// Returns the selected catalog only while the combo is enabled; an enabled combo
				// with no selection yields null from the cast.
				if (this.mDataBaseComboBox.Enabled)
					return (string)this.mDataBaseComboBox.SelectedItem;
				else
					return "";
			}
		}// end of DbName


		/// <summary>Database catalog for relational repositories of MySql</summary>
		public string DbCatalog
		{
			get
			{				
				return "";
			}
		}// end of DbCatalog


        /// <summary>Database user name</summary>
        public string DbUserName
        {
            get
            {
                return this.mUserTextBox.Text;
            }
        }

       

        /// <summary>Database user name passwrd</summary>
        public string DbUserPassword
        {
            get
            {
                return this.mUserPasswordTextBox.Text;
            }
        }

        /// <summary>Database password. Not used by this panel.</summary>
        public string DbPassword
        {
            get
            {
                return "";
            }
        }

        /// <summary>Database TCP/IP address if needed.(Usually is the server name)</summary>
        public string DbIPAddress
        {
            get
            {
                    return this.mServerTextBox.Text;
            }
        }// end of DbIPAddress

        
        /// <summary>Database connection port</summary>
        public string DbPort
        {
            get
            {
                string strPuerto = "";

                // A blank field yields ""; otherwise the text is parsed, so " 0080" gives "80" and
                // "abc" gives "" through the catch.
                if (this.mServerPortTextBox.Text.Trim() != "")
                {
                    try
                    {
                        int puerto = int.Parse(this.mServerPortTextBox.Text);
                        strPuerto = puerto.ToString();
                    }
                    catch (Exception ex)
                    {
                        strPuerto = "";
                    }


                }
                return strPuerto;

            }
        }// end of DbPort


        /// <summary>Connection TimeOut. Seconds</summary>
        public int DbTimeout
        {
            get
            {
                return (int)this.mTimeoutNumericUpDown.Value;
            }
        }// end of DbTimeout


        /// <summary>Get DB type</summary>
        public SgDataSourceDbType DbType
        {
            get
            {
                return SgDataSourceDbType.STANDARD;
            }
        }// end of DbType


		/// <summary>Get DB Dbms</summary>
		public SgDataSourceDbDbms DbDbms
		{
            get
            {
                // With no parent wizard this falls back to MYSQL, which also drives CsProvider and
                // BuildRelationalConnectionString.
                if (this.mParentWizardControl == null)
                {
                    return SgDataSourceDbDbms.MYSQL;
                }
                return mParentWizardControl.TypeWizardPage.Dbms;
            }
		}// end of DbDbms


        /// <summary>Database connection provider</summary>
        /// <remarks>Usually for Sql Server this valie are the last value of providers keys</remarks>                
        public string CsProvider
        {

            get
            {
                
                // Any DBMS other than the two listed returns "".
                switch (this.DbDbms)
                {
                    case SgDataSourceDbDbms.SQL_SERVER:
                        return "SQLOLEDB.1";
                    case SgDataSourceDbDbms.MYSQL:
                        return "MySQL ODBC 3.51 Driver";
                }
                return "";
                 

            }
           
           
        }// end of CsProvider



        /// <summary>Is Windows authentication used?</summary>
        public int CsIsWinAuth
        {

            get
            {
                // Returns 1 when user and password are both blank after trimming, the same test
                // the SQL_SERVER branch of BuildRelationalConnectionString uses to choose
                // integrated security.
                if (((this.mUserTextBox.Text.Trim().Equals("")) && (mUserPasswordTextBox.Text.Trim().Equals(""))) == true)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }                
            }
          
        }// end of CsIsWinAuth


        /// <summary>Is Connection String end point used?</summary>
        public int CsIsUseConnectionString
        {

            get
            {
                return 0;
            }
           
        }// end of CsIsUseConnectionString


        /// <summary>Connect to datasource.</summary>
        /// <remarks>
        /// Used to load DB name into mDataBaseComboBox.
        /// </remarks>
        protected void ConnectToDataBase(object aSource, EventArgs aEvent)
        {
            // Delegates to the list loader, which reports failures itself in a message box.
            this.GetDataBasesList();
        }// end of ConnectToDataBase


        /// <summary>Select state status</summary>
        public bool Selected
        {
            set
            {
                mSelected = value;
            }

            get
            {
                return this.mSelected;
            }
        }// end of Selected


        /// <summary>Datasource name</summary>
        public string DataSourceName
        {

            get
            {
                // This panel keeps no data source name, so callers always get null here.
                return null;
            }

        }// end of DataSourceName


        /// <summary>Get DataBaseComboBox</summary>
        public DxComboBox DataBaseComboBox
        {
            get
            {
                return this.mDataBaseComboBox;
            }
        }// end of DataBaseComboBox


        /// <summary>Build relational DBMS connection string</summary>
        /// <param name="sDBMS">Relational DBMS type</param>
        /// <param name="sDataBase">Relational DataBase name</param>
        /// <returns>Connection string</returns>
        private string BuildRelationalConnectionString(SgDataSourceDbDbms sDBMS, string sDataBase)
        {
            string lConnectString = "";
            
            // DBMS values not handled here leave the string as "".
            switch(sDBMS)
            {

                case SgDataSourceDbDbms.INFORMIX:
                   lConnectString = this.BuildIFXConnectionString("MSDASQL.1",
                       this.mServerTextBox.Text,
                       this.mServerPortTextBox.Text,
                       sDataBase,
                       this.mUserTextBox.Text,
                       this.mUserPasswordTextBox.Text);
                    break;

                case SgDataSourceDbDbms.MYSQL:
                    lConnectString = this.BuildMysqlConnectionString("MSDASQL.1",
                            this.mServerTextBox.Text,
                            this.mServerPortTextBox.Text, 
                            sDataBase,
                            this.mUserTextBox.Text,
                            this.mUserPasswordTextBox.Text);
                    break;

               case SgDataSourceDbDbms.SQL_SERVER:
                    {
                    // Blank user and password mean integrated security, so the credentials are
                    // left out of the string.
                    bool IsWinAuth = ((this.mUserTextBox.Text.Trim().Equals("")) && (mUserPasswordTextBox.Text.Trim().Equals("")));
                    if (IsWinAuth)
                    {
                        lConnectString = this.BuildSQLConnectionString ( "SQLOLEDB.1",
                            this.mServerTextBox.Text,
                            sDataBase,
                            true,
                            "",
                            "");
                    }
                    else
                    {
                        lConnectString = this.BuildSQLConnectionString("SQLOLEDB.1",
                            this.mServerTextBox.Text,
                            sDataBase,
                            false,
                            this.mUserTextBox.Text,
                            this.mUserPasswordTextBox.Text);
                    }
                    
                   }
                   break;
                
            }//end of switch

            return lConnectString;

        }//end of BuildRelationalConnectionString

        private string BuildMysqlConnectionString(string provider, string server, string port, string database, string user, string password)
        {
            // With both user and password blank this returns null rather than a string.
            if (((user.Trim().Equals("")) && (password.Trim().Equals(""))) == true)
                return null;

            // Driver options go inside a quoted Extended Properties value; appending null adds
            // nothing, so blank database, user or password keys are simply left out. Example:
            // server "h", port "3306", no database, user "u", password "p" gives
            // Provider=MSDASQL.1;Extended Properties="DRIVER={MySQL ODBC 3.51
            // Driver};SERVER=h;PORT=3306;OPTION=3;USER=u;PASSWORD=p".
            string lConnString = "Provider=" + provider + ";Extended Properties=\"";
            string lDriver = "DRIVER={MySQL ODBC 3.51 Driver}";
            lDriver += (";SERVER=" + server);
            lDriver += (";PORT=" + port);
            lDriver += ";OPTION=3";
            lDriver += (database.Trim().Equals("")) ? null : (";DATABASE=" + database);
            lDriver += (user.Trim().Equals(""))     ? null : (";USER=" + user);
            lDriver += (password.Trim().Equals(""))  ? null : (";PASSWORD=" + password);
            lConnString += lDriver + "\"";
            return lConnString;
        }

        private string BuildIFXConnectionString(string provider, string server, string port, string database, string user, string password)
        {
            // Same rule as the MySQL builder: no user and no password returns null.
            if (((user.Trim().Equals("")) && (password.Trim().Equals(""))) == true)
                return null;

            string lConnString = "Provider=" + provider + ";Extended Properties=\"";
            // HOST comes from the server argument and the database, user and password keys are
            // added only when non-blank; the port argument is not written into this string.
            string lDriver = "DRIVER={IBM INFORMIX 3.82 32 BIT}";
            lDriver += (database.Trim().Equals("")) ? null : (";DB=" + database);
            lDriver += (";HOST=" + server);
            lDriver += (";SRVR=IDS");
            lDriver += (";SERV=turbo");
            lDriver += (";PRO=onsoctcp");
            lDriver += (user.Trim().Equals("")) ? null : (";UID=" + user);
            lDriver += (password.Trim().Equals("")) ? null : (";PWD=" + password);
            lConnString += lDriver + "\"";
            return lConnString;
        }

        /// <summary>Connects to the server and loads its database list</summary>
		private void getSqlServerDataBasesList()
		{

			// An empty database name means no database key is written, so the connection targets
			// the server alone, which is enough to read its catalog list.
			string lConnectString = BuildRelationalConnectionString(this.DbDbms, "");

			ADODB.Connection lConnection = new ADODB.ConnectionClass();
			lConnection.ConnectionString = lConnectString;
			// The open uses a fixed 15 seconds, not the value of DbTimeout.
			lConnection.ConnectionTimeout = 15;
			
            try
			{
				// The string is also passed to Open directly, with empty user and password
				// arguments because the credentials are already inside it.
				lConnection.Open(lConnectString, "", "", -1);
				LoadRelationalDatabaseList(lConnection);
				lConnection.Close();
				lConnection = null;
			}
			catch(Exception)
			{
				// Any failure, whether on open or while reading the catalogs, shows a single
				// generic error and disables the combo, so DbName then returns "".
				MessageBox.Show(this.ContainerForm, "Datos incorrectos", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				this.mDataBaseComboBox.Enabled = false;
			}
		
		}//end of getSqlServerDatabasesList()
		
		
	    /// <summary>Retrieve database name list</summary>
	    private void GetDataBasesList()
	    { 
				// Every DBMS goes through the same loader; the DBMS-specific part lives in
				// BuildRelationalConnectionString.
				getSqlServerDataBasesList();
		}// end of getDataBasesList
		

		/// <summary>Builds the SQL Server connection string</summary>
        private string BuildSQLConnectionString(string p_Provider, string p_DataSource, string pstr_Database, bool p_IsWinAuth, string p_UserID, string p_Password)
        {
            string lstrDatabase;
            // The database name is compared untrimmed, so only an exactly empty string omits the
            // Database key.
            if (pstr_Database != "")
            {
                lstrDatabase = ";Database=" + pstr_Database;
            }
            else
            {
                lstrDatabase = "";
            }

            string lstrUserPasswd;
            if (p_IsWinAuth)
            {
                lstrUserPasswd = ";Integrated Security=SSPI";
            }
            else
            {
                lstrUserPasswd = ";User ID=" + p_UserID + ";Password=" + p_Password;
            }

            // A numeric port is appended to the data source after a comma, e.g. server "db1" with
            // port "1433" gives "db1,1433"; a port that fails to parse is ignored and the server
            // is used alone.
            if (!this.mServerPortTextBox.Text.Trim().Equals(""))
            {
                try
                {
                    int puerto = int.Parse(this.mServerPortTextBox.Text.Trim());
                    p_DataSource = p_DataSource + "," + puerto.ToString();
                }
                catch (Exception ex)
                {
                }
            }

            return "Provider=" + p_Provider + ";Data Source=" + p_DataSource
                + ";Network Library=DBMSSOCN" + lstrDatabase + lstrUserPasswd;
        }//end of BuildSQLConnectionString(string p_Provider, string p_DataSource, bool p_IsWinAuth, string p_UserID, string p_Password)
		

		/// <summary>Fill DB name into database combo</summary>
		private void LoadRelationalDatabaseList(ADODB.Connection objConnection)
		{
			// Reads the catalogs schema; each row's CATALOG_NAME becomes one combo item.
			ADODB.Recordset objRs = objConnection.OpenSchema(ADODB.SchemaEnum.adSchemaCatalogs, null, Missing.Value);
			// The current text is captured before Clear because clearing loses it. With a previous
			// "sales" and a list of master and sales, index 1 is reselected; when the name is
			// absent IndexOf gives -1, which Math.Max turns into 0, the first catalog.
			string lSelectedCatalog = mDataBaseComboBox.Text;
			mDataBaseComboBox.Items.Clear();
			// Enabled before filling; an empty list disables it again below.
			this.mDataBaseComboBox.Enabled = true;

			while (! objRs.EOF) 
			{
				string lCatalogName = (string)objRs.Fields["CATALOG_NAME"].Value;
				mDataBaseComboBox.Items.Add(lCatalogName);
				objRs.MoveNext();
			}

			// the database chosen before (or stored) stays chosen
			if (mDataBaseComboBox.Items.Count > 0)
				mDataBaseComboBox.SelectedIndex = Math.Max(0, mDataBaseComboBox.Items.IndexOf(lSelectedCatalog));
			else
				this.mDataBaseComboBox.Enabled = false;

			// The recordset is closed here, and the caller closes the connection afterwards.
			objRs.Close();
		}//end of LoadRelationalDatabaseList(ADODB.Connection objConnection)
		


		/// <summary>Loads the connection info of a standard repository model</summary>
		public void LoadInfo(SgRepositoryModel aModel)
		{
			// Models of any other DBMS type leave the panel unchanged.
			if(aModel.Type != SgDataSourceDbDbms.MySql && aModel.Type != SgDataSourceDbDbms.SqlServer)
				return;

			mServerTextBox.Text = aModel.Server;
			mServerPortTextBox.Text = aModel.Port;
			mUserTextBox.Text = aModel.UserName;
			mUserPasswordTextBox.Text = aModel.UserPassword;

			// Items.Add returns the new index, so the stored name is both added and selected, and
			// enabling the combo lets DbName return it without connecting. A later connect keeps
			// it selected if the server lists it.
			this.mDataBaseComboBox.SelectedIndex = this.mDataBaseComboBox.Items.Add(aModel.DbName);
			this.mDataBaseComboBox.Enabled = true;
			// The stored timeout goes into the spinner, whose range is 1 to 100.
			mTimeoutNumericUpDown.Value = aModel.Timeout;
		}// end of LoadInfo


		/// <summary>Mandatary attribute</summary>
		public bool Mandatary
		{
			set
			{
				mMandatory = value;
				// Mirrors the flag onto the database combo, the only control here marked
				// mandatory.
				if (mMandatory)
					mDataBaseComboBox.Mandatory = true;
				else
					mDataBaseComboBox.Mandatory = false;
			}

			get
			{
				return mMandatory;
			}
		}// end of Mandatary


		public DxPanelType PanelType
		{
			set
			{
				this.mPanelType = value;

				// Adapt this panel depending of new panel type
				int lControlWidth = 300;
				// MASTER uses 250 pixels and every other type 300.
				if (value == DxPanelType.MASTER)
					lControlWidth = 250;

				mServerTextBox.Width = lControlWidth;
				mServerPortTextBox.Width = lControlWidth;
				mUserTextBox.Width = lControlWidth;
				mUserPasswordTextBox.Width = lControlWidth;

				// Re-aligns the button to the new right edge of the text boxes, e.g. 128 + 250
				// minus the button width for MASTER.
				mConnectRelationalButton.Left = this.mUserPasswordTextBox.Left + this.mUserPasswordTextBox.Width - this.mConnectRelationalButton.Width;
				this.mDataBaseComboBox.Width = lControlWidth;

			}

			get
			{
				return this.mPanelType;
			}

		}// end of PanelType
	}//end of SgClStandardConnectionParametersPanel
}//end of namespace
