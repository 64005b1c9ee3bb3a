/*
 * Shows the parameter panel that matches the chosen task type. It builds the cube, ETL and remote
 * panels once and keeps one of them docked into the page as mCurrentPanel. It swaps that panel
 * when TaskType is set, which the type page does each time its radio selection changes.
 */
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;

using Minevan.Rentalin.Client.UI.Controls.TaskWizard.TaskConfigPanels;

namespace Minevan.Rentalin.Client.UI.Controls.TaskWizard
{
	public class SgClTaskParametersWizardPage : DxWizardPage
    {
		protected SgTaskType mTaskType;

		protected SgClCubeTaskParameterPanel mCubeTaskPanel;
		protected SgClETLParameterPanel mETLTaskPanel;
		
		protected DxPanel mCurrentPanel;
		protected SgClRemoteTaskParameterPanel mRemoteTaskParameterPanel;

        public SgClTaskParametersWizardPage( SgClTaskWizardControl aWizardControl ):
        base( aWizardControl )
        {
			this.mCubeTaskPanel = new SgClCubeTaskParameterPanel( this.mContainerForm , aWizardControl.JobModel );
			this.mETLTaskPanel = new SgClETLParameterPanel( this.mContainerForm, aWizardControl.JobModel );
			this.mRemoteTaskParameterPanel = new SgClRemoteTaskParameterPanel( this.mContainerForm, aWizardControl.JobModel );

			this.DockPadding.All = 8;

			this.InitControl();
        }

		protected void InitControl()
		{
			this.mCubeTaskPanel.Dock = DockStyle.Fill;
			this.mETLTaskPanel.Dock = DockStyle.Fill;
			this.mRemoteTaskParameterPanel.Dock = DockStyle.Fill;
			this.Controls.Add( this.mETLTaskPanel );
			// The page starts on the ETL panel, and mTaskType matches it, so a first set to ETL
			// changes nothing.
			this.mCurrentPanel = this.mETLTaskPanel;

			mTaskType = SgTaskType.ETL;
		}

		public SgClCubeTaskParameterPanel CubeTaskPanel
		{
			get
			{
				return this.mCubeTaskPanel;
			}
		}

		public SgClETLParameterPanel ETLTaskPanel
		{
			get
			{
				return this.mETLTaskPanel;
			}
		}

		public SgClRemoteTaskParameterPanel RemoteTaskParameterPanel
		{
			get
			{
				return this.mRemoteTaskParameterPanel;
			}
			// Replaces the field only; the panel already in Controls stays until the next type
			// change swaps panels.
			set
			{
				this.mRemoteTaskParameterPanel = value;
			}
		}

		public SgTaskType TaskType
		{
			get
			{
				// With a wizard control present, the getter reads the type page's radio buttons
				// rather than mTaskType.
				if( this.mWizardControl != null )
				{
					SgClTaskWizardControl cTaskWizardControl = ( SgClTaskWizardControl ) this.mWizardControl;
					return cTaskWizardControl.TaskTypeWizardPage.TaskType;
				}

				return mTaskType;
			}
			set
			{
				SgTaskType newTaskType = value;
				// Compares against the stored mTaskType, not the getter, so only a change from the
				// shown panel's type swaps panels.
				if( newTaskType == mTaskType )
				{
					return;
				}
				
				this.Controls.Remove( this.mCurrentPanel );
				// A type outside these three cases keeps the current panel, which is removed and
				// added back unchanged.
				switch( newTaskType )
				{
					case SgTaskType.ETL:
						this.mCurrentPanel = this.mETLTaskPanel;
						break;
					case SgTaskType.RemoteETL:
						this.mCurrentPanel = this.mRemoteTaskParameterPanel;
						break;
					case SgTaskType.PopulateCube:
						this.mCurrentPanel = this.CubeTaskPanel;
						break;
				}
				this.Controls.Add( this.mCurrentPanel );
				
				this.mTaskType = newTaskType;
			}
		}
    }
}
