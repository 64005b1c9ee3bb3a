/*
 * Contract for database connectors: runs queries, supplies the characters and word used when
 * building query text, normalizes strings, and raises events about its connection and state.
 */
using System;
using System.Data;

namespace Minevan.Core.Db
{
	/// <summary>
	/// A connection to a database that runs queries and keeps track of its state.
	/// </summary>
	public interface IDxDbConnector
	{
		DxDbConnectorState State
		{
			get;
		}

		IDbConnection Connection
		{
			get;
		}

		char ParameterEnclosingChar
		{
			get;
		}

		char StringEnclosingChar
		{
			get;
		}

		string UpperWord
		{
			get;
		}

		char WildcardChar
		{
			get;
		}

		/// <summary>
		/// StateChanged passes the new DxDbConnectorState; the other four events pass only the
		/// source, as their delegate types show.
		/// </summary>
		event DxStateChangedEventHandler StateChanged;
		event DxConnectionSetEventHandler ConnectionSet;
		event DxConnectionLostEventHandler ConnectionLost;
		event DxReConnectionEventHandler ReConnection;
		event DxConnectionClosedEventHandler ConnectionClosed;

		DataSet ExecuteQuery(string aQuery);

		int ExecuteNonQuery(string aQuery);

		int ExecuteNonQuery(string aQuery, bool aViewQuery);

		string Normalize(string aString);

		void Close();
	}
}
