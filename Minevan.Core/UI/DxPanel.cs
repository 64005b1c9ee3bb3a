using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.Actions;


namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxPanel.
	/// </summary>
	public class DxPanel:Panel, IDxControl
	{
		//these are protected, they musn't be used by the child object
		//thus we're forging them to not be manipulated by the child object
		//it means: there's no way the dev can mess those IMPORTANT information
		protected DxForm mContainerForm;
		protected IDxAction mAction;
		
		public event DxControlValidateEventHandler ControlValidating;
		public event EventHandler ControlValidated;

		
		public DxPanel(DxForm aContainerForm)
		{
			mContainerForm = aContainerForm;
			mAction = null;
		}

		
		//get will return a read only property without having created a property over the variable
		public DxForm ContainerForm
		{
			get{return mContainerForm;}
		}
		
		
		public IDxAction Action
		{
			get {return mAction;}
			set {mAction = value;}
		}
		
		/// <summary>
		/// Only direct IDxControl children are populated, and plain controls in between are not
		/// searched.
		/// </summary>
		public virtual void Populate()
		{
			foreach (Control xControl in this.Controls)
			{
				if (xControl is IDxControl)
				{
					((IDxControl) xControl).Populate();
				}
			}
		}
		/// <summary>
		/// DxButtonPanel inherits true, so its buttons' subpanel is validated like any other panel.
		/// </summary>
		public virtual bool AllowControlValidation
		{
			get{return true;}
		}
		public virtual void OnControlValidating(DxControlValidateEventArgs aEvent)
		{
			if (ControlValidating != null)
			{
				ControlValidating(this, aEvent);
			}
		}
		public virtual void OnControlValidated(EventArgs aEvent)
		{
			if (ControlValidated != null)
			{
				ControlValidated(this, aEvent);
			}
		}
		/// <summary>
		/// The panel adds nothing itself. Children whose AllowControlValidation is false are
		/// skipped along with their whole subtree.
		/// </summary>
		public virtual void ValidateControl(System.Collections.ArrayList aErrorControls)
		{
			IDxControl aControl;
			//when the form requests a validation of this control
			foreach (System.Windows.Forms.Control lControl in this.Controls)
			{
				//we must forward this message to children controls, if any
				if (lControl is IDxControl)
				{
					//first let's get the control, since the request is made of IDxControl type
					aControl = (IDxControl) lControl;
					
					if (aControl.AllowControlValidation)
						aControl.ValidateControl(aErrorControls);
				}
			}
		}
	}
}
