// Stand-in for the Crownwood Magic library (not served by any registry): only the members Minevan calls.
// A drawn header strip (titles, icons, close button, scroll arrows) over the selected page, which fills the rest.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.Magic.Collections;
using Crownwood.Magic.Common;

namespace Crownwood.Magic.Collections
{
	using TabControl = Crownwood.Magic.Controls.TabControl;
	using TabPage = Crownwood.Magic.Controls.TabPage;

	/// <summary>Pages of a TabControl; inserting or removing a page updates the control.</summary>
	public class TabPageCollection : CollectionBase
	{
		private TabControl mOwner;

		internal TabPageCollection(TabControl aOwner)
		{
			mOwner = aOwner;
		}

		public TabPage this[int aIndex] { get { return (TabPage)List[aIndex]; } }

		public TabPage Add(TabPage aPage)
		{
			List.Add(aPage);
			return aPage;
		}

		public void Remove(TabPage aPage)
		{
			if (List.Contains(aPage))
				List.Remove(aPage);
		}

		public bool Contains(TabPage aPage)
		{
			return List.Contains(aPage);
		}

		public int IndexOf(TabPage aPage)
		{
			return List.IndexOf(aPage);
		}

		/// <summary>Removes the pages one by one (last first), so the control sees every removal.</summary>
		public new void Clear()
		{
			while (Count > 0)
				List.RemoveAt(Count - 1);
		}

		#region CollectionBase hooks
		protected override void OnValidate(object aValue)
		{
			if (!(aValue is TabPage))
				throw new ArgumentException("TabPage expected");
		}

		protected override void OnInsert(int aIndex, object aValue)
		{
			if (List.Contains(aValue))
				throw new ArgumentException("The page is already in the collection");
		}

		protected override void OnInsertComplete(int aIndex, object aValue)
		{
			mOwner.PageInserted(aIndex, (TabPage)aValue);
		}

		protected override void OnRemoveComplete(int aIndex, object aValue)
		{
			mOwner.PageRemoved(aIndex, (TabPage)aValue);
		}
		#endregion
	}
}

namespace Crownwood.Magic.Controls
{
	/// <summary>A page of a TabControl: a Panel with a title and an icon.</summary>
	public class TabPage : Panel
	{
		#region Fields
		private string mTitle;
		private Icon mIcon;
		private Control mControl;
		private TabControl mOwner;
		#endregion

		public TabPage()
		{
			mTitle = "";
		}

		#region Properties
		/// <summary>Text shown in the tab header.</summary>
		public string Title
		{
			get { return mTitle; }
			set { mTitle = value ?? ""; if (mOwner != null) mOwner.RefreshHeader(); }
		}

		/// <summary>Icon shown left of the title.</summary>
		public Icon Icon
		{
			get { return mIcon; }
			set { mIcon = value; if (mOwner != null) mOwner.RefreshHeader(); }
		}

		/// <summary>Control shown filling the page.</summary>
		public Control Control
		{
			get { return mControl; }
			set
			{
				if (mControl != null && Controls.Contains(mControl))
					Controls.Remove(mControl);
				mControl = value;
				if (mControl != null)
				{
					mControl.Dock = DockStyle.Fill;
					Controls.Add(mControl);
				}
			}
		}

		/// <summary>Whether this is the selected page of its TabControl; setting true selects it.</summary>
		public bool Selected
		{
			get { return mOwner != null && mOwner.SelectedTab == this; }
			set
			{
				if (value && mOwner != null)
					mOwner.SelectedTab = this;
			}
		}

		internal TabControl Owner { get { return mOwner; } set { mOwner = value; } }
		#endregion
	}

	/// <summary>Tab control with a header strip of page titles and the selected page below (or above) it.</summary>
	public class TabControl : Control
	{
		/// <summary>Look of the control; MultiDocument shows the close button and the arrows.</summary>
		public enum VisualAppearance
		{
			MultiDocument = 0,
			MultiForm = 1,
			MultiBox = 2
		}

		#region Fields
		private const int cButtonWidth = 16;

		private TabPageCollection mTabPages;
		private TabPage mSelectedTab;
		private VisualAppearance mAppearance;
		private VisualStyle mStyle;
		private BorderStyle mBorderStyle;
		private bool mPositionTop;
		private bool mShowArrows;
		private bool mShowClose;
		private bool mBoldSelectedPage;
		private bool mMultiline;
		private bool mMultilineFullWidth;
		private bool mHideSingleTab;
		private bool mEnsureSelectedVisible;
		private int mFirstVisible;
		private int mRowHeight;
		private Rectangle mHeaderRect;
		private Rectangle mCloseRect;
		private Rectangle mLeftRect;
		private Rectangle mRightRect;
		private Rectangle[] mTabRects;
		#endregion

		/// <summary>Raised when the close button is pressed.</summary>
		public event EventHandler ClosePressed;
		/// <summary>Raised when the selected page changes.</summary>
		public event EventHandler SelectionChanged;

		public TabControl()
		{
			mTabPages = new TabPageCollection(this);
			mAppearance = VisualAppearance.MultiDocument;
			mStyle = VisualStyle.IDE;
			mBorderStyle = BorderStyle.None;
			mShowArrows = true;
			mShowClose = true;
			mTabRects = new Rectangle[0];

			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		#region Properties
		public TabPageCollection TabPages { get { return mTabPages; } }

		/// <summary>The page shown; null when there is none.</summary>
		public TabPage SelectedTab
		{
			get { return mSelectedTab; }
			set
			{
				if (value == mSelectedTab || (value != null && !mTabPages.Contains(value)))
					return;

				TabPage lOld = mSelectedTab;
				mSelectedTab = value;
				if (lOld != null && !lOld.IsDisposed)
					lOld.Visible = false;
				if (mSelectedTab != null)
				{
					mEnsureSelectedVisible = true;
					mSelectedTab.Visible = true;
				}
				RefreshHeader();
				OnSelectionChanged(EventArgs.Empty);
			}
		}

		public int SelectedIndex
		{
			get { return mSelectedTab == null ? -1 : mTabPages.IndexOf(mSelectedTab); }
			set { SelectedTab = (value >= 0 && value < mTabPages.Count) ? mTabPages[value] : null; }
		}

		public VisualAppearance Appearance { get { return mAppearance; } set { mAppearance = value; RefreshHeader(); } }
		/// <summary>
		/// The style is stored and triggers a fresh layout, but neither layout nor painting reads
		/// it, so every VisualStyle draws alike in this stub, unlike Crownwood Magic, which draws
		/// IDE and Plain differently.
		/// </summary>
		public VisualStyle Style { get { return mStyle; } set { mStyle = value; RefreshHeader(); } }
		public BorderStyle BorderStyle { get { return mBorderStyle; } set { mBorderStyle = value; RefreshHeader(); } }

		/// <summary>Header strip at the top (true) or at the bottom (false).</summary>
		public bool PositionTop { get { return mPositionTop; } set { mPositionTop = value; RefreshHeader(); } }
		public bool ShowArrows { get { return mShowArrows; } set { mShowArrows = value; RefreshHeader(); } }
		public bool ShowClose { get { return mShowClose; } set { mShowClose = value; RefreshHeader(); } }
		public bool BoldSelectedPage { get { return mBoldSelectedPage; } set { mBoldSelectedPage = value; RefreshHeader(); } }

		/// <summary>Wrap the tabs over several rows instead of scrolling them.</summary>
		public bool Multiline { get { return mMultiline; } set { mMultiline = value; RefreshHeader(); } }

		/// <summary>In multiline mode, stretch each row over the full width.</summary>
		public bool MultilineFullWidth { get { return mMultilineFullWidth; } set { mMultilineFullWidth = value; RefreshHeader(); } }

		/// <summary>Hides the header while there is at most one page (docking windows).</summary>
		internal bool HideSingleTab { get { return mHideSingleTab; } set { mHideSingleTab = value; RefreshHeader(); } }
		private bool ButtonsShown { get { return mAppearance == VisualAppearance.MultiDocument; } }
		#endregion

		#region Page insertion and removal
		internal void PageInserted(int aIndex, TabPage aPage)
		{
			aPage.Owner = this;
			aPage.Dock = DockStyle.None;
			aPage.Visible = false;
			Controls.Add(aPage);
			if (mSelectedTab == null)
				SelectedTab = aPage;
			else
				RefreshHeader();
			OnInsertedPage(aIndex, aPage);
		}

		internal void PageRemoved(int aIndex, TabPage aPage)
		{
			aPage.Owner = null;
			if (!aPage.IsDisposed)
			{
				Controls.Remove(aPage);
				aPage.Visible = true;
			}
			if (mFirstVisible >= mTabPages.Count)
				mFirstVisible = Math.Max(0, mTabPages.Count - 1);

			if (aPage == mSelectedTab)
			{
				mSelectedTab = null;
				if (mTabPages.Count > 0)
					SelectedTab = mTabPages[Math.Min(aIndex, mTabPages.Count - 1)];
				else
					OnSelectionChanged(EventArgs.Empty);
			}
			RefreshHeader();
			OnRemovedPage(aIndex, aPage);
		}

		/// <summary>Called after a page has been added to TabPages.</summary>
		protected virtual void OnInsertedPage(int aIndex, object aValue)
		{
		}

		/// <summary>Called after a page has been removed from TabPages.</summary>
		protected virtual void OnRemovedPage(int aIndex, object aValue)
		{
		}
		#endregion

		#region Events
		public virtual void OnClosePressed(EventArgs aEvent)
		{
			if (ClosePressed != null)
				ClosePressed(this, aEvent);
		}

		public virtual void OnSelectionChanged(EventArgs aEvent)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, aEvent);
		}
		#endregion

		#region Layout
		internal void RefreshHeader()
		{
			PerformLayout();
			Invalidate();
		}

		private Font TabFont(TabPage aPage)
		{
			return (mBoldSelectedPage && aPage == mSelectedTab) ? new Font(Font, FontStyle.Bold) : Font;
		}

		private Rectangle InnerRect
		{
			get
			{
				Rectangle lRect = ClientRectangle;
				int lBorder = mBorderStyle == BorderStyle.None ? 0 : (mBorderStyle == BorderStyle.FixedSingle ? 1 : 2);
				lRect.Inflate(-lBorder, -lBorder);
				return lRect;
			}
		}

		/// <summary>Computes the header, button and tab rectangles, then places the selected page.</summary>
		protected override void OnLayout(LayoutEventArgs aEvent)
		{
			base.OnLayout(aEvent);
			Rectangle lInner = InnerRect;
			int lCount = mTabPages.Count;
			mTabRects = new Rectangle[lCount];
			mCloseRect = mLeftRect = mRightRect = Rectangle.Empty;
			mRowHeight = Math.Max(Font.Height, 16) + 6;

			bool lHeader = !(mHideSingleTab && lCount <= 1);
			int[] lWidths = new int[lCount];
			for (int i = 0; i < lCount; i++)
			{
				TabPage lPage = mTabPages[i];
				Font lFont = TabFont(lPage);
				lWidths[i] = TextRenderer.MeasureText(lPage.Title, lFont).Width + 12 + (lPage.Icon != null ? 18 : 0);
				if (lFont != Font) lFont.Dispose();
			}

			int lRows = 1;
			if (lHeader)
			{
				int lRight = lInner.Right;
				if (ButtonsShown && mShowClose)
				{
					lRight -= cButtonWidth + 2;
					mCloseRect = new Rectangle(lRight, 0, cButtonWidth, mRowHeight);
				}
				bool lArrows = ButtonsShown && mShowArrows && !mMultiline;
				if (lArrows)
				{
					lRight -= 2 * cButtonWidth;
					mLeftRect = new Rectangle(lRight, 0, cButtonWidth, mRowHeight);
					mRightRect = new Rectangle(lRight + cButtonWidth, 0, cButtonWidth, mRowHeight);
				}

				int lX = lInner.Left + 2;
				int lSelected = SelectedIndex;
				if (mEnsureSelectedVisible && !mMultiline && lSelected >= 0)
				{
					// scroll so that the newly selected tab fits
					if (lSelected < mFirstVisible) mFirstVisible = lSelected;
					int lSpan = 0;
					for (int i = mFirstVisible; i <= lSelected; i++) lSpan += lWidths[i];
					while (mFirstVisible < lSelected && lX + lSpan > lRight)
						lSpan -= lWidths[mFirstVisible++];
				}
				mEnsureSelectedVisible = false;
				int lRow = 0;
				int lRowStart = 0;
				for (int i = 0; i < lCount; i++)
				{
					if (!mMultiline && i < mFirstVisible)
						continue;
					if (mMultiline && lX + lWidths[i] > lRight && i > lRowStart)
					{
						StretchRow(lRowStart, i, lRight);
						lRow++;
						lRowStart = i;
						lX = lInner.Left + 2;
					}
					mTabRects[i] = new Rectangle(lX, lRow * mRowHeight, lWidths[i], mRowHeight);
					lX += lWidths[i];
				}
				if (mMultiline && mMultilineFullWidth && lRow > 0)
					StretchRow(lRowStart, lCount, lRight);
				lRows = lRow + 1;
			}

			int lHeight = lHeader ? lRows * mRowHeight : 0;
			int lTop = mPositionTop ? lInner.Top : lInner.Bottom - lHeight;
			mHeaderRect = new Rectangle(lInner.Left, lTop, lInner.Width, lHeight);
			OffsetRects(lTop);

			Rectangle lPageRect = new Rectangle(lInner.Left, mPositionTop ? lInner.Top + lHeight : lInner.Top,
				lInner.Width, Math.Max(0, lInner.Height - lHeight));
			if (mSelectedTab != null && !mSelectedTab.IsDisposed)
				mSelectedTab.Bounds = lPageRect;
		}

		private void StretchRow(int aFrom, int aTo, int aRight)
		{
			if (!mMultilineFullWidth || aTo <= aFrom)
				return;
			int lExtra = (aRight - mTabRects[aTo - 1].Right) / (aTo - aFrom);
			for (int i = aFrom; i < aTo; i++)
			{
				int lShift = (i - aFrom) * lExtra;
				mTabRects[i] = new Rectangle(mTabRects[i].X + lShift, mTabRects[i].Y, mTabRects[i].Width + lExtra, mTabRects[i].Height);
			}
		}

		private void OffsetRects(int aTop)
		{
			for (int i = 0; i < mTabRects.Length; i++)
				if (!mTabRects[i].IsEmpty) mTabRects[i].Offset(0, aTop);
			if (!mCloseRect.IsEmpty) mCloseRect.Offset(0, aTop);
			if (!mLeftRect.IsEmpty) mLeftRect.Offset(0, aTop);
			if (!mRightRect.IsEmpty) mRightRect.Offset(0, aTop);
		}

		/// <summary>Whether tabs after the first shown one run past the strip (right arrow enabled).</summary>
		private bool LastTabCut
		{
			get
			{
				int lLimit = mLeftRect.IsEmpty ? mHeaderRect.Right : mLeftRect.Left;
				for (int i = mFirstVisible; i < mTabRects.Length; i++)
					if (mTabRects[i].Right > lLimit) return true;
				return false;
			}
		}
		#endregion

		#region Painting and mouse
		protected override void OnPaint(PaintEventArgs aEvent)
		{
			Graphics lGraphics = aEvent.Graphics;
			lGraphics.Clear(BackColor);

			if (mHeaderRect.Height > 0)
			{
				Color lBack = BackColor;
				using (Brush lStrip = new SolidBrush(Color.FromArgb(lBack.R * 7 / 8, lBack.G * 7 / 8, lBack.B * 7 / 8)))
					lGraphics.FillRectangle(lStrip, mHeaderRect);

				Region lOldClip = lGraphics.Clip;
				int lLimit = mLeftRect.IsEmpty ? (mCloseRect.IsEmpty ? mHeaderRect.Right : mCloseRect.Left) : mLeftRect.Left;
				lGraphics.SetClip(Rectangle.FromLTRB(mHeaderRect.Left, mHeaderRect.Top, lLimit, mHeaderRect.Bottom));
				for (int i = 0; i < mTabRects.Length; i++)
					if (!mTabRects[i].IsEmpty) DrawTab(lGraphics, mTabPages[i], mTabRects[i]);
				lGraphics.Clip = lOldClip;

				if (!mLeftRect.IsEmpty)
				{
					DrawArrow(lGraphics, mLeftRect, true, mFirstVisible > 0);
					DrawArrow(lGraphics, mRightRect, false, LastTabCut);
				}
				if (!mCloseRect.IsEmpty)
				{
					Rectangle lCross = new Rectangle(mCloseRect.X + 4, mCloseRect.Y + (mCloseRect.Height - 8) / 2, 8, 8);
					Color lColor = mSelectedTab != null ? ForeColor : SystemColors.GrayText;
					using (Pen lPen = new Pen(lColor, 2))
					{
						lGraphics.DrawLine(lPen, lCross.Left, lCross.Top, lCross.Right, lCross.Bottom);
						lGraphics.DrawLine(lPen, lCross.Left, lCross.Bottom, lCross.Right, lCross.Top);
					}
				}
			}

			if (mBorderStyle == BorderStyle.FixedSingle)
				ControlPaint.DrawBorder(lGraphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
			else if (mBorderStyle == BorderStyle.Fixed3D)
				ControlPaint.DrawBorder3D(lGraphics, ClientRectangle, Border3DStyle.Sunken);
		}

		private void DrawTab(Graphics aGraphics, TabPage aPage, Rectangle aRect)
		{
			bool lSelected = aPage == mSelectedTab;
			Rectangle lBox = new Rectangle(aRect.X, aRect.Y + (mPositionTop ? 2 : 0), aRect.Width - 1, aRect.Height - 3);
			if (lSelected)
			{
				using (Brush lBrush = new SolidBrush(aPage.BackColor))
					aGraphics.FillRectangle(lBrush, lBox);
				aGraphics.DrawRectangle(SystemPens.ControlDark, lBox);
			}
			else
				aGraphics.DrawLine(SystemPens.ControlDark, lBox.Right, lBox.Top + 3, lBox.Right, lBox.Bottom - 3);

			int lX = lBox.X + 6;
			if (aPage.Icon != null)
			{
				aGraphics.DrawIcon(aPage.Icon, new Rectangle(lX, lBox.Y + (lBox.Height - 16) / 2, 16, 16));
				lX += 18;
			}
			Font lFont = TabFont(aPage);
			Rectangle lText = Rectangle.FromLTRB(lX, lBox.Top, lBox.Right, lBox.Bottom);
			TextRenderer.DrawText(aGraphics, aPage.Title, lFont, lText, ForeColor,
				TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
			if (lFont != Font) lFont.Dispose();
		}

		private void DrawArrow(Graphics aGraphics, Rectangle aRect, bool aLeft, bool aEnabled)
		{
			int lMidY = aRect.Y + aRect.Height / 2;
			int lMidX = aRect.X + aRect.Width / 2;
			Point[] lPoints = aLeft
				? new Point[] { new Point(lMidX - 3, lMidY), new Point(lMidX + 2, lMidY - 5), new Point(lMidX + 2, lMidY + 5) }
				: new Point[] { new Point(lMidX + 3, lMidY), new Point(lMidX - 2, lMidY - 5), new Point(lMidX - 2, lMidY + 5) };
			using (Brush lBrush = new SolidBrush(aEnabled ? ForeColor : SystemColors.GrayText))
				aGraphics.FillPolygon(lBrush, lPoints);
		}

		protected override void OnMouseDown(MouseEventArgs aEvent)
		{
			base.OnMouseDown(aEvent);
			if (aEvent.Button != MouseButtons.Left)
				return;

			if (mCloseRect.Contains(aEvent.Location))
			{
				if (mSelectedTab != null) OnClosePressed(EventArgs.Empty);
				return;
			}
			if (mLeftRect.Contains(aEvent.Location))
			{
				if (mFirstVisible > 0) { mFirstVisible--; RefreshHeader(); }
				return;
			}
			if (mRightRect.Contains(aEvent.Location))
			{
				if (LastTabCut) { mFirstVisible++; RefreshHeader(); }
				return;
			}
			for (int i = 0; i < mTabRects.Length; i++)
			{
				if (mTabRects[i].Contains(aEvent.Location))
				{
					SelectedTab = mTabPages[i];
					return;
				}
			}
		}
		#endregion
	}
}
