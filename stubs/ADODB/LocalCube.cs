// Stand-in for the MSOLAP local-cube engine reached through ADODB (PivotTable Service, Windows only; not
// served by any registry). Opening "LOCATION=<file>;SOURCE_DSN=...;CREATECUBE=CREATE CUBE ...;INSERTINTO=
// INSERT INTO ... SELECT ..." writes the cube's definition (dimensions, hierarchies, levels with the member
// names read from the source through the SELECT, measures) into <file> as a small XML document. No fact data
// is aggregated: nothing in Minevan queries cube cells on this system.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace ADODB
{
	/// <summary>
	/// Builds and reads the XML local cube files.
	/// </summary>
	internal static class LocalCube
	{
		#region Definition
		private class LevelDef
		{
			public string Name;
			public string Type = "";
			public readonly List<string> Members = new List<string>();
			public readonly HashSet<string> Known = new HashSet<string>();
		}

		private class HierarchyDef
		{
			public string Name;
			public readonly List<LevelDef> Levels = new List<LevelDef>();
		}

		private class DimensionDef
		{
			public string Name;
			public string Type = "";
			public readonly List<HierarchyDef> Hierarchies = new List<HierarchyDef>();
		}

		private class MeasureDef
		{
			public string Name;
			public string Function = "";
			public string Format = "";
		}

		private class CubeDef
		{
			public string Name;
			public readonly List<DimensionDef> Dimensions = new List<DimensionDef>();
			public readonly List<MeasureDef> Measures = new List<MeasureDef>();
		}
		#endregion

		#region Public Methods
		/// <summary>A Windows path (maybe quoted) as a path of this system.</summary>
		public static string LocalPath(string aPath)
		{
			string lPath = aPath.Trim().Trim('"');
			return Path.DirectorySeparatorChar == '/' ? lPath.Replace('\\', '/') : lPath;
		}

		/// <summary>Whether aPath names a local cube file rather than a server.</summary>
		public static bool IsCubeFile(string aPath)
		{
			return aPath.Length > 0 && (aPath.Trim().Trim('"').EndsWith(".cub", StringComparison.OrdinalIgnoreCase) || File.Exists(LocalPath(aPath)));
		}

		/// <summary>Builds the cube described by the connection string; returns the file written.</summary>
		public static string Build(ConnectionStringParts aParts, string aUserID, string aPassword)
		{
			string lLocation = aParts.Get("LOCATION", "Data Source");
			if (lLocation == null)
				throw new ArgumentException("MSOLAP: CREATECUBE needs a LOCATION.");
			CubeDef lCube = ParseCreateCube(aParts.Get("CREATECUBE"));
			string lInsert = aParts.Get("INSERTINTO");
			if (lInsert != null)
				LoadMembers(lCube, lInsert, aParts.Get("SOURCE_DSN"), aUserID, aPassword);
			string lFile = LocalPath(lLocation);
			Write(lCube, lFile);
			return lFile;
		}

		/// <summary>The names of the cubes of a local cube file.</summary>
		public static List<string> CubeNames(string aFile)
		{
			XmlDocument lDocument = new XmlDocument();
			try
			{
				// A file that is not XML, such as a binary local cube written by the Windows
				// PivotTable Service, makes Load throw and is reported as NotSupportedException,
				// whereas the real MSOLAP engine opens such files.
				lDocument.Load(aFile);
			}
			catch (XmlException e)
			{
				throw new NotSupportedException("MSOLAP: " + aFile + " is not a local cube written on this system.", e);
			}
			if (lDocument.DocumentElement.Name != "LocalCube")
				throw new NotSupportedException("MSOLAP: " + aFile + " is not a local cube written on this system.");
			List<string> lNames = new List<string>();
			foreach (XmlElement lCube in lDocument.DocumentElement.SelectNodes("Cube"))
				lNames.Add(lCube.GetAttribute("Name"));
			return lNames;
		}
		#endregion

		#region CREATE CUBE
		private static CubeDef ParseCreateCube(string aStatement)
		{
			Match lHead = Regex.Match(aStatement, @"^\s*CREATE\s+CUBE\s+(\[(?:[^\]]|\]\])*\]|[^\s(]+)\s*\(", RegexOptions.IgnoreCase);
			if (!lHead.Success)
				throw new FormatException("MSOLAP: CREATECUBE must read CREATE CUBE <name> ( ... ).");
			CubeDef lCube = new CubeDef();
			lCube.Name = Unbracket(lHead.Groups[1].Value);
			int lOpen = lHead.Index + lHead.Length - 1;
			string lBody = aStatement.Substring(lOpen + 1, MatchingParenthesis(aStatement, lOpen) - lOpen - 1);
			DimensionDef lDimension = null;
			HierarchyDef lHierarchy = null;
			foreach (string lClause in Split(lBody, ','))
			{
				List<string> lTokens = Tokens(lClause);
				if (lTokens.Count < 2)
					continue;
				string lName = Unbracket(lTokens[1]);
				switch (lTokens[0].ToUpperInvariant())
				{
					case "DIMENSION":
						lDimension = new DimensionDef();
						lDimension.Name = lName;
						lDimension.Type = After(lTokens, "TYPE");
						lCube.Dimensions.Add(lDimension);
						lHierarchy = null;
						break;
					case "HIERARCHY":
						if (lDimension == null)
							throw new FormatException("MSOLAP: HIERARCHY " + lName + " outside a DIMENSION.");
						lHierarchy = new HierarchyDef();
						lHierarchy.Name = lName;
						lDimension.Hierarchies.Add(lHierarchy);
						break;
					case "LEVEL":
						if (lDimension == null)
							throw new FormatException("MSOLAP: LEVEL " + lName + " outside a DIMENSION.");
						if (lHierarchy == null)
						{
							lHierarchy = new HierarchyDef();
							lHierarchy.Name = lDimension.Name;
							lDimension.Hierarchies.Add(lHierarchy);
						}
						LevelDef lLevel = new LevelDef();
						lLevel.Name = lName;
						lLevel.Type = After(lTokens, "TYPE");
						if (lLevel.Type == "ALL")
							AddMember(lLevel, lName);
						lHierarchy.Levels.Add(lLevel);
						break;
					case "MEASURE":
						MeasureDef lMeasure = new MeasureDef();
						lMeasure.Name = lName;
						lMeasure.Function = After(lTokens, "FUNCTION");
						lMeasure.Format = After(lTokens, "FORMAT").Trim('\'');
						lCube.Measures.Add(lMeasure);
						break;
				}
			}
			return lCube;
		}

		/// <summary>Words, [names] and 'strings' of a clause.</summary>
		private static List<string> Tokens(string aClause)
		{
			List<string> lTokens = new List<string>();
			foreach (Match lMatch in Regex.Matches(aClause, @"\[(?:[^\]]|\]\])*\]|'(?:[^']|'')*'|[^\s\[']+"))
				lTokens.Add(lMatch.Value);
			return lTokens;
		}

		/// <summary>The token after the keyword aKeyword (upper case unless quoted), or "".</summary>
		private static string After(List<string> aTokens, string aKeyword)
		{
			int lIndex = aTokens.FindIndex(delegate (string aToken) { return aToken.Equals(aKeyword, StringComparison.OrdinalIgnoreCase); });
			if (lIndex < 0 || lIndex + 1 >= aTokens.Count)
				return "";
			string lValue = aTokens[lIndex + 1];
			return lValue.StartsWith("'") ? lValue.Replace("''", "'") : lValue.ToUpperInvariant();
		}
		#endregion

		#region INSERT INTO
		/// <summary>
		/// Runs the SELECT of the INSERT INTO statement on the source and keeps the distinct member names of
		/// each level it fills (columns map to the targets by position; SKIPONECOLUMN and measures are skipped).
		/// </summary>
		private static void LoadMembers(CubeDef aCube, string aInsert, string aSourceDsn, string aUserID, string aPassword)
		{
			Match lHead = Regex.Match(aInsert, @"^\s*INSERT\s+INTO\s+(\[(?:[^\]]|\]\])*\]|[^\s(]+)\s*\(", RegexOptions.IgnoreCase);
			if (!lHead.Success)
				throw new FormatException("MSOLAP: INSERTINTO must read INSERT INTO <cube> ( ... ) SELECT ...");
			int lOpen = lHead.Index + lHead.Length - 1;
			int lClose = MatchingParenthesis(aInsert, lOpen);
			string lRest = aInsert.Substring(lClose + 1);
			Match lSelect = Regex.Match(lRest, @"\bSELECT\b", RegexOptions.IgnoreCase);
			if (!lSelect.Success)
				throw new FormatException("MSOLAP: INSERTINTO has no SELECT.");
			string lQuery = lRest.Substring(lSelect.Index).Trim().TrimEnd(';');
			if (aSourceDsn == null)
				throw new ArgumentException("MSOLAP: INSERTINTO needs a SOURCE_DSN.");

			// Target of each column, then the column that names the members of each level (NAME before KEY).
			List<string> lTargets = Split(aInsert.Substring(lOpen + 1, lClose - lOpen - 1), ',');
			LevelDef[] lLevels = new LevelDef[lTargets.Count];
			string[] lProperties = new string[lTargets.Count];
			for (int i = 0; i < lTargets.Count; i++)
				lLevels[i] = TargetLevel(aCube, lTargets[i], out lProperties[i]);
			Dictionary<LevelDef, int> lColumns = new Dictionary<LevelDef, int>();
			foreach (string lWanted in new string[] { "NAME", "KEY" })
				for (int i = 0; i < lTargets.Count; i++)
					if (lLevels[i] != null && lProperties[i] == lWanted && !lColumns.ContainsKey(lLevels[i]))
						lColumns[lLevels[i]] = i;

			ConnectionStringParts lSource = new ConnectionStringParts(aSourceDsn);
			lSource.Merge(lSource.Get("Extended Properties"));
			using (DbConnection lConnection = RelationalProvider.Open(lSource, null, aUserID, aPassword, 60))
			using (DbCommand lCommand = lConnection.CreateCommand())
			{
				lCommand.CommandText = lQuery;
				lCommand.CommandTimeout = 0;
				using (DbDataReader lReader = lCommand.ExecuteReader())
					while (lReader.Read())
						foreach (KeyValuePair<LevelDef, int> lColumn in lColumns)
							if (lColumn.Value < lReader.FieldCount && !lReader.IsDBNull(lColumn.Value))
								AddMember(lColumn.Key, Convert.ToString(lReader.GetValue(lColumn.Value), CultureInfo.InvariantCulture));
			}
		}

		/// <summary>The level a target ([Dim].[Level], [Dim].[Level].NAME|KEY) fills, or null; aProperty gets NAME or KEY.</summary>
		private static LevelDef TargetLevel(CubeDef aCube, string aTarget, out string aProperty)
		{
			aProperty = "NAME";
			List<string> lParts = Split(aTarget.Trim(), '.');
			DimensionDef lDimension = aCube.Dimensions.Find(delegate (DimensionDef aDim) { return aDim.Name.Equals(Unbracket(lParts[0]), StringComparison.OrdinalIgnoreCase); });
			if (lDimension == null)
				return null;
			for (int i = lParts.Count - 1; i >= 1; i--)
				foreach (HierarchyDef lHierarchy in lDimension.Hierarchies)
					foreach (LevelDef lLevel in lHierarchy.Levels)
						if (lLevel.Name.Equals(Unbracket(lParts[i]), StringComparison.OrdinalIgnoreCase))
						{
							string lProperty = i + 1 < lParts.Count ? Unbracket(lParts[i + 1]).ToUpperInvariant() : "NAME";
							aProperty = lProperty == "KEY" ? "KEY" : lProperty == "NAME" ? "NAME" : "";
							return aProperty.Length > 0 ? lLevel : null;
						}
			// [Dim] alone fills the dimension's only level.
			if (lParts.Count == 1)
				foreach (HierarchyDef lHierarchy in lDimension.Hierarchies)
					foreach (LevelDef lLevel in lHierarchy.Levels)
						if (lLevel.Type != "ALL")
							return lLevel;
			return null;
		}

		private static void AddMember(LevelDef aLevel, string aName)
		{
			if (aLevel.Known.Add(aName))
				aLevel.Members.Add(aName);
		}
		#endregion

		#region Text helpers
		private static string Unbracket(string aName)
		{
			string lName = aName.Trim();
			if (lName.StartsWith("[") && lName.EndsWith("]"))
				lName = lName.Substring(1, lName.Length - 2).Replace("]]", "]");
			return lName;
		}

		/// <summary>Position of the ')' closing the '(' at aOpen (skipping [], '' and "").</summary>
		private static int MatchingParenthesis(string aText, int aOpen)
		{
			int lDepth = 0;
			char lCloser = '\0';
			for (int i = aOpen; i < aText.Length; i++)
			{
				char c = aText[i];
				if (lCloser != '\0') { if (c == lCloser) lCloser = '\0'; }
				else if (c == '[') lCloser = ']';
				else if (c == '\'' || c == '"') lCloser = c;
				else if (c == '(') lDepth++;
				else if (c == ')' && --lDepth == 0) return i;
			}
			throw new FormatException("MSOLAP: unbalanced parentheses.");
		}

		/// <summary>Splits aText at aSeparator outside (), [], '' and "".</summary>
		private static List<string> Split(string aText, char aSeparator)
		{
			List<string> lParts = new List<string>();
			StringBuilder lPart = new StringBuilder();
			int lDepth = 0;
			char lCloser = '\0';
			foreach (char c in aText)
			{
				if (lCloser != '\0') { if (c == lCloser) lCloser = '\0'; }
				else if (c == '[') lCloser = ']';
				else if (c == '\'' || c == '"') lCloser = c;
				else if (c == '(') lDepth++;
				else if (c == ')') lDepth--;
				else if (c == aSeparator && lDepth == 0)
				{
					lParts.Add(lPart.ToString());
					lPart.Length = 0;
					continue;
				}
				lPart.Append(c);
			}
			if (lPart.ToString().Trim().Length > 0)
				lParts.Add(lPart.ToString());
			return lParts;
		}
		#endregion

		#region File
		private static void Write(CubeDef aCube, string aFile)
		{
			string lDirectory = Path.GetDirectoryName(aFile);
			if (!string.IsNullOrEmpty(lDirectory))
				Directory.CreateDirectory(lDirectory);
			XmlWriterSettings lSettings = new XmlWriterSettings();
			lSettings.Indent = true;
			lSettings.Encoding = new UTF8Encoding(false);
			using (XmlWriter lWriter = XmlWriter.Create(aFile, lSettings))
			{
				lWriter.WriteStartElement("LocalCube");
				lWriter.WriteStartElement("Cube");
				lWriter.WriteAttributeString("Name", aCube.Name);
				foreach (DimensionDef lDimension in aCube.Dimensions)
				{
					lWriter.WriteStartElement("Dimension");
					lWriter.WriteAttributeString("Name", lDimension.Name);
					lWriter.WriteAttributeString("Type", lDimension.Type);
					foreach (HierarchyDef lHierarchy in lDimension.Hierarchies)
					{
						lWriter.WriteStartElement("Hierarchy");
						lWriter.WriteAttributeString("Name", lHierarchy.Name);
						foreach (LevelDef lLevel in lHierarchy.Levels)
						{
							lWriter.WriteStartElement("Level");
							lWriter.WriteAttributeString("Name", lLevel.Name);
							lWriter.WriteAttributeString("Type", lLevel.Type);
							foreach (string lMember in lLevel.Members)
							{
								lWriter.WriteStartElement("Member");
								lWriter.WriteAttributeString("Name", lMember);
								lWriter.WriteEndElement();
							}
							lWriter.WriteEndElement();
						}
						lWriter.WriteEndElement();
					}
					lWriter.WriteEndElement();
				}
				foreach (MeasureDef lMeasure in aCube.Measures)
				{
					lWriter.WriteStartElement("Measure");
					lWriter.WriteAttributeString("Name", lMeasure.Name);
					lWriter.WriteAttributeString("Function", lMeasure.Function);
					lWriter.WriteAttributeString("Format", lMeasure.Format);
					lWriter.WriteEndElement();
				}
				lWriter.WriteEndElement();
				lWriter.WriteEndElement();
			}
		}
		#endregion
	}
}
