  /*
   * Creates, edits, deletes, runs and shows the history of tasks that belong to a job. Create and
   * edit both read a form and instantiate the model subclass that matches the chosen task type
   * (ETL, RETL or CUBE). They fill the common fields and then the type-specific ones, reject a
   * name already used in the job, and send the model through CommunicationManager. Creating,
   * editing and showing history do nothing unless the edition is PRO. ExecuteTask, ExecuteETLNew,
   * ExecuteRETLNew, ExecuteTask2 and ExecuteTaskArchiveHistory return null without doing anything.
   */
  using System;
using System.Windows.Forms;
using System.Xml;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.UI.Controls.TaskWizard.TaskConfigPanels;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.UI.Forms;
namespace Minevan.Rentalin.Client.Actions
{
	public class SgClTaskAction : SgTaskAction
	{
		public SgClTaskAction (SgActionName aActionName) :
		base (aActionName)
		{
		}
		
		/// <summary>
		/// Opens the task wizard for the job in aData. On OK, the task type picked in the wizard
		/// decides which subclass is created, and the same type later selects which parameter panel
		/// is read. The method returns null in every case, including success, so callers get no
		/// model back.
		/// </summary>
		protected override object	ExecuteNew (object aSource, object aData)
		{
            if (SgClApplication.Application.Edition != SgEdition.PRO)
                return null;
            
            SgJobModel jobModel = (SgJobModel)aData;

            SgClTaskWizardForm taskWizardForm = new SgClTaskWizardForm (jobModel);

			taskWizardForm.ShowDialog ();

			if (!taskWizardForm.OkPressed)
				return null;

			SgTaskModel taskModel = null;
			
			switch (taskWizardForm.WizardControl.TaskParameterWizardPage.TaskType)
			{
				case SgTaskType.ETL:
					taskModel = new SgETLTaskModel (0);
					break;
				
				case SgTaskType.RETL:
					taskModel = new SgRETLTaskModel (0);
					break;
					
				case SgTaskType.CUBE:
					taskModel = new SgCubeTaskModel (0);
					break;
			}
			
			// All four timestamp fields share one reading of the clock, so a new task's creation
			// and last-change stamps match.
			DateTime now = DateTime.Now;

			taskModel.Name = taskWizardForm.WizardControl.NameWizardPage.NameTextBox.Text.Trim();
			taskModel.Description = taskWizardForm.WizardControl.NameWizardPage.DescriptionTextArea.Text.Trim();
			
			taskModel.CreationDate = SgDateTimeTools.ToIntDate (now);
			taskModel.CreationTime = SgDateTimeTools.ToIntTime (now);
			taskModel.LastChangeDate = SgDateTimeTools.ToIntDate (now);
			taskModel.LastChangeTime = SgDateTimeTools.ToIntTime (now);
			taskModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;
			
			taskModel.Type = taskWizardForm.WizardControl.TaskParameterWizardPage.TaskType;
			// A new task starts with execution order 0, and DependsOn takes the list chosen on the
			// dependencies page.
			taskModel.ExecutionOrder = 0;
			taskModel.JobID = jobModel.ID;
			taskModel.DependsOn = taskWizardForm.WizardControl.DependsOnWizardPage.DependenceList;
			
			switch (taskModel.Type)
			{
				// SourceXML is always cleared to an empty string. Only the source repository ID,
				// the transformation XML and the filter XML come from the ETL panel.
				case SgTaskType.ETL:
					((SgETLTaskModel) taskModel).SourceRepositoryID = taskWizardForm.WizardControl.TaskParameterWizardPage.ETLTaskPanel.SourceRepository.ID;
					((SgETLTaskModel) taskModel).SourceXML = "";

					((SgETLTaskModel) taskModel).TransformationXML = taskWizardForm.WizardControl.TaskParameterWizardPage.ETLTaskPanel.TransformationXML;
					((SgETLTaskModel) taskModel).FilterXML = taskWizardForm.WizardControl.TaskParameterWizardPage.ETLTaskPanel.FilterXML;
					break;

				case SgTaskType.CUBE:
					((SgCubeTaskModel) taskModel).CubeID = taskWizardForm.WizardControl.TaskParameterWizardPage.CubeTaskPanel.CubeID;
					break;

				case SgTaskType.RETL:
					// The directory is taken only when the directory radio button is checked.
					// Otherwise it is stored as an empty string and the text box content is
					// ignored.
					if (taskWizardForm.WizardControl.TaskParameterWizardPage.RemoteTaskParameterPanel.DataSourceDirRadioButton.Checked)
					{
						((SgRETLTaskModel) taskModel).Directory = taskWizardForm.WizardControl.TaskParameterWizardPage.RemoteTaskParameterPanel.DirectoryTextBox.Text;
					}
					else
					{
						((SgRETLTaskModel) taskModel).Directory = "";
					}
					break;
			}
			// The name check covers every task of the same job. The comparison is case-sensitive
			// and does not exclude any ID.
			foreach(SgTaskModel t in SgMainModel.MainModel.TaskModelManager.GetModelsByJobID(taskModel.JobID))
			{
				if(taskModel.Name.Equals(t.Name))
				{
					MessageBox.Show("No se puede crear la tarea con el nombre de " + t.Name +
					                ".\nYa existe una tarea con ese nombre",  "Error al crear la tarea", MessageBoxButtons.OK);
					return null; 
				}
			}
			XmlDocument xmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction (SgActionName.TASK_ADD,
				                          taskModel,
				                          true);
			
			
			taskModel = new SgTaskModel (xmlDocument.DocumentElement, null);
			
			
			return null;
		}
		
		/// <summary>
		/// Looks for a dependency on this task's ID across every task the task model manager holds,
		/// not just those in the same job. If any task depends on it, their names are listed and
		/// the delete is refused. Otherwise it asks Yes/No on the main form, sends TASK_DELETE and
		/// returns the deleted model.
		/// </summary>
		protected override object ExecuteDelete (object aSource, object aData)
		{
			string tasksThatDepends = "";
			int taskToDeleteID = ((SgTaskModel)aData).ID;
			foreach(SgTaskModel t in ((IDxModelManager) SgMainModel.MainModel.TaskModelManager).GetModels())
				{
					
					
					// DependencyCount is tested first, so DependsOn.Contains is only called for
					// tasks that declare dependencies.
					if(t.DependencyCount > 0 && (t.DependsOn).Contains(taskToDeleteID))
					{
						tasksThatDepends += "\t" + (t).Name + "\n";
					}
				}
			// Example: if tasks "Carga" and "Cubo" both depend on the deleted task, the string
			// becomes "\tCarga\n\tCubo\n" and is shown below the explanatory lines.
			if(tasksThatDepends != "")
			{
				MessageBox.Show(SgClApplication.Application.MainForm, "La tarea no puede ser borrada porque al menos una tarea depende de esta tarea.\nAsegúrese que ninguna tarea dependa de esta antes de eliminarla.\nLas siguientes tareas dependen de la tarea seleccionada:\n"
				                + tasksThatDepends, 
				                "La tarea no puede ser eliminada", 
				                MessageBoxButtons.OK,
				                MessageBoxIcon.Information);
				
				return null;
			}

			DialogResult result = MessageBox.Show (SgClApplication.Application.MainForm, 
					"¿Está seguro de que desea eliminar la tarea seleccionada?",
					"Pregunta",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question);
				
				if (result != DialogResult.Yes)
					return null;
			
			SgTaskModel taskModel = (SgTaskModel) aData;
			SgClApplication.Application.CommunicationManager.ExecuteAction (SgActionName.TASK_DELETE,
				taskModel,
				true);
			
			return taskModel;

		}
		
		/// <summary>
		/// Opens the properties form for the task in aData. On OK it rebuilds the task as the
		/// subclass matching the panel type now selected, so the type can change while the ID, job,
		/// execution order, creator and creation time carry over. It returns null if the form is
		/// cancelled, if nothing differs from the original, or if another task in the job has the
		/// new name. Otherwise it sends TASK_MODIFY and returns the new model.
		/// </summary>
		protected override object ExecuteProperties (object aSource, object aData)
		{
            if (SgClApplication.Application.Edition != SgEdition.PRO)
                return null;
			
			SgTaskModel sourceTaskModel = (SgTaskModel) aData;
			
			SgClTaskPropertiesForm taskPropertiesForm = new SgClTaskPropertiesForm (sourceTaskModel);

			taskPropertiesForm.ShowDialog ();
			
			if (!taskPropertiesForm.OkPressed)
				return null;
			
			SgTaskModel taskModel = null;

			// The selected panel's type drives both the subclass chosen here and the casts of
			// mSelectedPanel below. The two must agree, or the cast throws InvalidCastException.
			switch (taskPropertiesForm.ParametersTabPage.mSelectedPanelTaskType)
			{
				case SgTaskType.ETL:
					taskModel = new SgETLTaskModel (0);
					break;

				case SgTaskType.RETL:
					taskModel = new SgRETLTaskModel (0);
					break;

				case SgTaskType.CUBE:
					taskModel = new SgCubeTaskModel (0);
					break;
			}

			
			DateTime now = DateTime.Now;
			taskModel.ID = sourceTaskModel.ID;
			// Only the name is trimmed; the description is stored exactly as the form returns it.
			taskModel.Name = taskPropertiesForm.GeneralTabPage.Name.Trim();
			taskModel.Description = taskPropertiesForm.GeneralTabPage.Description;
			taskModel.CreationDate = sourceTaskModel.CreationDate;
			taskModel.CreationTime = sourceTaskModel.CreationTime;
			taskModel.LastChangeDate = SgDateTimeTools.ToIntDate (now);
			taskModel.LastChangeTime = SgDateTimeTools.ToIntTime (now);
			taskModel.CreationUserID = sourceTaskModel.CreationUserID;
			
			taskModel.Type = taskPropertiesForm.ParametersTabPage.mSelectedPanelTaskType;
			taskModel.ExecutionOrder = sourceTaskModel.ExecutionOrder;
			taskModel.JobID = sourceTaskModel.JobID;
			taskModel.DependsOn = taskPropertiesForm.DependsOnTabPage.DependenceList;
			
			switch (taskModel.Type)
			{
				case SgTaskType.ETL:
					((SgETLTaskModel) taskModel).SourceRepositoryID = ((SgClETLParameterPanel)taskPropertiesForm.ParametersTabPage.mSelectedPanel).SourceRepository.ID;
					((SgETLTaskModel) taskModel).SourceXML = "";

					((SgETLTaskModel) taskModel).TransformationXML = ((SgClETLParameterPanel)taskPropertiesForm.ParametersTabPage.mSelectedPanel).TransformationXML;
					((SgETLTaskModel) taskModel).FilterXML = ((SgClETLParameterPanel)taskPropertiesForm.ParametersTabPage.mSelectedPanel).FilterXML;
					break;

				case SgTaskType.CUBE:
					((SgCubeTaskModel) taskModel).CubeID = ((SgClCubeTaskParameterPanel)taskPropertiesForm.ParametersTabPage.mSelectedPanel).CubeID;
					break;

				case SgTaskType.RETL:
					if (((SgClRemoteTaskParameterPanel)taskPropertiesForm.ParametersTabPage.mSelectedPanel).DataSourceDirRadioButton.Checked)
					{
						((SgRETLTaskModel) taskModel).Directory = ((SgClRemoteTaskParameterPanel)taskPropertiesForm.ParametersTabPage.mSelectedPanel).DirectoryTextBox.Text;
					}
					else
					{
						((SgRETLTaskModel) taskModel).Directory = "";
					}
					break;
			}
			// If the rebuilt model equals the original, nothing is sent and null is returned; what
			// counts as equal is decided by SgTaskModel.Equals.
			if(sourceTaskModel.Equals(taskModel))
				return null;
			foreach(SgTaskModel t in SgMainModel.MainModel.TaskModelManager.GetModelsByJobID(taskModel.JobID))
			{
				// Excluding the task's own ID lets an edit keep the same name.
				if(taskModel.Name.Equals(t.Name) && t.ID != taskModel.ID)
				{
					MessageBox.Show("No se puede cambiar el nombre a " + t.Name +
					                ". Ya existe una tarea con el mismo\nnombre. Especifique otro nombre de tarea",  "Error al cambiar el nombre de una tarea", MessageBoxButtons.OK);
					return null;
				}
			}
			SgClApplication.Application.CommunicationManager.ExecuteAction (SgActionName.TASK_MODIFY,
				taskModel,
				true);
			
			return taskModel;
		}
		
		/// <summary>
		/// Sends TASK_EXECUTENOW with the task in aData, ignores the reply and returns null.
		/// </summary>
		protected override object ExecuteTaskNow (object aSource, object aData)
		{
			SgTaskModel taskModel = (SgTaskModel) aData;

			SgClApplication.Application.CommunicationManager.ExecuteAction (SgActionName.TASK_EXECUTENOW,
				taskModel,
				true);
			return null;
		}
		
		protected override object ExecuteTask (object aSource, object aData)
		{
			return null;
		}

		protected override object ExecuteETLNew (object aSource, object aData)
		{
			return null;
		}

		/// <summary>
		/// Sends CUBE_START with the task in aData and returns null, ignoring the reply.
		/// </summary>
		protected override object ExecuteCubeNew (object aSource, object aData)
		{
			SgTaskModel taskModel = (SgTaskModel) aData;

			SgClApplication.Application.CommunicationManager.ExecuteAction (SgActionName.CUBE_START,
				taskModel,
				true);
			return null;
		}

		protected override object ExecuteRETLNew (object aSource, object aData)
		{
			return null;
		}

		protected override object ExecuteTask2 (object aSource, object aData)
		{
			return null;
		}

		/// <summary>
		/// Only runs in the PRO edition. It requests the task history with no payload and loads the
		/// reply's root element into a new history model manager. It then shows the history in a
		/// modeless form.
		/// </summary>
		protected override object ExecuteTaskGetHisotry (object aSource, object aData)
		{
            if (SgClApplication.Application.Edition != SgEdition.PRO)
                return null;

			XmlDocument xmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction (SgActionName.TASK_GETHISTORY , null, true);

			SgClTaskHistoryModelManager taskHistoryModelManager = new SgClTaskHistoryModelManager ();
			taskHistoryModelManager.PopulateFromXmlElement (xmlDocument.DocumentElement);
			
			SgClTaskHistoryForm taskHistoryForm = new SgClTaskHistoryForm (SgClApplication.Application.MainForm, taskHistoryModelManager);
			// An owned form stays in front of the main form and is minimized and closed along with
			// it.
			SgClApplication.Application.MainForm.AddOwnedForm (taskHistoryForm);
			taskHistoryForm.Show();

			return null;
		}


		protected override object ExecuteTaskArchiveHistory (object aSource, object aData)
		{
			return null;
		}
	}
}
