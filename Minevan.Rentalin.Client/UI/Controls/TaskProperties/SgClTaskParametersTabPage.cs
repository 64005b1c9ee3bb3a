/*
 * Tab page showing a task-type combo box above the parameter panel for the chosen type. The
 * constructor uses the job's data mart to hide one option: an Oltp data mart drops the ETL option,
 * and any other drops the remote option. InitControl selects the item for the task's saved type
 * and builds the matching panel filled from the task. ChangeParameterPanel maps the selected text
 * back to a task type and builds a new panel only when the type really changes. mSelectedPanel and
 * mSelectedPanelTaskType are public so the caller can read the current panel and type.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls.TaskWizard;
using Minevan.Rentalin.Client.UI.Controls.TaskWizard.TaskConfigPanels;

namespace Minevan.Rentalin.Client.UI.Controls.TaskProperties {
	public class SgClTaskParametersTabPage : DxIDETabPage {
		protected SgTaskModel mTaskModel;
		protected SgJobModel mJobModel;
		private bool mShowETLTaskOption = true;
		private bool mShowRemoteTaskOption = true;

		private DxLabel mTaskTypeLabel;
		private DxComboBox mTaskTypeComboBox;

		public ISgClTaskParameters mSelectedPanel;
		public SgTaskType mSelectedPanelTaskType;


		public SgClTaskParametersTabPage(DxIDETabControl aControl, SgTaskModel aTaskModel)
			: base(aControl) {
			this.mTaskModel = aTaskModel;
			this.mJobModel = (SgJobModel)((SgClMainModel)SgClApplication.Application.MainModel).JobModelManager.GetModelByID(mTaskModel.JobID);
			SgDataMartModel lDataMartModel = (SgDataMartModel)SgMainModel.MainModel.DataMartModelManager.GetModelByID(this.mJobModel.DataMartID);
			// Example: an Oltp data mart shows "Creación de base de datos" and "Extracción remota
			// de datos"; any other type shows the first and "Extracción de datos".
			if (lDataMartModel.Type == SgDataMartType.Oltp) {
				this.mShowETLTaskOption = false;
			} else {
				this.mShowRemoteTaskOption = false;
			}
			this.InitControl();
		}

		private void InitControl() {
			// variables:
			this.Title = "Parámetros";

			// componentes:
			this.mTaskTypeLabel = new DxLabel(this.ContainerForm);
			this.mTaskTypeLabel.Top = 18;
			this.mTaskTypeLabel.Left = 8;
			this.mTaskTypeLabel.Text = "Tipo:";
			this.mTaskTypeLabel.AutoSize = true;
			this.Controls.Add(this.mTaskTypeLabel);

			this.mTaskTypeComboBox = new DxComboBox(this.ContainerForm);
			mTaskTypeComboBox.Top = mTaskTypeLabel.Top;
			mTaskTypeComboBox.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			mTaskTypeComboBox.Left = 125;
			// The width leaves a margin to the right of the 125-pixel offset, and the right anchor
			// keeps it stretching with the page.
			mTaskTypeComboBox.Width = this.Width - 137;
			mTaskTypeComboBox.Mandatory = true;
			mTaskTypeComboBox.Name = "Tipo";
			// Must be set before PopulateTaskTypeComboBox, which picks the selected item from this
			// field.
			mSelectedPanelTaskType = mTaskModel.Type;
			this.PopulateTaskTypeComboBox();

			// Subscribed after the initial selection is made, so filling the combo box does not
			// trigger a panel swap.
			this.mTaskTypeComboBox.SelectedValueChanged += new EventHandler(ChangeParameterPanel);

			this.Controls.Add(mTaskTypeComboBox);

			this.mSelectedPanelTaskType = mTaskModel.Type;
			switch (this.mTaskModel.Type) {
				case SgTaskType.ETLTask:
					this.mSelectedPanel = new SgClETLParameterPanel(this.ContainerForm, this.mJobModel);
					break;
				case SgTaskType.RemoteTask:
					this.mSelectedPanel = new SgClRemoteTaskParameterPanel(this.ContainerForm, this.mJobModel);
					break;
				case SgTaskType.CubeTask:
					this.mSelectedPanel = new SgClCubeTaskParameterPanel(this.ContainerForm, this.mJobModel);
					break;
			}
			// The panel is filled from the saved task and placed 8 pixels below the type label.
			this.mSelectedPanel.LoadInfo(this.mTaskModel);
			this.mSelectedPanel.PanelType = DxPanelType.PlainBorder;
			((DxPanel)this.mSelectedPanel).Top = this.mTaskTypeLabel.Top + this.mTaskTypeLabel.Height + 8;
			((DxPanel)this.mSelectedPanel).Left = 1;
			((DxPanel)this.mSelectedPanel).Width = 390;
			((DxPanel)this.mSelectedPanel).Height = 350;
			this.Controls.Add((DxPanel)this.mSelectedPanel);
		}

		/// <summary>
		/// These item texts are the keys ChangeParameterPanel matches on, so both places must use
		/// identical strings.
		/// </summary>
		public void PopulateTaskTypeComboBox() {
			this.mTaskTypeComboBox.Items.Add("Creación de base de datos");
			if (this.mShowETLTaskOption) {
				this.mTaskTypeComboBox.Items.Add("Extracción de datos");
			}
			if (this.mShowRemoteTaskOption) {
				this.mTaskTypeComboBox.Items.Add("Extracción remota de datos");
			}
			switch (this.mSelectedPanelTaskType) {
				case SgTaskType.CubeTask:
					this.mTaskTypeComboBox.SelectedItem = "Creación de base de datos";
					break;
				case SgTaskType.ETLTask:
					this.mTaskTypeComboBox.SelectedItem = "Extracción de datos";
					break;
				case SgTaskType.RemoteTask:
					this.mTaskTypeComboBox.SelectedItem = "Extracción remota de datos";
					break;
			}
		}

		protected void ChangeParameterPanel(object sender, System.EventArgs e) {
			// Text that matches none of the three items throws.
			switch (this.mTaskTypeComboBox.SelectedItem.ToString()) {
				case "Creación de base de datos":
					this.mSelectedPanelTaskType = SgTaskType.CubeTask;
					break;
				case "Extracción de datos":
					this.mSelectedPanelTaskType = SgTaskType.ETLTask;
					break;
				case "Extracción remota de datos":
					this.mSelectedPanelTaskType = SgTaskType.RemoteTask;
					break;
				default:
					throw new NotImplementedException("Task type property panel not implementesd");
			}
			// If the current panel already fits the chosen type, it is kept, together with any
			// unsaved edits in it.
			switch (this.mSelectedPanelTaskType) {
				case SgTaskType.CubeTask:
					if (this.mSelectedPanel is SgClCubeTaskParameterPanel) return;
					break;
				case SgTaskType.ETLTask:
					if (this.mSelectedPanel is SgClETLParameterPanel) return;
					break;
				case SgTaskType.RemoteTask:
					if (this.mSelectedPanel is SgClRemoteTaskParameterPanel) return;
					break;
			}
			// The old panel is removed and a new one is filled from the saved task model, so edits
			// made on the old panel are not carried over.
			this.Controls.Remove((DxPanel)this.mSelectedPanel);
			switch (this.mSelectedPanelTaskType) {
				case SgTaskType.ETLTask:
					this.mSelectedPanel = new SgClETLParameterPanel(this.ContainerForm, this.mJobModel);
					break;
				case SgTaskType.RemoteTask:
					this.mSelectedPanel = new SgClRemoteTaskParameterPanel(this.ContainerForm, this.mJobModel);
					break;
				case SgTaskType.CubeTask:
					this.mSelectedPanel = new SgClCubeTaskParameterPanel(this.ContainerForm, this.mJobModel);
					break;
			}
			this.mSelectedPanel.LoadInfo(this.mTaskModel);
			this.mSelectedPanel.PanelType = DxPanelType.PlainBorder;
			((DxPanel)this.mSelectedPanel).Top = this.mTaskTypeLabel.Top + this.mTaskTypeLabel.Height + 8;
			((DxPanel)this.mSelectedPanel).Left = 1;
			((DxPanel)this.mSelectedPanel).Width = 390;
			((DxPanel)this.mSelectedPanel).Height = 350;
			this.Controls.Add((DxPanel)this.mSelectedPanel);
		}
	}
}
