/*
 * Checked list box that sits among the form's IDxControl members but opts out of population and
 * validation; its validation events are declared and never raised here. Two helpers test whether
 * an item is in the selected or checked collection, and OnItemCheck can keep at least one item
 * checked.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.App;
using Minevan.Core.Actions;

namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxCheckedListBox.
	/// </summary>
	public class DxCheckedListBox :	 CheckedListBox,
									 IDxControl
	{
		protected DxForm mContainerForm;
		protected IDxAction mAction;
		protected bool mAllowNoSelection;
		
		public DxCheckedListBox(DxForm aContainerForm)
		{
			mContainerForm = aContainerForm;
			mAction = null;
			// True by default, so unchecking is unrestricted until AllowNoSelection is set to
			// false.
			mAllowNoSelection = true;
		}
		
		//
		// IDxControl Members
		//
		
		public DxForm ContainerForm
		{
			get
			{
				return mContainerForm;
			}
		}
		
		public IDxAction Action
		{
			get
			{
				return mAction;
			}
			set
			{
				mAction = value;
			}
		}
		
		public void Populate()
		{
		}
		
		public void ValidateControl(ArrayList aErrorControls)
		{
		}
		
		public event DxControlValidateEventHandler	ControlValidating;
		public event EventHandler					 ControlValidated;
		
		public bool AllowControlValidation
		{
			get
			{
				return false;
			}
		}
				
		public virtual void OnControlValidating(	DxControlValidateEventArgs aEvent)
		{
		}
		
		public virtual void OnControlValidated(		EventArgs aEvent)
		{
		}
		
		
		//
		// Activity Part Views
		//
		
		public bool ItemIsSelected(				  object aItem)
		{
			// Compares with aItem.Equals, so aItem must not be null; an empty selection skips the
			// loop and returns false.
			int count = this.SelectedItems.Count;
			
			for(int i=0; i<count; i++)
			{
				if(aItem.Equals(this.SelectedItems[i]))
					return true;
			}
		
			return false;
		}
		
		public bool ItemIsChecked(				  object aItem)
		{
			int count = this.CheckedItems.Count;
			
			for(int i=0; i<count; i++)
			{
				if(aItem.Equals(this.CheckedItems[i]))
					return true;
			}
		
			return false;
		}

		public bool AllowNoSelection
		{
			get
			{
				return mAllowNoSelection;
			}
			set
			{
				mAllowNoSelection = value;
			}
		}
		
		protected override void OnItemCheck(ItemCheckEventArgs ice)
		{
			// Example: with two items checked, unchecking one passes through; with one left,
			// NewValue is reset to CurrentValue and base.OnItemCheck is skipped, so ItemCheck
			// handlers never see the attempt.
			if (!mAllowNoSelection && ice.NewValue == System.Windows.Forms.CheckState.Unchecked
				   && CheckedIndices.Count == 1)
			{
				ice.NewValue = ice.CurrentValue;
			}
			else
			{
				base.OnItemCheck (ice);
			}
		}


	}
}
