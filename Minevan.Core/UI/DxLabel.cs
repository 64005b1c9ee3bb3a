using System;
using System.Windows.Forms;

using Minevan.Core.Actions;


namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxLabel.
	/// </summary>
	public class DxLabel:Label, IDxControl
	{
		//these are protected, they musn't be used by the child object
		//thus we're forging them to not be manipulated by the child object
		//it means: there's no way the dev can mess those IMPORTANT information
		protected DxForm mContainerForm;
		protected IDxAction mAction;
		
		public event DxControlValidateEventHandler ControlValidating;
		public event EventHandler ControlValidated;

		
		public DxLabel(DxForm aContainerForm)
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
		/// <summary>
		/// Always false, so labels are never validated by their parents.
		/// </summary>
		public bool AllowControlValidation
		{
			get{return false;}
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
		public virtual void ValidateControl(System.Collections.ArrayList aErrorControls)
		{
		}
		
		/// <summary>
		/// Setting a property of the  is forbidden outside the user thread
		/// i.e. we must thread-safe the call using Invoke delegates of form any control.
		/// Control property method proceed by any event handler, including those invoked by
		/// indirect way such as Console.Show(), ValidateKeyEvent(), etc...
		/// This process is all automatic and hides the programmer the underlaying thread technique
		/// he has to care about.
		/// Thus each time a control bound function is called we're preferably using this function.
		/// Defines the delegates type for control invoking
		/// </summary>
		protected delegate void ProcessSetTextInvoker(string aText);

		/// <summary>
		/// Off the owning thread, Invoke blocks until the UI thread has set the text. If no handle
		/// exists yet, InvokeRequired is false and the text is set on the calling thread.
		/// </summary>
		protected void SetText(string aText)
		{
			if (this.InvokeRequired)
			{
				ProcessSetTextInvoker xDelegate = new ProcessSetTextInvoker(this.ProcessSetText);
				this.Invoke(xDelegate, new object[]{aText});
			}
			else
				ProcessSetText(aText);
		}

		protected void ProcessSetText(string aText)
		{
			// base.Text is used so the assignment does not route back through SetText and recurse.
			base.Text = aText;
		}
		/// <summary>
		/// Every assignment goes through SetText. Reads are not marshalled and return base.Text on
		/// the calling thread.
		/// </summary>
		public override string Text
		{
			set{SetText(value);}
			get{return base.Text;}
		}
	}
}
