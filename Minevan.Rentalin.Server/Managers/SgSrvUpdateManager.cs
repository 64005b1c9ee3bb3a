/*
 * Fans server-side changes out to every session listed by the session model manager. Add enqueues
 * an action name with its model on each session, optionally skipping one, and AddBlock puts block
 * info into every session's block list.
 */
namespace Minevan.Rentalin.Server.Managers
{
    using System.Collections;
    using Minevan.Core.Data;
    using Minevan.Rentalin.Common.Actions;
    using Minevan.Rentalin.Common.Data;
    using Minevan.Rentalin.Server.App;

    
    public class SgSrvUpdateManager
    {
        public SgSrvUpdateManager()
        {
        }

        public void Add(SgActionName aActionName, SgModel aModel)
        {
            this.Add(aActionName, aModel, null);
        }

        public void Add(SgActionName aActionName, SgModel aModel, SgSessionModel aExcludedSession)
        {
            IList l;

            l = SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModels();

            foreach (SgSessionModel lModel in l)
            {
                // Sessions are skipped by ID, not by reference; a null exclusion skips none.
                if (aExcludedSession == null || lModel.ID != aExcludedSession.ID)
                {
                    lModel.EnqueueUpdate(aActionName, aModel);
                }
            }
        }

        /// <summary>
        /// Resolves the excluded session from its ID; if the lookup yields null, no session is
        /// skipped.
        /// </summary>
        public void Add(SgActionName aActionName, SgModel aModel, int aExcludedSessionID)
        {
            this.Add(
                aActionName,
                aModel,
                (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID(aExcludedSessionID));
        }

        public void AddBlock(SgBlockInfoModel aModel)
        {
            IList l;

            l = SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModels();

            foreach (SgSessionModel lModel in l)
            {
                lModel.AddIntoBlockList(aModel);
            }
        }
    }
}
