using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;

namespace Minevan.Rentalin.Common.Tools
{
	/// <summary>
	/// The ODBC drivers installed on the machine, as the system's ODBC configuration lists them.
	/// </summary>
	public static class SgOdbcProviders
	{
		#region Public methods

		/// <summary>
		/// The names of the installed ODBC drivers: on Windows the values of
		/// HKLM\SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers, elsewhere the sections of unixODBC's odbcinst.ini.
		/// </summary>
		public static ArrayList GetOdbcProviders()
		{
			// Win32NT covers every NT-based Windows; any other platform reads the ini file.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				return GetRegistryProviders();
			return GetIniProviders();
		}

		#endregion

		#region Private methods

		private static ArrayList GetRegistryProviders()
		{
			ArrayList lProviders = new ArrayList();
			// OpenSubKey returns null for a missing key, which gives an empty list.
			using (RegistryKey lKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ODBC\\ODBCINST.INI\\ODBC Drivers"))
			{
				if (lKey != null)
				{
					foreach (string lName in lKey.GetValueNames())
					{
						lProviders.Add(lName);
					}
				}
			}
			return lProviders;
		}

		private static ArrayList GetIniProviders()
		{
			ArrayList lProviders = new ArrayList();
			string lDir = Environment.GetEnvironmentVariable("ODBCSYSINI");
			string lIni = Environment.GetEnvironmentVariable("ODBCINSTINI");
			// A rooted ODBCINSTINI is used as is; otherwise ODBCSYSINI=/opt/odbc with no
			// ODBCINSTINI gives /opt/odbc/odbcinst.ini.
			string lPath = lIni != null && Path.IsPathRooted(lIni) ? lIni
				: Path.Combine(string.IsNullOrEmpty(lDir) ? "/etc" : lDir, string.IsNullOrEmpty(lIni) ? "odbcinst.ini" : lIni);
			// No file means no drivers, not an error.
			if (!File.Exists(lPath))
				return lProviders;

			foreach (string lRawLine in File.ReadAllLines(lPath))
			{
				string lLine = lRawLine.Trim();
				// Only section headers name drivers; key lines are ignored.
				if (lLine.StartsWith("[") && lLine.EndsWith("]"))
				{
					string lName = lLine.Substring(1, lLine.Length - 2).Trim();
					// [ODBC] and [ODBC Drivers] hold settings, not drivers; a repeated section is
					// listed once.
					if (lName.Length > 0 && !lName.Equals("ODBC", StringComparison.OrdinalIgnoreCase)
						&& !lName.Equals("ODBC Drivers", StringComparison.OrdinalIgnoreCase) && !lProviders.Contains(lName))
					{
						lProviders.Add(lName);
					}
				}
			}
			return lProviders;
		}

		#endregion
	}
}
