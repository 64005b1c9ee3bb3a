/*
 * Wraps one SQLite connection behind IDxDbConnector and tracks whether it is usable. The
 * constructor opens the connection, and the query methods run SQL text through it under a lock on
 * the instance. When a query fails in a way treated as a lost connection, the state becomes Lost,
 * StateChanged and ConnectionLost are raised, and a one-shot timer calls Reconnect after 30
 * seconds. Reconnect builds a new connection from the saved connection string and keeps
 * rescheduling itself every 30 seconds until Open succeeds, then raises StateChanged and
 * ReConnection.
 */
using System;
using System.Data;

using System.Threading;
using Minevan.Core.App;

namespace Minevan.Core.Db
{
	/// <summary>
	/// Database Connector class for SQLite
	/// </summary>
	public class DxSQLiteDbConnector : IDxDbConnector
	{
		#region Members
		
		/// <summary>
		/// Starts as Closed; the constructor and a successful Reconnect set Connected, failures
		/// treated as a lost connection set Lost, and Close sets Closed.
		/// </summary>
		DxDbConnectorState mConnectorState = DxDbConnectorState.Closed;
		Finisar.SQLite.SQLiteConnection mConnection;
		/// <summary>
		/// Kept so that Reconnect can build a fresh connection with the same settings the
		/// constructor used.
		/// </summary>
		string mSavedConnectionString;
		/// <summary>
		/// Holds the latest retry timer, which keeps it referenced until it fires; with a due time
		/// of 30000 ms and a period of 0 it fires once, and each new retry replaces the reference.
		/// </summary>
		Timer mReConnectTimer;

		/// <summary>
		/// Short description of event StateChanged.
		/// </summary>
		public event DxStateChangedEventHandler StateChanged;

		/// <summary>
		/// Short description of event ConnectionSet.
		/// </summary>
		public event DxConnectionSetEventHandler ConnectionSet;

		/// <summary>
		/// Short description of event ConnectionLost.
		/// </summary>
		public event DxConnectionLostEventHandler ConnectionLost;

		/// <summary>
		/// Short description of event ReConnection.
		/// </summary>
		public event DxReConnectionEventHandler ReConnection;

		/// <summary>
		/// Short description of event ConnectionClosed.
		/// </summary>
		public event DxConnectionClosedEventHandler ConnectionClosed;
		
		#endregion Members
		
		#region Constructors
		
		/// <summary>
		/// Opens at once, so a failing Open throws out of the constructor; no events are raised
		/// here because no handler can be subscribed yet.
		/// </summary>
		public DxSQLiteDbConnector(string aConnectionString)
		{
			mSavedConnectionString = aConnectionString;
			mConnection = new Finisar.SQLite.SQLiteConnection(aConnectionString);
			mConnection.Open();
			mConnectorState = DxDbConnectorState.Connected;
		}
		
		#endregion Constructors
		
		#region Methods
		
		/// <summary>
		/// Example: ("data.db", true, false, 3, 2000) gives "Data
		/// Source=data.db;Version=3;New=True;Cache Size=2000"; a cache size of zero or below leaves
		/// the Cache Size part out.
		/// </summary>
		public static string GetConnectionString(string aFilePath, bool aCreateDB, bool aCompress, int aVersion, int aCachePageSize)
		{
			string mConnectionString = "Data Source=" +aFilePath;
			mConnectionString +=";Version=3";
			mConnectionString +=";New="+(aCreateDB?"True":"False");
			if (aCompress)
				mConnectionString += ";Compress=True";
			if(aCachePageSize>0)
				mConnectionString += ";Cache Size="+aCachePageSize;
			return mConnectionString;	
		}
		
		/// <summary>
		/// Gets an specified IDXDbConnectorString for SQLite database files
		/// </summary>
		/// <param name="aFilePath">File path of database file</param>
		/// <returns></returns>
		public static string GetConnectionString(string aFilePath)
		{
			// Yields "Data Source=<path>;Version=3;New=False" with no compression and no cache
			// size.
			return GetConnectionString(aFilePath, false, false, 3, 0);
		}
		
		/// <summary>
		/// IDXDbConnector State
		/// </summary>
		public DxDbConnectorState State 
		{
			get { return mConnectorState; }
		}
		
		/// <summary>
		/// SQLite Connection
		/// </summary>
		public IDbConnection Connection
		{
			get { return mConnection; }
		}

		public DataSet ExecuteQuery(string aQuery)
		{
			// The lock on the instance serializes this method and both ExecuteNonQuery overloads;
			// Close and Reconnect do not take it.
			lock(this)
			{
				DataSet mDataSet = null;
				Finisar.SQLite.SQLiteDataAdapter mDataAdapter;
	
				DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteQuery() Query: "+aQuery, DxLogLevel.INFORMATIONS);
	
				mDataAdapter = new Finisar.SQLite.SQLiteDataAdapter(aQuery, mConnection);
				try 
				{
					mDataSet = new DataSet();
					mDataAdapter.Fill(mDataSet);
				} 
				catch(System.Net.Sockets.SocketException exp)
				{
					// Socket and IO failures count as a lost connection: the state changes and the
					// events fire while the lock is still held, then a retry is scheduled and the
					// same exception object is thrown to the caller.
					DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
					DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);
					mConnectorState = DxDbConnectorState.Lost;
					OnStateChange(mConnectorState);
					OnConnectionLost();
					mReConnectTimer = new Timer(this.Reconnect, null, 30000, 0);
					throw exp;
				}
				catch(Finisar.SQLite.SQLiteException exp)
				{
					// An SQLite error counts as a fault of the query only: it is logged and
					// rethrown, with no state change and no reconnect.
					DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteQuery() An exception has ocurred:\n" + exp, DxLogLevel.ERRORS);
					throw;
				}
				catch(System.IO.IOException exp)
				{			
					DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
					DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);
					mConnectorState =DxDbConnectorState.Lost;
					OnStateChange(mConnectorState);
					OnConnectionLost();
					mReConnectTimer = new Timer(this.Reconnect, null, 30000, 0);
					throw exp;
				}
				finally
				{
					if(mDataAdapter != null)
						mDataAdapter.Dispose();
				}
				
				// Only the row count of the first table is logged, and only when at least one
				// table came back.
				DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteQuery() Query returned {0} data tables", DxLogLevel.INFORMATIONS, mDataSet.Tables.Count);
				if(mDataSet.Tables.Count>0)
				DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteQuery() Query returned {0} data rows", DxLogLevel.INFORMATIONS, mDataSet.Tables[0].Rows.Count);
					
				return mDataSet;
			}
		}
		
		public int ExecuteNonQuery(string aNonQuery)
		{
			lock(this)
			{
				int mRecordsAffected = 0;
				Finisar.SQLite.SQLiteCommand mCommand;
					
				// mConnection can be null here if an earlier failure disposed it and Reconnect has
				// not yet run.
				mCommand = new Finisar.SQLite.SQLiteCommand(aNonQuery, mConnection);
				
				try 
				{
					mRecordsAffected = mCommand.ExecuteNonQuery();
				} 
				catch(Finisar.SQLite.SQLiteException exp)
				{
					DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteNonQuery() An exception has ocurred:\n" + exp, DxLogLevel.ERRORS);
					throw;
				}
				catch(Exception exp)
				{					
					// Any exception that is not an SQLiteException counts as a lost connection;
					// unlike the other paths, the connection is disposed and set to null before
					// the events fire.
					DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteNonQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
					DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteNonQuery() Exception:\n" + exp , DxLogLevel.ERRORS);
					DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteNonQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);
					mConnectorState = DxDbConnectorState.Lost; 

					if (mConnection != null) 
					{
						mConnection.Dispose();
						mConnection = null;
					}
										
					OnStateChange(mConnectorState);
					OnConnectionLost();
					mReConnectTimer = new Timer(this.Reconnect, null, 30000, 0);
					throw exp;
				}
				finally
				{
					if(mCommand != null)
						mCommand.Dispose();
				}
				
				return mRecordsAffected;
			}
		}

		/// <summary>
		/// Explicit interface implementation, so it is reached only through an IDxDbConnector
		/// reference; callers holding the class type get the one-argument overload.
		/// </summary>
		int IDxDbConnector.ExecuteNonQuery(string aNonQuery, bool aViewQuery)
		{
			lock(this)
			{
				if(aViewQuery)
				DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteNonQuery() Query: "+aNonQuery, DxLogLevel.INFORMATIONS);
				int mRecordsAffected = 0;
				Finisar.SQLite.SQLiteCommand mCommand;
					
				mCommand = new Finisar.SQLite.SQLiteCommand(aNonQuery, mConnection);
				
				// Only socket and IO failures are caught here; an SQLiteException or any other
				// exception passes through unlogged, the state is unchanged, and the connection is
				// not disposed.
				try 
				{
					mRecordsAffected = mCommand.ExecuteNonQuery();
				} 
				catch(System.Net.Sockets.SocketException exp)
				{					
					DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteNonQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
					DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteNonQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);
					mConnectorState = DxDbConnectorState.Lost;
					OnStateChange(mConnectorState);
					OnConnectionLost();
					mReConnectTimer = new Timer(this.Reconnect, null, 30000, 0);
					throw exp;
				}
				catch(System.IO.IOException exp)
				{			
					DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteNonQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
					DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::ExecuteNonQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);
					mConnectorState =DxDbConnectorState.Lost ;
					OnStateChange(mConnectorState);
					OnConnectionLost();
					mReConnectTimer = new Timer(this.Reconnect, null, 30000, 0);
					throw exp;
				}
				finally
				{
					if(mCommand != null)
						mCommand.Dispose();
				}
				
				return mRecordsAffected;
			}
		}
		
		public void Close()
		{
			// Sets Closed and then raises StateChanged followed by ConnectionClosed, after the
			// connection has been closed.
			mConnection.Close();
			mConnectorState = DxDbConnectorState.Closed;
			OnStateChange(mConnectorState);
			OnConnectionClosed();
		}
		
		/// <summary>
		/// Escapes single quotes of a string by doubling them
		/// </summary>
		/// <param name="aString"></param>
		/// <returns></returns>
		public string Normalize(string aString)
		{
			string mNormalizedString = aString;
			// Doubling single quotes keeps a value inside an SQL string literal, for example
			// O'Neil becomes O''Neil; a null argument throws at this call.
			mNormalizedString = mNormalizedString.Replace("'", "''");
			return mNormalizedString;
		}
		
		/// <summary>
		/// These tokens let shared code write SQL text for this database: UPPER for case folding, %
		/// for LIKE patterns, double quotes around names and single quotes around string literals.
		/// </summary>
		public string UpperWord
		{
			get { return "UPPER"; }
		}

		public char WildcardChar
		{
			get { return '%'; }
		}

		public char ParameterEnclosingChar
		{
			get { return '"'; }
		}

		public char StringEnclosingChar
		{
			get { return '\''; }
		}
				
		/// <summary>
		/// Handlers run synchronously on the calling thread; from the query methods that means
		/// inside the instance lock, and from Reconnect on the timer's thread.
		/// </summary>
		public void OnStateChange(DxDbConnectorState aState) 
		{
			// Invokes the delegates.
			if (StateChanged != null) 
				StateChanged(this, aState);
		}
		
		public void OnConnectionSet() 
		{
			// Invokes the delegates.
			if (ConnectionSet != null) 
				ConnectionSet(this);
		}
		
		public void OnConnectionLost() 
		{
			// Invokes the delegates.
			if (ConnectionLost != null) 
				ConnectionLost(this);
		}
		
		public void OnReConnection() 
		{
			// Invokes the delegates.
			if (ReConnection != null) 
				ReConnection(this);
		}
		
		public void OnConnectionClosed() 
		{
			// Invokes the delegates.
			if (ConnectionClosed != null) 
				ConnectionClosed(this);
		}


		/// <summary>
		/// Runs on a timer thread without the instance lock. Success sets Connected and raises
		/// StateChanged then ReConnection; any exception, including one thrown by those handlers,
		/// schedules another attempt in 30 seconds.
		/// </summary>
		public void Reconnect(Object aVoid)
		{
			DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::Reconnect() Reconnecting", DxLogLevel.ERRORS);
			string mConnectionString = mSavedConnectionString;
			Finisar.SQLite.SQLiteConnection mNewConnection;
			
			// The field is replaced before Open, so during an attempt, and after a failed one,
			// mConnection refers to this new object.
			mConnection = mNewConnection = new Finisar.SQLite.SQLiteConnection(mConnectionString);
			
			try
			{
                mConnection.Open();
				mConnectorState = DxDbConnectorState.Connected;
				OnStateChange(mConnectorState);
				OnReConnection();
			}
			catch(Exception exp)
			{
				DxApplication.Application.Log.Write(this, "Exception: "+exp, DxLogLevel.ERRORS);
				DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::Reconnect() An exception has ocurred", DxLogLevel.ERRORS);
				DxApplication.Application.Log.Write(this, "DxSQLiteDbConnector::Reconnect() Connection retry in 30 seconds", DxLogLevel.ERRORS);
				mReConnectTimer = new Timer(this.Reconnect, null, 30000, 0);
			}
			finally
			{
				// After a failed Open the state is still Lost, so the new connection is disposed;
				// after a successful one the state is Connected and it stays open.
				if(mNewConnection != null && mConnectorState != DxDbConnectorState.Connected)
						mNewConnection.Dispose();
			}
		}
		#endregion Methods
	}
}
