/*
 * Wizard panel that collects an Access database file path and its password, and reports them
 * through ISgClDataSourceParameters. The file path is typed in or picked with a file dialog
 * restricted to existing .mdb files. Getters derive all connection values from the two text boxes.
 * The database type, DBMS and provider are fixed, and the command text comes from the parent
 * wizard's consult page. Members without meaning for Access return empty strings, -1, 0 or null.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceWizard.DataSourceWizardPanels
{
	public class SgClDataSourceAccessPanel: DxPanel, ISgClDataSourceParameters
	{
		/// <summary>
		/// Parent wizard, kept so CsCommandText can read the query typed on its consult page.
		/// </summary>
		protected SgClDataSourceWizardControl mParentWizardControl;

		protected DxLabel			mAccessFileLabel;
		protected DxTextBox			mAccessFileTextBox;
		protected DxButton			mBrowseAccessButton;

		protected DxLabel			mPasswordLabel;
		protected DxTextBox			mPasswordTextBox;

		/// <summary>
		/// Selection flag that is only stored and returned by Selected; nothing in this panel reads
		/// it.
		/// </summary>
		protected bool mSelected = false;
		public SgClDataSourceAccessPanel(SgClDataSourceWizardControl aControl,DxForm aContainerForm):base(aContainerForm)
		{
			mParentWizardControl = aControl;
			InitControl();
		}
		private void InitControl()
		{
			mBrowseAccessButton = new DxButton(mContainerForm);
			mBrowseAccessButton.Text = "Buscar";
			mBrowseAccessButton.Top = 18;
			// Right-aligns the browse button at x = 428, the same right edge as the 300-pixel text
			// boxes starting at 128.
			mBrowseAccessButton.Left = 428 - mBrowseAccessButton.Width;
			mBrowseAccessButton.Click += new EventHandler(LookForAccessFile);
			Controls.Add(mBrowseAccessButton);

			mAccessFileLabel = new DxLabel(mContainerForm);
			mAccessFileLabel.Text = "Archivo de la Base de Datos:";
			mAccessFileLabel.Left = 8;
			// The file label sits 5 pixels below the browse button, so the button stands above the
			// path box rather than beside it.
			mAccessFileLabel.Top = mBrowseAccessButton.Top + mBrowseAccessButton.Height + 5;
			mAccessFileLabel.Height += 8;
			mAccessFileLabel.Width = 100;
			Controls.Add(mAccessFileLabel);

			mAccessFileTextBox = new DxTextBox(mContainerForm);
			mAccessFileTextBox.Top = mAccessFileLabel.Top;
			mAccessFileTextBox.Left = 128;
			mAccessFileTextBox.Width = 300 ;
			// Names the text box after the label text without its last character, dropping the
			// trailing colon.
			mAccessFileTextBox.Name = mAccessFileLabel.Text.Remove(mAccessFileLabel.Text.Length-1,1);
			mAccessFileTextBox.Mandatory = true;
			mAccessFileTextBox.AllowCertainChars = false;
			mAccessFileTextBox.RemoveValidationChars('\\');
			mAccessFileTextBox.MaxLength = 100;
			Controls.Add(mAccessFileTextBox);

			mPasswordLabel = new DxLabel(mContainerForm);
			mPasswordLabel.Text = "Contraseña:";
			mPasswordLabel.Left = 8;
			// Two 5-pixel gaps separate the password row from the file row.
			mPasswordLabel.Top = mAccessFileLabel.Top + mAccessFileLabel.Height + 5 + 5;
			mPasswordLabel.Width = 80;
			Controls.Add(mPasswordLabel);

			mPasswordTextBox = new DxTextBox(mContainerForm);
			mPasswordTextBox.Top = mPasswordLabel.Top;
			mPasswordTextBox.Left = 128;
			mPasswordTextBox.Width = 300 ;
			mPasswordTextBox.MaxLength = 100;
			mPasswordTextBox.PasswordChar = '*';
			Controls.Add(mPasswordTextBox);

			Width = 450;
			Height = 450;
		}
		#region ISgClDataSourceParameters Members
		/// <summary>
		/// Access accepts any query; this panel adds no extra SQL check.
		/// </summary>
		public bool	ExtraCheckSqlQuery(string aQuery, ref string aMessage)
		{
			return true;
		}
		public string DbName
		{
			get{return "";}
		}
		public string DbCatalog
		{
			get{return "";}
		}
		public string DbUserName
		{
			get{return "";}
		}
		public string DbUserPassword
		{
			get{return "";}
		}
		public string DbPassword
		{
			get
			{
				// An empty box yields an empty string, so this getter returns the box's text in
				// both branches.
				if (this.mPasswordTextBox.Text != "")
				{
					return this.mPasswordTextBox.Text;
				}
				else
				{
					return "";
				}

			}
		}
		public string DbIPAddress
		{
			// The file path travels in the address field, trimmed and with each backslash doubled:
			// C:\data\a.mdb becomes C:\\data\\a.mdb.
			get{return this.mAccessFileTextBox.Text.Trim().Replace(@"\",@"\\");}
		}
		public int DbPort
		{
			// -1 marks port and timeout as not applicable to a file database.
			get{return -1;}
		}
		public int DbTimeout
		{
			get{return -1;}
		}
		public SgDataSourceDbType DbType
		{
			get{return SgDataSourceDbType.DbType_Relational;}
		}
		public SgDataSourceDbDbms DbDbms
		{
			get{return SgDataSourceDbDbms.Dbms_Access;}
		}
		public string CsCommandText
		{
			// Reads the parent wizard's consult page on every call, so that page must already
			// exist.
			get{return this.mParentWizardControl.DataSourceConsultWizardPage.QueryText.Text.Trim();}
		}
		public string CsDataMember
		{
			get{return "";}
		}
		public string CsConnectionString
		{
			// Uses the same trimmed, backslash-doubled path as DbIPAddress; the password is passed
			// as typed, without trimming.
			get{return BuildConnectionString(this.mAccessFileTextBox.Text.Trim().Replace(@"\",@"\\"),this.mPasswordTextBox.Text);}
		}
		public string CsProvider
		{
			get{return "Microsoft.Jet.OLEDB.4.0";}
		}
		public int CsIsWinAuth
		{
			get{return 0;}
		}
		public int CsIsUseConnectionString
		{
			get{return 0;}
		}
		#endregion
		#region Event handling
		/// <summary>
		/// Only a confirmed dialog overwrites the path; cancelling keeps what was typed.
		/// </summary>
		protected void LookForAccessFile(Object aSource, EventArgs aEvent)
		{

			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "Base de datos Access (*.mdb)|*.mdb";
			openFileDialog.Multiselect = false;
			openFileDialog.ReadOnlyChecked = true;
			openFileDialog.RestoreDirectory = true;
			openFileDialog.Title = "Escoja un archivo Access";
			// The dialog rejects names of files that do not exist.
			openFileDialog.CheckFileExists = true;

			if(openFileDialog.ShowDialog()==DialogResult.OK)
			{
				this.mAccessFileTextBox.Text = openFileDialog.FileName;
			}
		}
		#endregion

		#region ISgClDataSourceParameters Members

		public bool Selected
		{
			get
			{
				return this.mSelected;
			}
			set
			{
				this.mSelected = value;
			}
		}

		public string DataSourceName
		{
			get
			{
				// This panel provides no source name.
				return null;
			}
		}

		#endregion

		#region ISgClDataSourceParameters Members


		/// <summary>
		/// Access keeps nothing to reset; the method is empty.
		/// </summary>
		public void Reboot()
		{

		}

		#endregion

		#region metodos agregados

		/// <summary>
		/// Produces the Jet 4.0 OLE DB string; for example, path C:\\a.mdb and password pw give
		/// Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\a.mdb;Jet OLEDB:Database Password=pw;
		/// </summary>
		private	string	BuildConnectionString(string fileLocation,string dbPassword)
		{
			return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + fileLocation + ";Jet OLEDB:Database Password=" + dbPassword + ";";
		}


		#endregion
	}
}
