using System;
using System.Xml;
using System.Windows.Forms;

using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;

namespace Minevan.Rentalin.Client.Actions
{
	/// <summary>
	/// Tool project actions of the client: a new project of a tool (the server gives it a copy
	/// of the tool's files), delete, and the tool node's "Propiedades".
	/// </summary>
	public class SgClToolProjectAction : SgToolProjectAction
	{
		#region Constructors

		/// <summary>
		/// Creates the action for the given name.
		/// </summary>
		public SgClToolProjectAction(SgActionName aActionName) : base(aActionName) { }

		#endregion

		#region Protected methods

		/// <summary>
		/// Asks the name of a new project of the given tool and creates it on the server.
		/// </summary>
		/// <param name="aData">the tool (SgToolModel) the project belongs to</param>
		/// <returns>the project the server created, or null</returns>
		protected override object ProcessNew(object aSource, object aData)
		{
			SgToolModel lToolModel = aData as SgToolModel;
			// Data other than a tool returns null before any dialog is shown.
			if (lToolModel == null) return null;

			// The stamps are taken before the dialog opens. They mark when the form was shown, not
			// when OK was pressed.
			DateTime lNow = DateTime.Now;
			SgToolProjectModel lProjectModel = new SgToolProjectModel(0);
			lProjectModel.ToolID = lToolModel.ID;
			// The name and description stay empty until the form fills them.
			lProjectModel.Name = "";
			lProjectModel.Description = "";
			lProjectModel.CreationDate = lNow.ToIntDate();
			lProjectModel.CreationTime = lNow.ToIntTime();
			lProjectModel.LastChangeDate = lNow.ToIntDate();
			lProjectModel.LastChangeTime = lNow.ToIntTime();
			lProjectModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;

			SgClToolProjectPropertiesForm lForm = new SgClToolProjectPropertiesForm(lProjectModel);
			lForm.ShowDialog();
			if (!lForm.OkPressed) return null;

			lProjectModel.Name = lForm.GeneralTabPage.Name;
			lProjectModel.Description = lForm.GeneralTabPage.Description;

			foreach (SgToolProjectModel lProject in SgMainModel.MainModel.ToolProjectModelManager.GetModels())
			{
				// Names must be unique only within the same tool, so other tools may use the same
				// name. The check is case-sensitive.
				if (lProject.ToolID == lProjectModel.ToolID && lProject.Name.Equals(lProjectModel.Name))
				{
					MessageBox.Show("No se puede crear el proyecto " + lProjectModel.Name + ".\nLa herramienta ya tiene un proyecto con ese nombre", "Error al crear un proyecto");
					return null;
				}
			}

			XmlDocument lResponse = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.ToolProjectNew, lProjectModel, true);
			return new SgToolProjectModel(lResponse.DocumentElement);
		}

		/// <summary>
		/// Asks for confirmation and deletes the project on the server.
		/// </summary>
		protected override object ProcessDelete(object aSource, object aData)
		{
			DialogResult lResult = MessageBox.Show(SgClApplication.Application.MainForm, "¿Está seguro de que desea eliminar el proyecto?", "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (lResult != DialogResult.Yes) return null;
			// aData must be an SgToolProjectModel, or the cast throws.
			SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.ToolProjectDelete, (SgToolProjectModel)aData, true);
			return aData;
		}

		/// <summary>
		/// "Propiedades" of a tool node: the tool's properties. A project itself has none to edit.
		/// </summary>
		protected override object ProcessProperties(object aSource, object aData)
		{
			// Only tool nodes are handled. The result is whatever the ToolProperties action
			// returns: the updated tool or null.
			if (!(aData is SgToolModel)) return null;
			return SgClApplication.Application.ActionController.GetActionByName(SgActionName.ToolProperties).Execute(aSource, aData);
		}

		/// <summary>
		/// No screen opens a whole project: its files are opened one by one.
		/// </summary>
		protected override object ProcessOpen(object aSource, object aData)
		{
			return null;
		}

		#endregion
	}
}
