/*
 * Shows a read-only list of task runs in a dialog, with the latest last change first. The
 * constructor builds a five-column details list and one close button, then calls PopulateHistory
 * once. The list therefore holds the models the manager returned at that moment, and no code here
 * refreshes it. PopulateHistory copies the manager's models into an ArrayList, sorts the copy with
 * HistoryComparer, and adds one row per model with the model kept in the row's Tag.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Histórico de ejecución de las tareas (lo último primero): tarea, estado, inicio, último cambio y mensaje.
	/// </summary>
	public class SgClTaskHistoryForm : DxForm
	{
		#region Attributes
		protected SgClTaskHistoryModelManager mTaskHistoryModelManager;
		protected DxListView mHistoryListView;
		protected DxButtonPanel mButtonPanel;
		#endregion

		#region Constructor
		public SgClTaskHistoryForm(SgClMainForm aMainForm, SgClTaskHistoryModelManager aTaskHistoryModelManager)
		{
			mTaskHistoryModelManager = aTaskHistoryModelManager;
			Text = "Histórico de tareas";
			ClientSize = new System.Drawing.Size(700, 360);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			// The icon is copied only when a main form is given; with null the form keeps its
			// default icon.
			if (aMainForm != null)
				Icon = aMainForm.Icon;

			mHistoryListView = new DxListView(this);
			mHistoryListView.View = View.Details;
			mHistoryListView.FullRowSelect = true;
			mHistoryListView.Dock = DockStyle.Fill;
			// Column order must match the order in which PopulateHistory adds sub-items: name,
			// state, start, last change, message.
			mHistoryListView.Columns.Add("Tarea", 160, HorizontalAlignment.Left);
			mHistoryListView.Columns.Add("Estado", 90, HorizontalAlignment.Left);
			mHistoryListView.Columns.Add("Inicio", 130, HorizontalAlignment.Left);
			mHistoryListView.Columns.Add("Último cambio", 130, HorizontalAlignment.Left);
			mHistoryListView.Columns.Add("Mensaje", 300, HorizontalAlignment.Left);
			Controls.Add(mHistoryListView);

			mButtonPanel = new DxButtonPanel(this, false, false, false, false, false, false, false, true, "Cerrar", false, null, false, null, false, null);
			mButtonPanel.Dock = DockStyle.Bottom;
			mButtonPanel.Button1.Click += new EventHandler(ProcessCloseClick);
			Controls.Add(mButtonPanel);

			PopulateHistory();
		}
		#endregion

		#region Properties
		public DxListView HistoryListView { get { return mHistoryListView; } }
		#endregion

		#region Methods
		/// <summary>Llena la lista con el histórico, ordenado por último cambio descendente.</summary>
		protected void PopulateHistory()
		{
			// The ArrayList constructor copies the elements, so sorting reorders the copy and not
			// the collection the manager returned.
			ArrayList lHistory = new ArrayList(mTaskHistoryModelManager.GetModels());
			lHistory.Sort(new HistoryComparer());
			// BeginUpdate and EndUpdate keep the list from repainting once per added row.
			mHistoryListView.BeginUpdate();
			mHistoryListView.Items.Clear();
			foreach (SgTaskHistoryModel lModel in lHistory)
			{
				ListViewItem lItem = new ListViewItem(lModel.Name);
				lItem.SubItems.Add(lModel.TaskState.ToString());
				// The start column comes from the creation date and time; "g" gives the current
				// culture's short date plus short time.
				lItem.SubItems.Add(SgDateTimeTools.ToDateTime(lModel.CreationDate, lModel.CreationTime).ToString("g"));
				lItem.SubItems.Add(SgDateTimeTools.ToDateTime(lModel.LastChangeDate, lModel.LastChangeTime).ToString("g"));
				lItem.SubItems.Add(lModel.Message);
				lItem.Tag = lModel;
				mHistoryListView.Items.Add(lItem);
			}
			mHistoryListView.EndUpdate();
		}

		private void ProcessCloseClick(object aSource, EventArgs aEvent)
		{
			Close();
		}
		#endregion

		#region HistoryComparer
		/// <summary>Último cambio más reciente primero.</summary>
		private class HistoryComparer : IComparer
		{
			public int Compare(object aX, object aY)
			{
				SgTaskHistoryModel lX = (SgTaskHistoryModel)aX;
				SgTaskHistoryModel lY = (SgTaskHistoryModel)aY;
				// Date and time are packed into one sortable number by shifting the date six
				// decimal places: a date value of 7 and a time of 123456 give 7123456. This works
				// only while the time stays below 1000000. The cast to long keeps the
				// multiplication from overflowing int.
				long lKeyX = (long)lX.LastChangeDate * 1000000 + lX.LastChangeTime;
				long lKeyY = (long)lY.LastChangeDate * 1000000 + lY.LastChangeTime;
				// Comparing Y to X reverses the order, so the newest key sorts first; equal keys
				// return 0, and ArrayList.Sort does not keep their original order.
				return lKeyY.CompareTo(lKeyX);
			}
		}
		#endregion
	}
}
