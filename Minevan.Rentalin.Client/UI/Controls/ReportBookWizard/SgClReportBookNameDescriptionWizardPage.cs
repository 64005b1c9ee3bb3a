/*
 * Adds a "create report immediately" checkbox below the description area of the base
 * name/description wizard page. The checkbox starts checked, is forced unchecked when the user
 * lacks the ReportBookCreateReport permission, and its state is read through
 * CreateReportInmediatly.
 */
using Minevan.Core.UI;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;

using Minevan.Rentalin.Client.UI.Controls.Permissions;
using Minevan.Rentalin.Client.Managers;

namespace Minevan.Rentalin.Client.UI.Controls.ReportBookWizard
{
    /// <summary>
    /// Summary description for SgClReportBookNameDescriptionWizardPage.
    /// </summary>	
    public class SgClReportBookNameDescriptionWizardPage : SgClNameDescriptionWizardPage
    {

        protected SgClPCheckBox mCreateReportCheckBox;

        #region Constructors

        public SgClReportBookNameDescriptionWizardPage(SgClWizardControl aWizardControl) : base(aWizardControl)
        {
            InitControl();
        }

        private void InitControl()
        {
            mCreateReportCheckBox = new SgClPCheckBox(mContainerForm);
            mCreateReportCheckBox.Left = mDescriptionTextArea.Left;
            // Aligned with the description area's left edge, 5 pixels below its bottom, and
            // widened by that area's width.
            mCreateReportCheckBox.Top = mDescriptionTextArea.Top + mDescriptionTextArea.Height + 5;
            mCreateReportCheckBox.Text = "Crear reporte inmediatamente";
            mCreateReportCheckBox.Width = mCreateReportCheckBox.Width + mDescriptionTextArea.Width;
            mCreateReportCheckBox.Checked = true;

            // Permission and fallback state are set before VerifyPermission, which applies them; a
            // user without the permission sees the box unchecked.
            mCreateReportCheckBox.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCreateReport);
            mCreateReportCheckBox.UserHasNotPermissionCheckboxState = SgClPCheckBox.CheckBoxStatePermission.Unchecked;
            mCreateReportCheckBox.VerifyPermission();
            this.Controls.Add(mCreateReportCheckBox);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Read by callers to decide whether to go straight on to creating a report.
        /// </summary>
        public bool CreateReportInmediatly
        {
            get { return mCreateReportCheckBox.Checked;  }
        }

        #endregion
    }
}
