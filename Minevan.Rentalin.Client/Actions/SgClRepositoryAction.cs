  /*
   * Creates, deletes and edits repository records on the client. Each handler gathers values
   * through a modal form or a confirmation dialog and builds an SgRepositoryModel. It then checks
   * that model against the models held by SgMainModel.MainModel, and only after that sends it
   * through the application's CommunicationManager. ExecuteNew and ExecuteProperties do nothing
   * unless the application edition is PRO. Each handler returns null when the user cancels or a
   * check fails. CreateMessage only builds the text that ExecuteDelete shows when data marts still
   * use the repository.
   */
  using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;
namespace Minevan.Rentalin.Client.Actions
{
	public class SgClRepositoryAction : SgRepositoryAction
	{
		public SgClRepositoryAction (SgActionName aActionName) :
		base (aActionName)
		{
		}


		/// <summary>
		/// Shows the repository wizard for the folder passed in aData. Once OK is pressed, it
		/// copies the name, description, DBMS type and connection fields into a new model whose ID
		/// is 0. It returns null when the edition is not PRO, when the wizard is cancelled, or when
		/// the name is already used in the same folder. Otherwise it returns the model rebuilt from
		/// the server's reply.
		/// </summary>
		protected override object	ExecuteNew (object aSource, object aData)
		{
          if (SgClApplication.Application.Edition != SgEdition.PRO)
            return null;
			SgClRepositoryWizardForm repositoryWizardForm;
			repositoryWizardForm = new SgClRepositoryWizardForm ((SgFolderModel)aData);
			repositoryWizardForm.ShowDialog ();

			if (!repositoryWizardForm.OkPressed)
				return null;
			
			SgRepositoryModel repositoryModel = new SgRepositoryModel (0);
			
			// One clock reading feeds both the creation fields and the last-change fields, so all
			// four values agree for a new repository.
			DateTime now = DateTime.Now;
			
			// FolderID is set only when aData is a folder; otherwise it keeps the constructor's
			// value. Whichever value it holds also chooses which folder's repositories the name
			// check below scans.
			if (aData is SgFolderModel)
			{				
				SgFolderModel folderModel = (SgFolderModel) aData;
				repositoryModel.FolderID = folderModel.ID;
			}
			repositoryModel.Name = repositoryWizardForm.WizardControl.NamePage.NameTextBox.Text.Trim();
			repositoryModel.Description = repositoryWizardForm.WizardControl.NamePage.DescriptionTextArea.Text.Trim();
			
			repositoryModel.UserName = repositoryWizardForm.WizardControl.RepositoryParametersWizardPage.RepositoryConnectionParameters.DbUserName.Trim();
			repositoryModel.UserPassword = repositoryWizardForm.WizardControl.RepositoryParametersWizardPage.RepositoryConnectionParameters.DbUserPassword.Trim();
			repositoryModel.Server = repositoryWizardForm.WizardControl.RepositoryParametersWizardPage.RepositoryConnectionParameters.DbIPAddress.Trim();
			repositoryModel.Type = repositoryWizardForm.WizardControl.TypeWizardPage.Dbms;
			repositoryModel.Port = repositoryWizardForm.WizardControl.RepositoryParametersWizardPage.RepositoryConnectionParameters.DbPort.Trim();
			repositoryModel.Timeout = repositoryWizardForm.WizardControl.RepositoryParametersWizardPage.RepositoryConnectionParameters.DbTimeout;
			repositoryModel.DbName = repositoryWizardForm.WizardControl.RepositoryParametersWizardPage.RepositoryConnectionParameters.DbName.Trim();
			repositoryModel.CreationDate = SgDateTimeTools.ToIntDate (now);
			repositoryModel.CreationTime = SgDateTimeTools.ToIntTime (now);
			repositoryModel.LastChangeDate = SgDateTimeTools.ToIntDate (now);
			repositoryModel.LastChangeTime = SgDateTimeTools.ToIntTime (now);
			repositoryModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;
			// The names were trimmed and string.Equals compares them case-sensitively, so "Ventas"
			// and "ventas" do not count as duplicates.
			foreach(SgRepositoryModel r in SgMainModel.MainModel.RepositoryModelManager.GetModelsByFolderID(repositoryModel.FolderID))
			{
				if(repositoryModel.Name.Equals(r.Name) && r.ID != repositoryModel.ID)
				{
					MessageBox.Show("No se puede crear el repositorio con el nombre de " + r.Name +
					                ".\nYa existe un repositorio en esta carpeta con ese nombre",  "Error al crear el repositorio", MessageBoxButtons.OK);
					return null;
				}
			}
			XmlDocument xmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction (SgActionName.REPOSITORY_NEW,
				                          repositoryModel,
				                          true);
			
			
			// The model is rebuilt from the root element of the server's XML reply, so the caller
			// gets the server's version rather than the local copy with ID 0.
			repositoryModel = new SgRepositoryModel (xmlDocument.DocumentElement, null);
			return repositoryModel;
		}


		/// <summary>
		/// Deletes the repository in aData. When the call comes from an IDxControl, it first
		/// refuses if any data mart reads from or writes to the repository, and then asks Yes/No.
		/// From any other source both checks are skipped and the delete is sent directly. It
		/// returns the deleted model, or null when the delete is blocked or declined.
		/// </summary>
		protected override object	ExecuteDelete (object aSource, object aData)
		{
			SgRepositoryModel repositoryModel = (SgRepositoryModel) aData;
			
			if (aSource is IDxControl)
			{
				IDxControl dxControl = (IDxControl) aSource;
			
				IList datamartModels = ((IDxModelManager) SgMainModel.MainModel.DataMartModelManager).GetModels();
				
				ArrayList datamartsSourceRepository = new ArrayList ();
				ArrayList datamartsTargetRepository = new ArrayList ();
				
				// Because of the else-if, a data mart that both reads from and writes to this
				// repository is listed once, under the source list only.
				foreach (SgDataMartModel dm in datamartModels)
				{
					if (dm.SourceRepositoryIDs.ContainsKey (repositoryModel.ID))
					{
						datamartsSourceRepository.Add (dm.Name);
					}
					else if (dm.TargetRepositoryID == repositoryModel.ID)
					{
						datamartsTargetRepository.Add (dm.Name);
					}
				}
				
				// Any listed data mart blocks the delete completely: the user only sees an
				// informational message and nothing is sent to the server.
				if (datamartsSourceRepository.Count > 0 || datamartsTargetRepository.Count > 0)
				{
					
					string message = CreateMessage (datamartsSourceRepository, datamartsTargetRepository);
					
					MessageBox.Show (dxControl.ContainerForm, message, "Módulos de información afectados", MessageBoxButtons.OK,
						MessageBoxIcon.Information);
					return null;
				}
				else
				{	
					DialogResult result = MessageBox.Show (dxControl.ContainerForm, "¿Está seguro de que desea eliminar \"" + repositoryModel + "\"?",
						"Confirmar eliminación de repositorio", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					
					if (result != DialogResult.Yes)
						return null;
				}
			}

			SgClApplication.Application.CommunicationManager.ExecuteAction (SgActionName.REPOSITORY_DELETE,
				repositoryModel, true);

			return repositoryModel;
		}
		
		/// <summary>
		/// Opens the properties form on the selected repository. On OK it builds a fresh model that
		/// keeps the original ID, folder, creator and creation timestamp. It takes the name,
		/// description and connection settings from the form and stamps the current time as the
		/// last change. A name used by another repository in the same folder cancels the change;
		/// otherwise REPOSITORY_MODIFY is sent and the new model is returned.
		/// </summary>
		protected override object	ExecuteProperties (object aSource, object aData)
		{
			if (SgClApplication.Application.Edition != SgEdition.PRO)
				return null;
			
			SgRepositoryModel sourceRepositoryModel = (SgRepositoryModel) aData;
			
			SgRepositoryModel repositoryModel = new SgRepositoryModel (0);
			
			SgClRepositoryPropertiesForm repositoryPropertiesForm = new SgClRepositoryPropertiesForm (sourceRepositoryModel);

			repositoryPropertiesForm.ShowDialog ();
			
			if (!repositoryPropertiesForm.OkPressed)
				return null;
			
			repositoryModel.ID = sourceRepositoryModel.ID;
			repositoryModel.FolderID = sourceRepositoryModel.FolderID;
			repositoryModel.CreationUserID = sourceRepositoryModel.CreationUserID;
			repositoryModel.CreationDate = sourceRepositoryModel.CreationDate;
			repositoryModel.CreationTime = sourceRepositoryModel.CreationTime;
			repositoryModel.Description = repositoryPropertiesForm.GeneralTabPage.Description;
			repositoryModel.Name  = repositoryPropertiesForm.GeneralTabPage.Name;
			repositoryModel.LastChangeDate = SgDateTimeTools.ToIntDate (DateTime.Now);
			repositoryModel.LastChangeTime = SgDateTimeTools.ToIntTime (DateTime.Now);
			repositoryModel.Server = repositoryPropertiesForm.PropertiesTabPage.Server; 
			repositoryModel.Type = repositoryPropertiesForm.PropertiesTabPage.Type;
			repositoryModel.DbName = repositoryPropertiesForm.PropertiesTabPage.DbName; 
			repositoryModel.Port = repositoryPropertiesForm.PropertiesTabPage.Port;
			repositoryModel.UserName = repositoryPropertiesForm.PropertiesTabPage.UserName;
			repositoryModel.UserPassword = repositoryPropertiesForm.PropertiesTabPage.UserPassword;
			repositoryModel.Timeout = repositoryPropertiesForm.PropertiesTabPage.TimeOut;
			// The r.ID check lets a repository keep its own name. Only a different repository in
			// the same folder with the identical name blocks the rename.
			foreach(SgRepositoryModel r in SgMainModel.MainModel.RepositoryModelManager.GetModelsByFolderID(repositoryModel.FolderID))
			{
				if(repositoryModel.Name.Equals(r.Name) && r.ID != repositoryModel.ID)
				{
					MessageBox.Show("No se puede cambiar el nombre a " + repositoryModel.Name + ". Ya existe un repositorio con el mismo\n"
					+ "nombre. Especifique otro nombre de repositorio",  "Error al cambiar el nombre de repositorio", MessageBoxButtons.OK);
					return null;
				}
			}
			
			SgClApplication.Application.CommunicationManager.ExecuteAction (SgActionName.REPOSITORY_MODIFY, repositoryModel, true);
			return repositoryModel;
		}

		/// <summary>
		/// Builds the refusal text: a fixed first line, then, for each non-empty list, a heading
		/// and one tab-indented line per data mart name. Example: one source mart "A" and no target
		/// marts give the first line, the source heading and "\tA\n".
		/// </summary>
		private string CreateMessage (ArrayList aDatamartsSourceRepository, ArrayList aDatamartsTargetRepository)
		{
			string message = "No se puede borrar el repositorio\n";
			
			if (aDatamartsSourceRepository.Count > 0)
			{
				message += "Es la fuente de los siguientes módulos de información:\n";
				foreach (string s in aDatamartsSourceRepository)
				{
					message += "\t" + s + "\n";
				}
			}

			if (aDatamartsTargetRepository.Count > 0)
			{
				message += "Es el destino de los siguientes módulos de información:\n";
				foreach (string s in aDatamartsTargetRepository)
				{
					message += "\t" + s + "\n";
				}
			}

			return message;
		}
	}
}
