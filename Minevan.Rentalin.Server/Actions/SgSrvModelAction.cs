/*
 * Serves the main-model request: ExecuteGetMainModel logs before and after the lookup and returns
 * the server's SrvMainModel reference itself, not a copy made here.
 */
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;
using Minevan.Core.App;

namespace Minevan.Rentalin.Server.Actions
{
	public class SgSrvModelAction : SgModelAction
	{
		public SgSrvModelAction(SgActionName aActionName)
			: base(aActionName)
		{

		}

		public override object ExecuteGetMainModel(object aSource, object aData)
		{
			DxApplication.Application.Log.Write(this, "Getting main model", DxLogLevel.DEBUG);
			SgMainModel mainModel = SgSrvApplication.Application.SrvMainModel;
			DxApplication.Application.Log.Write(this, "Main model gotten successfully", DxLogLevel.DEBUG);
			return mainModel;
		}
	}
}
