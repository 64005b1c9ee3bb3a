/*
 * Runs a batch of search queries on a new thread and relays the thread's start, result and finish
 * callbacks to subscribers as the QueryInit, QueryProccessed and QueryFinished events.
 * ProccessQuery hands the callbacks to the worker; StartQuery, SetResults2 and FinishQuery only
 * raise the matching event.
 */
using System.Collections;
using System.Threading;


using Minevan.Core.Data;

namespace Minevan.Rentalin.Client.UI.Controls.Search
{
	/// <summary>
	/// Summary description for SgClSearchControl.
	/// </summary>
	public class SgClSearchControl
	{
        public event QueryProcessedEventHandler QueryProccessed;

        public event QueryFinishedEventHandler QueryFinished;

        public event QueryInitEventHandler QueryInit;

        public SgClSearchControl()
		{
		}

        /// <summary>
        /// Each call starts its own thread, a foreground thread by default, which keeps the process
        /// alive until Run returns; nothing here waits for it.
        /// </summary>
        public void ProccessQuery(ArrayList aQueries, SgStartQuery aStartQuery,SgSetResultsQuery aSetResultsQuery, SgFinishQuery aFinishQuery)
		{
			SgClQuerySearchThreadHandler querySearchHandlerThread = new SgClQuerySearchThreadHandler(aQueries, aStartQuery,aSetResultsQuery, aFinishQuery);
			ThreadStart querySearchHandlerThreadStart = new ThreadStart(querySearchHandlerThread.Run);
            Thread querySearchThread = new Thread(querySearchHandlerThreadStart);
			querySearchThread.Name = "Query in progress";
            querySearchThread.Start();
		}


        #region OnQuery import

        /// <summary>
        /// Events are raised on the calling thread, which is the query thread when called through
        /// the callbacks, so subscribers must marshal to the UI themselves; the null check skips
        /// raising when nobody is subscribed.
        /// </summary>
        protected virtual void OnQueryInit()
        {
            if (QueryInit != null)
            {
                QueryInit(this);
            }
            
        }

        protected virtual void OnQueryProcessed(DxSearchResults2 aResults)
        {
            if (QueryProccessed!= null)
            {
                QueryProccessed(this, aResults);
            }
  
        }

        protected virtual void OnQueryFinished()
        {
            if (QueryFinished != null)
            {
                QueryFinished(this);
            }

        }

        #endregion

        #region Set results

        public void StartQuery(){
            OnQueryInit();
        }

        public void SetResults2(DxSearchResults2 aResults)
        {
            OnQueryProcessed(aResults);
        }

        public void FinishQuery()
        {
            OnQueryFinished();
        }

        #endregion
	}
}
