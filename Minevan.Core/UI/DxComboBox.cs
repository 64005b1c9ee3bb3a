/*
 * Drop-down list combo box that takes part in form validation: when marked Mandatory, it reports
 * an error descriptor if nothing usable is selected. The form calls ValidateControl only when
 * AllowControlValidation is true, and setting Mandatory switches that flag together with the
 * mandatory state.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.App;
using Minevan.Core.Actions;

namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxComboBox.
	/// </summary>
	public class DxComboBox :	ComboBox,
								IDxControl
	{
		protected DxForm mContainerForm;
		protected IDxAction mAction;
		
		public DxComboBox(DxForm aContainerForm)
		{
			mContainerForm = aContainerForm;
			mAction = null;
			
			// DropDownList style lets the user pick only existing items, so SelectedIndex stays -1
			// until one is chosen.
			base.Width			 = 175;
			base.DropDownStyle	 = ComboBoxStyle.DropDownList;

			mAllowControlValidation = false;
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
		
		public virtual void Populate()
		{
		}
		
		public event DxControlValidateEventHandler	ControlValidating;
		public event EventHandler					ControlValidated;
		
		protected bool mMandatory;
		protected bool mAllowControlValidation;
		
		public bool AllowControlValidation
		{
			get
			{
				return mAllowControlValidation;
			}
			set
			{
				mAllowControlValidation = value;
			}
		}
				
		public virtual void OnControlValidating(	DxControlValidateEventArgs aEvent)
		{
			if (ControlValidating != null)
			{
				ControlValidating(this, aEvent);
			}
		}
		
		public virtual void OnControlValidated(		EventArgs aEvent)
		{
			if (ControlValidated != null)
			{
				ControlValidated(this, aEvent);
			}
		}
		
		public virtual void ValidateControl(		ArrayList aErrorControls)
		{
			if (mMandatory)
			{
				// A disabled box counts as unfilled even when it has a selection; the error text
				// formats the control's Name into the {0} placeholder.
				if((!Enabled) || (this.SelectedIndex < 0))
				{
					aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "{0} es obligatorio", Name));
				}
			}
		}

		public bool Mandatory
		{
			get
			{
				return mMandatory;
			}
			set
			{
				mAllowControlValidation = value;
				mMandatory = value;
			}
		}

	}
}
