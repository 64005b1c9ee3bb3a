/*
 * Mirrors task changes on the client. New, deleted and changed tasks are added to, removed from,
 * or updated in the main model's task manager, and the received model is returned. Every other
 * task action change nothing here and return null: running, ETL and cube creation, history reading
 * and history archiving.
 */
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Client.UpdateActions
{
	public class SgClUpdateTaskAction : SgTaskAction
	{
        public SgClUpdateTaskAction(SgActionName aActionName): base(aActionName) {}

        protected override object ExecuteNew(object aSource, object aData)
        {
            // aData must be a DxModel and the manager a SgClTaskModelManager, or the casts throw.
            SgClTaskModelManager lManager = (SgClTaskModelManager)SgMainModel.MainModel.TaskModelManager;
            lManager.AddModel((DxModel)aData);

            return aData;
        }

        protected override object ExecuteDelete(object aSource, object aData)
        {
            SgClTaskModelManager lManager = (SgClTaskModelManager)SgMainModel.MainModel.TaskModelManager;
            // Removal needs only the received model's ID.
            lManager.RemoveModel(((DxModel)aData).ID);

            return aData;
        }

        protected override object ExecuteProperties(object aSource, object aData)
        {
            SgClTaskModelManager lManager = (SgClTaskModelManager)SgMainModel.MainModel.TaskModelManager;
            lManager.UpdateModel((DxModel)aData);

            return aData;
        }

        /// <summary>
        /// This and the seven actions after it leave the manager untouched and return null.
        /// </summary>
        protected override object ExecuteTask(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteETLNew(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteCubeNew(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteTaskNow(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteRETLNew(object aSource, object aData)
        {
            return null;
        }		

        protected override object ExecuteTask2(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteTaskGetHisotry(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteTaskArchiveHistory(object aSource, object aData)
        {
            return null;
        }
    }
}
