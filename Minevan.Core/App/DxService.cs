/*
 * Windows service base holding a DxApplication and logging an informational entry when the service
 * starts and stops; overrides keep this only by calling the base.
 */
using System.ServiceProcess;
using System.Xml.Serialization;

using Minevan.Core.App;

namespace Minevan.Core.App
{
	public abstract class DxService : ServiceBase
	{
		protected DxApplication mApplication;

		public DxService(DxApplication  aApplication)
		{
			mApplication = aApplication;
		}

		protected override void OnStart(string[] aArgs)
		{
			mApplication.Log.Write(this, "Minevan.Core.Common.DxService started", DxLogLevel.INFORMATIONS);
		}
 
		protected override void OnStop()
		{
			mApplication.Log.Write(this, "Minevan.Core.Common.DxService stopped", DxLogLevel.INFORMATIONS);
		}
	}
}
