// Stand-in for the Minevan.XTral ETL engine (a separate product no registry serves): only the members the server calls.
using System;
using System.Collections;
using System.Globalization;
using Minevan.XTral.DataBase;

namespace Minevan.XTral.QueryBuilderPostgreSQL
{
	/// <summary>
	/// How the query builders write names and values. Names are read as PostgreSQL reads an unquoted name
	/// (folded to lower case) and double-quoted, so reserved words work; strings are single-quoted with
	/// quotes doubled. MySQL/MariaDB read the same SQL in ANSI_QUOTES, NO_BACKSLASH_ESCAPES mode.
	/// </summary>
	public class XTPostgreSQLSymbol
	{
		/// <summary>A quoted name; "schema.table" gives two quoted parts.</summary>
		public virtual string QuoteIdentifier(string aName)
		{
			string[] lParts = aName.Split('.');
			for (int i = 0; i < lParts.Length; i++)
				lParts[i] = "\"" + lParts[i].Trim().Trim('"').ToLowerInvariant().Replace("\"", "\"\"") + "\"";
			return string.Join(".", lParts);
		}

		/// <summary>A string literal.</summary>
		public virtual string QuoteString(string aText)
		{
			return "'" + aText.Replace("\0", "").Replace("'", "''") + "'";
		}

		/// <summary>Literal for a value given as text for aColumn: numbers and booleans bare,
		/// empty text NULL unless the column holds text, everything else quoted.</summary>
		public virtual string FormatValue(AXTColumn aColumn, string aValue)
		{
			if (aValue == null)
				return "NULL";
			Type lType = aColumn == null ? typeof(string) : aColumn.ValueType;
			if (lType == typeof(string))
				return QuoteString(aValue);
			if (aValue.Trim().Length == 0)
				return "NULL";
			object lValue;
			try
			{
				lValue = AXTConnectionManager.ConvertValue(aValue, lType);
			}
			catch (Exception)
			{
				return QuoteString(aValue);
			}
			return FormatObject(lValue);
		}

		/// <summary>Literal for a typed value.</summary>
		public virtual string FormatObject(object aValue)
		{
			if (aValue == null || aValue is DBNull)
				return "NULL";
			if (aValue is bool)
				return (bool)aValue ? "TRUE" : "FALSE";
			if (aValue is string || aValue is char || aValue is DateTime || aValue is TimeSpan || aValue is byte[])
				return QuoteString(AXTConnectionManager.ToText(aValue));
			if (aValue is float || aValue is double)
			{
				double lDouble = Convert.ToDouble(aValue, CultureInfo.InvariantCulture);
				if (double.IsNaN(lDouble) || double.IsInfinity(lDouble))
					return QuoteString(AXTConnectionManager.ToText(aValue));
				return lDouble.ToString("R", CultureInfo.InvariantCulture);
			}
			if (aValue is IConvertible)
				return AXTConnectionManager.ToText(aValue);
			return QuoteString(aValue.ToString());
		}
	}

	/// <summary>A table clause of a CREATE TABLE statement.</summary>
	public class XTPostgreSQLCreateTableFunction
	{
		/// <summary>The clauses.</summary>
		public enum FunctionType { PrimaryKey }

		#region fields
		private FunctionType mType;
		private ArrayList mColumns = new ArrayList();
		#endregion

		public XTPostgreSQLCreateTableFunction(FunctionType aType)
		{
			mType = aType;
		}

		public FunctionType Type { get { return mType; } }

		/// <summary>XTColumn items the clause names.</summary>
		public IList Columns { get { return mColumns; } }

		public void addColumn(XTColumn aColumn)
		{
			mColumns.Add(aColumn);
		}
	}
}
