using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.JobWizard.JobWizardPanels
{
    /// <summary>
    /// Panel para captura detalles de ejecución del job: semanal.
    /// </summary>
    public class SgClJobWeeklyPanel : DxPanel, ISgClJobParameters
    {
        #region Constructor

        /// <summary>
        /// Crea el panel, insertandolo en el control y en la forma referente.
        /// </summary>
        /// <param name="aControl">El control a cual pertenece.</param>
        /// <param name="aContainerForm">La forma en la cual fue creado.</param>
        public SgClJobWeeklyPanel(SgClJobWizardControl aControl, DxForm aContainerForm)
            : base(aContainerForm)
        {
            InitControl();
        }

        #endregion Constructor

        #region Inicialización

        /// <summary>
        /// Iniciar los componentes
        /// </summary>
        private void InitControl()
        {
            // Etiqueta
            mDescriptionLabel = new DxLabel(mContainerForm);
            mDescriptionLabel.Text = "Seleccione la hora y día en la cual el trabajo comenzará:";
            mDescriptionLabel.Left = 8;
            mDescriptionLabel.Top = 18;
            mDescriptionLabel.Width = 300;
            this.Controls.Add(mDescriptionLabel);

            // Etiqueta de tiempo
            mTimeLabel = new DxLabel(mContainerForm);
            mTimeLabel.Text = "Tiempo inicial:";
            mTimeLabel.Left = 8;
            // Rows are stacked from the bottom of the control above, so changing one height shifts
            // every row below it.
            mTimeLabel.Top = mDescriptionLabel.Top + mDescriptionLabel.Height + 15;
            mTimeLabel.Width = 110;
            this.Controls.Add(mTimeLabel);

            // Control de tiempo
            mTimePicker = new DxDateTimePicker(mContainerForm);
            // Time format with ShowUpDown shows a spinner instead of a calendar. StartTime reads
            // this picker and StartDate reads mDatePicker, so each picker supplies only half of
            // the start value.
            mTimePicker.Format = DateTimePickerFormat.Time;
            mTimePicker.ShowUpDown = true;
            mTimePicker.Top = mTimeLabel.Top + mTimeLabel.Height + 1;
            mTimePicker.Left = mTimeLabel.Left + 25;
            mTimePicker.Width = 100;
            this.Controls.Add(mTimePicker);

            // Etiqueta de Fecha.
            mDateLabel = new DxLabel(mContainerForm);
            mDateLabel.Text = "Fecha inicial:";
            // The date label opens a second column on the same row as the time label.
            mDateLabel.Top = mTimeLabel.Top;
            mDateLabel.Left = 218;
            mDateLabel.Width = 110;
            this.Controls.Add(mDateLabel);

            // Control de FEcha
            mDatePicker = new DxDateTimePicker(mContainerForm);
            mDatePicker.Format = DateTimePickerFormat.Short;
            mDatePicker.Top = mDateLabel.Top + mDateLabel.Height + 1;
            mDatePicker.Left = mDateLabel.Left + 25;
            mDatePicker.Width = 100;
            this.Controls.Add(mDatePicker);

            // Frecuencia: Weekly
            mWeeksLabel = new DxLabel(mContainerForm);
            mWeeksLabel.Text = "Cada N semanas:";
            mWeeksLabel.Top = mTimePicker.Top + mTimePicker.Height + 10;
            mWeeksLabel.Left = 8;
            mWeeksLabel.Width = 110;
            this.Controls.Add(mWeeksLabel);

            mWeeksNumericUpDown = new DxNumericUpDown(mContainerForm);
            // Frequency is limited to 1 through 52 weeks. If LoadInfo assigns a value outside this
            // range, NumericUpDown throws ArgumentOutOfRangeException.
            mWeeksNumericUpDown.Minimum = 1;
            mWeeksNumericUpDown.Maximum = 52;
            mWeeksNumericUpDown.Top = mWeeksLabel.Top;
            mWeeksNumericUpDown.Left = 128;
            mWeeksNumericUpDown.Width = 75;
            this.Controls.Add(mWeeksNumericUpDown);

            // Frecuencia: Weekly, Días a ejecutar.
            mDaysLabel = new DxLabel(mContainerForm);
            mDaysLabel.Text = "Seleccione los días de la semana:";
            mDaysLabel.Top = mWeeksLabel.Top + mWeeksLabel.Height + 5;
            mDaysLabel.Left = 8;
            mDaysLabel.Width = 110;
            mDaysLabel.Height += 10; // Para ajustar dos lineas.
            this.Controls.Add(mDaysLabel);

            // The boxes run from Sunday (0) to Saturday (6). Each box's Text is the value that
            // Days returns and that LoadInfo matches against. Renaming a caption changes what is
            // stored and stops saved jobs from matching.
            mDaysCheckBoxes = new DxCheckBox[7];

            mDaysCheckBoxes[0] = new DxCheckBox(mContainerForm);
            mDaysCheckBoxes[0].Text = "Domingo";
            mDaysCheckBoxes[0].Top = mDaysLabel.Top;
            mDaysCheckBoxes[0].Left = 128;
            mDaysCheckBoxes[0].Width = 140;
            // Sunday starts checked, so at least one day is selected from the start. It is set
            // before the handler is attached, so CheckedChanged does not run here.
            mDaysCheckBoxes[0].Checked = true;
            mDaysCheckBoxes[0].CheckedChanged += new EventHandler(SgClJobWeeklyPanel_CheckedChanged);
            this.Controls.Add(mDaysCheckBoxes[0]);

            mDaysCheckBoxes[1] = new DxCheckBox(mContainerForm);
            mDaysCheckBoxes[1].Text = "Lunes";
            mDaysCheckBoxes[1].Top = mDaysCheckBoxes[0].Top + mDaysCheckBoxes[0].Height + 5;
            mDaysCheckBoxes[1].Left = 128;
            mDaysCheckBoxes[1].Width = 140;
            mDaysCheckBoxes[1].CheckedChanged += new EventHandler(SgClJobWeeklyPanel_CheckedChanged);
            this.Controls.Add(mDaysCheckBoxes[1]);

            mDaysCheckBoxes[2] = new DxCheckBox(mContainerForm);
            mDaysCheckBoxes[2].Text = "Martes";
            mDaysCheckBoxes[2].Top = mDaysCheckBoxes[1].Top + mDaysCheckBoxes[1].Height + 5;
            mDaysCheckBoxes[2].Left = 128;
            mDaysCheckBoxes[2].Width = 140;
            mDaysCheckBoxes[2].CheckedChanged += new EventHandler(SgClJobWeeklyPanel_CheckedChanged);
            this.Controls.Add(mDaysCheckBoxes[2]);

            mDaysCheckBoxes[3] = new DxCheckBox(mContainerForm);
            mDaysCheckBoxes[3].Text = "Miércoles";
            mDaysCheckBoxes[3].Top = mDaysCheckBoxes[2].Top + mDaysCheckBoxes[2].Height + 5;
            mDaysCheckBoxes[3].Left = 128;
            mDaysCheckBoxes[3].Width = 140;
            mDaysCheckBoxes[3].CheckedChanged += new EventHandler(SgClJobWeeklyPanel_CheckedChanged);
            this.Controls.Add(mDaysCheckBoxes[3]);

            mDaysCheckBoxes[4] = new DxCheckBox(mContainerForm);
            mDaysCheckBoxes[4].Text = "Jueves";
            // Thursday through Saturday form a second column that starts level with Sunday, at
            // Left = 128 + 140 + 5 = 273.
            mDaysCheckBoxes[4].Top = mDaysCheckBoxes[0].Top;
            mDaysCheckBoxes[4].Left = 128 + mDaysCheckBoxes[0].Width + 5;
            mDaysCheckBoxes[4].Width = 140;
            mDaysCheckBoxes[4].CheckedChanged += new EventHandler(SgClJobWeeklyPanel_CheckedChanged);
            this.Controls.Add(mDaysCheckBoxes[4]);

            mDaysCheckBoxes[5] = new DxCheckBox(mContainerForm);
            mDaysCheckBoxes[5].Text = "Viernes";
            mDaysCheckBoxes[5].Top = mDaysCheckBoxes[4].Top + mDaysCheckBoxes[4].Height + 5;
            mDaysCheckBoxes[5].Left = 128 + mDaysCheckBoxes[0].Width + 5;
            mDaysCheckBoxes[5].Width = 140;
            mDaysCheckBoxes[5].CheckedChanged += new EventHandler(SgClJobWeeklyPanel_CheckedChanged);
            this.Controls.Add(mDaysCheckBoxes[5]);

            mDaysCheckBoxes[6] = new DxCheckBox(mContainerForm);
            mDaysCheckBoxes[6].Text = "Sábado";
            mDaysCheckBoxes[6].Top = mDaysCheckBoxes[5].Top + mDaysCheckBoxes[5].Height + 5;
            mDaysCheckBoxes[6].Left = 128 + mDaysCheckBoxes[0].Width + 5;
            mDaysCheckBoxes[6].Width = 140;
            mDaysCheckBoxes[6].CheckedChanged += new EventHandler(SgClJobWeeklyPanel_CheckedChanged);
            this.Controls.Add(mDaysCheckBoxes[6]);
            
            // Propiedades por defecto
            this.Width = 450;
            this.Height = 400;
        }

        #endregion Inicialización

        #region Propiedades

        /// <summary>
        /// Regresa el valor de el tiempo en formtao entero por las configuraciones del panel.
        /// </summary>
        public int StartTime
        {
            get
            {
                return SgDateTimeTools.ToIntTime(mTimePicker.Value);
            }
        }

        /// <summary>
        /// Regresa el valor de la fecha en formato entero por las configuraciones del panel.
        /// </summary>
        public int StartDate
        {
            get
            {
                return SgDateTimeTools.ToIntDate(mDatePicker.Value);
            }
        }

        /// <summary>
        /// Regresa el tipo de calendarización referente al panel.
        /// </summary>
        public SgScheduleType ScheduleType
        {
            // Both types are fixed to Weekly, and LoadInfo only loads jobs whose ScheduleType is
            // Weekly.
            get { return SgScheduleType.Weekly; }
        }

        /// <summary>
        /// Regresa el tipo de frecuencia referente al panel.
        /// </summary>
        public SgFrequencyType FrequencyType
        {
            get { return SgFrequencyType.Weekly; }

        }

        /// <summary>
        /// Regresa la frecuencia del trabajo (D | W | M).
        /// </summary>
        public int Frequency
        {
            // The decimal is cast to int, and the control's range keeps the result between 1 and
            // 52.
            get { return (int)mWeeksNumericUpDown.Value; }
        }

        /// <summary>
        /// Regresa los días del trabajo (0 | 1 | 2 | 3.....).
        /// </summary>
        public ArrayList Days
        {
            get
            {
                ArrayList items = new ArrayList();

                // Collects the captions of the checked days in Sunday-to-Saturday order. For
                // example, Monday and Friday checked gives {"Lunes", "Viernes"}.
                for (int i = 0; i < 7; i++)
                {
                    if (mDaysCheckBoxes[i].Checked)
                    {
                        items.Add(mDaysCheckBoxes[i].Text);
                    }
                }

                // When no day is checked this returns null rather than an empty list. The
                // CheckedChanged handler keeps the UI from reaching that state.
                if (items.Count == 0)
                    return null;

                return items;
            }
        }

        /// <summary>
        /// Regresa los meses del trabajo (0 | 1 | 2 | 3.....).
        /// </summary>
        public ArrayList Months
        {
            // Weekly jobs have no months, so this is always null.
            get { return null; }
        }

        /// <summary>
        /// Regresa el día del mes.
        /// </summary>
        public string MonthlyDay
        {
            get { return ""; }
        }

        /// <summary>
        /// Provoca que no pueda deschequear todas las casillas días una vez.
        /// </summary>
        /// <param name="sender">El dueño del evento.</param>
        /// <param name="e">Los argumentos del evento.</param>
        protected void SgClJobWeeklyPanel_CheckedChanged(object sender, EventArgs e)
        {
            // Only an uncheck can empty the selection. If the sender was the last checked box, it
            // is checked again. That raises CheckedChanged once more, but with Checked true the
            // handler does nothing, so it does not loop.
            if (!((DxCheckBox)sender).Checked)
            {
                bool everythingUnchecked = true;

                foreach (DxCheckBox tmpBox in mDaysCheckBoxes)
                {
                    if (tmpBox.Checked)
                    {
                        everythingUnchecked = false;
                        break;
                    }
                }

                if (everythingUnchecked)
                {
                    ((DxCheckBox)sender).Checked = true;
                }
            }
        }


        /// <summary>
        /// Obtiene o establece el valor que determina si el panel es de inserción o edición
        /// </summary>
        public DxPanelType PanelType
        {
            get { return mPanelType; }
            set { mPanelType = value; }
        }

        #endregion Propiedades

        #region Métodos Públicos

        /// <summary>
        /// Carga la información del trabajo en la forma.
        /// </summary>
        /// <param name="aJobModel">El modelo que se carga.</param>
        public void LoadInfo(SgJobModel aJobModel)
        {
            // Jobs of any other schedule type are ignored, and the panel keeps its current values.
            if (aJobModel.ScheduleType != SgScheduleType.Weekly)
                return;

            // Cargar parámetros.
            mTimePicker.Value = SgDateTimeTools.ToDateTime(SgDateTimeTools.ToIntDate(DateTime.Now), aJobModel.StartTime);
            // The date is loaded with time 0.
            mDatePicker.Value = SgDateTimeTools.ToDateTime(aJobModel.StartDate, 0);

            mWeeksNumericUpDown.Value = aJobModel.Frequency;

            // The stored days are checked before the others are unchecked. If unchecking ran
            // first, it could clear the default Sunday while it is the only checked box, and the
            // handler would check it again even when the job excludes Sunday. aJobModel.Days must
            // not be null, because Contains is called on it for every box.
            foreach (DxCheckBox cboxTmp in mDaysCheckBoxes)
            {
                if (aJobModel.Days.Contains(cboxTmp.Text))
                    cboxTmp.Checked = true;
            }

            foreach (DxCheckBox cboxTmp in mDaysCheckBoxes)
            {
                if (!aJobModel.Days.Contains(cboxTmp.Text))
                    cboxTmp.Checked = false;
            }

        }

        #endregion Métodos Públicos

        #region Variables Locales

        /// <summary>
        /// Etiqueta de la descripción
        /// </summary>
        protected DxLabel mDescriptionLabel;

        /// <summary>
        /// Etiqueta del tiempo de inicio.
        /// </summary>
        protected DxLabel mTimeLabel;

        /// <summary>
        /// Control de tiempo para el inicio.
        /// </summary>
        protected DxDateTimePicker mTimePicker;

        /// <summary>
        /// Etiqueta de la fecha de inicio.
        /// </summary>
        protected DxLabel mDateLabel;

        /// <summary>
        /// Control de fecha para el inicio.
        /// </summary>
        protected DxDateTimePicker mDatePicker;

        /// <summary>
        /// Etiqueta de las Semanas.
        /// </summary>
        protected DxLabel mWeeksLabel;

        /// <summary>
        /// Control en base cada cuantos semanas se ejecuta.
        /// </summary>
        protected DxNumericUpDown mWeeksNumericUpDown;

        /// <summary>
        /// Etiqueta de los días de la semana.
        /// </summary>
        protected DxLabel mDaysLabel;

        /// <summary>
        /// Controles de días.
        /// </summary>
        protected DxCheckBox[] mDaysCheckBoxes;

        /// <summary>
        /// Identifica el tipo de panel ante los formularios y el wizard:
        /// Insert = Añade un trabajo.
        /// Edit = Edita un trabajo.
        /// </summary>
        private DxPanelType mPanelType = DxPanelType.Insert;

        #endregion Variables Locales
    }
}
