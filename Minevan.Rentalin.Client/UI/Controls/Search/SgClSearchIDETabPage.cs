/*
 * Hosts one search tab: a query panel docked on top and a results panel filling the rest, wired to
 * an SgClSearchControl that runs queries on a worker thread. When the query panel raises
 * QueryRequested, the page caches the query parameters, subscribes to the control's three events
 * and starts the run. The event handlers marshal back to the UI thread with Invoke, and the finish
 * handler unsubscribes again. ChangeResultsPage reruns the cached queries with another results
 * page.
 */
using System.Collections;

using System.Drawing;
using System.Windows.Forms;
using System;
using Minevan.Core.Data;
using Minevan.Core.App;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls.Search
{
	public class SgClSearchIDETabPage : SgClMainIDETabPage
	{
		protected SgClSearchQueryPanel mSearchPanel;
		protected SgClSearchResultsPanel mResultPanel;
        protected SgClSearchControl mSearchControl;
        /// <summary>
        /// Holds the page whose Initialize ran most recently; SearchIDETabPage returns it.
        /// </summary>
        protected static SgClSearchIDETabPage tabPage;
        /// <summary>
        /// Parameters of the last requested search, reused by ChangeResultsPage; until a search is
        /// requested, page changes do nothing.
        /// </summary>
        private ArrayList queriesParametersCache;

        protected int mSearchNumber = 0;

        public SgClSearchIDETabPage(SgClMainIDETabControl aTabControl) : base(aTabControl)	{

            // The number is one more than the highest SearchNumber among search tabs already in
            // the main tab control. With none, the scan leaves -1, so the page gets 0 and the
            // title "Búsqueda"; with tabs numbered 0 and 2, it gets 3 and "Búsqueda (3)". Gaps
            // left by closed tabs are not reused.
            DxIDETabControl tabControl = SgClApplication.Application.MainForm.MainIDETabControl;
            int mSearchN = -1;
            if (tabControl.TabPages.Count > 0)
            {
                foreach(DxIDETabPage page in tabControl.TabPages)
                {
                    if (page is SgClSearchIDETabPage)
                    {
                        if (((SgClSearchIDETabPage)page).SearchNumber > mSearchN)
                        {
                            mSearchN = ((SgClSearchIDETabPage)page).SearchNumber;
                        }
                    }
                } 
            }
            mSearchN++;
            this.mSearchNumber = mSearchN;


            if (mSearchN == 0)
            {
                this.Title = "Búsqueda";
            }
            else
            {
                this.Title = "Búsqueda (" + mSearchNumber + ")";
            }
            this.Icon = (Icon)SgClApplication.Application.MainForm.ResourceManager.GetIcon("Search16");
            mSearchControl = new SgClSearchControl();
			Initialize();
		}

		protected void Initialize()	{
            tabPage = this;
			mResultPanel = new SgClSearchResultsPanel(ContainerForm);
			mResultPanel.BorderStyle = BorderStyle.Fixed3D;
			mResultPanel.BorderStyle = BorderStyle.FixedSingle;
			mSearchPanel = new SgClSearchQueryPanel(ContainerForm, true, mResultPanel);
			mSearchPanel.Dock = DockStyle.Top;
			mResultPanel.Dock = DockStyle.Fill;

            mSearchPanel.QueryRequested += new QueryRequestedEventHandler(ProcessQueryRequested);

            mSearchControl = new SgClSearchControl();
            
            this.Controls.Add(mResultPanel);
			this.Controls.Add(mSearchPanel);
			
		}

        private void ProcessQueryRequested(object sender, SgClQueryEventArgs e)
        {
            queriesParametersCache = e.QueriesParameters;

            mResultPanel.Waiting = true;
            // Resetting first sends this run's first batch to PopulateResults with true and later
            // batches without it.
            first = true;

            // subscribed before the query thread starts, so that none of its events is missed
            mSearchControl.QueryInit += new QueryInitEventHandler(ProcessQueryInit);
            mSearchControl.QueryProccessed += new QueryProcessedEventHandler(ProcessQueryProcessed);
            mSearchControl.QueryFinished += new QueryFinishedEventHandler(ProcessQueryFinished);
            mSearchControl.ProccessQuery(e.QueriesParameters, new SgStartQuery(mSearchControl.StartQuery), new SgSetResultsQuery(mSearchControl.SetResults2), new SgFinishQuery(mSearchControl.FinishQuery));
        }


        public void ChangeResultsPage(int page)
        {
            if (queriesParametersCache == null || queriesParametersCache.Count < 1)
            {
                return;
            }
            mResultPanel.Waiting = true;
            first = true;
            // ResultsPage is written into the cached parameter objects themselves, so the page
            // number stays set on them for later reruns. Each element must be an
            // SgSearchParameters, or the cast in SetParametersPage throws.
            SetParametersPage(queriesParametersCache, page);
            mSearchControl.QueryInit += new QueryInitEventHandler(ProcessQueryInit);
            mSearchControl.QueryProccessed += new QueryProcessedEventHandler(ProcessQueryProcessed);
            mSearchControl.QueryFinished += new QueryFinishedEventHandler(ProcessQueryFinished);
            mSearchControl.ProccessQuery(queriesParametersCache, new SgStartQuery(mSearchControl.StartQuery), new SgSetResultsQuery(mSearchControl.SetResults2), new SgFinishQuery(mSearchControl.FinishQuery));
        }

        protected void SetParametersPage(ArrayList parametersCache,int page)
        {
            foreach (SgSearchParameters sp in parametersCache)
            {
                sp.ResultsPage = page;
            }
        }

        bool first = true;
        private void ProcessQueryProcessed(object sender, DxSearchResults2 aResults)
        {
            // the results come on the query thread; the HTML is shown on the page's
            if (this.InvokeRequired)
            {
                // Invoke is synchronous, so the query thread waits here until the UI thread has
                // populated the panel, and batches are shown in arrival order.
                this.Invoke(new QueryProcessedEventHandler(ProcessQueryProcessed), sender, aResults);
                return;
            }
            if (first)
            {
                mResultPanel.PopulateResults(aResults, true);
            }
            else
            {
                mResultPanel.PopulateResults(aResults);
            }
            first = false;
        }

        /// <summary>
        /// Matches the single-object signature of ProcessQueryInit and ProcessQueryFinished so they
        /// can re-enter themselves on the UI thread.
        /// </summary>
        delegate void MethodInvokerWithParameter(object parameter);

        private void ProcessQueryInit(object sender)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvokerWithParameter(ProcessQueryInit), sender);
            }
            else
            {
                // The query panel stays disabled until ProcessQueryFinished, so no second query
                // can be requested from it during a run.
                mSearchPanel.Enabled = false;
                mResultPanel.ClearResults();
                mResultPanel.SetWaiting();
            }
        }

        private void ProcessQueryFinished(object sender)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvokerWithParameter(ProcessQueryFinished), sender);
            }
            else
            {
                mResultPanel.Waiting = false;
                mSearchPanel.Enabled = true;
                // Removing a newly created delegate for the same method and target removes one
                // earlier subscription, so each run's three subscriptions are undone here and the
                // next request adds fresh ones.
                mSearchControl.QueryProccessed -= new QueryProcessedEventHandler(ProcessQueryProcessed);
                mSearchControl.QueryFinished -= new QueryFinishedEventHandler(ProcessQueryFinished);
                mSearchControl.QueryInit -= new QueryInitEventHandler(ProcessQueryInit);
            }
        }

        #region Properties

        public static SgClSearchIDETabPage SearchIDETabPage
        {
            get { return SgClSearchIDETabPage.tabPage; }
        }

        public Minevan.Rentalin.Client.UI.Forms.SgSimpleAdvancedSearchType SearchType
        {
            get { return mSearchPanel.SearchType; }
        }

        public SgClSearchControl SearchControl
        {
            get { return mSearchControl; }
        }

        public int SearchNumber
        {
            get { return mSearchNumber; }
        }
        #endregion
    }
}
