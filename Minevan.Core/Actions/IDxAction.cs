using System;

namespace Minevan.Core.Actions
{
	/// <summary>
	/// An action that a controller registers by name and executes.
	/// </summary>
	public interface IDxAction
	{
		/// <summary>
		/// Key the action is registered under; any object.
		/// </summary>
		object GetName();

		/// <summary>
		/// Runs the action for aSource with aData and returns its result.
		/// </summary>
		object Execute(object aSource, object aData);
	}
}
