/*
 * Lays out a query panel above a results panel and hands each requested query to a search control
 * whose init, processed and finished events drive the window. Those events can arrive off the UI
 * thread, so each handler re-posts itself to the form's thread with BeginInvoke before touching
 * controls. Init disables the query panel and puts the cleared results into a waiting state, each
 * processed batch is added to the results, and finish re-enables the query panel.
 */
using System;
using System.Windows.Forms;

using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls.Search;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Advanced search window: the advanced query panel over a results panel; queries run on a search thread.
	/// </summary>
	public class SgClSearchForm : DxForm
	{
		#region Attributes
		protected SgClSearchQueryPanel mSearchPanel;
		protected SgClSearchResultsPanel mResultPanel;
		protected SgClSearchControl mSearchControl = new SgClSearchControl();
		/// <summary>
		/// True from a query request until the first results batch is shown, so PopulateResults can
		/// tell the first batch of a query from later ones.
		/// </summary>
		protected bool mFirst;
		#endregion

		public SgClSearchForm()
		{
			Text = "Búsqueda avanzada";
			ShowInTaskbar = false;
			mResultPanel = new SgClSearchResultsPanel(this);
			mResultPanel.BorderStyle = BorderStyle.FixedSingle;
			mResultPanel.Dock = DockStyle.Fill;
			mSearchPanel = new SgClSearchQueryPanel(this, false, mResultPanel);
			mSearchPanel.Dock = DockStyle.Top;
			mSearchPanel.QueryRequested += new QueryRequestedEventHandler(ProcessQueryRequested);
			// The Fill results panel is added before the top-docked query panel so the query panel
			// keeps its height and the results take the rest.
			Controls.Add(mResultPanel);
			Controls.Add(mSearchPanel);
			mSearchControl.QueryInit += new QueryInitEventHandler(ProcessQueryInit);
			mSearchControl.QueryProccessed += new QueryProcessedEventHandler(ProcessQueryProcessed);
			mSearchControl.QueryFinished += new QueryFinishedEventHandler(ProcessQueryFinished);
		}

		#region Events
		private void ProcessQueryRequested(object aSender, SgClQueryEventArgs aEvent)
		{
			// Reset before the query starts so the first batch of this query, not of a previous
			// one, is marked as first.
			mFirst = true;
			mSearchControl.ProccessQuery(aEvent.QueriesParameters, new SgStartQuery(mSearchControl.StartQuery),
				new SgSetResultsQuery(mSearchControl.SetResults2), new SgFinishQuery(mSearchControl.FinishQuery));
		}

		private void ProcessQueryInit(object aSender)
		{
			// BeginInvoke queues the call without waiting, so the search thread does not block on
			// the UI.
			if (InvokeRequired) { BeginInvoke(new QueryInitEventHandler(ProcessQueryInit), aSender); return; }
			mSearchPanel.Enabled = false;
			mResultPanel.ClearResults();
			mResultPanel.SetWaiting();
		}

		private void ProcessQueryProcessed(object aSender, DxSearchResults2 aResults)
		{
			if (InvokeRequired) { BeginInvoke(new QueryProcessedEventHandler(ProcessQueryProcessed), aSender, aResults); return; }
			mResultPanel.PopulateResults(aResults, mFirst);
			// Cleared only after populating, so later batches of the same query are passed false.
			mFirst = false;
		}

		private void ProcessQueryFinished(object aSender)
		{
			if (InvokeRequired) { BeginInvoke(new QueryFinishedEventHandler(ProcessQueryFinished), aSender); return; }
			mSearchPanel.Enabled = true;
		}
		#endregion
	}
}
