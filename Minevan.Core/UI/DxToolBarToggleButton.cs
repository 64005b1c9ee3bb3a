using System;
using System.Windows.Forms;
using Minevan.Core.Actions;
using System.Collections;

namespace Minevan.Core.UI {
	/// <summary>
	/// Summary description for DxToolBarToggleButton.
	/// </summary>
	public class DxToolBarToggleButton : RadioButton, IDxControl {
		/// <summary>
		/// A RadioButton drawn as a 24x24 button that runs its action on click.
		/// </summary>
		protected Minevan.Core.UI.DxForm mContainerForm;
		protected Minevan.Core.Actions.IDxAction mAction;
		private System.EventHandler ControlValidatedEvent=null;
		private Minevan.Core.UI.DxControlValidateEventHandler ControlValidatingEvent=null;

		public DxToolBarToggleButton(DxForm aContainerForm) {
			mContainerForm=aContainerForm;
			mAction=null;
			this.InitializeControl();
		}

		private void InitializeControl() {
			this.Width		= 24;
			this.Height		= 24;
			this.Appearance = Appearance.Button;
			// Clicking does not toggle Checked, so the checked state is set only by code.
			this.AutoCheck	= false;
			
			// Not selectable, so a click does not take focus. The form's active control, such as a
			// tree, stays as it was for OnClick to read.
			this.SetStyle ( ControlStyles.Selectable, false );
		}

		/// <summary>
		/// Returns the action relate with the control (null if nothing action is available)
		/// </summary>
		public Minevan.Core.Actions.IDxAction Action {
			get {
				return mAction;
			}
			set {
				mAction = value;
			}
		}
		/// <summary>
		/// Returns the form that own the control
		/// </summary>
		public DxForm ContainerForm {
			get {
				return mContainerForm;
			}
		}

		public event EventHandler ControlValidated {
			add {
				ControlValidatedEvent+=value;
			}
			remove {
				ControlValidatedEvent-=value;
			}
		}

		public event Minevan.Core.UI.DxControlValidateEventHandler ControlValidating {
			add {
				ControlValidatingEvent+=value;
			}
			remove {
				ControlValidatingEvent-=value;
			}
		}

		public void OnControlValidated(System.EventArgs aEvent) {
			if (this.ControlValidatedEvent != null ) 
				this.ControlValidatedEvent(this,aEvent);
		}

		public void OnControlValidating(DxControlValidateEventArgs aEvent) {
			if (this.ControlValidatingEvent != null ) 
				this.ControlValidatingEvent(this,aEvent);
		}

		public void Populate() {
		}

		public void ValidateControl(ArrayList aErrorControls) {
		}

		public bool AllowControlValidation
		{
			get{return false;}
		}

		public string ToolTipText {
			set {
				// Needs a non-null container form, because its ToolTip is used.
				mContainerForm.ToolTip.SetToolTip(this,value);
			}
		}

		/// <summary>
		/// The base runs first, so Click handlers fire even without an action. The action receives
		/// the Tag of the selected node when the active control is a DxTreeView, and null
		/// otherwise.
		/// </summary>
		protected override void OnClick(EventArgs aEvent) {
			base.OnClick(aEvent);

			if (mAction == null) return;

			// Get data from the current selected node
			// the form clicked in (Mono names no active form where no window manager runs)
			Control lActiveControl = (Form.ActiveForm != null ? Form.ActiveForm : FindForm()).ActiveControl;
			
			object aNodeTag = null;
			TreeNode aSelectedNode = null;
			
			if (lActiveControl is DxTreeView) {
				aSelectedNode = ((DxTreeView)lActiveControl).SelectedNode;
				aNodeTag = (aSelectedNode == null) ? null : aSelectedNode.Tag;
			}
			
			mAction.Execute(this, aNodeTag);

		}
	}
}
