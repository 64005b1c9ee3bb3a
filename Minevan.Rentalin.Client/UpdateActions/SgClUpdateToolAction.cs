/*
 * Mirrors tool changes on the client: new and changed tools go to the main model's tool manager
 * and are returned, while deletion leaves the manager as it is and returns null.
 */
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Data;

namespace Minevan.Rentalin.Client.UpdateActions
{
	public class SgClUpdateToolAction : SgToolAction
	{
        public SgClUpdateToolAction(SgActionName aActionName): base(aActionName) {}

        protected override object ProcessNew(object aSource, object aData)
        {
            // The cast throws if the manager is not a SgClToolModelManager or aData is not a
            // DxModel.
            SgClToolModelManager lManager = (SgClToolModelManager)SgMainModel.MainModel.ToolModelManager;
            lManager.AddModel((DxModel)aData);

            return aData;
        }

        /// <summary>
        /// Unlike the other two actions, delete neither touches the manager nor returns the model.
        /// </summary>
        protected override object ProcessDelete(object aSource, object aData)
        {
            return null;
        }

        protected override object ProcessProperties(object aSource, object aData)
        {
            SgClToolModelManager lManager = (SgClToolModelManager)SgMainModel.MainModel.ToolModelManager;
            lManager.UpdateModel((DxModel)aData);

            return aData;
        }
    }
}
