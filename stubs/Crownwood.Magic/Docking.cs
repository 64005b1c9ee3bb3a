// Stand-in for the Crownwood Magic library (not served by any registry): only the members Minevan calls.
// Each content lives in a WindowContent (a caption plus a TabControl of its contents); windows are stacked
// in a Zone docked on one side of the host with a Splitter (or in a tool window when floating).
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.Magic.Collections;
using Crownwood.Magic.Common;
using Crownwood.Magic.Docking;
using MagicTabControl = Crownwood.Magic.Controls.TabControl;
using MagicTabPage = Crownwood.Magic.Controls.TabPage;

namespace Crownwood.Magic.Collections
{
	/// <summary>Ordered list of contents without duplicates.</summary>
	public class ContentCollection : CollectionBase
	{
		public Content this[int aIndex] { get { return (Content)List[aIndex]; } }

		public Content Add(Content aContent)
		{
			if (!List.Contains(aContent))
				List.Add(aContent);
			return aContent;
		}

		public void Remove(Content aContent)
		{
			if (List.Contains(aContent))
				List.Remove(aContent);
		}

		public bool Contains(Content aContent)
		{
			return List.Contains(aContent);
		}

		protected override void OnValidate(object aValue)
		{
			if (!(aValue is Content))
				throw new ArgumentException("Content expected");
		}
	}

	/// <summary>The contents known to a DockingManager; removing one takes it out of its window.</summary>
	public class ManagerContentCollection : ContentCollection
	{
		private DockingManager mManager;

		internal ManagerContentCollection(DockingManager aManager)
		{
			mManager = aManager;
		}

		protected override void OnRemoveComplete(int aIndex, object aValue)
		{
			mManager.Detach((Content)aValue);
		}

		protected override void OnClear()
		{
			foreach (Content lContent in InnerList)
				mManager.Detach(lContent);
		}
	}
}

namespace Crownwood.Magic.Docking
{
	/// <summary>Where a content is placed.</summary>
	public enum State
	{
		DockLeft,
		DockRight,
		DockTop,
		DockBottom,
		Floating
	}

	/// <summary>Places contents (panes) around the host container and shows or hides them.</summary>
	public class DockingManager
	{
		/// <summary>Handler for TabControlCreated.</summary>
		public delegate void TabControlCreatedHandler(MagicTabControl aTabControl);

		/// <summary>Raised for each tab control the manager creates for a window.</summary>
		public event TabControlCreatedHandler TabControlCreated;

		#region Fields
		private ContainerControl mContainer;
		private VisualStyle mStyle;
		private ManagerContentCollection mContents;
		#endregion

		public DockingManager(ContainerControl aContainer, VisualStyle aStyle)
		{
			mContainer = aContainer;
			mStyle = aStyle;
			mContents = new ManagerContentCollection(this);
		}

		#region Properties
		public VisualStyle Style { get { return mStyle; } }
		public ManagerContentCollection Contents { get { return mContents; } }
		#endregion

		#region Placing contents
		/// <summary>Shows the content in a new window in a new zone on the given side (or floating).</summary>
		public WindowContent AddContentWithState(Content aContent, State aState)
		{
			mContents.Add(aContent);
			Detach(aContent);

			WindowContent lWindow = CreateWindowContent();
			Zone lZone = CreateZone(aState, aContent.DisplaySize);
			lZone.InsertWindow(lWindow, 0);
			aContent.VisibleState = true;
			lWindow.AddContent(aContent);
			return lWindow;
		}

		/// <summary>Moves the content into an existing window (as another tab).</summary>
		public WindowContent AddContentToWindowContent(Content aContent, WindowContent aWindow)
		{
			mContents.Add(aContent);
			if (aContent.ParentWindowContent != aWindow)
			{
				Detach(aContent);
				aContent.VisibleState = true;
				aWindow.AddContent(aContent);
			}
			return aWindow;
		}

		/// <summary>Shows the content in a new window inserted at aIndex in an existing zone.</summary>
		public Window AddContentToZone(Content aContent, Zone aZone, int aIndex)
		{
			mContents.Add(aContent);
			Detach(aContent);

			WindowContent lWindow = CreateWindowContent();
			aZone.InsertWindow(lWindow, aIndex);
			aContent.VisibleState = true;
			lWindow.AddContent(aContent);
			return lWindow;
		}

		/// <summary>Makes the content visible (placing it on the left if it never was).</summary>
		public bool ShowContent(Content aContent)
		{
			if (!mContents.Contains(aContent))
				return false;
			if (aContent.ParentWindowContent == null)
			{
				AddContentWithState(aContent, State.DockLeft);
				return true;
			}
			aContent.VisibleState = true;
			aContent.ParentWindowContent.RefreshContents();
			return true;
		}

		/// <summary>Hides the content; its window and zone hide when nothing in them is visible.</summary>
		public bool HideContent(Content aContent)
		{
			if (!mContents.Contains(aContent))
				return false;
			aContent.VisibleState = false;
			if (aContent.ParentWindowContent != null)
				aContent.ParentWindowContent.RefreshContents();
			return true;
		}
		#endregion

		#region Internals
		/// <summary>Takes the content out of its window, dropping the window and zone if they become empty.</summary>
		internal void Detach(Content aContent)
		{
			WindowContent lWindow = aContent.ParentWindowContent;
			if (lWindow == null)
				return;
			lWindow.RemoveContent(aContent);
			aContent.VisibleState = false;
			if (lWindow.Contents.Count == 0 && lWindow.ParentZone != null)
			{
				Zone lZone = lWindow.ParentZone;
				lZone.RemoveWindow(lWindow);
				lWindow.Dispose();
				if (lZone.WindowCount == 0)
					DestroyZone(lZone);
			}
		}

		private WindowContent CreateWindowContent()
		{
			WindowContent lWindow = new WindowContent(this);
			if (TabControlCreated != null)
				TabControlCreated(lWindow.TabControl);
			return lWindow;
		}

		private Zone CreateZone(State aState, Size aSize)
		{
			Zone lZone = new Zone(aState);
			if (aState == State.Floating)
			{
				Form lForm = new Form();
				lForm.FormBorderStyle = FormBorderStyle.SizableToolWindow;
				lForm.ShowInTaskbar = false;
				lForm.StartPosition = FormStartPosition.CenterParent;
				lForm.ClientSize = aSize;
				lForm.Owner = mContainer.FindForm();
				lForm.FormClosing += delegate(object aSender, FormClosingEventArgs aArgs)
				{
					if (aArgs.CloseReason != CloseReason.UserClosing)
						return;
					aArgs.Cancel = true;
					foreach (Content lContent in mContents)
						if (lContent.ParentWindowContent != null && lContent.ParentWindowContent.ParentZone == lZone)
							HideContent(lContent);
				};
				lZone.Dock = DockStyle.Fill;
				lForm.Controls.Add(lZone);
				lZone.FloatingForm = lForm;
				return lZone;
			}

			Splitter lSplitter = new Splitter();
			switch (aState)
			{
				case State.DockLeft: lZone.Dock = DockStyle.Left; lZone.Width = aSize.Width; break;
				case State.DockRight: lZone.Dock = DockStyle.Right; lZone.Width = aSize.Width; break;
				case State.DockTop: lZone.Dock = DockStyle.Top; lZone.Height = aSize.Height; break;
				default: lZone.Dock = DockStyle.Bottom; lZone.Height = aSize.Height; break;
			}
			lSplitter.Dock = lZone.Dock;
			lZone.Splitter = lSplitter;

			// WinForms docks the last child first: the zone just inside the controls already docked,
			// its splitter inside the zone, and the Fill controls last.
			mContainer.Controls.Add(lZone);
			mContainer.Controls.Add(lSplitter);
			mContainer.Controls.SetChildIndex(lSplitter, 0);
			mContainer.Controls.SetChildIndex(lZone, 1);
			ArrayList lFill = new ArrayList();
			foreach (Control lControl in mContainer.Controls)
				if (lControl.Dock == DockStyle.Fill) lFill.Add(lControl);
			for (int i = lFill.Count - 1; i >= 0; i--)
				((Control)lFill[i]).BringToFront();
			return lZone;
		}

		private void DestroyZone(Zone aZone)
		{
			if (aZone.FloatingForm != null)
			{
				aZone.FloatingForm.Dispose();
				return;
			}
			mContainer.Controls.Remove(aZone);
			mContainer.Controls.Remove(aZone.Splitter);
			aZone.Splitter.Dispose();
			aZone.Dispose();
		}
		#endregion
	}

	/// <summary>A dockable pane: a control with a title, shown by a DockingManager.</summary>
	public class Content
	{
		#region Fields
		private DockingManager mManager;
		private Control mControl;
		private string mTitle;
		private string mFullTitle;
		private Icon mIcon;
		private Size mDisplaySize;
		private bool mVisible;
		private WindowContent mParentWindowContent;
		private MagicTabPage mPage;
		#endregion

		public Content(DockingManager aManager)
		{
			mManager = aManager;
			mTitle = "";
			mDisplaySize = new Size(150, 150);
			mPage = new MagicTabPage();
			mPage.Tag = this;
		}

		#region Properties
		public Control Control
		{
			get { return mControl; }
			set { mControl = value; mPage.Control = value; }
		}

		/// <summary>Short title (tab text).</summary>
		public string Title
		{
			get { return mTitle; }
			set { mTitle = value ?? ""; mPage.Title = mTitle; RefreshCaption(); }
		}

		/// <summary>Long title (caption text); the Title when not set.</summary>
		public string FullTitle
		{
			get { return mFullTitle ?? mTitle; }
			set { mFullTitle = value; RefreshCaption(); }
		}

		public Icon Icon
		{
			get { return mIcon; }
			set { mIcon = value; mPage.Icon = value; }
		}

		/// <summary>Size used when the content gets a new zone.</summary>
		public Size DisplaySize { get { return mDisplaySize; } set { mDisplaySize = value; } }

		/// <summary>Whether the content is shown.</summary>
		public bool Visible { get { return mVisible; } }
		public WindowContent ParentWindowContent { get { return mParentWindowContent; } }
		internal bool VisibleState { get { return mVisible; } set { mVisible = value; } }
		internal WindowContent ParentWindow { set { mParentWindowContent = value; } }
		internal MagicTabPage Page { get { return mPage; } }
		#endregion

		/// <summary>Shows the content and makes it the selected one of its window.</summary>
		public void BringToFront()
		{
			if (!mVisible)
				mManager.ShowContent(this);
			if (mParentWindowContent != null)
				mParentWindowContent.SelectContent(this);
		}

		private void RefreshCaption()
		{
			if (mParentWindowContent != null)
				mParentWindowContent.RefreshCaption();
		}
	}

	/// <summary>A window placed in a zone.</summary>
	public class Window : ContainerControl
	{
		private Zone mParentZone;

		public Zone ParentZone { get { return mParentZone; } }

		internal void SetParentZone(Zone aZone)
		{
			mParentZone = aZone;
		}
	}

	/// <summary>Window showing one or more contents: a caption with a hide button over a tab control.</summary>
	public class WindowContent : Window
	{
		#region Fields
		private DockingManager mManager;
		private ContentCollection mContents;
		private MagicTabControl mTabControl;
		private Label mCaption;
		private Button mHideButton;
		private bool mHasVisibleContent;
		#endregion

		internal WindowContent(DockingManager aManager)
		{
			mManager = aManager;
			mContents = new ContentCollection();

			mTabControl = new MagicTabControl();
			mTabControl.Appearance = MagicTabControl.VisualAppearance.MultiForm;
			mTabControl.Style = aManager.Style;
			mTabControl.PositionTop = false;
			mTabControl.HideSingleTab = true;
			mTabControl.Dock = DockStyle.Fill;
			mTabControl.SelectionChanged += delegate(object aSender, EventArgs aArgs) { RefreshCaption(); };

			Panel lCaptionPanel = new Panel();
			lCaptionPanel.Dock = DockStyle.Top;
			lCaptionPanel.Height = 20;
			// The caption looks the same for both VisualStyle values. In the Magic library, the
			// IDE and Plain captions are drawn differently.
			lCaptionPanel.BackColor = SystemColors.InactiveCaption;

			mCaption = new Label();
			mCaption.Dock = DockStyle.Fill;
			mCaption.TextAlign = ContentAlignment.MiddleLeft;
			mCaption.ForeColor = SystemColors.InactiveCaptionText;

			// Hiding is the only caption button here. The Magic library's caption also has an
			// auto-hide pin.
			mHideButton = new Button();
			mHideButton.Dock = DockStyle.Right;
			mHideButton.Width = 20;
			mHideButton.FlatStyle = FlatStyle.Flat;
			mHideButton.FlatAppearance.BorderSize = 0;
			mHideButton.Text = "x";
			mHideButton.TabStop = false;
			mHideButton.Click += delegate(object aSender, EventArgs aArgs)
			{
				if (mTabControl.SelectedTab != null)
					mManager.HideContent((Content)mTabControl.SelectedTab.Tag);
			};

			lCaptionPanel.Controls.Add(mCaption);
			lCaptionPanel.Controls.Add(mHideButton);
			mCaption.BringToFront();
			Controls.Add(lCaptionPanel);
			Controls.Add(mTabControl);
			mTabControl.BringToFront();
		}

		#region Properties
		/// <summary>Contents placed in this window (shown or hidden).</summary>
		public ContentCollection Contents { get { return mContents; } }

		/// <summary>The tab control holding one page per shown content.</summary>
		public MagicTabControl TabControl { get { return mTabControl; } }
		internal bool HasVisibleContent { get { return mHasVisibleContent; } }
		#endregion

		#region Contents
		internal void AddContent(Content aContent)
		{
			mContents.Add(aContent);
			aContent.ParentWindow = this;
			RefreshContents();
			SelectContent(aContent);
		}

		internal void RemoveContent(Content aContent)
		{
			mContents.Remove(aContent);
			aContent.ParentWindow = null;
			RefreshContents();
		}

		internal void SelectContent(Content aContent)
		{
			if (mTabControl.TabPages.Contains(aContent.Page))
				mTabControl.SelectedTab = aContent.Page;
		}

		/// <summary>Makes the tab pages match the shown contents, then updates caption and visibility.</summary>
		internal void RefreshContents()
		{
			for (int i = mTabControl.TabPages.Count - 1; i >= 0; i--)
			{
				MagicTabPage lPage = mTabControl.TabPages[i];
				Content lContent = (Content)lPage.Tag;
				if (!mContents.Contains(lContent) || !lContent.Visible)
					mTabControl.TabPages.Remove(lPage);
			}
			foreach (Content lContent in mContents)
				if (lContent.Visible && !mTabControl.TabPages.Contains(lContent.Page))
					mTabControl.TabPages.Add(lContent.Page);

			mHasVisibleContent = mTabControl.TabPages.Count > 0;
			Visible = mHasVisibleContent;
			RefreshCaption();
			if (ParentZone != null)
				ParentZone.RefreshWindows();
		}

		internal void RefreshCaption()
		{
			MagicTabPage lPage = mTabControl.SelectedTab;
			mCaption.Text = lPage == null ? "" : ((Content)lPage.Tag).FullTitle;
		}
		#endregion
	}

	/// <summary>Area on one side of the host (or in a floating tool window) holding windows side by side.</summary>
	public class Zone : ContainerControl
	{
		#region Fields
		private State mState;
		private ArrayList mWindows;
		private Splitter mSplitter;
		private Form mFloatingForm;
		#endregion

		internal Zone(State aState)
		{
			mState = aState;
			mWindows = new ArrayList();
		}

		#region Properties
		internal int WindowCount { get { return mWindows.Count; } }
		internal Splitter Splitter { get { return mSplitter; } set { mSplitter = value; } }
		internal Form FloatingForm { get { return mFloatingForm; } set { mFloatingForm = value; } }
		#endregion

		#region Windows
		internal void InsertWindow(Window aWindow, int aIndex)
		{
			aIndex = Math.Max(0, Math.Min(aIndex, mWindows.Count));
			mWindows.Insert(aIndex, aWindow);
			aWindow.SetParentZone(this);
			Controls.Add(aWindow);
			RefreshWindows();
		}

		internal void RemoveWindow(Window aWindow)
		{
			mWindows.Remove(aWindow);
			aWindow.SetParentZone(null);
			Controls.Remove(aWindow);
			RefreshWindows();
		}

		/// <summary>Shows the zone (and its splitter or tool window) while one of its windows has a shown content.</summary>
		internal void RefreshWindows()
		{
			bool lAny = false;
			foreach (Window lWindow in mWindows)
				if (!(lWindow is WindowContent) || ((WindowContent)lWindow).HasVisibleContent) lAny = true;

			Visible = lAny;
			if (mSplitter != null)
				mSplitter.Visible = lAny;
			if (mFloatingForm != null)
			{
				if (lAny && !mFloatingForm.Visible) mFloatingForm.Show();
				else if (!lAny && mFloatingForm.Visible) mFloatingForm.Hide();
			}
			PerformLayout();
		}

		/// <summary>Stacks the shown windows: one above the other on the left/right, side by side on top/bottom.</summary>
		protected override void OnLayout(LayoutEventArgs aEvent)
		{
			base.OnLayout(aEvent);
			ArrayList lShown = new ArrayList();
			foreach (Window lWindow in mWindows)
				if (!(lWindow is WindowContent) || ((WindowContent)lWindow).HasVisibleContent) lShown.Add(lWindow);
			if (lShown.Count == 0)
				return;

			Rectangle lArea = DisplayRectangle;
			bool lVertical = mState != State.DockTop && mState != State.DockBottom;
			int lTotal = lVertical ? lArea.Height : lArea.Width;
			for (int i = 0; i < lShown.Count; i++)
			{
				// Each shown window gets an equal share. For example, a height of 100 with three
				// windows gives 33, 33 and 34. The Magic library instead keeps a proportion per
				// window, which the user changes with resize bars between the windows.
				int lStart = lTotal * i / lShown.Count;
				int lEnd = lTotal * (i + 1) / lShown.Count;
				((Window)lShown[i]).Bounds = lVertical
					? new Rectangle(lArea.X, lArea.Y + lStart, lArea.Width, lEnd - lStart)
					: new Rectangle(lArea.X + lStart, lArea.Y, lEnd - lStart, lArea.Height);
			}
		}
		#endregion
	}
}
