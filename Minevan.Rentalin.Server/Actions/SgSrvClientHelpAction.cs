/*
 * Server-side help action handlers, where the block and the user, admin and about pages return
 * null and do nothing. Only the info provider handler does work: it logs the info provider server
 * manager, asks it for assembly info, and logs the returned XML.
 */
using System;
using System.Xml;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Server.Data;

namespace Minevan.Rentalin.Server.Actions
{
    public class SgSrvClientHelpAction : SgClientHelpAction
    {
        public SgSrvClientHelpAction(SgActionName aActionName) : base(aActionName)
        {}

        protected override Object ExecuteBlock(object aSource, Object aData)
        {
            return null;
        }
        #region client-only help pages (a server has no window: nothing to do)
        protected override Object ExecuteUserContents(object aSource, Object aData) { return null; }
        protected override Object ExecuteAdminContents(object aSource, Object aData) { return null; }
        protected override Object ExecuteAbout(object aSource, Object aData) { return null; }
        #endregion
        protected override Object ExecuteInfoProvider(object aSource, Object aData)
        {
            SgSrvApplication.Application.Log.Write(this, "InfoProviderServerManager: [{0}]", DxLogLevel.LOG_DEBUG, SgSrvApplication.Application.InfoProviderServerManager);
            // The assembly info is requested with no data, and the result goes only to the debug
            // log. The handler returns null, so the caller receives none of it.
            XmlDocument lXmlDocument = SgSrvApplication.Application.InfoProviderServerManager.ExecuteAction(SgActionName.INFO_PROVIDER_GET_ASSEMBLIES_INFO, null);
            SgSrvApplication.Application.Log.Write(this, "InfoProviderTestExecution: {0}]", DxLogLevel.LOG_DEBUG, lXmlDocument.DocumentElement.OuterXml);
            return null;
        }
    }
}
