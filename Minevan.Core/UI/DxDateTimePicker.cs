/*
 * Adapts the standard WinForms date-time picker to the IDxControl contract. It keeps the form it
 * was created for and an optional action. It raises its validation events only when a caller
 * invokes the On methods, and it opts out of validation itself.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.Actions;
using Magic = Crownwood.Magic;

namespace Minevan.Core.UI
{
	public class DxDateTimePicker : System.Windows.Forms.DateTimePicker, IDxControl
	{
		protected DxForm				mContainerForm;
		protected IDxAction				mAction;

		public DxDateTimePicker(DxForm aContainerForm)
		{
			mContainerForm = aContainerForm;
			mAction = null;
		}

		#region IDxControl

		#region Declarations
		public event DxControlValidateEventHandler	ControlValidating;
		public event EventHandler					ControlValidated;
		#endregion

		#region Properties
		public DxForm ContainerForm
		{
			get { return mContainerForm; } 
		}

		public IDxAction Action
		{
			get { return mAction; }
			set { mAction = value; }
		}
		#endregion

		public void Populate()
		{

		}

		public bool AllowControlValidation
		{
			// This is always false, and ValidateControl below adds nothing to the error list, so
			// this picker never contributes validation errors.
			get { return false; }
		}

		public virtual void OnControlValidating(DxControlValidateEventArgs aEvent)
		{ 
			if (ControlValidating != null) ControlValidating(this, aEvent);
		}

		public virtual void OnControlValidated(EventArgs aEvent)
		{ 
			if (ControlValidated != null) ControlValidated(this, aEvent);
		}

		public virtual void ValidateControl(ArrayList aErrorControls)
		{
		}

		#endregion




	}
}
