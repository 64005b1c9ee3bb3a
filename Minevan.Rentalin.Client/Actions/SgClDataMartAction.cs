/*
 * Client-side handling of data mart actions: creating one through a wizard, deleting, editing
 * properties, saving it to an XML file, and sending an XML file to the server to get back an
 * update file. Each handler collects input from a modal form or file dialog, builds an
 * SgDataMartModel, and passes it to the communication manager's ExecuteAction under a matching
 * action name. Before a create or rename is sent, the name is checked against other data marts in
 * the same folder. Handlers return null when the user cancels or nothing is sent, so callers can
 * tell that nothing changed.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Core.App;
using Minevan.Core.Data;

using Minevan.Rentalin.Client.UI;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.App;

using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

using Minevan.Rentalin.Common.Tools;
using System.Text;
using System.Threading;

namespace Minevan.Rentalin.Client.Actions
{
	public class SgClDataMartAction : SgDataMartAction
	{
		public SgClDataMartAction(SgActionName aActionName)
			: base(aActionName)
		{
		}

		#region Execute

		protected override Object ExecuteNew(Object aSource, Object aData)
		{
			// Creation is only offered in the Standard edition. Any other edition returns null
			// before the wizard opens.
			if (SgClApplication.Application.Edition != SgEdition.Standard) return null;

			// The directory page is shown only when the action comes from a toolbar button, where
			// no folder comes with the call.
			Boolean vShowDirectory = aSource is DxToolBarButton;
			SgClDataMartWizardForm vDataMartWizardForm;
			SgDataMartModel vDataMartModel;
			SgFolderModel vFolderModel;
			DateTime vDateTime;

			// The cast requires aData to be null or an SgFolderModel. Any other object throws
			// here, before the wizard opens.
			vDataMartWizardForm = new SgClDataMartWizardForm((SgFolderModel)aData);
			vDataMartWizardForm.DataMartWizardControl.ShowDirectory = vShowDirectory;
			vDataMartWizardForm.ShowDialog();

			if (!vDataMartWizardForm.OkPressed)
				return null;

			vDataMartModel = new SgDataMartModel();
			vDateTime = DateTime.Now;

			// A folder passed in wins over the wizard's directory page. If there is neither,
			// FolderID keeps the model's default value.
			if (aData is SgFolderModel)
			{
				vFolderModel = (SgFolderModel)aData;
				vDataMartModel.FolderID = vFolderModel.ID;
			}
			else if (vShowDirectory)
			{
				vFolderModel =
					vDataMartWizardForm.DataMartWizardControl.DirectoryWizardPage.SelectedFolder;
				vDataMartModel.FolderID = vFolderModel.ID;
			}

			// The creation and last-change stamps come from the same DateTime.Now reading, so a
			// new data mart starts with identical creation and change values.
			vDataMartModel.CreationDate = SgDateTimeTools.ToIntDate(vDateTime);
			vDataMartModel.CreationTime = SgDateTimeTools.ToIntTime(vDateTime);

			vDataMartModel.LastChangeDate = SgDateTimeTools.ToIntDate(vDateTime);
			vDataMartModel.LastChangeTime = SgDateTimeTools.ToIntTime(vDateTime);

			vDataMartModel.CreationUserID =
				SgClApplication.Application.SessionModel.UserID;

			vDataMartModel.CanBeModified = true;
			vDataMartModel.Name =
				vDataMartWizardForm.DataMartWizardControl.NamePage.NameTextBox.Text.Trim();
			vDataMartModel.Description =
				vDataMartWizardForm.DataMartWizardControl.NamePage.DescriptionTextArea.Text.Trim();
			vDataMartModel.TargetRepositoryID =
				vDataMartWizardForm.DataMartWizardControl.DataMartTargetWizardPage.TargetRepository.ID;
			// The code is the encrypted text of the fixed prefix followed by the folder ID.
			// ExecuteProperties rebuilds the same text when decryption fails. For folder 12, the
			// plain text is "MINEVAN@12".
			vDataMartModel.Code = SgCryptographyTools.EncryptText("MINEVAN@" + vDataMartModel.FolderID + "");

			// External data marts keep no source repositories. Only the Mixed type copies the
			// sources chosen in the wizard, each added with its ID as both key and value.
			if (vDataMartWizardForm.DataMartWizardControl.NamePage.DataMartExternalSourcesCheckBox.Checked)
			{
				vDataMartModel.Type = SgDataMartType.External;
			}
			else
			{
				vDataMartModel.Type = SgDataMartType.Mixed;

				foreach (SgRepositoryModel vRepositoryModel in vDataMartWizardForm.DataMartWizardControl.DataMartSourcesWizardPage.SourceRepositoryModels)
				{
					vDataMartModel.SourceRepositoryIDs.Add(vRepositoryModel.ID, vRepositoryModel.ID);
				}
			}

			Hashtable vDataMartParametersHashtable = vDataMartWizardForm.DataMartWizardControl.DataMartParamsWizardPage.Parameters;
			foreach (string vKey in vDataMartParametersHashtable.Keys)
			{
				vDataMartModel.Parameters.Add(vKey, vDataMartParametersHashtable[vKey]);
			}

			#region Verify that doesn't exist a DataMart with the same name

			// The name check is exact and case-sensitive, and it compares against the trimmed
			// wizard name. "Sales" and "sales" may therefore coexist in one folder.
			foreach (SgDataMartModel vDataMartModelT in SgMainModel.MainModel.DataMartModelManager.GetModelsByFolderID(vDataMartModel.FolderID))
			{
				if (vDataMartModelT.Name.Equals(vDataMartModel.Name))
				{
					System.Windows.Forms.MessageBox.Show("No se puede crear el módulo de información con el nombre de "
						+ vDataMartModelT.Name + ".\n" + "Ya existe un módulo de información con ese nombre",
						"Error al crear el módulo de información",
						System.Windows.Forms.MessageBoxButtons.OK);
					return null;
				}
			}

			#endregion

			// The server's reply is parsed into a new model, and that model is returned instead of
			// the one built here.
			XmlDocument vXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.DatamartCreate, vDataMartModel, true);
			vDataMartModel = new SgDataMartModel(vXmlDocument.DocumentElement);

			return vDataMartModel;
		}

		protected override Object ExecuteDelete(Object aSource, Object aData)
		{
			SgDataMartModel vDataMartModel = (SgDataMartModel)aData;

			// Confirmation is asked only when the source is an IDxControl, so the dialogs have an
			// owner form. Any other source deletes at once, without prompting.
			if (aSource is IDxControl)
			{
				IDxControl vIDxControl = (IDxControl)aSource;
				DialogResult vResult;

				vResult =
					MessageBox.Show(vIDxControl.ContainerForm,
					"¿Está seguro de que desea eliminar \"" + vDataMartModel + "\"?",
					"Confirmar eliminación de Módulo de información",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question);
				// Both dialogs must be answered Yes. Declining either one returns null and sends
				// nothing.
				if (vResult != DialogResult.Yes)
					return null;

				vResult =
					MessageBox.Show(vIDxControl.ContainerForm,
					"Se eliminarán sus trabajos, tareas, bases de datos y reportes asociadas a las bases de datos",
					"¿Proseguir?",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Warning);
				if (vResult != DialogResult.Yes)
					return null;
			}

			SgClApplication.Application.Log.Write(this, "Before invoking DatamartDelete", DxLogLevel.Debug);
			SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.DatamartDelete, vDataMartModel, true);
			DxApplication.Application.Log.Write(this, "After invoking DatamartDelete", DxLogLevel.Debug);

			// The model passed in is returned whether or not anything was asked, telling the
			// caller which data mart was deleted.
			return vDataMartModel;
		}

		protected override Object ExecuteProperties(Object aSource, Object aData)
		{
			SgDataMartModel vDataMartModel = (SgDataMartModel)aData;
			SgClDataMartPropertiesForm vDataMartPropertiesForm;
			DateTime vDateTime;
			vDataMartPropertiesForm = new SgClDataMartPropertiesForm(vDataMartModel);
			vDataMartPropertiesForm.ShowDialog();

			if (!vDataMartPropertiesForm.OkPressed)
				return null;

			// Editions other than Standard may open the form, but their changes are never sent.
			// They return null even after OK.
			if (SgClApplication.Application.Edition == SgEdition.Standard)
			{
				vDateTime = DateTime.Now;

				#region Update Properties

				// A fresh model is built for the update. Identity, creation, folder, type and
				// modifiability are copied from the current model, and name, description,
				// repositories and parameters come from the form.
				SgDataMartModel vDataMartModelProperties = new SgDataMartModel();
				vDataMartModelProperties.ID = vDataMartModel.ID;

				vDataMartModelProperties.CreationDate = vDataMartModel.CreationDate;
				vDataMartModelProperties.CreationTime = vDataMartModel.CreationTime;
				vDataMartModelProperties.CreationUserID = vDataMartModel.CreationUserID;
				vDataMartModelProperties.FolderID = vDataMartModel.FolderID;

				vDataMartModelProperties.CanBeModified = vDataMartModel.CanBeModified;
				vDataMartModelProperties.Type = vDataMartModel.Type;

				vDataMartModelProperties.Name = vDataMartPropertiesForm.GeneralTabPage.Name;
				vDataMartModelProperties.Description = vDataMartPropertiesForm.GeneralTabPage.Description;
				String vDecryptedCode = "";
				try
				{
					// When the stored code cannot be decrypted, it is rebuilt from the prefix and
					// folder ID, the same way ExecuteNew creates it. The result is then encrypted
					// again for the update.
					vDecryptedCode = SgCryptographyTools.DecryptText(vDataMartModel.Code);
				}
				catch (Exception)
				{
					vDecryptedCode = "MINEVAN@" + vDataMartModelProperties.FolderID + "";
				}
				vDataMartModelProperties.Code = SgCryptographyTools.EncryptText(vDecryptedCode);
				//le pregunta al modelo si ya pasó el codigo de desencriptación
				if (vDecryptedCode.StartsWith("MINEVAN") || vDecryptedCode.StartsWith("code"))
				{
					vDataMartModelProperties.TargetRepositoryID = vDataMartPropertiesForm.TargetRepositoryID;
					vDataMartModelProperties.SourceRepositoryIDs = vDataMartPropertiesForm.SourceRepositoriesTabPage.SourceRepositoryIDs;
				}
				else
				{
					vDataMartModelProperties.TargetRepositoryID = vDataMartModel.TargetRepositoryID;
					vDataMartModelProperties.SourceRepositoryIDs = vDataMartModel.SourceRepositoryIDs;
				}
				vDataMartModelProperties.TargetRepositoryID = vDataMartPropertiesForm.TargetRepositoryID;
				vDataMartModelProperties.SourceRepositoryIDs = vDataMartPropertiesForm.SourceRepositoriesTabPage.SourceRepositoryIDs;

				// Only the last-change stamp is renewed. The creation stamp copied above is kept
				// unchanged.
				vDataMartModelProperties.LastChangeDate = SgDateTimeTools.ToIntDate(vDateTime);
				vDataMartModelProperties.LastChangeTime = SgDateTimeTools.ToIntTime(vDateTime);

				Hashtable vDataMartParametersHashtable = vDataMartPropertiesForm.DataMartParamsTabPage.Parameters;
				foreach (string vKey in vDataMartParametersHashtable.Keys)
				{
					vDataMartModelProperties.Parameters.Add(vKey, vDataMartParametersHashtable[vKey]);
				}
				#endregion

				#region Verify that DataMart Properties actually have changed

				// Only keys present in the form's parameter table are compared. Any exception
				// counts as a change, for example a lookup of a missing key or a value that is not
				// a string.
				Boolean isEqual = true;
				foreach (string vKey in vDataMartParametersHashtable.Keys)
				{
					try
					{
						if (!vDataMartModel.Parameters.ContainsKey(vKey))
						{
							isEqual = false;
						}
						if (!((string)vDataMartModel.Parameters[vKey]).Equals(vDataMartParametersHashtable[vKey]))
						{
							isEqual = false;
						}
					}
					catch (Exception)
					{
						isEqual = false;
					}
				}
				// Both the model comparison and the parameter comparison must find no change.
				// Otherwise the update goes on, and an unchanged form returns null without a
				// server call.
				if (vDataMartModel.Equals(vDataMartModelProperties) && isEqual)
				{
					return null;
				}

				#endregion

				#region Verify that doesn't exist a DataMart with the same name

				foreach (SgDataMartModel vDataMartModelT in SgMainModel.MainModel.DataMartModelManager.GetModelsByFolderID(vDataMartModelProperties.FolderID))
				{
					// The data mart's own ID is skipped, so keeping the current name does not trip
					// the duplicate check.
					if (vDataMartModelT.Name.Equals(vDataMartModelProperties.Name) && vDataMartModelT.ID != vDataMartModelProperties.ID)
					{
						System.Windows.Forms.MessageBox.Show("No se puede cambiar el nombre a " + vDataMartModelT.Name + ". Ya existe un módulo de información con\n"
						+ "el mismo nombre. Especifique otro nombre de módulo de información",
						"Error al cambiar el nombre de un módulo de información",
							System.Windows.Forms.MessageBoxButtons.OK);
						return null;
					}
				}

				#endregion

				SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.DatamartPropertiesUpdate, vDataMartModelProperties, true);
				return vDataMartModelProperties;
			}
			else
				return null;
		}

		/// <summary>
		/// Nothing is fetched. The method always returns null.
		/// </summary>
		protected override Object ExecuteRetrieveUpdates(Object aSource, Object aData)
		{
			return null;
		}

		/// <summary>
		/// The data mart passed in is serialized to a user-chosen file. The method returns null
		/// whether or not the file was written.
		/// </summary>
		protected override Object ExecuteSaveData(Object aSource, Object aData)
		{
			SgDataMartModel vDataMartModel = (SgDataMartModel)aData;
			Stream vStream;

			SaveFileDialog saveFileDialog = new SaveFileDialog();

			saveFileDialog.Filter = "Xml files (*.xml)|*.xml|All files (*.*)|*.*";
			saveFileDialog.FilterIndex = 1;
			saveFileDialog.RestoreDirectory = true;
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				if ((vStream = saveFileDialog.OpenFile()) != null)
				{
					StreamWriter vStreamWriter = new StreamWriter(vStream);
					XmlDocument vXmlDocument = vDataMartModel.Serialize();
					// Only the root element's OuterXml is written, so the file has no XML
					// declaration. StreamWriter encodes the text as UTF-8 by default.
					vStreamWriter.Write(vXmlDocument.DocumentElement.OuterXml);
					vStreamWriter.Flush();
					vStream.Close();
				}
			}

			return null;
		}

		/// <summary>
		/// A data mart is read from a chosen XML file and sent to the server. The reply is
		/// collected in blocks, reassembled as XML, and offered for saving.
		/// </summary>
		protected override Object ExecuteCreateUpdateXML(Object aSource, Object aData)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();

			openFileDialog.InitialDirectory = "c:\\";
			openFileDialog.Filter = "Xml files (*.xml)|*.xml|All files (*.*)|*.*";
			openFileDialog.FilterIndex = 1;
			openFileDialog.RestoreDirectory = true;
			Boolean recoveryFile = false;
			SgDataMartModel vDataMartModel = null;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				XmlDocument vXmlDocument = new XmlDocument();
				// With XmlResolver set to null, the loader resolves no external DTDs or entities
				// while reading the user's file.
				vXmlDocument.XmlResolver = null;
				vXmlDocument.Load(openFileDialog.FileName);
				vDataMartModel = new SgDataMartModel(vXmlDocument.DocumentElement);
				recoveryFile = true;
			}

			// Cancelling the open dialog returns null before anything is sent to the server.
			if (!recoveryFile)
			{
				return null;
			}
			XmlDocument document = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.DatamartCreateUpdateXML, vDataMartModel, true);
			// The server reply describes how many blocks hold the result, not the result itself.
			SgBlockInfoModel vBlockInfoModel = new SgBlockInfoModel(document.DocumentElement);
			int blockCount = vBlockInfoModel.BlockCount;
			StringBuilder blockDataDatamartUpdate = new StringBuilder();
			for (int i = 0; i < blockCount; i++)
			{
				// Each block arrives as Base64 text of UTF-8 bytes and is decoded and appended in
				// order. CurrentIndex is advanced by one after each fetch, so with BlockCount 3
				// the model's index goes 0, 1, 2, 3.
				string temp = SgClApplication.Application.CommunicationManager.GetNextBlock(vBlockInfoModel, true);
				vBlockInfoModel.CurrentIndex += 1;

				blockDataDatamartUpdate.Append(Encoding.UTF8.GetString(Convert.FromBase64String(temp)));
				// A 5 ms pause separates block requests, so a large result adds a fixed delay per
				// block.
				Thread.Sleep(5);
			}
			// Once every block is read, the server-side block info is deleted. This happens before
			// parsing, so a parse failure below cannot retry the download.
			SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.SfBlockInfoDelete, vBlockInfoModel, true);
			XmlDocument newdocument = new XmlDocument();
			newdocument.XmlResolver = null;
			// The joined text must form one well-formed XML document. If it does not, LoadXml
			// throws and the save dialog never opens.
			newdocument.LoadXml(blockDataDatamartUpdate.ToString());

			Stream vStream;

			SaveFileDialog saveFileDialog = new SaveFileDialog();

			saveFileDialog.Filter = "Xml files (*.xml)|*.xml|All files (*.*)|*.*";
			saveFileDialog.FilterIndex = 1;
			saveFileDialog.RestoreDirectory = true;
			// Cancelling the save dialog discards the downloaded result. Either way the method
			// returns null.
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				if ((vStream = saveFileDialog.OpenFile()) != null)
				{
					StreamWriter vStreamWriter = new StreamWriter(vStream);
					vStreamWriter.Write(newdocument.OuterXml);
					vStreamWriter.Flush();
					vStream.Close();
				}
			}
			return null;
		}

		#endregion
	}
}
