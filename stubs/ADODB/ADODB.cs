// Stand-in for the ADODB interop (Microsoft ActiveX Data Objects, COM; not served by any registry): only the
// members Minevan calls. Relational connections hand on to ADO.NET providers (RelationalProvider); MSOLAP
// connections work on local cube files (LocalCube).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;

namespace ADODB
{
	#region Enumerations
	/// <summary>Schema rowsets of OpenSchema.</summary>
	public enum SchemaEnum
	{
		adSchemaCatalogs = 1,
		adSchemaCubes = 32
	}

	/// <summary>Cursor types of Recordset.Open (every recordset here is a static, client-side one).</summary>
	public enum CursorTypeEnum
	{
		adOpenKeyset = 1,
		adOpenStatic = 3
	}

	/// <summary>Lock types of Recordset.Open (recordsets here are read-only).</summary>
	public enum LockTypeEnum
	{
		adLockOptimistic = 3
	}
	#endregion

	/// <summary>
	/// An ADO connection: to a relational database, to a local cube file (Provider=MSOLAP with a .cub file as
	/// Location or Data Source) or, with CREATECUBE in the string, the build of a local cube.
	/// </summary>
	public class Connection
	{
		#region Members
		private string mConnectionString = "";
		private string mProvider;
		private int mConnectionTimeout = 15;
		private DbConnection mDbConnection;
		private string mCubeFile;
		#endregion

		#region Properties
		public string ConnectionString
		{
			get { return mConnectionString; }
			set { mConnectionString = value ?? ""; }
		}

		/// <summary>Provider used when the connection string names none.</summary>
		public string Provider
		{
			get { return mProvider; }
			set { mProvider = value; }
		}

		/// <summary>Seconds to wait for the connection (0: the default).</summary>
		public int ConnectionTimeout
		{
			get { return mConnectionTimeout; }
			set { mConnectionTimeout = value; }
		}

		/// <summary>The open relational connection, or null.</summary>
		internal DbConnection DbConnection { get { return mDbConnection; } }
		#endregion

		#region Methods
		/// <summary>
		/// Opens the connection (aConnectionString, when given, replaces ConnectionString).
		/// </summary>
		public void Open(string aConnectionString, string aUserID, string aPassword, int aOptions)
		{
			if (!string.IsNullOrEmpty(aConnectionString))
				mConnectionString = aConnectionString;
			Close();
			ConnectionStringParts lParts = new ConnectionStringParts(mConnectionString);
			string lProvider = lParts.Get("Provider") ?? mProvider ?? "";
			if (lProvider.StartsWith("MSOLAP", StringComparison.OrdinalIgnoreCase))
			{
				if (lParts.Get("CREATECUBE") != null)
					mCubeFile = LocalCube.Build(lParts, aUserID, aPassword);
				else
				{
					string lFile = lParts.Get("Location", "Data Source") ?? "";
					if (!LocalCube.IsCubeFile(lFile))
						throw new NotSupportedException("ADODB: no Analysis Services server can be reached from this system ('" + lFile + "').");
					mCubeFile = LocalCube.LocalPath(lFile);
					if (!File.Exists(mCubeFile))
						throw new FileNotFoundException("ADODB: local cube file not found.", mCubeFile);
				}
			}
			else
			{
				lParts.Merge(lParts.Get("Extended Properties"));
				mDbConnection = RelationalProvider.Open(lParts, mProvider, aUserID, aPassword, mConnectionTimeout);
			}
		}

		/// <summary>Closes the connection (nothing happens when it is not open).</summary>
		public void Close()
		{
			if (mDbConnection != null)
				mDbConnection.Dispose();
			mDbConnection = null;
			mCubeFile = null;
		}

		/// <summary>
		/// A schema rowset: adSchemaCatalogs (CATALOG_NAME) or adSchemaCubes (CATALOG_NAME, CUBE_NAME, local cubes only).
		/// </summary>
		public Recordset OpenSchema(SchemaEnum aSchema, object aRestrictions, object aSchemaID)
		{
			Recordset lRecordset = new Recordset();
			if (mCubeFile != null)
			{
				string lCatalog = Path.GetFileNameWithoutExtension(mCubeFile);
				List<object[]> lRows = new List<object[]>();
				if (aSchema == SchemaEnum.adSchemaCatalogs)
					lRows.Add(new object[] { lCatalog });
				else
					foreach (string lCube in LocalCube.CubeNames(mCubeFile))
						lRows.Add(new object[] { lCatalog, lCube });
				lRecordset.Load(aSchema == SchemaEnum.adSchemaCatalogs ? new string[] { "CATALOG_NAME" } : new string[] { "CATALOG_NAME", "CUBE_NAME" }, lRows);
			}
			else if (mDbConnection != null)
			{
				if (aSchema != SchemaEnum.adSchemaCatalogs)
					throw new NotSupportedException("ADODB: a relational database has no " + aSchema + " rowset.");
				lRecordset.Open(RelationalProvider.CatalogQuery(mDbConnection), this, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic, -1);
			}
			else
				throw new InvalidOperationException("ADODB: the connection is not open.");
			return lRecordset;
		}
		#endregion
	}

	/// <summary>The creatable class of Connection.</summary>
	public class ConnectionClass : Connection
	{
	}

	/// <summary>
	/// A read-only, forward-moving recordset, fully read when opened.
	/// </summary>
	public class Recordset
	{
		#region Members
		private string[] mNames = new string[0];
		private List<object[]> mRows = new List<object[]>();
		private int mPosition;
		private readonly Fields mFields;
		#endregion

		public Recordset()
		{
			mFields = new Fields(this);
		}

		#region Properties
		public Fields Fields { get { return mFields; } }

		/// <summary>Whether the current position is past the last row.</summary>
		public bool EOF { get { return mPosition >= mRows.Count; } }

		internal string[] Names { get { return mNames; } }

		internal object[] CurrentRow
		{
			get
			{
				if (EOF)
					throw new InvalidOperationException("ADODB: either BOF or EOF is true.");
				return mRows[mPosition];
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Runs the SQL text aSource on aActiveConnection (an open Connection or a connection string).
		/// </summary>
		public void Open(object aSource, object aActiveConnection, CursorTypeEnum aCursorType, LockTypeEnum aLockType, int aOptions)
		{
			Connection lConnection = aActiveConnection as Connection;
			bool lOwn = lConnection == null;
			if (lOwn)
			{
				lConnection = new Connection();
				lConnection.Open(Convert.ToString(aActiveConnection), "", "", -1);
			}
			try
			{
				if (lConnection.DbConnection == null)
					throw new NotSupportedException("ADODB: queries need an open relational connection.");
				using (DbCommand lCommand = lConnection.DbConnection.CreateCommand())
				{
					lCommand.CommandText = Convert.ToString(aSource);
					using (DbDataReader lReader = lCommand.ExecuteReader())
					{
						string[] lNames = new string[lReader.FieldCount];
						for (int i = 0; i < lNames.Length; i++)
							lNames[i] = lReader.GetName(i);
						List<object[]> lRows = new List<object[]>();
						while (lReader.Read())
						{
							object[] lRow = new object[lNames.Length];
							lReader.GetValues(lRow);
							lRows.Add(lRow);
						}
						Load(lNames, lRows);
					}
				}
			}
			finally
			{
				if (lOwn)
					lConnection.Close();
			}
		}

		/// <summary>Moves to the next row.</summary>
		public void MoveNext()
		{
			if (EOF)
				throw new InvalidOperationException("ADODB: either BOF or EOF is true.");
			mPosition++;
		}

		public void Close()
		{
			mNames = new string[0];
			mRows = new List<object[]>();
			mPosition = 0;
		}

		internal void Load(string[] aNames, List<object[]> aRows)
		{
			mNames = aNames;
			mRows = aRows;
			mPosition = 0;
		}
		#endregion
	}

	/// <summary>The creatable class of Recordset.</summary>
	public class RecordsetClass : Recordset
	{
	}

	/// <summary>
	/// The fields of a recordset's current row, by position or by name.
	/// </summary>
	public class Fields : IEnumerable
	{
		private readonly Recordset mRecordset;

		internal Fields(Recordset aRecordset)
		{
			mRecordset = aRecordset;
		}

		public int Count { get { return mRecordset.Names.Length; } }

		public Field this[object aIndex]
		{
			get
			{
				if (aIndex is string)
				{
					int lIndex = Array.FindIndex(mRecordset.Names, delegate (string aName) { return string.Equals(aName, (string)aIndex, StringComparison.OrdinalIgnoreCase); });
					if (lIndex < 0)
						throw new IndexOutOfRangeException("ADODB: no field named " + aIndex);
					return new Field(mRecordset, lIndex);
				}
				return new Field(mRecordset, Convert.ToInt32(aIndex));
			}
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return new Field(mRecordset, i);
		}
	}

	/// <summary>A field of a recordset; Value is read from the current row.</summary>
	public class Field
	{
		private readonly Recordset mRecordset;
		private readonly int mIndex;

		internal Field(Recordset aRecordset, int aIndex)
		{
			mRecordset = aRecordset;
			mIndex = aIndex;
		}

		public string Name { get { return mRecordset.Names[mIndex]; } }
		public object Value { get { return mRecordset.CurrentRow[mIndex]; } }
	}
}
