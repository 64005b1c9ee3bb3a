/*
 * Tab page for editing which tasks the given task depends on, using a source tree of candidate
 * tasks and a target tree of chosen dependencies. The constructor builds the layout, finds the
 * data mart through the task's job, seeds the target tree by moving each existing dependency out
 * of the source tree, and only then wires the selection and button events. Add and Remove move the
 * selected task between the two trees. mIDTaskDependency is kept in step with the target tree so
 * the checkbox handler can strip those tasks from the source tree again. DependenceList hands the
 * target tree's table to the caller.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.TaskProperties {
	public class SgClTaskDependsOnTabPage : DxIDETabPage {
		protected enum TreeType {
			Completo, Parcial
		};
		protected SgTaskModel mTaskModel;

		protected DxLabel mTypeLabel;
		protected DxComboBox mTypeComboBox;
		protected DxCheckBox mExtendedCheckBox;

		protected DxGroupBox mSourceGroupBox;
		protected SgClSelectSourceTaskTreeView mSelectSourceTaskTreeView;
		protected DxButton mAddButton;
		protected DxButton mRemoveButton;

		protected SgClSelectTargetTaskTreeView mSelectTargetTaskTreeView;
		protected DxGroupBox mTargetGroupBox;

		protected SgDataMartModel mDataMartModel;
		/// <summary>
		/// IDs of the tasks currently in the target tree. The constructor, add and remove update it
		/// together with every move between trees, and ProcessShowExtended relies on it.
		/// </summary>
		protected ArrayList mIDTaskDependency;

		public SgClTaskDependsOnTabPage(DxIDETabControl aControl, SgTaskModel aTaskModel) : base(aControl) {
			// creo y configuro las variables:
			base.Title = "Dependencias";
			mTaskModel = aTaskModel;
			mIDTaskDependency = new ArrayList();
			// The job is looked up first because the data mart ID is on the job, not on the task;
			// the data mart is then passed to the source tree.
			SgJobModel lJobModel = (SgJobModel)SgMainModel.MainModel.JobModelManager.GetModelByID(mTaskModel.JobID);
			mDataMartModel = (SgDataMartModel)SgMainModel.MainModel.DataMartModelManager.GetModelByID(lJobModel.DataMartID);

			// creo y configuro los componentes:
			this.mTypeLabel = new DxLabel(this.ContainerForm);
			this.mTypeLabel.Text = "Visualización de tareas: ";
			this.mTypeLabel.Top = 18;
			this.mTypeLabel.Left = 8;
			this.mTypeLabel.Width = 110;
			this.mTypeLabel.Height += 5;

			this.mTypeComboBox = new DxComboBox(this.ContainerForm);
			this.mTypeComboBox.Items.Add(TreeType.Parcial);
			this.mTypeComboBox.Items.Add(TreeType.Completo);
			this.mTypeComboBox.SelectedIndex = 0;
			this.mTypeComboBox.Top = this.mTypeLabel.Top;
			this.mTypeComboBox.Left = 128;
			this.mTypeComboBox.Width = 250;
			this.mTypeComboBox.Text = "Testing";

			this.mExtendedCheckBox = new DxCheckBox(this.ContainerForm);
			this.mExtendedCheckBox.Left = 8;
			this.mExtendedCheckBox.Top = 18;
			this.mExtendedCheckBox.Width = 370;
			this.mExtendedCheckBox.Height += 5;
			this.mExtendedCheckBox.Text = "Mostrar todas las tareas de todos los módulo de información disponibles";
			this.mExtendedCheckBox.Checked = false;
			this.mExtendedCheckBox.TextAlign = ContentAlignment.MiddleRight;
			this.mExtendedCheckBox.CheckAlign = ContentAlignment.MiddleRight;
			this.mExtendedCheckBox.CheckedChanged += new EventHandler(this.ProcessShowExtended);
			this.Controls.Add(this.mExtendedCheckBox);

			this.mSourceGroupBox = new DxGroupBox(this.ContainerForm);
			this.mSourceGroupBox.Text = "Tareas disponibles";
			// The source tree is given a list holding only the edited task's own ID.
			ArrayList lArray = new ArrayList();
			lArray.Add(this.mTaskModel.ID);
			this.mSelectSourceTaskTreeView = new SgClSelectSourceTaskTreeView(aControl.ContainerForm, mDataMartModel, false, lArray);
			this.mSelectSourceTaskTreeView.Populate();
			this.mSelectSourceTaskTreeView.Dock = DockStyle.Fill;
			// The group boxes start 5 pixels below the checkbox, and the buttons start 5 pixels
			// below the group boxes.
			this.mSourceGroupBox.Top = this.mExtendedCheckBox.Top + this.mExtendedCheckBox.Height + 5;
			this.mSourceGroupBox.Left = 8;
			this.mSourceGroupBox.Width = 185;
			this.mSourceGroupBox.Height = 305;
			this.mSourceGroupBox.Controls.Add(this.mSelectSourceTaskTreeView);
			this.Controls.Add(this.mSourceGroupBox);

			this.mTargetGroupBox = new DxGroupBox(this.ContainerForm);
			this.mTargetGroupBox.Text = "Dependencias";
			this.mSelectTargetTaskTreeView = new SgClSelectTargetTaskTreeView(this.ContainerForm);
			this.mSelectTargetTaskTreeView.Populate();
			this.mSelectTargetTaskTreeView.Dock = DockStyle.Fill;
			this.mTargetGroupBox.Top = this.mSourceGroupBox.Top;
			this.mTargetGroupBox.Left = this.mSourceGroupBox.Left + this.mSourceGroupBox.Width + 5;
			this.mTargetGroupBox.Width = 185;
			this.mTargetGroupBox.Height = 305;
			this.mTargetGroupBox.Controls.Add(this.mSelectTargetTaskTreeView);
			this.Controls.Add(this.mTargetGroupBox);
			// configuro los components:
			this.mAddButton = new DxButton(this.ContainerForm);
			this.mAddButton.Text = "Adicionar";
			this.mAddButton.Top = this.mSourceGroupBox.Top + this.mSourceGroupBox.Height + 5;
			this.mAddButton.Left = 8;
			this.mAddButton.Width = 75;
			this.Controls.Add(this.mAddButton);

			this.mRemoveButton = new DxButton(this.ContainerForm);
			this.mRemoveButton.Text = "Remover";
			this.mRemoveButton.Top = this.mAddButton.Top;
			this.mRemoveButton.Width = 75;
			// Right-aligns Remove with the target box: that box's left is 8 + 185 + 5 = 198, so
			// Remove's left is 198 + 185 - 75 = 308.
			this.mRemoveButton.Left = this.mTargetGroupBox.Left + this.mTargetGroupBox.Width - this.mRemoveButton.Width;
			this.Controls.Add(this.mRemoveButton);

			// Both buttons stay disabled until a node holding a task model is selected in the
			// matching tree.
			this.mAddButton.Enabled = false;
			this.mRemoveButton.Enabled = false;

			if (this.mTaskModel.DependencyCount > 0) {
				SgTaskModel lTaskModel;
				// Each existing dependency is taken out of the source tree and shown in the target
				// tree, and its ID is recorded.
				foreach (int lValue in this.mTaskModel.DependsOn.Keys) {
					lTaskModel = this.mSelectSourceTaskTreeView.RemoveTaskModel(lValue);
					this.mIDTaskDependency.Add(lValue);
					if (lTaskModel != null) {
						this.mSelectTargetTaskTreeView.AddTaskModel(lTaskModel);
					} else {
						this.mSelectTargetTaskTreeView.AddTaskModel((SgTaskModel)SgMainModel.MainModel.TaskModelManager.GetModelByID(lValue));
					}
				}
			}
			// configuro los eventos:
			this.mSelectSourceTaskTreeView.AfterSelect += new TreeViewEventHandler(this.ProcessSourceTreeNodeSelected);
			this.mSelectTargetTaskTreeView.AfterSelect += new TreeViewEventHandler(this.PorcessTargetTreeNodeSelected);
			this.mAddButton.Click += new EventHandler(this.ProcessAddButtonClick);
			this.mRemoveButton.Click += new EventHandler(this.ProcessRemoveButtonClick);
		}

		/// <summary>
		/// Switches the source tree between complete and partial loading. Either way, every ID in
		/// mIDTaskDependency is then removed from it, so tasks already chosen are not offered
		/// twice.
		/// </summary>
		private void ProcessShowExtended(object sender, EventArgs e) {
			if (this.mExtendedCheckBox.Checked) {
				this.mSelectSourceTaskTreeView.CompleteTreeLoading = true;
				foreach (object lValue in this.mIDTaskDependency) {
					// The ArrayList holds objects, so each ID is turned back into an int through
					// its text.
					int lIDTask = Int32.Parse(lValue.ToString());
					this.mSelectSourceTaskTreeView.RemoveTaskModel(lIDTask);
				}
			} else {
				this.mSelectSourceTaskTreeView.CompleteTreeLoading = false;
				foreach (object lValue in this.mIDTaskDependency) {
					int lIDTask = Int32.Parse(lValue.ToString());
					this.mSelectSourceTaskTreeView.RemoveTaskModel(lIDTask);
				}
			}
			// The buttons are reset because any earlier selection no longer applies after the tree
			// changes.
			this.mAddButton.Enabled = false;
			this.mRemoveButton.Enabled = false;
		}

		private void PorcessTargetTreeNodeSelected(object sender, TreeViewEventArgs e) {
			// Only nodes whose Tag is a task model enable Remove; any other selected node disables
			// it.
			this.mRemoveButton.Enabled = (e.Node.Tag is SgTaskModel);
		}

		private void ProcessSourceTreeNodeSelected(object sender, TreeViewEventArgs e) {
			// Only nodes whose Tag is a task model enable Add, which lets the click handler cast
			// the Tag without checking it.
			this.mAddButton.Enabled = (e.Node.Tag is SgTaskModel);
		}

		/// <summary>
		/// Runs three checks in order before the move. The first two can refuse with a warning and
		/// change nothing. The third can move conflicting entries back to the source tree.
		/// </summary>
		private void ProcessAddButtonClick(object sender, EventArgs e) {
			if (this.mSelectSourceTaskTreeView.SelectedNode != null) {
				SgTaskModel lNewTaskModel = (SgTaskModel)this.mSelectSourceTaskTreeView.SelectedNode.Tag;

				// verifico si alguna tarea depende de la nueva que se va adicionar:
				if (this.mSelectTargetTaskTreeView.TaskDependsList.Count > 0) {
					// Refuses the candidate when any task already in the target tree lists it
					// among its own dependencies.
					foreach (int lValue in this.mSelectTargetTaskTreeView.TaskDependsList.Values) {
						SgTaskModel lTaskModel = (SgTaskModel)SgMainModel.MainModel.TaskModelManager.GetModelByID(lValue);
						if (lTaskModel.HasDependency && lTaskModel.DependsOn.ContainsValue(lNewTaskModel.ID)) {
							MessageBox.Show(this.ContainerForm, "No se puede adicionar la tarea \"" + lNewTaskModel.Name + "\"\n" + "Porque esta depende la tarea \"" + lTaskModel.Name + "\"",
									"Adición no permitida",
									MessageBoxButtons.OK,
									MessageBoxIcon.Warning);
                            return;
						}
					}
				}
				// Within the same job, a dependency must run strictly earlier. With the edited
				// task at order 3, a candidate at order 3 or 5 is refused and one at order 2 is
				// accepted. Tasks from other jobs skip this check.
				if (this.mTaskModel.JobID == lNewTaskModel.JobID && this.mTaskModel.ExecutionOrder <= lNewTaskModel.ExecutionOrder) {
					MessageBox.Show(this.ContainerForm, "No se puede adicionar la tarea \"" + lNewTaskModel.Name + "\"\n" 
								+ "Porque el orden de ejecución de las tareas no lo permiten\n" 
                                + "\"" + this.mTaskModel.Name + "\" su orden de ejecución es: " + this.mTaskModel.ExecutionOrder + "\n"
                                + "\"" + lNewTaskModel.Name + "\" su orden de ejecución es: " + lNewTaskModel.ExecutionOrder + "", 
								"Adición no permitida",  
								MessageBoxButtons.OK,  
								MessageBoxIcon.Warning);
					return;
				}
				// verifico si la nueva tarea depende de alguna de las existentes:
				if (lNewTaskModel.DependsOn.Count > 0) {
					// Any chosen dependency that the candidate itself depends on goes back to the
					// source tree, and its ID is dropped from the list.
					foreach (int lValue in lNewTaskModel.DependsOn.Values) {
						if (this.mSelectTargetTaskTreeView.TaskDependsList.ContainsValue(lValue)) {
							SgTaskModel lTarea = this.mSelectTargetTaskTreeView.RemoveTaskNode(lValue);
							this.mSelectSourceTaskTreeView.AddRemovedTaskNode(lTarea);
							this.mIDTaskDependency.Remove(lTarea.ID);
						}
					}
				}

				// The candidate is finally moved from the source tree to the target tree, and its
				// ID is recorded.
				SgTaskModel lSelectedTaskModel = this.mSelectSourceTaskTreeView.RemoveSelectedTaskNode();
				this.mSelectTargetTaskTreeView.AddTaskModel(lSelectedTaskModel);
				this.mIDTaskDependency.Add(lSelectedTaskModel.ID);
			}
		}

		private void ProcessRemoveButtonClick(object sender, EventArgs e) {
			// Relies on a selected task node, which the enabling rule in
			// PorcessTargetTreeNodeSelected ensures before the button can be clicked.
			SgTaskModel lTask = this.mSelectTargetTaskTreeView.RemoveSelectedTaskNode();
			this.mSelectSourceTaskTreeView.AddRemovedTaskNode(lTask);
			this.mIDTaskDependency.Remove(lTask.ID);
		}

		public Hashtable DependenceList {
			get {
				// Returns the target tree's own table, so the caller reads the dependencies as
				// currently edited on this page.
				return this.mSelectTargetTaskTreeView.TaskDependsList;
			}
		}
	}
}
