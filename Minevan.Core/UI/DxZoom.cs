/*
 * Zoom combo box listing fixed percentages that starts at 100% and raises ZoomValueChanged on
 * every selection change.
 */
using System;
using System.Windows.Forms;

namespace Minevan.Core.UI
{
	/// <summary>
	/// A toolbar list of zoom percentages.
	/// </summary>
	public class DxZoom : DxComboBox
	{
		public event EventHandler ZoomValueChanged;

		public DxZoom(DxForm aContainerForm) : base(aContainerForm)
		{
			Width = 70;
			foreach (int lValue in new int[] { 25, 50, 75, 100, 125, 150, 200, 300, 400 })
				Items.Add(lValue + "%");
			// Index 3 of the list is 100%.
			SelectedIndex = 3;
		}

		/// <summary>
		/// The percentage chosen.
		/// </summary>
		public int ZoomValue
		{
			// Strips the trailing percent sign, so "150%" yields 150. It throws if nothing is
			// selected.
			get { return int.Parse(((string)SelectedItem).TrimEnd('%')); }
		}

		protected override void OnSelectedIndexChanged(EventArgs aEvent)
		{
			base.OnSelectedIndexChanged(aEvent);
			if (ZoomValueChanged != null)
				ZoomValueChanged(this, aEvent);
		}
	}
}
