using System;

namespace Minevan.Core.App
{
	/// <summary>
	/// Raised when a setting is added or modified.
	/// </summary>
	public delegate void SettingsHandler(string aKey, string aValue);
}
