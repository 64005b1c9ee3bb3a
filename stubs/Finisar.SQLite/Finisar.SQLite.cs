// Stand-in for the Finisar.SQLite ADO.NET provider (not served by any registry): only the members
// Minevan calls, handing the work on to Mono's Mono.Data.Sqlite.
using System;
using System.ComponentModel;
using System.Data;
using Mono.Data.Sqlite;

namespace Finisar.SQLite
{
	/// <summary>
	/// An SQLite error.
	/// </summary>
	public class SQLiteException : Exception
	{
		public SQLiteException(string aMessage, Exception aInner) : base(aMessage, aInner)
		{}
	}

	/// <summary>
	/// A connection to an SQLite file (Data Source=file;Version=3;New=True|False).
	/// </summary>
	public class SQLiteConnection : IDbConnection
	{
		#region Members
		internal SqliteConnection mConnection;
		#endregion

		public SQLiteConnection(string aConnectionString)
		{
			mConnection = new SqliteConnection(aConnectionString);
		}

		public string ConnectionString
		{
			get { return mConnection.ConnectionString; }
			set { mConnection.ConnectionString = value; }
		}

		public int ConnectionTimeout { get { return mConnection.ConnectionTimeout; } }
		public string Database { get { return mConnection.Database; } }
		public ConnectionState State { get { return mConnection.State; } }

		public void Open()
		{
			SQLiteCommand.Run(delegate { mConnection.Open(); return 0; });
		}

		public void Close() { mConnection.Close(); }
		public void Dispose() { mConnection.Dispose(); }
		public IDbTransaction BeginTransaction() { return mConnection.BeginTransaction(); }
		public IDbTransaction BeginTransaction(IsolationLevel aLevel) { return mConnection.BeginTransaction(aLevel); }
		public void ChangeDatabase(string aDatabase) { mConnection.ChangeDatabase(aDatabase); }
		public IDbCommand CreateCommand() { return mConnection.CreateCommand(); }
	}

	/// <summary>
	/// A statement run on a connection.
	/// </summary>
	public class SQLiteCommand : Component
	{
		private SqliteCommand mCommand;

		public SQLiteCommand(string aCommandText, SQLiteConnection aConnection)
		{
			mCommand = new SqliteCommand(aCommandText, aConnection.mConnection);
		}

		public int ExecuteNonQuery()
		{
			return Run(mCommand.ExecuteNonQuery);
		}

		protected override void Dispose(bool aDisposing)
		{
			if (aDisposing)
				mCommand.Dispose();
			base.Dispose(aDisposing);
		}

		/// <summary>
		/// Runs a provider call, giving its errors as SQLiteException.
		/// </summary>
		internal static int Run(Func<int> aCall)
		{
			try
			{
				return aCall();
			}
			catch (SqliteException aException)
			{
				throw new SQLiteException(aException.Message, aException);
			}
		}
	}

	/// <summary>
	/// Fills a DataSet from a query.
	/// </summary>
	public class SQLiteDataAdapter : Component
	{
		private SqliteDataAdapter mAdapter;

		public SQLiteDataAdapter(string aQuery, SQLiteConnection aConnection)
		{
			mAdapter = new SqliteDataAdapter(aQuery, aConnection.mConnection);
		}

		public int Fill(DataSet aDataSet)
		{
			return SQLiteCommand.Run(delegate { return mAdapter.Fill(aDataSet); });
		}

		protected override void Dispose(bool aDisposing)
		{
			if (aDisposing)
				mAdapter.Dispose();
			base.Dispose(aDisposing);
		}
	}
}
