/*
 * Builds one database connector from the DBVendor configuration key (PostgreSQL, MySQL, SQL Server
 * or SQLite) and offers query, insert, update and next-id helpers on top of it. Missing or
 * malformed settings are replaced with logged defaults. Every data method except the Connector
 * getter first runs CheckConnection, which throws SgSrvDbConnectionLostException while the
 * connector reports a lost or broken state. The parameterless constructor also subscribes to the
 * connector's ConnectionLost and ReConnection events. Those handlers pause the application's
 * action controller and session timeout checks while the link is down, resume them afterwards, and
 * queue a View or Update refresh for every session.
 */
using System;
using System.Data;
using System.Collections;

using Minevan.Core.Db;
using Minevan.Rentalin.Server.App;
using Minevan.Core.Data;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Server.Managers
{

    /// <summary>
    /// Wraps an IDxDbConnector and turns DxModel attribute tables into INSERT and UPDATE text,
    /// using the connector's own enclosing characters and Normalize so the SQL fits the selected
    /// vendor.
    /// </summary>
    public class SgSrvDatabaseManager
    {
        /// <summary>
        /// Set once by a constructor and used by every helper; the parameterless constructor also
        /// hooks its connection events.
        /// </summary>
        protected IDxDbConnector mConnector;
        /// <summary>
        /// Exposes the raw connector; calls made through it skip the CheckConnection guard that the
        /// helper methods apply.
        /// </summary>
        public IDxDbConnector Connector
        {
            get
            {
                return mConnector;
            }
        }

        /// <summary>
        /// Reads its settings from SgSrvApplication's ConfigurationReader and logs through
        /// DxApplication. DBVendor must be present, because each branch test upper-cases it, which
        /// makes the vendor match case-insensitive.
        /// </summary>
        public SgSrvDatabaseManager()
        {
            string port;

            if(SgSrvApplication.Application.ConfigurationReader["DBVendor"].ToUpper() == "POSTGRESQL") {
                // A missing DBPort logs a warning and a non-numeric one makes Int32.Parse throw
                // into the catch; both cases end at 5432.
                int pport = -1;
                try
                {
                    port = SgSrvApplication.Application.ConfigurationReader["DBPort"];
                    if (port == null)
                    {
                        DxApplication.Application.Log.Write(this, "Key DBPort wasn't found in Configuration File", DxLogLevel.Warning);
                        DxApplication.Application.Log.Write(this, "Using 5432 as Port (Postgresql default port)", DxLogLevel.Warning);
                        pport = 5432;
                    }
                    else 
                    {
                        pport = Int32.Parse(port);
                    }
                }
                catch (Exception) 
                {
                    DxApplication.Application.Log.Write(this, "Key DBPort wasn't a number", DxLogLevel.Error);
                    DxApplication.Application.Log.Write(this, "Using 5432 as Port (Postgresql default port)", DxLogLevel.Error);
                    pport = 5432;
                }
                // Unlike the port, DBTimeOut is parsed here without a fallback, so a missing or
                // non-numeric value makes the constructor throw.
                mConnector = new DxPostgreSqlDbConnector(SgSrvApplication.Application.ConfigurationReader["DBServerName"],pport,SgSrvApplication.Application.ConfigurationReader["DBName"],
                                                          SgSrvApplication.Application.ConfigurationReader["DBUserName"],
                                                          SgSrvApplication.Application.ConfigurationReader["DBPassword"],
                                                         Int32.Parse(SgSrvApplication.Application.ConfigurationReader["DBTimeOut"]), true);
            }
            else if (SgSrvApplication.Application.ConfigurationReader["DBVendor"].ToUpper() == "MYSQL")
            {
                // The MySQL connector takes no port argument; its timeout is parsed with no
                // fallback, as in the PostgreSQL branch.
                mConnector = new DxMySqlDbConnector(SgSrvApplication.Application.ConfigurationReader["DBServerName"],
                                                    SgSrvApplication.Application.ConfigurationReader["DBName"],
                                                    SgSrvApplication.Application.ConfigurationReader["DBUserName"],
                                                    SgSrvApplication.Application.ConfigurationReader["DBPassword"],
                                                    Int32.Parse(SgSrvApplication.Application.ConfigurationReader["DBTimeOut"]), true);
            }
            else if (SgSrvApplication.Application.ConfigurationReader["DBVendor"].ToUpper() == "SQLSERVER")
            {
                string serverInfo;
                string databaseName;
                string userName;
                string password;
                string inst;
                string timeoutValue;
                int timeout = 0;
                int iport = -1;
                string integratedSecurity;

                // Only the SQL Server branch gives every setting a logged default, so it can start
                // with DBServerName, DBName, user, password and timeout all absent.
                serverInfo = SgSrvApplication.Application.ConfigurationReader["DBServerName"];
                if (serverInfo == null)
                {
                    DxApplication.Application.Log.Write(this, "Key DBServerName wasn't found in Configuration File", DxLogLevel.Warning);
                    DxApplication.Application.Log.Write(this, "Using 127.0.0.1 as ServerName", DxLogLevel.Warning);
                    serverInfo = "127.0.0.1";
                }

                inst = SgSrvApplication.Application.ConfigurationReader["DBInstance"];
                if (inst == null)
                {
                    DxApplication.Application.Log.Write(this, "Key DBInstance wasn't found in Configuration File", DxLogLevel.Error);
                    inst = null;
                }

                try
                {
                    // In this branch -1 stands for no usable port, whether DBPort is missing or
                    // fails to parse.
                    port = SgSrvApplication.Application.ConfigurationReader["DBPort"];
                    if (port == null)
                    {
                        DxApplication.Application.Log.Write(this, "Key DBPort wasn't found in Configuration File", DxLogLevel.Warning);
                        iport = -1;
                    }
                    else
                    {
                        iport = Int32.Parse(port);
                    }
                }
                catch (Exception)
                {
                    DxApplication.Application.Log.Write(this, "Key DBPort wasn't a number", DxLogLevel.Error);
                    iport = -1;
                }

                // Chooses the data source form. A port alone gives "server,port". An instance
                // gives "server\instance" whether or not a port is set, so the port is dropped.
                // With neither, the bare server is used. For example, DBServerName db1, DBInstance
                // SQLEXPRESS and DBPort 1433 give db1\SQLEXPRESS.
                if (inst == null && iport != -1)
                {
                    serverInfo = serverInfo + "," + iport;
                    DxApplication.Application.Log.Write(this, "Using SERVER,PORT to connection: " + serverInfo, DxLogLevel.Info);
                }
                else if (inst != null && iport == -1)
                {
                    serverInfo = serverInfo + "\\" + inst;
                    DxApplication.Application.Log.Write(this, "Using SERVER\\INSTANCE to connection: " + serverInfo, DxLogLevel.Info);
                }
                else if (inst != null && iport != -1)
                {
                    serverInfo = serverInfo + "\\" + inst;
                    DxApplication.Application.Log.Write(this, "Using SERVER\\INSTANCE over SERVER,PORT to connection: " + serverInfo , DxLogLevel.Info);
                }
                else
                {
                    DxApplication.Application.Log.Write(this, "Using SERVER without INSTANCE and without PORT to connection: " + serverInfo , DxLogLevel.Info);
                }


                // An empty database name is passed on when DBName is absent, so the connection
                // opens whatever default database the login has.
                databaseName = SgSrvApplication.Application.ConfigurationReader["DBName"];
                if (databaseName == null)
                {
                    DxApplication.Application.Log.Write(this, "Key DBName used for database connection wasn't found", DxLogLevel.Warning);
                    DxApplication.Application.Log.Write(this, "Using empty string, looking for default Database", DxLogLevel.Warning);
                    databaseName = "";
                }

                // The value stays a string and goes unchanged to DxSqlserverDbConnector; a missing
                // key becomes "true".
                integratedSecurity = SgSrvApplication.Application.ConfigurationReader["DBIntegratedSecurity"];
                if (integratedSecurity == null)
                {
                    DxApplication.Application.Log.Write(this, "Key DBIntegratedSecurity for database connection wasn't found", DxLogLevel.Warning);
                    DxApplication.Application.Log.Write(this, "Using true for windows credentials use", DxLogLevel.Warning);
                    integratedSecurity = "true";
                }


                password = SgSrvApplication.Application.ConfigurationReader["DBPassword"];
                if (password == null)
                {
                    DxApplication.Application.Log.Write(this, "Key DBPassword wasn't found in Configuration File", DxLogLevel.Warning);
                    DxApplication.Application.Log.Write(this, "Using empty as Password", DxLogLevel.Warning);
                    password = "";
                }

                userName = SgSrvApplication.Application.ConfigurationReader["DBUserName"];
                if (userName == null)
                {
                    DxApplication.Application.Log.Write(this, "Key DBUserName wasn't found in Configuration File", DxLogLevel.Warning);
                    // This switch runs only when DBUserName is missing, and both paths leave the
                    // user name empty. "no" and "false" also switch integrated security to "true",
                    // since a password login has no user name here. Any other value, including
                    // unknown ones, falls into the default group and keeps its setting.
                    switch (integratedSecurity.ToLower())
                    {
                        case "sspi":
                        case "yes":
                        case "true":
                        default:
                            DxApplication.Application.Log.Write(this, "Integrated security is set to use windows credentials", DxLogLevel.Warning);
                            DxApplication.Application.Log.Write(this, "UserName isn't needed, setting to empty", DxLogLevel.Warning);
                            userName = "";
                            break;
                        case "no":
                        case "false":
                            DxApplication.Application.Log.Write(this, "Integrated security is set to use username and password", DxLogLevel.Warning);
                            DxApplication.Application.Log.Write(this, "UserName is needed, changing Integrate security to use windows credentials", DxLogLevel.Warning);
                            integratedSecurity = "true";
                            userName = "";
                            break;
                    }
                }

                try
                {
                    // Unlike the other vendors, a missing DBTimeOut or a value Int32.Parse rejects
                    // falls back to 30 instead of stopping construction.
                    timeoutValue = SgSrvApplication.Application.ConfigurationReader["DBTimeOut"];
                    if (timeoutValue == null)
                    {
                        DxApplication.Application.Log.Write(this, "Key DBTimeOut wasn't found in Configuration File", DxLogLevel.Warning);
                        DxApplication.Application.Log.Write(this, "Using 30 seconds as timeout", DxLogLevel.Warning);
                        timeout = 30; // set default value
                    }
                    else
                    {
                        timeout = Int32.Parse(timeoutValue);
                    }
                }
                catch (Exception)
                {
                    DxApplication.Application.Log.Write(this, "Key DBTimeOut wasn't a number", DxLogLevel.Error);
                    DxApplication.Application.Log.Write(this, "Using 30 seconds as timeout", DxLogLevel.Error);
                    timeout = 30; // set default value
                }



                mConnector =
                    new DxSqlserverDbConnector(serverInfo,
                                                    databaseName,
                                                    userName,
                                                    password,
                                                    timeout, integratedSecurity);
            }
            else if (SgSrvApplication.Application.ConfigurationReader["DBVendor"].ToUpper() == "SQLITE")
            {
                // A missing or whitespace-only DBName becomes "analyze", which is turned into a
                // connection string by DxSQLiteDbConnector.GetConnectionString.
                string databaseName = SgSrvApplication.Application.ConfigurationReader["DBName"];
                if (databaseName == null || databaseName.Trim().Length == 0)
                {
                    databaseName = "analyze";
                }
                mConnector = new DxSQLiteDbConnector(DxSQLiteDbConnector.GetConnectionString(databaseName));
            }
            // These subscriptions are made only in this constructor. They let a dropped or
            // restored link pause or resume request handling and session timeouts
            // application-wide.
            mConnector.ConnectionLost += new DxConnectionLostEventHandler(this.DataBaseConnectionLost);
            mConnector.ReConnection += new DxReConnectionEventHandler(this.DataBaseReConnection);
        }

        /// <summary>
        /// Builds a PostgreSQL or MySQL connector straight from the arguments, with the same
        /// case-insensitive vendor match. The password argument is expected in encrypted form and
        /// is passed through SgCryptographyTools.DecryptText first. No connection events are
        /// subscribed here.
        /// </summary>
        public SgSrvDatabaseManager(string aDBVendor, string aDBServerName, string aDBName, string aDBUserName,
            string aDBPassword, int aDBTimeOut)
        {

           
                if (aDBVendor.ToUpper() == "POSTGRESQL")
                {
                    mConnector = new DxPostgreSqlDbConnector(aDBServerName, aDBName, aDBUserName, SgCryptographyTools.DecryptText(aDBPassword), aDBTimeOut, true);
                }
                else if (aDBVendor.ToUpper() == "MYSQL")
                {
                    mConnector = new DxMySqlDbConnector(aDBServerName, aDBName, aDBUserName, SgCryptographyTools.DecryptText(aDBPassword), aDBTimeOut, true);
                }
            
        }

        /// <summary>
        /// Queries the "user" table, enclosed with the connector's ParameterEnclosingChar. There is
        /// no catch, so a failed query or a lost connection surfaces as an exception rather than a
        /// false result.
        /// </summary>
        public bool TestConnection()
        {
            ExecuteQuery("SELECT * FROM " + mConnector.ParameterEnclosingChar + "user" + mConnector.ParameterEnclosingChar + "");
            return true;
        }

        /// <summary>
        /// Checks the connector state before delegating, so a lost link fails fast with
        /// SgSrvDbConnectionLostException.
        /// </summary>
        public DataSet ExecuteQuery(string aQuery)
        {
            CheckConnection();
            return mConnector.ExecuteQuery(aQuery);
        }

        public void ExecuteNonQuery(string aQuery)
        {
            CheckConnection();
            mConnector.ExecuteNonQuery(aQuery);
        }

        /// <summary>
        /// Writes every attribute that GetAttributes returns, including "id", as one INSERT into
        /// the model's DbTableName.
        /// </summary>
        public void InsertModel(DxModel aModel)
        {
            CheckConnection();

            // Both lists are filled in the same pass over the Hashtable keys, so index i in atts
            // and vals always refers to one attribute; the column order is whatever order the
            // Hashtable enumerates in.
            ArrayList atts = new ArrayList();
            ArrayList vals = new ArrayList();
            Hashtable attr_val_pair = aModel.GetAttributes();
            ICollection ik = attr_val_pair.Keys;

            foreach (string s in ik)
            {
                atts.Add(s);
                vals.Add(attr_val_pair[s]);
            }

            int nEntries = atts.Count;

            string sql = "";
            string vals_sql = "";

            for (int i = 0; i < nEntries; i++)
            {
                sql = sql + atts[i];
                if (i < nEntries - 1)
                {
                    sql = sql + ", ";
                }
                SgSrvApplication.Application.Log.Write(this, "this is the FIELD:" + atts[i], DxLogLevel.Debug);
                // bool becomes 1 or 0 and int is written bare. Every other type, including long
                // and decimal, goes through ToString and Normalize and is wrapped in
                // StringEnclosingChar. For example, name "Bob" and active true give, with
                // single-quote enclosing, 'Bob', 1.
                if (vals[i] is bool)
                {
                    vals_sql = vals_sql + ((bool)vals[i] ? "1" : "0");
                }
                else if (vals[i] is int)
                {
                    vals_sql = vals_sql + vals[i].ToString();
                }
                else
                {
                    vals_sql = vals_sql + mConnector.StringEnclosingChar + mConnector.Normalize(vals[i].ToString())  + mConnector.StringEnclosingChar;
                }
                if (i < nEntries - 1)
                {
                    vals_sql = vals_sql + ", ";
                }
            }

	    // The table name is wrapped in ParameterEnclosingChar, while the column names are joined
	    // unenclosed.
	    sql = "INSERT INTO " + mConnector.ParameterEnclosingChar + aModel.DbTableName + mConnector.ParameterEnclosingChar
                + " (" + sql + ") VALUES (" + vals_sql + ")";

            mConnector.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Produces an UPDATE that sets every attribute except "id", whose value comes from
        /// aModel.ID in the WHERE clause.
        /// </summary>
        public void UpdateModel(DxModel aModel)
        {
            CheckConnection();
            
            ArrayList atts = new ArrayList();
            ArrayList vals = new ArrayList();
            string table_name = aModel.DbTableName;
            Hashtable attr_val_pair = aModel.GetAttributes();

            // "id" is removed so the key column is not rewritten in SET.
            attr_val_pair.Remove("id");

            ICollection ik = attr_val_pair.Keys;

            foreach (string s in ik)
            {
                atts.Add(s);
                vals.Add(attr_val_pair[s]);
            }

            int nEntries = atts.Count;

            string sql = "";

            string con_sql = "";

            // Here sql holds just the current formatted value on each pass, using the same bool,
            // int and string rules as InsertModel. It is only reused for the full statement after
            // the loop.
            for (int i = 0; i < nEntries; i++)
            {
                con_sql = con_sql + atts[i] + " = ";
                if (vals[i] is bool)
                {
                    sql = (bool)vals[i] ? "1" : "0";
                }
                else if (vals[i] is int)
                {
                    sql = vals[i].ToString();
                }
                else
                {
                    sql = mConnector.StringEnclosingChar + mConnector.Normalize(vals[i].ToString()) + mConnector.StringEnclosingChar;
                }

                con_sql = con_sql + sql;
                if (i < nEntries - 1)
                {
                    con_sql = con_sql + ", ";
                }

            }
            //THE WHERE IDENTIFIER ONLY IS SUPPOSED, FOR NOW
            sql = "UPDATE " + mConnector.ParameterEnclosingChar + table_name + mConnector.ParameterEnclosingChar +
                  " SET " + con_sql + " WHERE id=" + aModel.ID;

            mConnector.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Returns one more than the largest id in the table. It gives 1 when MAX is empty, as for
        /// a table with no rows, where MAX yields NULL and its ToString is empty. It gives 0 if no
        /// row comes back at all. For example, a maximum id of 41 yields 42.
        /// </summary>
        public int GetNewIDFromTable(string aTableName)
        {
            CheckConnection();
            string sql = "SELECT MAX(id) as MaxID FROM " + mConnector.ParameterEnclosingChar + aTableName + mConnector.ParameterEnclosingChar;
            DataSet data = mConnector.ExecuteQuery(sql);
            int index = 0;
            // When the connector returns more than one table, the result is read from the second
            // one; index is never more than 1.
            if (data.Tables.Count > 1)
            {
                index++;
            }
            if (data.Tables[index].Rows.Count == 0)
            {
                return 0;
            }
            else
            {
                // MAX may arrive as Int64, so Convert.ToInt32 is used instead of a cast. A maximum
                // beyond Int32 range makes it throw OverflowException.
                if (data.Tables[index].Rows[0]["MaxID"].ToString().Trim().Equals(""))
                    return 1;

                // MAX comes back as Int64 from SQLite (and MySQL for some columns)
                return 1 + Convert.ToInt32(data.Tables[index].Rows[0]["MaxID"]);
            }
        }

        /// <summary>
        /// Only the Lost and Broken states throw; every other state lets the caller continue to the
        /// connector.
        /// </summary>
        private void CheckConnection()
        {
            switch (mConnector.State)
            {
                case DxDbConnectorState.Lost:
                case DxDbConnectorState.Broken:
                    throw new SgSrvDbConnectionLostException("The connection with the Database has been lost");
            }
        }

        /// <summary>
        /// Handles ConnectionLost. It queues a View refresh for each session so clients see the new
        /// state, then stops the action controller and session timeout checking so sessions are not
        /// expired while the database is unavailable.
        /// </summary>
        private void DataBaseConnectionLost(object aSource)
        {
            foreach (SgSessionModel aSessionModel in SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModels())
            {
                aSessionModel.EnqueueUpdate(SgActionName.View, null);
            }
           SgSrvApplication.Application.ActionController.ControllerPaused = true;
           SgSrvApplication.Application.SrvMainModel.SessionModelManager.PauseTimeoutCheck();

        }

        /// <summary>
        /// Handles ReConnection in the reverse order. It resumes the controller and timeout checks
        /// first, then queues an Update for each session so clients reload data once requests are
        /// accepted again.
        /// </summary>
        private void DataBaseReConnection(object aSource)
        {
            SgSrvApplication.Application.ActionController.ControllerPaused = false;
            SgSrvApplication.Application.SrvMainModel.SessionModelManager.ResumeTimeoutCheck();
            foreach (SgSessionModel aSessionModel in SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModels())
            {
                aSessionModel.EnqueueUpdate(SgActionName.Update, null);
            }

        }


    }

    /// <summary>
    /// Thrown by CheckConnection when the connector state is Lost or Broken, so callers can tell a
    /// dropped database link apart from other query errors.
    /// </summary>
    public class SgSrvDbConnectionLostException : Exception
    {
        public SgSrvDbConnectionLostException(string aMessage)
            : base(aMessage)
        {
        }
    }

}
