using System;
using System.Xml;
using System.IO;
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Server.Data;


namespace Minevan.Rentalin.Server.Actions
{
	/// <summary>
	/// This action class allow to create the XmlDocument to
	/// get information of files into a tool project.
	/// </summary>
	public class SgSrvToolProjectFileAction : SgToolProjectFileAction
	{
		#region Attributes

		#endregion

		#region Constructor

		/// <summary>
		/// SgSrvToolProjectFileAction constructor.
		/// </summary>
		/// <param name="aActionName">
		/// ActionName.
		/// </param>
		public SgSrvToolProjectFileAction(SgActionName aActionName) : base(aActionName)
		{

		}

		#endregion

		#region Methods

		#region Process methods


		/// <summary>
		/// New, Delete and Properties do nothing on the server and always return null.
		/// </summary>
		protected override object ProcessNew(object aSource, Object aData)
		{
		return null;
		}

		protected override object ProcessDelete(object aSource, object aData)
		{
			return null;
		}

		protected override object ProcessProperties(object aSource, object aData)
		{
			return null;
		}

		protected override object ProcessOpen(object aSource, Object aData)
		{
			SgSrvApplication.Application.Log.Write(this, "Entering to TOOL PROJECT FILE OPEN", DxLogLevel.DEBUG);
			//Serialize the data
			XmlDocument lDoc = (XmlDocument)aData;
			SgToolProjectFileModel lToolProjectFileModel = new SgToolProjectFileModel(lDoc.DocumentElement, (SgXmlInstantiator)null);
			if((SgToolProjectFileModel)SgSrvApplication.Application.SrvMainModel.ToolProjectFileModelManager.GetModelByID(lToolProjectFileModel.ID) == null)
				return null;
		
			//Make the path of model working directory
			String lToolsWorkingDir = SgSrvApplication.Application.ConfigurationReader["ToolsWorkingDir"];

			String lBaseDir = Path.GetFullPath((lToolsWorkingDir + @"\" + lToolProjectFileModel.ID + @"\").Replace('\\', Path.DirectorySeparatorChar));
			// FilePath must resolve inside that folder. A value like ..\8\a.txt resolves outside
			// it, and the open returns null.
			if(!Path.GetFullPath((lBaseDir + lToolProjectFileModel.FilePath).Replace('\\', Path.DirectorySeparatorChar)).StartsWith(lBaseDir, StringComparison.OrdinalIgnoreCase))
				return null;

			SgBlockInfoModel lBlockInfoModel = SgBlockInfoModel.CreateInstance(lToolsWorkingDir + @"\" + lToolProjectFileModel.ID + @"\" + lToolProjectFileModel.FilePath, "\\"+lToolProjectFileModel.ID+"\\"+lToolProjectFileModel.FilePath, lToolProjectFileModel.FilePath, lToolProjectFileModel);

			lBlockInfoModel.Description = lToolProjectFileModel.ID.ToString();

			
			// aSource must be the boxed int session ID, since unboxing any other type throws.
			SgSessionModel lSessionModel = (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID((int)aSource);

			lSessionModel.AddIntoBlockList(lBlockInfoModel);
									
			return lBlockInfoModel;
		}

		/// <summary>
		/// A checkin writes the uploaded bytes, then sets CurrentUserID to 0, stores the model and
		/// logs. If the content ID is unknown, nothing is written or logged.
		/// </summary>
		protected override object ProcessCheckin(object aSource, Object aData)
		{
			//Serialize the data
			XmlDocument lDoc = (XmlDocument)aData;
			SgToolFileContent lToolFileContent = new SgToolFileContent(lDoc.DocumentElement, null);
			//We obtain the tool project file model from manager
			SgToolProjectFileModel lTPFModel = (SgToolProjectFileModel)SgSrvApplication.Application.SrvMainModel.ToolProjectFileModelManager.GetModelByID(lToolFileContent.ID);
			if(lTPFModel == null)
				return null;

		
			SaveFileContent(lToolFileContent,lTPFModel);

			//We update the tool project file model
			lTPFModel.CurrentUserID = 0;
			// CurrentUserID is set to 0 before UpdateModel, so the stored file has no current
			// user.
			SgSrvMainModel.MainModel.ToolProjectFileModelManager.UpdateModel(lTPFModel);

			//We write the log
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.TOOL_PROJECT_FILE_CHECK_IN,lTPFModel);

			return null;
		}

		/// <summary>
		/// Save the file contents into the disk on the configured (==> singleton) local path.
		/// </summary>
		/// <param name="aFileContent">
		/// It is a <see cref="Minevan.Rentalin.Common.Data.SgToolFileContent" /> object used to transfer
		/// the tool project file.
		/// </param>
		/// <param name="aToolProjectFileModel">
		/// It is a model with the description information of the tool project file whose file path
		/// is used to write the file inside the folder named by the content ID.
		/// </param>
		protected void SaveFileContent(SgToolFileContent aFileContent, SgToolProjectFileModel aToolProjectFileModel)
		{
			//We read the dir from the configuration file
			String lToolProjectDir = SgSrvApplication.Application.ConfigurationReader["ToolsWorkingDir"];

			//If the directory doesn't exist we create it
			if(!Directory.Exists(lToolProjectDir))
			{
				Directory.CreateDirectory(lToolProjectDir);
			}

			
			//We add the ID of the file content to the path
			lToolProjectDir = lToolProjectDir + @"\" + aFileContent.ID;

			//Then we check if the directory exists
			if(!Directory.Exists(lToolProjectDir))
			{
				// Both folder levels are created on demand so that File.Create finds the ID
				// folder.
				Directory.CreateDirectory(lToolProjectDir);
			}
			//We save ToolFileContent file into the disk.
			Console.WriteLine("This is the FilePath:"+ aToolProjectFileModel.FilePath);
			// This is the same containment rule as in ProcessOpen, applied to the folder named by
			// the content ID. If FilePath resolves outside it, the method returns without writing.
			String lBaseDir = Path.GetFullPath((lToolProjectDir + "\\").Replace('\\', Path.DirectorySeparatorChar));
			String lFilePath = Path.GetFullPath((lToolProjectDir+"\\" + aToolProjectFileModel.FilePath).Replace('\\', Path.DirectorySeparatorChar));
			if(!lFilePath.StartsWith(lBaseDir, StringComparison.OrdinalIgnoreCase))
				return;
			// File.Create truncates an existing file, so each checkin replaces the whole content.
			FileStream lFileStream = File.Create(lFilePath);
			BinaryWriter lBinaryWriter = new BinaryWriter(lFileStream);
			lBinaryWriter.Write(aFileContent.FileContent,0,aFileContent.FileContent.Length);
			lBinaryWriter.Flush();
			lBinaryWriter.Close();

		}

		/// <summary>
		/// The stored model is updated from the client's model, and only its ID is checked first.
		/// </summary>
		protected override object ProcessCheckout(object aSource, Object aData)
		{
			//Serialize the data 
			XmlDocument lDoc = (XmlDocument)aData;
			SgToolProjectFileModel lTPFModel = new SgToolProjectFileModel(lDoc.DocumentElement, null);

			//We verify if the file exist, if not we exit
			if(SgSrvApplication.Application.SrvMainModel.ToolProjectFileModelManager.GetModelByID(lTPFModel.ID) == null)
				return null;

			//if it exist just update it
			SgSrvMainModel.MainModel.ToolProjectFileModelManager.UpdateModel(lTPFModel);

			//We write the log
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.TOOL_PROJECT_FILE_CHECK_OUT,lTPFModel);

			return null;
		}
		
	
		#endregion

		#endregion
	}





}
