/*
 * Holds the settings for a daily job schedule: a start time, a start date and one of three repeat
 * choices. The choices are every day, every weekday, or every N days with N from 1 to 365.
 * LoadInfo copies a saved model into the controls only when that model's schedule type is Daily;
 * otherwise the defaults stay, with Every day checked and the N field disabled. The read-only
 * properties turn the controls back into job parameters, with whole-number time and date from
 * SgDateTimeTools. They return null or empty values for the weekly and monthly fields a daily
 * schedule doesn't use.
 */
using System;
using System.Windows.Forms;
using System.Collections;

using Minevan.Core.UI;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Client.UI.Controls.JobWizard.JobWizardPanels
{
	public class SgClJobDailyPanel : DxPanel, ISgClJobParameters
	{
		protected DxLabel mDescriptionLabel;

		protected DxLabel mTimeLabel;
		protected DxDateTimePicker mTimePicker;

		protected DxLabel mDateLabel;
		protected DxDateTimePicker mDatePicker;

		protected DxLabel mFrequencyLabel;
		protected DxPanel mFrequencyPanel;
		protected DxRadioButton mEveryDayFrequencyRadioButton;
		protected DxRadioButton mWeekDaysFrequencyRadioButton;
		protected DxRadioButton mEveryNDaysFrequencyRadioButton;
		protected DxNumericUpDown mNDaysNumericUpDown;

		/// <summary>
		/// Defaults to normal; the schedule tab page sets it to none when embedding the panel.
		/// </summary>
		private DxPanelType mPanelType = DxPanelType.jcPanelTypeNormal;

		public SgClJobDailyPanel(SgClJobWizardControl aControl, DxForm aContainerForm)
			:base(aContainerForm)
		{			
			InitControl();
		}

		private void InitControl()
		{
			mDescriptionLabel			= new DxLabel(mContainerForm);
			mDescriptionLabel.Text		= "Seleccione la hora y día en la cual el trabajo comenzará:";
			mDescriptionLabel.Left		= 8;
			mDescriptionLabel.Top		= 18;
			mDescriptionLabel.Width		= 300;
			Controls.Add(mDescriptionLabel);

			mTimeLabel					= new DxLabel(mContainerForm);
			mTimeLabel.Text				= "Tiempo inicial:";
			mTimeLabel.Left				= 8;
			mTimeLabel.Top				= mDescriptionLabel.Top + mDescriptionLabel.Height + 15;
			mTimeLabel.Width			= 110;
			Controls.Add(mTimeLabel);

			mTimePicker					= new DxDateTimePicker(mContainerForm);
			mTimePicker.Format			= DateTimePickerFormat.Time;
			mTimePicker.ShowUpDown		= true;
			mTimePicker.Top				= mTimeLabel.Top + mTimeLabel.Height + 1;
			// The time picker sits under its label, indented 25 pixels to left 33; the date picker
			// does the same at 243.
			mTimePicker.Left			= mTimeLabel.Left + 25;
			mTimePicker.Width			= 100;
			Controls.Add(mTimePicker);

			mDateLabel					= new DxLabel(mContainerForm);
			mDateLabel.Text				= "Fecha inicial:";
			mDateLabel.Top				= mTimeLabel.Top;
			mDateLabel.Left				= 218;
			mDateLabel.Width			= 110;
			Controls.Add(mDateLabel);

			mDatePicker					= new DxDateTimePicker(mContainerForm);
			mDatePicker.Format			= DateTimePickerFormat.Short;
			mDatePicker.Top				= mDateLabel.Top + mDateLabel.Height + 1;
			mDatePicker.Left			= mDateLabel.Left + 25;
			mDatePicker.Width			= 100;
			Controls.Add(mDatePicker);

			mFrequencyLabel				= new DxLabel(mContainerForm);
			mFrequencyLabel.Text		= "Realice este trabajo:";
			mFrequencyLabel.Top			= mTimePicker.Top + mTimePicker.Height + 10;
			mFrequencyLabel.Left		= 8;
			mFrequencyLabel.Width		= 110;
			Controls.Add(mFrequencyLabel);

			mFrequencyPanel				= new DxPanel(mContainerForm);
			mFrequencyPanel.Top			= mFrequencyLabel.Top;
			mFrequencyPanel.Left		= 128;
			mFrequencyPanel.Width		= 300;
			// Height starts at zero and grows by each radio button's height plus 5, so three rows
			// 20 tall end at 75. The numeric field shares the third row and adds nothing.
			mFrequencyPanel.Height		= 0;
			
			mEveryDayFrequencyRadioButton	= new DxRadioButton(mContainerForm);
			mEveryDayFrequencyRadioButton.Text = "Cada día";
			mEveryDayFrequencyRadioButton.Top				= 0;
			mEveryDayFrequencyRadioButton.Left				= 0;
			mEveryDayFrequencyRadioButton.Width				= 300;
			// Every day is the default choice, so FrequencyType returns Daily unless another
			// button gets checked.
			mEveryDayFrequencyRadioButton.Checked			= true;
			mFrequencyPanel.Height					+= mEveryDayFrequencyRadioButton.Height + 5;
			mFrequencyPanel.Controls.Add(mEveryDayFrequencyRadioButton);
			
			mWeekDaysFrequencyRadioButton	= new DxRadioButton(mContainerForm);
			mWeekDaysFrequencyRadioButton.Text = "Cada día de semana";
			mWeekDaysFrequencyRadioButton.Top		= mEveryDayFrequencyRadioButton.Top + mEveryDayFrequencyRadioButton.Height + 5;
			mWeekDaysFrequencyRadioButton.Left		= 0;
			mWeekDaysFrequencyRadioButton.Width		= 300;
			mFrequencyPanel.Height			+= mWeekDaysFrequencyRadioButton.Height + 5;
			mFrequencyPanel.Controls.Add(mWeekDaysFrequencyRadioButton);

			mEveryNDaysFrequencyRadioButton	= new DxRadioButton(mContainerForm);
			mEveryNDaysFrequencyRadioButton.Text = "Cada";
			mEveryNDaysFrequencyRadioButton.Top		= mWeekDaysFrequencyRadioButton.Top + mWeekDaysFrequencyRadioButton.Height + 5;
			mEveryNDaysFrequencyRadioButton.Left	= 0;
			mEveryNDaysFrequencyRadioButton.Width	= 65;
			// The handler keeps the N field enabled only while this button is checked.
			mEveryNDaysFrequencyRadioButton.CheckedChanged += new EventHandler(mEveryNDaysFrequencyRadioButton_CheckedChanged);
			mFrequencyPanel.Height			+= mEveryNDaysFrequencyRadioButton.Height + 5;
			mFrequencyPanel.Controls.Add(mEveryNDaysFrequencyRadioButton);

			mNDaysNumericUpDown				= new DxNumericUpDown(mContainerForm);
			mNDaysNumericUpDown.Minimum				= 1;
			mNDaysNumericUpDown.Maximum				= 365;
			mNDaysNumericUpDown.Top					= mEveryNDaysFrequencyRadioButton.Top;
			mNDaysNumericUpDown.Left				= mEveryNDaysFrequencyRadioButton.Width + 5;
			mNDaysNumericUpDown.Width				= 45;
			mNDaysNumericUpDown.Mandatory			= true;
			mNDaysNumericUpDown.Name				= "Frecuencia";
			// Starts disabled to match the unchecked Every-N button.
			mNDaysNumericUpDown.Enabled				= false;
			mFrequencyPanel.Controls.Add(mNDaysNumericUpDown);

			DxLabel lDaysLabel					= new DxLabel(mContainerForm);
			lDaysLabel.Text						= "días";
			lDaysLabel.Top						= mEveryNDaysFrequencyRadioButton.Top;
			lDaysLabel.Left						= mNDaysNumericUpDown.Left + mEveryNDaysFrequencyRadioButton.Width + 5;
			lDaysLabel.Width					= 25;
			lDaysLabel.TextAlign				= System.Drawing.ContentAlignment.MiddleRight;
			mFrequencyPanel.Controls.Add(lDaysLabel);

			Controls.Add(mFrequencyPanel);

			Width	= 450;
			Height	= 400;
		}

		public int StartTime
		{
			// Converted to the whole-number form the job model stores; LoadInfo turns it back into
			// a DateTime.
			get{return SgDateTimeTools.ToIntTime(mTimePicker.Value);}
		}

		public int StartDate
		{
			get{return SgDateTimeTools.ToIntDate(mDatePicker.Value);}
		}

		public SgScheduleType ScheduleType
		{
			get{return SgScheduleType.Daily;}
		}

		public SgFrequencyType FrequencyType
		{
			get
			{
				// Buttons are tested in screen order, so the first checked one decides; Invalid
				// comes back only if none is checked.
				if(mEveryDayFrequencyRadioButton.Checked)
					return SgFrequencyType.Daily;
				else if(mWeekDaysFrequencyRadioButton.Checked)
					return SgFrequencyType.WeekDaily;
				else if(mEveryNDaysFrequencyRadioButton.Checked)
					return SgFrequencyType.NDaily;
				else
					return SgFrequencyType.Invalid;
			}
		}

		public int Frequency
		{
			get
			{
				// Every day and every weekday both report a frequency of 1. Only the N-days choice
				// reads the field, so an N of 3 gives 3.
				if(!mEveryNDaysFrequencyRadioButton.Checked)
					return 1;
				else
					return (int)mNDaysNumericUpDown.Value;
			}
		}

		public ArrayList Days
		{
			// A daily schedule uses no week days, months or day of month, so these return null and
			// an empty string.
			get{return null;}
		}

		public ArrayList Months
		{
			get{return null;}
		}

		public string MonthlyDay
		{
			get{return "";}
		}

		protected void mEveryNDaysFrequencyRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Follows the sender's state, so checking another button, which unchecks this one,
			// disables the field again.
			if(((DxRadioButton)sender).Checked)
				mNDaysNumericUpDown.Enabled	= true;
			else
				mNDaysNumericUpDown.Enabled	= false;
		}

		public DxPanelType PanelType
		{
			get{return mPanelType;}
			set{mPanelType = value;}
		}

		public void LoadInfo(SgJobModel aJobModel)
		{
			// A model of another schedule type is ignored, leaving the panel's defaults in place.
			if(aJobModel.ScheduleType != SgScheduleType.Daily) return;

			DateTime lNow = DateTime.Now;
			// The time picker needs a full DateTime, so the stored time is joined with today's
			// date; the date picker gets the stored date at time 0.
			DateTime lTime = SgDateTimeTools.ToDateTime(SgDateTimeTools.ToIntDate(lNow),aJobModel.StartTime);
			DateTime lDate = SgDateTimeTools.ToDateTime(aJobModel.StartDate,0);

			mTimePicker.Value = lTime;
			mDatePicker.Value = lDate;
			
			// A frequency type not handled below leaves Every day checked.
			switch (aJobModel.FrequencyType)
			{
				case SgFrequencyType.Daily:
					mEveryDayFrequencyRadioButton.Checked = true;
					break;
				case SgFrequencyType.WeekDaily:
					mWeekDaysFrequencyRadioButton.Checked = true;
					break;
				case SgFrequencyType.NDaily:
					// Checking this button fires the CheckedChanged handler, which enables the N
					// field before its value is set.
					mEveryNDaysFrequencyRadioButton.Checked = true;
					mNDaysNumericUpDown.Value = (decimal)aJobModel.Frequency;
					break;
			}

		}
	}
}
