/*
 * Decides whether an installed assembly file must be replaced by a new one. Both checks return
 * true when the installed file is missing. Otherwise they either compare the four version parts in
 * major, minor, build, private order, returning true only when the new version is strictly
 * greater, or they compare CRC strings from SgCRCReader and return true on any difference.
 * FileVersionInfoClone supplies the same four parts for a version given as text, so it can be
 * compared with FileVersionInfo.
 */
using System.IO;
using System.Diagnostics;
using System;
using Minevan.Core.App;

namespace Minevan.Rentalin.Common.Tools
{
	public class SgVersionUpdateRentalin
	{

		public struct FileVersionInfoClone{
			private int fileMajorPart;
			public FileVersionInfoClone(String version){
				String[] arrVersion = version.Split('.');
				if(arrVersion.Length>0){
					try{
						fileMajorPart = Int32.Parse(arrVersion[0]);
					}catch(Exception){
						fileMajorPart = 0;
					}
				}else{
					fileMajorPart = 0;
				}
				if(arrVersion.Length>1){
					try{
						fileMinorPart = Int32.Parse(arrVersion[1]);
					}catch(Exception){
						fileMinorPart = 0;
					}
				}else{
					fileMinorPart = 0;
				}
				if(arrVersion.Length>2){
					try{
						fileBuildPart = Int32.Parse(arrVersion[2]);
					}catch(Exception){
						fileBuildPart = 0;
					}
				}else{
					fileBuildPart = 0;
				}
				if(arrVersion.Length>3){
					try{
						filePrivatePart = Int32.Parse(arrVersion[3]);
					}catch(Exception){
						filePrivatePart = 0;
					}
				}else{
					filePrivatePart = 0;
				}
			}
			public int FileMajorPart{
				get{
					return this.fileMajorPart;
				}
			}
			private int fileMinorPart;
			public int FileMinorPart{
				get{
					return this.fileMinorPart;
				}
			}
			private int fileBuildPart;
			public int FileBuildPart{
				get{
					return this.fileBuildPart;
				}
			}
			private int filePrivatePart;
			public int FilePrivatePart{
				get{
					return this.filePrivatePart;
				}
			}
		}

		/// <summary>
		/// Determine if it's necessary reemplaze assembly because the error read 
		/// </summary>
		/// <param name="aPathAssemblyOld"></param>
		/// <param name="aVersionNew"></param>
		/// <returns></returns>
		public static Boolean IsAssemblyReplaceVersion(String aPathAssemblyOld, String aVersionNew){
			// aVersionNew is read as a CRC when it has no dot and exactly eight characters, and as
			// a version when it has a dot. Any other form returns true, forcing a replacement.
			if(!File.Exists(aPathAssemblyOld)){
				return true;
			}
			FileVersionInfo lOldVersion =  FileVersionInfo.GetVersionInfo(aPathAssemblyOld);
			if(aVersionNew.IndexOf(".")<0 && aVersionNew.Length==8){
				String crcOld = SgCRCReader.GetCRC(aPathAssemblyOld);
				// Plain string inequality, so the CRC text must match GetCRC's output exactly,
				// including letter case.
				if(crcOld != aVersionNew){
					return true;
				}
			}else if(aVersionNew.IndexOf(".")>=0){//the next part is expected new version with the format x.x.x.x in anothers cases return true
				FileVersionInfoClone lNewVersion =  new FileVersionInfoClone(aVersionNew);
				if(lOldVersion.FileMajorPart < lNewVersion.FileMajorPart){
					return true;
				}else if(lOldVersion.FileMinorPart < lNewVersion.FileMinorPart && lOldVersion.FileMajorPart == lNewVersion.FileMajorPart){
					return true;
				}else if(lOldVersion.FileBuildPart < lNewVersion.FileBuildPart && lOldVersion.FileMajorPart == lNewVersion.FileMajorPart && lOldVersion.FileMinorPart == lNewVersion.FileMinorPart){
					return true;
				}else if(lOldVersion.FilePrivatePart < lNewVersion.FilePrivatePart && lOldVersion.FileMajorPart == lNewVersion.FileMajorPart && lOldVersion.FileMinorPart == lNewVersion.FileMinorPart && lOldVersion.FileBuildPart == lNewVersion.FileBuildPart ){
					return true;
				}
			}else{//The crc (aVersionNew) is incorrect
				return true;
			}
			return false;
		}
		/// <summary>
		/// Determine if it's necessary reemplaze assembly version in file aPath 
		/// </summary>
		/// <param name="aPathAssemblyOld"></param>
		/// <param name="aPathAssemblyNew"></param>
		/// <returns></returns>
		public static Boolean IsAssemblyReplace(String aPathAssemblyOld, String aPathAssemblyNew){
			// Checked first, so a missing installed file gives true even when the new file is also
			// missing.
			if(!File.Exists(aPathAssemblyOld)){
				return true;
			}
			// There is nothing to copy from, so no replacement is needed.
			if(!File.Exists(aPathAssemblyNew)){
				return false;
			}
			FileVersionInfo lOldVersion =  FileVersionInfo.GetVersionInfo(aPathAssemblyOld);
			FileVersionInfo lNewVersion =  FileVersionInfo.GetVersionInfo(aPathAssemblyNew);
			if(lOldVersion.FileMajorPart == 0 && lOldVersion.FileMinorPart == 0 && lOldVersion.FileBuildPart == 0 && lOldVersion.FilePrivatePart == 0){
				String crcOld = SgCRCReader.GetCRC(aPathAssemblyOld);
				String crcNew = SgCRCReader.GetCRC(aPathAssemblyNew);
				if(crcOld != crcNew){
					return true;
				}
			}else{
				// The same strictly-greater comparison as IsAssemblyReplaceVersion, with both
				// versions read from the files; an older or equal new file gives false.
				if(lOldVersion.FileMajorPart < lNewVersion.FileMajorPart){
					return true;
				}else if(lOldVersion.FileMinorPart < lNewVersion.FileMinorPart && lOldVersion.FileMajorPart == lNewVersion.FileMajorPart){
					return true;
				}else if(lOldVersion.FileBuildPart < lNewVersion.FileBuildPart && lOldVersion.FileMajorPart == lNewVersion.FileMajorPart && lOldVersion.FileMinorPart == lNewVersion.FileMinorPart){
					return true;
				}else if(lOldVersion.FilePrivatePart < lNewVersion.FilePrivatePart && lOldVersion.FileMajorPart == lNewVersion.FileMajorPart && lOldVersion.FileMinorPart == lNewVersion.FileMinorPart && lOldVersion.FileBuildPart == lNewVersion.FileBuildPart ){
					return true;
				}
			}
			return false;
			
		}

		
	}
}
