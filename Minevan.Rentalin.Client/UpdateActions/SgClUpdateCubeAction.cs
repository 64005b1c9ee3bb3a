/*
 * Keeps the client's cube list in step with actions from the server, and fetches physical cube
 * databases. New, delete, property, code and state actions hand the model to the cube manager held
 * by the main model; delete also removes the cube's folder under the configured CubesDir.
 * ExecuteNewPhysical asks the user first, and ExecuteGetPhysicalCube first marks the cube as
 * downloading. Both then pass the block metadata to BlockDownloadManager with
 * ProcessPhysicalCubeDownloaded as the callback. When the user or the manager declines, a
 * GetPhysicalInformation action is sent back instead. The callback resets the local state, may
 * unzip the archive into the shared documents folder, and moves the download to a .dxc file beside
 * the cube path.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.Managers;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using System.Windows.Forms;

namespace Minevan.Rentalin.Client.UpdateActions
{
	public class SgClUpdateCubeAction : SgCubeAction
	{
        /// <summary>
        /// Root for extracted cubes: the all-users documents folder plus \RENTALIN.
        /// ProcessPhysicalCubeDownloaded builds the same root by hand when it checks for an
        /// existing cube file, so the two must change together.
        /// </summary>
        private string mPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\RENTALIN";
		public SgClUpdateCubeAction(SgActionName aActionName) : base(aActionName){}
		/// <summary>
		/// Logical-and-physical creation is treated as a plain creation: the model is only added to
		/// the manager.
		/// </summary>
		protected override object ExecuteNewLogicalPhysical(object aSource, object aData) { return ExecuteNew(aSource, aData); }	

		protected override object ExecuteNew(object aSource,object aData)
		{
			ISgCubeModelManager lCubeModelManager = ((SgClMainModel)SgClApplication.Application.MainModel).CubeModelManager;
			// aData must be a DxModel or the cast throws; the same object is returned to the
			// caller.
			lCubeModelManager.AddModel((DxModel)aData);
            return aData;
		}

		protected override object ExecuteDelete(object aSource,object aData)
		{
			ISgCubeModelManager lCubeModelManager = ((SgClMainModel)SgClApplication.Application.MainModel).CubeModelManager;
			SgCubeModel lCubeModel = (SgCubeModel)aData;
			// The model leaves the manager before its folder is deleted, so if the file deletion
			// throws, the cube is already gone from the list.
			lCubeModelManager.RemoveModel(lCubeModel.ID);

			// Delete Cubes Directory
			string lDirectory = string.Format("{0}\\{1}",SgClApplication.Application.ConfigurationReader["CubesDir"],lCubeModel.ID);
			// The folder is CubesDir, a backslash and the cube ID; for example, C:\Cubes and ID 12
			// give C:\Cubes\12. It is deleted with everything in it, and only if present.
			if(Directory.Exists(lDirectory))
				Directory.Delete(lDirectory,true);

            return aData;
		}

		/// <summary>
		/// Both this method and ExecuteCreateCodes push the received model into the manager with
		/// UpdateModel and return null rather than the model.
		/// </summary>
		protected override object ExecuteProperties(object aSource,object aData)
		{
			ISgCubeModelManager lCubeModelManager = ((SgClMainModel)SgClApplication.Application.MainModel).CubeModelManager;
			lCubeModelManager.UpdateModel((DxModel)aData);
			return null;
        }

        protected override object ExecuteNewPhysical(object aSource, object aData)
        {
            Minevan.Rentalin.Common.Data.SgBlockInfoModel lMetaData = (Minevan.Rentalin.Common.Data.SgBlockInfoModel)aData ;
            // Asks the user, in a modal Yes/No box owned by the main form, whether to download the
            // new database from the server.
            DialogResult lResult = MessageBox.Show(SgClApplication.Application.MainForm,"Hay una nueva base de datos disponible en el servidor, ¿desea descargarla?\nRecuerde que descargar una base de datos puede tomar bastante tiempo.","Pregunta",MessageBoxButtons.YesNo,MessageBoxIcon.Question );
            // A No answer sends GetPhysicalInformation back with the same metadata and starts no
            // download.
            if (lResult != DialogResult.Yes)
            {
                SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.GetPhysicalInformation, lMetaData, false);
                return null;
            }

            // ProcessPhysicalCubeDownloaded is registered as the callback and receives the block
            // metadata once the download completes.
            SgClApplication.Application.BlockDownloadManager.StartDownload(lMetaData, new SgClBlockDownloadedHandler(ProcessPhysicalCubeDownloaded));

            return null;
        }

        /// <summary>
        /// Callback for a finished block download: lData.Description holds the cube ID as decimal
        /// text, and lData.LocalFilePath holds the downloaded zip.
        /// </summary>
        private void ProcessPhysicalCubeDownloaded(IDxXmlSerializable aInstance)
        {
            Minevan.Rentalin.Common.Data.SgBlockInfoModel lData = (Minevan.Rentalin.Common.Data.SgBlockInfoModel)aInstance;
            SgClCubeModelManager lCubeModelManager = (SgClCubeModelManager)((SgClMainModel)SgClApplication.Application.MainModel).CubeModelManager;
            // int.Parse throws if Description is not a whole number, before any file is touched.
            Minevan.Rentalin.Common.Data.SgCubeModel lCubeModel = (Minevan.Rentalin.Common.Data.SgCubeModel)lCubeModelManager.GetModelByID(int.Parse(lData.Description));
            // The local state is reset first, so it is cleared even when a later file step returns
            // early or throws.
            lCubeModelManager.ChangeCubeLocalStateToNotDownloading(lCubeModel);

            // CubesDir and Location are joined with no separator, so one of them must supply the
            // backslash. For example, C:\Cubes and \12\sales.cub give C:\Cubes\12\sales.cub, with
            // .bak and .dxc forms C:\Cubes\12\sales.bak and C:\Cubes\12\sales.dxc.
            string lCubePath = string.Format("{0}{1}", SgClApplication.Application.ConfigurationReader["CubesDir"], lData.Location);
            //path de la BD en reportes
            string lCubePath2 = lCubePath;
            //path de la BD a actualizar
            string lCubePathBak = lCubePath.Replace(".cub", ".bak");
            // Replace changes every ".cub" in the path, not only the extension.
            string lCubePathDxc = lCubePath.Replace(".cub", ".dxc");

            string lFileName = System.IO.Path.GetFileName(lCubePath2);
            System.IO.Path.GetFileName(lCubePathBak);
            System.IO.Path.GetFileName(lCubePathDxc);

            // The cube file checked below sits under the shared documents root, not CubesDir; for
            // cube 12 and sales.cub it is <CommonDocuments>\RENTALIN\12\sales.cub.
            lCubePath2 = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\RENTALIN\\" + lCubeModel.ID + "\\" + lFileName;
            // This is the parent of the CubesDir path, created here so the .dxc copy has a folder
            // to land in.
            string lDescarga = System.IO.Directory.GetParent(lCubePath).ToString();


            if (!System.IO.Directory.Exists(lDescarga))
            {
                System.IO.Directory.CreateDirectory(lDescarga);
            }

            // The zip password is the cube ID followed by its name, passed through
            // SgMD5Encrypter.Encode; ID 12 and name Sales give 12Sales before encoding.
            string lPassword = lCubeModel.ID + lCubeModel.Name;
            lPassword = SgMD5Encrypter.Encode(lPassword);
            
            
            // lCount counts failed copy-and-delete attempts; each loop below gives up after eleven
            // failures.
            int lCount = 0;
            // When no extracted cube exists yet, the archive is only moved to the .dxc path and
            // the method returns without extracting.
            if (!System.IO.File.Exists(lCubePath2))
            {
                while (true)
                {
                    try
                    {
                        // Copy followed by delete acts as a move that overwrites any existing
                        // .dxc; if either step throws, the pair is tried again.
                        System.IO.File.Copy(lData.LocalFilePath, lCubePathDxc, true);
                        System.IO.File.Delete(lData.LocalFilePath);
                    }
                    catch (Exception)
                    {
                        // After the eleventh failed attempt the callback returns and the download
                        // stays at LocalFilePath.
                        if (lCount >= 10)
                        {
                            return;
                        }
                        lCount++;
                        SgClApplication.Application.Log.Write(this, "The dxc file is being used, it is being Decompresed, deletion will be delayed 10 seconds", DxLogLevel.INFO_LEVEL);
                        continue;
                    }
                    break;
                }
                    return;
                
            }
            else if (System.IO.File.Exists(lCubePath2) && !System.IO.File.Exists(lCubePathBak))
            {
                try
                {
                    // With a cube file present and no .bak marker, the old cube is deleted and the
                    // archive is extracted in its place. This must run before the move below,
                    // because extraction reads LocalFilePath.
                    System.IO.File.Delete(lCubePath2);
                    ExtractZipCubeFile(lData.LocalFilePath, lCubeModel.ID.ToString(), lFileName, lPassword);
                }
                catch (Exception)
                {
                    SgClApplication.Application.Log.Write(this, "The cub file is being used, it is being Opened, leaving bak file", DxLogLevel.INFO_LEVEL);
                    // If deleting or extracting throws, a line is appended to the .bak path,
                    // creating the file if needed; its presence sends later downloads of this cube
                    // to the last branch.
                    StreamWriter sw = System.IO.File.AppendText(lCubePathBak);
                    sw.WriteLine("empty");
                    sw.Close();
                }
                // The retry count restarts for the move, which runs whether or not extraction
                // succeeded.
                lCount = 0;
                while (true)
                {
                    try
                    {
                        System.IO.File.Copy(lData.LocalFilePath, lCubePathDxc, true);
                        System.IO.File.Delete(lData.LocalFilePath);
                    }
                    catch (Exception)
                    {
                        if (lCount >= 10)
                        {
                            return;
                        }
                        lCount++;
                        SgClApplication.Application.Log.Write(this, "The dxc file is being used, it is being Decompresed, deletion will be delayed 10 seconds", DxLogLevel.INFO_LEVEL);
                        continue;
                    }
                    break;
                }
            }
            else
            {
                // With both the cube file and the .bak marker present, nothing is extracted and
                // the archive is only moved to the .dxc path; after eleven failures the loop
                // breaks and the method ends.
                lCount = 0;
                while (true)
                {
                    try
                    {
                        System.IO.File.Copy(lData.LocalFilePath, lCubePathDxc, true);
                        System.IO.File.Delete(lData.LocalFilePath);
                    }
                    catch (Exception)
                    {
                        if (lCount >= 10)
                        {
                            break;
                        }
                        lCount++;
                        SgClApplication.Application.Log.Write(this, "The dxc file is being used, it is being Decompresed, deletion will be delayed 10 seconds", DxLogLevel.INFO_LEVEL);
                        continue;
                    }
                    break;
                }
            }
                
                
        }

        /// <summary>
        /// Unzips each entry of aZipFilePath into mPath\aDirectory, where aDirectory is the cube
        /// ID, and uses aPassword for encrypted entries.
        /// </summary>
        private void ExtractZipCubeFile(string aZipFilePath, string aDirectory, string aFilename, string aPassword)
        {            
            String zipFileName = aZipFilePath;
            // ZipStrings.CodePage is a process-wide SharpZipLib setting for decoding entry names,
            // so it also affects any zip code that runs afterwards.
            ZipStrings.CodePage = 850;
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipFileName)))
            {
            // The password is set before GetNextEntry so that entry data is decrypted as it is
            // read.
            s.Password = aPassword;
            ZipEntry theEntry;
            while ((theEntry = s.GetNextEntry()) != null)
            {
                // The entry name is appended to the cube folder; for example, entry sales.cub of
                // cube 12 lands at mPath\12\sales.cub, the path the caller checks for.
                string directoryName = Path.Combine(mPath, aDirectory, theEntry.Name);
                
                // create file
                FileStream streamWriter;
                if (File.Exists(mPath))
                {
                    streamWriter = File.Create(directoryName);
                }
                else
                {
                    // CreateDirectory does nothing for folders that already exist, so repeating it
                    // for every entry does no harm.
                    Directory.CreateDirectory(mPath);
                    Directory.CreateDirectory(Path.Combine(mPath, aDirectory));
                    streamWriter = File.Create(directoryName);
                }

                using (streamWriter)
                {
                // Copies the current entry in 2048-byte chunks; Read returns 0 at the end of that
                // entry, not at the end of the archive.
                byte[] data = new byte[2048];
                while (true)
                {
                    int size = s.Read(data, 0, data.Length);
                    if (size > 0)
                    {
                        streamWriter.Write(data, 0, size);
                    }
                    else
                    {
                        break;
                    }
                }

                streamWriter.Close();
                }
            }
            s.Close();
            }
        }

        /// <summary>
        /// This class never handles this action; it only sends GetPhysicalInformation through
        /// CommunicationManager.
        /// </summary>
        protected override object ExecuteGetPhysicalInformation(object aSource,object aData)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Starts a download without asking the user, unlike ExecuteNewPhysical, but only after the
        /// manager agrees to mark the cube as downloading; Description carries the cube ID, as in
        /// the callback.
        /// </summary>
        protected override object ExecuteGetPhysicalCube(object aSource,object aData)
        {
            SgBlockInfoModel lData = (SgBlockInfoModel)aData;
            SgClCubeModelManager lCubeModelManager = (SgClCubeModelManager)((SgClMainModel)SgClApplication.Application.MainModel).CubeModelManager;
            SgCubeModel lCubeModel = (SgCubeModel)lCubeModelManager.GetModelByID(int.Parse(lData.Description));

            bool lOK = lCubeModelManager.ChangeCubeLocalStateToDownloading(lCubeModel);
            // A false result starts no download: the cube's state and local state are logged, and
            // GetPhysicalInformation is sent back instead.
            if (!lOK)
            {
                Minevan.Rentalin.Client.App.SgClApplication.Application.Log.Write(this,"The cube can't start the download",DxLogLevel.INFO_LEVEL);
                Minevan.Rentalin.Client.App.SgClApplication.Application.Log.Write(this,"The cube state is: "+lCubeModel.CubeState,DxLogLevel.INFO_LEVEL);
                Minevan.Rentalin.Client.App.SgClApplication.Application.Log.Write(this, "The cube local state is: " + lCubeModel.CubeLocalState, DxLogLevel.INFO_LEVEL);
                Minevan.Rentalin.Client.App.SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.GetPhysicalInformation,lData,false);
            }
            else
                Minevan.Rentalin.Client.App.SgClApplication.Application.BlockDownloadManager.StartDownload(lData,new SgClBlockDownloadedHandler(ProcessPhysicalCubeDownloaded));

            return null;
        }

		/// <summary>
		/// Hands the received cube to the manager's ChangeCubeState and returns null.
		/// </summary>
		protected override object ExecuteChangeState(object aSource,object aData)
		{
			ISgCubeModelManager lCubeModelManager = ((SgClMainModel)SgClApplication.Application.MainModel).CubeModelManager;
			lCubeModelManager.ChangeCubeState((SgCubeModel)aData);
			return null;
		}

		/// <summary>
		/// Local-state changes, the download window, property changes without recreation and
		/// verification change nothing here and return null.
		/// </summary>
		protected override object ExecuteChangeLocalState(object aSource,object aData)
		{
			return null;	
		}

		protected override object ExecuteShowDownloadWindow(object aSource,object aData)
		{
			return null;
		}

		protected override object ExecuteCreateCodes(object aSource,object aData)
		{
			ISgCubeModelManager lCubeModelManager = ((SgClMainModel)SgClApplication.Application.MainModel).CubeModelManager;
			lCubeModelManager.UpdateModel((DxModel)aData);
			return null;
		}				

		protected override object ExecuteCubePropertiesNoRecreate(object aSource,object aData)
		{
			return null;
        }

        protected override object ExecuteCubeVerify(object aSource, object aData)
        {
            return null;
        }
	}
}
