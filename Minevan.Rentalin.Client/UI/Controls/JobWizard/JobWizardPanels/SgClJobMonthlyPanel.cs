/*
 * Builds the wizard page for a monthly job schedule and reports the user's choices through the
 * job-parameter properties. The user picks a start time and date, then either a day number of the
 * month or an ordinal-plus-weekday pattern, and a set of months shown as twelve checkboxes. Three
 * handlers keep the months consistent: the day handler disables and unchecks months too short for
 * days 29 to 31, the radio handler switches between the two day modes, and the checkbox handler
 * keeps at least one month checked. LoadInfo fills the controls from a saved monthly job, and the
 * getters read them back in the same text formats.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Client.UI.Controls.JobWizard.JobWizardPanels
{
	public class SgClJobMonthlyPanel : DxPanel, ISgClJobParameters
	{
		protected DxLabel mDescriptionLabel;
		protected DxLabel mTimeLabel;
		protected DxDateTimePicker mTimePicker;
		protected DxLabel mDateLabel;
		protected DxDateTimePicker mDatePicker;
		protected DxRadioButton mDayRadioButton;
		protected DxNumericUpDown mDayNumericUpDown;
		protected DxRadioButton mCardinalDayRadioButton;
		protected DxComboBox mCardinalComboBox;
		protected DxComboBox mWeekdayComboBox;
		protected DxLabel mMonthsLabel;
		/// <summary>
		/// Index 0 is January through index 11 December. The checkbox Text is also the value
		/// written to Months and matched by LoadInfo, so the labels double as stored data.
		/// </summary>
		protected DxCheckBox[] mMonthsCheckBoxes;
		protected DxLabel mFrequencyLabel;
		protected DxPanel mFrequencyPanel;
        protected DxRadioButton mEveryDayFrequencyRadioButton;
        protected DxRadioButton mWeekDaysFrequencyRadioButton;
        protected DxRadioButton mEveryNDaysFrequencyRadioButton;
		protected DxNumericUpDown mNDaysNumericUpDown;
		protected DxPanel mMonthsPanel;
        /// <summary>
        /// Chosen layout variant; only the months panel offset depends on it.
        /// </summary>
        private DxPanelType mPanelType = DxPanelType.Primary;

        public SgClJobMonthlyPanel(SgClJobWizardControl aControl, DxForm aContainerForm) : base(aContainerForm)
		{
			this.InitControl();
		}

		private void InitControl()
		{
			this.mDescriptionLabel = new DxLabel(this.mContainerForm);
			this.mDescriptionLabel.Text = "Seleccione la hora y día en la cual el trabajo comenzará:";
			this.mDescriptionLabel.Left = 8;
			this.mDescriptionLabel.Top = 18;
			this.mDescriptionLabel.Width = 300;
			this.Controls.Add( this.mDescriptionLabel );

			this.mTimeLabel = new DxLabel(this.mContainerForm);
			this.mTimeLabel.Text = "Tiempo inicial:";
			this.mTimeLabel.Left = 8;
			this.mTimeLabel.Top = this.mDescriptionLabel.Top + this.mDescriptionLabel.Height + 5;
			this.mTimeLabel.Width = 110;
			this.Controls.Add( this.mTimeLabel );

			this.mTimePicker = new DxDateTimePicker(this.mContainerForm);
			this.mTimePicker.Format = DateTimePickerFormat.Time;
			this.mTimePicker.ShowUpDown = true;
			this.mTimePicker.Top = this.mTimeLabel.Top + this.mTimeLabel.Height + 1;
			this.mTimePicker.Left = this.mTimeLabel.Left + 25;
			this.mTimePicker.Width = 100;
			this.Controls.Add( this.mTimePicker );

			this.mDateLabel = new DxLabel(this.mContainerForm);
			this.mDateLabel.Text = "Fecha inicial:";
			this.mDateLabel.Top = this.mTimeLabel.Top;
			this.mDateLabel.Left = 218;
			this.mDateLabel.Width = 110;
			this.Controls.Add( this.mDateLabel );

			this.mDatePicker = new DxDateTimePicker(this.mContainerForm);
			this.mDatePicker.Format = DateTimePickerFormat.Short;
			this.mDatePicker.Top = this.mDateLabel.Top + this.mDateLabel.Height + 1;
			this.mDatePicker.Left = this.mDateLabel.Left + 25;
			this.mDatePicker.Width = 100;
			this.Controls.Add( this.mDatePicker );

			this.mDayRadioButton = new DxRadioButton(this.mContainerForm);
			this.mDayRadioButton.Top = this.mTimePicker.Top + this.mTimePicker.Height + 5;
			this.mDayRadioButton.Left = 8;
			this.mDayRadioButton.Width = 45;
			this.mDayRadioButton.Text = "Día";
			// Day mode is the default, so the ordinal and weekday combos below start disabled to
			// match.
			this.mDayRadioButton.Checked = true;
			this.mDayRadioButton.CheckedChanged += new EventHandler( mDayRadioButton_CheckedChanged );
			this.Controls.Add( this.mDayRadioButton );

			this.mDayNumericUpDown = new DxNumericUpDown(this.mContainerForm);
			// ReadOnly blocks typing, so the value moves only by the spin arrows within 1 to 31,
			// or when LoadInfo sets it.
			this.mDayNumericUpDown.ReadOnly = true;
			this.mDayNumericUpDown.Minimum = 1;
			this.mDayNumericUpDown.Maximum = 31;
			this.mDayNumericUpDown.Top = this.mDayRadioButton.Top ;
			this.mDayNumericUpDown.Left = this.mDayRadioButton.Left + this.mDayRadioButton.Width + 10;
			this.mDayNumericUpDown.Width = 45;
			this.Controls.Add( this.mDayNumericUpDown );

			this.mCardinalDayRadioButton = new DxRadioButton(this.mContainerForm);
			this.mCardinalDayRadioButton.Top = this.mDayRadioButton.Top + this.mDayRadioButton.Height + 5;
			this.mCardinalDayRadioButton.Left = 8;
			this.mCardinalDayRadioButton.Width = 45;
			this.mCardinalDayRadioButton.Text = "El";
			this.Controls.Add( this.mCardinalDayRadioButton );

			this.mCardinalComboBox = new DxComboBox(this.ContainerForm);
			this.mCardinalComboBox.Top = this.mCardinalDayRadioButton.Top;
			this.mCardinalComboBox.Left = this.mCardinalDayRadioButton.Left + this.mCardinalDayRadioButton.Width + 10;
			this.mCardinalComboBox.Width = 75;
			// Position in this list is stored: MonthlyDay writes SelectedIndex+1 and LoadInfo
			// subtracts one, so reordering these items changes the meaning of saved jobs.
			this.mCardinalComboBox.Items.Add( "Primer" );
			this.mCardinalComboBox.Items.Add( "Segundo" );
			this.mCardinalComboBox.Items.Add( "Tercer" );
			this.mCardinalComboBox.Items.Add( "Último" );
			this.mCardinalComboBox.SelectedIndex = 0;
			this.mCardinalComboBox.Enabled = false;
			this.Controls.Add( this.mCardinalComboBox );

			this.mWeekdayComboBox = new DxComboBox(this.ContainerForm);
			this.mWeekdayComboBox.Top = this.mCardinalDayRadioButton.Top;
			this.mWeekdayComboBox.Left = this.mCardinalComboBox.Left + this.mCardinalComboBox.Width + 10;
			this.mWeekdayComboBox.Width = 75;
			// The weekday's display text, not its index, is stored after the dash in MonthlyDay
			// and restored through SelectedItem.
			this.mWeekdayComboBox.Items.Add( "Domingo" );
			this.mWeekdayComboBox.Items.Add( "Lunes" );
			this.mWeekdayComboBox.Items.Add( "Martes" );
			this.mWeekdayComboBox.Items.Add( "Miércoles" );
			this.mWeekdayComboBox.Items.Add( "Jueves" );
			this.mWeekdayComboBox.Items.Add( "Viernes" );
			this.mWeekdayComboBox.Items.Add( "Sábado" );
			this.mWeekdayComboBox.SelectedIndex = 0;
			this.mWeekdayComboBox.Enabled = false;
			this.Controls.Add( this.mWeekdayComboBox );

			this.mMonthsLabel = new DxLabel(this.mContainerForm);
			this.mMonthsLabel.Text = "En los meses:";
			this.mMonthsLabel.Top = this.mCardinalDayRadioButton.Top + this.mCardinalDayRadioButton.Height + 10;
			this.mMonthsLabel.Left = 8;
			this.mMonthsLabel.Width = 100;
			this.Controls.Add( this.mMonthsLabel );

			// Holding the months in their own panel lets PanelType move the whole grid by changing
			// one Left value.
			this.mMonthsPanel = new DxPanel( this.mContainerForm );
			this.mMonthsPanel.Top = this.mMonthsLabel.Top;
			this.mMonthsPanel.Left = 128;
			this.mMonthsPanel.Height = 300;
			this.mMonthsPanel.Width = 300;

			// Laid out as three columns of four: indices 0–3 at Left 0, 4–7 at Left 100 (0 + 95 +
			// 5), and 8–11 at Left 200. Each row's Top is the previous box's Top plus its Height
			// plus 1.
			this.mMonthsCheckBoxes = new DxCheckBox[12];
			this.mMonthsCheckBoxes[0] = new DxCheckBox( this.mContainerForm );
			this.mMonthsCheckBoxes[0].Text = "Enero";
			this.mMonthsCheckBoxes[0].Top = 0;
			this.mMonthsCheckBoxes[0].Left = 0;
			this.mMonthsCheckBoxes[0].Width = 95;
			// Only January starts checked, which satisfies the at-least-one-month rule kept by
			// SgClJobMonthlyPanel_CheckedChanged.
			this.mMonthsCheckBoxes[0].Checked = true;
			this.mMonthsCheckBoxes[0].CheckedChanged += new EventHandler( this.SgClJobMonthlyPanel_CheckedChanged );
			this.mMonthsPanel.Controls.Add( this.mMonthsCheckBoxes[0] );

			this.mMonthsCheckBoxes[1] = new DxCheckBox( this.mContainerForm );
			this.mMonthsCheckBoxes[1].Text = "Febrero";
			this.mMonthsCheckBoxes[1].Top = this.mMonthsCheckBoxes[0].Top + this.mMonthsCheckBoxes[0].Height + 1;
			this.mMonthsCheckBoxes[1].Left = 0;
			this.mMonthsCheckBoxes[1].Width = 95;
			this.mMonthsCheckBoxes[1].CheckedChanged += new EventHandler( this.SgClJobMonthlyPanel_CheckedChanged );
			this.mMonthsPanel.Controls.Add( this.mMonthsCheckBoxes[1] );

			this.mMonthsCheckBoxes[2] = new DxCheckBox( this.mContainerForm );
			this.mMonthsCheckBoxes[2].Text = "Marzo";
			this.mMonthsCheckBoxes[2].Top = this.mMonthsCheckBoxes[1].Top + this.mMonthsCheckBoxes[1].Height + 1;
			this.mMonthsCheckBoxes[2].Left = 0;
			this.mMonthsCheckBoxes[2].Width = 95;
			this.mMonthsCheckBoxes[2].CheckedChanged += new EventHandler( this.SgClJobMonthlyPanel_CheckedChanged );
			this.mMonthsPanel.Controls.Add( this.mMonthsCheckBoxes[2] );

			this.mMonthsCheckBoxes[3] = new DxCheckBox( this.mContainerForm );
			this.mMonthsCheckBoxes[3].Text = "Abril";
			this.mMonthsCheckBoxes[3].Top = this.mMonthsCheckBoxes[2].Top + this.mMonthsCheckBoxes[2].Height + 1;
			this.mMonthsCheckBoxes[3].Left = 0;
			this.mMonthsCheckBoxes[3].Width = 95;
			this.mMonthsCheckBoxes[3].CheckedChanged += new EventHandler( this.SgClJobMonthlyPanel_CheckedChanged );
			this.mMonthsPanel.Controls.Add( this.mMonthsCheckBoxes[3] );

			this.mMonthsCheckBoxes[4] = new DxCheckBox( this.mContainerForm );
			this.mMonthsCheckBoxes[4].Text = "Mayo";
			this.mMonthsCheckBoxes[4].Top = this.mMonthsCheckBoxes[0].Top;
			this.mMonthsCheckBoxes[4].Left = this.mMonthsCheckBoxes[0].Left + this.mMonthsCheckBoxes[0].Width + 5;
			this.mMonthsCheckBoxes[4].Width = 95;
			this.mMonthsCheckBoxes[4].CheckedChanged += new EventHandler( this.SgClJobMonthlyPanel_CheckedChanged );
			this.mMonthsPanel.Controls.Add( this.mMonthsCheckBoxes[4] );

			this.mMonthsCheckBoxes[5] = new DxCheckBox( this.mContainerForm );
			this.mMonthsCheckBoxes[5].Text = "Junio";
			this.mMonthsCheckBoxes[5].Top = this.mMonthsCheckBoxes[1].Top;
			this.mMonthsCheckBoxes[5].Left = this.mMonthsCheckBoxes[4].Left;
			this.mMonthsCheckBoxes[5].Width = 95 ;
			this.mMonthsCheckBoxes[5].CheckedChanged += new EventHandler( this.SgClJobMonthlyPanel_CheckedChanged );
			this.mMonthsPanel.Controls.Add( this.mMonthsCheckBoxes[5] );

			this.mMonthsCheckBoxes[6] = new DxCheckBox( this.mContainerForm );
			this.mMonthsCheckBoxes[6].Text = "Julio";
			this.mMonthsCheckBoxes[6].Top = this.mMonthsCheckBoxes[2].Top;
			this.mMonthsCheckBoxes[6].Left = this.mMonthsCheckBoxes[4].Left;
			this.mMonthsCheckBoxes[6].Width = 95;
			this.mMonthsCheckBoxes[6].CheckedChanged += new EventHandler( this.SgClJobMonthlyPanel_CheckedChanged );
			this.mMonthsPanel.Controls.Add( this.mMonthsCheckBoxes[6] );

			this.mMonthsCheckBoxes[7] = new DxCheckBox( this.mContainerForm );
			this.mMonthsCheckBoxes[7].Text = "Agosto";
			this.mMonthsCheckBoxes[7].Top = this.mMonthsCheckBoxes[3].Top;
			this.mMonthsCheckBoxes[7].Left = this.mMonthsCheckBoxes[4].Left;
			this.mMonthsCheckBoxes[7].Width = 95;
			this.mMonthsCheckBoxes[7].CheckedChanged += new EventHandler( this.SgClJobMonthlyPanel_CheckedChanged );
			this.mMonthsPanel.Controls.Add( this.mMonthsCheckBoxes[7] );

			this.mMonthsCheckBoxes[8] = new DxCheckBox( this.mContainerForm );
			this.mMonthsCheckBoxes[8].Text = "Septiembre";
			this.mMonthsCheckBoxes[8].Top = this.mMonthsCheckBoxes[0].Top;
			this.mMonthsCheckBoxes[8].Left = this.mMonthsCheckBoxes[4].Left + this.mMonthsCheckBoxes[4].Width + 5;
			this.mMonthsCheckBoxes[8].Width = 95;
			this.mMonthsCheckBoxes[8].CheckedChanged += new EventHandler( this.SgClJobMonthlyPanel_CheckedChanged );
			this.mMonthsPanel.Controls.Add( this.mMonthsCheckBoxes[8] );

			this.mMonthsCheckBoxes[9] = new DxCheckBox( this.mContainerForm );
			this.mMonthsCheckBoxes[9].Text = "Octubre";
			this.mMonthsCheckBoxes[9].Top = this.mMonthsCheckBoxes[1].Top;
			this.mMonthsCheckBoxes[9].Left = this.mMonthsCheckBoxes[8].Left;
			this.mMonthsCheckBoxes[9].Width = 95;
			this.mMonthsCheckBoxes[9].CheckedChanged += new EventHandler( this.SgClJobMonthlyPanel_CheckedChanged );
			this.mMonthsPanel.Controls.Add( this.mMonthsCheckBoxes[9] );

			this.mMonthsCheckBoxes[10] = new DxCheckBox( this.mContainerForm );
			this.mMonthsCheckBoxes[10].Text = "Noviembre";
			this.mMonthsCheckBoxes[10].Top = this.mMonthsCheckBoxes[2].Top;
			this.mMonthsCheckBoxes[10].Left = this.mMonthsCheckBoxes[8].Left;
			this.mMonthsCheckBoxes[10].Width = 95;
			this.mMonthsCheckBoxes[10].CheckedChanged += new EventHandler( this.SgClJobMonthlyPanel_CheckedChanged );
			this.mMonthsPanel.Controls.Add( this.mMonthsCheckBoxes[10] );

			this.mMonthsCheckBoxes[11] = new DxCheckBox( this.mContainerForm );
			this.mMonthsCheckBoxes[11].Text = "Diciembre";
			this.mMonthsCheckBoxes[11].Top = this.mMonthsCheckBoxes[3].Top;
			this.mMonthsCheckBoxes[11].Left = this.mMonthsCheckBoxes[8].Left;
			this.mMonthsCheckBoxes[11].Width = 95;
			this.mMonthsCheckBoxes[11].CheckedChanged += new EventHandler( this.SgClJobMonthlyPanel_CheckedChanged );
			this.mMonthsPanel.Controls.Add( this.mMonthsCheckBoxes[11] );

			this.Controls.Add( this.mMonthsPanel );

			// Subscribed only after the month array is filled, because the handler reads and
			// changes those checkboxes.
			this.mDayNumericUpDown.ValueChanged += new EventHandler( this.SgClJobMonthlyPanel_mDayNumericChanged );

			this.Width = 450;
			this.Height = 400;
		}

		#region ISgClJobPanel Members

		public int StartTime
		{
			get
			{
				// Converted by SgDateTimeTools into the integer time form used by the job model;
				// LoadInfo turns it back with ToDateTime.
				return SgDateTimeTools.ToIntTime( this.mTimePicker.Value );
			}
		}

		public int StartDate
		{
			get
			{
				return SgDateTimeTools.ToIntDate( this.mDatePicker.Value );
			}
		}

		public SgScheduleType ScheduleType
		{
			get
			{
				return SgScheduleType.Monthly;
			}
		}

		/// <summary>
		/// Fixed values: this panel offers no frequency choice, so it reports a single run with
		/// frequency 1.
		/// </summary>
		public SgFrequencyType FrequencyType
		{
			get
			{
				return SgFrequencyType.Once;
			}
		}

		public int Frequency
		{
			get
			{
				return 1;
			}
		}

		public ArrayList Days
		{
			get
			{
				// Returns no weekday list; for this schedule the weekday choice travels inside
				// MonthlyDay instead.
				return null;
			}
		}

		public ArrayList Months
		{
			get
			{
				// Collects the labels of checked boxes in calendar order. For example, January and
				// March checked gives {"Enero","Marzo"}; an empty result becomes null rather than
				// an empty list.
				ArrayList lMonths = new ArrayList();
				for( int i=0; i<12; i++)
				{
					if ( this.mMonthsCheckBoxes[i].Checked )
						lMonths.Add( this.mMonthsCheckBoxes[i].Text );
				}
				if ( lMonths.Count == 0 )
					return null;
				return lMonths;
			}
		}

		public string MonthlyDay
		{
			get
			{
				// Day mode returns the bare number, e.g. "15".
				if ( this.mDayRadioButton.Checked )
				{
					decimal dayNumber = this.mDayNumericUpDown.Value;
					return dayNumber.ToString();
				}
				// Ordinal mode returns the one-based ordinal and the weekday text joined by a
				// dash. For example, "Último" with "Viernes" gives "4-Viernes"; LoadInfo
				// recognises this form by the dash.
				return "" + (this.mCardinalComboBox.SelectedIndex+1) + "-" + this.mWeekdayComboBox.SelectedItem.ToString();
			}
		}
		#endregion

		#region private methods

		/// <summary>
		/// Limits the months to those that contain the chosen day. It runs on every change of the
		/// day value and whenever day mode is selected again.
		/// </summary>
		protected void SgClJobMonthlyPanel_mDayNumericChanged(object sender, EventArgs e)
		{
			int day = (int)mDayNumericUpDown.Value;
			switch( day )
			{
				case 29:
				case 30:

					// Days 29 and 30 exclude only February.
					bool februaryChecked = this.mMonthsCheckBoxes[1].Checked;
					bool hasOneChecked = false;
					int[] februaryOptional = new int[] { 0, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
					if ( februaryChecked )
					{
						foreach ( int index in februaryOptional )
						{
							if ( this.mMonthsCheckBoxes[index].Checked == true )
							{
								hasOneChecked = true;
								break;
							}
						}
					}

					// If February is the only checked month, January is checked before February is
					// unchecked. Without this, the uncheck would leave no month checked, and
					// SgClJobMonthlyPanel_CheckedChanged would check the now disabled February
					// again.
					if ( februaryChecked && !hasOneChecked )
					{
						this.mMonthsCheckBoxes[0].Checked = true;
					}

					this.mMonthsCheckBoxes[1].Enabled = false;
					if ( this.mMonthsCheckBoxes[1].Checked )
						this.mMonthsCheckBoxes[1].Checked = false;

					// Re-enables months that an earlier day-31 pass disabled, e.g. when stepping
					// from 31 down to 30.
					foreach ( int index in februaryOptional )
					{
						if ( !this.mMonthsCheckBoxes[index].Enabled )
							this.mMonthsCheckBoxes[index].Enabled = true;
					}

					break;

				case 31:
					// Indices 1, 3, 5, 8 and 10 are February, April, June, September and November,
					// the months with fewer than 31 days; the second array holds the other seven.
					int[] countedDaysMonths = new int[] { 1, 3, 5, 8, 10 };
					int[] countedDaysMonths2 = new int[] { 0, 2, 4, 6, 7, 9, 11 };
					bool countedDaysMonthsChecked = false;
					bool countedDaysMonthsChecked2 = false;

					foreach ( int index in countedDaysMonths )
					{
						if ( this.mMonthsCheckBoxes[index].Checked && !countedDaysMonthsChecked )
						{
							countedDaysMonthsChecked = true;
							break;
						}
					}

					foreach ( int index in countedDaysMonths2 )
					{
						if ( this.mMonthsCheckBoxes[index].Checked )
						{
							countedDaysMonthsChecked2 = true;
							break;
						}
					}

					// Same guard as for days 29–30. For example, with only April checked, stepping
					// from 30 to 31 checks January first; April is then unchecked and disabled,
					// leaving Months as {"Enero"}.
					if ( countedDaysMonthsChecked && !countedDaysMonthsChecked2 )
					{
						this.mMonthsCheckBoxes[0].Checked = true;
					}

					foreach ( int index in countedDaysMonths )
					{
						this.mMonthsCheckBoxes[index].Enabled = false;
						if ( this.mMonthsCheckBoxes[index].Checked )
							this.mMonthsCheckBoxes[index].Checked = false;
					}

					break;

				// Days 1 to 28 fit every month, so all month boxes are enabled again. Checked
				// states are left as they are, so months unchecked earlier stay unchecked.
				default:
					foreach ( DxCheckBox monthCheckBox in this.mMonthsCheckBoxes )
					{
						if ( !monthCheckBox.Enabled )
							monthCheckBox.Enabled = true;
					}

					break;
			}
		}

		/// <summary>
		/// Wired only to the day radio button. Selecting the ordinal radio unchecks it, which
		/// raises this handler with Checked false.
		/// </summary>
		protected void mDayRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if ( (sender as DxRadioButton).Checked )
			{
				this.mDayNumericUpDown.Enabled = true;
				this.mCardinalComboBox.Enabled = false;
				this.mWeekdayComboBox.Enabled = false;
				// Re-applies the day-length rules for the current day number, since ordinal mode
				// lifted them.
				this.SgClJobMonthlyPanel_mDayNumericChanged( sender, e );
			}
			else
			{
				this.mDayNumericUpDown.Enabled = false;
				this.mCardinalComboBox.Enabled = true;
				this.mWeekdayComboBox.Enabled = true;
				// An ordinal weekday occurs in every month, so any months disabled for days 29–31
				// are enabled again.
				foreach ( DxCheckBox monthCheckBox in this.mMonthsCheckBoxes )
				{
					if (!monthCheckBox.Enabled)
						monthCheckBox.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Keeps at least one month checked: when an uncheck would leave none, the sender is
		/// checked again. That re-check raises this handler once more, but with Checked true it
		/// does nothing, so it doesn't loop.
		/// </summary>
		protected void SgClJobMonthlyPanel_CheckedChanged(object sender, EventArgs e)
		{
			//si estaba tratando de deseleccionar 
			if ( !(sender as DxCheckBox).Checked )
			{
				//reviso todos
				//si todos están deseleccionados lo selecciono
				bool allUnchecked = true;
				foreach ( DxCheckBox monthCheckBox in this.mMonthsCheckBoxes )
				{
					if ( monthCheckBox.Checked )
					{
						allUnchecked = false;
						break;
					}
				}

				if ( allUnchecked )
				{
					(sender as DxCheckBox).Checked = true;
				}

			}
		}
		#endregion

        public DxPanelType PanelType
        {
            get { return this.mPanelType; }
            set 
            { 
                this.mPanelType = value;
                // Primary places the months grid at Left 128; every other type shifts it to 108.
                if ( value == DxPanelType.Primary )
                {
                    this.mMonthsPanel.Left = 128;
                    return;
                }
                this.mMonthsPanel.Left = 108;
               
            }
        }

        /// <summary>
        /// Fills the controls from a saved job; a job of any other schedule type leaves the panel
        /// untouched.
        /// </summary>
        public void LoadInfo(SgJobModel aJobModel)
        {
            if (aJobModel.ScheduleType != SgScheduleType.Monthly)
            {
                return;
            }


            // The time picker gets today's date combined with the saved start time, and the date
            // picker gets the saved date at time 0.
            this.mTimePicker.Value = SgDateTimeTools.ToDateTime(SgDateTimeTools.ToIntDate(DateTime.Now), aJobModel.StartTime);
            this.mDatePicker.Value = SgDateTimeTools.ToDateTime(aJobModel.StartDate, 0);

            // Listed months are checked before unlisted ones are unchecked. In the reverse order,
            // with only January checked and a job listing March, unchecking January first would
            // find no month checked, and the guard would check it again.
            foreach (DxCheckBox mMonthsCheckBox in this.mMonthsCheckBoxes)
            {
                if (aJobModel.Months.Contains(mMonthsCheckBox.Text))
                {
                    mMonthsCheckBox.Checked = true;
                }
            }
			foreach (DxCheckBox mMonthsCheckBox in this.mMonthsCheckBoxes)
			{
				if (!aJobModel.Months.Contains(mMonthsCheckBox.Text))
				{
					mMonthsCheckBox.Checked = false;
				}
			}


            // A dash marks the ordinal-weekday form produced by MonthlyDay. For example, "2-Lunes"
            // selects "Segundo" (index 1) and "Lunes".
            if (aJobModel.MonthlyDay.IndexOf('-') >= 0)
            {
                // Checking the ordinal radio unchecks the day radio, whose handler enables the
                // combos and re-enables all months.
                this.mCardinalDayRadioButton.Checked = true;
                String[] s = aJobModel.MonthlyDay.Split('-');
                this.mCardinalComboBox.SelectedIndex = int.Parse(s[0]) - 1;
                this.mWeekdayComboBox.SelectedItem = s[1];

            }
            else
            {
                // Checking the day radio enables the spinner. Setting a changed value then raises
                // ValueChanged, so days 29–31 apply their month rules on top of the months just
                // loaded; for example, 30 unchecks and disables February.
                this.mDayRadioButton.Checked = true;
                this.mDayNumericUpDown.Value = int.Parse(aJobModel.MonthlyDay);
            }
        }

	}
}
