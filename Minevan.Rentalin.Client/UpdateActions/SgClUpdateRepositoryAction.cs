/*
 * Mirrors repository changes on the client: each action casts aData to DxModel, then adds it to,
 * removes it from, or updates it in the main model's repository manager, and returns it.
 */
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Client.UpdateActions
{
	public class SgClUpdateRepositoryAction : SgRepositoryAction
	{
        public SgClUpdateRepositoryAction(SgActionName aActionName): base(aActionName) {}

        protected override object ExecuteNew(object aSource, object aData)
        {
            // The cast throws if the main model's manager is not a SgClRepositoryModelManager.
            SgClRepositoryModelManager lManager = (SgClRepositoryModelManager)SgMainModel.MainModel.RepositoryModelManager;
            lManager.AddModel((DxModel)aData);

            return aData;
        }

        protected override object ExecuteDelete(object aSource, object aData)
        {
            SgClRepositoryModelManager lManager = (SgClRepositoryModelManager)SgMainModel.MainModel.RepositoryModelManager;
            // Removal is by the received model's ID only.
            lManager.RemoveModel(((DxModel)aData).ID);

            return aData;
        }

        protected override object ExecuteProperties(object aSource, object aData)
        {
            SgClRepositoryModelManager lManager = (SgClRepositoryModelManager)SgMainModel.MainModel.RepositoryModelManager;
            // UpdateModel receives the new object; the manager decides how it replaces the stored
            // one.
            lManager.UpdateModel((DxModel)aData);

            return aData;
        }
	}
}
