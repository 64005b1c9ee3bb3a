using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Windows.Forms;

using Minevan.Core.App;

using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;

namespace Minevan.Rentalin.Client.Actions
{
	/// <summary>
	/// Tool project file actions of the client: open (download a local copy and open it),
	/// check out ("Apropiar"), check in ("Publicar", with the description of the change) and
	/// properties (with the file's change history).
	/// </summary>
	public class SgClToolProjectFileAction : SgToolProjectFileAction
	{
		#region Constructors

		/// <summary>
		/// Creates the action for the given name.
		/// </summary>
		public SgClToolProjectFileAction(SgActionName aActionName) : base(aActionName) { }

		#endregion

		#region Protected methods

		/// <summary>
		/// A project's files come from its tool when the project is created: nothing to do here.
		/// </summary>
		protected override object ProcessNew(object aSource, object aData)
		{
			return null;
		}

		/// <summary>
		/// A project's files go with the project: nothing to do here.
		/// </summary>
		protected override object ProcessDelete(object aSource, object aData)
		{
			return null;
		}

		/// <summary>
		/// Shows the file's properties and change history.
		/// </summary>
		protected override object ProcessProperties(object aSource, object aData)
		{
			SgClToolProjectFilePropertiesForm lForm = new SgClToolProjectFilePropertiesForm((SgToolProjectFileModel)aData);
			lForm.ShowDialog();
			return null;
		}

		/// <summary>
		/// Downloads the file from the server into the local tools folder and opens it with the
		/// program the system associates with it.
		/// </summary>
		/// <returns>the local path of the file, or null</returns>
		protected override object ProcessOpen(object aSource, object aData)
		{
			SgToolProjectFileModel lModel = (SgToolProjectFileModel)aData;
			// The third argument of ExecuteAction is passed as true here and false for the block
			// calls; its meaning is set by the communication manager.
			XmlDocument lResponse = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.ToolProjectFileOpen, lModel, true);
			// The server answers with a root element named "NULL" when it has no such file, so
			// there is nothing to download and no block to release.
			if (lResponse.DocumentElement.Name == "NULL")
			{
				MessageBox.Show(SgClApplication.Application.MainForm, "El archivo " + lModel.FilePath + " no existe en el servidor", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}
			// Says how many blocks the content was split into; the same object is read by
			// GetNextBlock and later passed to RemoveServerBlock.
			SgBlockInfoModel lBlockInfo = new SgBlockInfoModel(lResponse.DocumentElement);

			string lPath = GetLocalFilePath(lModel);
			// The local copy is kept only when the current user holds the file and the copy is at
			// least as new as the last recorded change, so unpublished edits survive a new Open.
			// In every other case it is downloaded again.
			bool lKeepLocal = lModel.CurrentUserID == SgClApplication.Application.SessionModel.UserID && File.Exists(lPath)
				&& File.GetLastWriteTime(lPath) >= SgDateTimeTools.ToDateTime(lModel.LastChangeDate, lModel.LastChangeTime);
			// File.Create needs the folder to exist; CreateDirectory does nothing when it is
			// already there.
			Directory.CreateDirectory(Path.GetDirectoryName(lPath));
			// File.Create truncates an existing file, so a copy that is not kept is overwritten.
			if (!lKeepLocal) using (FileStream lStream = File.Create(lPath))
			{
				for (int i = 0; i < lBlockInfo.BlockCount; i++)
				{
					string lBlock = SgClApplication.Application.CommunicationManager.GetNextBlock(lBlockInfo, false);
					// A missing block, or one that starts with "<" (an XML reply rather than
					// base64 text), ends the download with an IOException.
					if (lBlock == null || lBlock.StartsWith("<"))
						throw new IOException("El servidor no entregó el bloque " + (i + 1) + " de " + lModel.FilePath);
					byte[] lBytes = Convert.FromBase64String(lBlock);
					lStream.Write(lBytes, 0, lBytes.Length);
					// Advanced only after the block has been written.
					lBlockInfo.CurrentIndex++;
				}
			}
			// Sent even when the local copy was kept, so the server is told about the block info
			// in both cases.
			SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.RemoveServerBlock, lBlockInfo, false);
			lModel.LocalFilePath = lPath;

			try
			{
				// Opening a path with Process.Start uses the program the system associates with
				// the file type.
				Process.Start(lPath);
			}
			catch (Exception lException)
			{
				// With no associated program, the file is still on disk, so this is only a warning
				// and the path is still returned.
				SgClApplication.Application.Log.Write(this, "The tool file " + lPath + " could not be opened: " + lException.Message, DxLogLevel.Warning);
				MessageBox.Show(SgClApplication.Application.MainForm, "El archivo se guardó en " + lPath + ",\npero no hay un programa asociado para abrirlo.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			return lPath;
		}

		/// <summary>
		/// Publishes the local copy of a file the current user checked out, with the description
		/// of the change, and frees the file.
		/// </summary>
		protected override object ProcessCheckin(object aSource, object aData)
		{
			SgToolProjectFileModel lModel = (SgToolProjectFileModel)aData;
			int lUserID = SgClApplication.Application.SessionModel.UserID;
			// Only the user who checked the file out may publish it. A free file has CurrentUserID
			// 0, which never matches a logged-in user.
			if (lModel.CurrentUserID != lUserID)
			{
				MessageBox.Show(SgClApplication.Application.MainForm, "Sólo puede publicar un archivo que usted se apropió", "Advertencia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return null;
			}
			string lPath = GetLocalFilePath(lModel);
			// The content is read from the local copy that Open created.
			if (!File.Exists(lPath))
			{
				MessageBox.Show(SgClApplication.Application.MainForm, "No hay una copia local del archivo " + lModel.FilePath + ": ábralo antes de publicarlo", "Advertencia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return null;
			}

			SgClToolProjectFileCheckinForm lForm = new SgClToolProjectFileCheckinForm(lModel);
			lForm.ShowDialog();
			// On cancel nothing is sent, and the file stays checked out.
			if (!lForm.OkPressed) return null;

			SgToolFileContent lContent = new SgToolFileContent(lPath);
			// The ID tells the server which project file the uploaded content replaces.
			lContent.ID = lModel.ID;
			SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.ToolProjectFileCheckin, lContent, true);

			DateTime lNow = DateTime.Now;
			// ID 0 marks a new record. The recorded one, with its values from the server, is what
			// the modification action returns.
			SgToolProjectFileModificationModel lModification = new SgToolProjectFileModificationModel(0);
			lModification.Name = lModel.FilePath;
			lModification.Description = lForm.DescriptionTextArea.Text.Trim();
			lModification.ToolProjectID = lModel.ToolProjectID;
			lModification.ToolProjectFileID = lModel.ID;
			lModification.UserID = lUserID;
			lModification.Status = "";
			lModification.CreationDate = lNow.ToIntDate();
			lModification.CreationTime = lNow.ToIntTime();
			lModification.LastChangeDate = lNow.ToIntDate();
			lModification.LastChangeTime = lNow.ToIntTime();
			lModification.CreationUserID = lUserID;
			// Recording the change goes through the modification action, so its return value, not
			// lModel, is the result of the check-in.
			return SgClApplication.Application.ActionController.GetActionByName(SgActionName.ToolProjectFileModificationNew).Execute(aSource, lModification);
		}

		/// <summary>
		/// Makes the current user the owner of a free file ("Apropiar").
		/// </summary>
		protected override object ProcessCheckout(object aSource, object aData)
		{
			SgToolProjectFileModel lModel = (SgToolProjectFileModel)aData;
			// CurrentUserID 0 means the file is free. Any other value is the holder, whose user
			// model is shown in the message.
			if (lModel.CurrentUserID != 0)
			{
				MessageBox.Show(SgClApplication.Application.MainForm, "El archivo " + lModel.FilePath + " ya está apropiado por " + SgMainModel.MainModel.UserModelManager.GetModelByID(lModel.CurrentUserID), "Advertencia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return null;
			}
			DateTime lNow = DateTime.Now;
			// A copy made through Serialize is changed and sent, so lModel stays as it was if the
			// call throws. The caller receives the checked-out copy.
			SgToolProjectFileModel lCheckedOut = new SgToolProjectFileModel(lModel.Serialize().DocumentElement);
			lCheckedOut.CurrentUserID = SgClApplication.Application.SessionModel.UserID;
			lCheckedOut.LastChangeDate = lNow.ToIntDate();
			lCheckedOut.LastChangeTime = lNow.ToIntTime();
			SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.ToolProjectFileCheckout, lCheckedOut, true);
			return lCheckedOut;
		}

		/// <summary>
		/// Local copy of a project file: DataPath\Herramientas\&lt;file ID&gt;\&lt;file name&gt;.
		/// </summary>
		protected string GetLocalFilePath(SgToolProjectFileModel aModel)
		{
			// Example: DataPath C:\Data, ID 12, FilePath plan.xlsx gives
			// C:\Data\Herramientas\12\plan.xlsx. The ID folder keeps files with the same name
			// apart.
			return Path.Combine(Path.Combine(Path.Combine(SgClApplication.Application.ConfigurationReader["DataPath"], "Herramientas"), aModel.ID.ToString()), aModel.FilePath);
		}

		#endregion
	}
}
