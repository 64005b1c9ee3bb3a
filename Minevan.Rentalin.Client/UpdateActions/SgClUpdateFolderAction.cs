/*
 * Mirrors folder changes on the client: new, deleted and changed folders are added to, removed
 * from, or updated in the main model's folder manager, and each action returns the model it
 * received.
 */
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Client.UpdateActions
{
	public class SgClUpdateFolderAction : SgFolderAction
	{
        public SgClUpdateFolderAction(SgActionName aActionName): base(aActionName) {}

        protected override object ProcessNew(object aSource, object aData)
        {
            // aData must be a DxModel and the manager a SgClFolderModelManager, or the casts
            // throw.
            SgClFolderModelManager lManager = (SgClFolderModelManager)SgMainModel.MainModel.FolderModelManager;
            lManager.AddModel((DxModel)aData);

            return aData;
        }

        protected override object ProcessDelete(object aSource, object aData)
        {
            SgClFolderModelManager lManager = (SgClFolderModelManager)SgMainModel.MainModel.FolderModelManager;
            // Removal uses only the received model's ID.
            lManager.RemoveModel(((DxModel)aData).ID);

            return aData;
        }

        protected override object ProcessProperties(object aSource, object aData)
        {
            SgClFolderModelManager lManager = (SgClFolderModelManager)SgMainModel.MainModel.FolderModelManager;
            lManager.UpdateModel((DxModel)aData);

            return aData;
        }
	}
}
