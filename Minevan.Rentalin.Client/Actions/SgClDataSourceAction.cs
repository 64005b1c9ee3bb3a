/*
 * Handles creating, deleting and editing data source records on the client by showing a modal
 * dialog and then sending the result to the server through the application's communication
 * manager. Creating and editing are available only in the enterprise edition; in other editions
 * they return null without showing anything. Each handler returns null when nothing is sent, for
 * example when the user cancels, a name is already taken in the folder, or the user declines a
 * warning. Before a delete or an edit, the handler collects the reports and tools in the main
 * model that use the data source's ID and asks the user to confirm. A successful edit then
 * re-sends every affected report with an UpdateReport call.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Collections;

using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Actions;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;

namespace Minevan.Rentalin.Client.Actions
{
	/// <summary>
	/// Overrides the new, delete and properties hooks of SgDataSourceAction with dialog-driven
	/// behaviour; each hook returns either a data source model or null.
	/// </summary>
	public class SgClDataSourceAction : SgDataSourceAction
	{
		#region Constructors
		public SgClDataSourceAction(SgActionName aActionName)
			: base(aActionName)
		{
		}
		#endregion Constructors

		#region Protected Methods
		/// <summary>
		/// Creates a data source from the wizard's pages. aSource decides whether the directory
		/// page is forced, and aData, when it is an SgFolderModel, supplies the target folder; the
		/// result is the model the server sends back, or null.
		/// </summary>
		protected override object ExecuteNew(object aSource, object aData)
		{
			if (SgClApplication.Application.Edition != SgEdition.EnterpriseEdition) return null;

			string lText = "";

			// Only menu items contribute text; for any other source lText stays empty, so its
			// StartsWith("&") test below is false.
			if (aSource is DxMenuItem)
			{
				lText = ((DxMenuItem)aSource).Text;
			}

			// The directory page is forced for toolbar buttons and for menu items whose text
			// begins with "&"; a null source never forces it.
			bool lForceDirectoryPage = aSource != null && (aSource is DxToolBarButton || lText.StartsWith("&"));
			
			// Stays 0 unless aData is a folder model, and is passed to the wizard in either case.
			int lFolderID = 0;
			
			if (aData is SgFolderModel)
			{
				lFolderID = ((SgFolderModel)aData).ID;
			}

			SgClDataSourceWizardForm lWizardForm = new SgClDataSourceWizardForm(lForceDirectoryPage,lFolderID);
			lWizardForm.ShowDialog();

			// Closing or cancelling the wizard ends here, before any model is built or any server
			// call is made.
			if (!lWizardForm.OkPressed) return null;

			SgDataSourceModel lDataSourceModel = new SgDataSourceModel(0);
			DateTime lCurrentDateTime = DateTime.Now;

			// The folder passed as aData takes precedence over the directory page; when neither
			// applies, FolderID keeps whatever SgDataSourceModel(0) gave it.
			if (aData is SgFolderModel)
			{
				SgFolderModel lFolderModel = (SgFolderModel)aData;
				lDataSourceModel.FolderID = lFolderModel.ID;
			}
			else if (lForceDirectoryPage)
			{
				SgFolderModel lFolderModel = lWizardForm.WizardControl.DirectoryWizardPage.SelectedFolder;
				lDataSourceModel.FolderID = lFolderModel.ID;
			}

			lDataSourceModel.DbType = lWizardForm.WizardControl.DataSourceParametersWizardPage.DbType;
			lDataSourceModel.DbDbms = lWizardForm.WizardControl.DataSourceParametersWizardPage.DbDbms;
			
			// Name and description are trimmed, so the duplicate check below compares the trimmed
			// name; every other field is copied exactly as entered.
			lDataSourceModel.Name = lWizardForm.WizardControl.DataSourceParametersWizardPage.DataSourceName.Trim();
			lDataSourceModel.Description = lWizardForm.WizardControl.NamePage.DescriptionTextArea.Text.Trim();
			lDataSourceModel.DbName = lWizardForm.WizardControl.DataSourceParametersWizardPage.DbName;
			lDataSourceModel.DbCatalog = lWizardForm.WizardControl.DataSourceParametersWizardPage.DbCatalog;
			lDataSourceModel.DbUserName = lWizardForm.WizardControl.DataSourceParametersWizardPage.DbUserName;
			lDataSourceModel.DbUserPassword = lWizardForm.WizardControl.DataSourceParametersWizardPage.DbUserPassword;
			lDataSourceModel.DbPassword = lWizardForm.WizardControl.DataSourceParametersWizardPage.DbPassword;
			lDataSourceModel.DbIPAddress = lWizardForm.WizardControl.DataSourceParametersWizardPage.DbIPAddress;
			lDataSourceModel.DbPort = lWizardForm.WizardControl.DataSourceParametersWizardPage.DbPort;
			lDataSourceModel.CsCommandText = lWizardForm.WizardControl.DataSourceParametersWizardPage.CsCommandText;
			lDataSourceModel.CsDataMember = lWizardForm.WizardControl.DataSourceParametersWizardPage.CsDataMember;
			lDataSourceModel.CsConnectionString = lWizardForm.WizardControl.DataSourceParametersWizardPage.CsConnectionString;
			lDataSourceModel.CsProvider = lWizardForm.WizardControl.DataSourceParametersWizardPage.CsProvider;
			lDataSourceModel.CsIsUseConnectionString = lWizardForm.WizardControl.DataSourceParametersWizardPage.CsIsUseConnectionString;
			lDataSourceModel.CsIsWinAuth = lWizardForm.WizardControl.DataSourceParametersWizardPage.CsIsWinAuth;

			// Creation and last-change stamps come from the same DateTime.Now value, so a new
			// record starts with identical pairs.
			lDataSourceModel.CubeID = 0;
			lDataSourceModel.CreationDate = SgDateTimeTools.ToIntDate(lCurrentDateTime);
			lDataSourceModel.CreationTime = SgDateTimeTools.ToIntTime(lCurrentDateTime);
			lDataSourceModel.LastChangeDate = SgDateTimeTools.ToIntDate(lCurrentDateTime);
			lDataSourceModel.LastChangeTime = SgDateTimeTools.ToIntTime(lCurrentDateTime);
			lDataSourceModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;

			// Names are compared only within the target folder, using ordinal, case-sensitive
			// string.Equals: "Ventas" and "ventas" can coexist, but two "Ventas" cannot.
			foreach (SgDataSourceModel lExistingDataSource in SgMainModel.MainModel.DataSourceModelManager.GetModelsByFolderID(lDataSourceModel.FolderID))
			{
				if (lDataSourceModel.Name.Equals(lExistingDataSource.Name))
				{
					System.Windows.Forms.MessageBox.Show("No se pudo crear la fuente de datos con el nombre  " +
							"de " + lExistingDataSource.Name + ". Ya existe una\n" +
							"fuente de datos con el mismo nombre en la carpeta",
						"Error al crear la fuente de datos",
						MessageBoxButtons.OK);
					
					return null;
				};
			}	
			
			// The model is rebuilt from the server reply's document element, so the caller
			// receives the server's version rather than the local one.
			XmlDocument lXmlDocument = SgClApplication.Application.CommunicationManager.
				ExecuteAction(SgActionName.InsertDataSource,lDataSourceModel,true);
			
			lDataSourceModel = new SgDataSourceModel(lXmlDocument.DocumentElement, null);
			
			return lDataSourceModel;
		}

		/// <summary>
		/// Deletes a data source only when aSource is an IDxControl; any other source returns null
		/// without a prompt. aData is cast to SgDataSourceModel unconditionally.
		/// </summary>
		protected override object ExecuteDelete(object aSource, object aData)
		{
			SgDataSourceModel lDataSourceModel = (SgDataSourceModel)aData;

			if (aSource is IDxControl)
			{
				IDxControl lControl = (IDxControl)aSource;
				// The confirmation box is owned by the control's container form; any answer other
				// than Yes falls through to the final return null.
				DialogResult lDialogResult = MessageBox.Show(lControl.ContainerForm,
					"¿Está seguro de que desea eliminar \"" + lDataSourceModel.Name + "\"?",
					"Confirmar eliminación de fuente de datos", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

				if (lDialogResult == DialogResult.Yes)
				{
					SgMainModel lMainModel = (SgMainModel)SgClApplication.Application.MainModel;
					ISgReportBookModelManager lReportBookModelManager = lMainModel.ReportBookModelManager;
					IList lReportBookModelList = lReportBookModelManager.GetModels();
					ISgReportModelManager lReportModelManager = lMainModel.ReportModelManager;
					IList lReportModelList = lReportModelManager.GetModels();
					ISgToolModelManager lToolModelManager = lMainModel.ToolModelManager;
					IList lToolModelList = lToolModelManager.GetModels();
					string lMessageReport = "";

					// A report whose DataSourceID matches is listed under the first report book
					// with its ReportBookID; if no book matches, the report is silently left out
					// of the message.
					foreach (SgReportModel lReportModel in lReportModelList)
					{
						if (lReportModel.DataSourceID == lDataSourceModel.ID)
						{
							foreach (SgReportBookModel lReportBookModel in lReportBookModelList)
							{
								if (lReportModel.ReportBookID == lReportBookModel.ID)
								{
									lMessageReport += "Reporte: " + lReportModel.Name + " del libro de reportes: " + lReportBookModel.Name + "\n";
									break;
								}
							}
						}
					}
					string lMessageTool = "";
					// Tools are listed when their DatasourceIDs collection contains this data
					// source's ID.
					foreach (SgToolModel lToolModel in lToolModelList)
					{
						if (lToolModel.DatasourceIDs.Count > 0 && lToolModel.DatasourceIDs.Contains(lDataSourceModel.ID))
						{
							lMessageTool += "Herramienta: " + lToolModel.Name + "\n";
						}
					}
					// The second warning appears only when something depends on the data source;
					// otherwise the first Yes is enough to delete.
					bool lDelete = true;
					if (!lMessageReport.Equals("") || !lMessageTool.Equals(""))
					{
						string lMessageShow="";
						if (!lMessageReport.Equals(""))
						{
							lMessageShow += "Los siguientes reportes serán borradas:\n" + lMessageReport;
						}
						if (!lMessageTool.Equals(""))
						{
							lMessageShow += "Las siguientes herramientas seran modificadas:\n" + lMessageTool;
						}
						// OK proceeds with the delete; Cancel or closing the box aborts it.
						if(DialogResult.OK == System.Windows.Forms.MessageBox.Show(lMessageShow,
								"Confirmación del borrado", 
								MessageBoxButtons.OKCancel,
								MessageBoxIcon.Warning,
								MessageBoxDefaultButton.Button1) )
						{
							lDelete = true;
						}
						else
						{
							lDelete = false;
						}
					}
					if (!lDelete)
					{
						return null;
					}
					
					// Only the DeleteDataSource request is sent from here, and the method returns
					// the model it was given rather than a reply from the server.
					SgClApplication.Application.CommunicationManager.ExecuteAction(
						SgActionName.DeleteDataSource,lDataSourceModel,true);

					return lDataSourceModel;
				}
			}

			return null;
		}

		/// <summary>
		/// Edits a data source through its properties form. A second model is built from the form,
		/// compared with the original, checked for duplicate names and dependants, then sent as an
		/// update.
		/// </summary>
		protected override object ExecuteProperties(object aSource, object aData)
		{
			if (SgClApplication.Application.Edition != SgEdition.EnterpriseEdition) return null;

			SgDataSourceModel lDataSourceModel = (SgDataSourceModel)aData;

			SgClDataSourcePropertiesForm lPropertiesForm = new SgClDataSourcePropertiesForm(lDataSourceModel);
			lPropertiesForm.ShowDialog();

			if (!lPropertiesForm.OkPressed) return null;

			// This is the same object as aData. If decrypting either password throws, the catch
			// assigns each password property its own value, which runs the setters again, and
			// sends an update for the unedited model before the edit is processed.
			SgDataSourceModel lEncriptSourceModel = (SgDataSourceModel)aData;

			try
			{
				SgCryptographyTools.DecryptText(lEncriptSourceModel.DbUserPassword);
				SgCryptographyTools.DecryptText(lEncriptSourceModel.DbPassword);
			}
			catch (Exception)
			{
				lEncriptSourceModel.DbUserPassword = lEncriptSourceModel.DbUserPassword;
				lEncriptSourceModel.DbPassword = lEncriptSourceModel.DbPassword;
				
				SgClApplication.Application.CommunicationManager.ExecuteAction(
					SgActionName.UpdateDataSource,lEncriptSourceModel,true);
			}
			


			// The ID, FolderID and creation stamps are carried over from the original, while the
			// last-change stamp and CreationUserID come from now and from the current session.
			SgDataSourceModel lDataSourceModel2 = new SgDataSourceModel(0);
			DateTime lCurrentDateTime = System.DateTime.Now;

			lDataSourceModel2.ID = ((SgDataSourceModel)aData).ID;
			lDataSourceModel2.FolderID = ((SgDataSourceModel)aData).FolderID;
			lDataSourceModel2.DbType = lPropertiesForm.DataSourceParametersTabPage.DbType;
			lDataSourceModel2.DbDbms = lPropertiesForm.DataSourceParametersTabPage.DbDbms;

			lDataSourceModel2.Name = lPropertiesForm.GeneralTabPage.Name;
			lDataSourceModel2.Description = lPropertiesForm.GeneralTabPage.Description;
			lDataSourceModel2.DbName = lPropertiesForm.DataSourceParametersTabPage.DbName;
			lDataSourceModel2.DbCatalog = lPropertiesForm.DataSourceParametersTabPage.DbCatalog;
			lDataSourceModel2.DbUserName = lPropertiesForm.DataSourceParametersTabPage.DbUserName;
			lDataSourceModel2.DbUserPassword = lPropertiesForm.DataSourceParametersTabPage.DbUserPassword;
			lDataSourceModel2.DbPassword = lPropertiesForm.DataSourceParametersTabPage.DbPassword;
			lDataSourceModel2.DbIPAddress = lPropertiesForm.DataSourceParametersTabPage.DbIPAddress;
			lDataSourceModel2.DbPort = lPropertiesForm.DataSourceParametersTabPage.DbPort;
			lDataSourceModel2.CsCommandText = lPropertiesForm.DataSourceParametersTabPage.CsCommandText;
			lDataSourceModel2.CsDataMember = lPropertiesForm.DataSourceParametersTabPage.CsDataMember;
			lDataSourceModel2.CsConnectionString = lPropertiesForm.DataSourceParametersTabPage.CsConnectionString;
			lDataSourceModel2.CsProvider = lPropertiesForm.DataSourceParametersTabPage.CsProvider;
			lDataSourceModel2.CsIsUseConnectionString = lPropertiesForm.DataSourceParametersTabPage.CsIsUseConnectionString;
			lDataSourceModel2.CsIsWinAuth = lPropertiesForm.DataSourceParametersTabPage.CsIsWinAuth;
			lDataSourceModel2.CreationDate = ((SgDataSourceModel)aData).CreationDate;
			lDataSourceModel2.CreationTime = ((SgDataSourceModel)aData).CreationTime;
			lDataSourceModel2.LastChangeDate = SgDateTimeTools.ToIntDate(lCurrentDateTime);
			lDataSourceModel2.LastChangeTime = SgDateTimeTools.ToIntTime(lCurrentDateTime);
			lDataSourceModel2.CreationUserID = SgClApplication.Application.SessionModel.UserID;

			// When SgDataSourceModel.Equals finds no change, nothing further is sent and null is
			// returned.
			if (((SgDataSourceModel)aData).Equals(lDataSourceModel2))
			{
				return null;
			}
			
			// The model's own ID is excluded, so saving under its existing name passes; only
			// another record in the same folder with that name blocks the rename.
			foreach (SgDataSourceModel lExistingDataSource in SgMainModel.MainModel.DataSourceModelManager.GetModelsByFolderID(lDataSourceModel2.FolderID))
			{
				if (lDataSourceModel2.Name.Equals(lExistingDataSource.Name) && lDataSourceModel2.ID != lExistingDataSource.ID)
				{
					System.Windows.Forms.MessageBox.Show("No se puede cambiar el nombre a " + lExistingDataSource.Name + ". Ya Existe una\n"+
														"fuente de datos con el mismo nombre. Especifique otro nombre de fuente de datos",
														"Error al cambiar el nombre de una fuente de datos",
														MessageBoxButtons.OK);
					return null;
				}
			}
			
			// Matching reports are also kept in lReportModels so they can be re-sent after the
			// data source update.
			SgMainModel lMainModel = (SgMainModel)SgClApplication.Application.MainModel;
			ISgReportBookModelManager lReportBookModelManager = lMainModel.ReportBookModelManager;
			IList lReportBookModelList = lReportBookModelManager.GetModels();
			ISgReportModelManager lReportModelManager = lMainModel.ReportModelManager;
			IList lReportModelList = lReportModelManager.GetModels();
			ISgToolModelManager lToolModelManager = lMainModel.ToolModelManager;
			IList lToolModelList = lToolModelManager.GetModels();
			string lMessageReport = "";
			ArrayList lReportModels = new ArrayList();
			foreach (SgReportModel lReportModel in lReportModelList)
			{
				if (lReportModel.DataSourceID == lDataSourceModel2.ID)
				{
					lReportModels.Add(lReportModel);
					foreach (SgReportBookModel lReportBookModel in lReportBookModelList)
					{
						if (lReportModel.ReportBookID == lReportBookModel.ID)
						{
							lMessageReport += "Reporte: " + lReportModel.Name + " del libro de reportes: " + lReportBookModel.Name + "\n";
							break;
						}
					}
				}
			}
			string lMessageTool = "";
			foreach (SgToolModel lToolModel in lToolModelList)
			{
				if (lToolModel.DatasourceIDs.Count > 0 && lToolModel.DatasourceIDs.Contains(lDataSourceModel2.ID))
				{
					lMessageTool += "Herramienta: " + lToolModel.Name + "\n";
				}
			}
			// Here lDelete means "go ahead with the update"; it becomes false only when the
			// warning is shown and not answered with OK.
			bool lDelete = true;
			if (!lMessageReport.Equals("") || !lMessageTool.Equals(""))
			{
				string lMessageShow="";
				if (!lMessageReport.Equals(""))
				{
					lMessageShow += "Los siguientes reportes serán modificados:\n" + lMessageReport;
				}
				if (!lMessageTool.Equals(""))
				{
					lMessageShow += "Las siguientes herramientas seran afectadas:\n" + lMessageTool;
				}
				if(DialogResult.OK == System.Windows.Forms.MessageBox.Show(lMessageShow,
					"Confirmación de la modificación", 
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.Warning,
					MessageBoxDefaultButton.Button1) )
				{
					lDelete = true;
				}
				else
				{
					lDelete = false;
				}
			}
			if (!lDelete)
			{
				return null;
			}

			// The returned model is rebuilt from the update reply, as in ExecuteNew.
			XmlDocument lXmlDocument = SgClApplication.Application.CommunicationManager.
				ExecuteAction(SgActionName.UpdateDataSource,lDataSourceModel2,true);

			lDataSourceModel2 = new SgDataSourceModel(lXmlDocument.DocumentElement, null);
			
			// Each dependent report is copied field by field into a new SgReportModel(0) and sent
			// with UpdateReport, one call per report and in list order, after the data source
			// update has been sent.
			foreach (SgReportModel lReportModel in lReportModels)
			{
				SgReportModel lReportModelCopy = new SgReportModel(0);

				lReportModelCopy.ID = lReportModel.ID;
				lReportModelCopy.ReportBookID = lReportModel.ReportBookID;
				lReportModelCopy.Name = lReportModel.Name;
				lReportModelCopy.Description = lReportModel.Description;
				lReportModelCopy.Type = lReportModel.Type;
				lReportModelCopy.DataSourceType = lReportModel.DataSourceType;
				lReportModelCopy.DataSourceID = lReportModel.DataSourceID;
				lReportModelCopy.DataSourceReportID = lReportModel.DataSourceReportID;
				lReportModelCopy.Left = lReportModel.Left;
				lReportModelCopy.Top = lReportModel.Top;
				lReportModelCopy.Width = lReportModel.Width;
				lReportModelCopy.Height = lReportModel.Height;
				lReportModelCopy.DockPosition = lReportModel.DockPosition;
				lReportModelCopy.CreationDate = lReportModel.CreationDate;
				lReportModelCopy.CreationTime = lReportModel.CreationTime;
				lReportModelCopy.LastChangeDate = lReportModel.LastChangeDate;
				lReportModelCopy.LastChangeTime = lReportModel.LastChangeTime;
				lReportModelCopy.CreationUserID = lReportModel.CreationUserID;
				lReportModelCopy.AccessLevel = lReportModel.AccessLevel;
				lReportModelCopy.AutoUpdate = lReportModel.AutoUpdate;
				lReportModelCopy.Code = lReportModel.Code;
				lReportModelCopy.Parameters = lReportModel.Parameters;
				
				SgClApplication.Application.CommunicationManager.
					ExecuteAction(SgActionName.UpdateReport,lReportModelCopy,true);

			}

			// Returns the server's version of the data source; the replies to the report updates
			// are not read.
			return lDataSourceModel2;
		}
		#endregion Protected Methods
	}
}
