// Stand-in for the Jet OLE DB text driver (Provider=Microsoft.Jet.OLEDB.4.0; Extended Properties="text;HDR=...",
// Windows only) behind ADODB: the delimited files of the folder are read into an SQLite database in memory
// (Mono.Data.Sqlite), so that a query naming a file as Jet does ("SELECT * FROM ventas.csv") reads it: each
// file is the table named by its extension in the database named by its base name.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;

namespace ADODB
{
	/// <summary>
	/// Opens a folder of delimited text files as a database.
	/// </summary>
	internal static class TextProvider
	{
		/// <summary>
		/// Opens the files of aFolder; aHeader tells whether their first line names the columns (else F1, F2, ...).
		/// </summary>
		public static DbConnection Open(string aFolder, bool aHeader)
		{
			string lFolder = LocalCube.LocalPath(aFolder ?? "");
			if (!Directory.Exists(lFolder))
				throw new DirectoryNotFoundException("ADODB: text folder not found: " + lFolder);
			SqliteConnection lConnection = new SqliteConnection("Data Source=:memory:");
			lConnection.Open();
			List<string> lAttached = new List<string>();
			foreach (string lFile in Directory.GetFiles(lFolder))
			{
				// The extensions the Jet text driver reads unless told otherwise
				string lExtension = Path.GetExtension(lFile).TrimStart('.').ToLowerInvariant();
				string lBase = Path.GetFileNameWithoutExtension(lFile);
				string[] lLines = Array.IndexOf(new string[] { "txt", "csv", "tab", "asc" }, lExtension) < 0 || lBase.Contains(".") ? new string[0] : File.ReadAllLines(lFile);
				if (lLines.Length == 0)
					continue;
				if (!lAttached.Contains(lBase.ToLowerInvariant()))
					Execute(lConnection, "ATTACH DATABASE ':memory:' AS \"" + lBase + "\"", null, 0);
				lAttached.Add(lBase.ToLowerInvariant());
				string[] lFirst = lLines[0].Split(',');
				List<string> lColumns = new List<string>();
				for (int i = 0; i < lFirst.Length; i++)
					lColumns.Add("\"" + (aHeader ? lFirst[i].Trim().Trim('"') : "F" + (i + 1)) + "\"");
				Execute(lConnection, "CREATE TABLE \"" + lBase + "\".\"" + lExtension + "\" (" + string.Join(", ", lColumns.ToArray()) + ")", null, 0);
				string lInsert = "INSERT INTO \"" + lBase + "\".\"" + lExtension + "\" VALUES (?" + new string(',', lColumns.Count - 1).Replace(",", ", ?") + ")";
				for (int lLine = aHeader ? 1 : 0; lLine < lLines.Length; lLine++)
					if (lLines[lLine].Trim().Length > 0)
						Execute(lConnection, lInsert, lLines[lLine].Split(','), lColumns.Count);
			}
			return lConnection;
		}

		/// <summary>Runs aSql with the first aCount of aValues (numbers as numbers, missing ones as NULL).</summary>
		private static void Execute(SqliteConnection aConnection, string aSql, string[] aValues, int aCount)
		{
			using (SqliteCommand lCommand = aConnection.CreateCommand())
			{
				lCommand.CommandText = aSql;
				for (int i = 0; i < aCount; i++)
				{
					string lValue = i < aValues.Length ? aValues[i].Trim().Trim('"') : null;
					double lNumber;
					lCommand.Parameters.Add(new SqliteParameter(null, lValue != null && double.TryParse(lValue, NumberStyles.Float, CultureInfo.InvariantCulture, out lNumber) ? (object)lNumber : lValue));
				}
				lCommand.ExecuteNonQuery();
			}
		}
	}
}
