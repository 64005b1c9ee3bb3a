/*
 * Builds a task-wizard panel for a remote update task that chooses where updated data comes from:
 * the server, or files in a local directory. Two radio buttons share one handler, which shows the
 * directory row only when the directory option is checked. LoadInfo restores that choice from the
 * task's directory, with an empty directory meaning the server option. ValidateControl demands a
 * directory only in directory mode.
 */
namespace Minevan.Rentalin.Client.UI.Controls.TaskWizard.TaskConfigPanels
{
	using System;
	using System.Windows.Forms;
	using Minevan.Core.UI;
	using Minevan.Rentalin.Common.Data;
	using Minevan.Rentalin.Client.App;

	public class SgClRemoteTaskParameterPanel	: DxPanel , ISgClTaskParameters 
	{

		#region Atributos

		protected DxRadioButton mDataSourceMinevanRadioButton;
		protected DxRadioButton mDataSourceDirRadioButton;
		protected DxGroupBox mDataSourceTypeGroupBox;
 
		protected DxLabel mDirectoryLabel;
		protected DxTextBox mDirectoryTextBox;
		protected DxButton mSearchDirButton;

		private DxPanelType mPanelType = DxPanelType.NORMAL;
		protected SgJobModel mJobModel;

		#endregion

		#region Constructores

		public SgClRemoteTaskParameterPanel(DxForm aContainerForm, SgJobModel aJobModel) : base(aContainerForm)
		{
			this.mJobModel = aJobModel;
			this.InitControl();
		}
		#endregion

		#region Metodos

		protected void InitControl()
		{
			this.DockPadding.All = 8;
			//Data Source type section GroupBox
			this.mDataSourceTypeGroupBox = new DxGroupBox(this.ContainerForm);            
			this.mDataSourceTypeGroupBox.Text = "Fuente de actualización de datos";
			this.mDataSourceTypeGroupBox.Left = 8;            
			this.mDataSourceTypeGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.Controls.Add(this.mDataSourceTypeGroupBox);

			this.mDataSourceMinevanRadioButton = new DxRadioButton(this.ContainerForm);
			this.mDataSourceMinevanRadioButton.Top = 18;
			this.mDataSourceMinevanRadioButton.Left = 8;            
			this.mDataSourceMinevanRadioButton.Anchor = (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right);
			this.mDataSourceMinevanRadioButton.Text = "Actualizar datos desde el Servidor Minevan";
			// Checked is set before the handler is attached and before the directory controls
			// exist, so no handler runs here. The explicit Hide calls at the end of the method
			// give the matching initial state.
			this.mDataSourceMinevanRadioButton.Checked = true;
			this.mDataSourceMinevanRadioButton.CheckedChanged +=new EventHandler(this.ProcessDataSourceTypeChanged); 
			this.mDataSourceTypeGroupBox.Controls.Add(this.mDataSourceMinevanRadioButton);

			this.mDataSourceDirRadioButton = new DxRadioButton(this.ContainerForm);
			this.mDataSourceDirRadioButton.Top = this.mDataSourceMinevanRadioButton.Top+this.mDataSourceMinevanRadioButton.Height+5;
			this.mDataSourceDirRadioButton.Left = 8;
			this.mDataSourceDirRadioButton.Anchor = (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right);
			this.mDataSourceDirRadioButton.Text = "Actualizar datos desde archivos en el siguiente directorio.";               
			this.mDataSourceDirRadioButton.CheckedChanged +=new EventHandler(this.ProcessDataSourceTypeChanged);                        
			this.mDataSourceTypeGroupBox.Controls.Add(this.mDataSourceDirRadioButton);

            
			//Directory configuration
			this.mDirectoryLabel = new DxLabel(this.ContainerForm);  
			// Positioned 15 pixels below the group box, using the group box's Top and Height as
			// they are at construction.
			this.mDirectoryLabel.Top = this.mDataSourceTypeGroupBox.Top+this.mDataSourceTypeGroupBox.Height+15;  
			this.mDirectoryLabel.Left = 8;       
			this.mDirectoryLabel.Width = 90;
			this.mDirectoryLabel.Height +=5;
			this.mDirectoryLabel.Text = "Directorio :";
			this.Controls.Add(this.mDirectoryLabel);

			this.mDirectoryTextBox = new DxTextBox(this.ContainerForm);
			this.mDirectoryTextBox.Top = this.mDirectoryLabel.Top;
			this.mDirectoryTextBox.Left = 100;               
			this.mDirectoryTextBox.Width = 320;
			// Read-only, so the path is set only by the folder dialog, LoadInfo or the
			// DirectoryTextBox property.
			this.mDirectoryTextBox.ReadOnly = true;
			this.Controls.Add(this.mDirectoryTextBox);


			this.mSearchDirButton = new DxButton(this.ContainerForm);
			this.mSearchDirButton.Text = "Buscar";
			// Right-aligned with the text box on the line below, so its right edge lands at 100 +
			// 320 = 420.
			this.mSearchDirButton.Left = this.mDirectoryTextBox.Left+this.mDirectoryTextBox.Width-this.mSearchDirButton.Width ;
			this.mSearchDirButton.Top = this.mDirectoryTextBox.Top + this.mDirectoryTextBox.Height+5;
                        
			this.mSearchDirButton.Click +=new EventHandler(this.LookForDataSourceDir);
                       
			this.Controls.Add(this.mSearchDirButton);            

			this.mDirectoryLabel.Hide();
			this.mDirectoryTextBox.Hide();
			this.mSearchDirButton.Hide();

		}
        
		private void ProcessDataSourceTypeChanged(object sender, EventArgs e)
		{
			// A switch raises CheckedChanged on both buttons. The handler reads only the server
			// button's state, so both calls reach the same visibility.
			if(this.mDataSourceMinevanRadioButton.Checked)
			{
				this.mDirectoryLabel.Hide();
				this.mDirectoryTextBox.Hide();
				this.mSearchDirButton.Hide();
			}
			else
			{
				this.mDirectoryLabel.Show();
				this.mDirectoryTextBox.Show();
				this.mSearchDirButton.Show();
			}
		}
        
		private void LookForDataSourceDir(object sender, EventArgs e)
		{
			FolderBrowserDialog vFolderBrowser = new FolderBrowserDialog();
			vFolderBrowser.ShowNewFolderButton = true;
			vFolderBrowser.Description = "Seleccione el directorio de fuente de datos";
			// Cancelling keeps the previous path.
			if(vFolderBrowser.ShowDialog() == DialogResult.OK)
			{
				this.mDirectoryTextBox.Text = vFolderBrowser.SelectedPath.ToString();
			}
		}
        
		public override void ValidateControl(System.Collections.ArrayList aErrorControls)
		{
			// In server mode any directory text is ignored and no error is added.
			if(this.mDataSourceDirRadioButton.Checked)
			{
				if(this.mDirectoryTextBox.Text != "")
				{
					return;
				}
				aErrorControls.Add(new DxControlValidateErrorDescriptor(this,"Tiene que seleccionar el directorio de las actualizaciones."));
			}
		}

		#endregion
        
		#region Propiedades

		/// <summary>
		/// The control properties only swap the field. A replacement is not added to Controls, yet
		/// the handlers, ValidateControl and LoadInfo then read it.
		/// </summary>
		public DxRadioButton DataSourceMinevanRadioButton
		{
			set 
			{
				this.mDataSourceMinevanRadioButton = value;
			}
			get 
			{
				return this.mDataSourceMinevanRadioButton;
			}
		}
        
		public DxRadioButton DataSourceDirRadioButton
		{
			set 
			{
				this.mDataSourceDirRadioButton = value;
			}
			get 
			{
				return this.mDataSourceDirRadioButton;
			}
		}

		public DxTextBox DirectoryTextBox
		{
			set 
			{
				this.mDirectoryTextBox = value;
			}
			get 
			{
				return this.mDirectoryTextBox;
			}
		}        

		public DxPanelType PanelType
		{
			get
			{
				return this.mPanelType;
			}
			set
			{
				this.mPanelType = value;
				// Example: NORMAL gives 320, matching the construction width. PANEL_CONTROL gives
				// 270, and the button moves so its right edge stays at the box's right edge.
				int vControlWidth = 300;
				if(value == DxPanelType.PANEL_CONTROL)
				{
					vControlWidth = 250;
				}

				this.mDirectoryTextBox.Width = vControlWidth + 20;
				this.mSearchDirButton.Left = this.mDirectoryTextBox.Left+this.mDirectoryTextBox.Width-this.mSearchDirButton.Width ;
			}
		}

		#endregion
        
		#region Implementación de ISgClTaskParameters
        
		public void LoadInfo(SgTaskModel aTaskModel)
		{
			if(aTaskModel is SgRETLTaskModel)
			{                
				this.mDirectoryTextBox.Text = ((SgRETLTaskModel)aTaskModel).Directory;
				// Setting Checked raises CheckedChanged, which shows or hides the directory row.
				// If the server button is already checked, no event fires and the row keeps its
				// current visibility.
				if(this.mDirectoryTextBox.Text == "")
				{
					this.mDataSourceMinevanRadioButton.Checked = true;
				}
				else
				{
					this.mDataSourceDirRadioButton.Checked = true;
				}
			}
		}
		
		#endregion
	}
}
