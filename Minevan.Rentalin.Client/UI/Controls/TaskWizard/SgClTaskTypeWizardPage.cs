/*
 * Lets the user choose the kind of task through three radio buttons, shows a description of the
 * choice, and forwards it to the parameters page so the matching panel is shown. TaskType derives
 * the type from whichever button is checked. The two Show properties hide an option and move the
 * selection onto a visible one. All three buttons share one CheckedChanged handler, which keeps
 * the description text and the parameters page in step.
 */
using System;
using System.Windows.Forms;

using Minevan.Core.UI;

using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.TaskWizard
{
	public class SgClTaskTypeWizardPage : DxWizardPage
	{
		protected DxRadioButton mETLTaskRadioButton;
		protected DxRadioButton mCubeTaskRadioButton;
		protected DxRadioButton mRETLTaskRadioButton;

		protected DxGroupBox mTaskTypeGroupBox;

		protected DxGroupBox mDescriptionGroupBox;
		protected DxLabel mDescriptionLabel;

		/// <summary>
		/// Both flags start true, matching all buttons being visible; the setters act only on a
		/// change.
		/// </summary>
		protected bool mShowRemoteTaskOption;
		protected bool mShowETLOption;

		public SgClTaskTypeWizardPage( SgClTaskWizardControl aWizardControl ):
		base( aWizardControl )
		{
			this.mShowRemoteTaskOption = true;
			this.mShowETLOption = true;

			this.Initialize();
		}

		protected void Initialize()
		{
			this.DockPadding.All = 8;

			this.mTaskTypeGroupBox = new DxGroupBox( this.ContainerForm );
			this.mTaskTypeGroupBox.Text = "Tipo tarea";
			this.mTaskTypeGroupBox.Left = 8;
			this.mTaskTypeGroupBox.Dock = DockStyle.Top;
			this.Controls.Add( this.mTaskTypeGroupBox );

			this.mETLTaskRadioButton = new DxRadioButton( this.ContainerForm );
			this.mETLTaskRadioButton.Top = 18;
			this.mETLTaskRadioButton.Left = 8;
			this.mETLTaskRadioButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mETLTaskRadioButton.Text = "Extracción de datos";
			this.mETLTaskRadioButton.CheckedChanged += new EventHandler( this.ProcessTaskTypeChanged );
			this.mTaskTypeGroupBox.Controls.Add( this.mETLTaskRadioButton );

			this.mCubeTaskRadioButton = new DxRadioButton( this.ContainerForm );
			this.mCubeTaskRadioButton.Top = this.mETLTaskRadioButton.Top + this.mETLTaskRadioButton.Height + 5;
			this.mCubeTaskRadioButton.Left = 8;
			this.mCubeTaskRadioButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mCubeTaskRadioButton.Text = "Creación de base de datos";
			this.mCubeTaskRadioButton.CheckedChanged += new EventHandler( this.ProcessTaskTypeChanged );
			this.mTaskTypeGroupBox.Controls.Add( this.mCubeTaskRadioButton );

			this.mRETLTaskRadioButton = new DxRadioButton( this.ContainerForm );
			this.mRETLTaskRadioButton.Top = this.mCubeTaskRadioButton.Top + this.mCubeTaskRadioButton.Height + 5;
			this.mRETLTaskRadioButton.Left = 8;
			this.mRETLTaskRadioButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mRETLTaskRadioButton.Text = "Recuperación remota de datos";
			this.mRETLTaskRadioButton.CheckedChanged += new EventHandler( this.ProcessTaskTypeChanged );
			this.mTaskTypeGroupBox.Controls.Add( this.mRETLTaskRadioButton );
			// Sized to fit all three buttons plus a 5 px margin; the height stays the same when
			// options are hidden.
			this.mTaskTypeGroupBox.Height = this.mRETLTaskRadioButton.Top + this.mRETLTaskRadioButton.Height + 5;

			this.mDescriptionGroupBox = new DxGroupBox( this.mContainerForm );
			this.mDescriptionGroupBox.Text = "Descripción: ";
			this.mDescriptionGroupBox.Dock = DockStyle.Bottom;
			this.mDescriptionLabel = new DxLabel( this.mContainerForm );
			// The ETL text is shown first even though no button is checked here; the text follows
			// the selection only once a CheckedChanged event fires.
			this.mDescriptionLabel.Text = this.ETLTaskTypeDescription;
			this.mDescriptionLabel.Dock = DockStyle.Fill;
			this.mDescriptionGroupBox.Controls.Add( this.mDescriptionLabel );
			this.Controls.Add( this.mDescriptionGroupBox );
		}

		public string ETLTaskTypeDescription
		{
			get
			{
				return "Migración de datos internos de la empresa";
			}
		}

		public string CubeTaskTypeDescription
		{
			get
			{
				return "Creación de una base de datos";
			}
		}

		public string RETLTaskTypeDescription
		{
			get
			{
				return "Actualización de datos externos";
			}
		}
	
		/// <summary>
		/// Checked in the order ETL, then cube; any other state, including none checked, yields
		/// RemoteETL.
		/// </summary>
		public SgTaskType TaskType
		{
			get
			{
				if( this.mETLTaskRadioButton.Checked )
				{
					return SgTaskType.ETL;
				}
				else if( this.mCubeTaskRadioButton.Checked )
				{
					return SgTaskType.PopulateCube;
				}
				else{
					return SgTaskType.RemoteETL;
				}
			}
		}

		public bool ShowRemoteTaskOption
		{
			get
			{
				return this.mShowRemoteTaskOption;
			}
			set
			{
				if( this.mShowRemoteTaskOption == value ){
					return;
				}

				this.mShowRemoteTaskOption = value;
				// Hiding the remote option checks ETL, which raises CheckedChanged and so updates
				// the description and the parameters page; showing it again leaves the selection
				// as it is.
				if( ! this.mShowRemoteTaskOption )
				{
					this.mRETLTaskRadioButton.Hide();
					this.mETLTaskRadioButton.Checked = true;
				}else{
					this.mRETLTaskRadioButton.Show();
				}
			}
		}

		public bool ShowETLTaskOption
		{
			get
			{
				return this.mShowETLOption;
			}
			set
			{
				if( this.mShowETLOption == value )
				{
					return;
				}

				this.mShowETLOption = value;
				if( ! this.mShowETLOption )
				{
					// The remaining buttons move up one slot. Remote must read the cube's Top
					// before the cube takes the hidden ETL button's Top, and then the cube is
					// checked.
					this.mETLTaskRadioButton.Hide();	
					this.mRETLTaskRadioButton.Top = this.mCubeTaskRadioButton.Top;
					this.mCubeTaskRadioButton.Top = this.mETLTaskRadioButton.Top;
					this.mCubeTaskRadioButton.Checked = true;
				}
				else{
					// Reverses the swap: ETL returns to the top slot the cube held, the cube to
					// remote's slot, and remote goes one button height plus 5 px below it; ETL is
					// then checked.
					this.mETLTaskRadioButton.Top = this.mCubeTaskRadioButton.Top;
					this.mCubeTaskRadioButton.Top = this.mRETLTaskRadioButton.Top;
					this.mRETLTaskRadioButton.Top = this.mCubeTaskRadioButton.Top + this.mCubeTaskRadioButton.Height + 5;
					
					this.mETLTaskRadioButton.Show();
					this.mETLTaskRadioButton.Checked = true;
				}
			}
		}

		private void ProcessTaskTypeChanged( object sender, System.EventArgs e )
		{
			// Reads the checked state rather than the sender, so each CheckedChanged raised in one
			// switch, on the button being cleared or the one being set, pushes the same type.
			if( this.mETLTaskRadioButton.Checked )
			{
				this.mDescriptionLabel.Text = this.ETLTaskTypeDescription;

				SgClTaskWizardControl aTaskWizardControl = ( SgClTaskWizardControl ) this.mWizardControl;
				aTaskWizardControl.TaskParameterWizardPage.TaskType = SgTaskType.ETL;
			}
			else if( this.mCubeTaskRadioButton.Checked )
			{
				this.mDescriptionLabel.Text = this.CubeTaskTypeDescription;

				SgClTaskWizardControl aTaskWizardControl = ( SgClTaskWizardControl ) this.mWizardControl;
				aTaskWizardControl.TaskParameterWizardPage.TaskType = SgTaskType.PopulateCube;
			}
			else{
				this.mDescriptionLabel.Text = this.RETLTaskTypeDescription;
				
				SgClTaskWizardControl aTaskWizardControl = ( SgClTaskWizardControl ) this.mWizardControl;
				aTaskWizardControl.TaskParameterWizardPage.TaskType = SgTaskType.RemoteETL;
			}	
		}
	}
}
