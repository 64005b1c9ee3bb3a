using System;
using System.Windows.Forms;

using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls.Search;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Ventana de búsqueda avanzada: el panel de consulta completo (todas las cajas de palabras, objetos
	/// de búsqueda y opciones) sobre el panel de resultados.
	/// </summary>
	public class SgClSearchForm : DxForm
	{
		#region Attributes

		/// <summary>Panel de consulta (interfaz avanzada).</summary>
		protected SgClSearchQueryPanel mSearchPanel;

		/// <summary>Panel de resultados.</summary>
		protected SgClSearchResultsPanel mResultPanel;

		/// <summary>Ejecuta las consultas en un hilo aparte.</summary>
		protected SgClSearchControl mSearchControl;

		/// <summary>Indica que el próximo lote de resultados es el primero de la consulta.</summary>
		private bool mFirstResults;

		#endregion

		#region Delegates

		private delegate void ResultsInvoker(DxSearchResults2 aResults);

		#endregion

		#region Constructors

		/// <summary>
		/// Crea la ventana de búsqueda avanzada.
		/// </summary>
		public SgClSearchForm()
		{
			InitControl();
		}

		#endregion

		#region Initialization

		private void InitControl()
		{
			SuspendLayout();

			Text = "Búsqueda avanzada";
			ShowInTaskbar = false;
			MinimizeBox = false;

			mResultPanel = new SgClSearchResultsPanel(this);
			mResultPanel.BorderStyle = BorderStyle.FixedSingle;
			mResultPanel.Dock = DockStyle.Fill;

			mSearchPanel = new SgClSearchQueryPanel(this, false, mResultPanel);
			mSearchPanel.Dock = DockStyle.Top;
			mSearchPanel.QueryRequested += new QueryRequestedEventHandler(ProcessQueryRequested);

			mSearchControl = new SgClSearchControl();
			mSearchControl.QueryProccessed += new QueryProcessedEventHandler(ProcessQueryProcessed);
			mSearchControl.QueryFinished += new QueryFinishedEventHandler(ProcessQueryFinished);

			Controls.Add(mResultPanel);
			Controls.Add(mSearchPanel);

			ResumeLayout();
		}

		#endregion

		#region Event processors

		private void ProcessQueryRequested(object aSender, SgClQueryEventArgs aEvent)
		{
			mFirstResults = true;
			mSearchPanel.Enabled = false;
			mResultPanel.ClearResults();
			mResultPanel.SetWaiting();
			mSearchControl.ProccessQuery(aEvent.QueriesParameters, new SgStartQuery(mSearchControl.StartQuery),
				new SgSetResultsQuery(mSearchControl.SetResults2), new SgFinishQuery(mSearchControl.FinishQuery));
		}

		private void ProcessQueryProcessed(object aSender, DxSearchResults2 aResults)
		{
			if (InvokeRequired)
			{
				Invoke(new ResultsInvoker(ShowResults), new object[] { aResults });
			}
			else
			{
				ShowResults(aResults);
			}
		}

		private void ProcessQueryFinished(object aSender)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(EndQuery));
			}
			else
			{
				EndQuery();
			}
		}

		#endregion

		#region Impl

		private void ShowResults(DxSearchResults2 aResults)
		{
			mResultPanel.PopulateResults(aResults, mFirstResults);
			mFirstResults = false;
		}

		private void EndQuery()
		{
			mResultPanel.Waiting = false;
			mSearchPanel.Enabled = true;
		}

		#endregion
	}
}
