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
			if(!File.Exists(aPathAssemblyOld)){
				return true;
			}
			FileVersionInfo aFiVe_OLD =  FileVersionInfo.GetVersionInfo(aPathAssemblyOld);
			if(aVersionNew.IndexOf(".")<0 && aVersionNew.Length==8){
				String crcOld = SgCRCReader.GetCRC(aPathAssemblyOld);
				String crcNew = aVersionNew;
				if(crcOld != crcNew){
					return true;
				}
			}else if(aVersionNew.IndexOf(".")>=0){//the next part is expected new version with the format x.x.x.x in anothers cases return true
				FileVersionInfoClone aFiVe_NEW =  new FileVersionInfoClone(aVersionNew);
				if(aFiVe_OLD.FileMajorPart < aFiVe_NEW.FileMajorPart){
					return true;
				}else if(aFiVe_OLD.FileMinorPart < aFiVe_NEW.FileMinorPart && aFiVe_OLD.FileMajorPart == aFiVe_NEW.FileMajorPart){
					return true;
				}else if(aFiVe_OLD.FileBuildPart < aFiVe_NEW.FileBuildPart && aFiVe_OLD.FileMajorPart == aFiVe_NEW.FileMajorPart && aFiVe_OLD.FileMinorPart == aFiVe_NEW.FileMinorPart){
					return true;
				}else if(aFiVe_OLD.FilePrivatePart < aFiVe_NEW.FilePrivatePart && aFiVe_OLD.FileMajorPart == aFiVe_NEW.FileMajorPart && aFiVe_OLD.FileMinorPart == aFiVe_NEW.FileMinorPart && aFiVe_OLD.FileBuildPart == aFiVe_NEW.FileBuildPart ){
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
			if(!File.Exists(aPathAssemblyOld)){
				return true;
			}
			if(!File.Exists(aPathAssemblyNew)){
				return false;
			}
			FileVersionInfo aFiVe_OLD =  FileVersionInfo.GetVersionInfo(aPathAssemblyOld);
			FileVersionInfo aFiVe_NEW =  FileVersionInfo.GetVersionInfo(aPathAssemblyNew);
			if(aFiVe_OLD.FileMajorPart == 0 && aFiVe_OLD.FileMinorPart == 0 && aFiVe_OLD.FileBuildPart == 0 && aFiVe_OLD.FilePrivatePart == 0){
				String crcOld = SgCRCReader.GetCRC(aPathAssemblyOld);
				String crcNew = SgCRCReader.GetCRC(aPathAssemblyNew);
				if(crcOld != crcNew){
					return true;
				}
			}else{
				if(aFiVe_OLD.FileMajorPart < aFiVe_NEW.FileMajorPart){
					return true;
				}else if(aFiVe_OLD.FileMinorPart < aFiVe_NEW.FileMinorPart && aFiVe_OLD.FileMajorPart == aFiVe_NEW.FileMajorPart){
					return true;
				}else if(aFiVe_OLD.FileBuildPart < aFiVe_NEW.FileBuildPart && aFiVe_OLD.FileMajorPart == aFiVe_NEW.FileMajorPart && aFiVe_OLD.FileMinorPart == aFiVe_NEW.FileMinorPart){
					return true;
				}else if(aFiVe_OLD.FilePrivatePart < aFiVe_NEW.FilePrivatePart && aFiVe_OLD.FileMajorPart == aFiVe_NEW.FileMajorPart && aFiVe_OLD.FileMinorPart == aFiVe_NEW.FileMinorPart && aFiVe_OLD.FileBuildPart == aFiVe_NEW.FileBuildPart ){
					return true;
				}
			}
			return false;
			
		}

		
	}
}
