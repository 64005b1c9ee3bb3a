using Minevan.Rentalin.Common.Actions;

namespace Minevan.Rentalin.Client.Actions
{
	/// <summary>
	/// Model actions of the client. ModelGetMainModel (InitializeMainModel) runs before the main model is loaded:
	/// the first-run set-up (ApplicationFirstTime, driven by the FirstTimeExecuted setting).
	/// </summary>
	public class SgClModelAction : SgModelAction
	{
		public SgClModelAction(SgActionName aActionName) : base(aActionName)
		{
		}

		/// <summary>
		/// Returns whatever the first-run action returns; a new instance of that action is built on
		/// every call.
		/// </summary>
		public override object ExecuteGetMainModel(object aSource, object aData)
		{
			return new SgClApplicationAction(SgActionName.ApplicationFirstTime).Execute(aSource, aData);
		}
	}
}
