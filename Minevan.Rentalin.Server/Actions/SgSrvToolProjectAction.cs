using System;
using System.Xml;
using Minevan.Core.Data;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Server.App;
using System.Collections;

namespace Minevan.Rentalin.Server.Actions
{
	/// <summary>
	/// This action class allow to create the XmlDocument to
	/// add new tool projects, delete it and get all data of
	/// one tool project.
	/// </summary>
	public class SgSrvToolProjectAction : SgToolProjectAction
	{
		#region Attributes

		#endregion

		#region Constructor

		/// <summary>
		/// SgSrvToolProjectAction constructor.
		/// </summary>
		/// <param name="aActionName">
		/// ActionName.
		/// </param>
		public SgSrvToolProjectAction(SgActionName aActionName) : base(aActionName)
		{

		}

		#endregion

		#region Methods

		#region Process methods

		/// <summary>
		/// This method creates a new project with a value for its ID and save it the list into the FolderModelManager object.
		/// About files, the method creates it using the CreateToolFileProjects method of <see cref="SgSrvToolProjectFileModelManager"/> object.
		/// </summary>
		/// <param name="aSource">
		/// An object containing all information of who has made the request.
		/// </param>
		/// <param name="aData">
		/// An Xml containing all data to create a new tool project.
		/// </param>
		/// <returns>
		/// Returns the tool project model.
		/// </returns>
		protected override object ProcessNew(object aSource, object aData)
		{
			//Now we parse all to an objects
			XmlDocument lDoc = (XmlDocument)aData;
			// The model is parsed from the request's root element, and any ID it carries is
			// overwritten below. The ID always comes from the toolproject table, so a client-sent
			// ID is never kept.
			SgToolProjectModel lToolProjectModel = new SgToolProjectModel(lDoc.DocumentElement,null);
			//First we need an ID for the new tool project, we take it from database
			int lNewID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("toolproject");
			//We add the ID to the object
			lToolProjectModel.ID = lNewID;
			//Then we add it to the project (the tool constructor automatically add
			//it to the tree node)
			SgSrvApplication.Application.SrvMainModel.ToolProjectModelManager.AddModel(lToolProjectModel);
			
			//We save the log
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.TOOL_PROJECT_NEW,lToolProjectModel);

			//What we have to do now, is to add all related tool files if it exit
			//First we obtain the list of files
			System.Collections.IList lToolFileModels = SgSrvApplication.Application.SrvMainModel.ToolFileModelManager.GetToolFileModelByToolID(lToolProjectModel.ToolID);

			//Now we create the file list using the dedicated method
			SgSrvToolProjectFileModelManager lToolProjectFileModelManager =
				(SgSrvToolProjectFileModelManager)SgSrvApplication.Application.SrvMainModel.ToolProjectFileModelManager;
			// Files are looked up by the project's ToolID, not by the new project ID. So every
			// project of the same tool gets entries for all files registered under that tool. When
			// the tool has no files, the list comes back empty.
			System.Collections.IList lToolFileProjectModels = lToolProjectFileModelManager.CreateToolFileProjects(lToolFileModels, lToolProjectModel);

			//The last thing is to add all log entries
			for(int i=0;i<lToolFileProjectModels.Count;i++)
			{
				// One TOOL_PROJECT_FILE_NEW log entry is written per created file, after the
				// project's own entry. An empty list adds nothing.
				SgToolProjectFileModel lToolProjectFileModel = (SgToolProjectFileModel)lToolFileProjectModels[i];
				SgSrvApplication.Application.UpdateManager.Add(SgActionName.TOOL_PROJECT_FILE_NEW,lToolProjectFileModel);
			}

			//We return the tool project model
			return lToolProjectModel;
		}


		/// <summary>
		/// This methodod deletes a tool project by its ID
		/// </summary>
		/// <param name="aSource">
		/// An object containing all information of who has made the request.
		/// </param>
		/// <param name="aData">
		/// An Xml containing the tool project to delete.
		/// </param>
		/// <returns>
		/// Returns null.
		/// </returns>
		protected override object ProcessDelete(object aSource, object aData)
		{
			//We serialize just to take the ID
			XmlDocument lDoc = (XmlDocument)aData;
			// Only the ID of the parsed model is used. The other fields sent are ignored.
			SgToolProjectModel lToolProjectModel = new SgToolProjectModel(lDoc.DocumentElement,null);

			// An unknown ID is a no-op that returns null rather than an error, so deleting the
			// same project twice returns null both times.
			if(SgSrvApplication.Application.SrvMainModel.ToolProjectModelManager.GetModelByID(lToolProjectModel.ID) == null)
				return null;

			int lID = lToolProjectModel.ID;
			SgSrvApplication.Application.SrvMainModel.ToolProjectModelManager.RemoveModel(lID);

			return null;
		}


		/// <summary>
		/// This methodod is not supported by the server.
		/// </summary>
		/// <param name="aSource">
		/// An object containing all information of who has made the request.
		/// </param>
		/// <param name="aData">
		/// An object containing the required data.
		/// </param>
		/// <returns>
		/// Never returns; it always throws an <see cref="InvalidOperationException"/>.
		/// </returns>
		protected override object ProcessProperties(object aSource, object aData)
		{
			throw new InvalidOperationException("The method Properties is not supported by the Rentalin Server.");

		}

			/// <summary>
		/// This method calls the <see cref="Minevan.Rentalin.Common.Data.SgToolProjectModel.GetFileContents" /> 
		/// method to get the file model list from the tools working directory, and then will create a new instance of 
		/// <see cref="Minevan.Core.Data.DxXmlSerializableArrayList" />  with all the data that will be returned as a data
		/// response of the requested action.
		/// </summary>
		/// <param name="aSource">
		/// An object containing user data.
		/// </param>
		/// <param name="aData">
		/// An XmlDocument that has all information related to the tool project.
		/// </param>
		/// <returns>
		/// A serializable array list with all data, or null if the tool project doesn't exist.
		/// </returns>
		protected override object ProcessOpen(object aSource, Object aData)
		{
			SgSrvApplication.Application.Log.Write(this, "Entering to TOOL PROJECT OPEN", DxLogLevel.DEBUG);
			//Serialize the data
			XmlDocument lDoc = (XmlDocument)aData;
			// The existence check uses the stored model, but the contents below are read through
			// this parsed request model. So GetFileContents sees the fields the client sent.
			SgToolProjectModel lToolProjectModel = new SgToolProjectModel(lDoc.DocumentElement,null);
			if(SgSrvApplication.Application.SrvMainModel.ToolProjectModelManager.GetModelByID(lToolProjectModel.ID) == null)
				return null;
			
			//Make the path of model working directory
			String lToolsWorkingDir = SgSrvApplication.Application.ConfigurationReader["ToolsWorkingDir"];

			IList lFileModels = lToolProjectModel.GetFileContents(lToolsWorkingDir);
			
		
			// The list is wrapped so it serializes into the XML response.
			return new DxXmlSerializableArrayList(lFileModels);
		}
		#endregion

		#endregion
	}
}
