using System;

namespace Minevan.Core.Data
{
	/// <summary>
	/// Builds a parameter value of one type from its text.
	/// </summary>
	public delegate object DxParameterInstantiatorHandler(string aValue);
}
