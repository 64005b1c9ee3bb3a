// Stand-in for the ADODB interop (ADO, COM; not served by any registry): reading of OLE DB / ODBC connection
// strings, including the MSOLAP local-cube form (LOCATION=...;SOURCE_DSN="...";CREATECUBE=...;INSERTINTO=...).
using System;
using System.Collections.Generic;
using System.Text;

namespace ADODB
{
	/// <summary>
	/// The key/value pairs of an OLE DB or ODBC connection string (keys without regard to case).
	/// </summary>
	internal class ConnectionStringParts
	{
		#region Members
		private readonly Dictionary<string, string> mValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		#endregion

		/// <summary>
		/// Reads aText. Values may be quoted ("..." with "" for a quote); unquoted values end at a ';' outside
		/// (), [], {} and '...'. The value of INSERTINTO runs to the end of the text.
		/// </summary>
		public ConnectionStringParts(string aText)
		{
			string lText = aText ?? "";
			int i = 0;
			while (i < lText.Length)
			{
				while (i < lText.Length && (char.IsWhiteSpace(lText[i]) || lText[i] == ';'))
					i++;
				int lEqual = lText.IndexOf('=', i);
				if (lEqual < 0)
					break;
				string lKey = lText.Substring(i, lEqual - i).Trim();
				i = lEqual + 1;
				while (i < lText.Length && char.IsWhiteSpace(lText[i]))
					i++;
				StringBuilder lValue = new StringBuilder();
				if (lKey.Equals("INSERTINTO", StringComparison.OrdinalIgnoreCase))
				{
					lValue.Append(lText.Substring(i));
					i = lText.Length;
				}
				else if (i < lText.Length && lText[i] == '"')
				{
					for (i++; i < lText.Length; i++)
					{
						if (lText[i] == '"')
						{
							if (i + 1 < lText.Length && lText[i + 1] == '"') { lValue.Append('"'); i++; }
							else { i++; break; }
						}
						else
							lValue.Append(lText[i]);
					}
					while (i < lText.Length && lText[i] != ';')
						i++;
				}
				else
				{
					int lDepth = 0;
					char lCloser = '\0';
					for (; i < lText.Length; i++)
					{
						char c = lText[i];
						if (lCloser != '\0') { if (c == lCloser) lCloser = '\0'; }
						else if (c == '[') lCloser = ']';
						else if (c == '{') lCloser = '}';
						else if (c == '\'') lCloser = '\'';
						else if (c == '(') lDepth++;
						else if (c == ')') lDepth--;
						else if (c == ';' && lDepth <= 0) break;
						lValue.Append(c);
					}
				}
				if (lKey.Length > 0)
					mValues[lKey] = lValue.ToString().Trim();
			}
		}

		#region Methods
		/// <summary>The value of the first of aKeys that is present and not empty, or null.</summary>
		public string Get(params string[] aKeys)
		{
			foreach (string lKey in aKeys)
			{
				string lValue;
				if (mValues.TryGetValue(lKey, out lValue) && lValue.Length > 0)
					return lValue;
			}
			return null;
		}

		/// <summary>Adds the pairs of another string (an ODBC string nested in Extended Properties) that are not set yet.</summary>
		public void Merge(string aText)
		{
			if (string.IsNullOrEmpty(aText))
				return;
			foreach (KeyValuePair<string, string> lPair in new ConnectionStringParts(aText).mValues)
				if (!mValues.ContainsKey(lPair.Key))
					mValues[lPair.Key] = lPair.Value;
		}
		#endregion
	}
}
