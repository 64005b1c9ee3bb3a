/*
 * Handles application-level updates pushed by the server to the client. Connection loss and
 * recovery switch the console between a reduced and a full permission set. The index and
 * update-file actions hand the server's SgBlockInfoModel to BlockDownloadManager together with a
 * private callback that installs the file once the transfer completes. Deleting the dimension or
 * models index also asks the server for a fresh copy, while deleting the cubes index only removes
 * it locally. The callbacks replace files on disk with a bounded retry around deleting the
 * previous copy, and the remaining overrides return null without acting.
 */
using System;
using System.Security.Principal;
using System.Windows.Forms;
using System.IO;
using System.Threading;

using Minevan.Core.Data;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.Managers;

namespace Minevan.Rentalin.Client.UpdateActions
{
	/// <summary>
	/// Each instance is built for one SgActionName by SgClUpdateActionController; the overridden
	/// ExecuteX methods supply the client's reaction to each application action.
	/// </summary>
	public class SgClUpdateApplicationAction : SgApplicationAction
	{
		public SgClUpdateApplicationAction(SgActionName aActionName)
			: base(aActionName)
		{
		}

		/// <summary>
		/// Exit and first-time notifications get no client-side handling and return null.
		/// </summary>
		public override object ExecuteExit(object aSource, object aData)
		{
			return null;
		}

		public override object ExecuteFirstTime(Object aSource, Object aData)
		{
			return null;
		}

		/// <summary>
		/// Switches the console into a restricted mode in a fixed order: the user is informed, the
		/// user-model delegate is detached, ConnectionLost is set and permissions are cleared
		/// through RemoveAllPermissions, and only then does ApplyUserRoleRights re-evaluate the
		/// form. The permission manager must be an SgClUserRolePermissionModelManager; with the
		/// as-cast any other type yields null and the call throws NullReferenceException.
		/// </summary>
		public override object ExecutePauseActivities(Object aSource, Object aData)
		{
			System.Windows.Forms.MessageBox.Show("Se perdió la conexión a la base de datos,\npodrá seguir usando la consola pero con limitaciones", "Desconexión en el servidor", MessageBoxButtons.OK, MessageBoxIcon.Information);
			SgClApplication.Application.MainForm.UnSetUserModelDelegate();
			SgClApplication.Application.ConnectionLost = true;
			(((SgMainModel)SgClApplication.Application.MainModel).UserRolePermissionModelManager as SgClUserRolePermissionModelManager).RemoveAllPermissions();
			SgClApplication.Application.MainForm.ApplyUserRoleRights();

			return null;
		}

		/// <summary>
		/// Mirrors ExecutePauseActivities in reverse: the flag is cleared, permissions are restored
		/// and rights reapplied before SetUserModelDelegate reattaches the delegate that the pause
		/// detached.
		/// </summary>
		public override object ExecuteResumeActivities(Object aSource, Object aData)
		{
			System.Windows.Forms.MessageBox.Show("Se restableció la conexión a la base de datos,\nse quitan las limitaciones", "Reconexión en el servidor", MessageBoxButtons.OK, MessageBoxIcon.Information);
			SgClApplication.Application.ConnectionLost = false;
			(((SgMainModel)SgClApplication.Application.MainModel).UserRolePermissionModelManager as SgClUserRolePermissionModelManager).RestoreAllPermissions();
			SgClApplication.Application.MainForm.ApplyUserRoleRights();
			SgClApplication.Application.MainForm.SetUserModelDelegate();

			return null;
		}

		#region Index
		/// <summary>
		/// Only starts the transfer; the index on disk is replaced later by
		/// ProcessIndexFileDownloaded when BlockDownloadManager reports the block as downloaded.
		/// aData must be an SgBlockInfoModel, or the cast throws InvalidCastException.
		/// </summary>
		public override object ExecuteGetIndexFile(object aSource, object aData)
		{

			SgClApplication.Application.Log.Write(this, "Client got the UpdateActionGetIndexFile", DxLogLevel.Hig);
			SgBlockInfoModel lSgBlockInfoModel = (SgBlockInfoModel)aData;
			SgClApplication.Application.BlockDownloadManager.StartDownload(lSgBlockInfoModel, new SgClBlockDownloadedHandler(ProcessIndexFileDownloaded));
			return null;
		}

		/// <summary>
		/// The server has a newer dimensions index: the local one is dropped and the server's is asked for
		/// (it comes back as ApplicationGetIndexFile).
		/// </summary>
		public override object ExecuteDeleteIndexFile(object aSource, object aData)
		{
			SgClApplication.Application.CubeDimensionSearcher.DeleteIndex();
			SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.ApplicationGetIndexFile, null, false);
			return null;
		}

		/// <summary>
		/// Replaces the dimension index folder with the contents of the downloaded zip. The
		/// searcher is deactivated first and reactivated only after extraction, so it stays off
		/// while the folder is being rewritten.
		/// </summary>
		private void ProcessIndexFileDownloaded(IDxXmlSerializable aInstance)
		{
			SgClApplication.Application.Log.Write(this, "Delegate launched after finishing the UpdateActionGetIndexFile", DxLogLevel.Hig);
			SgClApplication.Application.CubeDimensionSearcher.Activated = false;
			SgBlockInfoModel lBlockInfoModel = (SgBlockInfoModel)aInstance;
			SgClApplication.Application.Log.Write(this, "Removing the model from BlockDownloadManager: 0 and SgDownloadModelType.Index", DxLogLevel.Hig);
			SgClApplication.Application.Log.Write(this, "After removing the model from BlockDownloadManager: 0 and SgDownloadModelType.Index", DxLogLevel.Hig);

			// A backslash is appended only when missing: an IndexDir of C:\Idx becomes C:\Idx\ and
			// the zip path C:\Idx\IndexDir.zip, while C:\Idx\ is kept as is.
			String lTmpFilePath = SgClApplication.Application.ConfigurationReader["IndexDir"];
			//Ensure to concatenate
			if (lTmpFilePath.LastIndexOf("\\") != lTmpFilePath.Length - 1)
			{
				lTmpFilePath += "\\";
			}
			String lIndexDir = lTmpFilePath;
			lTmpFilePath += "IndexDir.zip";
			if (!Directory.Exists(Path.GetDirectoryName(lTmpFilePath)))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(lTmpFilePath));
			}

			// Deletion is tried at most four times (the first attempt plus three retries), one
			// second apart. After the last failure the loop gives up, and File.Move below then
			// throws because the destination still exists.
			if (File.Exists(lTmpFilePath))
			{
				int lMaxRetries = 3;
				int lRetries = 0;
				while (true)
				{
					try
					{
						File.Delete(lTmpFilePath);
						break;
					}
					catch (Exception e)
					{
						if (lRetries == lMaxRetries)
						{
							SgClApplication.Application.Log.Write(this, "Reach number maximum of retries, giving up", DxLogLevel.Low);
							break;
						}
						SgClApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.Low);
						SgClApplication.Application.Log.Write(this, "Waiting to retry " + (lRetries + 1).ToString() + " of " + lMaxRetries.ToString(), DxLogLevel.Low);
						Thread.Sleep(1000); //1000 ms 1 sec
						lRetries++;
					}
				}
			}

			File.Move(lBlockInfoModel.LocalFilePath, lTmpFilePath);

			//Cleanup directories

			string[] lSubDirectories = Directory.GetDirectories(lIndexDir);
			// Only subdirectories are removed, so files directly in the index folder survive,
			// including the zip just moved there, which is deleted after extraction instead.
			foreach (String lSubDirectory in lSubDirectories)
			{
				Directory.Delete(lSubDirectory, true);
			}

			ICSharpCode.SharpZipLib.Zip.FastZip lFastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
			lFastZip.ExtractZip(lTmpFilePath, lIndexDir, null);
			File.Delete(lTmpFilePath);

			SgClApplication.Application.CubeDimensionSearcher.Activated = true;
			SgClApplication.Application.Log.Write(this, "Finishing the delegate launched after finishing the UpdateActionGetIndexFile", DxLogLevel.Hig);
		}

		public override object ExecuteCheckIndexFile(object aSource, object aData)
		{
			return null;
		}

		#endregion

		#region Index Models
		public override object ExecuteCheckModelsIndexFile(object aSource, object aData)
		{
			return null;
		}

		/// <summary>
		/// The server has a models index: the local one is dropped and the server's is asked for (it comes back
		/// as ApplicationGetModelsIndexFile).
		/// </summary>
		public override object ExecuteDeleteModelsIndexFile(object aSource, object aData)
		{
			SgClApplication.Application.ModelSearcher.DeleteIndex();
			SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.ApplicationGetModelsIndexFile, null, false);
			return null;
		}

		/// <summary>
		/// Same hand-off as ExecuteGetIndexFile, but the callback passes the zip to ModelSearcher
		/// instead of unpacking it here.
		/// </summary>
		public override object ExecuteGetModelsIndexFile(object aSource, object aData)
		{
			SgClApplication.Application.Log.Write(this, "Client got the UpdateActionGetModelsIndexFile", DxLogLevel.Hig);
			SgBlockInfoModel lSgBlockInfoModel = (SgBlockInfoModel)aData;
			SgClApplication.Application.BlockDownloadManager.StartDownload(lSgBlockInfoModel, new SgClBlockDownloadedHandler(ProcessModelsIndexFileDownloaded));
			return null;
		}

		/// <summary>
		/// Leaves unpacking and cleanup to ModelSearcher.UpdateIndexWithZipFile; unlike the
		/// dimension and cube callbacks, no Activated flag is toggled here.
		/// </summary>
		private void ProcessModelsIndexFileDownloaded(IDxXmlSerializable aInstance)
		{
			SgClApplication.Application.Log.Write(this, "Delegate launched after finishing the UpdateActionGetModelsIndexFile", DxLogLevel.Hig);

			SgBlockInfoModel lBlockInfoModel = (SgBlockInfoModel)aInstance;
			SgClApplication.Application.ModelSearcher.UpdateIndexWithZipFile(lBlockInfoModel.LocalFilePath);
			SgClApplication.Application.Log.Write(this, "Removing the model from BlockDownloadManager: 0 and SgDownloadModelType.ModelsIndex", DxLogLevel.Hig);
			SgClApplication.Application.Log.Write(this, "After removing the model from BlockDownloadManager: 0 and SgDownloadModelType.ModelsIndex", DxLogLevel.Hig);

			SgClApplication.Application.Log.Write(this, "Finishing the delegate launched after finishing the UpdateActionGetModelsIndexFile", DxLogLevel.Hig);
		}
		#endregion

		#region Others
		public override object ExecuteGetIndexesState(object aSource, object aData)
		{
			return null;
		}

		public override object ExecuteRecreateIndexes(object aSource, object aData)
		{
			return null;
		}

		public override object ExecuteGetEdition(object aSource, object aData)
		{
			return null;
		}

		/// <summary>
		/// The downloaded block is placed in the updatefiles folder by
		/// ProcessModelsUpdateFileDownloaded once the transfer completes.
		/// </summary>
		public override object ExecuteGetUpdateFile(object aSource, object aData)
		{
			SgBlockInfoModel lBlockInfoMessage = (SgBlockInfoModel)aData;
			SgClApplication.Application.BlockDownloadManager.StartDownload(lBlockInfoMessage, new SgClBlockDownloadedHandler(ProcessModelsUpdateFileDownloaded));

			return null;
		}
		#endregion Others

		#region CubesIndex
		public override object ExecuteCheckCubesIndexFile(object aSource, object aData)
		{
			return null;
		}

		/// <summary>
		/// Unlike the dimension and models indexes, deleting the cubes index does not ask the
		/// server for a new copy.
		/// </summary>
		public override object ExecuteDeleteCubesIndexFile(object aSource, object aData)
		{
			SgClApplication.Application.CubeSearcher.DeleteIndex();
			return null;
		}

		public override object ExecuteGetCubesIndexFile(object aSource, object aData)
		{
			SgClApplication.Application.Log.Write(this, "Client got the ExecuteGetCubesIndexFile", DxLogLevel.Hig);
			SgBlockInfoModel lSgBlockInfoModel = (SgBlockInfoModel)aData;
			SgClApplication.Application.BlockDownloadManager.StartDownload(lSgBlockInfoModel, new SgClBlockDownloadedHandler(ProcessCubesIndexFileDownloaded));

			return null;
		}

		private void ProcessModelsUpdateFileDownloaded(IDxXmlSerializable aInstance)
		{
			SgClApplication.Application.Log.Write(this, "Delegate launched after finishing the ProcessModelsUpdateFileDownloaded", DxLogLevel.Hig);

			SgBlockInfoModel lBlockInfoModel = (SgBlockInfoModel)aInstance;

			String lTmpFilePath = SgClApplication.Application.ConfigurationReader["LogPath"];
			lTmpFilePath += "\\updatefiles";
			if (!Directory.Exists(lTmpFilePath))
			{
				Directory.CreateDirectory(lTmpFilePath);
			}
			// The folder is normalised to a full path with exactly one trailing separator, so the
			// prefix test below cannot accept a sibling folder such as updatefiles2.
			String lUpdateFilesDir = Path.GetFullPath(lTmpFilePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			//Ensure to concatenate
			lTmpFilePath = Path.GetFullPath(lTmpFilePath + "\\" + lBlockInfoModel.Description);
			if (!lTmpFilePath.StartsWith(lUpdateFilesDir, StringComparison.OrdinalIgnoreCase))
			{
				SgClApplication.Application.Log.Write(this, "Update file name points outside the update files folder: " + lBlockInfoModel.Description, DxLogLevel.Low);
				return;
			}

			// Same bounded delete as for the dimension index: at most four attempts one second
			// apart, after which File.Move throws if the old file is still there.
			if (File.Exists(lTmpFilePath))
			{
				int lMaxRetries = 3;
				int lRetries = 0;
				while (true)
				{
					try
					{
						File.Delete(lTmpFilePath);
						break;
					}
					catch (Exception e)
					{
						if (lRetries == lMaxRetries)
						{
							SgClApplication.Application.Log.Write(this, "Reach number maximum of retries, giving up", DxLogLevel.Low);
							break;
						}
						SgClApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.Low);
						SgClApplication.Application.Log.Write(this, "Waiting to retry " + (lRetries + 1).ToString() + " of " + lMaxRetries.ToString(), DxLogLevel.Low);
						Thread.Sleep(1000); //1000 ms 1 sec
						lRetries++;
					}
				}
			}

			File.Move(lBlockInfoModel.LocalFilePath, lTmpFilePath);
			SgClApplication.Application.Log.Write(this, "Finishing the delegate launched after finishing the ProcessModelsUpdateFileDownloaded", DxLogLevel.Hig);

		}

		public override object ExecuteGetSessionModelUpdateFile(object aSource, object aData)
		{
			return null;
		}

		public override object ExecuteGetCRCsCubesIndexFile(object aSource, object aData)
		{
			return null;
		}

		public override object ExecuteGetCRCsIndexFile(object aSource, object aData)
		{
			return null;
		}

		public override object ExecuteGetCRCsModelsIndexFile(object aSource, object aData)
		{
			return null;
		}


		/// <summary>
		/// Swaps in a new cubes index with the searcher deactivated throughout. The downloaded zip
		/// replaces CubesIndexZipPath, the whole CubesIndexDirPath tree is deleted, and the zip is
		/// extracted into the zip's own parent folder. Unlike the dimension index, the zip is kept
		/// after extraction.
		/// </summary>
		private void ProcessCubesIndexFileDownloaded(IDxXmlSerializable aInstance)
		{

			SgClApplication.Application.Log.Write(this, "Delegate launched after finishing the UpdateActionGetCubesIndexFile", DxLogLevel.Hig);
			SgClApplication.Application.CubeSearcher.Activated = false;
			SgBlockInfoModel lBlockInfoModel = (SgBlockInfoModel)aInstance;

			// Creating the folder when it is missing also keeps the recursive Directory.Delete
			// below from throwing DirectoryNotFoundException on a first install.
			if (!Directory.Exists(SgClApplication.Application.CubeSearcher.CubesIndexDirPath))
				Directory.CreateDirectory(SgClApplication.Application.CubeSearcher.CubesIndexDirPath);

			if (File.Exists(SgClApplication.Application.CubeSearcher.CubesIndexZipPath))
			{
				int lMaxRetries = 3;
				int lRetries = 0;
				while (true)
				{
					try
					{
						File.Delete(SgClApplication.Application.CubeSearcher.CubesIndexZipPath);
						break;
					}
					catch (Exception e)
					{
						if (lRetries == lMaxRetries)
						{
							SgClApplication.Application.Log.Write(this, "Reach number maximum of retries, giving up", DxLogLevel.Low);
							break;
						}
						SgClApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.Low);
						SgClApplication.Application.Log.Write(this, "Waiting to retry " + (lRetries + 1).ToString() + " of " + lMaxRetries.ToString(), DxLogLevel.Low);
						Thread.Sleep(1000); //1000 ms 1 sec
						lRetries++;
					}
				}
			}

			File.Move(lBlockInfoModel.LocalFilePath, SgClApplication.Application.CubeSearcher.CubesIndexZipPath);
			Directory.Delete(SgClApplication.Application.CubeSearcher.CubesIndexDirPath, true);

			ICSharpCode.SharpZipLib.Zip.FastZip lFastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
			lFastZip.ExtractZip(SgClApplication.Application.CubeSearcher.CubesIndexZipPath, Path.GetDirectoryName(SgClApplication.Application.CubeSearcher.CubesIndexZipPath), null);

			SgClApplication.Application.CubeSearcher.Activated = true;
			SgClApplication.Application.Log.Write(this, "Finishing the delegate launched after finishing the UpdateActionGetCubesIndexFile", DxLogLevel.Hig);
		}

		public override object ExecuteReloadUpdateFiles(object aSource, object aData)
		{
			return null;
		}
		#endregion
	}
}
