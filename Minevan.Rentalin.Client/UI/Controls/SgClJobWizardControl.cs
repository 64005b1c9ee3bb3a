/*
 * Runs a four-page wizard for creating a job in one data mart: an overview text, a name and
 * description page, a schedule type page and a schedule parameters page. The pages are added in
 * that order, so they take indices 0 to 3. Each page change copies the typed job name, with a
 * fixed prefix, into the type and parameters pages. It also blocks moving past the name page when
 * a job of that data mart already has the same name.
 */
using System;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls.JobWizard;
using Minevan.Rentalin.Client.App;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Client.UI.Controls
{
    public class SgClJobWizardControl : SgClWizardControl
    {
        protected SgClOverviewWizardPage mOverviewPage;
        protected SgClNameDescriptionWizardPage mNamePage;
        protected SgClJobTypeWizardPage mTypePage;

        protected SgClJobParametersWizardPage mParametersPage;

        /// <summary>
        /// Data mart whose existing jobs are checked for name clashes and whose name appears in the
        /// error message.
        /// </summary>
        protected SgDataMartModel mDataMartModel;
        
        /// <summary>
        /// Prefix joined to the job name for the later pages; a name of "Backup" becomes "Nombre
        /// del Trabajo : Backup".
        /// </summary>
        private string mText = "Nombre del Trabajo : ";

        public SgClJobWizardControl(DxForm aContainerForm, SgDataMartModel aDataMartModel)
            : base(aContainerForm)
        {           
            mDataMartModel = aDataMartModel;
            InitControl();
        }

        /// <summary>
        /// Pages are added in this order, so index 1 is the name page that OnSelectedPageChanged
        /// returns to.
        /// </summary>
        protected void InitControl()
        {
            InitOverviewPage();
            InitNamePage();
            InitTypePage();
            InitParametersPage();
        }

        protected void InitOverviewPage()
        {
            string lText  = "Este es el asistente que le guiará durante el proceso de " +
                            "creación de un trabajo para " +
                            SgClApplication.Application.Name.Replace("Console","") +
                            "\r\n\r\n"+
                            "Presione \"Siguiente >\" para continuar, " +
                            "\"< Atrás\" para volver a una página anterior, " +
                            "\"Terminar\" cuando desee finalizar la creación del trabajo o \"Cancelar\" " +
                            "para abandonar este asistente en cualquier instante.";

            mOverviewPage = new SgClOverviewWizardPage(this, lText);
            mOverviewPage.Title = "Asistente de trabajos";
            mOverviewPage.Description = "Asistente para la creación de trabajos";

            this.AddPage(mOverviewPage);
        }
        protected void InitNamePage()
        {
            mNamePage = new SgClNameDescriptionWizardPage(this);
            mNamePage.Title = "Asistente de trabajos - Nombre del trabajo";
            mNamePage.Description = "Introduzca nombre del trabajo a ser creado";
            this.AddPage(mNamePage);
        }

        protected void InitTypePage()
        {
            mTypePage = new SgClJobTypeWizardPage(this);
            mTypePage.Title = "Asistente de trabajos - Tipo de horario";
            mTypePage.Description = "Escoja el tipo de horario en el que se realizara el trabajo";
            this.AddPage(mTypePage);
        }

        protected void InitParametersPage()
        {
            mParametersPage = new SgClJobParametersWizardPage(this);
            mParametersPage.Title = "Asistente de trabajos - Parámetros";
            mParametersPage.Description = "Introduzca los datos del horario";
            this.AddPage(mParametersPage);
        }

        public SgClJobTypeWizardPage TypeWizardPage
        {
            get { return mTypePage; }
        }

        public SgClJobParametersWizardPage ParametersWizardPage
        {
            get { return mParametersPage; }
        }

        public SgClNameDescriptionWizardPage NameWizardPage
        {
            get 
            {
                return mNamePage;
            }
        }

        protected override void OnSelectedPageChanged(EventArgs aEvent)
        {
            // The work waits until all three pages exist; until InitControl has created them, the
            // handler only passes the event on.
            if (mNamePage != null && mParametersPage != null && mTypePage != null)
            {
                mParametersPage.NameCreation = this.mText + mNamePage.NameTextBox.Text.Trim();
                mTypePage.NameCreation = this.mText + mNamePage.NameTextBox.Text.Trim();

                // Only pages after the name page, index 2 or 3, trigger the duplicate check, so
                // the user can still edit the name freely on page 1.
                if (this.SelectedPageIndex > 1 && SgMainModel.MainModel.JobModelManager.GetModelsByDataMartID(mDataMartModel.ID) != null)
                {
                    foreach (SgJobModel lModel in SgMainModel.MainModel.JobModelManager.GetModelsByDataMartID(mDataMartModel.ID))
                    {
                        // The comparison is exact and case-sensitive against the trimmed input, so
                        // names that differ only in case or inner spacing are accepted.
                        if (lModel.Name.Equals(mNamePage.NameTextBox.Text.Trim()))
                        {
                            MessageBox.Show("No se puede crear el trabajo con el nombre de " + lModel.Name +
                                            ". Ya existe un trabajo con el\nmismo nombre en este módulo de información " 
                                            + mDataMartModel.Name,
                                            "Error al crear el trabajo", MessageBoxButtons.OK);
                            // Sends the user back to the name page and stops at the first clash;
                            // index 1 fails the check above, so the check does not repeat there.
                            this.SelectedPageIndex = 1;
                            break;
                        }
                    }
                }
            }
            base.OnSelectedPageChanged(aEvent);
        }
    }
}
