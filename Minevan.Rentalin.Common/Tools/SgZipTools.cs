/*
 * Extracts zip archives with SharpZipLib into a target folder, first creating folders and removing
 * existing files through bounded retry loops. UnzipFiles streams each entry through one buffer
 * sized by BufferSizez. CreateFolder and DeleteFile share FileDeleteRetriesLimit and RetryTime;
 * these are static, so their values apply to every caller in the process.
 */
using System;
using Minevan.Core.App;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading;

namespace Minevan.Rentalin.Common.Tools
{
	public class SgZipTools
	{

		/// <summary>
		/// -1 marks each setting as unset; the properties below replace it with a default on first
		/// read.
		/// </summary>
		private static int  bufferSize = -1;
		private static int fileDeleteRetriesLimit = -1;
		private static int retryTime = -1;

		public SgZipTools(){}

		public static void UnzipFiles(string source, string target, string password){

			// Sets SharpZipLib's process-wide code page for decoding entry names, which affects
			// other zip code in the same process too.
			ZipStrings.CodePage = 850;
			CreateFolder(target);
            using (ZipInputStream lZipStream = new ZipInputStream(File.OpenRead(source)))
            {
                if (password != null && password.Length > 0)
                {
                    lZipStream.Password = password;
                }

                ZipEntry theEntry;
                byte[] data = new byte[BufferSizez];
                // Full target path with a trailing separator; an empty target means the current
                // directory. The separator keeps a sibling folder such as out2 from matching a
                // root of out.
                string targetRoot = Path.GetFullPath(target.Length == 0 ? "." : target);
                if (!targetRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    targetRoot += Path.DirectorySeparatorChar;
                }
                while ((theEntry = lZipStream.GetNextEntry()) != null)
                {
                    string fileName = Path.Combine(target, theEntry.Name);
                    // Entries whose resolved path falls outside the target root, such as names
                    // with .. segments or absolute paths, are skipped without notice; the
                    // comparison ignores case.
                    if (!Path.GetFullPath(fileName).StartsWith(targetRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    if (theEntry.IsDirectory)
                    {
                        CreateFolder(fileName);
                        continue;
                    }
                    string entryFolder = Path.GetDirectoryName(fileName);
                    if (!string.IsNullOrEmpty(entryFolder))
                    {
                        CreateFolder(entryFolder);
                    }
                    // Removes any existing file through the retry loop before File.Create writes a
                    // new one.
                    DeleteFile(fileName);
                    using (FileStream lFileStream = File.Create(fileName))
                    {
                        int lRead;
                        // Read returns data for the current entry only and 0 at its end, so this
                        // loop copies exactly one entry.
                        while ((lRead = lZipStream.Read(data, 0, data.Length)) > 0)
                        {
                            lFileStream.Write(data, 0, lRead);
                        }
                    }
                } 
              }
		}

		public static void UnzipFiles(string source, string target){
			UnzipFiles(source, target, null);
		}

		/// <summary>
		/// Defaults to 2048 bytes on first read; the setter ignores zero and negative values, so
		/// the -1 sentinel can't be restored.
		/// </summary>
		public static int BufferSizez {
			get {
				if(bufferSize == -1){
					bufferSize = 2048;
				}
				return bufferSize;
			}
			set{
				if(value>0) bufferSize = value;
			}
		}
		/// <summary>
		/// Defaults to 10 attempts; both CreateFolder and DeleteFile use it.
		/// </summary>
		public static int FileDeleteRetriesLimit {
			get {
				if(fileDeleteRetriesLimit == -1){
					fileDeleteRetriesLimit = 10;
				}
				return fileDeleteRetriesLimit;
			}
			set{
				if(value>0) fileDeleteRetriesLimit = value;
			}
		}
		/// <summary>
		/// Milliseconds to sleep between attempts, 500 by default.
		/// </summary>
		public static int RetryTime {
			get {
				if(retryTime == -1){
					retryTime = 500;
				}
				return retryTime;
			}
			set{
				if(value>0) retryTime = value;
			}
		}


		/// <summary>
		/// Tries to create the folder until it exists. Each failure is logged when an application
		/// is present and followed by a RetryTime sleep; on the FileDeleteRetriesLimit-th failure
		/// the method logs and returns without throwing. With the defaults that is at most 9
		/// sleeps, about 4.5 seconds.
		/// </summary>
		private static void CreateFolder(string folder){
			int nCounter = 0;
			while(!Directory.Exists(folder)){
				try{
					Directory.CreateDirectory(folder);
				}catch(Exception e){
					nCounter++;
					if(nCounter == SgZipTools.FileDeleteRetriesLimit){
						if(DxApplication.Application != null){
							DxApplication.Application.Log.Write(DxApplication.Application, "Giving up on folder creation after {0} retries.", DxLogLevel.Inform, nCounter);
						}
						break;
					}else{
						if(DxApplication.Application != null){
							DxApplication.Application.Log.Write(DxApplication.Application, "Exception:\n" + e, DxLogLevel.Inform);
							DxApplication.Application.Log.Write(DxApplication.Application, "Sleeping {0} milliseconds before retrying." + e, DxLogLevel.Inform, SgZipTools.RetryTime);
						}
						Thread.Sleep(SgZipTools.RetryTime);
						continue;	
					}
					
				}
				// Reached once CreateDirectory returns without error, ending the loop without
				// checking the folder again.
				break;	
			}
		}
		
		/// <summary>
		/// Same retry pattern as CreateFolder, applied to deleting a file. A file that doesn't
		/// exist returns at once, and giving up leaves the file in place.
		/// </summary>
		private static void DeleteFile(string file){
			int nCounter = 0;
			while(File.Exists(file)){
				try{
					File.Delete(file);
				}catch(Exception e){
					nCounter++;
					if(nCounter == SgZipTools.FileDeleteRetriesLimit){
						if(DxApplication.Application != null){
							DxApplication.Application.Log.Write(DxApplication.Application, "Giving up on file delete after {0} retries.", DxLogLevel.Inform, nCounter);
						}
						break;
					}else{
						if(DxApplication.Application != null){
							DxApplication.Application.Log.Write(DxApplication.Application, "Exception:\n" + e, DxLogLevel.Inform);
							DxApplication.Application.Log.Write(DxApplication.Application, "Sleeping {0} milliseconds before retrying." + e, DxLogLevel.Inform, SgZipTools.RetryTime);
						}
						Thread.Sleep(SgZipTools.RetryTime);
						continue;	
					}
				}
				break;
			}
		}
	}
}
