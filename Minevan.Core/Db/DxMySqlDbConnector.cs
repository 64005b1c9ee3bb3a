/*
 * Wraps one MySqlConnection that is opened in the constructor and runs SQL text through
 * ExecuteQuery and two ExecuteNonQuery overloads, each under a lock on the instance. When a call
 * fails in a way that points to a lost link, the connector does four things in turn: it moves to
 * the Lost state, raises StateChanged and then ConnectionLost, starts a one-shot 30 second timer
 * that calls Reconnect, and rethrows the exception. Reconnect restarts that timer after every
 * failed attempt until Open succeeds. It then sets Connected and raises StateChanged and
 * ReConnection.
 */
namespace Minevan.Core.Db
{
    using MySql.Data.MySqlClient;
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Threading;
    using Minevan.Core.App;


    public class DxMySqlDbConnector : IDxDbConnector
    {
        public DxDbConnectorState State { get { return mConnectorState; } }

        /// <summary>
        /// Joins the parts into a semicolon-separated MySQL connection string in a fixed key order.
        /// For example, server db1, database shop, timeout 15 and persistence false give Persist
        /// Security Info=False;database=shop;server=db1;Connect Timeout=15;user id=...;pwd=...,
        /// with the password last.
        /// </summary>
        public static string GetConnectionString (string aServer, string aDataBase, string aUser, string aPassword, int aTimeout, bool aPersistentSecurityInfo)
        {
            string Connection = "Persist Security Info=" + (aPersistentSecurityInfo ? "True" : "False") + ";database=" + aDataBase + ";server=" + aServer
                             + ";Connect Timeout=" + aTimeout + ";user id=" + aUser + ";pwd=" + aPassword;
            return (Connection);
        }


        /// <summary>
        /// Passes the built string to the string constructor, so the connection is already open
        /// when this returns.
        /// </summary>
        public DxMySqlDbConnector(string aServer, string aDataBase, string aUser, string aPassword, int aTimeout, bool aPersistentSecurityInfo)
            : this (GetConnectionString (aServer, aDataBase, aUser, aPassword, aTimeout, aPersistentSecurityInfo))
        {
        }

        /// <summary>
        /// Starts as Closed and is overwritten by the constructor, the failure handlers, Reconnect
        /// and Close; State exposes it read-only.
        /// </summary>
        private DxDbConnectorState mConnectorState = DxDbConnectorState.Closed;
        private Timer              mReConnectTimer;
        protected MySqlConnection  mConnection;

        /// <summary>
        /// Opens the connection at once, so an unreachable server or a bad string throws out of the
        /// constructor. The state becomes Connected without raising StateChanged, because no
        /// handler can be attached yet.
        /// </summary>
        public DxMySqlDbConnector (string aConnectionString)
        {
            mConnection = new MySqlConnection (aConnectionString);
            mConnection.Open ();
            mConnectorState = DxDbConnectorState.Connected;
        }

        /// <summary>
        /// Fills a new DataSet with every result table the adapter reads and returns it. A
        /// statement with no result set can return a DataSet with no tables, which the logging
        /// below allows for.
        /// </summary>
        public DataSet ExecuteQuery (string aQuery)
        {
            lock (this)
            {
                DxApplication.Application.Log.Write (this, "DxMySqlDbConnector::ExecuteQuery() Query: " + aQuery, DxLogLevel.INFORMATIONS);

                MySqlDataAdapter Adapter = new MySqlDataAdapter (aQuery, mConnection);
                DataSet          NewDataSet = new DataSet ();

                // Only two kinds of failure count as a lost link: a SocketException, or a
                // MySqlException raised once the connection is no longer Open. Other errors, such
                // as a bad statement on an open connection, propagate unchanged and leave the
                // state as it was.
                try
                {
                    Adapter.Fill (NewDataSet);
                }
                catch (Exception aException) when (aException is System.Net.Sockets.SocketException || (aException is MySqlException && mConnection.State != ConnectionState.Open))
                {
                    DxApplication.Application.Log.Write (this, "DxMySqlDbConnector::ExecuteQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
                    DxApplication.Application.Log.Write (this, "DxMySqlDbConnector::ExecuteQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);

                    // The state is set before the events fire, so handlers that read State already
                    // see Lost.
                    mConnectorState = DxDbConnectorState.Lost;
                    OnStateChange (mConnectorState);
                    OnConnectionLost ();
                    // A due time of 30000 ms with a period of 0 fires the callback once. The
                    // exception is then rethrown, so the caller still sees the failure.
                    mReConnectTimer = new Timer (Reconnect, null, 30000, 0);
                    throw (aException);
                }

                DxApplication.Application.Log.Write (this, "DxMySqlDbConnector::ExecuteQuery() Query returned {0} data tables", DxLogLevel.DEBUG, NewDataSet.Tables.Count);
                if (NewDataSet.Tables.Count > 0)
                {
                    DxApplication.Application.Log.Write (this, "DxMySqlDbConnector::ExecuteQuery() Query returned {0} data rows", DxLogLevel.DEBUG, NewDataSet.Tables [0].Rows.Count);
                }

                return (NewDataSet);
            }
        }

        /// <summary>
        /// Returns the affected-row count reported by the driver. The query text is always logged,
        /// and failures get the same lost-link handling as ExecuteQuery.
        /// </summary>
        public int ExecuteNonQuery (string aQuery)
        {
            lock (this)
            {
                DxApplication.Application.Log.Write (this, "DxMySqlDbConnector::ExecuteNonQuery() Query: " + aQuery, DxLogLevel.INFORMATIONS);

                MySqlCommand Command = new MySqlCommand (aQuery, mConnection);
                int       lRecordsAffected = 0;

                try
                {
                    lRecordsAffected = Command.ExecuteNonQuery ();
                }
                catch (Exception aException) when (aException is System.Net.Sockets.SocketException || (aException is MySqlException && mConnection.State != ConnectionState.Open))
                {
                    DxApplication.Application.Log.Write (this, "DxMySqlDbConnector::ExecuteNonQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
                    DxApplication.Application.Log.Write (this, "DxMySqlDbConnector::ExecuteNonQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);

                    mConnectorState = DxDbConnectorState.Lost;
                    OnStateChange (mConnectorState);
                    OnConnectionLost ();
                    mReConnectTimer = new Timer (Reconnect, null, 30000, 0);
                    throw (aException);
                }

                return (lRecordsAffected);
            }
        }

        /// <summary>
        /// Works like the one-argument overload, except that aViewQuery false suppresses the log
        /// line with the query text; error logging still happens.
        /// </summary>
        public int ExecuteNonQuery (string aQuery, bool aViewQuery)
        {
            lock (this)
            {
                if (aViewQuery)
                {
                    DxApplication.Application.Log.Write (this, "DxMySqlDbConnector::ExecuteNonQuery() Query: " + aQuery, DxLogLevel.INFORMATIONS);
                }

                MySqlCommand Command = new MySqlCommand (aQuery, mConnection);
                int       lRecordsAffected = 0;

                try
                {
                    lRecordsAffected = Command.ExecuteNonQuery ();
                }
                catch (Exception aException) when (aException is System.Net.Sockets.SocketException || (aException is MySqlException && mConnection.State != ConnectionState.Open))
                {
                    DxApplication.Application.Log.Write (this, "DxMySqlDbConnector::ExecuteNonQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
                    DxApplication.Application.Log.Write (this, "DxMySqlDbConnector::ExecuteNonQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);

                    mConnectorState = DxDbConnectorState.Lost;
                    OnStateChange (mConnectorState);
                    OnConnectionLost ();
                    mReConnectTimer = new Timer (Reconnect, null, 30000, 0);
                    throw (aException);
                }

                return (lRecordsAffected);
            }
        }

        /// <summary>
        /// Closes the connection, then raises StateChanged with Closed, followed by
        /// ConnectionClosed.
        /// </summary>
        public void Close ()
        {
            mConnection.Close ();
            mConnectorState = DxDbConnectorState.Closed;
            OnStateChange (mConnectorState);
            OnConnectionClosed ();
        }

        public IDbConnection Connection { get { return (mConnection); } }
        /// <summary>
        /// Dialect values for callers that build SQL text: backtick as the parameter enclosing
        /// character, double quote around string literals, and % as the LIKE wildcard.
        /// </summary>
        public char ParameterEnclosingChar { get { return ('`'); } }
        public char StringEnclosingChar { get { return ('"'); } }
        public string UpperWord { get { return ("UPPER"); } }
        public char WildcardChar { get { return ('%'); } }

        /// <summary>
        /// Doubles each backslash and each double quote so the text can sit between
        /// StringEnclosingChar quotes; for example a\b"c becomes a\\b""c. The quote doubled here
        /// must match StringEnclosingChar, and a null argument throws at the first Replace.
        /// </summary>
        public string Normalize (string aString)
        {
            string Result = aString.Replace ("\\", "\\\\");
            Result = Result.Replace ("\"", "\"\"");
            return (Result);
        }


        public event DxStateChangedEventHandler StateChanged;
        public event DxConnectionSetEventHandler ConnectionSet;
        public event DxConnectionLostEventHandler ConnectionLost;
        public event DxReConnectionEventHandler ReConnection;
        public event DxConnectionClosedEventHandler ConnectionClosed;

        /// <summary>
        /// Each raiser checks for subscribers first, so firing with none attached does nothing.
        /// Handlers run synchronously on the caller's thread, which is either a query thread or the
        /// timer thread.
        /// </summary>
        public void OnStateChange (DxDbConnectorState aState) { if (StateChanged != null) StateChanged (this, aState); }
        public void OnConnectionSet() { if (ConnectionSet != null) ConnectionSet (this); }
        public void OnConnectionLost() { if (ConnectionLost != null) ConnectionLost (this); }
        public void OnReConnection () { if (ReConnection != null) ReConnection (this); }
        public void OnConnectionClosed () { if (ConnectionClosed != null) ConnectionClosed (this); }


        /// <summary>
        /// Timer callback whose argument is ignored. It reopens the same MySqlConnection object
        /// with its existing connection string, so Connection keeps returning the same instance.
        /// </summary>
        public void Reconnect (object aVoid)
        {
            try
            {
                DxApplication.Application.Log.Write (this, "DxMySqlDbConnector::Reconnect() Reconnecting", DxLogLevel.ERRORS);
                mConnection.Open ();
                mConnectorState = DxDbConnectorState.Connected;
                OnStateChange (mConnectorState);
                OnReConnection();
            }
            catch (Exception Ex)
            {
                DxApplication.Application.Log.Write (this, "Exception: " + Ex, DxLogLevel.ERRORS);
                DxApplication.Application.Log.Write (this, "DxMySqlDbConnector::Reconnect() An exception has ocurred", DxLogLevel.ERRORS);
                DxApplication.Application.Log.Write (this, "DxMySqlDbConnector::Reconnect() Connection retry in 30 seconds", DxLogLevel.ERRORS);
               
                // Logs the failure and schedules one more attempt 30 seconds later, so retries
                // continue until an attempt completes without throwing.
                mReConnectTimer = new Timer (Reconnect, null, 30000, 0);
            }

        }

    }
}
