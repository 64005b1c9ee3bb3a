/*
 * Lets the user choose an offline OLAP cube file and then one cube stored in it. Browsing or
 * pressing the connect button calls GetOfflineCubeList. That method opens an ADODB connection with
 * the file as Location, reads the cubes schema and fills the combo box. The combo's Enabled flag
 * serves as shared state: it is true only while a loaded list holds at least one cube, and
 * CsDataMember and Reboot both depend on it. The wizard's connection string passes the path, with
 * its backslashes doubled, as Data Source and the selected cube as Initial Catalog.
 */
using System;
using System.Windows.Forms;
using ADODB;

using Minevan.Core.UI;

using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI.Controls;

using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceWizard.DataSourceWizardPanels
{
	public class SgClDataSourceOfflineCubePanel : DxPanel, ISgClDataSourceParameters
	{
		protected SgClDataSourceWizardControl mParentWizardControl;

		protected DxLabel mCubeFileLabel;
		protected DxTextBox mCubeFileTextBox;
		protected DxButton mBrowseCubeButton;
		protected DxButton mConnectCubeButton;



		protected DxLabel mCubeNameLabel;
		/// <summary>
		/// Stays disabled until a file yields at least one cube.
		/// </summary>
		protected DxComboBox mCubeNameComboBox;

		

		protected bool mSelected = false;
		

		public SgClDataSourceOfflineCubePanel(SgClDataSourceWizardControl aControl, DxForm aContainerForm) : base(aContainerForm)
		{
			mParentWizardControl = aControl;
			InitControls();
		}

		
		/// <summary>
		/// The connect button is right-aligned under the text box and the browse button sits 5
		/// pixels to its left; with buttons 75 wide, connect gets left 128 + 300 - 75 = 353 and
		/// browse gets 273.
		/// </summary>
		private void InitControls()
		{
			//CubeFile
			mCubeFileLabel = new DxLabel(mContainerForm);
			mCubeFileLabel.Text = "Archivo del cubo:";
			mCubeFileLabel.Left = 8;
			mCubeFileLabel.Top  = 18;
			mCubeFileLabel.Width = 100;
			Controls.Add(mCubeFileLabel);


			mCubeFileTextBox = new DxTextBox(mContainerForm);
			mCubeFileTextBox.Top = mCubeFileLabel.Top;
			mCubeFileTextBox.Left = 128;
			mCubeFileTextBox.Width = 300;
			// Name is the label text without its final character, here "Archivo del cubo".
			mCubeFileTextBox.Name = mCubeFileLabel.Text.Remove(mCubeFileLabel.Text.Length-1,1);
			mCubeFileTextBox.Mandatory = true;
			mCubeFileTextBox.AllowCertainChars = false;
			mCubeFileTextBox.MaxLength = 100;
			Controls.Add(mCubeFileTextBox);


			mConnectCubeButton = new DxButton(mContainerForm);
			mConnectCubeButton.Text = "Conectarse";
			mConnectCubeButton.Top = mCubeFileTextBox.Top + mCubeFileTextBox.Height + 5 ;
			mConnectCubeButton.Left = mCubeFileTextBox.Left + mCubeFileTextBox.Width - mConnectCubeButton.Width;
			mConnectCubeButton.Click += new EventHandler(ConnectCubeFile);
			Controls.Add(mConnectCubeButton);
			
			mBrowseCubeButton = new DxButton(mContainerForm);
			mBrowseCubeButton.Text = "Buscar";
			mBrowseCubeButton.Top = mConnectCubeButton.Top ;
			mBrowseCubeButton.Left = mConnectCubeButton.Left - mBrowseCubeButton.Width - 5;
			mBrowseCubeButton.Click += new EventHandler(LookForCubeFile);
			Controls.Add(mBrowseCubeButton);

			//CubeName
			mCubeNameLabel = new DxLabel(mContainerForm);
			mCubeNameLabel.Top = mConnectCubeButton.Top + mConnectCubeButton.Height + 5;
			mCubeNameLabel.Left = 8;
			mCubeNameLabel.Text = "Cubo:";
			mCubeNameLabel.Width = 60;
			Controls.Add(mCubeNameLabel);
					

			mCubeNameComboBox = new DxComboBox(mContainerForm);
			mCubeNameComboBox.Top = mCubeNameLabel.Top;
			mCubeNameComboBox.Left = 128;
			mCubeNameComboBox.Width = 300;
			mCubeNameComboBox.Enabled = false;
			mCubeNameComboBox.Mandatory = true;
			mCubeNameComboBox.Name = mCubeNameLabel.Text.Remove(mCubeNameLabel.Text.Length-1,1);
			Controls.Add(mCubeNameComboBox);

			this.Width = 450;
			this.Height = 450;
		}

		public bool ExtraCheckSqlQuery(string aQuery, ref string aMessage)
		{
			return true; 
		}

		#region ISgClDataSourceWizardPanel Members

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
				
				// The path is trimmed and each backslash is doubled, so c:\a\b.cub becomes
				// c:\\a\\b.cub.
				return mCubeFileTextBox.Text.Trim().Replace( @"\",@"\\");

			}
		}

		public int DbPort
		{
			get
			{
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
				return SgDataSourceDbType.ADO;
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
				// A cube source carries no query text.
				return "" ;
			}

		}

		public string CsDataMember
		{
			get
			{
				// Returns the chosen cube only while a list is loaded; otherwise returns "".
				if(mCubeNameComboBox.Enabled)
				{
					return (string) mCubeNameComboBox.SelectedItem;
				}
				
				return "";
			}
		}

		public string CsConnectionString
		{
			get
			{
				// Reads the selection whether or not the combo is enabled; with nothing selected
				// the cast gives null, and concatenation leaves the catalog part empty.
				return BuildConnectionString("", mCubeFileTextBox.Text.Trim().Replace( @"\",@"\\"), (string) mCubeNameComboBox.SelectedItem);
			}
		}

		
		

		public string CsProvider
		{
			get
			{
				// A fixed provider name reported to the wizard, separate from the Provider written
				// by BuildConnectionString.
				return "MSOLAP.2";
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


		#region Metodos del formulario

		

		protected void ConnectCubeFile( Object aSource, EventArgs aEvent )
		{
			GetOfflineCubeList();
		}
		

		/// <summary>
		/// Shows only existing .cub files. On OK it copies the path into the box and loads the cube
		/// list at once; on cancel nothing changes.
		/// </summary>
		protected void LookForCubeFile( Object aSource, EventArgs aEvent)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.InitialDirectory = @"c:\";
			dialog.Filter = "Archivos cubos offline (*.cub)|*.cub";
			dialog.Multiselect = false;
			dialog.ReadOnlyChecked = true;
			dialog.RestoreDirectory = true;
			dialog.Title = "Escoja un archivo .cub";
			dialog.CheckFileExists = true;
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				mCubeFileTextBox.Text = dialog.FileName;
				GetOfflineCubeList();
			}   
		}
		#endregion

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
				return null;
			}
		}

		/// <summary>
		/// Empties and disables the combo only when a list is loaded; the file path is kept.
		/// </summary>
		public void Reboot()
		{
			if(this.mCubeNameComboBox.Enabled)
			{
				this.mCubeNameComboBox.Items.Clear();
				this.mCubeNameComboBox.Enabled = false;
			}
			
		}

		#endregion

		/// <summary>
		/// Reads the cubes schema rowset and adds each row's CUBE_NAME to the combo after clearing
		/// it, then selects the first entry. Zero rows disables the combo again. Missing.Value
		/// fills the optional schema id argument.
		/// </summary>
		private void LoadOfflineCubeList(ADODB.Connection objConnection)
		{
			ADODB.Recordset rstOfflineCubes = objConnection.OpenSchema(SchemaEnum.adSchemaCubes,null,System.Reflection.Missing.Value);
			this.mCubeNameComboBox.Items.Clear();
			this.mCubeNameComboBox.Enabled = true;
			while(!rstOfflineCubes.EOF)
			{
				string aNombreCubo = (string) rstOfflineCubes.Fields["CUBE_NAME"].Value;
				
				this.mCubeNameComboBox.Items.Add(aNombreCubo);
				rstOfflineCubes.MoveNext();
			}
			
			if(this.mCubeNameComboBox.Items.Count > 0 )
				this.mCubeNameComboBox.SelectedIndex = 0;
			else
				this.mCubeNameComboBox.Enabled = false;
			
			// Closes only the recordset; the caller closes the connection.
			rstOfflineCubes.Close();
			rstOfflineCubes = null;
			
		}
		
		private void GetOfflineCubeList()
		{
			// A blank path returns without touching the combo.
			if (mCubeFileTextBox.Text.Trim() == String.Empty)
				return;
			
			// The file goes in as Location, and Data Source and Initial Catalog stay empty.
			string aConnectString = BuildConnectionString(mCubeFileTextBox.Text.Trim(),"","");
			ADODB.Connection aConnection = new ADODB.ConnectionClass();
						
						
			aConnection.ConnectionTimeout = 15;
			try
			{
				aConnection.Open(aConnectString,"","",-1);
				LoadOfflineCubeList(aConnection);
				aConnection.Close();
				aConnection = null;
			}
			catch(Exception)
			{
				this.mCubeNameComboBox.Items.Clear();
				this.mCubeNameComboBox.Enabled = false;
				MessageBox.Show(ContainerForm, "Archivo incorrecto o no encontrado", "Error", MessageBoxButtons.OK , MessageBoxIcon.Error);
			}
			

			
		
		}
		
		/// <summary>
		/// For example ("c:\x.cub", "", "") gives Provider=MSOLAP;Location=c:\x.cub;Data
		/// Source=;Initial Catalog=. It is called with the file as Location when the list is
		/// loaded, and with the file as Data Source when CsConnectionString is read.
		/// </summary>
		private string BuildConnectionString(string Location, string DataSource, string InitialCatalog)
		{
			return "Provider=MSOLAP;Location=" + Location + ";Data Source=" + DataSource +";Initial Catalog=" + InitialCatalog  ;
		}

		
	}
}
