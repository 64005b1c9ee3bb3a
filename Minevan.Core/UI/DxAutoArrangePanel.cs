using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;


namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxAutoArrangePanel.
	/// </summary>
	public class DxAutoArrangePanel : DxPanel
	{
		/// <summary>
		/// Keeps controls in the order they were added, so a removed control's former index can
		/// still be found after Controls has dropped it.
		/// </summary>
		protected ArrayList mDuplicateControlList;
		/// <summary>
		/// Gap in pixels above the first control, between controls, and at the left edge.
		/// </summary>
		protected int mPadding = 5;

		public DxAutoArrangePanel(DxForm aContainerForm):base(aContainerForm)
		{
			//put in auto scroll by default
			this.AutoScroll = true;
			this.mDuplicateControlList = new ArrayList();

			this.ControlAdded += new ControlEventHandler(this.ProcessControlAdded);
			this.ControlRemoved += new ControlEventHandler(this.ProcessControlRemoved);
		}
		/// <summary>
		/// This int hides the inherited Control.Padding. Changing it does not move controls that
		/// are already placed.
		/// </summary>
		public int Padding
		{
			get{return mPadding;}
			set{mPadding = value;}
		}
		public int ControlsHeight
		{
			get
			{
				if (this.Controls.Count == 0)
					return 0;

				// Example: heights 20 and 30 with padding 5 give 5 + 25 + 35 = 65.
				int total = mPadding;

				foreach (Control xCurrentControl in this.Controls)
				{
					total += xCurrentControl.Height + this.mPadding;
				}

				return total;
			}
		}

		protected void ProcessControlAdded(object sender, ControlEventArgs e)
		{
			if (this.Controls.Count == 1)
			{
				e.Control.Top = mPadding;
				e.Control.Left = mPadding;
				mDuplicateControlList.Add(e.Control);
				return;
			}
			
			PositionControl(e.Control);
			mDuplicateControlList.Add(e.Control);
		}

		private void ProcessControlRemoved(object sender, ControlEventArgs e)
		{
			// The index comes from the mirror list because the control is already gone from
			// Controls. The control that moved into that index is placed again, and that carries
			// on through every later control.
			int xCollectionPosition = this.mDuplicateControlList.IndexOf(e.Control);

			// -1 means the control was never recorded. An index equal to Count means the last
			// control was removed and nothing follows it.
			if ((xCollectionPosition < this.Controls.Count) && (xCollectionPosition != -1))
			{
				this.PositionControl(this.Controls[xCollectionPosition]);
			}
			this.mDuplicateControlList.Remove(e.Control);
		}


		//if the control is not found or encounter a hole then a null object is returned
		public Control GetControlAtRelativePosition(int aRowPosition, int aColumnPosition)
		{
			//one row is occuped by controls which have the same height.
			//this variable is used to know which row each control is in.
			//too we take the upper value in order to know the previous control height
			int xPreviousTop = -1;
			// A new row starts whenever Top changes, and columns count in collection order.
			// PositionControl gives every control its own Top, so in panels it arranges only
			// column 0 is ever found.
			int xCurrentRow = -1;
			int xCurrentColumn = -1;

			//that's the result
			Control xControl = null;
			//this is the current control in the container collection
			Control xCurrentControl = null;


			//loop in the collection to get a trace of the currentrow and currentcolumn
			for (int xCurrentIndex = 0; xCurrentIndex < Controls.Count; xCurrentIndex++)
			{
				xCurrentControl = Controls[xCurrentIndex];
					
				//test if we're now in a new row
				//the two control's already compared
				
				if (xPreviousTop != xCurrentControl.Top)
				{
					//if this is the case then we take into account that
					//we're now darking in a new row
					xCurrentRow++;
					xPreviousTop = xCurrentControl.Top;
					xCurrentColumn = -1;
				}

				//cause the test took into account that there's one more control
				//so test it against the requested position
				xCurrentColumn++;
				if ((aRowPosition == xCurrentRow) && (aColumnPosition == xCurrentColumn))
				{
					xControl = xCurrentControl;
					break;
				}
				
				if (xCurrentRow == aRowPosition)
				{
					if (xCurrentColumn >= aColumnPosition)
					{
						return null;
					}
				}
				else if (xCurrentRow > aRowPosition)
				{
					return null;
				}
			}

			return xControl;
		}
		public Control GetControlAtRelativePosition(System.Drawing.Point aPosition)
		{
			// X is the column and Y is the row.
			return GetControlAtRelativePosition(aPosition.Y, aPosition.X);
		}
		public Control GetControlAtRelativePosition(int aBothPositions)
		{
			return GetControlAtRelativePosition(aBothPositions, aBothPositions);
		}

		/// <summary>
		/// Places aControl below its predecessor, then recurses through every later control. The
		/// recursion depth grows with the number of controls that follow.
		/// </summary>
		protected void PositionControl(Control aControl)
		{
			//only position it if it's the only one on this panel;
			if (this.Controls.Count == 1)
			{
				aControl.Top = this.mPadding;
				aControl.Left = this.mPadding;
				return;
			}

			//if we're still there than this means this panel has more than one control
			//get the control preceding the one we're gettting the position (none if it's the first one)
			//then get its top value, its height and compute its available next slot
			//of course this is provided that the programmer always uses the same font and form setting as the user's computer
			//which is the case most of time.

			int xControlIndex = this.Controls.IndexOf(aControl);
			Control xPreviousControl = xControlIndex > 0 ? this.Controls[xControlIndex - 1] : null;

			// A control at index 0 gets Top = 0 + 0 + padding, the same as the single-control
			// case.
			int xTop = xPreviousControl == null ? 0 : xPreviousControl.Top;
			int xHeight = xPreviousControl == null ? 0 : xPreviousControl.Height;

			//position it
			aControl.Top = xTop + xHeight + this.mPadding;
			aControl.Left = this.mPadding;

			//now verify if it's not the last control in order not to fall in a loop
			if (this.Controls.IndexOf(aControl) + 1 != this.Controls.Count)
			{
				//otherwise next time we must take into account the just set control for computing purpose
				PositionControl(this.Controls[this.Controls.IndexOf(aControl) + 1]);
			}
		}
	}
}
