/*
 * Top-docked panel that lays its children out in a row and sizes its height to the tallest one.
 * Left-aligned items are packed from the left edge and right-aligned items from the right edge.
 * AddItem and RemoveItem keep two running x positions and two lists in step. The Resize handler
 * slides the right-aligned items so they stay against the right edge. Items must be Controls as
 * well as IDxControl, since both methods cast them.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.Actions;
using System.Collections;

namespace Minevan.Core.UI {
	/// <summary>
	/// Summary description for DxToolBar.
	/// </summary>
	public class DxToolBar : Panel, IDxControl {
		public enum ControlPosition {Left, Right}

		protected Minevan.Core.UI.DxForm mContainerForm;
		private Minevan.Core.UI.DxControlValidateEventHandler ControlValidatingEvent=null;
		private System.EventHandler ControlValidatedEvent=null;
		/// <summary>
		/// X position where the next left-aligned item starts.
		/// </summary>
		protected int mNextLeftXPosition;
		/// <summary>
		/// Panel width at the last layout, which the Resize handler compares with the new width.
		/// </summary>
		protected int mFirstRightXPosition;
		/// <summary>
		/// Left edge of the leftmost right-aligned item, or the panel width when there is none.
		/// </summary>
		protected int mLastRightXPosition;
		protected int mMaxY;
		protected ArrayList mLeftControls;
		protected ArrayList mRightControls;

		public DxToolBar(DxForm aContainerForm) {
			mContainerForm=aContainerForm;
			this.InitializeControl();
		}

		private void InitializeControl() {
			mNextLeftXPosition=0;
			mFirstRightXPosition=this.Width;
			mLastRightXPosition=this.Width;
			mMaxY=0;
			mLeftControls = new ArrayList();
			mRightControls = new ArrayList();

			this.Dock=DockStyle.Top;
			
			this.Resize+=new System.EventHandler(this.DxToolBar_Resize);
		}

		public void AddItem(IDxControl aControl) {
			this.AddItem(aControl, ControlPosition.Left);
		}

		public void RemoveItem(IDxControl aControl) {
			this.RemoveItem(aControl, ControlPosition.Left);
		}

		/// <summary>
		/// Example: on a panel 300 wide, a 24-wide right item gets Left 276 and the marker moves to
		/// 276, so a second lands at 252. Left items go at 0, 24, 48 and so on.
		/// </summary>
		public void AddItem(IDxControl aControl, ControlPosition aPosition) {
			System.Windows.Forms.Control aCtrl = (Control)aControl;

			switch(aPosition) {
				case ControlPosition.Left:
					aCtrl.Left=mNextLeftXPosition;
					mNextLeftXPosition+=aCtrl.Width;
					break;
				case ControlPosition.Right:
					aCtrl.Left=mLastRightXPosition-aCtrl.Width;
					mLastRightXPosition-=aCtrl.Width;
					break;
			}
			aCtrl.Top=0;
            int aHeight=aCtrl.Height;
            // The panel only grows here; it shrinks in RemoveItem.
            if(aHeight>mMaxY)
            {
                mMaxY=aHeight;
                this.Height=mMaxY;
            }
            mMaxY=Math.Max(mMaxY,aCtrl.Height);
            
            this.Controls.Add(aCtrl);

			switch(aPosition) {
				case ControlPosition.Left:
					mLeftControls.Add(aCtrl);
					break;
				case ControlPosition.Right:
					mRightControls.Add(aCtrl);
					break;
			}
		}

		/// <summary>
		/// Pass the same position that was used in AddItem, because it decides which marker and
		/// list are adjusted. The one-argument overload assumes Left.
		/// </summary>
		public void RemoveItem(IDxControl aControl, ControlPosition aPosition) {
			System.Windows.Forms.Control aCtrl = (Control)aControl;

			switch(aPosition) {
				case ControlPosition.Left:
					mNextLeftXPosition-=aCtrl.Width;
					mLeftControls.Remove(aCtrl);
					break;
				case ControlPosition.Right:
					mLastRightXPosition+=aCtrl.Width;
					mRightControls.Remove(aCtrl);
					break;
			}
            this.Controls.Remove(aCtrl);
			mMaxY=0;			

			switch(aPosition) {
				case ControlPosition.Left:
					foreach (Control aOthersCtrl in mLeftControls) {  
						// Only the left items that stood after the removed one move back by its
						// width, which closes the gap.
						if (aOthersCtrl.Left>aCtrl.Left)
							aOthersCtrl.Left-=aCtrl.Width;; 
					}
					
					break;
				case ControlPosition.Right:
					foreach (Control aOthersCtrl in mRightControls) {  
						aOthersCtrl.Left+=aCtrl.Width;; 
					}					
					break;
			}
			// search the better height
			foreach (Control aOthersCtrl in Controls) {  
				if (aOthersCtrl.Height>mMaxY) 
					mMaxY=aOthersCtrl.Height;
			}
            this.Height=mMaxY;
		}

		/// <summary>
		/// Returns the form that own the control
		/// </summary>
		public DxForm ContainerForm {
			get {
				return mContainerForm;
			}
		}

		public Minevan.Core.Actions.IDxAction Action {
			get {
				return null;
			}
		}

		public int MinimumNeededHeight {
			get {
				return this.Height;
			}
		}

		public virtual void Populate() {
		}

		public bool AllowControlValidation {
			get {return false;}
		}
		
		public event Minevan.Core.UI.DxControlValidateEventHandler ControlValidating
		{
			add{this.ControlValidatingEvent+=value;}
			remove{this.ControlValidatingEvent-=value;}
		}

		public event EventHandler ControlValidated
		{
			add{this.ControlValidatedEvent+=value;}
			remove{this.ControlValidatedEvent-=value;}
		}

		public virtual void OnControlValidating(DxControlValidateEventArgs aEvent)
		{
			if(ControlValidatingEvent != null)
			{
				ControlValidatingEvent(this,aEvent);
			}
		}
		public virtual void OnControlValidated(System.EventArgs aEvent)
		{
			if(ControlValidatedEvent != null)
			{
				ControlValidatedEvent(this,aEvent);
			}
		}
		
		public virtual void ValidateControl(System.Collections.ArrayList aErrorControls)
		{
		}

		private void DxToolBar_Resize(object sender, System.EventArgs e) {
  
			if (mRightControls.Count>0) {
				// Example: when the width goes from 300 to 400, the delta is -100, so each right
				// item and the marker move 100 to the right.
				int aDeltaX = mFirstRightXPosition - this.Width;

				mFirstRightXPosition=this.Width;
				mLastRightXPosition-=aDeltaX;
			    
				foreach (Control aCtrl in mRightControls) {  
					aCtrl.Left-=aDeltaX; 
				}
			} else {
				mFirstRightXPosition=this.Width;
				mLastRightXPosition=this.Width;
			}
		}
	}
}
