/*
 * Collects the settings for a delimited text-file data source and hands them to the wizard as
 * connection parameters. The user picks a file through an open-file dialog, and the read-only path
 * box is then split into a folder and a file name. The folder becomes the Jet OLE DB Data Source,
 * and the file name becomes the table the query must mention. A delimiter-type combo enables the
 * one-character delimiter box only when its selection is "Propio". Fields that do not apply to a
 * text source return null or 0, and the command text is read from the parent wizard's query page.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceWizard.DataSourceWizardPanels
{
	/// <summary>
	/// SgClDataSourceTextPanel
	/// </summary>
	public class SgClDataSourceTextPanel : DxPanel, ISgClDataSourceParameters
    {
        /// <summary>
		/// Instancia del control maestro
		/// </summary>
		protected SgClDataSourceWizardControl mParentWizardControl;
		protected DxLabel mFileLabel;
		protected DxTextBox mFileTextBox;

		protected DxButton mFileButton;
		protected DxLabel mDelimiterTypeLabel;
		protected DxComboBox mDelimiterTypeComboBox;
		protected DxLabel mDelimiterLabel;
		protected DxTextBox mDelimiterTextBox;
		protected DxLabel mHasHeaderLabel;
		protected DxCheckBox mHasHeaderCheckBox;
		/// <summary>
		/// Nothing in this panel reads or writes this flag.
		/// </summary>
		protected bool mSelected = false;

		public SgClDataSourceTextPanel(SgClDataSourceWizardControl aControl,DxForm aContainerForm): base(aContainerForm)
        {
			mParentWizardControl = aControl;
            InitControl();
        }

        /// <summary>
        /// Builds the controls top to bottom, placing each row below the previous one's Top plus
        /// Height, so moving or resizing one row shifts every row under it.
        /// </summary>
        private void InitControl()
    	{
			mFileLabel = new DxLabel(mContainerForm);
			mFileLabel.Text = "Archivo de texto:";
			mFileLabel.Left = 8;
			mFileLabel.Top = 18;
			mFileLabel.Width = 80;
			mFileLabel.Height += 2;
			this.Controls.Add(mFileLabel);
			mFileTextBox = new DxTextBox(mContainerForm);
			mFileTextBox.Top = mFileLabel.Top;
			mFileTextBox.Text = "";
			mFileTextBox.Left = 128;
			mFileTextBox.Width = 300;
			// The path box is disabled, so its text can change only through the Buscar dialog.
			mFileTextBox.Enabled = false;
			mFileTextBox.Multiline = false;
			this.Controls.Add(mFileTextBox);
			mFileButton = new DxButton(mContainerForm);
			mFileButton.Text = "Buscar";
			mFileButton.Top = mFileLabel.Top + mFileLabel.Height + 5;
			// Right-aligns the button with the path box: its Left is the box's right edge minus
			// the button's own width.
			mFileButton.Left = mFileTextBox.Left + mFileTextBox.Width - mFileButton.Width;
			mFileButton.Click += new EventHandler(ProccessSearchFile);
			this.Controls.Add(mFileButton);
			mDelimiterTypeLabel = new DxLabel(mContainerForm);
			mDelimiterTypeLabel.Text = "Tipo de delimitador:";
			mDelimiterTypeLabel.Left = 8;
			mDelimiterTypeLabel.Top = mFileButton.Top + mFileButton.Height + 15;
			mDelimiterTypeLabel.Width = 100;
			mDelimiterTypeLabel.Height += 10;
			this.Controls.Add(mDelimiterTypeLabel);
			mDelimiterTypeComboBox = new DxComboBox(mContainerForm);
			mDelimiterTypeComboBox.Left = 128;
			mDelimiterTypeComboBox.Top = mDelimiterTypeLabel.Top;
			mDelimiterTypeComboBox.Width = 300;
			// The handler is attached before PopulateDelmiterComboBox sets SelectedIndex, so that
			// first selection already runs it and sets the delimiter box's enabled state.
			mDelimiterTypeComboBox.SelectedIndexChanged += new EventHandler(ProccessDelimiterTypeChanged);
			this.Controls.Add(mDelimiterTypeComboBox);
			mDelimiterLabel = new DxLabel(mContainerForm);
			mDelimiterLabel.Text = "Delimitador";
			mDelimiterLabel.Top = mDelimiterTypeLabel.Top + mDelimiterTypeLabel.Height + 15;
			mDelimiterLabel.Left = 8;
			mDelimiterLabel.Width = 100;
			this.Controls.Add(mDelimiterLabel);
			mDelimiterTextBox = new DxTextBox(mContainerForm);
			mDelimiterTextBox.Width = 25;
			mDelimiterTextBox.Left = 128;
			mDelimiterTextBox.Top = mDelimiterLabel.Top;
			mDelimiterTextBox.Text = "";
            mDelimiterTextBox.MaxLength = 1;
			this.Controls.Add(mDelimiterTextBox);
			mHasHeaderCheckBox = new DxCheckBox(mContainerForm);
			mHasHeaderCheckBox.Top = mDelimiterLabel.Top + mDelimiterLabel.Height + 15;
			mHasHeaderCheckBox.Text = "Tiene Cabecera";
			mHasHeaderCheckBox.Left = 128;
			mHasHeaderCheckBox.Width = 300;
			mHasHeaderCheckBox.Checked = false;
			this.Controls.Add(mHasHeaderCheckBox);
			base.Width = 450;
			base.Height = 400;
			PopulateDelmiterComboBox();
		}

		/// <summary>
		/// Adds the single delimiter type and selects it; with only "CSV delimitado" listed, the
		/// delimiter box ends up disabled.
		/// </summary>
		protected void PopulateDelmiterComboBox()
		{
			mDelimiterTypeComboBox.Items.Add("CSV delimitado");
			mDelimiterTypeComboBox.SelectedIndex = 0;
		}

		/// <summary>
		/// Checks that the query names the selected file, comparing in lower case. For
		/// "C:\datos\ventas.csv" and "SELECT * FROM ventas.csv", the name is found at index 14, so
		/// the method returns true. The name counts only if it is found after position 0. aMessage
		/// is written only when the method returns false.
		/// </summary>
		public bool ExtraCheckSqlQuery(string aQuery, ref string aMessage)
		{
			// A result of -1 (no separator) makes the whole text the file name.
			int iIndex = mFileTextBox.Text.LastIndexOfAny(new char[] { '\\', '/' });
			string sArchivo = mFileTextBox.Text.Substring(iIndex + 1, mFileTextBox.Text.Length - (iIndex + 1));
			sArchivo = sArchivo.Trim().ToLower();
			aQuery = aQuery.ToLower();
			if (aQuery.IndexOf(sArchivo)  > 0) 
			{
				return true;
			}
			aMessage = "No se esta utilizando el nombre del archivo \"" + sArchivo
						 + "\" en la consulta";
			return false;
		}

		public string DbName 
		{
			get 
			{
				// Keeps the trailing separator: "C:\datos\ventas.csv" gives "C:\datos\", and a
				// path with no separator gives an empty string.
				int iLastIndex = mFileTextBox.Text.LastIndexOfAny(new char[] { '\\', '/' });
				return mFileTextBox.Text.Substring(0, iLastIndex + 1);
			}
		}

		public string DbCatalog 
		{
			get 
			{
				// The same split as DbName, keeping the part after the last separator:
				// "C:\datos\ventas.csv" gives "ventas.csv".
				int iLastIndex = mFileTextBox.Text.LastIndexOfAny(new char[] { '\\', '/' });
				return mFileTextBox.Text.Substring(iLastIndex + 1);
			}
		}

		public string DbUserName
		{
			get
			{
				// Packs type, delimiter and header flag into one semicolon-separated string, for
				// example "CSV delimitado;;TRUE" when the delimiter box is disabled and the header
				// box is checked.
				string sTipoArchivo = (string) mDelimiterTypeComboBox.SelectedItem;
				string sDelimitador = mDelimiterTextBox.Enabled ? mDelimiterTextBox.Text : "";
				string sHasHeader = mHasHeaderCheckBox.Checked ? "TRUE" : "FALSE";
				return sTipoArchivo + ";" + sDelimitador + ";" + sHasHeader;
			}
		}
		
		public string DbUserPassword 
		{
			get 
			{
				return null;
			}
		}

		public string DbPassword 
		{
			get 
			{
				return null;
			}
		}

		public string DbIPAddress 
		{
			get 
			{
				return null;
			}
		}

		public int DbPort 
		{
			get 
			{
				return 0;
			}
		}
		
		public int DbTimeout 
		{
			get 
			{
				return 0;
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
				return SgDataSourceDbDbms.Text;
			}
		}

		public string CsCommandText 
		{
			get 
			{
				return this.mParentWizardControl.DataSourceConsultWizardPage.QueryText.Text.Trim(); ;
			}
		}

		public string CsDataMember 
		{
			get 
			{
				return null;
			}
		}

		/// <summary>
		/// Builds a Jet text connection whose Data Source is the folder (DbName), not the file, for
		/// example Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\datos\;Extended
		/// Properties="text;HDR=YES;FMT=Delimited". The file itself is then addressed as a table in
		/// the query.
		/// </summary>
		public string CsConnectionString 
		{
			get 
			{
                string sConecction = "";
                sConecction = "Provider=Microsoft.Jet.OLEDB.4.0;";
                    sConecction = sConecction + "Data Source=" + DbName + ";";
                   
                    string sHeader = null;
                    // HDR=YES makes the text driver take column names from the file's first row.
                    if (mHasHeaderCheckBox.Checked)
                    {
                        sHeader = "YES";
                    }
                    else
                    {
                        sHeader = "NO";
                    }
                    sConecction = sConecction + "Extended Properties=\"text;HDR=" + sHeader + ";FMT=Delimited\"";
                    return sConecction;
            }
		}

		public string CsProvider 
		{
			get 
			{
				return "Microsoft.Jet.OLEDB.4.0";
			}
		}

		public int CsIsWinAuth 
		{
			get 
			{
				return 0;
			}
		}

		public int CsIsUseConnectionString 
		{
			get 
			{
				return 0;
			}
		}

		/// <summary>
		/// Lets the user pick an existing .txt or .csv file; on cancel, the previous path is left
		/// unchanged.
		/// </summary>
		private void ProccessSearchFile(object sender, EventArgs e)
		{
			OpenFileDialog ofDialog = new OpenFileDialog();
			ofDialog.Filter = "Archivo de texto(*.txt)|*.txt|Archivos CSV (*.csv)|*.csv";
			ofDialog.Multiselect = false;
			ofDialog.ReadOnlyChecked = true;
			ofDialog.RestoreDirectory = true;
			ofDialog.Title = "Seleccione un archivo de texto";
			ofDialog.CheckFileExists = true;

			if (ofDialog.ShowDialog() == DialogResult.OK)
			{
				mFileTextBox.Text = ofDialog.FileName;
			}
		}

		/// <summary>
		/// Toggles the delimiter box only when its state differs from the wanted one; DbUserName
		/// includes the delimiter only while the box is enabled.
		/// </summary>
		private void ProccessDelimiterTypeChanged(object sender, EventArgs e)
		{
			if (mDelimiterTypeComboBox.SelectedItem.Equals("Propio"))
			{
				if (!mDelimiterTextBox.Enabled)
				{
					mDelimiterTextBox.Enabled = true;
				}
			} 
			else 
			{
				if (mDelimiterTextBox.Enabled)
				{
					mDelimiterTextBox.Enabled = false;
				}				
			}
		}

        /// <summary>
        /// Both checks run independently, so a missing file and a missing custom delimiter can be
        /// reported together in aErrorControls.
        /// </summary>
        public override void ValidateControl(ArrayList aErrorControls)
        {
			if (this.mFileTextBox.Text == "")
			{
				aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "Tiene que haber seleccionado un archivo"));
			}
			if ((string)this.mDelimiterTypeComboBox.SelectedItem == "Propio" && this.mDelimiterTextBox.Text == "")
			{
				aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "Tiene que ingresar un delimitador"));
			}
        }
    }
}
