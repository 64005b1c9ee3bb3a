/*
 * Builds the wizard's first page: a label and a combo offering the five schedule types, with Daily
 * preselected. ScheduleType reads the combo's selected item, and the parameters page uses that
 * value to choose its panel.
 */
namespace Minevan.Rentalin.Client.UI.Controls.JobWizard
{
	using System.Windows.Forms;
	using Minevan.Core.UI;
	using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls.JobWizard.JobWizardPanels;

	/// <summary>
	/// Summary description for WizardTestPage1.
	/// </summary>
	public class SgClJobTypeWizardPage : DxWizardPage
    {
        #region Atributes
        /// <summary>
        /// Label for the JobType control.
        /// </summary>
        protected DxLabel mJobTypeLabel;

        /// <summary>
        /// ComboBox with the possible JobTypes.
        /// </summary>
        protected DxComboBox mJobTypeComboBox;

        #endregion
        #region Constructors
        public SgClJobTypeWizardPage(SgClJobWizardControl aControl ):
            base(aControl)
		{	
			this.InitControl();
		}

		#endregion
        #region Methods
        protected void InitControl()
        {
            this.mJobTypeLabel = new DxLabel(ContainerForm);
            this.mJobTypeLabel.Top = 18;
            this.mJobTypeLabel.Left = 8;
            this.mJobTypeLabel.Text = "Tipo de horario:";
            // Grows the label's default height by 5 pixels.
            this.mJobTypeLabel.Height+=5;
            this.Controls.Add(mJobTypeLabel);

            this.mJobTypeComboBox = new DxComboBox(ContainerForm);
            this.mJobTypeComboBox.Top = 18;
            this.mJobTypeComboBox.Left = 125;
            this.mJobTypeComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // Width is fixed from the page width at construction: 125 left plus 12 right leaves a
            // 12-pixel margin. The right anchor then keeps that margin when the page resizes.
            this.mJobTypeComboBox.Width = this.Width - 137;

            // The items are the enum values themselves, so ScheduleType can unbox SelectedItem
            // directly; their order here is the display order.
            this.mJobTypeComboBox.Items.Add(SgScheduleType.Daily);
            this.mJobTypeComboBox.Items.Add(SgScheduleType.Weekly);
            this.mJobTypeComboBox.Items.Add(SgScheduleType.Monthly);
            this.mJobTypeComboBox.Items.Add(SgScheduleType.OneTime);
            this.mJobTypeComboBox.Items.Add(SgScheduleType.NoSchedule);

            // Preselecting index 0 (Daily) keeps SelectedItem from being null, since unboxing null
            // in ScheduleType would throw.
            this.mJobTypeComboBox.SelectedIndex = 0;
            //Add.
            this.Controls.Add(mJobTypeComboBox);
        }
        #endregion
        #region ISgScheduleParameters
        /// <summary>
        /// Gets the schedules Type.
        /// </summary>
        /// <value>The selected  Type.</value>
        public SgScheduleType ScheduleType
		{
			get
			{
				return (SgScheduleType)this.mJobTypeComboBox.SelectedItem;
			}
        }

        #endregion
    }
}
