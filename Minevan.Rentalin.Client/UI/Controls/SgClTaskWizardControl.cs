/*
 * Runs a five-page wizard that gathers the name, type, parameters and dependencies of a new task
 * for a given job. The constructor builds the pages in a fixed order, overview, name, type,
 * parameters, dependencies, giving them indexes 0 to 4. It then hides one task-type option
 * depending on whether the job's data mart is remote. On every page change OnSelectedPageChanged
 * copies the trimmed name into the heading text of the three later pages. Past the name page, it
 * rejects a name already used by a task of the same job by sending the user back to index 1.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common;
using Minevan.Rentalin.Client.UI.Controls.TaskWizard;

namespace Minevan.Rentalin.Client.UI.Controls
{
    public class SgClTaskWizardControl : SgClWizardControl
    {
        #region ATTRIBUTES
        /// <summary>Job model associated with this wizard. Once the wizard is finished, a new task will be created and assigned to this job model.</summary>
        protected SgJobModel mJobModel;

        /// <summary>
        /// Pages are created once by InitControl in the constructor, so they are non-null after
        /// construction.
        /// </summary>
        protected SgClOverviewWizardPage mOverviewPage;
        protected SgClNameDescriptionWizardPage mNamePage;
        protected SgClTaskTypeWizardPage mTaskTypePage;
        protected SgClTaskParametersWizardPage mTaskParametersPage;
        protected SgClTaskDependsOnWizardPage mDependsOnPage;
        protected int mStepsCount;
        /// <summary>
        /// Prefix put in front of the entered name to build the NameCreation text of the type,
        /// parameters and dependencies pages.
        /// </summary>
        private String mText = "Nombre de la tarea : ";
        #endregion

        #region CONSTRUCTORS

        /// <summary>Constructor</summary>
        /// <since>3.0</since>
        public SgClTaskWizardControl(DxForm aContainerForm, SgJobModel aJobModel)
            : base(aContainerForm)
        {
            mJobModel = aJobModel;
            // The pages must exist before the type page's options are set just below.
            InitControl();
            // The job's DataMartID is looked up in the main model and the result is cast to
            // SgDataMartModel.
            SgDataMartModel dataMartModel = (SgDataMartModel)SgMainModel.MainModel.DataMartModelManager.GetModelByID(mJobModel.DataMartID);
            // Exactly one option is hidden: a Remote data mart hides the ETL task option, and any
            // other type hides the remote task option.
            if (dataMartModel.Type == SgDataMartType.Remote)
            {
                mTaskTypePage.ShowETLTaskOption = false;
            }
            else
            {
                mTaskTypePage.ShowRemoteTaskOption = false;
            }
        }
        
        #endregion

        #region METHODS

        #region INITIALIZATION

        /// <summary>Initializes the control</summary>
        /// <since>2.0</since>
        private void InitControl()
        {
            mStepsCount = 4;
            // The call order fixes page indexes: overview 0, name 1, type 2, parameters 3,
            // dependencies 4. The index checks in this class rely on this.
            InitOverviewPage();
            InitNamePage();
            InitTaskTypePage();
            InitTaskParametersPage();
            InitDependsOnPage();
        }

        /// <summary>Method that initializes the page displaying the overview.</summary>
        protected void InitOverviewPage()
        {
            String overviewText = "Durante el proceso de creación de una tarea deberá:\n" +
                                  "\n" +
                                  "\t\t- Especificar el nombre y descripción de la tarea\n" +
                                  "\t\t- Especificar el tipo de tarea a ser creada\n" +
                                  "\t\t- Especificar los parámetros de la tarea\n" +
                                  ".\r\n" +
                                  "\r\n" +
                                  "Presione \"Siguiente >\" para continuar, \"< Atrás\" para volver a una página anterior, " +
                                  "\"Terminar\" cuando desee finalizar la creación de la tarea de módulo de " +
                                  "información o \"Cancelar\" para abandonar este asistente en cualquier instante.";
            // The overview page receives this wizard as owner and the fixed instruction text.
            mOverviewPage = new SgClOverviewWizardPage(this, overviewText);
            mOverviewPage.Title = "Asistente de tarea del módulo";
            mOverviewPage.Description = "Este asistente le guiará durante el proceso de creación de tareas del módulo";
            AddPage(mOverviewPage);
        }

        /// <summary>Method that initializes the page that sets the name and the description of the new task</summary>
        protected void InitNamePage()
        {
            mNamePage = new SgClNameDescriptionWizardPage(this);
            mNamePage.Title = "Asistente de tarea del módulo - Nombre";
            mNamePage.Description = "Introduzca nombre de la tarea de módulo de información a ser creada";
            AddPage(mNamePage);
        }

        /// <summary>Method that initializes the page that will select the task type of the new task.</summary>
        protected void InitTaskTypePage()
        {
            mTaskTypePage = new SgClTaskTypeWizardPage(this);
            mTaskTypePage.Title = "Asistente de tarea del módulo - Tipo de la tarea";
            mTaskTypePage.Description = "Elija el tipo de la tarea a crearse";
            AddPage(mTaskTypePage);
        }

        /// <summary>Method that initializes the page that will set the setting of the task to create.</summary>
        protected void InitTaskParametersPage()
        {
            mTaskParametersPage = new SgClTaskParametersWizardPage(this);
            mTaskParametersPage.Title = "Asistente de tarea del módulo - Parámetros";
            mTaskParametersPage.Description = "Llene los parámetros de la tarea";
            AddPage(mTaskParametersPage);
        }

        /// <summary>Method that initializes the page that will select the tasks the new task depends on.</summary>
        protected void InitDependsOnPage()
        {
            mDependsOnPage = new SgClTaskDependsOnWizardPage(this);
            mDependsOnPage.Title = "Asistente de tarea del módulo - Dependencias";
            mDependsOnPage.Description = "Seleccione las tareas de las\ncuales dependerá esta tarea";
            AddPage(mDependsOnPage);
        }
        #endregion

        #region EVENT PROCESSING
        /// <summary>
        /// Handler for the wizard's cancellable page-changing event, acting only when the target is
        /// index 2, the task type page.
        /// </summary>
        protected void ProcessSelectedPageChanging(object aSource, DxWizardControlCancelEventArgs aEvent)
        {
            ///Valida antes de pasar a la pagina de configuracion de la tarea
            if (aEvent.SelectedPageIndex == 2)
            {
                DialogResult result = MessageBox.Show(mContainerForm, "¿Desea ir a otra página?", "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                // Yes leaves Cancel false so the move goes ahead; No sets Cancel to true and the
                // wizard stays on the current page.
                aEvent.Cancel = !(result == DialogResult.Yes);
            }
        }

        #endregion
        #endregion

        #region ACCESORS
        /// <summary>
        /// The page properties return the instances built in InitControl.
        /// </summary>
        public SgClOverviewWizardPage OverviewWizardPage
        {
            get { return this.mOverviewPage; }
        }
        public SgClNameDescriptionWizardPage NameWizardPage
        {
            get { return this.mNamePage; }
        }
        public SgClTaskTypeWizardPage TaskTypeWizardPage
        {
            get { return this.mTaskTypePage; }
        }
        public SgClTaskParametersWizardPage TaskParameterWizardPage
        {
            get { return this.mTaskParametersPage; }
        }
        public SgClTaskDependsOnWizardPage DependsOnWizardPage
        {
            get { return this.mDependsOnPage; }
        }
        /// <summary>Returns the job model associated with this control</summary>
        /// <since>2.0</since>
        public SgJobModel JobModel
        {
            get { return mJobModel; }
        }
        #endregion

        #region HANDLERS
        /// <since>2.0</since>
        protected override void OnSelectedPageChanged(EventArgs aEvent)
        {
            // The guard skips the work if this runs before InitControl has created all four pages
            // after the overview.
            if (mNamePage != null && mTaskTypePage != null && mTaskParametersPage != null && mDependsOnPage != null)
            {
                // The name is trimmed, so "  Carga " shows as the prefix followed by "Carga", the
                // same text the duplicate check below compares.
                mTaskTypePage.NameCreation = mText + mNamePage.NameTextBox.Text.Trim();
                mTaskParametersPage.NameCreation = mText + mNamePage.NameTextBox.Text.Trim();
                mDependsOnPage.NameCreation = mText + mNamePage.NameTextBox.Text.Trim();

                // An index above 1 means the user has moved past the name page to the type,
                // parameters or dependencies page.
                if (this.SelectedPageIndex > 1)
                {
                    // Each task of the same job is compared with the trimmed name using
                    // case-sensitive String.Equals, so "Carga" and "carga" count as different
                    // names.
                    foreach (SgTaskModel taskModel in SgMainModel.MainModel.TaskModelManager.GetModelsByJobID(mJobModel.ID))
                    {
                        if (taskModel.Name.Equals(this.mNamePage.NameTextBox.Text.Trim()))
                        {
                            MessageBox.Show("No se puede crear la tarea con el nombre de " + taskModel.Name + ".\nYa existe una tarea con ese nombre en el trabajo seleccionado", "Error al crear la tarea");
                            // Going back to index 1 puts the user on the name page. If this raises
                            // OnSelectedPageChanged again, that pass skips the check because the
                            // index is no longer above 1. The loop stops at the first match, so
                            // only one message is shown.
                            this.SelectedPageIndex = 1;
                            break;
                        }
                    }
                }
            }
            // The base handling runs last, after the names are updated, including when the index
            // was reset.
            base.OnSelectedPageChanged(aEvent);
        }
        #endregion
    }
}
