/*
 * Mirrors tool-project changes on the client: new, deleted and changed projects are added to,
 * removed from, or updated in the main model's tool-project manager and returned, while opening a
 * project returns null.
 */
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Data;

namespace Minevan.Rentalin.Client.UpdateActions
{
	public class SgClUpdateToolProjectAction : SgToolProjectAction
	{
        public SgClUpdateToolProjectAction(SgActionName aActionName): base(aActionName) {}

        protected override object ProcessNew(object aSource, object aData)
        {
            // Only creation casts to SgClToolProjectModelManager, so it alone throws if the
            // manager has another type.
            SgClToolProjectModelManager lManager = (SgClToolProjectModelManager)SgMainModel.MainModel.ToolProjectModelManager;
            lManager.AddModel((DxModel)aData);

            return aData;
        }

        protected override object ProcessDelete(object aSource, object aData)
        {
            // Delete and properties call the manager through its declared type and need only a
            // DxModel.
            SgMainModel.MainModel.ToolProjectModelManager.RemoveModel(((DxModel)aData).ID);
            return aData;
        }

        protected override object ProcessProperties(object aSource, object aData)
        {
            SgMainModel.MainModel.ToolProjectModelManager.UpdateModel((DxModel)aData);
            return aData;
        }

        /// <summary>
        /// Opening a project changes no model here.
        /// </summary>
        protected override object ProcessOpen(object aSource, object aData) { return null; }
    }
 }
