// Stand-in for the Minevan.XTral ETL engine (a separate product no registry serves): only the members the server calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Minevan.XTral.DataBase;
using Minevan.XTral.DataBase.MySQL;
using Minevan.XTral.DataBase.PostgreSQL;
using Minevan.XTral.QueryBuilder;

namespace Minevan.XTral
{
	/// <summary>Log of the engine (System.Diagnostics.Trace, e.g. MONO_TRACE_LISTENER=Console.Error).</summary>
	public class XtralLog
	{
		/// <summary>Levels; a message is written when its level is at most CurrentLogLevel.</summary>
		public enum LogLevel { None, Error, Warning, Info, Debug }

		private static LogLevel mCurrentLogLevel = LogLevel.Info;

		public static LogLevel CurrentLogLevel
		{
			get { return mCurrentLogLevel; }
			set { mCurrentLogLevel = value; }
		}

		internal static void Write(LogLevel aLevel, string aMessage)
		{
			if (aLevel != LogLevel.None && aLevel <= mCurrentLogLevel)
				Trace.WriteLine("XTral " + aLevel + ": " + aMessage);
		}
	}

	/// <summary>
	/// Copies tables from the source repository to the target repository.
	/// <para>Source/target file (XTXmlParameterBuilder): &lt;XTral&gt;&lt;Source VENDOR="POSTGRESQL|MYSQL|TEXTO" SERVER DATABASE USER
	/// PASSWORD PORT TIMEOUT | FILEPATH FILENAME HASCOLUMNHEADER DELIMITERFORMAT DELIMITER/&gt;&lt;Target .../&gt;&lt;/XTral&gt;.
	/// The target is a database; a TEXTO source is one delimited file (columns F1..Fn without header).</para>
	/// <para>Transformation file: &lt;Transformation&gt; with one or more
	/// &lt;Table source="t" target="t2" create="true" clear="true"&gt; elements (create: create the missing target table
	/// from the source columns; clear: delete the target rows first, in the same transaction). Their
	/// &lt;Column source="a" target="b" transformation="Upper,Trim"/&gt; children (or &lt;Column target="b" value="constant"/&gt;)
	/// map the columns; without Column children every source column goes to the target column of the same name.
	/// Filter elements inside a Table apply to that table.</para>
	/// <para>Filter file: &lt;Filters&gt;&lt;Filter table="t" column="c" operator="=" value="v"/&gt;...&lt;/Filters&gt;; operators
	/// = &lt;&gt; != &lt; &lt;= &gt; &gt;= like in (child &lt;Value&gt; elements) isnull notnull, or Equal, NotEqual, Less, LessOrEqual, Greater,
	/// GreaterOrEqual, Like, In, IsNull, IsNotNull. Without table the filter applies to every table. All filters must hold.</para>
	/// <para>Transformations file: &lt;Transformations&gt;&lt;Transformation name="N" type="Upper|Lower|Trim|Replace|Substring|Default|Constant"
	/// find replace start length value/&gt;&lt;/Transformations&gt;; a column may also name a type directly.</para>
	/// </summary>
	public class XTral
	{
		#region nested types
		private class TableMap
		{
			public string Source, Target;
			public bool Create, Clear;
			public ArrayList Columns = new ArrayList();
		}

		private class ColumnMap
		{
			public string Source, Target, Value, Transformation;
		}

		private class Filter
		{
			public string Table, Column, Operator;
			public ArrayList Values = new ArrayList();
		}
		#endregion

		#region fields
		private Hashtable mSourceParameters;
		private Hashtable mTargetParameters;
		private ArrayList mTables = new ArrayList();
		private ArrayList mFilters = new ArrayList();
		private Hashtable mTransformations = new Hashtable(StringComparer.OrdinalIgnoreCase);
		#endregion

		#region public methods
		/// <summary>Reads the source/target parameter file.</summary>
		public void SetSourceTargetParameters(string aXmlFile)
		{
			XmlDocument lDocument = Load(aXmlFile);
			mSourceParameters = XTXmlParameterBuilder.ReadParameters(lDocument, "Source");
			mTargetParameters = XTXmlParameterBuilder.ReadParameters(lDocument, "Target");
		}

		/// <summary>Reads the tables and columns to copy.</summary>
		public void SetTransformationXMLFile(string aXmlFile)
		{
			mTables.Clear();
			foreach (XmlElement lTable in Load(aXmlFile).GetElementsByTagName("Table"))
			{
				TableMap lMap = new TableMap();
				lMap.Source = Attribute(lTable, "source", Attribute(lTable, "name", null));
				lMap.Target = Attribute(lTable, "target", lMap.Source);
				if (lMap.Source == null)
					throw new XmlException("Table without source in " + aXmlFile);
				lMap.Create = IsTrue(Attribute(lTable, "create", "false"));
				lMap.Clear = IsTrue(Attribute(lTable, "clear", "false"));
				foreach (XmlNode lNode in lTable.ChildNodes)
				{
					XmlElement lElement = lNode as XmlElement;
					if (lElement != null && lElement.Name == "Column")
					{
						ColumnMap lColumn = new ColumnMap();
						lColumn.Source = Attribute(lElement, "source", Attribute(lElement, "name", null));
						lColumn.Target = Attribute(lElement, "target", lColumn.Source);
						lColumn.Value = Attribute(lElement, "value", null);
						lColumn.Transformation = Attribute(lElement, "transformation", null);
						if (lColumn.Target == null || lColumn.Source == null && lColumn.Value == null)
							throw new XmlException("Column of table " + lMap.Source + " without source, target or value");
						lMap.Columns.Add(lColumn);
					}
					else if (lElement != null && lElement.Name == "Filter")
						mFilters.Add(ReadFilter(lElement, lMap.Source));
				}
				mTables.Add(lMap);
			}
			if (mTables.Count == 0)
				throw new XmlException("No Table element in " + aXmlFile);
		}

		/// <summary>Adds the filters of a filter file.</summary>
		public void AddFilterFromFile(string aXmlFile)
		{
			foreach (XmlElement lFilter in Load(aXmlFile).GetElementsByTagName("Filter"))
				mFilters.Add(ReadFilter(lFilter, null));
		}

		/// <summary>Adds the named transformations of a transformations file (none when it does not exist).</summary>
		public void AddTransformationsFromFile(string aXmlFile)
		{
			if (aXmlFile == null || aXmlFile.Trim() == "" || !File.Exists(LocalPath(aXmlFile)))
			{
				XtralLog.Write(XtralLog.LogLevel.Warning, "No transformations file: " + aXmlFile);
				return;
			}
			foreach (XmlElement lTransformation in Load(aXmlFile).GetElementsByTagName("Transformation"))
				if (lTransformation.GetAttribute("name") != "")
					mTransformations[lTransformation.GetAttribute("name")] = lTransformation;
		}

		/// <summary>Copies every table of the transformation file; each table in one target transaction.</summary>
		public void ExecuteTransformations()
		{
			if (mSourceParameters == null || mTargetParameters == null)
				throw new InvalidOperationException("SetSourceTargetParameters was not called");
			AXTConnectionManager lTarget = CreateConnectionManager(mTargetParameters);
			if (lTarget == null)
				throw new NotSupportedException("The target repository must be a database, not " + mTargetParameters["VENDOR"]);
			AXTConnectionManager lSource = CreateConnectionManager(mSourceParameters);
			foreach (TableMap lMap in mTables)
			{
				XtralLog.Write(XtralLog.LogLevel.Info, "Copying " + lMap.Source + " to " + lMap.Target);
				int lRows = CopyTable(lMap, lSource, lTarget);
				XtralLog.Write(XtralLog.LogLevel.Info, lRows + " rows copied from " + lMap.Source + " to " + lMap.Target);
			}
		}
		#endregion

		#region copy
		private int CopyTable(TableMap aMap, AXTConnectionManager aSource, AXTConnectionManager aTarget)
		{
			// Source columns and rows
			string[] lNames;
			Type[] lTypes;
			XTTableMetaData lSourceMeta = null;
			IEnumerable<object[]> lRows;
			ArrayList lFilters = FiltersOf(aMap.Source);
			if (aSource != null)
			{
				lSourceMeta = aSource.GetTableMetaData(aMap.Source);
				if (!lSourceMeta.Exists)
					throw new InvalidOperationException("Source table not found: " + aMap.Source);
				lNames = new string[lSourceMeta.Columns.Count];
				lTypes = new Type[lNames.Length];
				for (int i = 0; i < lNames.Length; i++)
				{
					lNames[i] = ((XTColumnMetaData)lSourceMeta.Columns[i]).ColumnName;
					lTypes[i] = ((XTColumnMetaData)lSourceMeta.Columns[i]).DataType;
				}
				lRows = ReadDataBase(aSource, lSourceMeta, lFilters);
			}
			else
			{
				List<object[]> lText = ReadTextFile(mSourceParameters, out lNames);
				lTypes = new Type[lNames.Length];
				for (int i = 0; i < lTypes.Length; i++)
					lTypes[i] = typeof(string);
				lRows = FilterRows(lText, lNames, lFilters);
			}

			// Column maps (all columns by name when none are given)
			ArrayList lMaps = aMap.Columns;
			bool lAllColumns = lMaps.Count == 0;
			if (lAllColumns)
			{
				lMaps = new ArrayList();
				foreach (string lName in lNames)
				{
					ColumnMap lColumn = new ColumnMap();
					lColumn.Source = lColumn.Target = lName;
					lMaps.Add(lColumn);
				}
			}
			int[] lIndexes = new int[lMaps.Count];
			for (int i = 0; i < lMaps.Count; i++)
			{
				ColumnMap lColumn = (ColumnMap)lMaps[i];
				lIndexes[i] = lColumn.Source == null ? -1 : IndexOf(lNames, lColumn.Source);
				if (lColumn.Source != null && lIndexes[i] < 0)
					throw new InvalidOperationException("Column " + lColumn.Source + " not found in source table " + aMap.Source);
			}

			// Target table
			XTTableMetaData lTargetMeta = aTarget.GetTableMetaData(aMap.Target);
			if (!lTargetMeta.Exists)
			{
				if (!aMap.Create)
					throw new InvalidOperationException("Target table not found: " + aMap.Target);
				aTarget.ExecuteStatement(CreateStatement(aMap.Target, lMaps, lIndexes, lTypes, lSourceMeta));
				lTargetMeta = aTarget.GetTableMetaData(aMap.Target);
			}
			ArrayList lTargetColumns = new ArrayList();
			ArrayList lUsed = new ArrayList();
			for (int i = 0; i < lMaps.Count; i++)
			{
				XTColumnMetaData lColumn = lTargetMeta.GetColumnMetadata(((ColumnMap)lMaps[i]).Target);
				if (lColumn == null && !lAllColumns)
					throw new InvalidOperationException("Column " + ((ColumnMap)lMaps[i]).Target + " not found in target table " + aMap.Target);
				if (lColumn == null)
					XtralLog.Write(XtralLog.LogLevel.Warning, "Column " + ((ColumnMap)lMaps[i]).Target + " is not in " + aMap.Target + ": not copied");
				else
				{
					lTargetColumns.Add(lColumn);
					lUsed.Add(i);
				}
			}

			// Copy
			int lCount = 0;
			using (DbConnection lConnection = aTarget.OpenConnection())
			using (DbTransaction lTransaction = lConnection.BeginTransaction())
			using (DbCommand lCommand = lConnection.CreateCommand())
			{
				lCommand.Transaction = lTransaction;
				lCommand.CommandTimeout = 0;
				string lTable = aTarget.QualifiedName(lTargetMeta);
				if (aMap.Clear)
				{
					lCommand.CommandText = "DELETE FROM " + lTable;
					lCommand.ExecuteNonQuery();
				}
				StringBuilder lColumns = new StringBuilder();
				StringBuilder lValues = new StringBuilder();
				DbParameter[] lParameters = new DbParameter[lUsed.Count];
				for (int i = 0; i < lUsed.Count; i++)
				{
					lColumns.Append((i > 0 ? ", " : "") + aTarget.QuoteIdentifier(((XTColumnMetaData)lTargetColumns[i]).ColumnName));
					lValues.Append((i > 0 ? ", " : "") + "@p" + i);
					lParameters[i] = AXTConnectionManager.AddParameter(lCommand, "@p" + i, null);
				}
				lCommand.CommandText = "INSERT INTO " + lTable + " (" + lColumns + ") VALUES (" + lValues + ")";
				foreach (object[] lRow in lRows)
				{
					for (int i = 0; i < lUsed.Count; i++)
					{
						int lMapIndex = (int)lUsed[i];
						ColumnMap lColumn = (ColumnMap)lMaps[lMapIndex];
						object lValue = lIndexes[lMapIndex] < 0 ? lColumn.Value : lRow[lIndexes[lMapIndex]];
						if (lColumn.Transformation != null)
							lValue = Transform(lColumn.Transformation, lValue);
						lParameters[i].Value = AXTConnectionManager.ConvertValue(lValue, ((XTColumnMetaData)lTargetColumns[i]).DataType);
					}
					lCommand.ExecuteNonQuery();
					lCount++;
				}
				lTransaction.Commit();
			}
			return lCount;
		}

		/// <summary>CREATE TABLE for a missing target table, typed from the source columns.</summary>
		private static string CreateStatement(string aTable, ArrayList aMaps, int[] aIndexes, Type[] aTypes, XTTableMetaData aSourceMeta)
		{
			XTCreateStatement lCreate = new XTCreateStatement();
			lCreate.Table = aTable;
			QueryBuilderPostgreSQL.XTPostgreSQLCreateTableFunction lKey =
				new QueryBuilderPostgreSQL.XTPostgreSQLCreateTableFunction(QueryBuilderPostgreSQL.XTPostgreSQLCreateTableFunction.FunctionType.PrimaryKey);
			int lSourceKeys = 0;
			if (aSourceMeta != null)
				foreach (XTColumnMetaData lColumn in aSourceMeta.Columns)
					if (lColumn.IsKey)
						lSourceKeys++;
			for (int i = 0; i < aMaps.Count; i++)
			{
				XTColumn lColumn = new XTColumn();
				lColumn.Column = ((ColumnMap)aMaps[i]).Target;
				XTColumnMetaData lSource = aIndexes[i] < 0 || aSourceMeta == null ? null : (XTColumnMetaData)aSourceMeta.Columns[aIndexes[i]];
				if (lSource != null)
					lColumn.DataType = XTPostgreSQLDataType.FromType(lSource.DataType, lSource.SqlType, lSource.ColumnSize, lSource.Scale);
				else
					lColumn.DataType = XTPostgreSQLDataType.FromType(aIndexes[i] < 0 ? typeof(string) : aTypes[aIndexes[i]], null, 0, 0);
				if (((ColumnMap)aMaps[i]).Transformation != null && lColumn.DataType.ValueType == typeof(string))
					lColumn.DataType.DataTypeSize = 0;
				lCreate.addColumn(lColumn);
				if (lSource != null && lSource.IsKey)
					lKey.addColumn(lColumn);
			}
			if (lSourceKeys > 0 && lKey.Columns.Count == lSourceKeys)
				lCreate.AddFunction(lKey);
			return lCreate.GetStatement();
		}

		/// <summary>Rows of a source table, filtered by the database.</summary>
		private static IEnumerable<object[]> ReadDataBase(AXTConnectionManager aSource, XTTableMetaData aTable, ArrayList aFilters)
		{
			using (DbConnection lConnection = aSource.OpenConnection())
			using (DbCommand lCommand = lConnection.CreateCommand())
			{
				StringBuilder lSql = new StringBuilder("SELECT ");
				for (int i = 0; i < aTable.Columns.Count; i++)
					lSql.Append((i > 0 ? ", " : "") + aSource.QuoteIdentifier(((XTColumnMetaData)aTable.Columns[i]).ColumnName));
				lSql.Append(" FROM " + aSource.QualifiedName(aTable));
				for (int f = 0; f < aFilters.Count; f++)
				{
					Filter lFilter = (Filter)aFilters[f];
					XTColumnMetaData lColumn = aTable.GetColumnMetadata(lFilter.Column);
					if (lColumn == null)
						throw new InvalidOperationException("Filter column " + lFilter.Column + " not found in " + aTable.Name);
					string lName = aSource.QuoteIdentifier(lColumn.ColumnName);
					string lParameter = "@f" + f;
					string lCondition;
					switch (lFilter.Operator)
					{
						case "isnull": lCondition = lName + " IS NULL"; break;
						case "notnull": lCondition = lName + " IS NOT NULL"; break;
						case "like":
							lCondition = (lColumn.DataType == typeof(string) ? lName : aSource.TextExpression(lName)) + " LIKE " + lParameter;
							AXTConnectionManager.AddParameter(lCommand, lParameter, FirstValue(lFilter));
							break;
						case "in":
							StringBuilder lList = new StringBuilder();
							for (int v = 0; v < lFilter.Values.Count; v++)
							{
								lList.Append((v > 0 ? ", " : "") + lParameter + "_" + v);
								AXTConnectionManager.AddParameter(lCommand, lParameter + "_" + v, AXTConnectionManager.ConvertValue(lFilter.Values[v], lColumn.DataType));
							}
							lCondition = lFilter.Values.Count == 0 ? "1 = 0" : lName + " IN (" + lList + ")";
							break;
						default:
							lCondition = lName + " " + lFilter.Operator + " " + lParameter;
							AXTConnectionManager.AddParameter(lCommand, lParameter, AXTConnectionManager.ConvertValue(FirstValue(lFilter), lColumn.DataType));
							break;
					}
					lSql.Append((f == 0 ? " WHERE " : " AND ") + lCondition);
				}
				lCommand.CommandText = lSql.ToString();
				lCommand.CommandTimeout = 0;
				XtralLog.Write(XtralLog.LogLevel.Debug, "Reading: " + lCommand.CommandText);
				using (DbDataReader lReader = lCommand.ExecuteReader())
				{
					while (lReader.Read())
					{
						object[] lValues = new object[lReader.FieldCount];
						lReader.GetValues(lValues);
						yield return lValues;
					}
				}
			}
		}
		#endregion

		#region text files
		/// <summary>Rows of a delimited text file (empty fields are NULL).</summary>
		private static List<object[]> ReadTextFile(Hashtable aParameters, out string[] aNames)
		{
			string lPath = LocalPath(Path.Combine(Parameter(aParameters, "FILEPATH"), Parameter(aParameters, "FILENAME")));
			char lDelimiter = ',';
			switch (Parameter(aParameters, "DELIMITERFORMAT").ToLowerInvariant())
			{
				case "tabdelimited": lDelimiter = '\t'; break;
				case "customdelimited":
				case "":
					string lCustom = Parameter(aParameters, "DELIMITER");
					if (lCustom.Length > 0)
						lDelimiter = lCustom == "\\t" ? '\t' : lCustom[0];
					break;
			}
			List<string[]> lLines = ParseDelimited(ReadText(lPath), lDelimiter);
			bool lHeader = IsTrue(Parameter(aParameters, "HASCOLUMNHEADER"));
			int lWidth = 0;
			foreach (string[] lLine in lLines)
				lWidth = Math.Max(lWidth, lLine.Length);
			aNames = new string[lWidth];
			for (int i = 0; i < lWidth; i++)
				aNames[i] = lHeader && lLines.Count > 0 && i < lLines[0].Length && lLines[0][i].Trim() != "" ? lLines[0][i].Trim() : "F" + (i + 1);
			List<object[]> lRows = new List<object[]>();
			for (int r = lHeader ? 1 : 0; r < lLines.Count; r++)
			{
				object[] lRow = new object[lWidth];
				for (int i = 0; i < lWidth; i++)
					lRow[i] = i < lLines[r].Length && lLines[r][i] != "" ? (object)lLines[r][i] : DBNull.Value;
				lRows.Add(lRow);
			}
			return lRows;
		}

		/// <summary>Text of a file: UTF-8 (with or without BOM), else Latin-1.</summary>
		private static string ReadText(string aPath)
		{
			byte[] lBytes = File.ReadAllBytes(aPath);
			try
			{
				string lText = new UTF8Encoding(false, true).GetString(lBytes);
				return lText.Length > 0 && lText[0] == '\uFEFF' ? lText.Substring(1) : lText;
			}
			catch (DecoderFallbackException)
			{
				return Encoding.GetEncoding("iso-8859-1").GetString(lBytes);
			}
		}

		/// <summary>Splits delimited text into lines of fields; "quoted" fields may hold delimiters, newlines and "".</summary>
		private static List<string[]> ParseDelimited(string aText, char aDelimiter)
		{
			List<string[]> lLines = new List<string[]>();
			List<string> lFields = new List<string>();
			StringBuilder lField = new StringBuilder();
			bool lQuoted = false, lAny = false;
			for (int i = 0; i < aText.Length; i++)
			{
				char c = aText[i];
				if (lQuoted)
				{
					if (c == '"' && i + 1 < aText.Length && aText[i + 1] == '"') { lField.Append('"'); i++; }
					else if (c == '"') lQuoted = false;
					else lField.Append(c);
				}
				else if (c == '"' && lField.Length == 0) { lQuoted = true; lAny = true; }
				else if (c == aDelimiter) { lFields.Add(lField.ToString()); lField.Length = 0; lAny = true; }
				else if (c == '\r' || c == '\n')
				{
					if (c == '\r' && i + 1 < aText.Length && aText[i + 1] == '\n') i++;
					if (lAny || lField.Length > 0) { lFields.Add(lField.ToString()); lLines.Add(lFields.ToArray()); }
					lFields.Clear(); lField.Length = 0; lAny = false;
				}
				else { lField.Append(c); lAny = true; }
			}
			if (lAny || lField.Length > 0) { lFields.Add(lField.ToString()); lLines.Add(lFields.ToArray()); }
			return lLines;
		}

		/// <summary>Rows of a text file that pass the filters (numbers and dates compared as such).</summary>
		private static IEnumerable<object[]> FilterRows(List<object[]> aRows, string[] aNames, ArrayList aFilters)
		{
			int[] lIndexes = new int[aFilters.Count];
			for (int f = 0; f < aFilters.Count; f++)
			{
				lIndexes[f] = IndexOf(aNames, ((Filter)aFilters[f]).Column);
				if (lIndexes[f] < 0)
					throw new InvalidOperationException("Filter column " + ((Filter)aFilters[f]).Column + " not found in the text file");
			}
			foreach (object[] lRow in aRows)
			{
				bool lPass = true;
				for (int f = 0; f < aFilters.Count && lPass; f++)
					lPass = Matches((Filter)aFilters[f], lRow[lIndexes[f]] as string);
				if (lPass)
					yield return lRow;
			}
		}

		private static bool Matches(Filter aFilter, string aValue)
		{
			switch (aFilter.Operator)
			{
				case "isnull": return aValue == null;
				case "notnull": return aValue != null;
			}
			if (aValue == null)
				return false;
			if (aFilter.Operator == "like")
				return Regex.IsMatch(aValue, "^" + Regex.Escape(FirstValue(aFilter)).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.Singleline);
			if (aFilter.Operator == "in")
			{
				foreach (string lValue in aFilter.Values)
					if (Compare(aValue, lValue) == 0)
						return true;
				return false;
			}
			int lCompare = Compare(aValue, FirstValue(aFilter));
			switch (aFilter.Operator)
			{
				case "<>": return lCompare != 0;
				case "<": return lCompare < 0;
				case "<=": return lCompare <= 0;
				case ">": return lCompare > 0;
				case ">=": return lCompare >= 0;
				default: return lCompare == 0;
			}
		}

		private static int Compare(string aLeft, string aRight)
		{
			decimal lLeftNumber, lRightNumber;
			if (decimal.TryParse(aLeft.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lLeftNumber) &&
				decimal.TryParse(aRight.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lRightNumber))
				return lLeftNumber.CompareTo(lRightNumber);
			try
			{
				return AXTConnectionManager.ParseDate(aLeft.Trim()).CompareTo(AXTConnectionManager.ParseDate(aRight.Trim()));
			}
			catch (FormatException)
			{
				return string.CompareOrdinal(aLeft, aRight);
			}
		}
		#endregion

		#region transformations and filters
		/// <summary>Applies the comma-separated transformations aNames to aValue.</summary>
		private object Transform(string aNames, object aValue)
		{
			foreach (string lName in aNames.Split(','))
			{
				if (lName.Trim() == "")
					continue;
				XmlElement lDefinition = (XmlElement)mTransformations[lName.Trim()];
				string lType = lDefinition == null ? lName.Trim() : lDefinition.GetAttribute("type");
				string lText = aValue == null || aValue is DBNull ? null : AXTConnectionManager.ToText(aValue);
				switch (lType.ToLowerInvariant())
				{
					case "upper": aValue = lText == null ? aValue : lText.ToUpperInvariant(); break;
					case "lower": aValue = lText == null ? aValue : lText.ToLowerInvariant(); break;
					case "trim": aValue = lText == null ? aValue : lText.Trim(); break;
					case "replace":
						aValue = lText == null ? aValue : lText.Replace(DefinitionValue(lDefinition, lName, "find"), lDefinition.GetAttribute("replace"));
						break;
					case "substring":
						if (lText != null)
						{
							int lStart = Math.Min(lText.Length, int.Parse(DefinitionValue(lDefinition, lName, "start")));
							string lLength = lDefinition.GetAttribute("length");
							aValue = lLength == "" ? lText.Substring(lStart) : lText.Substring(lStart, Math.Min(lText.Length - lStart, int.Parse(lLength)));
						}
						break;
					case "default":
						if (lText == null || lText == "")
							aValue = DefinitionValue(lDefinition, lName, "value");
						break;
					case "constant": aValue = DefinitionValue(lDefinition, lName, "value"); break;
					default: throw new InvalidOperationException("Unknown transformation: " + lName);
				}
			}
			return aValue;
		}

		private static string DefinitionValue(XmlElement aDefinition, string aName, string aAttribute)
		{
			if (aDefinition == null || !aDefinition.HasAttribute(aAttribute))
				throw new InvalidOperationException("Transformation " + aName + " needs a " + aAttribute + " attribute in the transformations file");
			return aDefinition.GetAttribute(aAttribute);
		}

		private static Filter ReadFilter(XmlElement aElement, string aTable)
		{
			Filter lFilter = new Filter();
			lFilter.Table = Attribute(aElement, "table", aTable);
			lFilter.Column = Attribute(aElement, "column", null);
			if (lFilter.Column == null)
				throw new XmlException("Filter without column: " + aElement.OuterXml);
			string lOperator = Attribute(aElement, "operator", "=").Trim().ToLowerInvariant();
			switch (lOperator)
			{
				case "equal": case "==": lOperator = "="; break;
				case "notequal": case "!=": lOperator = "<>"; break;
				case "less": lOperator = "<"; break;
				case "lessorequal": lOperator = "<="; break;
				case "greater": lOperator = ">"; break;
				case "greaterorequal": lOperator = ">="; break;
				case "is null": case "null": lOperator = "isnull"; break;
				case "isnotnull": case "is not null": case "not null": lOperator = "notnull"; break;
			}
			if (Array.IndexOf(new string[] { "=", "<>", "<", "<=", ">", ">=", "like", "in", "isnull", "notnull" }, lOperator) < 0)
				throw new XmlException("Unknown filter operator: " + lOperator);
			lFilter.Operator = lOperator;
			if (aElement.HasAttribute("value"))
				lFilter.Values.Add(aElement.GetAttribute("value"));
			foreach (XmlNode lNode in aElement.ChildNodes)
				if (lNode is XmlElement && lNode.Name == "Value")
					lFilter.Values.Add(lNode.InnerText);
			if (lFilter.Values.Count == 0 && lOperator != "isnull" && lOperator != "notnull" && lOperator != "in")
				throw new XmlException("Filter without value: " + aElement.OuterXml);
			return lFilter;
		}

		private ArrayList FiltersOf(string aTable)
		{
			ArrayList lFilters = new ArrayList();
			foreach (Filter lFilter in mFilters)
				if (lFilter.Table == null || string.Compare(lFilter.Table, aTable, StringComparison.OrdinalIgnoreCase) == 0)
					lFilters.Add(lFilter);
			return lFilters;
		}

		private static string FirstValue(Filter aFilter)
		{
			return (string)aFilter.Values[0];
		}
		#endregion

		#region helpers
		/// <summary>Connection manager for a repository; null for a text-file repository.</summary>
		private static AXTConnectionManager CreateConnectionManager(Hashtable aParameters)
		{
			string lVendor = Parameter(aParameters, "VENDOR").ToUpperInvariant();
			AXTConnectionManager lManager;
			if (lVendor.StartsWith("TEXT"))
				return null;
			if (lVendor.IndexOf("POSTGRE") >= 0)
				lManager = new XTPostgreSQLConnectionManager(Parameter(aParameters, "SERVER"), Parameter(aParameters, "DATABASE"), Parameter(aParameters, "USER"), Parameter(aParameters, "PASSWORD"));
			else if (lVendor.IndexOf("MYSQL") >= 0 || lVendor.IndexOf("MARIADB") >= 0)
				lManager = new XTMySQLConnectionManager(Parameter(aParameters, "SERVER"), Parameter(aParameters, "DATABASE"), Parameter(aParameters, "USER"), Parameter(aParameters, "PASSWORD"));
			else
				throw new NotSupportedException("Repository vendor not supported by XTral: " + lVendor);
			int lNumber;
			if (int.TryParse(Parameter(aParameters, "PORT"), out lNumber))
				lManager.Port = lNumber;
			if (int.TryParse(Parameter(aParameters, "TIMEOUT"), out lNumber))
				lManager.Timeout = lNumber;
			return lManager;
		}

		private static XmlDocument Load(string aXmlFile)
		{
			XmlDocument lDocument = new XmlDocument();
			lDocument.XmlResolver = null;
			lDocument.Load(LocalPath(aXmlFile));
			return lDocument;
		}

		/// <summary>aPath, or with '/' for '\' when only that exists (paths joined Windows-style).</summary>
		private static string LocalPath(string aPath)
		{
			if (File.Exists(aPath) || Path.DirectorySeparatorChar == '\\')
				return aPath;
			string lLocal = aPath.Replace('\\', '/');
			return File.Exists(lLocal) ? lLocal : aPath;
		}

		private static string Parameter(Hashtable aParameters, string aKey)
		{
			object lValue = aParameters[aKey];
			return lValue == null ? "" : lValue.ToString().Trim();
		}

		private static string Attribute(XmlElement aElement, string aName, string aDefault)
		{
			return aElement.HasAttribute(aName) ? aElement.GetAttribute(aName) : aDefault;
		}

		private static bool IsTrue(string aText)
		{
			switch (aText.Trim().ToLowerInvariant())
			{
				case "true": case "yes": case "si": case "sí": case "1": case "s": case "y": return true;
			}
			return false;
		}

		private static int IndexOf(string[] aNames, string aName)
		{
			for (int i = 0; i < aNames.Length; i++)
				if (aNames[i] == aName)
					return i;
			for (int i = 0; i < aNames.Length; i++)
				if (string.Compare(aNames[i], aName, StringComparison.OrdinalIgnoreCase) == 0)
					return i;
			return -1;
		}
		#endregion
	}
}
