using System;

namespace Minevan.Core.Actions
{
	/// <summary>
	/// Something that executes actions by name.
	/// </summary>
	public interface IDxActionable
	{
		/// <summary>
		/// Runs the action registered as aActionName, passing aSource and aData.
		/// </summary>
		object ExecuteAction(object aSource, object aActionName, object aData);
	}
}
