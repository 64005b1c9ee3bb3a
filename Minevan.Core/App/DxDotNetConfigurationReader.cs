/*
 * Reads configuration values by key from the application's appSettings section through the
 * ConfigurationSettings API.
 */
using System.Configuration;

namespace Minevan.Core.App
{
	public class DxDotNetConfigurationReader : IDxConfigurationReader
	{
		public DxDotNetConfigurationReader()
		{
		}

		#region IDxConfigurationReader Members

		public string this[string aKey]
		{
			get {return ConfigurationSettings.AppSettings[aKey];}
		}

		#endregion
	}
}
