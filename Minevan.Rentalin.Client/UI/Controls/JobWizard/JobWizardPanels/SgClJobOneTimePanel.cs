using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.JobWizard.JobWizardPanels
{
    /// <summary>
    /// Panel para captura detalles de ejecución del job: una vez.
    /// </summary>
    public class SgClJobOneTimePanel : DxPanel, ISgClJobParameters
    {
        #region Constructor

        /// <summary>
        /// Crea el panel, insertandolo en el control y en la forma referente.
        /// </summary>
        /// <param name="aControl">El control a cual pertenece.</param>
        /// <param name="aContainerForm">La forma en la cual fue creado.</param>
        public SgClJobOneTimePanel(SgClJobWizardControl aControl, DxForm aContainerForm)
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
            mDescriptionLabel.Text = "Seleccione la hora y fecha en la cual el trabajo comenzará:";
            mDescriptionLabel.Left = 8;
            mDescriptionLabel.Top = 18;
            mDescriptionLabel.Width = 300;
            this.Controls.Add(mDescriptionLabel);

            // Etiqueta de tiempo
            mTimeLabel = new DxLabel(mContainerForm);
            mTimeLabel.Text = "Tiempo inicial:";
            mTimeLabel.Left = 8;
            // Stacked 15 px below the description. For example, if the description height is 23,
            // this gives 18 + 23 + 15 = 56.
            mTimeLabel.Top = mDescriptionLabel.Top + mDescriptionLabel.Height + 15;
            mTimeLabel.Width = 110;
            this.Controls.Add(mTimeLabel);

            // Control de tiempo
            mTimePicker = new DxDateTimePicker(mContainerForm);
            mTimePicker.Format = DateTimePickerFormat.Time;
            // Up/down arrows instead of a drop-down calendar, which fits a time-only picker.
            mTimePicker.ShowUpDown = true;
            mTimePicker.Top = mTimeLabel.Top + mTimeLabel.Height + 1;
            // Each picker sits 1 px below its label and is indented 25 px from it.
            mTimePicker.Left = mTimeLabel.Left + 25;
            mTimePicker.Width = 100;
            this.Controls.Add(mTimePicker);

            // Etiqueta de Fecha.
            mDateLabel = new DxLabel(mContainerForm);
            mDateLabel.Text = "Fecha inicial:";
            // Shares the time label's Top, so the date column lines up beside the time column at
            // Left 218.
            mDateLabel.Top = mTimeLabel.Top;
            mDateLabel.Left = 218;
            mDateLabel.Width = 110;
            this.Controls.Add(mDateLabel);

            // Control de FEcha
            mDatePicker = new DxDateTimePicker(mContainerForm);
            // Short format shows only the date, so the user cannot change the time part of this
            // picker.
            mDatePicker.Format = DateTimePickerFormat.Short;
            mDatePicker.Top = mDateLabel.Top + mDateLabel.Height + 1;
            mDatePicker.Left = mDateLabel.Left + 25;
            mDatePicker.Width = 100;
            this.Controls.Add(mDatePicker);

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
                // The one-time start is split between the two pickers. Only mTimePicker feeds
                // StartTime, and only mDatePicker feeds StartDate.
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
            get { return SgScheduleType.OneTime; }
        }

        /// <summary>
        /// Regresa el tipo de frecuencia referente al panel.
        /// </summary>
        public SgFrequencyType FrequencyType
        {
            get { return SgFrequencyType.None; }
        }

        /// <summary>
        /// Regresa la frecuencia del trabajo (D | W | M).
        /// </summary>
        public int Frequency
        {
            get { return 0; }
        }

        /// <summary>
        /// Regresa los días del trabajo (0 | 1 | 2 | 3.....).
        /// </summary>
        public ArrayList Days
        {
            get { return null; }
        }

        /// <summary>
        /// Regresa los meses del trabajo (0 | 1 | 2 | 3.....).
        /// </summary>
        public ArrayList Months
        {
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
            // For any other schedule type the pickers are left unchanged. A null model throws
            // here, at the first member access.
            if (aJobModel.ScheduleType != SgScheduleType.OneTime)
                return;

            // Only the stored time matters here. Today's date is used just to build a complete
            // DateTime for the picker, because the date is taken from mDatePicker instead.
            mTimePicker.Value = SgDateTimeTools.ToDateTime(SgDateTimeTools.ToIntDate(DateTime.Now), aJobModel.StartTime);
            // Only the stored date matters here. The time is set to 0 because StartTime is read
            // from mTimePicker, not from this picker.
            mDatePicker.Value = SgDateTimeTools.ToDateTime(aJobModel.StartDate, 0);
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
        /// Identifica el tipo de panel ante los formularios y el wizard:
        /// Insert = Añade un trabajo.
        /// Edit = Edita un trabajo.
        /// </summary>
        private DxPanelType mPanelType = DxPanelType.Insert;

        #endregion Variables Locales
    }
}
