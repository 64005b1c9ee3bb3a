using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Minevan.Core.UI
{
	/// <summary>
	/// Raised before the selected page of a wizard changes; setting Cancel keeps the current page.
	/// </summary>
	public delegate void DxWizardControlCancelEventHandler(object aSource, DxWizardControlCancelEventArgs aEvent);

	/// <summary>
	/// The page a wizard is about to select.
	/// </summary>
	public class DxWizardControlCancelEventArgs : CancelEventArgs
	{
		protected int mSelectedPageIndex;

		public DxWizardControlCancelEventArgs(int aSelectedPageIndex)
		{
			mSelectedPageIndex = aSelectedPageIndex;
		}

		/// <summary>
		/// Index of the page that would be selected.
		/// </summary>
		public int SelectedPageIndex
		{
			get { return mSelectedPageIndex; }
		}
	}

	/// <summary>
	/// A panel that shows one of its wizard pages at a time.
	/// </summary>
	public class DxWizardControl : DxPanel
	{
		#region Members

		protected ArrayList mPages;
		protected int mSelectedPageIndex;

		#endregion

		public event EventHandler SelectedPageChanged;
		public event DxWizardControlCancelEventHandler SelectedPageChanging;

		public DxWizardControl(DxForm aContainerForm) : base(aContainerForm)
		{
			mPages = new ArrayList();
			// -1 means no page is selected, and SelectedPage then returns null.
			mSelectedPageIndex = -1;
			Dock = DockStyle.Fill;
		}

		#region Properties

		public IList Pages
		{
			get { return mPages; }
		}

		public DxWizardPage SelectedPage
		{
			get { return mSelectedPageIndex < 0 ? null : (DxWizardPage)mPages[mSelectedPageIndex]; }
		}

		/// <summary>
		/// Index of the page shown; setting it asks SelectedPageChanging first.
		/// </summary>
		public int SelectedPageIndex
		{
			get { return mSelectedPageIndex; }
			set
			{
				// Out-of-range or unchanged indexes are ignored, and SelectedPageChanging is not
				// raised for them.
				if (value < 0 || value >= mPages.Count || value == mSelectedPageIndex)
					return;
				DxWizardControlCancelEventArgs lEvent = new DxWizardControlCancelEventArgs(value);
				if (SelectedPageChanging != null)
					SelectedPageChanging(this, lEvent);
				// A handler that sets Cancel keeps the current page shown, and no
				// SelectedPageChanged follows.
				if (lEvent.Cancel)
					return;
				ShowPage(value);
			}
		}

		#endregion

		#region Methods

		public void AddPage(DxWizardPage aPage)
		{
			aPage.Dock = DockStyle.Fill;
			// Pages start hidden; ShowPage makes only the selected one visible.
			aPage.Visible = false;
			mPages.Add(aPage);
			Controls.Add(aPage);
			aPage.BringToFront();
			// The first page added is shown directly, without raising SelectedPageChanging.
			if (mSelectedPageIndex < 0)
				ShowPage(0);
		}

		public void RemovePage(DxWizardPage aPage)
		{
			int lIndex = mPages.IndexOf(aPage);
			if (lIndex < 0)
				return;
			mPages.RemoveAt(lIndex);
			Controls.Remove(aPage);
			// Keeps the index on the same page when an earlier page is removed: removing index 1
			// while 3 is shown gives 2.
			if (lIndex < mSelectedPageIndex)
				mSelectedPageIndex--;
			else if (lIndex == mSelectedPageIndex)
			{
				// Reset before ShowPage, which otherwise would hide the page now at the stale
				// index, or index past the end. The next page takes the removed slot, or the new
				// last page if the removed one was last. With no pages left the index stays -1.
				mSelectedPageIndex = -1;
				if (mPages.Count > 0)
					ShowPage(Math.Min(lIndex, mPages.Count - 1));
			}
		}

		/// <summary>
		/// Does not check aIndex or raise SelectedPageChanging; callers keep it in range.
		/// </summary>
		protected void ShowPage(int aIndex)
		{
			if (SelectedPage != null)
				SelectedPage.Visible = false;
			mSelectedPageIndex = aIndex;
			SelectedPage.Visible = true;
			OnSelectedPageChanged(EventArgs.Empty);
		}

		protected virtual void OnSelectedPageChanged(EventArgs aEvent)
		{
			if (SelectedPageChanged != null)
				SelectedPageChanged(this, aEvent);
		}

		#endregion
	}
}
