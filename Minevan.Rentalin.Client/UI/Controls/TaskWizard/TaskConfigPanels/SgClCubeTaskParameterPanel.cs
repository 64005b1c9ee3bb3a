/*
 * Builds a task-wizard panel where the user picks one cube model from those belonging to the job's
 * data mart, with the selected model's description shown beneath. The constructor stores the job
 * model and then builds the controls, filling the combo box from the application's cube model
 * manager. Selecting an item refreshes the description label. LoadInfo preselects the cube of an
 * existing cube task, and CubeID reports the chosen model's ID.
 */
namespace Minevan.Rentalin.Client.UI.Controls.TaskWizard.TaskConfigPanels
{
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using Minevan.Core.UI;
	using Minevan.Rentalin.Common.Data;
	using Minevan.Rentalin.Client.App;

	public class SgClCubeTaskParameterPanel : DxPanel , ISgClTaskParameters 
	{
		protected DxGroupBox mParametersGroupBox;
		protected DxGroupBox mDescriptionGroupBox ;
		protected DxLabel mDescriptionLabel;
		protected DxLabel mCubeLabel;
		protected DxComboBox mCubeComboBox;
		private DxPanelType mPanelType = DxPanelType.NORMAL;
		protected SgJobModel mJobModel;

		public SgClCubeTaskParameterPanel (DxForm aContainerForm, SgJobModel aJobModel) : base(aContainerForm)
		{
			this.mJobModel = aJobModel;
			this.InitControl();
		}

		protected void InitControl()
		{
			this.DockPadding.All = 8;
			// Descripción.
			this.mDescriptionGroupBox = new DxGroupBox(this.mContainerForm);
			this.mDescriptionGroupBox.Text = "Descripción: ";
			this.mDescriptionGroupBox.Dock = DockStyle.Bottom;

			this.mDescriptionLabel = new DxLabel(this.mContainerForm);
			this.mDescriptionLabel.Dock = DockStyle.Fill;
			
			this.mDescriptionGroupBox.Controls.Add(this.mDescriptionLabel);
			this.Controls.Add(this.mDescriptionGroupBox);

			// Panel de parámetros.
			this.mParametersGroupBox = new DxGroupBox(this.ContainerForm);
			this.mParametersGroupBox.Text = "Parámetros";
			this.mParametersGroupBox.Left = 8;
			this.mParametersGroupBox.Dock = DockStyle.Top;
			this.Controls.Add(this.mParametersGroupBox);

			// Controles del panel de parámetros.
			this.mCubeLabel = new DxLabel(this.ContainerForm);
			this.mCubeLabel.Top = 18;
			this.mCubeLabel.Left = 8;
			this.mCubeLabel.Width = 110;
			this.mCubeLabel.Text = "Base de datos:";
			this.mParametersGroupBox.Controls.Add(this.mCubeLabel);
			
			this.mCubeComboBox = new DxComboBox(this.ContainerForm);
			this.mCubeComboBox.Top = this.mCubeLabel.Top;
			this.mCubeComboBox.Left = 128;
			this.mCubeComboBox.Width = 280;
			// Runs after the description label exists and before the change handler is attached,
			// so the first item's description is written here directly rather than by
			// Proccess_CubeChanged.
			this.PopulateCubeComboBox();
			this.mCubeComboBox.Mandatory = true;
			
			this.mCubeComboBox.SelectedIndexChanged +=new EventHandler(this.Proccess_CubeChanged);
			this.mParametersGroupBox.Controls.Add(this.mCubeComboBox);

		}

		private void PopulateCubeComboBox()
		{
			IList cubeModelList = ((SgMainModel)SgClApplication.Application.MainModel).CubeModelManager.GetModelsByDataMartID(this.mJobModel.DataMartID);
			// With no models the combo box stays empty with no selection, and CubeID then returns
			// -1.
			if(cubeModelList.Count > 0)
			{
				foreach(SgCubeModel iCubeModel in cubeModelList)
				{
					this.mCubeComboBox.Items.Add(iCubeModel);	
				}
				this.mCubeComboBox.SelectedIndex = 0;
				this.mDescriptionLabel.Text = ((SgCubeModel)this.mCubeComboBox.SelectedItem).Description;
			}
		}

		public void LoadInfo(SgTaskModel aTaskModel)
		{
			if(aTaskModel is SgCubeTaskModel)
			{
				// The selection changes only when the model returned by the manager matches one
				// already in Items; a non-cube task leaves the first item selected.
				this.mCubeComboBox.SelectedItem = ((SgMainModel)SgClApplication.Application.MainModel).CubeModelManager.GetModelByID(((SgCubeTaskModel)aTaskModel).CubeID);
			}        
		}
		
		#region Propiedades

		public DxPanelType PanelType
		{
			get
			{
				return this.mPanelType;
			}
			set
			{
				this.mPanelType = value;
				// Example: NORMAL gives 300 - 20 = 280, the width set at construction;
				// PANEL_CONTROL gives 250 - 20 = 230.
				int vControlWidth = 300;
				if(value == DxPanelType.PANEL_CONTROL)
				{
					vControlWidth = 250;
				}

				this.mCubeComboBox.Width = vControlWidth-20;
			}
		}

		public int CubeID
		{
			get
			{
				// Relies on PopulateCubeComboBox having selected index 0 whenever items exist, so
				// SelectedItem is set whenever Count is above zero.
				if(this.mCubeComboBox.Items.Count > 0 )
					return ((SgCubeModel)this.mCubeComboBox.SelectedItem).ID;
				else
					return -1;
			}
		}

		#endregion

		#region Eventos

		private void Proccess_CubeChanged(object sender, EventArgs e)
		{
			if(this.mCubeComboBox.Items.Count > 0 )
			{
				this.mDescriptionLabel.Text = ((SgCubeModel)this.mCubeComboBox.SelectedItem).Description;
			}

		}

		#endregion


	}
}
