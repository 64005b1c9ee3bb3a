/*
 * Shows one schedule-parameter panel at a time inside a wizard page, and chooses that panel from
 * the schedule type picked on the wizard's type page. The constructor starts with a one-time panel
 * and subscribes to the wizard's SelectedPageChanged event. Each time a page of this exact class
 * becomes selected, the handler keeps the current panel if it already matches the chosen type.
 * Otherwise it removes the current panel and adds a new one of the matching kind. Every
 * ISgClJobParameters getter forwards to whichever panel mSelected holds, so callers get the values
 * of the panel most recently installed.
 */
namespace Minevan.Rentalin.Client.UI.Controls.JobWizard
{
	using System.Collections;
	using System.Windows.Forms;
	using Minevan.Core.UI;
	using Minevan.Rentalin.Client.UI.Controls.JobWizard.JobWizardPanels;
	using Minevan.Rentalin.Common.Data;


	/// <summary>
	/// Summary description for WizardTestPage3.
	/// </summary>
	public class SgClJobParametersWizardPage : DxWizardPage, ISgClJobParameters
    {
		#region Attributes

		/// <summary>
		/// The panel currently shown; it is both a child control of this page and the source every
		/// parameter getter reads, so it must always be the one in Controls.
		/// </summary>
		protected ISgClJobParameters mSelected;

        #endregion

        #region Constructor

        public SgClJobParametersWizardPage(SgClJobWizardControl aControl):
            base(aControl)
        {
			// Setup the UserPanel.
            mSelected = new SgClJobOneTimePanel(aControl, ContainerForm);
			// The cast is needed because Controls.Add takes a Control while mSelected is typed as
			// the interface.
			Controls.Add((SgClJobOneTimePanel)mSelected);   
			// Because of this subscription, the panel is swapped when the wizard arrives at this
			// page, not when the type combo changes.
			aControl.SelectedPageChanged += new System.EventHandler(this.aControl_SelectedPageChanged);
		}

        #endregion

        #region Events
        protected void aControl_SelectedPageChanged(object aSource, System.EventArgs aEvent)
		{
			// The casts assume the sender is the wizard control and its selected page is a
			// DxPanel; otherwise an InvalidCastException is thrown. Comparing exact types matches
			// any page of this class, but not a subclass.
			if(((DxPanel)((SgClJobWizardControl)aSource).SelectedPage).GetType() == this.GetType())
			{
				SgClJobWizardControl lControl = (SgClJobWizardControl)mWizardControl;

				// Every case follows one pattern: return if the panel already has the wanted type,
				// else remove whichever panel is present and add a fresh one. For example, with a
				// weekly panel shown and Daily chosen, the weekly check removes it and a new daily
				// panel is added. A value not listed here leaves the panel unchanged.
				switch(lControl.TypeWizardPage.ScheduleType)
				{
					case SgScheduleType.Daily:
						if(mSelected is SgClJobDailyPanel)
						{
							// Returning keeps the existing daily panel, so anything already
							// entered in it survives a trip back and forth through the wizard.
							return;
						}

						if(mSelected is SgClJobWeeklyPanel)
						{
							Controls.Remove((SgClJobWeeklyPanel)mSelected);
						}

						if(mSelected is SgClJobMonthlyPanel)
						{
							Controls.Remove((SgClJobMonthlyPanel)mSelected);
						}

						if(mSelected is SgClJobOneTimePanel)
						{
							Controls.Remove((SgClJobOneTimePanel)mSelected);
						}	
					
						if(mSelected is SgClJobNonePanel)
						{
							Controls.Remove((SgClJobNonePanel)mSelected);
						}

						// The old panel was removed above before this replacement is assigned, so
						// only one parameter panel is ever in Controls.
						mSelected = new SgClJobDailyPanel((SgClJobWizardControl)mWizardControl, mContainerForm);
						Controls.Add((SgClJobDailyPanel)mSelected);
						break;
					case SgScheduleType.Weekly:
						if(mSelected is SgClJobDailyPanel)
						{
							Controls.Remove((SgClJobDailyPanel)mSelected);
						}

						if(mSelected is SgClJobWeeklyPanel)
						{
							return;
						}

						if(mSelected is SgClJobMonthlyPanel)
						{
							Controls.Remove((SgClJobMonthlyPanel)mSelected);
						}

						if(mSelected is SgClJobOneTimePanel)
						{
							Controls.Remove((SgClJobOneTimePanel)mSelected);
						}	
					
						if(mSelected is SgClJobNonePanel)
						{
							Controls.Remove((SgClJobNonePanel)mSelected);
						}

						mSelected = new SgClJobWeeklyPanel((SgClJobWizardControl)mWizardControl, mContainerForm);
						Controls.Add((SgClJobWeeklyPanel)mSelected);
						break;
					case SgScheduleType.Monthly:
						if(mSelected is SgClJobDailyPanel)
						{
							Controls.Remove((SgClJobDailyPanel)mSelected);
						}

						if(mSelected is SgClJobWeeklyPanel)
						{
							Controls.Remove((SgClJobWeeklyPanel)mSelected);
						}

						if(mSelected is SgClJobMonthlyPanel)
						{
							return;
						}

						if(mSelected is SgClJobOneTimePanel)
						{
							Controls.Remove((SgClJobOneTimePanel)mSelected);
						}	
					
						if(mSelected is SgClJobNonePanel)
						{
							Controls.Remove((SgClJobNonePanel)mSelected);
						}

						mSelected = new SgClJobMonthlyPanel((SgClJobWizardControl)mWizardControl, mContainerForm);
						Controls.Add((SgClJobMonthlyPanel)mSelected);
						break;
					case SgScheduleType.OneTime:
						if(mSelected is SgClJobDailyPanel)
						{
							Controls.Remove((SgClJobDailyPanel)mSelected);
						}

						if(mSelected is SgClJobWeeklyPanel)
						{
							Controls.Remove((SgClJobWeeklyPanel)mSelected);
						}

						if(mSelected is SgClJobMonthlyPanel)
						{
							Controls.Remove((SgClJobMonthlyPanel)mSelected);
						}

						if(mSelected is SgClJobOneTimePanel)
						{
							return;
						}	
					
						if(mSelected is SgClJobNonePanel)
						{
							Controls.Remove((SgClJobNonePanel)mSelected);
						}

						mSelected = new SgClJobOneTimePanel((SgClJobWizardControl)mWizardControl, mContainerForm);
						Controls.Add((SgClJobOneTimePanel)mSelected);
						break;
					case SgScheduleType.NoSchedule:
						if(mSelected is SgClJobDailyPanel)
						{
							Controls.Remove((SgClJobDailyPanel)mSelected);
						}

						if(mSelected is SgClJobWeeklyPanel)
						{
							Controls.Remove((SgClJobWeeklyPanel)mSelected);
						}

						if(mSelected is SgClJobMonthlyPanel)
						{
							Controls.Remove((SgClJobMonthlyPanel)mSelected);
						}

						if(mSelected is SgClJobOneTimePanel)
						{
							Controls.Remove((SgClJobOneTimePanel)mSelected);
						}	
					
						if(mSelected is SgClJobNonePanel)
						{
							return;
						}

						mSelected = new SgClJobNonePanel((SgClJobWizardControl)mWizardControl, mContainerForm);
						Controls.Add((SgClJobNonePanel)mSelected);
						break;
				}
			}
		}
		#endregion
        #region IDxScheduleParameters
        /// <summary>
        /// Gets the selected start hour rate.
        /// </summary>
        /// <value>The selected start hour rate.<value>
        public int StartTime
		{
			get
			{
				// mSelected is set in the constructor and only ever replaced, never cleared, so
				// these forwards do not see null.
				return this.mSelected.StartTime;
			}
		}

		/// <summary>
		/// Gets the start date of the model.
		/// </summary>
		/// <value>The model start date.<value>
		public int StartDate
		{
			get
			{
				return this.mSelected.StartDate;
			}
		}

		/// <summary>
		/// Gets the schedules Type.
		/// </summary>
		/// <value>The selected  Type.</value>
		public SgScheduleType ScheduleType
		{
			get
			{
				return this.mSelected.ScheduleType;
			}
		}

		/// <summary>
		/// Gets the frequency Type.
		/// </summary>
		/// <value>The selected frequency Type.</value>
		public SgFrequencyType FrequencyType
		{
			get
			{
				return this.mSelected.FrequencyType;
			}
		}

		/// <summary>
		/// Gets the frequency hour rate.
		/// </summary>
		/// <value>The selected hour rate.<value>
		public int Frequency
		{
			get
			{
				return this.mSelected.Frequency;
			}
		}

		/// <summary>
		/// Gets the days of the week.
		/// </summary>
		/// <value>The days of the week.<value>
		public ArrayList Days
		{
			get
			{
				// Returns the current panel's list as it is, so it is only meaningful after the
				// wizard has shown this page with the final schedule type.
				return this.mSelected.Days;
			}
		}

		/// <summary>
		/// Gets the months .
		/// </summary>
		/// <value>The months.<value>
		public ArrayList Months
		{
			get
			{
				return this.mSelected.Months;
			}
		}

		/// <summary>
		/// Gets the day of the month.
		/// </summary>
		/// <value>The day of the month.<value>
		public string MonthlyDay
		{
			get
			{
				return this.mSelected.MonthlyDay;
			}
		}
        #endregion

		#region Methods

		/// <summary>
		/// Initial load of the model info.
		/// </summary>
		/// <param name="aModel">The model.</param>
		public void LoadInfo(SgJobModel aModel)
		{

		}
		#endregion

		#region IDxPanelBehavior Members and Methods

		/// <summary>
		/// Sets or  gets the type of the panel.
		/// </summary>
		/// <value>Information type of the page.</value>
		public DxPanelType PanelType
		{
			get
			{
				// Always reports INFORMATION; the setter below discards any assigned value.
				return DxPanelType.INFORMATION;
			}
			set 
			{
			}
		}
		#endregion
	}
}
