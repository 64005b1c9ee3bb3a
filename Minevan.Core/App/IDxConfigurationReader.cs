using System;

namespace Minevan.Core.App
{
	/// <summary>
	/// Reads the application's configuration values by key.
	/// </summary>
	public interface IDxConfigurationReader
	{
		/// <summary>
		/// Read-only; what a missing key yields is left to the implementation.
		/// </summary>
		string this[string aKey]
		{
			get;
		}
	}
}
