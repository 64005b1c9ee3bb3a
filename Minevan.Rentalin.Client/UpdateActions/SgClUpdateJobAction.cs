/*
 * Mirrors job changes on the client: new, deleted and changed jobs are passed to the main model's
 * job manager and returned. The run actions (ExecuteJobNow, ExecuteJob, ExecuteJob2) change
 * nothing here and return null.
 */
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Data;

namespace Minevan.Rentalin.Client.UpdateActions
{
	public class SgClUpdateJobAction : SgJobAction
	{
        public SgClUpdateJobAction(SgActionName aActionName): base(aActionName) {}

        protected override object ExecuteNew(object aSource, object aData)
        {
            // The cast throws if the main model's manager is not a SgClJobModelManager; aData must
            // be a DxModel.
            SgClJobModelManager lManager = (SgClJobModelManager)SgMainModel.MainModel.JobModelManager;
            lManager.AddModel((DxModel)aData);

            return aData;
        }

        protected override object ExecuteDelete(object aSource, object aData)
        {
            SgClJobModelManager lManager = (SgClJobModelManager)SgMainModel.MainModel.JobModelManager;
            // Removal uses only the received model's ID.
            lManager.RemoveModel(((DxModel)aData).ID);

            return aData;
        }

        protected override object ExecuteProperties(object aSource, object aData)
        {
            SgClJobModelManager lManager = (SgClJobModelManager)SgMainModel.MainModel.JobModelManager;
            lManager.UpdateModel((DxModel)aData);

            return aData;
        }

        /// <summary>
        /// Running a job does nothing on the client; all three run actions return null.
        /// </summary>
        protected override object ExecuteJobNow(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteJob(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteJob2(object aSource, object aData)
        {
            return null;
        }
	}
}
