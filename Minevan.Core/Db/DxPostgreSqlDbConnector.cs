/*
 * Wraps one NpgsqlConnection that is opened in the constructor and runs SQL text through
 * ExecuteQuery and two ExecuteNonQuery overloads, each under a lock on the instance. Three kinds
 * of failure mark the link Lost: a socket error, an NpgsqlException on a connection that is no
 * longer Open, or any IOException. In each case the connector raises StateChanged and
 * ConnectionLost, starts a one-shot 30 second timer for Reconnect and rethrows. Reconnect builds a
 * fresh NpgsqlConnection from the old connection string and retries every 30 seconds until it
 * opens.
 */
namespace Minevan.Core.Db
{
    using System;
    using Npgsql;
    using System.Data.Common;
    using System.Data;
    using System.Threading;
    using Minevan.Core.App;



    public class DxPostgreSqlDbConnector : IDxDbConnector
    {
        public DxDbConnectorState State { get { return mConnectorState; } }

        /// <summary>
        /// Builds an Npgsql connection string with the port fixed at 5432. For example, server db1,
        /// database shop and timeout 15 give
        /// Server=db1;Database=shop;Timeout=15;Username=...;Password=...;Port=5432.
        /// </summary>
        public static string GetConnectionString (string aServer, string aDataBase, string aUser, string aPassword, int aTimeout, bool aPersistentSecurityInfo)
        {
            string Connection = "Server=" + aServer + ";Database=" + aDataBase + ";Timeout=" + aTimeout + ";Username=" + aUser + ";Password=" + aPassword + ";Port=5432";
            return (Connection);
        }

        /// <summary>
        /// Uses the same key layout as the other overload but appends the caller's port, so port
        /// 5433 ends the string with ;Port=5433.
        /// </summary>
        public static string GetConnectionString (string aServer, int aPort, string aDataBase, string aUser, string aPassword, int aTimeout, bool aPersistentSecurityInfo)
        {
            string Connection = "Server=" + aServer + ";Database=" + aDataBase + ";Timeout=" + aTimeout + ";Username=" + aUser + ";Password=" + aPassword + ";Port=" + aPort;
            return (Connection);
        }

        /// <summary>
        /// Connects on port 5432 by way of the string constructor, which opens the connection
        /// before returning.
        /// </summary>
        public DxPostgreSqlDbConnector (string aServer, string aDataBase, string aUser, string aPassword, int aTimeout, bool aPersistentSecurityInfo)
            : this (GetConnectionString (aServer, aDataBase, aUser, aPassword, aTimeout, aPersistentSecurityInfo))
        {
        }

        /// <summary>
        /// Connects on an explicit port; as with the other constructors, the connection is open
        /// once this returns.
        /// </summary>
        public DxPostgreSqlDbConnector (string aServer, int aPort, string aDataBase, string aUser, string aPassword, int aTimeout, bool aPersistentSecurityInfo)
            : this (GetConnectionString (aServer, aPort, aDataBase, aUser, aPassword, aTimeout, aPersistentSecurityInfo))
        {
        }

        /// <summary>
        /// Starts as Closed and is overwritten by the constructor, the failure handlers, Reconnect
        /// and Close; State exposes it read-only.
        /// </summary>
        private DxDbConnectorState mConnectorState = DxDbConnectorState.Closed;
        private Timer              mReConnectTimer;
        /// <summary>
        /// Reconnect replaces this with a new object, so the Connection property returns a
        /// different instance after each successful reconnect.
        /// </summary>
        protected NpgsqlConnection mConnection;

        /// <summary>
        /// Opens the connection at once, so an unreachable server throws out of the constructor.
        /// The state becomes Connected without raising StateChanged, because nothing can be
        /// subscribed yet.
        /// </summary>
        public DxPostgreSqlDbConnector (string aConnectionString)
        {
            mConnection = new NpgsqlConnection (aConnectionString);
            mConnection.Open ();
            mConnectorState = DxDbConnectorState.Connected;
        }

        /// <summary>
        /// Fills a new DataSet with every result table the adapter reads and returns it. If any of
        /// the handled failures occurs, the DataSet is discarded and the exception reaches the
        /// caller after the state change.
        /// </summary>
        public DataSet ExecuteQuery (string aQuery)
        {
            lock (this)
            {
                DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteQuery() Query: " + aQuery, DxLogLevel.INFORMATIONS);

                NpgsqlDataAdapter Adapter = new NpgsqlDataAdapter (aQuery, mConnection);
                DataSet           NewDataSet = new DataSet ();

                // The first catch is tried first and takes a SocketException, or an
                // NpgsqlException seen after the connection has left the Open state. An
                // NpgsqlException on a still-open connection, for example a syntax error, skips
                // both catches and propagates with the state unchanged.
                try
                {
                    Adapter.Fill (NewDataSet);
                }
                catch (Exception aException) when (aException is System.Net.Sockets.SocketException || (aException is NpgsqlException && mConnection.State != ConnectionState.Open))
                {
                    DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
                    DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);

                    mConnectorState = DxDbConnectorState.Lost;
                    OnStateChange (mConnectorState);
                    OnConnectionLost ();
                    // Due time 30000 ms with period 0 fires the callback once; Reconnect schedules
                    // any later attempt itself.
                    mReConnectTimer = new Timer (Reconnect, null, 30000, 0);
                    throw (aException);
                }
                catch (System.IO.IOException aException)
                {
                    // Reached for any IOException the first catch did not take, whatever the
                    // connection state. From here on the handling matches the first catch step for
                    // step.
                    DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
                    DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);

                    mConnectorState = DxDbConnectorState.Lost;
                    OnStateChange (mConnectorState);
                    OnConnectionLost ();
                    mReConnectTimer = new Timer (Reconnect, null, 30000, 0);
                    throw (aException);
                }

                // Only the first table's row count is logged, and only when at least one table
                // came back.
                DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteQuery() Query returned {0} data tables", DxLogLevel.DEBUG, NewDataSet.Tables.Count);
                if (NewDataSet.Tables.Count > 0)
                {
                    DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteQuery() Query returned {0} data rows", DxLogLevel.DEBUG, NewDataSet.Tables [0].Rows.Count);
                }

                return (NewDataSet);
            }
        }

        /// <summary>
        /// Logs the query text only when aViewQuery is true; the lost-link handling and the
        /// returned affected-row count are the same as in the one-argument overload.
        /// </summary>
        public int ExecuteNonQuery (string aQuery, bool aViewQuery)
        {
            lock (this)
            {
                if (aViewQuery)
                {
                    DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteNonQuery() Query: " + aQuery, DxLogLevel.INFORMATIONS);
                }

                NpgsqlCommand Command = new NpgsqlCommand (aQuery, mConnection);
                int           lRecordsAffected = 0;

                // Uses the same two-stage catch as ExecuteQuery: the filtered socket or
                // closed-connection case first, then any remaining IOException.
                try
                {
                    lRecordsAffected = Command.ExecuteNonQuery ();
                }
                catch (Exception aException) when (aException is System.Net.Sockets.SocketException || (aException is NpgsqlException && mConnection.State != ConnectionState.Open))
                {
                    DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteNonQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
                    DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteNonQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);

                    mConnectorState = DxDbConnectorState.Lost;
                    OnStateChange (mConnectorState);
                    OnConnectionLost ();
                    mReConnectTimer = new Timer (Reconnect, null, 30000, 0);
                    throw (aException);
                }
                catch (System.IO.IOException aException)
                {
                    DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteNonQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
                    DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteNonQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);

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
        /// Always logs the query text, then executes it and returns the driver's affected-row
        /// count. lRecordsAffected is returned only on success, because every handled failure
        /// rethrows.
        /// </summary>
        public int ExecuteNonQuery (string aQuery)
        {
            lock (this)
            {
                DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteNonQuery() Query: " + aQuery, DxLogLevel.INFORMATIONS);

                NpgsqlCommand Command = new NpgsqlCommand (aQuery, mConnection);
                int           lRecordsAffected = 0;

                try
                {
                    lRecordsAffected = Command.ExecuteNonQuery ();
                }
                catch (Exception aException) when (aException is System.Net.Sockets.SocketException || (aException is NpgsqlException && mConnection.State != ConnectionState.Open))
                {
                    DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteNonQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
                    DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteNonQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);

                    mConnectorState = DxDbConnectorState.Lost;
                    OnStateChange (mConnectorState);
                    OnConnectionLost ();
                    mReConnectTimer = new Timer (Reconnect, null, 30000, 0);
                    throw (aException);
                }
                catch (System.IO.IOException aException)
                {
                    DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteNonQuery() An exception has ocurred, connection has lost", DxLogLevel.ERRORS);
                    DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::ExecuteNonQuery() Connection retry in 30 seconds", DxLogLevel.ERRORS);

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
        /// Closes the current connection object, then raises StateChanged with Closed, followed by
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
        /// PostgreSQL dialect values: double quote as the parameter enclosing character, single
        /// quote around string literals, and % as the LIKE wildcard.
        /// </summary>
        public char ParameterEnclosingChar { get { return ('"'); } }
        public char StringEnclosingChar { get { return ('\''); } }
        public string UpperWord { get { return ("UPPER"); } }
        public char WildcardChar { get { return ('%'); } }

        /// <summary>
        /// Doubles each backslash and each single quote so the text can sit between
        /// StringEnclosingChar quotes; for example O'Neil\x becomes O''Neil\\x. The quote doubled
        /// here must match StringEnclosingChar, and a null argument throws.
        /// </summary>
        public string Normalize (string aString)
        {
            string Result = aString.Replace ("\\", "\\\\");
            Result = Result.Replace ("'", "''");
            return (Result);
        }


        public event DxStateChangedEventHandler StateChanged;
        public event DxConnectionSetEventHandler ConnectionSet;
        public event DxConnectionLostEventHandler ConnectionLost;
        public event DxReConnectionEventHandler ReConnection;
        public event DxConnectionClosedEventHandler ConnectionClosed;

        /// <summary>
        /// Each raiser fires only when a handler is attached. Handlers run synchronously on the
        /// thread that raised the event, which is a query thread or the reconnect timer.
        /// </summary>
        public void OnStateChange (DxDbConnectorState aState) { if (StateChanged != null) StateChanged (this, aState); }
        public void OnConnectionSet() { if (ConnectionSet != null) ConnectionSet (this); }
        public void OnConnectionLost() { if (ConnectionLost != null) ConnectionLost (this); }
        public void OnReConnection () { if (ReConnection != null) ReConnection (this); }
        public void OnConnectionClosed () { if (ConnectionClosed != null) ConnectionClosed (this); }


        /// <summary>
        /// Timer callback whose argument is ignored. On success it sets Connected and raises
        /// StateChanged, then ReConnection.
        /// </summary>
        public void Reconnect (object aVoid)
        {
            try
            {
                DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::Reconnect() Reconnecting", DxLogLevel.ERRORS);
                // Reads the connection string from the current object before replacing it, so the
                // new connection is built from whatever string that object now reports.
                string OldConnection = mConnection.ConnectionString;
                // Builds a new object rather than reopening the old one. After the assignment,
                // Connection and every later query use the new instance.
                mConnection = new NpgsqlConnection (OldConnection);
                mConnection.Open ();
                mConnectorState = DxDbConnectorState.Connected;
                OnStateChange (mConnectorState);
                OnReConnection();
            }
            catch (Exception Ex)
            {
                DxApplication.Application.Log.Write (this, "Exception: " + Ex, DxLogLevel.ERRORS);
                DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::Reconnect() An exception has ocurred", DxLogLevel.ERRORS);
                DxApplication.Application.Log.Write (this, "DxPostgreSqlDbConnector::Reconnect() Connection retry in 30 seconds", DxLogLevel.ERRORS);
               
                // Logs the failure and schedules a single further attempt 30 seconds out, so
                // attempts repeat until one completes without throwing.
                mReConnectTimer = new Timer (Reconnect, null, 30000, 0);
            }

        }

    }
}
