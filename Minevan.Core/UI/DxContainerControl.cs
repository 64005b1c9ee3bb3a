/*
 * Base user control that groups other IDxControl members and forwards the form's Populate and
 * validation passes to its direct children. Only immediate children that implement IDxControl are
 * visited, and for validation only those whose AllowControlValidation is true. DxForm stops its
 * own recursion at this control, so plain panels nested inside it are not walked.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.App;
using Minevan.Core.Actions;

namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxContainerControl.
	/// </summary>
	public class DxContainerControl : UserControl,
									   IDxControl
	{
		protected DxForm mContainerForm;
		protected IDxAction mAction;
		
		public DxContainerControl(DxForm aContainerForm)
		{
			mContainerForm = aContainerForm;
			mAction = null;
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
			foreach(System.Windows.Forms.Control control in Controls)
			{
				if(control is IDxControl)
				{
					((IDxControl)control).Populate();
				}
			}
		}
		
		public event DxControlValidateEventHandler	ControlValidating;
		public event EventHandler						 ControlValidated;
		
		/// <summary>
		/// Always true, so a parent always asks this container to validate its children; a subclass
		/// can override this to opt out.
		/// </summary>
		public virtual bool AllowControlValidation
		{
			get
			{
				return true;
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
			IDxControl dxControl;
			
			foreach(System.Windows.Forms.Control control in Controls)
			{
				if(control is IDxControl)
				{
					dxControl = (IDxControl)control;
					if(dxControl.AllowControlValidation)
						dxControl.ValidateControl(aErrorControls);
				}
			}
		}
	}
}
