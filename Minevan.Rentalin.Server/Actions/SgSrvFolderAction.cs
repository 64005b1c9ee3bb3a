/*
 * Applies folder create, properties and delete requests to the server's folder store. Each handler
 * casts the payload to an XmlDocument and builds an SgFolderModel from its root element. It then
 * changes FolderModelManager, queues the same model with UpdateManager under the matching action
 * name, and returns it. The store is always changed before the update is queued.
 */
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;
using System.Xml;

namespace Minevan.Rentalin.Server.Actions
{
	public class SgSrvFolderAction : SgFolderAction
	{
		public SgSrvFolderAction(SgActionName aActionName)
			: base(aActionName)
		{

		}

		protected override object ProcessNew(object aSource, object aData)
		{
			XmlDocument xmlDocument = (System.Xml.XmlDocument)aData;
			SgFolderModel folderModel = new SgFolderModel(xmlDocument.DocumentElement, null);
			// The ID from the "folder" table replaces any ID carried in the XML before the model
			// is stored.
			int id = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("folder");
			folderModel.ID = id;
			SgSrvApplication.Application.SrvMainModel.FolderModelManager.AddModel(folderModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.ADD_FOLDER, folderModel);
			return folderModel;
		}

		protected override object ProcessProperties(object aSource, object aData)
		{
			XmlDocument xmlDocument = (System.Xml.XmlDocument)aData;
			SgFolderModel parameterFolderModel = new SgFolderModel(xmlDocument.DocumentElement, null);
			SgSrvApplication.Application.SrvMainModel.FolderModelManager.UpdateModel(parameterFolderModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.PROPERTIES_FOLDER, parameterFolderModel);
			return parameterFolderModel;
		}

		protected override object ProcessDelete(object aSource, object aData)
		{
			XmlDocument xmlDocument = (System.Xml.XmlDocument)aData;
			SgFolderModel folderModel = new SgFolderModel(xmlDocument.DocumentElement, null);
			// Only the parsed ID is used to remove the entry; the rest of the parsed model is just
			// queued and returned.
			SgSrvApplication.Application.SrvMainModel.FolderModelManager.RemoveModel(folderModel.ID);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.DELETE_FOLDER, folderModel);

			return folderModel;
		}
	}
}
