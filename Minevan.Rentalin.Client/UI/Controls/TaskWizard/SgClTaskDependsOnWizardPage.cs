/*
 * Lets the user pick the tasks a new task depends on by moving task nodes between two trees: the
 * left tree lists available tasks from the job's data mart, and the right tree holds the chosen
 * dependencies. The Add and Remove handlers move the selected node across and keep
 * mIDTaskDependent, the list of chosen task IDs, in step with the right tree. Adding also keeps
 * direct dependencies out of the chosen set. The checkbox switches the left tree's loading mode
 * and strips the chosen IDs from it again. Callers read the result through DependenceList.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.Data;
using Minevan.Core.UI;

using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.TaskWizard
{
	public class SgClTaskDependsOnWizardPage : DxWizardPage
	{
		protected enum TreeType { Completo = 0, Parcial }

		protected DxLabel mTypeLabel;
		protected DxComboBox mTypeComboBox;

		protected DxCheckBox mExtendedCheckBox;

		protected DxGroupBox mSourceGroupBox;
		protected SgClSelectSourceTaskTreeView mSelectSourceTaskTreeView;

		protected DxButton mAddButton;
		protected DxButton mRemoveButton;

		protected DxGroupBox mTargetGroupBox;
		protected SgClSelectTargetTaskTreeView mSelectTargetTaskTreeView;

		protected SgDataMartModel mDataMartModel;

		/// <summary>
		/// Boxed int IDs of the tasks now in the dependency tree; ProcessShowExtended replays them
		/// against the source tree after its loading mode changes.
		/// </summary>
		protected ArrayList mIDTaskDependent;

		public SgClTaskDependsOnWizardPage( SgClTaskWizardControl aWizardControl ):
		base( aWizardControl )
		{
			this.mIDTaskDependent = new ArrayList();
			// The data mart is looked up from the wizard's job, so aWizardControl.JobModel must
			// already be set when this page is built.
			this.mDataMartModel = ( SgDataMartModel ) SgMainModel.MainModel.DataMartModelManager.GetModelByID( aWizardControl.JobModel.DataMartID );

			this.mTypeLabel = new DxLabel( this.mContainerForm );
			this.mTypeLabel.Text = "Visualización de tareas: ";
			this.mTypeLabel.Top = 18;
			this.mTypeLabel.Left = 8;
			this.mTypeLabel.Width = 120 - 10;
			this.mTypeLabel.Height += 5;

			this.mTypeComboBox = new DxComboBox( this.mContainerForm );
			this.mTypeComboBox.Items.Add( TreeType.Parcial );
			this.mTypeComboBox.Items.Add( TreeType.Completo );
			this.mTypeComboBox.SelectedIndex = 0;
			this.mTypeComboBox.Top = this.mTypeLabel.Top;
			this.mTypeComboBox.Left = this.mTypeLabel.Left + this.mTypeLabel.Width + 10;
			this.mTypeComboBox.Width = 300;
			this.mTypeComboBox.Text = "Testing";

			this.mExtendedCheckBox = new DxCheckBox( this.mContainerForm );
			this.mExtendedCheckBox.Left = 8;
			this.mExtendedCheckBox.Top = 18;
			this.mExtendedCheckBox.Width = 420;
			this.mExtendedCheckBox.Height += 5;
			this.mExtendedCheckBox.Text = "Mostrar todas las tareas de todos los módulo de información disponibles";
			this.mExtendedCheckBox.Checked = false;
			this.mExtendedCheckBox.TextAlign = ContentAlignment.MiddleRight;
			this.mExtendedCheckBox.CheckAlign = ContentAlignment.MiddleRight;
			this.mExtendedCheckBox.CheckedChanged += new EventHandler( this.ProcessShowExtended );
			this.Controls.Add( this.mExtendedCheckBox );

			this.mSourceGroupBox = new DxGroupBox( this.mContainerForm );
			this.mSourceGroupBox.Text = "Tareas disponibles";

			this.mSelectSourceTaskTreeView = new SgClSelectSourceTaskTreeView( this.mContainerForm, mDataMartModel, false );
			this.mSelectSourceTaskTreeView.Populate();
			this.mSelectSourceTaskTreeView.AfterSelect += new TreeViewEventHandler( this.ProcessSourceTreeNodeSelected );
			this.mSelectSourceTaskTreeView.Dock = DockStyle.Fill;

			// The source box sits 5 px under the checkbox and the target box 5 px to its right:
			// with Left 8 and width 205, the target box spans 218 to 423.
			this.mSourceGroupBox.Top = this.mExtendedCheckBox.Top + this.mExtendedCheckBox.Height + 5;
			this.mSourceGroupBox.Left = 8;
			this.mSourceGroupBox.Width = 205;
			this.mSourceGroupBox.Height = 175;
			this.mSourceGroupBox.Controls.Add( this.mSelectSourceTaskTreeView );
			this.Controls.Add( this.mSourceGroupBox );

			this.mTargetGroupBox = new DxGroupBox( this.mContainerForm );
			this.mTargetGroupBox.Text = "Dependencias";

			this.mSelectTargetTaskTreeView = new SgClSelectTargetTaskTreeView( this.mContainerForm );
			this.mSelectTargetTaskTreeView.Populate();
			this.mSelectTargetTaskTreeView.AfterSelect += new TreeViewEventHandler( this.PorcessTargetTreeNodeSelected );
			this.mSelectTargetTaskTreeView.Dock = DockStyle.Fill;

			this.mTargetGroupBox.Top = this.mSourceGroupBox.Top;
			this.mTargetGroupBox.Left = this.mSourceGroupBox.Left + this.mSourceGroupBox.Width + 5;
			this.mTargetGroupBox.Width = 205;
			this.mTargetGroupBox.Height = 175;
			this.mTargetGroupBox.Controls.Add( this.mSelectTargetTaskTreeView );
			this.Controls.Add( this.mTargetGroupBox );

			this.mAddButton = new DxButton( this.mContainerForm );
			this.mAddButton.Text = "Adicionar";
			this.mAddButton.Click += new EventHandler( this.ProcessAddButtonClick );
			this.mAddButton.Top = this.mSourceGroupBox.Top + this.mSourceGroupBox.Height + 5;
			this.mAddButton.Left = 8;
			this.mAddButton.Width = 75;
			this.Controls.Add( this.mAddButton );

			this.mRemoveButton = new DxButton( this.mContainerForm );
			this.mRemoveButton.Text = "Remover";
			this.mRemoveButton.Click += new EventHandler( this.ProcessRemoveButtonClick );
			this.mRemoveButton.Top = this.mAddButton.Top;
			this.mRemoveButton.Width = 75;
			// Right-aligns Remove with the target box: 218 + 205 - 75 = 348.
			this.mRemoveButton.Left = this.mTargetGroupBox.Left + this.mTargetGroupBox.Width - this.mRemoveButton.Width;
			this.Controls.Add( this.mRemoveButton );
			
			// Both buttons stay off until a task node is selected in the matching tree, because
			// the click handlers cast the selected node's Tag to SgTaskModel.
			this.mAddButton.Enabled = false;
			this.mRemoveButton.Enabled = false;
		}

		private void PorcessTargetTreeNodeSelected( object sender, TreeViewEventArgs e )
		{
			// Any node whose Tag is not an SgTaskModel, including a null Tag, disables the button.
			this.mRemoveButton.Enabled = ( e.Node.Tag is SgTaskModel );
		}

		private void ProcessSourceTreeNodeSelected( object sender, TreeViewEventArgs e )
		{
			this.mAddButton.Enabled = ( e.Node.Tag is SgTaskModel );
		}

		private void ProcessAddButtonClick( object sender, System.EventArgs e )
		{
			if( this.mSelectSourceTaskTreeView.SelectedNode != null )
			{
				SgTaskModel currTaskDependency = ( SgTaskModel ) this.mSelectSourceTaskTreeView.SelectedNode.Tag;
				// Refuses the add when a task already chosen lists the candidate in its DependsOn:
				// with A chosen and A depending on B, adding B shows the warning and returns with
				// nothing moved.
				if( this.mSelectTargetTaskTreeView.TaskDependsList.Count > 0 )
				{
					SgTaskModel tmTask;
					foreach( int value in this.mSelectTargetTaskTreeView.TaskDependsList.Values )
					{
						tmTask = ( SgTaskModel ) SgMainModel.MainModel.TaskModelManager.GetModelByID( value );
						if( tmTask.HasDependency && tmTask.DependsOn.ContainsValue( currTaskDependency.ID ) )
						{
							MessageBox.Show( this.mContainerForm, "No se puede adicionar la tarea \"" + currTaskDependency.Name + "\"\nPorque esta depende la tarea \"" + tmTask.Name + "\"", "Adición no permitida", MessageBoxButtons.OK, MessageBoxIcon.Warning );
							return;
						}
					}
				}
				// A chosen task that the candidate itself depends on goes back to the source tree
				// and leaves mIDTaskDependent: with B chosen and A depending on B, adding A
				// returns B to the available list.
				if( currTaskDependency.DependsOn.Count > 0 )
				{
					SgTaskModel cTask;
					foreach( int dependency in currTaskDependency.DependsOn.Values )
					{
						if( this.mSelectTargetTaskTreeView.TaskDependsList.ContainsValue( dependency ) )
						{
							cTask = this.mSelectTargetTaskTreeView.RemoveTaskNode( dependency );
							this.mSelectSourceTaskTreeView.AddRemovedTaskNode( cTask );
							this.mIDTaskDependent.Remove( cTask.ID );
						}
					}
				}
				// The candidate moves last, so both checks above ran against the dependency tree
				// as it was before this add.
				SgTaskModel pTask = this.mSelectSourceTaskTreeView.RemoveSelectedTaskNode();
				this.mSelectTargetTaskTreeView.AddTaskModel( pTask );
				this.mIDTaskDependent.Add( pTask.ID );
			}
		}

		/// <summary>
		/// Relies on the button being enabled only while a task node is selected in the target
		/// tree.
		/// </summary>
		private void ProcessRemoveButtonClick( object sender, System.EventArgs e )
		{
			SgTaskModel task = this.mSelectTargetTaskTreeView.RemoveSelectedTaskNode();
			this.mSelectSourceTaskTreeView.AddRemovedTaskNode( task );
			this.mIDTaskDependent.Remove( task.ID );
		}

		/// <summary>
		/// The values of this table are the chosen tasks' IDs, read as ints in the Add handler.
		/// </summary>
		public Hashtable DependenceList
		{
			get
			{
				return this.mSelectTargetTaskTreeView.TaskDependsList;
			}
		}
			
		/// <summary>
		/// The branches differ only in the flag they set; either way each chosen ID is removed from
		/// the source tree again, so chosen tasks stay out of the available list.
		/// </summary>
		private void ProcessShowExtended( object sender, System.EventArgs e )
		{
			if( this.mExtendedCheckBox.Checked ) 
			{
				this.mSelectSourceTaskTreeView.CompleteTreeLoading = true;
				foreach( object data in this.mIDTaskDependent )
				{
					int Id = Int32.Parse( data.ToString() );
					this.mSelectSourceTaskTreeView.RemoveTaskModel( Id );
				}
			}
			else 
			{
				this.mSelectSourceTaskTreeView.CompleteTreeLoading = false;
				foreach( object data in this.mIDTaskDependent )
				{
					int Id = Int32.Parse( data.ToString() );
					this.mSelectSourceTaskTreeView.RemoveTaskModel( Id );
				}
			}

			// Both buttons stay disabled until a node is selected again.
			this.mAddButton.Enabled = false;
			this.mRemoveButton.Enabled = false;
		}
	}
}
