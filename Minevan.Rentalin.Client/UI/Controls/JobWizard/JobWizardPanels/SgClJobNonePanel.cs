using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.JobWizard.JobWizardPanels
{
    /// <summary>
    /// Panel para captura detalles de ejecución del job: ninguna.
    /// </summary>
    public class SgClJobNonePanel : DxPanel, ISgClJobParameters
    {
        #region Constructor

        /// <summary>
        /// Crea el panel, insertandolo en el control y en la forma referente.
        /// </summary>
        /// <param name="aControl">El control a cual pertenece.</param>
        /// <param name="aContainerForm">La forma en la cual fue creado.</param>
        public SgClJobNonePanel(SgClJobWizardControl aControl, DxForm aContainerForm)
            : base(aContainerForm)
        {
            // The aControl argument is not kept; only the container form reaches the base panel.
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
            mDescriptionLabel.Text = "No hay nada que configurar";
            mDescriptionLabel.Left = 8;
            mDescriptionLabel.Top = 18;
            mDescriptionLabel.Width = 300;
            this.Controls.Add(mDescriptionLabel);

            // Propiedades por defecto
            this.Width = 450;
            this.Height = 400;
        }

        #endregion Inicialización

        #region Propiedades

        public int StartTime
        {
            // Each read takes the clock again, so StartTime and StartDate come from two separate
            // readings of DateTime.Now.
            get { return SgDateTimeTools.ToIntTime(DateTime.Now); }
        }

        public int StartDate
        {
            // Together with StartTime, this reports "now" as the start, since this panel has no
            // pickers.
            get { return SgDateTimeTools.ToIntDate(DateTime.Now); }
        }

        public SgScheduleType ScheduleType
        {
            get { return SgScheduleType.None; }
        }

        public SgFrequencyType FrequencyType
        {
            get { return SgFrequencyType.None; }

        }

        /// <summary>
        /// Regresa la frecuencia del trabajo (D | W | M).
        /// </summary>
        public int Frequency
        {
            // Always 0, to match FrequencyType.None.
            get { return 0; }
        }

        /// <summary>
        /// Regresa los días del trabajo (0 | 1 | 2 | 3.....).
        /// </summary>
        public ArrayList Days
        {
            // Returns null rather than an empty list, so callers reading Days must handle null.
            get { return null; }
        }

        /// <summary>
        /// Regresa los meses del trabajo (0 | 1 | 2 | 3.....).
        /// </summary>
        public ArrayList Months
        {
            // Returns null, like Days, so callers reading Months must handle null.
            get { return null; }
        }

        /// <summary>
        /// Regresa el día del mes.
        /// </summary>
        public string MonthlyDay
        {
            // Returns an empty string rather than null, unlike Days and Months.
            get { return ""; }
        }

        /// <summary>
        /// Obtiene o establece el valor que determina si el panel es de inserción o edición
        /// </summary>
        public DxPanelType PanelType
        {
            // Defaults to Insert. This class only stores the value and never acts on it.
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
            // No hay nada que cargar
        }

        #endregion Métodos Públicos

        #region Variables Locales

        /// <summary>
        /// Etiqueta de la descripción
        /// </summary>
        protected DxLabel mDescriptionLabel;

        /// <summary>
        /// Identifica el tipo de panel ante los formularios y el wizard:
        /// Insert = Añade un trabajo.
        /// Edit = Edita un trabajo.
        /// </summary>
        private DxPanelType mPanelType = DxPanelType.Insert;

        #endregion Variables Locales
    }
}
