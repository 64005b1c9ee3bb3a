using System;
using System.Windows.Forms;

using Minevan.Core.Actions;


namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxCheckBox.
	/// </summary>
	public class DxCheckBox : CheckBox, IDxControl
	{
		//these are protected, they musn't be used by the child object
		//thus we're forging them to not be manipulated by the child object
		//it means: there's no way the dev can mess those IMPORTANT information
		protected DxForm mContainerForm;
		protected IDxAction mAction;
		
		public event DxControlValidateEventHandler ControlValidating;
		public event EventHandler ControlValidated;


		/// <summary>
		/// The action starts null until it is set through Action.
		/// </summary>
		public DxCheckBox (DxForm aContainerForm)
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
		
		public virtual void Populate()
		{
		}
		public bool AllowControlValidation
		{
			// Always false, so parent panels and group boxes skip this check box when they forward
			// ValidateControl.
			get{return false;}
		}
		/// <summary>
		/// ControlValidating is raised only from here, and handlers get this check box as sender.
		/// </summary>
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
		public virtual void ValidateControl(System.Collections.ArrayList aErrorControls)
		{
		}
	}
}
