/*
 * Fixed 24 by 24 flat toolbar button that runs its attached action when clicked. It does not take
 * part in validation. Its tooltip is stored on the container form's shared ToolTip.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.Actions;
using System.Collections;

namespace Minevan.Core.UI {
	/// <summary>
	/// Summary description for DxToolBarButton.
	/// </summary>
	public class DxToolBarButton : Button, IDxControl {
		protected Minevan.Core.UI.DxForm mContainerForm;
		protected Minevan.Core.Actions.IDxAction mAction;
		private Minevan.Core.UI.DxControlValidateEventHandler ControlValidatingEvent=null;
		private System.EventHandler ControlValidatedEvent=null;

		public DxToolBarButton(DxForm aContainerForm) {
			mContainerForm=aContainerForm;
			mAction=null;
			this.InitializeControl();
		}

		private void InitializeControl() {
			this.Width			= 24;
			this.Height			= 24;
			this.FlatStyle		= FlatStyle.Popup;
			
			// The button is not selectable, so it does not take focus itself.
			this.SetStyle ( ControlStyles.Selectable, false );
		}

		/// <summary>
		/// Returns the form that own the control
		/// </summary>
		public DxForm ContainerForm {
			get {
				return mContainerForm;
			}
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
		/// Populates the form controls from a data object
		/// </summary>
		public virtual void Populate() {		
		}	

		public bool AllowControlValidation {
			get {return false;}
		}
		
		public event Minevan.Core.UI.DxControlValidateEventHandler ControlValidating {
			add {
				ControlValidatingEvent+=value;
			}
			remove {
				ControlValidatingEvent-=value;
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

		public virtual void OnControlValidating( DxControlValidateEventArgs aEvent ) {
			if ( this.ControlValidatingEvent != null ){
				this.ControlValidatingEvent( this, aEvent );
			}
		}
		
		public virtual void OnControlValidated( System.EventArgs aEvent ) {
			if ( this.ControlValidatedEvent != null ){
				this.ControlValidatedEvent( this, aEvent );
			}
		}

		public virtual void ValidateControl(ArrayList aErrorControls) {
		}

		/// <summary>
		/// The base call runs the Click handlers first. Then, if an action is set, it runs with
		/// this button as sender and its Tag as the data argument.
		/// </summary>
		protected override void OnClick(System.EventArgs aEvent) {
			base.OnClick(aEvent);

			if (mAction == null) return;

			mAction.Execute(this, this.Tag);
		}

		/// <summary>
		/// Write-only. The container form must not be null, since the value goes straight to that
		/// form's ToolTip.
		/// </summary>
		public string ToolTipText {
			set {
				mContainerForm.ToolTip.SetToolTip(this,value);
			}
		}
	}
}
