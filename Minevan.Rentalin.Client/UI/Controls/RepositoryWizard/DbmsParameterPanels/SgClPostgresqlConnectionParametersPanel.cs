/*
 * Gathers PostgreSQL connection settings for the repository wizard in a panel of labelled inputs,
 * and hands them to callers through getters that read the controls each time they are called. The
 * constructor builds the controls, then fills them with fixed sample values. LoadInfo can later
 * overwrite these from a saved model. The Mandatary and PanelType setters change validation and
 * widths on controls that already exist, so every member except the constructor assumes
 * InitControl has already run.
 */
#region Using directives
using System; 
using System.Windows.Forms;
using System.Data;

using Minevan.Core;
using Minevan.Core.UI;


using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;

using System.Data.Odbc;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.RepositoryWizard.DbmsParameterPanels
{
	/// <summary>
	/// Summary description for SgClPostgresqlConnectionParametersPanel.
	/// </summary>
	public class SgClPostgresqlConnectionParametersPanel : DxPanel, ISgClRepositoryConnectionParameters
	{
		/// <summary>
		/// Wizard that owns this panel; it is stored here and not read anywhere else in this class.
		/// </summary>
		protected SgClRepositoryWizardControl mParentWizardControl;


		protected DxLabel		mServerLabel;
		protected DxTextBox		mServerTextBox;
		protected DxLabel		mServerPortLabel;
		protected DxTextBox		mServerPortTextBox;
		protected DxLabel		mUserLabel;
		protected DxTextBox		mUserTextBox;
		protected DxLabel		mUserPasswordLabel;
		protected DxTextBox		mUserPasswordTextBox;
		protected DxLabel		mDataBaseLabel;
		protected DxTextBox		mDataBaseTextBox;
		protected DxLabel		mTimeoutLabel;
		protected DxNumericUpDown	mTimeoutNumericUpDown;
		/// <summary>
		/// Not read or written anywhere else in this class.
		/// </summary>
		protected bool mSelected = false;
		bool mMandatory = true;
		DxPanelType mPanelType = DxPanelType.Normal;

		#region Constructor y otros procesamientos iniciales
		/// <summary>
		/// InitControl must come before LoadTestInfo, because LoadTestInfo writes into the text
		/// boxes that InitControl creates.
		/// </summary>
		public SgClPostgresqlConnectionParametersPanel(SgClRepositoryWizardControl aControl, DxForm aContainerForm) : base(aContainerForm)
		{
			mParentWizardControl = aControl;
			
			InitControl();

			LoadTestInfo();
		
		}
		
		/// <summary>
		/// Inicializa todos los controles del panel.
		/// </summary>
		/// 
		private void InitControl()
		{
            // Rows stack downward in this order: server, port, user, password, timeout, database.
            // Each label's Top is the previous label's Top plus its Height plus 5, and every input
            // sits at Left 128 on its label's row.
            mServerLabel = new DxLabel(mContainerForm);
            mServerLabel.Text = "Servidor:";
            mServerLabel.Left = 8;
            mServerLabel.Top = 18;
            mServerLabel.Width = 80;
            Controls.Add(mServerLabel);


            mServerTextBox = new DxTextBox(mContainerForm);
            mServerTextBox.Top = mServerLabel.Top;
            mServerTextBox.Left = 128;
            mServerTextBox.Width = 300;
            mServerTextBox.MaxLength = 100;
            mServerTextBox.Mandatory = true;
            mServerTextBox.AllowCertainChars = false;
            mServerTextBox.Name = "Servidor";
            Controls.Add(mServerTextBox);

            mServerPortLabel = new DxLabel(mContainerForm);
            mServerPortLabel.Text = "Puerto:";
            mServerPortLabel.Top = (mServerLabel.Top + mServerLabel.Height) + 5;
            mServerPortLabel.Left = 8;
            mServerPortLabel.Width = 70;
            Controls.Add(mServerPortLabel);


            // The port box is never marked Mandatory here or in Mandatary, so an empty port is
            // allowed; DbPort turns it into "-1".
            mServerPortTextBox = new DxTextBox(mContainerForm);
            mServerPortTextBox.Top = mServerPortLabel.Top;
            mServerPortTextBox.Left = 128;
            mServerPortTextBox.Width = 300;
            mServerPortTextBox.MaxLength = 7;
            mServerPortTextBox.AllowCertainChars = false;
            mServerPortTextBox.Name = "Puerto";
            Controls.Add(mServerPortTextBox);

            mUserLabel = new DxLabel(mContainerForm);
            mUserLabel.Text = "Usuario:";
            mUserLabel.Left = 8;
            mUserLabel.Top = (mServerPortLabel.Top + mServerPortLabel.Height) + 5;
            mUserLabel.Width = 80;
            Controls.Add(mUserLabel);


            mUserTextBox = new DxTextBox(mContainerForm);
            mUserTextBox.Top = mUserLabel.Top;
            mUserTextBox.Left = 128;
            mUserTextBox.Width = 300;
            mUserTextBox.MaxLength = 100;
            mUserTextBox.AllowCertainChars = false;
            mUserTextBox.Name = "Usuario";
            mUserTextBox.Mandatory = true;
            Controls.Add(mUserTextBox);

            mUserPasswordLabel = new DxLabel(mContainerForm);
            mUserPasswordLabel.Text = "Contraseña:";
            mUserPasswordLabel.Top = (mUserLabel.Top + mUserLabel.Height) + 5;
            mUserPasswordLabel.Left = 8;
            mUserPasswordLabel.Width = 70;
            Controls.Add(mUserPasswordLabel);


            mUserPasswordTextBox = new DxTextBox(mContainerForm);
            mUserPasswordTextBox.Top = mUserPasswordLabel.Top;
            mUserPasswordTextBox.Left = 128;
            mUserPasswordTextBox.Width = 300;
            mUserPasswordTextBox.MaxLength = 100;
            mUserPasswordTextBox.Mandatory = true;
            mUserPasswordTextBox.AllowCertainChars = false;
            mUserPasswordTextBox.Name = "Contraseña";

            // Masks the typed characters on screen, but DbUserPassword still returns the plain
            // text.
            mUserPasswordTextBox.PasswordChar = '*';
            Controls.Add(mUserPasswordTextBox);


            mTimeoutLabel = new DxLabel(mContainerForm);
            mTimeoutLabel.Text = "Timeout:";
            mTimeoutLabel.Top = (mUserPasswordLabel.Top + mUserPasswordLabel.Height) + 5;
            mTimeoutLabel.Left = 8;
            mTimeoutLabel.Width = 70;
			
            Controls.Add(mTimeoutLabel);


            mTimeoutNumericUpDown = new DxNumericUpDown(mContainerForm);
            mTimeoutNumericUpDown.Top = mTimeoutLabel.Top;
            mTimeoutNumericUpDown.Left = 128;
            mTimeoutNumericUpDown.Width = 75;
            // Limits the timeout to 1–100 seconds, with 30 as the starting value; DbTimeout
            // truncates the decimal Value to int.
            mTimeoutNumericUpDown.Minimum = 1;
            mTimeoutNumericUpDown.Maximum = 100;
            mTimeoutNumericUpDown.Value = 30;

            Controls.Add(mTimeoutNumericUpDown);

            DxLabel lblSegundos = new DxLabel(ContainerForm);
            lblSegundos.Left = mTimeoutNumericUpDown.Left + mTimeoutNumericUpDown.Width + 10;
            lblSegundos.AutoSize = true;
            lblSegundos.Text = "segundos";
            lblSegundos.Top = mTimeoutLabel.Top;
            Controls.Add(lblSegundos);

            mDataBaseLabel = new DxLabel(mContainerForm);
            mDataBaseLabel.Top = (mTimeoutLabel.Top + mTimeoutLabel.Height) + 5;
            mDataBaseLabel.Left = 8;
            mDataBaseLabel.Text = "Base de Datos:";
            mDataBaseLabel.Width = 100;
            Controls.Add(mDataBaseLabel);

            mDataBaseTextBox = new DxTextBox(mContainerForm);
            mDataBaseTextBox.Top = mDataBaseLabel.Top;
            mDataBaseTextBox.Left = 128;
            mDataBaseTextBox.Width = 300;
            mDataBaseTextBox.Enabled = true;
            // Derives the control name by dropping the label's last character, so "Base de Datos:"
            // becomes "Base de Datos".
            mDataBaseTextBox.Name = mDataBaseLabel.Text.Substring(0, mDataBaseLabel.Text.Length - 1);
            mDataBaseTextBox.Mandatory = true;
            mDataBaseTextBox.AllowCertainChars = false;
            Controls.Add(mDataBaseTextBox);


            this.Width = 450;

            this.Height = 400;
		}

        /// <summary>
        /// Clears only the database name; server, port, user, password and timeout keep their
        /// values. The Equals check just avoids assigning when the box is already empty.
        /// </summary>
        public void Reboot()
        {
            if (!mDataBaseTextBox.Text.Equals(""))
            {
                mDataBaseTextBox.Text = "";
            }
        }

		#endregion


        /// <summary>
        /// Ignores models of any DBMS other than PostgreSQL and leaves the current field values as
        /// they are. For a PostgreSQL model, every field is replaced, including with empty strings.
        /// </summary>
        public void LoadInfo(SgRepositoryModel aModel)
        {
            if (aModel.Type != SgDataSourceDbDbms.DbmsPostgreSQL)
                return;

            mServerTextBox.Text = aModel.Server;
            mServerPortTextBox.Text = aModel.Port;

            mUserTextBox.Text = aModel.UserName;
            mUserPasswordTextBox.Text = aModel.UserPassword;

            mDataBaseTextBox.Text = aModel.DbName;
            mTimeoutNumericUpDown.Value = aModel.Timeout;
        }


        #region Properties
        /// <summary>
        /// Turns the Mandatory flag on or off together for the server, user, password and database
        /// boxes; the port box is not affected.
        /// </summary>
        public bool Mandatary
        {
            get { return mMandatory; }
            set
            {
                mMandatory = value;
                if (mMandatory)
                {
					mServerTextBox.Mandatory = true;
                    mUserTextBox.Mandatory = true;
                    mUserPasswordTextBox.Mandatory = true;
                    mDataBaseTextBox.Mandatory = true;
                }
                else
                {
					mServerTextBox.Mandatory = false;
                    mUserTextBox.Mandatory = false;
                    mUserPasswordTextBox.Mandatory = false;
                    mDataBaseTextBox.Mandatory = false;
                }
            }
        }

		/// <summary>
		/// Dialog panels use 250-pixel text boxes and every other type uses 300. The timeout
		/// up-down keeps its width of 75.
		/// </summary>
		public DxPanelType PanelType
		{
			get { return mPanelType; }
			set
			{
				mPanelType = value;
				int textBoxWidth = 300;

				if (value == DxPanelType.Dialog)
					textBoxWidth = 250;

				mServerTextBox.Width = textBoxWidth;
                mServerPortTextBox.Width = textBoxWidth;
				mUserTextBox.Width = textBoxWidth;
				mUserPasswordTextBox.Width = textBoxWidth;
				mDataBaseTextBox.Width = textBoxWidth;
			}
		}

       
        #endregion

		#region ISgClRepositoryConnectionParameters Members

		public string DbName
		{
			get { return mDataBaseTextBox.Text; }
		}

		/// <summary>
		/// The catalog is always empty for this DBMS; only DbName carries the database.
		/// </summary>
		public string DbCatalog
		{
			get { return ""; }
		}

		public string DbUserName
		{
			get { return mUserTextBox.Text; }
		}

		public string DbUserPassword
		{
			get { return mUserPasswordTextBox.Text; }
		}

		/// <summary>
		/// Always empty; the user's password comes from DbUserPassword instead.
		/// </summary>
		public string DbPassword
		{
			get { return ""; }
		}

		public string DbIPAddress
		{
			get { return mServerTextBox.Text; }
		}

		/// <summary>
		/// Returns the port as normalised digits, or "-1" when the text cannot be parsed. For
		/// example, " 5433 " gives "5433" because int.Parse accepts surrounding whitespace. Empty
		/// text, "abc" or "99999999999" (which overflows int) all throw and end up as "-1".
		/// </summary>
		public string DbPort
		{
			get
			{
                int port = -1;
                try
                {
                    port = int.Parse(mServerPortTextBox.Text);
                }
                catch (Exception)
                {
                    port = -1;
                }

                return port.ToString();
			}
		}

		public int DbTimeout
		{
			get
			{
                return (int)mTimeoutNumericUpDown.Value;
			}
		}


		public SgDataSourceDbType DbType
		{
            get { return SgDataSourceDbType.Database; }
		}

        public SgDataSourceDbDbms DbDbms
        {
            get { return SgDataSourceDbDbms.DbmsPostgreSQL; }
        }

        /// <summary>
        /// Yes only when both the user and the password are blank after trimming. With user "u" and
        /// a blank password, the result is No.
        /// </summary>
        public int CsIsWinAuth
        {
            get
            {
                if (mUserTextBox.Text.Trim().Equals("") && mUserPasswordTextBox.Text.Trim().Equals(""))
                    return (int)SgEnumYesNo.Si;
                else
                    return (int)SgEnumYesNo.No;
            }
        }

        /// <summary>
        /// Always No, so callers are told not to use a raw connection string for this panel.
        /// </summary>
        public int CsIsUseConnectionString
        {
            get
            {
                return (int)SgEnumYesNo.No;
            }
        }
		#endregion

        /// <summary>
        /// Wraps an ODBC string in an OLE DB MSDASQL provider string. With server "db", an empty
        /// port, user "u" and no database or password, the result is Provider=MSDASQL.1;Extended
        /// Properties="DRIVER={PostgreSQL};SERVER=db;PORT=5432;UID=u".
        /// </summary>
        private string BuildPostgresqlConnectionString()
        {
            string ConnectionString = "Provider=MSDASQL.1;Extended Properties=\"";

            string str = "DRIVER={PostgreSQL}";
            str += ";SERVER=" + mServerTextBox.Text.Trim();
            // A port of "-1" means DbPort could not parse the text, so the PostgreSQL default port
            // 5432 is used instead.
            if (DbPort != "-1")
                str += ";PORT=" + DbPort;
            else
                str += ";PORT=5432";

            // Appending null adds nothing, so blank values leave out their key entirely. The check
            // trims the value, but the text that gets appended is not trimmed.
            str += mDataBaseTextBox.Text.Trim().Equals("") ? null : ";DATABASE=" + mDataBaseTextBox.Text;
            str += mUserTextBox.Text.Trim().Equals("") ? null : ";UID=" + mUserTextBox.Text;
            str += mUserPasswordTextBox.Text.Trim().Equals("") ? null : ";PWD=" + mUserPasswordTextBox.Text;

            ConnectionString += str + "\"";

            return ConnectionString;
        }
        /// <summary>
        /// Fills the server, port, user, password and database boxes with fixed sample values. The
        /// constructor calls it, so a new panel never starts empty; the timeout keeps the 30 set in
        /// InitControl.
        /// </summary>
        private void LoadTestInfo()
        {
            mServerTextBox.Text = "127.0.0.1";
            mServerPortTextBox.Text = "5432";
            mUserTextBox.Text = "postgres";
            mUserPasswordTextBox.Text = "<password>";
            mDataBaseTextBox.Text = "minevan";
        }

	}
}
