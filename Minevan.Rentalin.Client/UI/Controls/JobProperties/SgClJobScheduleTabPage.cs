/*
 * Builds the schedule tab of a job's property sheet. A combo box lists every schedule type, and
 * below it sits one parameter panel for the chosen type. InitControl fills the combo, then creates
 * the panel for the model's stored schedule type and loads the model into it. When the user picks
 * another type, ChangeSchedulePanel swaps in a fresh panel of that type. All public properties
 * forward to whichever panel is current, so callers read the schedule the user set up through this
 * page alone.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;

using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls.JobWizard.JobWizardPanels;

namespace Minevan.Rentalin.Client.UI.Controls.JobProperties
{
	public class SgClJobScheduleTabPage : DxIDETabPage
	{
		/// <summary>
		/// Job whose schedule is shown; each newly created panel is loaded from it.
		/// </summary>
		protected SgJobModel mJobModel;
		
		private DxLabel mJobTypeLabel;
		private DxComboBox mJobTypeComboBox;

		/// <summary>
		/// Panel currently on the page. It is replaced on each change of type and read by every
		/// property at the end of the class.
		/// </summary>
		private ISgClJobParameters mSelectedPanel;

		public SgClJobScheduleTabPage(DxIDETabControl aControl, SgJobModel aJobModel)
			:base(aControl)
		{
			mJobModel = aJobModel;
			
			InitControl();
		}

		private void InitControl()
		{
			Title = "Horario";

			
			mJobTypeLabel				= new DxLabel(ContainerForm);
			mJobTypeLabel.Top			= 18;
			mJobTypeLabel.Left			= 8;
			mJobTypeLabel.Text			= "Tipo:";
			mJobTypeLabel.AutoSize		= true;
			Controls.Add(mJobTypeLabel);

			mJobTypeComboBox			= new DxComboBox(ContainerForm);
			mJobTypeComboBox.Top		= mJobTypeLabel.Top;
			mJobTypeComboBox.Anchor		= AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			mJobTypeComboBox.Left		= 125;
			// Leaves a 12-pixel right margin: with a page 500 wide the combo spans 125 to 488, and
			// the right anchor keeps that margin on resize.
			mJobTypeComboBox.Width		= Width - 137;
			mJobTypeComboBox.Mandatory	= true;
			mJobTypeComboBox.Name		= "Tipo";
			// Filling and preselecting happen before the handler is attached, so setting
			// SelectedItem here doesn't call ChangeSchedulePanel while mSelectedPanel is still
			// unset.
			PopulateJobTypeComboBox();
			mJobTypeComboBox.SelectedValueChanged +=new EventHandler(ChangeSchedulePanel);
			Controls.Add(mJobTypeComboBox);

			switch(mJobModel.ScheduleType)
			{
				case SgScheduleType.Daily:
					mSelectedPanel = new SgClJobDailyPanel(null, ContainerForm);
					break;
				case SgScheduleType.Weekly:
					mSelectedPanel = new SgClJobWeeklyPanel(null, ContainerForm);
					break;
				case SgScheduleType.Monthly:
					mSelectedPanel = new SgClJobMonthlyPanel(null, ContainerForm);
					break;
				case SgScheduleType.OneTime:
					mSelectedPanel = new SgClJobOneTimePanel(null, ContainerForm);
					break;
				case SgScheduleType.None:
					mSelectedPanel = new SgClJobNonePanel(null, ContainerForm);
					break;
			}
			// The daily panel, for one, loads nothing unless the model's schedule type is Daily,
			// which matches here because the panel was picked from that type.
			mSelectedPanel.LoadInfo(mJobModel);

			// The panel goes 8 pixels below the type label; for example, a label at 18 that is 23
			// tall puts the panel at 49.
			mSelectedPanel.PanelType	= DxPanelType.jcPanelTypeNone;
			((DxPanel)mSelectedPanel).Top	= mJobTypeLabel.Top + mJobTypeLabel.Height + 8;
		

			
			Controls.Add((DxPanel)mSelectedPanel);
		}

		

		public void PopulateJobTypeComboBox()
		{
			Array lTypes = System.Enum.GetValues(typeof(SgScheduleType));

			foreach(SgScheduleType lType in lTypes)
				mJobTypeComboBox.Items.Add(lType);

			// Items are the enum values themselves in declaration order, so the stored type can be
			// selected directly and read back later by a cast.
			mJobTypeComboBox.SelectedItem = mJobModel.ScheduleType;
		}
		
		protected void ChangeSchedulePanel(object sender, EventArgs e)
		{
			// Returns early when the chosen type already matches the current panel, leaving that
			// panel and whatever the user entered in it untouched.
			switch((SgScheduleType)mJobTypeComboBox.SelectedItem)
			{
				case SgScheduleType.Daily:
					if(mSelectedPanel is SgClJobDailyPanel)
						return;
					break;
				case SgScheduleType.Weekly:
					if(mSelectedPanel is SgClJobWeeklyPanel)
						return;
					break;
				case SgScheduleType.Monthly:
					if(mSelectedPanel is SgClJobMonthlyPanel)
						return;
					break;
				case SgScheduleType.OneTime:
					if(mSelectedPanel is SgClJobOneTimePanel)
						return;
					break;
				case SgScheduleType.None:
					if(mSelectedPanel is SgClJobNonePanel)
						return;
					break;
			}
	

			// The old panel is only taken off the page, and a new one of the chosen type is built
			// below, so values typed into the old panel are not carried over.
			Controls.Remove((DxPanel)mSelectedPanel);


			switch((SgScheduleType)mJobTypeComboBox.SelectedItem)
			{
				case SgScheduleType.Daily:
					mSelectedPanel = new SgClJobDailyPanel(null, ContainerForm);
					break;
				case SgScheduleType.Weekly:
					mSelectedPanel = new SgClJobWeeklyPanel(null, ContainerForm);
					break;
				case SgScheduleType.Monthly:
					mSelectedPanel = new SgClJobMonthlyPanel(null, ContainerForm);
					break;
				case SgScheduleType.OneTime:
					mSelectedPanel = new SgClJobOneTimePanel(null, ContainerForm);
					break;
				case SgScheduleType.None:
					mSelectedPanel = new SgClJobNonePanel(null, ContainerForm);
					break;
			}
			// Loaded from the saved model. The daily panel ignores a model of another type, so
			// switching to a type the job wasn't saved with shows that panel's defaults.
			mSelectedPanel.LoadInfo(mJobModel);


			mSelectedPanel.PanelType	= DxPanelType.jcPanelTypeNone;
			((DxPanel)mSelectedPanel).Top	= mJobTypeLabel.Top + mJobTypeLabel.Height + 8;


			Controls.Add((DxPanel)mSelectedPanel);
		}

		/// <summary>
		/// These properties read the current panel, so they reflect the type picked last rather
		/// than the saved model.
		/// </summary>
		public int StartTime
		{
			get{return mSelectedPanel.StartTime;}
		}

		public int StartDate
		{
			get{return mSelectedPanel.StartDate;}
		}

		public SgScheduleType ScheduleType
		{
			get{return mSelectedPanel.ScheduleType;}
		}

		public SgFrequencyType FrequencyType
		{
			get{return mSelectedPanel.FrequencyType;}
		}

		public int Frequency
		{
			get{return mSelectedPanel.Frequency;}
		}

		public ArrayList Days
		{
			get{return mSelectedPanel.Days;}
		}

		public ArrayList Months
		{
			get{return mSelectedPanel.Months;}
		}

		public string MonthlyDay
		{
			get{return mSelectedPanel.MonthlyDay;}
		}
	}
}
