/*
 * Shows the PostgreSQL connection fields of a data source properties form and exposes them through
 * the ISgClDataSourceParameters getters. The constructor stores the SgDataSourceModel, builds five
 * label and text box rows, then copies the model's server, port, database, user and password into
 * them. The getters read the current text box contents, not the model. CsConnectionString builds
 * an ODBC string from those values and the installed driver list returned by SgOdbcProviders.
 * Every text edit notifies the consult tab page, once one has been assigned through
 * ConsultTabPage.
 */
using System;
using System.Collections;

using Minevan.Core.UI;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using System.Windows.Forms;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI.Controls.DataSourceWizard.DataSourceWizardPanels;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceProperties.DataSourcePropertiesPanels {
    public class SgClDataSourcePostgresqlPanel : DxPanel, ISgClDataSourceParameters
    {
        /// <summary>
        /// Tab control of the owning SgClPropertiesForm; CsCommandText searches its pages for the
        /// query text.
        /// </summary>
        protected DxIDETabControl mParentTabControl;

        /// <summary>
        /// Source of the initial field values; it is read during construction and again by
        /// LoadModelInfo.
        /// </summary>
        protected SgDataSourceModel mDataSourceModel;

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

        /// <summary>
        /// Stays null until the ConsultTabPage setter runs, so ChanceText does nothing before then.
        /// </summary>
        protected SgClDataSourceConsultTabPage mConsultTabPage;

        /// <summary>
        /// The model is assigned before InitControl because InitControl and LoadModelInfo read it;
        /// a null model would throw there.
        /// </summary>
        public SgClDataSourcePostgresqlPanel(DxForm aContainerForm, SgDataSourceModel aModel)
            : base(aContainerForm) {
                mDataSourceModel = aModel;
            InitControl();
        }

        private void InitControl() {
            // The cast requires the container form to be an SgClPropertiesForm, otherwise it
            // throws InvalidCastException.
            mParentTabControl = ((SgClPropertiesForm)this.ContainerForm).TabControl;

            this.mServerLabel = new DxLabel(mContainerForm);
            this.mServerLabel.Text = "Servidor:";
            this.mServerLabel.Left = 8;
            this.mServerLabel.Top = 18;
            this.mServerLabel.Width = 80;
            Controls.Add(this.mServerLabel);
            this.mServerTextBox = new DxTextBox(mContainerForm);
            // Each text box shares its label's Top and starts at Left 128, so the inputs line up
            // in one column.
            this.mServerTextBox.Top = this.mServerLabel.Top;
            this.mServerTextBox.Left = 128;
            this.mServerTextBox.Width = 250;
            this.mServerTextBox.Text = mDataSourceModel.DbIPAddress;
            this.mServerTextBox.AllowCertainChars = false;
            this.mServerTextBox.MaxLength = 100;
            this.mServerTextBox.TextChanged += new EventHandler(this.ChanceText);
            // The control name is the label text minus its trailing colon, so "Servidor:" yields
            // "Servidor".
            this.mServerTextBox.Name = this.mServerLabel.Text.Substring(0, this.mServerLabel.Text.Length - 1);
            Controls.Add(this.mServerTextBox);

            this.mServerPortLabel = new DxLabel(mContainerForm);
            this.mServerPortLabel.Text = "Puerto:";
            // Each row sits below the previous label by that label's height plus 5 pixels.
            this.mServerPortLabel.Top = this.mServerLabel.Top + this.mServerLabel.Height + 5;
            this.mServerPortLabel.Left = 8;
            this.mServerPortLabel.Width = 70;
            Controls.Add(this.mServerPortLabel);
            this.mServerPortTextBox = new DxTextBox(mContainerForm);
            this.mServerPortTextBox.Top = this.mServerPortLabel.Top;
            this.mServerPortTextBox.Left = 128;
            this.mServerPortTextBox.Width = 250;
            // A port of -1 in the model is shown as an empty box rather than "-1".
            this.mServerPortTextBox.Text = mDataSourceModel.DbPort == -1 ? "" : mDataSourceModel.DbPort.ToString();
            this.mServerPortTextBox.MaxLength = 10;
            this.mServerPortTextBox.TextChanged += new EventHandler(this.ChanceText);
            this.mServerPortTextBox.Name = this.mServerPortLabel.Text.Substring(0, this.mServerPortLabel.Text.Length - 1);
            Controls.Add(this.mServerPortTextBox);

            this.mUserLabel = new DxLabel(mContainerForm);
            this.mUserLabel.Text = "Usuario:";
            this.mUserLabel.Left = 8;
            this.mUserLabel.Top = this.mServerPortLabel.Top + this.mServerPortLabel.Height + 5;
            this.mUserLabel.Width = 80;
            Controls.Add(this.mUserLabel);
            this.mUserTextBox = new DxTextBox(mContainerForm);
            this.mUserTextBox.Top = this.mUserLabel.Top;
            this.mUserTextBox.Left = 128;
            this.mUserTextBox.Width = 250;
            this.mUserTextBox.Text = mDataSourceModel.DbUserName;
            this.mUserTextBox.AllowCertainChars = false;
            this.mUserTextBox.MaxLength = 100;
            this.mUserTextBox.TextChanged += new EventHandler(this.ChanceText);
            this.mUserTextBox.Name = this.mUserLabel.Text.Substring(0, this.mUserLabel.Text.Length - 1);
            Controls.Add(this.mUserTextBox);

            this.mUserPasswordLabel = new DxLabel(mContainerForm);
            this.mUserPasswordLabel.Text = "Contraseña:";
            this.mUserPasswordLabel.Top = this.mUserLabel.Top + this.mUserLabel.Height + 5;
            this.mUserPasswordLabel.Left = 8;
            this.mUserPasswordLabel.Width = 70;
            Controls.Add(this.mUserPasswordLabel);
            this.mUserPasswordTextBox = new DxTextBox(mContainerForm);
            this.mUserPasswordTextBox.Top = this.mUserPasswordLabel.Top;
            this.mUserPasswordTextBox.Left = 128;
            this.mUserPasswordTextBox.Width = 250;
            this.mUserPasswordTextBox.Text = mDataSourceModel.DbUserPassword;
            this.mUserPasswordTextBox.MaxLength = 100;
            // The password is masked on screen, but DbUserPassword and the connection string still
            // return the plain text.
            this.mUserPasswordTextBox.PasswordChar = '*';
            this.mUserPasswordTextBox.TextChanged += new EventHandler(this.ChanceText);
            this.mUserPasswordTextBox.Name = this.mUserPasswordLabel.Text.Substring(0, this.mUserPasswordLabel.Text.Length - 1);
            Controls.Add(this.mUserPasswordTextBox);

            this.mDataBaseLabel = new DxLabel(mContainerForm);
            this.mDataBaseLabel.Top = this.mUserPasswordLabel.Top + this.mUserPasswordLabel.Height + 5;
            this.mDataBaseLabel.Left = 8;
            this.mDataBaseLabel.Text = "Base de Datos:";
            this.mDataBaseLabel.Width = 100;
            Controls.Add(this.mDataBaseLabel);
            this.mDataBaseTextBox = new DxTextBox(mContainerForm);
            this.mDataBaseTextBox.Top = this.mDataBaseLabel.Top;
            this.mDataBaseTextBox.Left = 128;
            this.mDataBaseTextBox.Width = 250;
            this.mDataBaseTextBox.Enabled = true;
            this.mDataBaseTextBox.Text = mDataSourceModel.DbName;
            this.mDataBaseTextBox.Name = mDataBaseLabel.Text.Substring(0, this.mDataBaseLabel.Text.Length - 1);
            this.mDataBaseTextBox.Mandatory = true;
            this.mDataBaseTextBox.AllowCertainChars = false;
            this.mDataBaseTextBox.TextChanged += new EventHandler(this.ChanceText);
            Controls.Add(this.mDataBaseTextBox);

            this.Width = 450;
            this.Height = 400;

            // Setting Text here raises TextChanged, but mConsultTabPage is still null during
            // construction, so no consult page is notified.
            LoadModelInfo();
        }

        public DxTextBox UserTextBox {
            get {
                return this.mUserTextBox;
            }
        }

        public SgClDataSourceConsultTabPage ConsultTabPage {
            set {
                this.mConsultTabPage = value;
            }
        }

        /// <summary>
        /// Handler shared by all five text boxes; any edit asks the consult page to refresh its
        /// data source model.
        /// </summary>
        private void ChanceText(object sender, EventArgs e) {
            if (mConsultTabPage != null) {
                mConsultTabPage.ChanceDataSourceModel();
            }
        }

        /// <summary>
        /// Adds no PostgreSQL-specific query check: it returns true for every query and leaves
        /// aMessage unchanged.
        /// </summary>
        public bool ExtraCheckSqlQuery(string aQuery, ref string aMessage) {
            return true;
        }

        #region ISgClDataSourceParameters Members

        public string DbName {
            get {
                return mDataBaseTextBox.Text;
            }
        }

        /// <summary>
        /// The catalog, the separate DbPassword and DataMember do not apply to this panel and are
        /// reported as empty strings.
        /// </summary>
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
                return this.mServerTextBox.Text;
            }

        }

        /// <summary>
        /// Any text that int.Parse rejects gives -1: an empty box, "abc" or a number too large for
        /// int. "5432" gives 5432.
        /// </summary>
        public int DbPort {
            get {
                try {
                    return int.Parse(this.mServerPortTextBox.Text);
                } catch (Exception) {
                    return -1;
                }
            }
        }

        /// <summary>
        /// -1 is returned as the timeout and is not read from any control.
        /// </summary>
        public int DbTimeout {
            get {
                return -1;
            }
        }

        public SgDataSourceDbType DbType {
            get {
                return SgDataSourceDbType.SQL;
            }
        }

        public SgDataSourceDbDbms DbDbms {
            get {
                return SgDataSourceDbDbms.POSTGRESQL;
            }
        }

        /// <summary>
        /// Returns the query text of the first SgClDataSourceConsultTabPage in the parent tab
        /// control, or "" if there is none.
        /// </summary>
        public string CsCommandText {
            get {
                foreach (DxIDETabPage page in mParentTabControl.TabPages) {
                    if (page is SgClDataSourceConsultTabPage) {
                        return ((SgClDataSourceConsultTabPage)page).QueryTextArea.Text;
                    }
                }
                return "";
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

        /// <summary>
        /// DbDbms always returns POSTGRESQL here, so only the POSTGRESQL branch is reached from
        /// this class; the other cases return fixed provider names.
        /// </summary>
        public string CsProvider {
            get {
                switch (DbDbms) {
                    case SgDataSourceDbDbms.SQLSERVER:
                        return "SQLOLEDB.1";
                    case SgDataSourceDbDbms.INFORMIX:
                        return "IBM INFORMIX 3.82 32 BIT";
                    case SgDataSourceDbDbms.MYSQL:
                        return "MySQL ODBC 3.51 Driver";
                    case SgDataSourceDbDbms.POSTGRESQL: {
                            // Returns the first installed ODBC driver whose name contains
                            // "postgresql" in any case, falling back to "PostgreSQL" when none
                            // matches or the list is empty.
                            ArrayList al = SgOdbcProviders.GetOdbcProviders();
                            if (al.Count > 0) {
                                foreach (string item in al) {
                                    if (item.ToLower().IndexOf("postgresql") >= 0) {
                                        return item;
                                    }
                                }
                            }
                            return "PostgreSQL";
                        }
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Returns 1 only when both user and password are blank after trimming; if either has text,
        /// it returns 0.
        /// </summary>
        public int CsIsWinAuth {
            get {
                if (this.mUserTextBox.Text.Trim().Equals("") && this.mUserPasswordTextBox.Text.Trim().Equals("")) {
                    return 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// 0 means the connection string is built from the separate fields rather than entered
        /// directly.
        /// </summary>
        public int CsIsUseConnectionString {
            get {
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// Picks the ODBC driver in two passes: first a name containing "postgresql ansi", then any
        /// name containing "postgresql". If neither matches, it keeps "{PostgreSQL}". Only the
        /// first match in list order is used.
        /// </summary>
        private string BuildPostgresqlConnectionString() {
            string serverDriver = "DRIVER={PostgreSQL}";
            ArrayList providers = SgOdbcProviders.GetOdbcProviders();
            if (providers.Count > 0) {
                bool seted = false;
                foreach (string item in providers) {
                    if (item.ToLower().IndexOf("postgresql ansi") >= 0) {
                        serverDriver = "DRIVER={" + item + "}";
                        seted = true;
                        break;
                    }
                }
                // The second pass runs only when no ANSI driver was found, so an ANSI driver wins
                // even if a Unicode one comes earlier in the list.
                if (!seted) {
                    foreach (string item in providers) {
                        if (item.ToLower().IndexOf("postgresql") >= 0) {
                            serverDriver = "DRIVER={" + item + "}";
                            seted = true;
                            break;
                        }
                    }
                }
            }

            string sql = serverDriver;
            // The server is trimmed, but DATABASE, UID and PWD below are checked for blankness
            // after trimming and then appended untrimmed.
            sql += ";SERVER=" + mServerTextBox.Text.Trim();
            // An unparsable or empty port falls back to 5432, for example
            // "DRIVER={PostgreSQL};SERVER=db1;PORT=5432".
            sql += DbPort != -1 ? ";PORT=" + DbPort : ";PORT=5432";
            // Appending null adds nothing, so blank database, user or password fields drop their
            // key entirely instead of writing an empty value.
            sql += mDataBaseTextBox.Text.Trim().Equals("") ? null : ";DATABASE=" + mDataBaseTextBox.Text;
            sql += mUserTextBox.Text.Trim().Equals("") ? null : ";UID=" + mUserTextBox.Text;
            sql += mUserPasswordTextBox.Text.Trim().Equals("") ? null : ";PWD=" + mUserPasswordTextBox.Text;
            return sql;
        }

        #region PropertiesPanel IMplements

        /// <summary>
        /// Copies the model's values into the text boxes again after InitControl has set them. The
        /// port is written with ToString, so a DbPort of -1 becomes the text "-1".
        /// </summary>
        private void LoadModelInfo() {
            mServerTextBox.Text = mDataSourceModel.DbIPAddress;
            mServerPortTextBox.Text = mDataSourceModel.DbPort.ToString();
            mDataBaseTextBox.Text = mDataSourceModel.DbName;
            mUserTextBox.Text = mDataSourceModel.DbUserName;
            mUserPasswordTextBox.Text = mDataSourceModel.DbUserPassword;
        }

        #endregion
    }
}
