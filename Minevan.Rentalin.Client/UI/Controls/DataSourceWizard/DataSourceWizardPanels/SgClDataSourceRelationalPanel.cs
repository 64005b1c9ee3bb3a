/*
 * Collects server, port, user and password for a relational database, lists that server's
 * databases in a combo box, and exposes the chosen settings through ISgClDataSourceParameters. The
 * connect button runs ConnectToDataBase, which builds a connection string without a database for
 * the DBMS picked on the parent wizard's type page. It opens that string through ADODB and fills
 * the combo from the catalog schema. The combo's Enabled flag marks a successful listing: DbName
 * reads the selection only while it is enabled, and Reboot clears and disables it. The parameter
 * properties read the text boxes on every call, so they reflect edits made after connecting.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using ADODB;

using Minevan.Core;
using Minevan.Core.App;
using Minevan.Core.Db;
using Minevan.Core.UI;

using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceWizard.DataSourceWizardPanels
{
	public class SgClDataSourceRelationalPanel : DxPanel, ISgClDataSourceParameters
	{

		/// <summary>
		/// Source of the DBMS name (TypeWizardPage) and the query text
		/// (DataSourceConsultWizardPage) that DbDbms and CsCommandText read.
		/// </summary>
		protected SgClDataSourceWizardControl mParentWizardControl;

		protected DxLabel		mServerLabel;
		protected DxTextBox		mServerTextBox;

		protected DxLabel		mServerPortLabel;
		protected DxTextBox		mServerPortTextBox;

		protected DxLabel		mUserLabel;
		protected DxTextBox		mUserTextBox;

		protected DxLabel		mUserPasswordLabel;
		protected DxTextBox		mUserPasswordTextBox;

		protected DxLabel		mDataBaseLabel;
		protected DxComboBox	mDataBaseComboBox;

		protected DxButton		mConnectRelationalButton;

		/// <summary>
		/// Backing field for Selected; this class only stores it and returns it through the
		/// property.
		/// </summary>
		protected bool mSelected = false;

		public SgClDataSourceRelationalPanel(SgClDataSourceWizardControl aControl, DxForm aContainerForm) : base(aContainerForm)
		{
			mParentWizardControl = aControl;
			InitControl();
		}

		/// <summary>
		/// Each row's Top is the previous label's Top plus its Height plus 5, so the rows stack
		/// downward in order. The input controls share Left 128 and Width 300.
		/// </summary>
		private void InitControl()
		{
			mServerLabel = new DxLabel(mContainerForm);
			mServerLabel.Text = "Servidor:";
			mServerLabel.Left = 8;
			mServerLabel.Top  = 18;
			mServerLabel.Width = 80;
			this.Controls.Add(mServerLabel);

			mServerTextBox = new DxTextBox(mContainerForm);
			mServerTextBox.Top = mServerLabel.Top;
			mServerTextBox.Left = 128;
			mServerTextBox.Width = 300;
			mServerTextBox.MaxLength = 100;
			this.Controls.Add(mServerTextBox);

			mServerPortLabel = new DxLabel(mContainerForm);
			mServerPortLabel.Text = "Puerto:";
			mServerPortLabel.Top = mServerLabel.Top + mServerLabel.Height + 5;
			mServerPortLabel.Left = 8;
			mServerPortLabel.Width = 70;
			this.Controls.Add(mServerPortLabel);

			mServerPortTextBox = new DxTextBox(mContainerForm);
			mServerPortTextBox.Top = mServerPortLabel.Top;
			mServerPortTextBox.Left = 128;
			mServerPortTextBox.Width = 300;
			mServerPortTextBox.MaxLength = 7;
			this.Controls.Add(mServerPortTextBox);

			mUserLabel = new DxLabel(mContainerForm);
			mUserLabel.Text = "Usuario:";
			mUserLabel.Left = 8;
			mUserLabel.Top  = mServerPortLabel.Top + mServerPortLabel.Height + 5;
			mUserLabel.Width = 80;
			this.Controls.Add(mUserLabel);

			mUserTextBox = new DxTextBox(mContainerForm);
			mUserTextBox.Top = mUserLabel.Top;
			mUserTextBox.Left = 128;
			mUserTextBox.Width = 300;
			mUserTextBox.MaxLength = 100;
			this.Controls.Add(mUserTextBox);

			mUserPasswordLabel = new DxLabel(mContainerForm);
			mUserPasswordLabel.Text = "Contraseña:";			
			mUserPasswordLabel.Top = mUserLabel.Top + mUserLabel.Height + 5;
			mUserPasswordLabel.Left = 8;
			mUserPasswordLabel.Width = 70;
			this.Controls.Add(mUserPasswordLabel);

			mUserPasswordTextBox = new DxTextBox(mContainerForm);
			mUserPasswordTextBox.Top = mUserPasswordLabel.Top;
			mUserPasswordTextBox.Left = 128;
			mUserPasswordTextBox.Width = 300;
			mUserPasswordTextBox.PasswordChar = '*';
			mUserPasswordTextBox.MaxLength = 100;
			this.Controls.Add(mUserPasswordTextBox);

			mConnectRelationalButton = new DxButton(mContainerForm);
			mConnectRelationalButton.Text = "Conectarse";
			mConnectRelationalButton.Top = mUserPasswordLabel.Top + mUserPasswordLabel.Height + 5;
			// Right-aligns the button with the password box: its right edge lands at 128 + 300 =
			// 428 whatever the button's width.
			mConnectRelationalButton.Left = mUserPasswordTextBox.Left + mUserPasswordTextBox.Width - mConnectRelationalButton.Width;
			mConnectRelationalButton.Click += new EventHandler(ConnectToDataBase);
			this.Controls.Add(mConnectRelationalButton);

			mDataBaseLabel		= new DxLabel(mContainerForm);
			mDataBaseLabel.Top  = mConnectRelationalButton.Top + mConnectRelationalButton.Height + 5;
			mDataBaseLabel.Left = 8;
			mDataBaseLabel.Text = "Base de Datos:";
			mDataBaseLabel.Width = 100;
			this.Controls.Add(mDataBaseLabel);

			mDataBaseComboBox = new DxComboBox(mContainerForm);
			mDataBaseComboBox.Top = mDataBaseLabel.Top;
			mDataBaseComboBox.Left = 128;
			mDataBaseComboBox.Width = 300;
			// Stays disabled until LoadRelationalDatabaseList finds at least one catalog.
			mDataBaseComboBox.Enabled = false;
			// Drops the label's trailing colon, so the Name becomes "Base de Datos".
			mDataBaseComboBox.Name = mDataBaseLabel.Text.Substring(0, mDataBaseLabel.Text.Length - 1);
			mDataBaseComboBox.Mandatory = true;
			this.Controls.Add(mDataBaseComboBox);

			Width  = 450;  
			Height = 400; 
		}

		/// <summary>
		/// Only acts when a listing had succeeded; a disabled combo is already in the reset state.
		/// </summary>
		public void Reboot()
		{
			if(mDataBaseComboBox.Enabled)
			{
				mDataBaseComboBox.Items.Clear();
				mDataBaseComboBox.Enabled = false;
			}
		}
		#region ISgClDataSourceParameters Members

		/// <summary>
		/// Accepts every query; no extra check is applied for relational sources.
		/// </summary>
		public bool ExtraCheckSqlQuery(string aQuery, ref string aMessage)
		{
			return true;
		}

		public string DbName
		{
			get
			{
				// A disabled combo means no successful listing, so an empty string is returned
				// even if stale items remain.
				if(mDataBaseComboBox.Enabled)
					return (string)mDataBaseComboBox.SelectedItem;
				else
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
				return mUserTextBox.Text;
			}
		}
		public string DbUserPassword
		{
			get
			{
				return mUserPasswordTextBox.Text;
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
				return mServerTextBox.Text;
			}
		}
		/// <summary>
		/// Blank text or text int.Parse rejects both yield -1: "5432" gives 5432, "" gives -1,
		/// "abc" gives -1.
		/// </summary>
		public int DbPort
		{
			get
			{
				int port = -1;
				if(mServerPortTextBox.Text.Trim() != "")
				{
					try {port = int.Parse(mServerPortTextBox.Text);}
					catch(Exception){port = -1;}
				}
				return port;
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
				return SgDataSourceDbType.Relational;
			}
		}
		public SgDataSourceDbDbms DbDbms
		{
			get
			{
				// Maps the name picked on the type page to the enum; any other name gives None,
				// which makes CsConnectionString and CsProvider return empty strings.
				switch(mParentWizardControl.TypeWizardPage.DataSourceDbms)
				{
					case "SqlServer":
						return SgDataSourceDbDbms.MsSql;
					case "MySql":
						return SgDataSourceDbDbms.MySQL;
					case "Oracle":
						return SgDataSourceDbDbms.Oracle;
					case "PostgreSql":
						return SgDataSourceDbDbms.Postgres;
					default:
						return SgDataSourceDbDbms.None;
				}
			}
		}
		public string CsCommandText
		{
			get
			{
				return mParentWizardControl.DataSourceConsultWizardPage.QueryText.Text.Trim();
			}
		}
		public string CsDataMember
		{
			get
			{
				return "";
			}
		}
		public string CsConnectionString
		{
			get
			{
				// Oracle and None fall to the default case and produce an empty string. The other
				// cases pass the current selection, which is null when nothing is selected.
				switch(DbDbms)
				{
					case SgDataSourceDbDbms.MsSql:
						return BuildRelationalConnectionString(SgDataSourceDbDbms.MsSql, (string) mDataBaseComboBox.SelectedItem);
					case SgDataSourceDbDbms.MySQL:
						return BuildRelationalConnectionString(SgDataSourceDbDbms.MySQL, (string) mDataBaseComboBox.SelectedItem);
					case SgDataSourceDbDbms.Postgres:
						return BuildRelationalConnectionString(SgDataSourceDbDbms.Postgres, (string) mDataBaseComboBox.SelectedItem);
					default:
						return "";
				}
			}
		}
		public string CsProvider
		{
			get
			{
				// For MySQL and PostgreSQL this returns the ODBC driver name, while
				// BuildRelationalConnectionString uses MSDASQL.1 as the provider for both.
				switch(DbDbms)
				{
					case SgDataSourceDbDbms.MsSql:
						return "SQLOLEDB.1";
					case SgDataSourceDbDbms.MySQL:
						return "MySQL ODBC 3.51 Driver";
					case SgDataSourceDbDbms.Postgres:
						return "PostgreSQL";
					default:
						return "";
				}
			}
		}
		public int CsIsWinAuth
		{
			get
			{
				// Applies the same test as bWinAuth in BuildRelationalConnectionString: 1 only
				// when both user and password are blank after trimming.
				return (mUserTextBox.Text.Trim().Equals("") && mUserPasswordTextBox.Text.Trim().Equals("") ? 1 : 0);
			}
		}
		public int CsIsUseConnectionString
		{
			get
			{
				return 0;
			}
		}

		protected void ConnectToDataBase(object aSource, EventArgs aEvent)
		{
			GetDataBasesList();
		}

		#endregion

		#region ISgClDataSourceWizardPanel Members

		public bool Selected
		{
			get
			{
				return mSelected;
			}
			set
			{
				mSelected = value;
			}
		}

		#endregion

		#region ISgClDataSourceParameters Members


		public string DataSourceName
		{
			get { return null; }
		}

		#endregion

		public DxComboBox DataBaseComboBox
		{
			get { return mDataBaseComboBox; }
		}

		/// <summary>
		/// Picks a per-DBMS builder. Any DBMS without a case leaves the initial empty string.
		/// </summary>
		private string BuildRelationalConnectionString(SgDataSourceDbDbms  sDBMS, string sDataBase)
		{
			string sConnectionString = "";

			switch(sDBMS)
			{
				case SgDataSourceDbDbms.MySQL:
					sConnectionString = BuildMysqlConnectionString("MSDASQL.1", mServerTextBox.Text, mServerPortTextBox.Text, sDataBase, mUserTextBox.Text, mUserPasswordTextBox.Text);
					break;

				case SgDataSourceDbDbms.MsSql:
					// Blank credentials switch SQL Server to integrated authentication and pass
					// empty user and password.
					bool bWinAuth = (mUserTextBox.Text.Trim().Equals("") && mUserPasswordTextBox.Text.Trim().Equals(""));
					if (bWinAuth)
						sConnectionString = BuildSQLConnectionString("SQLOLEDB.1", mServerTextBox.Text, sDataBase, true, "", "");
					else
						sConnectionString = BuildSQLConnectionString("SQLOLEDB.1", mServerTextBox.Text, sDataBase, false, mUserTextBox.Text, mUserPasswordTextBox.Text);

					break;

				case SgDataSourceDbDbms.Postgres:
					sConnectionString = BuildPostgresqlConnectionString("MSDASQL.1", mServerTextBox.Text, mServerPortTextBox.Text, sDataBase, mUserTextBox.Text, mUserPasswordTextBox.Text);
					break;
			}

			return sConnectionString;
		}
		private string BuildMysqlConnectionString(string provider, string server, string port, string database, string user, string password)
		{
			// With both credentials blank there is no other authentication path, so null is
			// returned instead of a string.
			if(user.Trim().Equals("") && password.Trim().Equals(""))
				return null;

			string connectionString = "Provider=" + provider + ";Extended Properties=\"";

			string prov = "";
			prov = "DRIVER={MySQL ODBC 3.51 Driver}";
			prov += ";SERVER=" + server;
			prov += ";PORT=" + port;
			prov += ";OPTION=3";
			// Appending a null string adds nothing, so each blank optional part is left out. For
			// example, server h, port 3306, database d, user u, password p gives
			// Provider=MSDASQL.1;Extended Properties="DRIVER={MySQL ODBC 3.51
			// Driver};SERVER=h;PORT=3306;OPTION=3;DATABASE=d;USER=u;PASSWORD=p".
			prov += database.Trim().Equals("") ? (string) null : ";DATABASE=" + database;
			prov += user.Trim().Equals("") ? (string) null : ";USER=" + user;
			prov += password.Trim().Equals("") ? (string) null : ";PASSWORD=" + password;

			connectionString += prov + "\"";

			return connectionString;
		}
		private string BuildPostgresqlConnectionString(string provider, string server, string port, string database, string user, string password)
		{
			if(user.Trim().Equals("") && password.Trim().Equals(""))
				return null;

            string connectionString = "Provider=" + provider + ";Extended Properties=\"";

			string prov = "";
            prov = "DRIVER={PostgreSQL}";
			prov += ";SERVER=" + server;
			prov += ";PORT=" + port;
			// Same shape as the MySQL builder, but without OPTION and with UID and PWD keys
			// instead of USER and PASSWORD.
			prov += database.Trim().Equals("") ? (string) null : ";DATABASE=" + database;
			prov += user.Trim().Equals("") ? (string) null : ";UID=" + user;
			prov += password.Trim().Equals("") ? (string) null : ";PWD=" + password;

			connectionString += prov + "\"";

			return connectionString;
		}
		/// <summary>
		/// Puts DB before HOST and adds the fixed SRVR, SERV and PRO values. Port is accepted but
		/// not written into the string.
		/// </summary>
		private string BuildIFXConnectionString(string provider, string server, string port, string database, string user, string password)
		{
			if(user.Trim().Equals("") && password.Trim().Equals(""))
				return null;

            string connectionString = "Provider=" + provider + ";Extended Properties=\"";

			string prov = "";
            prov = "DRIVER={IBM INFORMIX 3.82 32 BIT}";
            prov += database.Trim().Equals("") ? (string)null : ";DB=" + database;
			prov += ";HOST=" + server;
            prov += ";SRVR=IDS";
            prov += ";SERV=turbo";
            prov += ";PRO=onsoctcp";
            prov += user.Trim().Equals("") ? (string) null : ";UID=" + user;
			prov += password.Trim().Equals("") ? (string) null : ";PWD=" + password;

            connectionString += prov + "\"";

			return connectionString;
		}

		private void getSqlServerDataBasesList()
		{
			// An empty database name leaves the Database part out, so the connection lands on the
			// server's default and can list every catalog.
			string connectionString = BuildRelationalConnectionString(this.DbDbms, "");
			ADODB.Connection objConnection = new ADODB.Connection();
			objConnection.ConnectionString = connectionString;
			// ADO measures this in seconds, so an unreachable server fails after about 15 seconds.
			objConnection.ConnectionTimeout = 15;            
			try
			{
				// User and password go in as empty arguments because the credentials are already
				// inside the connection string.
				objConnection.Open(connectionString, "", "", -1);
				LoadRelationalDatabaseList(objConnection);				
				objConnection.Close();
				objConnection = null;
			}
			catch(Exception e)
			{
				// The full exception goes only to the debug log, while the user sees a generic
				// message.
				DxApplication.Application.Log.Write(this, "Exception: " + e, DxLogLevel.Debug);
				MessageBox.Show(this.ContainerForm, "Datos incorrectos", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error ); 
				// Disabling without clearing keeps any earlier items visible, but DbName then
				// returns an empty string.
				this.mDataBaseComboBox.Enabled = false;
			}
		}

		private void GetDataBasesList()
		{
			getSqlServerDataBasesList();
		}
		
		private string BuildSQLConnectionString(string p_Provider, string p_DataSource, string pstr_Database, bool p_IsWinAuth, string p_UserID, string p_Password)
		{
			string dataBase;
			string userPassword;

			// An empty name gives no Database part, which is how getSqlServerDataBasesList asks
			// for the server as a whole.
			dataBase = pstr_Database!=""?";Database="+pstr_Database:"";
			userPassword = p_IsWinAuth?";Integrated Security=SSPI":";User ID="+p_UserID+";Password="+p_Password;

			// A valid port is appended after a comma. For example, server db1 with port 1433,
			// database Sales, user app and password x gives Provider=SQLOLEDB.1;Data
			// Source=db1,1433;Network Library=DBMSSOCN;Database=Sales;User ID=app;Password=x. An
			// unparsable port is silently ignored.
			if(!mServerPortTextBox.Text.Trim().Equals(""))
			{
				try {int port = int.Parse(mServerPortTextBox.Text.Trim());
					p_DataSource = p_DataSource + "," +  port.ToString();
					} catch(Exception){;}
			}
			return "Provider=" + p_Provider + ";Data Source=" + p_DataSource + ";Network Library=DBMSSOCN" + dataBase + userPassword;
		}

		private void LoadRelationalDatabaseList(ADODB.Connection objConnection)
		{
			// The catalogs schema returns one row per database, and its CATALOG_NAME column holds
			// the name.
			Recordset rs = objConnection.OpenSchema(ADODB.SchemaEnum.adSchemaCatalogs, null, Missing.Value);
            
			this.mDataBaseComboBox.Items.Clear();
			// Enabled is set before filling and is then undone below if the schema returned no
			// rows.
			this.mDataBaseComboBox.Enabled = true;
			
			while (!rs.EOF)
			{
				string dataBaseName  = (string)rs.Fields["CATALOG_NAME"].Value;
				this.mDataBaseComboBox.Items.Add(dataBaseName);
				rs.MoveNext();
			}

			// Preselecting the first database means DbName and CsConnectionString have a value
			// without further user action.
			if(this.mDataBaseComboBox.Items.Count > 0)
				this.mDataBaseComboBox.SelectedIndex = 0;
			else
				this.mDataBaseComboBox.Enabled = false;

			rs.Close();
		}

		private void LoadPostgresqlDatabaseList()
		{
            // Connects to template0 with a 30-second timeout, and int.Parse requires the port box
            // to hold a number.
            DxPostgreSqlDbConnector connector = new DxPostgreSqlDbConnector(this.mServerTextBox.Text, int.Parse(this.mServerPortTextBox.Text), "template0", this.mUserTextBox.Text, mUserPasswordTextBox.Text, 30, false);
            DataSet dts = connector.ExecuteQuery("SELECT datname FROM pg_database");

            ArrayList al = new ArrayList();

            int cantidad = dts.Tables[0].Rows.Count;
            if(cantidad == 0)
                return;

            DataRow row;
            for (int i = 0; i < cantidad; i++)
            {
                row = dts.Tables[0].Rows[i];
                // Leaves out every database whose name begins with "template", such as template0
                // and template1.
                if (!((string)row["datname"]).StartsWith("template"))
                    al.Add((string)row["datname"]);
            }

            if (al.Count > 0)
            {
                foreach (string s in al)
                {
                    this.mDataBaseComboBox.Items.Add(s);
                }
            }

            // New names are appended to whatever the combo already holds, and the first entry is
            // selected. The combo is not enabled here; it is only disabled when empty.
            if (this.mDataBaseComboBox.Items.Count > 0)
                this.mDataBaseComboBox.SelectedIndex = 0;
            else
                this.mDataBaseComboBox.Enabled = false;

            connector.Close();
		}
		
	}
}
