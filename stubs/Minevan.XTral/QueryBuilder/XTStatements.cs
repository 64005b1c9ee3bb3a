// Stand-in for the Minevan.XTral ETL engine (a separate product no registry serves): only the members the server calls.
using System;
using System.Collections;
using System.Text;
using Minevan.XTral.DataBase;
using Minevan.XTral.QueryBuilderPostgreSQL;

namespace Minevan.XTral.QueryBuilder
{
	/// <summary>CREATE TABLE statement. All PRIMARY KEY functions make one key over their columns.</summary>
	public class XTCreateStatement
	{
		#region fields
		private string mTable;
		private ArrayList mColumns = new ArrayList();
		private ArrayList mFunctions = new ArrayList();
		private XTPostgreSQLSymbol mSymbol = new XTPostgreSQLSymbol();
		#endregion

		/// <summary>Name of the table to create.</summary>
		public string Table
		{
			get { return mTable; }
			set { mTable = value; }
		}

		public void addColumn(XTColumn aColumn)
		{
			mColumns.Add(aColumn);
		}

		public void AddFunction(XTPostgreSQLCreateTableFunction aFunction)
		{
			mFunctions.Add(aFunction);
		}

		public string GetStatement()
		{
			StringBuilder lSql = new StringBuilder("CREATE TABLE " + mSymbol.QuoteIdentifier(mTable) + " (");
			for (int i = 0; i < mColumns.Count; i++)
			{
				XTColumn lColumn = (XTColumn)mColumns[i];
				lSql.Append((i > 0 ? ", " : "") + mSymbol.QuoteIdentifier(lColumn.Column) + " " +
					(lColumn.DataType == null ? "TEXT" : lColumn.DataType.GetStatement()));
			}
			ArrayList lKey = new ArrayList();
			foreach (XTPostgreSQLCreateTableFunction lFunction in mFunctions)
				foreach (XTColumn lColumn in lFunction.Columns)
					if (!lKey.Contains(mSymbol.QuoteIdentifier(lColumn.Column)))
						lKey.Add(mSymbol.QuoteIdentifier(lColumn.Column));
			if (lKey.Count > 0)
				lSql.Append(", PRIMARY KEY (" + string.Join(", ", (string[])lKey.ToArray(typeof(string))) + ")");
			return lSql.Append(")").ToString();
		}
	}

	/// <summary>INSERT statement of one row.</summary>
	public class XTInsertStatement
	{
		#region fields
		protected XTPostgreSQLSymbol mSymbol;
		protected string mTable;
		protected ArrayList mColumns = new ArrayList();
		protected ArrayList mValues = new ArrayList();
		#endregion

		public XTInsertStatement(XTPostgreSQLSymbol aSymbol)
		{
			mSymbol = aSymbol == null ? new XTPostgreSQLSymbol() : aSymbol;
		}

		public string Table
		{
			get { return mTable; }
			set { mTable = value; }
		}

		/// <summary>Sets aColumn to aValue (text; written as the column's type asks).</summary>
		public void AddColumn(AXTColumn aColumn, string aValue)
		{
			mColumns.Add(aColumn);
			mValues.Add(aValue);
		}

		public virtual string GetStatement()
		{
			StringBuilder lNames = new StringBuilder();
			StringBuilder lValues = new StringBuilder();
			for (int i = 0; i < mColumns.Count; i++)
			{
				lNames.Append((i > 0 ? ", " : "") + mSymbol.QuoteIdentifier(((AXTColumn)mColumns[i]).Column));
				lValues.Append((i > 0 ? ", " : "") + mSymbol.FormatValue((AXTColumn)mColumns[i], (string)mValues[i]));
			}
			return "INSERT INTO " + mSymbol.QuoteIdentifier(mTable) + " (" + lNames + ") VALUES (" + lValues + ")";
		}
	}

	/// <summary>UPDATE statement; the rows are those of ConditionBuilder (all rows when it has none).</summary>
	public class XTUpdateStatement : XTInsertStatement
	{
		private XTConditionBuilder mConditionBuilder = new XTConditionBuilder();

		public XTUpdateStatement(XTPostgreSQLSymbol aSymbol)
			: base(aSymbol)
		{
		}

		public XTConditionBuilder ConditionBuilder
		{
			get { return mConditionBuilder; }
			set { mConditionBuilder = value == null ? new XTConditionBuilder() : value; }
		}

		public override string GetStatement()
		{
			StringBuilder lSql = new StringBuilder("UPDATE " + mSymbol.QuoteIdentifier(mTable) + " SET ");
			for (int i = 0; i < mColumns.Count; i++)
				lSql.Append((i > 0 ? ", " : "") + mSymbol.QuoteIdentifier(((AXTColumn)mColumns[i]).Column) + " = " +
					mSymbol.FormatValue((AXTColumn)mColumns[i], (string)mValues[i]));
			string lWhere = mConditionBuilder.GetCondition(mSymbol);
			if (lWhere.Length == 0)
				XtralLog.Write(XtralLog.LogLevel.Warning, "UPDATE of " + mTable + " without condition changes every row");
			else
				lSql.Append(" WHERE " + lWhere);
			return lSql.ToString();
		}
	}

	/// <summary>Comparison of columns with values (column i with value i, joined by AND).</summary>
	public class XTCondition
	{
		/// <summary>The comparisons.</summary>
		public enum ConditionType { Equal, NotEqual, Less, LessOrEqual, Greater, GreaterOrEqual, Like }

		#region fields
		private ArrayList mColumns = new ArrayList();
		private ArrayList mValues = new ArrayList();
		private ConditionType mType = ConditionType.Equal;
		#endregion

		public ConditionType Type
		{
			get { return mType; }
			set { mType = value; }
		}

		public void AddColumn(AXTColumn aColumn)
		{
			mColumns.Add(aColumn);
		}

		public void AddValue(object aValue)
		{
			mValues.Add(aValue);
		}

		/// <summary>SQL of the condition.</summary>
		public string GetCondition(XTPostgreSQLSymbol aSymbol)
		{
			if (mColumns.Count != mValues.Count)
				throw new InvalidOperationException("Condition with " + mColumns.Count + " columns and " + mValues.Count + " values");
			StringBuilder lSql = new StringBuilder();
			for (int i = 0; i < mColumns.Count; i++)
			{
				string lColumn = aSymbol.QuoteIdentifier(((AXTColumn)mColumns[i]).Column);
				object lValue = mValues[i];
				string lPart;
				if ((lValue == null || lValue is DBNull) && (mType == ConditionType.Equal || mType == ConditionType.NotEqual))
					lPart = lColumn + (mType == ConditionType.Equal ? " IS NULL" : " IS NOT NULL");
				else
					lPart = lColumn + " " + Operator(mType) + " " + aSymbol.FormatObject(lValue);
				lSql.Append((i > 0 ? " AND " : "") + lPart);
			}
			return lSql.ToString();
		}

		private static string Operator(ConditionType aType)
		{
			switch (aType)
			{
				case ConditionType.NotEqual: return "<>";
				case ConditionType.Less: return "<";
				case ConditionType.LessOrEqual: return "<=";
				case ConditionType.Greater: return ">";
				case ConditionType.GreaterOrEqual: return ">=";
				case ConditionType.Like: return "LIKE";
				default: return "=";
			}
		}
	}

	/// <summary>Conditions joined by AND.</summary>
	public class XTConditionBuilder
	{
		private ArrayList mConditions = new ArrayList();

		public void AddCondition(XTCondition aCondition)
		{
			mConditions.Add(aCondition);
		}

		/// <summary>SQL of all conditions ("" when there are none).</summary>
		public string GetCondition(XTPostgreSQLSymbol aSymbol)
		{
			StringBuilder lSql = new StringBuilder();
			foreach (XTCondition lCondition in mConditions)
			{
				string lPart = lCondition.GetCondition(aSymbol);
				if (lPart.Length > 0)
					lSql.Append((lSql.Length > 0 ? " AND " : "") + "(" + lPart + ")");
			}
			return lSql.ToString();
		}
	}
}
