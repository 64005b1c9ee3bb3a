using System;
using System.Xml;
using System.IO;
using System.Threading;
using Minevan.Core.Data;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Server.Data;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Server.Actions;

namespace Minevan.Rentalin.Server.Actions
{
	/// <summary>
	/// Actions that allow to work with the tools in the tool tree
	/// </summary>
	public class SgSrvToolAction : SgToolAction
	{
		/// <summary>
		///  SgSrvToolAction constructor
		/// </summary>
		/// <param name="aActionName">
		/// The action name
		/// </param>
		public SgSrvToolAction(SgActionName aActionName) : base(aActionName)
		{

		}

		/// <summary>
		/// This method is called when the process has to create a new tool and its file.
		/// It takes the <see cref="SgToolModel" /> given, creates a new <see cref="SgToolFileModel" />
		/// and calls the method <see cref="SaveFileContent" />.
		/// </summary>
		/// <param name="aSource">
		/// An object containing all information of who has made the request.
		/// </param>
		/// <param name="aData">
		/// An XmlDocument with all information to create a new SgToolModel.
		/// </param>
		/// <returns>
		/// The new <see cref="SgToolModel" />.
		/// </returns>
		protected override object ProcessNew(object aSource, Object aData)
		{
			//We parse the data from an xml given
			DxXmlSerializableArrayList lDataElements = new DxXmlSerializableArrayList(((XmlDocument)aData).DocumentElement, new SgXmlInstantiator());
			//We take the SgToolModel
			SgToolModel lToolModel = (SgToolModel)lDataElements[0];
			//We obtain a new ID for a register
			int lNewId = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("tool");
			//We assign the ID
			lToolModel.ID = lNewId;
			//We add the instance into the list
			SgSrvApplication.Application.SrvMainModel.ToolModelManager.AddModel(lToolModel);

			//We do the same with the SgToolFileModel
			SgToolFileContent lToolFileContent = (SgToolFileContent)lDataElements[1];
			// File models take IDs from their own "toolfile" sequence, separate from the tool IDs.
			lNewId = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("toolfile");
			SgToolFileModel lToolFileModel = new SgToolFileModel(lNewId);
			lToolFileModel.Name = lToolModel.Name;
			lToolFileModel.Description = lToolModel.Description;
			lToolFileModel.CreationDate = lToolModel.CreationDate;
			lToolFileModel.CreationTime = lToolModel.CreationTime;
			lToolFileModel.CreationUserID = lToolModel.CreationUserID;
			lToolFileModel.LastChangeDate = lToolModel.LastChangeDate;
			lToolFileModel.LastChangeTime = lToolModel.LastChangeTime;
			// This must run after lToolModel.ID is assigned above, or the file model would point
			// at the client-sent ID.
			lToolFileModel.ToolID = lToolModel.ID;
			// Only the last segment after either separator is kept, e.g. "C:\tools\a.exe" gives
			// "a.exe". The same name is used on disk by SaveFileContent.
			String[] lPathArray = lToolFileContent.FilePath.Split(new char[] {'\\', '/'});
			String lFileName = lToolModel.Name;
		    if(lPathArray.Length>0)
			{			
				lFileName = lPathArray[lPathArray.Length -1];
			}
			// The stored path is just the file name. The folder is derived from the tool ID in
			// ToolsDir.
			lToolFileModel.FilePath = lFileName;	
			
			//We call to save the file into disk
			SaveFileContent(lToolFileContent, lToolModel);
	
			//We add the file model instance into the list
			SgSrvApplication.Application.SrvMainModel.ToolFileModelManager.AddModel(lToolFileModel);

			//We save the log
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.TOOL_NEW,lToolModel);
			
			//We return the tool model
			return lToolModel;
		}


		/// <summary>
		/// This method is called when the process has to delete a tool.
		/// It will remove from the ToolModelManager the model with the ID identified
		/// by the given XmlDocument.
		/// </summary>
		/// <param name="aSource">
		/// An object containing all information of who has made the request.
		/// </param>
		/// <param name="aData">
		/// An object containing the data, in this moment an XmlDocument with the tool to delete.
		/// </param>
		/// <returns>
		/// Always returns null.
		/// </returns>
		protected override object ProcessDelete(object aSource, Object aData)
		{
			//Serialize the data
			XmlDocument lDoc = (XmlDocument)aData;
			//We parse the data
			SgToolModel lToolModel = new SgToolModel(lDoc.DocumentElement, (SgXmlInstantiator)null);
			//If the item to delete doesn't exist, we pass from this method
			if(SgSrvApplication.Application.SrvMainModel.ToolModelManager.GetModelByID(lToolModel.ID) == null)
				return null;
		
			//Delete it
			int lID = lToolModel.ID;
			// Only the tool model is removed here.
			SgSrvApplication.Application.SrvMainModel.ToolModelManager.RemoveModel(lID);
			return null;
		}
	

		/// <summary>
		/// This methos is called when the process has to update a tool and its file.
		/// It will update the list using the UpdateModel method in the ToolModelManager
		/// object using the information from the given XmlDocument.
		/// </summary>
		/// <param name="aSource">
		/// It is an object containing information of who is the action.
		/// </param>
		/// <param name="aData">
		/// An object containing the data, it is a XmlDocument with the tool and optionally its file content.
		/// </param>
		/// <returns>
		/// The updated <see cref="SgToolModel" />, or null if the tool doesn't exist.
		/// </returns>
		protected override object ProcessProperties(object aSource, Object aData)
		{
			//We parse the xml into the objects
			DxXmlSerializableArrayList lDataElements = new DxXmlSerializableArrayList(((XmlDocument)aData).DocumentElement, new SgXmlInstantiator());
			// Element 0 must be the tool model. Element 1, the file content, is optional.
			SgToolModel lToolModel = (SgToolModel)lDataElements[0];
			//If the item to update doesn't exist, we pass from this method
			if(SgSrvApplication.Application.SrvMainModel.ToolModelManager.GetModelByID(lToolModel.ID) == null)
				return null;

			// Both lookups use lToolModel.ID, so the old and new models share an ID and
			// UpdateFileContent deletes and rebuilds the same folder.
			SgToolModel lOldToolModel = (SgToolModel)SgSrvApplication.Application.SrvMainModel.ToolModelManager.GetModelByID(lToolModel.ID);

			// Without file content, only the tool model is updated and the folder on disk is left
			// as it is.
			if(lDataElements.Count>1)
			{
				SgToolFileContent lNewToolFileContent = (SgToolFileContent) lDataElements[1];
				
				//First we take the tool file related to the tool model
				System.Collections.IList lToolFileModels = SgSrvApplication.Application.SrvMainModel.ToolFileModelManager.GetToolFileModelByToolID(lOldToolModel.ID);

				// Only the first file model found for the tool is updated. At least one must
				// exist, or the index throws before anything is changed.
				SgToolFileModel lOldToolFileModel = (SgToolFileModel)lToolFileModels[0];
				// The 0 is overwritten on the next line.
				SgToolFileModel lToolFileModel = new SgToolFileModel(0);

				// Keeping the old file model's ID, creation data and ToolID lets UpdateModel
				// replace the existing entry. Only name, description and last-change data come
				// from the incoming tool.
				lToolFileModel.ID = lOldToolFileModel.ID;
				lToolFileModel.Name = lToolModel.Name;
				lToolFileModel.Description = lToolModel.Description;
				lToolFileModel.CreationDate = lOldToolFileModel.CreationDate;
				lToolFileModel.CreationTime = lOldToolFileModel.CreationTime;
				lToolFileModel.CreationUserID = lOldToolFileModel.CreationUserID;
				lToolFileModel.LastChangeDate = lToolModel.LastChangeDate;
				lToolFileModel.LastChangeTime = lToolModel.LastChangeTime;
				lToolFileModel.ToolID = lOldToolFileModel.ToolID;
				// Both separators are accepted, so "C:\tools\a.exe" and "tools/a.exe" both give
				// "a.exe".
				String[] lPathArray = lNewToolFileContent.FilePath.Split(new char[] {'\\', '/'});
				String lFileName = lToolModel.Name;
				if(lPathArray.Length>0)
				{			
					lFileName = lPathArray[lPathArray.Length -1];
				}
				lToolFileModel.FilePath = lFileName;	
				
				// The disk is rewritten before either model is updated. If this throws, neither
				// manager sees the change.
				UpdateFileContent(lNewToolFileContent, lToolModel, lOldToolModel);

				SgSrvApplication.Application.SrvMainModel.ToolFileModelManager.UpdateModel(lToolFileModel);
			}
			
			//Call the update method
			SgSrvApplication.Application.SrvMainModel.ToolModelManager.UpdateModel(lToolModel);

			//We save the log
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.TOOL_UPDATE,lToolModel);
			//We return it
			return lToolModel;
		}

		/// <summary>
		/// Save the file contents into the disk on the configured (==> singleton) local path.
		/// </summary> 
		/// <param name="aFileContent">
		/// It is a <see cref="Minevan.Rentalin.Common.Data.SgToolFileContent" /> object used to transfer
		/// the tool file.
		/// </param>
		/// <param name="aToolModel">
		/// It is a model with the tool description information that will be used to create a
		/// new folder with their ID, a folder will be created to put all files received associated
		/// to that tool.
		/// </param>
		protected void SaveFileContent(SgToolFileContent aFileContent, SgToolModel aToolModel)
		{
			//We read the dir from the configuration file
			String lToolDir = SgSrvApplication.Application.ConfigurationReader["ToolsDir"];

			//If the directory doesn't exist we create it
			if(!Directory.Exists(lToolDir))
			{
				// CreateDirectory also creates any missing parent folders of ToolsDir.
				Directory.CreateDirectory(lToolDir);
			}

			String lToolDirParent = lToolDir;

			//We add the ID of Tool model to the path
			lToolDir = lToolDir + @"\" + aToolModel.ID;

			//Then we check if the directory of tool model exists
			if(!Directory.Exists(lToolDir))
			{
				// Each tool gets its own subfolder named by its ID, e.g. ToolsDir\42.
				Directory.CreateDirectory(lToolDir);
			}
			//We save ToolFileContent file into the disk.
			String[] pathArray = aFileContent.FilePath.Split(new char[] {'\\', '/'});
			String lFileName = aToolModel.Name;
		    if(pathArray.Length>0)
			{			
				lFileName = pathArray[pathArray.Length -1];
			}
			// The file goes into the tool's ID folder under the name taken from the sent path.
			FileStream lFileStream = File.OpenWrite(lToolDir+"\\" + lFileName);
			BinaryWriter lBinaryWriter = new BinaryWriter(lFileStream);
			// The whole byte array is written. Close also closes the underlying FileStream.
			lBinaryWriter.Write(aFileContent.FileContent,0,aFileContent.FileContent.Length);
			lBinaryWriter.Flush();
			lBinaryWriter.Close();



		}

		/// <summary>
		/// Replace the tool folder and save the file contents into the disk on the configured (==> singleton) local path.
		/// </summary> 
		/// <param name="aFileContent">
		/// It is a <see cref="Minevan.Rentalin.Common.Data.SgToolFileContent" /> object used to transfer
		/// the tool file.
		/// </param>
		/// <param name="aNewToolModel">
		/// It is a model with the tool description information that will be used to create a
		/// new folder with their ID, a folder will be created to put all files received associated
		/// to that tool.
		/// </param>
		/// <param name="aPreToolModel">
		/// The previous tool model, whose folder is deleted.
		/// </param>
		protected void UpdateFileContent(SgToolFileContent aFileContent, SgToolModel aNewToolModel, SgToolModel aPreToolModel)
		{
			//We read the dir from the configuration file
			String lToolDirParent = SgSrvApplication.Application.ConfigurationReader["ToolsDir"];

			//If the directory doesn't exist we create it
			if(!Directory.Exists(lToolDirParent))
			{
				// The parent must exist before the ID subfolder is deleted or recreated below.
				Directory.CreateDirectory(lToolDirParent);
			}

			
			String lToolDirOld = lToolDirParent;
			String lToolDirNew = lToolDirParent;

			//We add the ID of Tool model to the path
			lToolDirOld = lToolDirParent + @"\" + aPreToolModel.ID;
			// The old and new paths differ only if the two models carry different IDs.
			lToolDirNew = lToolDirParent + @"\" + aNewToolModel.ID;

			//First we have to delete all data in the tool folder
			int numTries = 0;
			// Up to 10 attempts, 5 seconds apart, so this can block for about 50 seconds. After
			// the last failure the loop ends and the new file is still written.
			while(numTries < 10)
			{
				try{
					Directory.Delete(lToolDirOld,true);
					break;
				}
				catch(Exception lException)
				{
					numTries++;
					// Each failed attempt logs the full exception at EVENTS level.
					SgSrvApplication.Application.Log.Write(this,"Exception:\n" + lException,DxLogLevel.EVENTS);
					Thread.Sleep(5000);
				}
			}

			//Then we create the new tool folder
			if(!Directory.Exists(lToolDirNew))
			{
				// This recreates the folder removed above, so the tool ends up with only the newly
				// sent file.
				Directory.CreateDirectory(lToolDirNew);
			}
			//We save ToolFileContent file into the disk.
			String[] pathArray = aFileContent.FilePath.Split(new char[] {'\\', '/'});
			String lFileName = aNewToolModel.Name;
			if(pathArray.Length>0)
			{			
				lFileName = pathArray[pathArray.Length -1];
			}
			// Once the old folder is gone this creates a fresh file. File.OpenWrite does not
			// truncate a file that already exists.
			FileStream lFileStream = File.OpenWrite(lToolDirNew + "\\" + lFileName);
			BinaryWriter lBinaryWriter = new BinaryWriter(lFileStream);
			lBinaryWriter.Write(aFileContent.FileContent,0,aFileContent.FileContent.Length);
			lBinaryWriter.Flush();
			lBinaryWriter.Close();



		}

	}
}
