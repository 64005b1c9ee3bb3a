/*
 * Adds a description label and text area under the name field of the base name wizard page, and
 * exposes the text area so callers can read or set the description.
 */
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls.ReportBookWizard
{
    /// <summary>
    /// Summary description for SgClReportBookNameWizardPage.
    /// </summary>	
    public class SgClReportBookNameWizardPage : SgClNameWizardPage
    {
        protected DxLabel mDescriptionLabel;
        protected DxTextArea mDescriptionTextArea;
		
        #region Constructors
        public SgClReportBookNameWizardPage(SgClReportBookWizardControl aWizardControl) : base(aWizardControl)
        {
            InitControl();
        }
        #endregion
        #region Initialization
        private void InitControl()
        {
            // The label sits at top 50, two pixels below the text area's top of 48, so its text
            // lines up with the first line of the area.
            mDescriptionLabel = new DxLabel(mContainerForm);
            mDescriptionLabel.Left = 8;
            mDescriptionLabel.Top = 50;
            mDescriptionLabel.Text = "Descripción:";
            mDescriptionLabel.AutoSize = true;
            Controls.Add(mDescriptionLabel);

            // A 304 by 128 area starting at left 128 leaves the label column to its left.
            mDescriptionTextArea = new DxTextArea(mContainerForm);
            mDescriptionTextArea.Left = 128;
            mDescriptionTextArea.Top = 48;
            mDescriptionTextArea.Height = 128;
            mDescriptionTextArea.Width = 304;
            Controls.Add(mDescriptionTextArea);
        }
		
        #endregion
        #region Public methods
        /// <summary>
        /// Exposes the control itself, so callers read or change its text directly.
        /// </summary>
        public DxTextArea DescriptionTextArea
        {
            get { return mDescriptionTextArea; }
        }
        #endregion
    }
}
