/*
 * A property panel where the user edits the server, port, user and password for a relational data
 * source, then picks a database from a list read from the server. The text boxes and the combo box
 * are filled from the SgDataSourceModel at construction, and the ISgClDataSourceParameters
 * properties read the current control values back. The connect button builds a SQL Server
 * connection string without a database, opens it through ADODB and fills the combo box from the
 * server's catalog list. Each text edit notifies the consult tab page, so ConsultTabPage has to be
 * set before the user types.
 */
using System;
using System.Windows.Forms;
using Crownwood.Magic.Controls;
using Minevan.Core.UI;
using Minevan.Rentalin.Common;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI.Controls.DataSourceWizard.DataSourceWizardPanels;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceProperties.DataSourcePropertiesPanels
{
	/// <summary>
	/// This class provide a panel for relational datasource parameters edition.
	/// </summary>
	public class SgClDataSourceRelationalPanel : DxPanel, ISgClDataSourceParameters
	{
		protected DxIDETabControl					mParentTabControl;
		protected SgDataSourceModel					mDataSourceModel;
		protected DxLabel							mServerLabel;
		protected DxTextBox							mServerTextBox;
		protected DxLabel							mServerPortLabel;
		protected DxTextBox							mServerPortTextBox;
		protected DxLabel							mUserLabel;
		protected DxTextBox							mUserTextBox;
		protected DxLabel							mUserPasswordLabel;
		protected DxTextBox							mUserPasswordTextBox;
		protected DxLabel							mDataBaseLabel;
		protected DxComboBox						mDataBaseComboBox;
		protected DxButton							mConnectRelationalButton;

		protected SgClDataSourceConsultTabPage		mConsultTabPage;

		public SgClDataSourceRelationalPanel(DxForm aContainerForm, SgDataSourceModel aModel)
			: base(aContainerForm)
		{
			// The model is stored before InitControl runs because InitControl reads its values to
			// fill the controls.
			mDataSourceModel = aModel;
			InitControl();
		}


		private void InitControl()
		{
			// The cast requires the container form to be an SgClPropertiesForm; any other form
			// type throws an InvalidCastException here. CsCommandText later searches this tab
			// control.
			mParentTabControl = ((SgClPropertiesForm)ContainerForm).TabControl;
			// server
			mServerLabel = new DxLabel(mContainerForm);
			mServerLabel.Text = "Servidor:";
			mServerLabel.Left = 8;
			mServerLabel.Top = 18;
			mServerLabel.Width = 80;
			this.Controls.Add(mServerLabel);
			//
			mServerTextBox = new DxTextBox(mContainerForm);
			mServerTextBox.Top = mServerLabel.Top;
			mServerTextBox.Left = 128;
			mServerTextBox.Width = 250;
			// Each Text is set before its TextChanged handler is attached, so filling the boxes
			// from the model does not call ChanceText during construction.
			mServerTextBox.Text = mDataSourceModel.DbIPAddress;
			mServerTextBox.MaxLength = 100;
			mServerTextBox.AllowCertainChars = false;
			mServerTextBox.TextChanged += new EventHandler(ChanceText);
			this.Controls.Add(mServerTextBox);
			// server port
			mServerPortLabel = new DxLabel(mContainerForm);
			mServerPortLabel.Text = "Puerto:";
			// Rows are stacked downward: each label's Top is the previous label's Top plus its
			// Height plus a 5-pixel gap, and each text box shares its label's Top.
			mServerPortLabel.Top = mServerLabel.Top + mServerLabel.Height + 5;
			mServerPortLabel.Left = 8;
			mServerPortLabel.Width = 70;
			this.Controls.Add(mServerPortLabel);
			//
			mServerPortTextBox = new DxTextBox(mContainerForm);
			mServerPortTextBox.Top = mServerPortLabel.Top;
			mServerPortTextBox.Left = 128;
			mServerPortTextBox.Width = 250;
			// A model port of -1 means no port and leaves the box empty, which matches how DbPort
			// reads an empty box back as -1.
			mServerPortTextBox.Text = (mDataSourceModel.DbPort == -1 ? null : mDataSourceModel.DbPort.ToString());
			mServerPortTextBox.MaxLength = 10;
			mServerPortTextBox.AllowCertainChars = false;
			mServerPortTextBox.TextChanged += new EventHandler(ChanceText);
			this.Controls.Add(mServerPortTextBox);
			// user
			mUserLabel = new DxLabel(mContainerForm);
			mUserLabel.Text = "Usuario:";
			mUserLabel.Left = 8;
			mUserLabel.Top = mServerPortLabel.Top + mServerPortLabel.Height + 5;
			mUserLabel.Width = 80;
			this.Controls.Add(mUserLabel);
			//
			mUserTextBox = new DxTextBox(mContainerForm);
			mUserTextBox.Top = mUserLabel.Top;
			mUserTextBox.Left = 128;
			mUserTextBox.Width = 250;
			mUserTextBox.Text = mDataSourceModel.DbUserName;
			mUserTextBox.MaxLength = 100;
			mUserTextBox.AllowCertainChars = false;
			mUserTextBox.TextChanged += new EventHandler(ChanceText);
			this.Controls.Add(mUserTextBox);
			// user password
			mUserPasswordLabel = new DxLabel(mContainerForm);
			mUserPasswordLabel.Text = "Contraseña:";
			mUserPasswordLabel.Top = mUserLabel.Top + mUserLabel.Height + 5;
			mUserPasswordLabel.Left = 8;
			mUserPasswordLabel.Width = 70;
			this.Controls.Add(mUserPasswordLabel);
			//
			mUserPasswordTextBox = new DxTextBox(mContainerForm);
			mUserPasswordTextBox.Top = mUserPasswordLabel.Top;
			mUserPasswordTextBox.Left = 128;
			mUserPasswordTextBox.Width = 250;
			mUserPasswordTextBox.Text = mDataSourceModel.DbUserPassword;
			mUserPasswordTextBox.PasswordChar = '*';
			mUserPasswordTextBox.MaxLength = 100;
			mUserPasswordTextBox.TextChanged += new EventHandler(ChanceText);
			this.Controls.Add(mUserPasswordTextBox);
			// Connecting button
			mConnectRelationalButton = new DxButton(mContainerForm);
			mConnectRelationalButton.Text = "Conectarse:";
			mConnectRelationalButton.Top = mUserPasswordLabel.Top + mUserPasswordLabel.Height + 5;
			// Right-aligns the button with the password box, so its right edge is at 128 + 250 =
			// 378.
			mConnectRelationalButton.Left = mUserPasswordTextBox.Left + mUserPasswordTextBox.Width - mConnectRelationalButton.Width;
			mConnectRelationalButton.Click += new System.EventHandler(ConnectToDataBase);
			this.Controls.Add(mConnectRelationalButton);
			// data base
			mDataBaseLabel = new DxLabel(mContainerForm);
			mDataBaseLabel.Top = mConnectRelationalButton.Top + mConnectRelationalButton.Height + 5;
			mDataBaseLabel.Left = 8;
			mDataBaseLabel.Text = "Base de Datos:";
			mDataBaseLabel.Width = 100;
			this.Controls.Add(mDataBaseLabel);

			// -- The ComboBox-- 
			//
			mDataBaseComboBox = new DxComboBox(mContainerForm);
			mDataBaseComboBox.Top = mDataBaseLabel.Top;
			mDataBaseComboBox.Left = 128;
			mDataBaseComboBox.Width = 250;
			mDataBaseComboBox.Enabled = true;
			// Until a connection is made, the only item is the database name stored in the model,
			// and it is selected so DbName returns it.
			mDataBaseComboBox.Items.Add(mDataSourceModel.DbName);
			mDataBaseComboBox.SelectedIndex = 0; 
			// The name is the label text minus its final character, so "Base de Datos:" becomes
			// "Base de Datos".
			mDataBaseComboBox.Name = mDataBaseLabel.Text.Substring(0, mDataBaseLabel.Text.Length -1);
			mDataBaseComboBox.Mandatory = true;

			// Add the combobox to the Form's control collection
			this.Controls.Add(mDataBaseComboBox);

			this.Width = 450;
			this.Height = 400;
		}


		#region Extra functions 
		public bool ExtraCheckSqlQuery(string aQuery, ref string aMessage)
		{
			return true;
		}
		#endregion

		#region ISgCLDataSourceParameters Members
		#region Properties
		public string DbName
		{
			get
			{
				// The combo box is disabled after a failed connection or an empty catalog list,
				// and DbName then reports an empty string instead of a stale selection.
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
				return "";
			}
		}

		public string DbUserName
		{
			get { return mUserTextBox.Text; }
		}

		public string DbUserPassword
		{
			get { return mUserPasswordTextBox.Text; }
		}

		public string DbPassword
		{
			get { return "";}
		}

		public string DbIPAddress
		{
			get { return mServerTextBox.Text; }
		}

		public int DbPort
		{
			get
			{
				int	lServerPort = -1;
				// A blank box gives -1. Otherwise the text is parsed, so "1433" gives 1433 and
				// "abc" throws and is caught, giving -1.
				if (mServerPortTextBox.Text.Trim() != "")
				{
					try
					{
						lServerPort = int.Parse(mServerPortTextBox.Text);
					}
					catch (Exception)
					{
						lServerPort = -1;
					}
				}
				return lServerPort;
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
				return SgDataSourceDbType.RELATIONAL;
			}
		}

		public SgDataSourceDbDbms DbDbms
		{
			get
			{
				return mDataSourceModel.DbDbms;
			}
		}

		public string CsCommandText
		{
			get
			{
				// Returns the query text of the first consult tab page found among the parent tab
				// control's pages, or an empty string if there is none.
				foreach(DxIDETabPage lPage in mParentTabControl.TabPages)
					if (lPage is SgClDataSourceConsultTabPage)
						return ((SgClDataSourceConsultTabPage)lPage).QueryTextArea.Text;
				return "";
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
				// Only SQL Server and MySQL produce a string, and both use the database currently
				// selected in the combo box.
				switch (DbDbms)
				{
					case SgDataSourceDbDbms.SQLSERVER:
						return BuildRelationalConnectionString(SgDataSourceDbDbms.SQLSERVER, (string)mDataBaseComboBox.SelectedItem);
					case SgDataSourceDbDbms.MYSQL:
						return BuildRelationalConnectionString(SgDataSourceDbDbms.MYSQL, (string)mDataBaseComboBox.SelectedItem);
					case SgDataSourceDbDbms.POSTGRES:
					default:
						return "";
				}
			}
		}

		public string CsProvider
		{
			get
			{
				switch (DbDbms)
				{
					case SgDataSourceDbDbms.SQLSERVER:
						return "SQLOLEDB.1";
					case SgDataSourceDbDbms.MYSQL:
						return "MySQL ODBC 3.51 Driver";
					case SgDataSourceDbDbms.POSTGRES:
					default:
						return "";
				}
			}
		}

		public int CsIsWinAuth
		{
			get
			{
				// Reports 1 when both the user and the password are blank after trimming, the same
				// test BuildRelationalConnectionString uses to choose integrated security.
				if ((mUserTextBox.Text.Trim().Equals("")) && (mUserPasswordTextBox.Text.Trim().Equals("")))
					return 1;
				else
					return 0;
			}
		}

		public int CsIsUseConnectionString
		{
			get { return 0; }
		}
		#endregion

		#region Service functions
		public SgClDataSourceConsultTabPage ConsultTabPage
		{
			set { mConsultTabPage = value; }
		}
		#endregion
		#endregion

		#region Event handling
		/// <summary>
		/// Event handler for "ConnectionToDataBase".
		/// </summary>
		/// <param name="aSource">Event source.</param>
		/// <param name="aEvent">Event args.</param>
		protected void ConnectToDataBase(object aSource, EventArgs aEvent)
		{
		GetDataBasesList();
		}

		/// <summary>
		/// Event handler for "ChanceText".
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event args.</param>
		private void ChanceText(object sender, EventArgs e)
		{
			// Uses mConsultTabPage without a null check, so this throws if the ConsultTabPage
			// setter has not been called before the first edit.
			mConsultTabPage.ChanceDataSourceModel();
		}
		#endregion

		#region Miscellaneous
		private string BuildMysqlConnectionString(
			string provider,
			string server,
			string port,
			string database,
			string user,
			string password
			)
		{
			// With both user and password blank the result is null, and CsConnectionString passes
			// that null on for MySQL.
			if ((user.Trim().Equals(""))&&(password.Trim().Equals("")))
				return null;
			// Builds an ODBC string wrapped in Extended Properties. For example, server "h", port
			// "3306", database "d", user "u" and password "p" give Provider=MSDASQL.1;Extended
			// Properties="DRIVER={MySQL ODBC 3.51
			// Driver};SERVER=h;PORT=3306;OPTION=3;DATABASE=d;USER=u;PASSWORD=p". The PORT part is
			// written even when the port is empty.
			string cnstr = "Provider="+provider+";Extended Properties=\"";
			string aux = "DRIVER={MySQL ODBC 3.51 Driver}";
			aux = aux + ";SERVER=" + server;
			aux = aux + ";PORT=" +port;
			aux = aux + ";OPTION=3";
			// Adding null to a string adds nothing, so blank database, user or password values
			// drop out of the string.
			aux = aux + ((database.Trim().Equals(""))?null:";DATABASE=" + database);
			aux = aux + ((user.Trim().Equals(""))?null:";USER=" + user);
			aux = aux + ((password.Trim().Equals(""))?null:";PASSWORD=" + password);
			cnstr = cnstr + aux + "\"";
			return cnstr;
		}

		private string BuildRelationalConnectionString(SgDataSourceDbDbms sDBMS, string sDataBase)
		{
			// For any DBMS other than MySQL and SQL Server the result stays an empty string.
			string conection = "";

			switch (sDBMS)
			{
				case SgDataSourceDbDbms.MYSQL:
					conection = BuildMysqlConnectionString(
						"MSDASQL.1",
						this.mServerTextBox.Text,
						this.mServerPortTextBox.Text,
						sDataBase,
						this.mUserTextBox.Text,
						this.mUserPasswordTextBox.Text
					);
					break;
				case SgDataSourceDbDbms.SQLSERVER:

					// build connection string on base
					bool aIsWinAuth = (this.mUserTextBox.Text.Trim().Equals("")) && (this.mUserPasswordTextBox.Text.Trim().Equals(""));
					if (aIsWinAuth)
					{
						conection = BuildSQLConnectionString(
							"SQLOLEDB.1",
							this.mServerTextBox.Text,
							sDataBase,
							true,
							"",
							""
						);
					}
					else
					{
						conection = BuildSQLConnectionString(
							"SQLOLEDB.1",
							this.mServerTextBox.Text,
							sDataBase,
							false,
							this.mUserTextBox.Text,
							this.mUserPasswordTextBox.Text
						);
					}
					break;
			}
			return conection;
		}

		private void getSqlServerDataBasesList()
		{

			// The database is left empty so the connection reaches the server without choosing a
			// catalog, which lets every catalog be listed.
			string conection = BuildRelationalConnectionString(SgDataSourceDbDbms.SQLSERVER, "");

			// test connection
			ADODB.Connection ocn = new ADODB.ConnectionClass();
			ocn.ConnectionString = conection;
			// Allows at most 15 seconds for the connection attempt.
			ocn.ConnectionTimeout = 15;
			try
			{
				ocn.Open(conection, "","",-1);
				LoadRelationalDatabaseList(ocn);
				ocn.Close();
				ocn = null;
			}
			catch(Exception) 
			{
				// Any failure while opening or reading catalogs ends up here. The combo box is
				// cleared and disabled, so DbName returns an empty string until a later connection
				// succeeds.
				System.Windows.Forms.MessageBox.Show(base.ContainerForm,"Datos incorrectos","Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				mDataBaseComboBox.Items.Clear();
				this.mDataBaseComboBox.Enabled = false;
			}
		}

		#region RELATIONAL DATABASE functions
		private void GetDataBasesList()
		{
			// Always uses the SQL Server path, whatever DBMS the model holds.
			getSqlServerDataBasesList();
		}


		private string BuildSQLConnectionString(string p_Provider,string p_DataSource, string pstr_Database, bool p_IsWinAuth, string p_UserID, string p_Password)
		{
			// el "Database=" sólo es necesario si no hay que listar los dbs
			string s1 = ((pstr_Database == "")?"":";Database=" + pstr_Database);
			// Integrated security replaces the user ID and password entirely.
			string s2 = ((p_IsWinAuth) ? ";Integrated Security=SSPI" : ";User ID="+p_UserID+";Password=" + p_Password);
			int aPort;
			// The port text is read straight from the panel rather than passed in. A valid number
			// is appended to the server after a comma, so "srv" with "1433" becomes "srv,1433".
			// Text that does not parse is silently left out.
			if (!this.mServerPortTextBox.Text.Trim().Equals(""))
			{
				try
				{
					aPort = int.Parse(this.mServerPortTextBox.Text.Trim());
					p_DataSource = p_DataSource +"," +aPort.ToString();
				}
				catch (Exception)
				{}
			}
			// For example, "srv", port "1433", database "d" and Windows authentication give
			// Provider=SQLOLEDB.1;Data Source=srv,1433;Network
			// Library=DBMSSOCN;Database=d;Integrated Security=SSPI.
			return "Provider="+p_Provider+";Data Source="
				+ p_DataSource
				+ ";Network Library=DBMSSOCN"
				+ s1
				+ s2;
		}

		// lista las bases de datos en sqlserver
		private void LoadRelationalDatabaseList(ADODB.Connection objConnection)
		{
			// carga los catálogos
			ADODB.Recordset rs = objConnection.OpenSchema(ADODB.SchemaEnum.adSchemaCatalogs,
				null,System.Reflection.Missing.Value);
			// The list replaces the model's database name and re-enables the box in case an
			// earlier failure disabled it.
			mDataBaseComboBox.Items.Clear();
			mDataBaseComboBox.Enabled = true;
			while (!(rs.EOF))
			{
				// Each row of the catalogs schema rowset gives one database name from its
				// CATALOG_NAME field.
				string catalog = (string)rs.Fields["CATALOG_NAME"].Value;
					mDataBaseComboBox.Items.Add(catalog);
				rs.MoveNext();
			}
			// The first catalog is selected so DbName and CsConnectionString have a value. With no
			// catalogs the box is disabled and DbName returns an empty string.
			if (this.mDataBaseComboBox.Items.Count > 0)
				this.mDataBaseComboBox.SelectedIndex = 0;
			else 
				this.mDataBaseComboBox.Enabled = false;
			rs.Close();
		}
		#endregion

		#endregion
	}
}
