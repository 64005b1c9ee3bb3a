/*
 * Collects PostgreSQL connection settings in plain text boxes for server, port, user, password and
 * database, and checks nothing against a server while the user types. The
 * ISgClDataSourceParameters properties read those boxes directly. CsConnectionString builds an
 * ODBC string whose driver name comes from the installed drivers listed by SgOdbcProviders. The
 * SQL text is not kept here; it is read from the parent wizard's consult page, so that page has to
 * exist whenever CsCommandText is read.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceWizard.DataSourceWizardPanels
{
	public class SgClDataSourcePostgresqlPanel : DxPanel, ISgClDataSourceParameters
	{
		protected SgClDataSourceWizardControl mParentWizardControl;

		protected DxLabel mServerLabel;
		protected DxTextBox mServerTextBox;
		protected DxLabel mServerPortLabel;
		protected DxTextBox mServerPortTextBox;
		protected DxLabel mUserLabel;
		protected DxTextBox mUserTextBox;
		protected DxLabel mUserPasswordLabel;
		protected DxTextBox mUserPasswordTextBox;
		protected DxLabel mDataBaseLabel;
		protected DxTextBox mDataBaseTextBox;

		protected bool mSelected = false;

		public SgClDataSourcePostgresqlPanel(SgClDataSourceWizardControl aControl, DxForm aContainerForm): base(aContainerForm)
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
			// The label text minus its trailing colon, so "Servidor:" gives the name "Servidor";
			// the other text boxes are named the same way.
			mServerTextBox.Name = mServerLabel.Text.Substring(0, mServerLabel.Text.Length - 1);
			this.Controls.Add(mServerTextBox);

			// server port label
			mServerPortLabel = new DxLabel(mContainerForm);
			mServerPortLabel.Text = "Puerto:";
			mServerPortLabel.Top = mServerLabel.Top + mServerLabel.Height + 5;
			mServerPortLabel.Left = 8;			
			mServerPortLabel.Width = 70;
			Controls.Add(mServerPortLabel);			

			// puerto textbox
			mServerPortTextBox = new DxTextBox(mContainerForm);
			mServerPortTextBox.Top = mServerPortLabel.Top;
			mServerPortTextBox.Left = 128;
			mServerPortTextBox.Width = 300;
			mServerPortTextBox.AllowCertainChars = false;
			// Only seven characters are accepted; DbPort turns any text that is not an integer
			// into -1.
			mServerPortTextBox.MaxLength = 7;
			mServerPortTextBox.Name = mServerPortLabel.Text.Substring(0, mServerPortLabel.Text.Length - 1);
			Controls.Add(this.mServerPortTextBox);

			// usuario label
			mUserLabel = new DxLabel(mContainerForm);
			mUserLabel.Text = "Usuario:";
			mUserLabel.Left = 8;
			mUserLabel.Top = mServerPortLabel.Top + mServerPortLabel.Height + 5;
			mUserLabel.Width = 80;
			Controls.Add(mUserLabel);

			// usuario textbox
			mUserTextBox = new DxTextBox(mContainerForm);
			mUserTextBox.Top = mUserLabel.Top;
			mUserTextBox.Left = 128;
			mUserTextBox.Width = 300;
			mUserTextBox.AllowCertainChars = false;
			mUserTextBox.MaxLength = 100;
			mUserTextBox.Name = mUserLabel.Text.Substring(0, mUserLabel.Text.Length - 1);
			Controls.Add(mUserTextBox);

			// contraseña label
			mUserPasswordLabel = new DxLabel(mContainerForm);
			mUserPasswordLabel.Text = "Contraseña:";
			mUserPasswordLabel.Top = mUserLabel.Top + mUserLabel.Height + 5;
			mUserPasswordLabel.Left = 8;	
			mUserPasswordLabel.Width = 70;
			Controls.Add(mUserPasswordLabel);			

			// contraseña textbox
			mUserPasswordTextBox = new DxTextBox(mContainerForm);
			mUserPasswordTextBox.Top = mUserPasswordLabel.Top;
			mUserPasswordTextBox.Left = 128;
			mUserPasswordTextBox.Width = 300;
			mUserPasswordTextBox.MaxLength = 100;
			mUserPasswordTextBox.PasswordChar = '*';
			mUserPasswordTextBox.Name = mUserPasswordLabel.Text.Substring(0, mUserPasswordLabel.Text.Length - 1);			
			Controls.Add(mUserPasswordTextBox);

			// database label
			mDataBaseLabel = new DxLabel(mContainerForm);
			mDataBaseLabel.Top = mUserPasswordLabel.Top + mUserPasswordLabel.Height + 5;
			mDataBaseLabel.Left = 8;
			mDataBaseLabel.Text = "Base de Datos:";
			mDataBaseLabel.Width = 100;
			Controls.Add(mDataBaseLabel);

			// database textbox
			mDataBaseTextBox = new DxTextBox(mContainerForm);
			mDataBaseTextBox.Top = mDataBaseLabel.Top;
			mDataBaseTextBox.Left = 128;
			mDataBaseTextBox.Width = 300;
			mDataBaseTextBox.Enabled = true;
			mDataBaseTextBox.Name = mDataBaseLabel.Text.Substring(0, mDataBaseLabel.Text.Length - 1);
			mDataBaseTextBox.Mandatory = true;			
			mDataBaseTextBox.AllowCertainChars = false;
			Controls.Add(mDataBaseTextBox);
			Width = 450;
			Height = 400;
		}

		#region Independent_Methods

		/// <summary>
		/// Clears only the database name; server, port and credentials keep their values.
		/// </summary>
		public void Reboot()
		{
			if (!this.mDataBaseTextBox.Text.Equals(""))
				this.mDataBaseTextBox.Text = "";
		}

		#endregion

		#region Implementation

		public bool ExtraCheckSqlQuery(string aQuery, ref string aMessage)
		{
			return true;
		}

		public string DbName {
			get {
				return mDataBaseTextBox.Text;
			}
		}

		public string DbCatalog {
			get {
				return "";
			}
		}

		public string DbUserName {
			get {
				return mUserTextBox.Text;
			}
		}

		public string DbUserPassword {
			get {
				return mUserPasswordTextBox.Text;
			}
		}

		public string DbPassword {
			get {
				return "";
			}
		}

		public string DbIPAddress {
			get {
				return mServerTextBox.Text;
			}
		}

		public int DbPort {
			// int.Parse throws on empty, non-numeric or out-of-range text, and the catch maps all
			// of these to -1. For example "5433" gives 5433, while "" or "abc" give -1. A typed
			// "-1" also gives -1 and is then treated as no port.
			get {
				try {
					return int.Parse(mServerPortTextBox.Text);
				} catch (System.Exception) {
					return -1;
				}
			}
		}

		public int DbTimeout {
			get {
				return -1;
			}
		}

		public SgDataSourceDbType DbType {
			get {
				return SgDataSourceDbType.DBMS;
			}
		}

		public SgDataSourceDbDbms DbDbms {
			get {
				return SgDataSourceDbDbms.POSTGRESQL;
			}
		}

		public string CsCommandText {
			get {
			    // Reads the query text from the parent wizard's consult page and trims it, so this
			    // panel holds no query of its own.
			    return mParentWizardControl.DataSourceConsultWizardPage.QueryText.Text.Trim();
			}
		}

		public string CsDataMember {
			get {
				return "";
			}
		}		

		public string CsConnectionString {
			get {
				return BuildPostgresqlConnectionString();
			}
		}

		public string CsProvider {
			get {
				switch (DbDbms) {
					// sql server
					case SgDataSourceDbDbms.MSSQLSERVER:						
						return ("SQLOLEDB.1");
					// informix
					case SgDataSourceDbDbms.INFORMIX:
						return "IBM INFORMIX 3.82 32 BIT";
					// mysql
					case SgDataSourceDbDbms.MYSQL:
						return "MySQL ODBC 3.51 Driver";
					// postgresql
					case SgDataSourceDbDbms.POSTGRESQL:
						// find installed odbc drivers						
						ArrayList lOdbcProviders = SgOdbcProviders.GetOdbcProviders();
						if (lOdbcProviders.Count > 0)
						{
							foreach (string Provider in lOdbcProviders)
							{
								if (Provider.ToLower().IndexOf("postgresql") >= 0)
								{
									return Provider;
								}
							}
						}
						return "PostgreSQL";
					// oracle
					case SgDataSourceDbDbms.ORACLE:
						return "";
					default:
						return "";
				}	
			}
		}

		public int CsIsWinAuth {
			get {
				// Returns 1 only when both user and password are blank, with text of only
				// whitespace counting as blank. A user name alone is enough to give 0.
				if (mUserTextBox.Text.Trim().Equals("") && mUserPasswordTextBox.Text.Trim().Equals(""))
					return 1;
				else
					return 0;
			}
		}

		public int CsIsUseConnectionString {
			get {
				return 0;
			}
		}
		
		#endregion
		
		#region #
		public bool Selected {
			get {
				return mSelected;
			}

			set {
				mSelected = value;
			}
		}
		#endregion

		public string DataSourceName {
			get {
				// Returns null; this panel has no data source name field.
				return null;
			}
		}

		public DxComboBox DataBaseComboBox {
			get {
				// Each read builds a new combo, not added to the panel, whose one item is the
				// database text, already selected.
				DxComboBox lComboBox = new DxComboBox(mContainerForm);
				lComboBox.Items.Add(this.mDataBaseTextBox.Text);
				lComboBox.SelectedIndex = 0;
				return lComboBox;
			}
		}

		/// <summary>
		/// Obtiene una cadena de conexion a base de datos a partir de los valores de los controles. La cadena de 
		/// conexion es obtenida con datos de los controles
		/// </summary>
		/// <returns>Cadena de conexion</returns>
		private string BuildPostgresqlConnectionString()
		{
			// Used unchanged when no installed driver name contains "postgresql".
			string lConStr = "DRIVER={PostgreSQL}";
			// find installed odbc drivers
			ArrayList lOdbcProviders = SgOdbcProviders.GetOdbcProviders();
			if (lOdbcProviders.Count > 0)
			{
				bool lFound = false;
				// first find PostgreSQL ANSI
				foreach (string Provider in lOdbcProviders)
				{
					if (Provider.ToLower().IndexOf("postgresql ansi") >= 0)
					{
						lConStr = "DRIVER={" + Provider + "}";
						lFound = true;
						break;
					}
				}
				// if It not found, then find PostgreSQL
				if (!lFound)
				{
					foreach (string Provider in lOdbcProviders)
					{
						if (Provider.ToLower().IndexOf("postgresql") >= 0)
						{
							lConStr = "DRIVER={" + Provider + "}";
							lFound = true;
							break;
						}
					}
				}
			}						
			lConStr += ";SERVER=" + mServerTextBox.Text.Trim();
			// A DbPort of -1 (blank or invalid text) falls back to 5432. Server " db1 ", empty
			// port, database "rentas", blank user and password, and no matching driver give
			// "DRIVER={PostgreSQL};SERVER=db1;PORT=5432;DATABASE=rentas".
			lConStr += DbPort != -1 ? ";PORT=" + DbPort : ";PORT=5432";			
			// Blank fields are left out, but non-blank database, user and password values are
			// appended untrimmed; only the server is trimmed.
			lConStr += mDataBaseTextBox.Text.Trim().Equals("") ? "" : ";DATABASE=" + mDataBaseTextBox.Text;
			lConStr += mUserTextBox.Text.Trim().Equals("") ? "" : ";UID=" + mUserTextBox.Text;
			lConStr += mUserPasswordTextBox.Text.Trim().Equals("") ? "" : ";PWD=" + mUserPasswordTextBox.Text;
			return lConStr;
		}
	}
}
