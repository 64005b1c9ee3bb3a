/*
 * Shows a tool window with one row per cube download known to the block download manager, giving
 * the cube's name and its percentage. The rows are rebuilt from scratch once a second by a timer
 * while the window is visible. StartMonitoring or any show starts the timer through
 * OnVisibleChanged, hiding stops it, and closing stops and disposes it.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Window listing the cube (base de datos) files being downloaded, with their progress; refreshed every second.
	/// </summary>
	public class SgClCubeDownloadForm : DxForm
	{
		#region Attributes
		protected ListView mListView;
		protected Timer mTimer;
		#endregion

		#region Constructor
		public SgClCubeDownloadForm()
		{
			Text = "Descarga de bases de datos";
			ClientSize = new System.Drawing.Size(420, 200);
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			mListView = new ListView();
			mListView.View = View.Details;
			mListView.FullRowSelect = true;
			mListView.Dock = DockStyle.Fill;
			mListView.Columns.Add("Base de datos", 300, HorizontalAlignment.Left);
			mListView.Columns.Add("Avance", 100, HorizontalAlignment.Right);
			Controls.Add(mListView);

			// A Windows Forms timer, so each tick runs on the UI thread and RefreshDownloads can
			// change the list directly.
			mTimer = new Timer();
			mTimer.Interval = 1000;
			mTimer.Tick += new EventHandler(ProcessTimerTick);
		}
		#endregion

		#region Methods
		/// <summary>Shows the window and keeps its list up to date.</summary>
		public void StartMonitoring()
		{
			Show();
			RefreshDownloads();
			mTimer.Start();
		}

		/// <summary>Lists the cube downloads of the block download manager.</summary>
		public void RefreshDownloads()
		{
			// Keys are cube IDs, cast to int below, and values are the progress shown with a
			// percent sign; Hashtable order is not fixed, so rows may move between refreshes.
			Hashtable lDownloads = SgClApplication.Application.BlockDownloadManager.GetModelsForType(SgDownloadModelType.Cube);
			mListView.BeginUpdate();
			mListView.Items.Clear();
			foreach (DictionaryEntry lEntry in lDownloads)
			{
				SgCubeModel lCube = (SgCubeModel)SgMainModel.MainModel.CubeModelManager.GetModelByID((int)lEntry.Key);
				// A cube no longer in the model falls back to its raw ID as the row text.
				ListViewItem lItem = new ListViewItem(lCube == null ? lEntry.Key.ToString() : lCube.Name);
				lItem.SubItems.Add(lEntry.Value + " %");
				mListView.Items.Add(lItem);
			}
			mListView.EndUpdate();
		}

		protected override void OnVisibleChanged(EventArgs aEvent)
		{
			base.OnVisibleChanged(aEvent);
			if (Visible)
			{
				RefreshDownloads();
				mTimer.Start();
			}
			else
				mTimer.Stop();
		}

		protected override void OnClosed(EventArgs aEvent)
		{
			// Stopped before disposal so no tick reaches the list once the form is closed.
			mTimer.Stop();
			mTimer.Dispose();
			base.OnClosed(aEvent);
		}

		private void ProcessTimerTick(object aSender, EventArgs aEvent)
		{
			RefreshDownloads();
		}
		#endregion
	}
}
