using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;

using System.Runtime.CompilerServices;
using Minevan.Core.App;

namespace Minevan.Core.Db
{
	/// <summary>
	/// Database Connector class for SQLServer
	/// </summary>
	public class DxSqlserverDbConnector : IDxDbConnector
	{
		#region Members
		
		/// <summary>
		/// Sql Server Connection object
		/// </summary>
		protected SqlConnection mConnection;
		/// <summary>
		/// Saved for Reconnect, which opens a fresh SqlConnection with the same string.
		/// </summary>
		string mConnectionString;
		DxDbConnectorState mConnectorState = DxDbConnectorState.Closed;
		/// <summary>
		/// Holds the latest one-shot retry timer, and each failure replaces it.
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
		
		#region Properties

		/// <summary>
		/// IDXDbConnector State
		/// </summary>
		public DxDbConnectorState State 
		{
			get { return mConnectorState; }
		}

		#endregion Properties
		
		#region Constructors
		
		/// <summary>
		/// Static method to build connection string for IDxDbConnectors 
		/// </summary>		
		/// <param name="aServer">SQLServer server name</param>
		/// <param name="aDataBase">SQLServer Database name</param>
		/// <param name="aUser">Connection User name</param>
		/// <param name="aPassword">Password for User</param>
		/// <param name="aTimeout">Connection timeout in seconds</param>
		/// <param name="aIntegratedSecurity">Set yes or true to use SQLServer IntegratedSecurity</param>
		/// <returns>Connection String</returns>
		/// <remarks>Posibles Values for aIntegratedSecurity: 
		/// true, false, yes, no, sspi</remarks>
		/// <example>
		/// DxSqlserverDbConnector mConnector = new DxSqlserverDbConnector(
		///		"ServerName", // Server
		///		"DatabaseName", // Database
		///		"UserName", // User ID
		///		"UserPassword", // Password
		///		30, // Connection Timeout in seconds
		///		"true"); // integrated security
		/// </example>		
		public static string GetConnectionString(string aServer, string aDataBase, string aUser, string aPassword, int aTimeout, string aIntegratedSecurity)
		{
			// aIntegratedSecurity must not be null, because ToLower is called on it directly.
			string mConnectionString = "";
			// Only "no" and "false" in any case give SQL login. Every other value, including an
			// empty string or a misspelling, uses integrated security and leaves out the user and
			// password.
			switch(aIntegratedSecurity.ToLower())
			{
				case "no":
				case "false":
				{
					mConnectionString = "Server="+aServer;
					// An empty database name leaves out the Database key. Example: ("srv", "",
					// "u", "p", 30, "no") gives "Server=srv;Connection Timeout=30;User
					// ID=u;Password=p;Integrated Security=no".
					mConnectionString += aDataBase=="" ? "" : ";Database="+aDataBase;
					mConnectionString += ";Connection Timeout=" + aTimeout + ";User ID=" + aUser + ";Password=" + aPassword+";Integrated Security=no";
					break;
				}
				case "yes":
				case "true":
				case "sspi":
				default:
				{
					// Example: ("srv", "db", "u", "p", 15, "sspi") gives
					// "Server=srv;Database=db;Connection Timeout=15;Integrated Security=yes".
					mConnectionString="Server="+aServer;
					mConnectionString += aDataBase=="" ? "" : ";Database="+aDataBase;
					mConnectionString += ";Connection Timeout=" + aTimeout +";Integrated Security=yes";
					break;
				}
			}
			return mConnectionString;
		}
		
		/// <summary>
		/// Constructor for the Connector with standard parameters
		/// </summary>		
		/// <param name="aServer">SQLServer server name</param>
		/// <param name="aDataBase">SQLServer Database name</param>
		/// <param name="aUser">Connection User name</param>
		/// <param name="aPassword">Password for User</param>
		/// <param name="aTimeout">Connection timeout in seconds</param>
		/// <param name="aIntegratedSecurity">Set yes or true to use SQLServer IntegratedSecurity</param>
		/// <remarks>Posibles Values for aIntegratedSecurity: 
		/// true, false, yes, no, sspi</remarks>
		/// <example>
		/// DxSqlserverDbConnector mConnector = new DxSqlserverDbConnector(
		///		"ServerName", // Server
		///		"DatabaseName", // Database
		///		"UserName", // User ID
		///		"UserPassword", // Password
		///		30, // Connection Timeout in seconds
		///		"true"); // integrated security
		/// </example>		
		public DxSqlserverDbConnector
			(string aServer,
			string aDataBase,
			string aUser,
			string aPassword,
			int aTimeout,
			string aIntegratedSecurity)
			: this (	GetConnectionString(
									aServer,
									aDataBase,
									aUser,
									aPassword,
									aTimeout, 
									aIntegratedSecurity))
		{
		}
		
		/// <summary>
		/// Constructor for the Connector with a connection string
		/// </summary>
		/// <param name="aConnectionString"></param>
		/// <remarks>usually this string is returned by the static method 
		/// GetConnectionString</remarks>
		/// <example>
		/// DxSqlserverDbConnector mConnector = new DxSqlserverDbConnector(
		///		"Server=xxxx;Database=yyyy;User ID=zzzz;Password=qqqq");
		/// </example>
		public DxSqlserverDbConnector(string aConnectionString)
		{
			// Opens right away, so a failed login or an unreachable server throws from the
			// constructor.
			mConnectionString = aConnectionString;
			mConnection = new SqlConnection(aConnectionString);
			mConnection.Open();
			mConnectorState = DxDbConnectorState.Connected;
		}
		
		#endregion Constructors
		
		#region Methods
		
		/// <summary>
		/// Method to execute a query on the SQL Server
		/// </summary>
		/// <param name="aQuery">DataBase Query</param>
		/// <returns>The result of the query is stored in a DataSet and returned</returns>
		/// <example>
		/// DxSqlserverDbConnector mConnector = new DxSqlserverDbConnector(
		///		"Server=xxxx;Database=yyyy;User ID=zzzz;Password=qqqq");
		/// DataSet mDataSet = mConnector.ExecuteQuery("SELECT * FROM TABLA");
		/// </example>
		public DataSet ExecuteQuery(string aQuery)
		{
			lock(this)
			{
				DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteQuery() Query: "+aQuery, DxLogLevel.INFORMATIONS);
				SqlDataAdapter mDataAdapter = new SqlDataAdapter(aQuery, mConnection);
				DataSet mDataSet = new DataSet();
				try
				{
				mDataAdapter.Fill(mDataSet);	
				}
				catch(SqlException exp)
				{
					// A SqlException while the connection is still open is a statement error. It
					// is rethrown as it is and the state stays Connected, so only a connection
					// that is no longer open counts as lost.
					if(mConnection.State == ConnectionState.Open)
						throw;
					DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
					DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);
					mConnectorState = DxDbConnectorState.Lost;
					OnStateChange(mConnectorState);
					OnConnectionLost();
					// Lost is set and the events are raised before one retry is scheduled in 30000
					// ms. A period of 0 means the timer does not repeat.
					mReConnectTimer = new Timer(this.Reconnect, null, 30000, 0);
					throw exp;
				}
				catch(System.Net.Sockets.SocketException exp)
				{
					DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
					DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);
					mConnectorState = DxDbConnectorState.Lost;
					OnStateChange(mConnectorState);
					OnConnectionLost();
					mReConnectTimer = new Timer(this.Reconnect, null, 30000, 0);
					throw exp;
				}
				catch(System.IO.IOException exp)
				{			
					DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
					DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);
					mConnectorState = DxDbConnectorState.Lost;
					OnStateChange(mConnectorState);
					OnConnectionLost();
					mReConnectTimer = new Timer(this.Reconnect, null, 30000, 0);
					throw exp;
				}
					
				// Reached only after Fill succeeded.
				DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteQuery() Query returned {0} data tables", DxLogLevel.INFORMATIONS, mDataSet.Tables.Count);
				if(mDataSet.Tables.Count>0)
					DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteQuery() Query returned {0} data rows", DxLogLevel.INFORMATIONS, mDataSet.Tables[0].Rows.Count);
					
				return mDataSet;
			}
		}
		
		/// <summary>
		/// Executes a Query where no rows need to be returned. 
		/// Usefull for INSERTs and UPDATEs, Table modifications Statements.
		/// </summary>
		/// <param name="aQuery"></param>
		/// <param name="aViewQuery"></param>
		/// <returns></returns>
		public int ExecuteNonQuery(string aQuery, bool aViewQuery)
		{
			lock(this)
			{
				// aViewQuery decides only whether the statement text is logged.
				if(aViewQuery)
					DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteNonQuery() Query: "+aQuery, DxLogLevel.INFORMATIONS);
				SqlCommand mCommand = new SqlCommand(aQuery, mConnection);
					int mRecordsAffected = 0;
				try
				{
					mRecordsAffected = mCommand.ExecuteNonQuery();
				} 
				catch(Exception exp) when (exp is System.Net.Sockets.SocketException || (exp is SqlException && mConnection.State != ConnectionState.Open))
				{					
					// The filter lets statement errors on an open connection pass through with no
					// state change. Exceptions not matched here or below also propagate and leave
					// the state as it was.
					DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteNonQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
					DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteNonQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);
					mConnectorState = DxDbConnectorState.Lost;
					OnStateChange(mConnectorState);
					OnConnectionLost();
					mReConnectTimer = new Timer(this.Reconnect, null, 30000, 0);
					throw exp;
				}
				catch(System.IO.IOException exp)
				{			
					DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteNonQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
					DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteNonQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);
					mConnectorState = DxDbConnectorState.Lost;
					OnStateChange(mConnectorState);
					OnConnectionLost();
					mReConnectTimer = new Timer(this.Reconnect, null, 30000, 0);
					throw exp;
				}
				return mRecordsAffected;
			}
		}
		
		/// <summary>
		/// Executes a Query where no rows need to be returned. 
		/// Usefull for INSERTs and UPDATEs, Table modifications Statements.
		/// </summary>		
		/// <param name="aQuery"></param>
		/// <returns></returns>
		public int ExecuteNonQuery(string aQuery)
		{
			lock(this)
			{
				// Always logs the statement, unlike the overload that takes aViewQuery.
				DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteNonQuery() Query: "+aQuery, DxLogLevel.INFORMATIONS);
				SqlCommand mCommand = new SqlCommand(aQuery, mConnection);
					int mRecordsAffected = 0;
				try
				{
					mRecordsAffected = mCommand.ExecuteNonQuery();
				} 
				catch(Exception exp) when (exp is System.Net.Sockets.SocketException || (exp is SqlException && mConnection.State != ConnectionState.Open))
				{					
					DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteNonQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
					DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteNonQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);
					mConnectorState = DxDbConnectorState.Lost;
					OnStateChange(mConnectorState);
					OnConnectionLost();
					mReConnectTimer = new Timer(this.Reconnect, null, 30000, 0);
					throw exp;
				}
				catch(System.IO.IOException exp)
				{			
					DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteNonQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
					DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::ExecuteNonQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);
					mConnectorState = DxDbConnectorState.Lost;
					OnStateChange(mConnectorState);
					OnConnectionLost();
					mReConnectTimer = new Timer(this.Reconnect, null, 30000, 0);
					throw exp;
				}
				return mRecordsAffected;
			}
		}
		
		/// <summary>
		/// Closes the Connection to the SQL Server Database
		/// </summary>
		/// <example>
		/// DxSqlserverDbConnector mConnector = new DxSqlserverDbConnector(
		///		"Server=xxxx;Database=yyyy;User ID=zzzz;Password=qqqq");
		///	
		///	// Use of the Connector
		///	
		/// mConnector.Close();
		/// </example>
		public void Close()
		{
			mConnection.Close();
			mConnectorState = DxDbConnectorState.Closed;
			// StateChanged is raised before ConnectionClosed.
			OnStateChange(mConnectorState);
			OnConnectionClosed();
		}
		
		/// <summary>
		/// SQL Server Connection
		/// </summary>
		public IDbConnection Connection
		{
			get { return mConnection; }
		}

		/// <summary>
		///  Input Parameters Delimiting Characters
		/// </summary>
		public char ParameterEnclosingChar
		{
			get { return '"'; }
		}

		/// <summary>
		/// String Literal Enclosing Characters
		/// </summary>
		public char StringEnclosingChar
		{
			get { return '\''; }
		}

		/// <summary>
		/// Uppercase Text Function
		/// </summary>
		public string UpperWord
		{
			get { return "UPPER"; }
		}

		/// <summary>
		/// Partial Text Search
		/// </summary>
		public char WildcardChar
		{
			get { return '%'; }
		}

		/// <summary>
		/// Escapes single quotes of a string by doubling them
		/// </summary>
		/// <param name="aString"></param>
		/// <returns></returns>
		public string Normalize(string aString)
		{
			// Example: O'Brien becomes O''Brien. A null argument throws NullReferenceException.
			string mNormalizedString = aString;
			mNormalizedString = mNormalizedString.Replace("'", "''");
			return mNormalizedString;
		}
				
		/// <summary>
		/// Handlers run on the caller's thread. After a timer-driven Reconnect, that is a
		/// thread-pool thread.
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
		/// This timer callback runs without the instance lock. On failure it schedules itself
		/// again, so attempts go on every 30 seconds until one succeeds.
		/// </summary>
		public void Reconnect(Object aVoid)
		{
			try
			{
				DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::Reconnect() Reconnecting", DxLogLevel.ERRORS);
				// mConnection is replaced before Open. After a failed attempt it refers to the
				// new, unopened object.
				mConnection = new SqlConnection(mConnectionString);
				mConnection.Open();
				mConnectorState = DxDbConnectorState.Connected;
				OnStateChange(mConnectorState);
				OnReConnection();
			}
			catch(Exception exp)
			{
				DxApplication.Application.Log.Write(this, "Exception: "+exp, DxLogLevel.ERRORS);
				DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::Reconnect() An exception has ocurred", DxLogLevel.ERRORS);
				DxApplication.Application.Log.Write(this, "DxSqlserverDbConnector::Reconnect() Connection retry in 30 seconds", DxLogLevel.ERRORS);
				mReConnectTimer = new Timer(this.Reconnect, null, 30000, 0);
			}
		}
		#endregion Methods
	}
}
