/*
 * Creates, deletes, edits and starts jobs attached to a data mart on the client, with each change
 * gated by dialogs and then sent to the server through the communication manager's ExecuteAction.
 * Delete, edit and run-now first read the job's tasks from the client main model and stop when any
 * task is not Pending. Creating and editing are available only in the Professional_2 edition and
 * reject a name already used by another job in the same data mart. Create, delete and edit return
 * the job they sent, or null when they stop. Run-now and the two job-execution overrides always
 * return null.
 */
#region Using directives

using System;

using System.Windows.Forms;
using System.Xml;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Client.App;
using System.Collections;

#endregion

namespace Minevan.Rentalin.Client.Actions {

	/// <summary>
	/// Clase donde se implementan las diferentes acciones sobre los trabajos
	/// en la interface.
	/// </summary>
	public class SgClJobAction : SgJobAction{		

		/// <summary>
		/// Set to 1 by the constructor and otherwise read and written only through CanBeDeleted.
		/// </summary>
		private int mCanBeDeleted;
		public SgClJobAction(SgActionName aActionName) : base(aActionName){
		    mCanBeDeleted =1;
		}

		/// <summary>
		/// Llama a los métodos respectivos para crear un nuevo trabajo
		/// </summary>
		/// <param name="aSource"></param>
		/// <param name="aData"></param>
		/// <returns></returns>
		protected override Object ExecuteNew(object aSource, object aData){
			// Outside the Professional_2 edition no job is created.
			if(SgClApplication.Application.Edition != SgEdition.Professional_2)return null;
			// The data mart comes from the parent of the node selected in the data-mart tree, so a
			// node below a data mart must be selected. That parent's Tag is cast to
			// SgDataMartModel.
			DxTreeNode lDataMartTreeNode = (DxTreeNode)SgClApplication.Application.MainForm.DataMartDockablePane.DataMartTreeView.SelectedNode;
			DxTreeNode lSelectedNode = (DxTreeNode)lDataMartTreeNode.Parent;
            SgDataMartModel lDataMart = (SgDataMartModel)lSelectedNode.Tag;
            SgClJobWizardForm lWizardForm = new SgClJobWizardForm(lDataMart);
            lWizardForm.ShowDialog();
            if (!lWizardForm.OkPressed) return null;
            // Name and description are trimmed, the schedule fields come from the parameters page,
            // ScheduleID starts at 0 and State starts at Pending.
            SgJobModel lNewJob = new SgJobModel(0);
            // One timestamp fills both the creation and the last-change fields.
            DateTime lDateTime = DateTime.Now;
            lNewJob.Name = lWizardForm.WizardControl.NameWizardPage.NameTextBox.Text.Trim();
            lNewJob.Description = lWizardForm.WizardControl.NameWizardPage.DescriptionTextArea.Text.Trim();
            lNewJob.CreationDate =SgDateTimeTools.ToIntDate(lDateTime);
            lNewJob.CreationTime = SgDateTimeTools.ToIntTime(lDateTime);
            lNewJob.LastChangeDate = SgDateTimeTools.ToIntDate(lDateTime);
            lNewJob.LastChangeTime = SgDateTimeTools.ToIntTime(lDateTime);
            lNewJob.CreationUserID = SgClApplication.Application.SessionModel.UserID;
            lNewJob.DataMartID = lDataMart.ID;
            lNewJob.ScheduleID = 0;
            lNewJob.StartTime = lWizardForm.WizardControl.ParametersWizardPage.StartTime;
            lNewJob.StartDate = lWizardForm.WizardControl.ParametersWizardPage.StartDate;
            lNewJob.ScheduleType = lWizardForm.WizardControl.ParametersWizardPage.ScheduleType;
            lNewJob.FrequencyType = lWizardForm.WizardControl.ParametersWizardPage.FrequencyType;
            lNewJob.Frequency = lWizardForm.WizardControl.ParametersWizardPage.Frequency;
            lNewJob.Days = lWizardForm.WizardControl.ParametersWizardPage.Days;
            lNewJob.Months = lWizardForm.WizardControl.ParametersWizardPage.Months;
            lNewJob.MonthlyDay = lWizardForm.WizardControl.ParametersWizardPage.MonthlyDay;
            lNewJob.State = SgJobState.Pending;
            // A job whose name equals an existing job's name in the same data mart (case-sensitive
            // String.Equals) is rejected before anything is sent.
            if(SgMainModel.MainModel.JobModelManager.GetModelsByDataMartID(lNewJob.DataMartID) != null){
                foreach(SgJobModel lJobModel in SgMainModel.MainModel.JobModelManager.GetModelsByDataMartID(lNewJob.DataMartID)){
                    if(lJobModel.Name.Equals(lNewJob.Name)){
                        MessageBox.Show("No se puede crear el trabajo con el nombre de " + lNewJob.Name +". Ya existe un trabajo con el\n" +
                                        "mismo nombre en este módulo de información ", "Error al crear el trabajo",MessageBoxButtons.OK);
                        return null;
                    }
                }
            }
            // The server reply is used here: the job is rebuilt from the root element of the
            // returned XML document, and that rebuilt model is what the caller receives.
            XmlDocument lNewJobXmlDoc = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.NewJob, lNewJob, true);
            lNewJob= new SgJobModel(lNewJobXmlDoc.DocumentElement, null);
   
            return lNewJob;
		}

		/// <summary>
        /// Método que elimina un trabajo del servidor.
        /// </summary>
        /// <param name="aSource">Objeto que contiene la acción.</param>
        /// <param name="aData">Trabajo a eliminar.</param>
        /// <returns>El trabajo eliminado, o nulo si no se eliminó.</returns>
		protected override Object ExecuteDelete(object aSource, object aData){
            // Deletion is refused while any of the job's tasks is in a state other than Pending.
            // Otherwise the user must answer Yes to a confirmation.
            SgJobModel lJob = (SgJobModel)aData;
			IList lTaskList = ((SgClMainModel)SgClApplication.Application.MainModel).TaskModelManager.GetModelsByJobID(lJob.ID);
			foreach(SgTaskModel lTaskModel in lTaskList){
                if(lTaskModel.State != SgTaskState.Pending){
                    MessageBox.Show(SgClApplication.Application.MainForm, "No se puede eliminar debido a que existen\ntareas que estan pendientes o en ejecución."
                        ,"Aviso",MessageBoxButtons.OK, MessageBoxIcon.Information
                    );
                    return null;
                }
            }
			DialogResult lResult = MessageBox.Show(SgClApplication.Application.MainForm, 
				"¿Está seguro de que desea eliminar el trabajo seleccionado?"+
    			"\nSe eliminarán las tareas que tenga este trabajo."
				,"Pregunta",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question
			);
            // Any answer other than Yes, including closing the box, keeps the job.
            if(lResult != DialogResult.Yes)return null;
            SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.DeleteJob, lJob, true);
            return lJob;
        }

		/// <summary>
        /// Llama a los métodos para mostrar las propiedades o modificar el trabajo seleccionado
        /// </summary>
        /// <param name="aSource">Es el objeto donde se inicio la llamada</param>
        /// <param name="aData">Contiene al trabajo a visualizar o modificar</param>
        /// <returns>Nulo si no se modifico exitosamente el trabajo</returns>
		protected override Object ExecuteProperties(object aSource, object aData){
			// Editing is limited to the Professional_2 edition, like creation.
			if(SgClApplication.Application.Edition != SgEdition.Professional_2)return null;
			SgJobModel lJob = (SgJobModel)aData;
			// Same task-state check as deletion: one non-Pending task blocks the edit.
			IList lTaskList = ((SgClMainModel)SgClApplication.Application.MainModel).TaskModelManager.GetModelsByJobID(lJob.ID);
            foreach(SgTaskModel lTaskModel in lTaskList){
                if(lTaskModel.State != SgTaskState.Pending){
                    MessageBox.Show(SgClApplication.Application.MainForm, "No se puede modificar debido a que existen\ntareas que estan pendientes o en ejecución."
                        ,"Aviso",MessageBoxButtons.OK, MessageBoxIcon.Information
                    );
                    return null;
                }
            }
			SgClJobPropertiesForm lJobPropertieForm = new SgClJobPropertiesForm(lJob);
			lJobPropertieForm.ShowDialog();
			if(!lJobPropertieForm.OkPressed) return null;		
            // ID, creation data, data mart and schedule ID are copied from the stored job. Name,
            // description and schedule settings come from the form, the last-change stamp is set
            // to now, and State is reset to Pending.
            SgJobModel lNewJob = new SgJobModel(0);
            DateTime lDateTime = DateTime.Now;
            lNewJob.ID = lJob.ID;
            lNewJob.Name =lJobPropertieForm.GeneralTabPage.Name;
			lNewJob.Description = lJobPropertieForm.GeneralTabPage.Description;
            lNewJob.CreationDate =lJob.CreationDate;
            lNewJob.CreationTime = lJob.CreationTime;
            lNewJob.LastChangeDate = SgDateTimeTools.ToIntDate(lDateTime);
            lNewJob.LastChangeTime = SgDateTimeTools.ToIntTime(lDateTime);
            lNewJob.CreationUserID = lJob.CreationUserID;
            lNewJob.DataMartID = lJob.DataMartID;
            lNewJob.ScheduleID = lJob.ScheduleID;
			lNewJob.StartTime = lJobPropertieForm.ScheduleTabPage.StartTime;
			lNewJob.StartDate = lJobPropertieForm.ScheduleTabPage.StartDate;
			lNewJob.ScheduleType = lJobPropertieForm.ScheduleTabPage.ScheduleType;
			lNewJob.FrequencyType = lJobPropertieForm.ScheduleTabPage.FrequencyType;
			lNewJob.Frequency = lJobPropertieForm.ScheduleTabPage.Frequency;
			lNewJob.Days = lJobPropertieForm.ScheduleTabPage.Days;
			lNewJob.Months = lJobPropertieForm.ScheduleTabPage.Months;
			lNewJob.MonthlyDay = lJobPropertieForm.ScheduleTabPage.MonthlyDay;
            lNewJob.State = SgJobState.Pending;

            // Renaming to another job's name in the same data mart is refused. Comparing IDs keeps
            // the job's own entry from counting as a duplicate.
            foreach(SgJobModel lJobModel in SgMainModel.MainModel.JobModelManager.GetModelsByDataMartID(lNewJob.DataMartID)){
                if(lNewJob.Name.Equals(lJobModel.Name) && lNewJob.ID != lJobModel.ID){
                    MessageBox.Show("No se puede cambiar el nombre a "+ lJobModel.Name + ". Ya existe un trabajo con el mismo\n"+
                                        "nombre en este módulo de información.Especifique otro nombre de trabajo",
                        "Error al cambiar el nombre de trabajo",MessageBoxButtons.OK);
                    return null;
                }
            }
			// A SortTask is sent for each task whose ExecutionOrder differs from the stored task
			// model. These are sent before the job comparison, so a reorder reaches the server
			// even when the job fields are unchanged and null is returned.
			IList lTaskModelList = lJobPropertieForm.TaskOrderTabPage.TasksTreeView.TaskModelsList;
			foreach(SgTaskModel lTaskModel in lTaskModelList){
				SgTaskModel lOldTaskModel =(SgTaskModel)((SgClMainModel)SgClApplication.Application.MainModel).TaskModelManager.GetModelByID(lTaskModel.ID);
				if(lTaskModel.ExecutionOrder != lOldTaskModel.ExecutionOrder){
					SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.SortTask, lTaskModel, true);
				}
			}
            // When the model's Equals finds the job unchanged, JobProperties is not sent.
            if(lJob.Equals(lNewJob))return null;
            SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.JobProperties, lNewJob, true);
            return lNewJob;
        } 

        /// <summary>
        /// Starts a job immediately after the same task-state check. It returns null even after
        /// StartJobNow is sent.
        /// </summary>
        protected override Object ExecuteJobNow(Object aSource, Object aData){
            SgJobModel lJob = (SgJobModel)aData;
            IList lTaskList = ((SgClMainModel)SgClApplication.Application.MainModel).TaskModelManager.GetModelsByJobID(lJob.ID);
            foreach(SgTaskModel lTaskModel in lTaskList){
                if(lTaskModel.State != SgTaskState.Pending){
                    MessageBox.Show(SgClApplication.Application.MainForm, "No se puede ejecutar debido a que existen\ntareas que estan pendientes o en ejecución."
                        ,"Aviso",MessageBoxButtons.OK, MessageBoxIcon.Information
                        );
                    return null;
                }
            }
            SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.StartJobNow, lJob, true);
            return null;
        }

        /// <summary>
        /// The client does nothing for this action and returns null.
        /// </summary>
        protected override object ExecuteJob(object aSource, object aData){
            return null;
        }

        /// <summary>
        /// Likewise does nothing on the client and returns null.
        /// </summary>
        protected override object ExecuteJob2(object aSource, object aData){
            return null;
        }
        /// <summary>
        /// Exposes the flag set to 1 by the constructor; any caller can change it.
        /// </summary>
        public int CanBeDeleted{
            get { return mCanBeDeleted; }
            set { mCanBeDeleted = value; }
        }
    }
}
