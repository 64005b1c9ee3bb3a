/*
 * Shows one image per grid row and never edits it: the editing hooks do nothing, sizes follow the
 * row's image, and painting centres that image in the cell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Minevan.Core.UI
{
	/// <summary>
	/// A read-only DxDataGrid column that paints the Image of each row.
	/// </summary>
	public class DxImageColumn : DataGridColumnStyle
	{
		public DxImageColumn()
		{
			ReadOnly = true;
		}

		protected override void Abort(int aRowNum)
		{}

		/// <summary>
		/// Reports success without writing anything back, because the column never edits its value.
		/// </summary>
		protected override bool Commit(CurrencyManager aDataSource, int aRowNum)
		{
			return true;
		}

		protected override void Edit(CurrencyManager aSource, int aRowNum, Rectangle aBounds, bool aReadOnly, string aInstantText, bool aCellIsVisible)
		{}

		protected override Size GetPreferredSize(Graphics aGraphics, object aValue)
		{
			Image lImage = aValue as Image;
			// Any value that is not an Image, null included, gets 16×16, which matches
			// GetMinimumHeight.
			return lImage == null ? new Size(16, 16) : lImage.Size;
		}

		protected override int GetMinimumHeight()
		{
			return 16;
		}

		protected override int GetPreferredHeight(Graphics aGraphics, object aValue)
		{
			return GetPreferredSize(aGraphics, aValue).Height;
		}

		protected override void Paint(Graphics aGraphics, Rectangle aBounds, CurrencyManager aSource, int aRowNum)
		{
			Paint(aGraphics, aBounds, aSource, aRowNum, false);
		}

		/// <summary>
		/// The shorter Paint overloads end here with a white background and a black foreground.
		/// </summary>
		protected override void Paint(Graphics aGraphics, Rectangle aBounds, CurrencyManager aSource, int aRowNum, bool aAlignToRight)
		{
			Paint(aGraphics, aBounds, aSource, aRowNum, Brushes.White, Brushes.Black, aAlignToRight);
		}

		protected override void Paint(Graphics aGraphics, Rectangle aBounds, CurrencyManager aSource, int aRowNum, Brush aBackBrush, Brush aForeBrush, bool aAlignToRight)
		{
			aGraphics.FillRectangle(aBackBrush, aBounds);
			Image lImage = GetColumnValueAtRow(aSource, aRowNum) as Image;
			if (lImage == null)
				return;
			// Centres the image, but the offset never goes below 0 and the drawn size is capped at
			// the cell's size. Example: a 40-wide cell and a 16-wide image give left + 12.
			int lLeft = aBounds.Left + Math.Max(0, (aBounds.Width - lImage.Width) / 2);
			int lTop = aBounds.Top + Math.Max(0, (aBounds.Height - lImage.Height) / 2);
			aGraphics.DrawImage(lImage, lLeft, lTop, Math.Min(lImage.Width, aBounds.Width), Math.Min(lImage.Height, aBounds.Height));
		}
	}
}
