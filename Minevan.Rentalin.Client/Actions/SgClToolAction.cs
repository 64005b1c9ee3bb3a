/*
 * Client side of the tool actions. New and properties open a form, check the name against the
 * locally loaded tools, and stamp dates and times on a tool model. They then pack it, with
 * optional file content, into an XML-serializable list sent through the communication manager, and
 * the server's XML reply becomes the returned model. Delete asks for confirmation, then forwards
 * the model. A null return means the user cancelled or a duplicate name was found, or, for
 * properties, that the server replied NULL.
 */
using System;
using System.Xml;
using System.Windows.Forms;

using Minevan.Core.Data;

using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;

namespace Minevan.Rentalin.Client.Actions
{
	/// <summary>
	/// Tool actions of the client: new tool (wizard), tool properties and delete.
	/// </summary>
	public class SgClToolAction : SgToolAction
	{
		#region Constructors

		/// <summary>
		/// Creates the action for the given name.
		/// </summary>
		public SgClToolAction(SgActionName aActionName) : base(aActionName) { }

		#endregion

		#region Protected methods

		/// <summary>
		/// Runs the tool wizard and sends the new tool with its file to the server.
		/// </summary>
		/// <returns>the tool the server created, or null</returns>
		protected override object ProcessNew(object aSource, object aData)
		{
			SgClToolWizardForm lForm = new SgClToolWizardForm();
			lForm.ShowDialog();
			// Cancelling the wizard returns null before any check or server call.
			if (!lForm.OkPressed) return null;

			string lName = lForm.WizardControl.NameWizardPage.NameTextBox.Text.Trim();
			// The match is exact and case-sensitive, and only the entered name is trimmed.
			foreach (SgToolModel lTool in SgMainModel.MainModel.ToolModelManager.GetModels())
			{
				if (lTool.Name.Equals(lName))
				{
					MessageBox.Show("No se puede crear la herramienta con el nombre de " + lName + ".\nYa existe una herramienta con ese nombre", "Error al crear una herramienta");
					return null;
				}
			}

			DateTime lNow = DateTime.Now;
			// Built with ID 0. The caller gets the model rebuilt from the server's reply, not this
			// instance.
			SgToolModel lToolModel = new SgToolModel(0);
			lToolModel.Name = lName;
			lToolModel.Description = lForm.WizardControl.NameWizardPage.DescriptionTextArea.Text.Trim();
			lToolModel.Type = SgToolType.ExcelFile;
			lToolModel.DatasourceIDs = lForm.WizardControl.ParameterWizardPage.DataSourcesList;
			// A single DateTime.Now reading stamps both creation and last change, so the two pairs
			// are equal.
			lToolModel.CreationDate = lNow.ToIntDate();
			lToolModel.CreationTime = lNow.ToIntTime();
			lToolModel.LastChangeDate = lNow.ToIntDate();
			lToolModel.LastChangeTime = lNow.ToIntTime();
			lToolModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;

			DxXmlSerializableArrayList lData = new DxXmlSerializableArrayList();
			lData.Add(lToolModel);
			// The list carries the model first and the file content second. The path text is used
			// untrimmed here, unlike in ProcessProperties.
			lData.Add(new SgToolFileContent(lForm.WizardControl.ParameterWizardPage.ToolFileTextBox.Text));

			XmlDocument lResponse = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.ToolNew, lData, true);
			return new SgToolModel(lResponse.DocumentElement);
		}

		/// <summary>
		/// Asks for confirmation and deletes the tool on the server.
		/// </summary>
		protected override object ProcessDelete(object aSource, object aData)
		{
			DialogResult lResult = MessageBox.Show(SgClApplication.Application.MainForm, "¿Está seguro de que desea eliminar la herramienta?", "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (lResult != DialogResult.Yes) return null;
			SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.ToolDelete, (SgToolModel)aData, true);
			// A confirmed deletion returns the input model, and a No answer returns null.
			return aData;
		}

		/// <summary>
		/// Shows the tool's properties and sends the changes (and a replaced file) to the server.
		/// </summary>
		/// <returns>the updated tool, or null</returns>
		protected override object ProcessProperties(object aSource, object aData)
		{
			SgToolModel lOldModel = (SgToolModel)aData;
			SgClToolPropertiesForm lForm = new SgClToolPropertiesForm(lOldModel);
			lForm.ShowDialog();
			if (!lForm.OkPressed) return null;

			DateTime lNow = DateTime.Now;
			// Builds a separate copy from the old model's XML, so the instance the caller passed
			// stays unchanged if the action stops early.
			SgToolModel lToolModel = new SgToolModel(lOldModel.Serialize().DocumentElement);
			lToolModel.Name = lForm.GeneralTabPage.Name;
			lToolModel.Description = lForm.GeneralTabPage.Description;
			lToolModel.DatasourceIDs = lForm.ToolParametersTabPage.ParametersPage.DataSourcesList;
			lToolModel.LastChangeDate = lNow.ToIntDate();
			lToolModel.LastChangeTime = lNow.ToIntTime();

			foreach (SgToolModel lTool in SgMainModel.MainModel.ToolModelManager.GetModels())
			{
				// The tool's own ID is skipped, so keeping its current name is allowed.
				if (lTool.Name.Equals(lToolModel.Name) && lTool.ID != lToolModel.ID)
				{
					MessageBox.Show("No se puede cambiar el nombre a " + lToolModel.Name + ".\nYa existe una herramienta con ese nombre", "Error al cambiar el nombre de la herramienta");
					return null;
				}
			}

			DxXmlSerializableArrayList lData = new DxXmlSerializableArrayList();
			lData.Add(lToolModel);
			string lFilePath = lForm.ToolParametersTabPage.ParametersPage.ToolFileTextBox.Text.Trim();
			// An empty path sends the model alone, with no file content.
			if (lFilePath != "")
				lData.Add(new SgToolFileContent(lFilePath));

			XmlDocument lResponse = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.ToolProperties, lData, true);
			// A root element named NULL in the server's reply makes the action return null instead
			// of a model.
			if (lResponse.DocumentElement.Name == "NULL") return null;
			return new SgToolModel(lResponse.DocumentElement);
		}

		#endregion
	}
}
