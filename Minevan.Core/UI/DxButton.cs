using System;
using System.Windows.Forms;

using Minevan.Core.Actions;


namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxButton.
	/// </summary>
	public class DxButton:System.Windows.Forms.Button, IDxControl
	{
		//these are protected, they musn't be used by the child object
		//thus we're forging them to not be manipulated by the child object
		//it means: there's no way the dev can mess those IMPORTANT information
		protected DxForm mContainerForm;
		protected IDxAction mAction;
		
		public event DxControlValidateEventHandler ControlValidating;
		public event EventHandler ControlValidated;

		
		public DxButton(DxForm aContainerForm)
		{
			//when providing a parent form
			mContainerForm = aContainerForm;
			//action is initially a null object
			mAction = null;
			//change its style only
			this.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Width = 75;
			this.Height = 25;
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
			// Always false, so a DxContainerControl never asks this button to validate.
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
		/// Runs the action with the Tag of the selected node when the focused control of the active
		/// form is a DxTreeView. Otherwise the action gets null. When Mono reports no active form,
		/// the form holding this button is used instead.
		/// </summary>
		protected override void OnClick(EventArgs aEvent)
		{
			base.OnClick(aEvent);
			
			// base.OnClick has already run, so Click subscribers are notified even when no action
			// is set.
			if (mAction == null)
				return;

			// the form clicked in (Mono names no active form where no window manager runs)
			Control xControl = (Form.ActiveForm != null ? Form.ActiveForm : FindForm()).ActiveControl;
			object xObject = null; 
			
			if (xControl is DxTreeView)
			{
				TreeNode xNode = ((DxTreeView)xControl).SelectedNode;
				xObject = (xNode == null) ? null : xNode.Tag;
			}
			mAction.Execute(this, xObject);
		}
		
		public string ToolTipText
		{
			// Write-only, and it needs mContainerForm to be non-null.
			set{mContainerForm.ToolTip.SetToolTip(this, value);}
		}
	}
}
