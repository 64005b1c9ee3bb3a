/*
 * Draws a button as a combo-box drop-down arrow that looks pushed from mouse press until release.
 */
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;

namespace Minevan.Core.UI
{
	public class cboButton : Button
	{
		/// <summary>
		/// Read by OnPaint; it starts as Normal until the first press.
		/// </summary>
		private ButtonState buttonState;
		private ComboBoxState comboBoxState;

		public cboButton()
		{
			SetControlStyles();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			buttonState= ButtonState.Normal;
			comboBoxState=ComboBoxState.Normal;
			base.OnMouseUp (e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{

			buttonState= ButtonState.Pushed;
			comboBoxState=ComboBoxState.Pressed;
			base.OnMouseDown (e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			// Drawn after the base paint, so the arrow covers the whole client area.
			ControlPaint.DrawComboButton  (e.Graphics,this.ClientRectangle,buttonState);
		}

		private void SetControlStyles()
		{
			SetStyle(ControlStyles.DoubleBuffer,true);
			SetStyle(ControlStyles.AllPaintingInWmPaint,true);
			// These styles make the control draw itself in OnPaint, with double buffering.
			SetStyle(ControlStyles.UserPaint,true);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.ResumeLayout(false);

		}
	}
}
