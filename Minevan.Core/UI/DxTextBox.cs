/*
 * Text box for the program's forms that checks its own content and can block typing while still
 * allowing copy. ValidateControl runs the mandatory, minimum-length, e-mail and
 * forbidden-character checks in that order and adds at most one error descriptor to the list it is
 * given. When AllowTextInput is false, the key handlers wired in the constructor and the WndProc
 * override block input together. The ControlValidating and ControlValidated events are stored in
 * private delegate fields and are raised only through the On methods.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Text.RegularExpressions;
using Minevan.Core.Actions;

namespace Minevan.Core.UI {
	public class DxTextBox : TextBox, IDxControl {
		protected Minevan.Core.UI.DxForm mContainerForm;
		protected Minevan.Core.Actions.IDxAction mAction;
		private Minevan.Core.UI.DxControlValidateEventHandler ControlValidatingEvent=null;
		private System.EventHandler ControlValidatedEvent=null;
		protected bool mMandatory;
		protected bool mAllowControlValidation;
		protected bool mValidEmail;
		protected bool mAllowControlLength;
		/// <summary>
		/// Characters rejected when AllowCertainChars is false. Change the list through
		/// AddValidationChars, which skips characters already present, and RemoveValidationChars.
		/// </summary>
		protected ArrayList mInvalidChars=new ArrayList(new char[] {'"','&','/','$','ª','º','´','{','`','`','*'});
		protected int mLengthPassword;	
		protected bool mAllowTextInput;	
		protected bool mAllowCertainChars;	

		public DxTextBox(DxForm aContainerForm) {
			mAllowTextInput=true;			
			mContainerForm=aContainerForm;
			mAction=null;
			
			Width=175;
			
			mMandatory=false;
			mAllowControlValidation=true;					
			mValidEmail=false;
			mAllowControlLength=false;
			// Minimum length for the length check. LengthPassword exposes it without a setter, so
			// outside a subclass it stays 6.
			mLengthPassword=6;
			mAllowCertainChars=true;
			this.KeyDown+=new KeyEventHandler(ProcessKeyDown);
			this.KeyPress+=new KeyPressEventHandler(ProcessKeyPress);
			
		}

		public DxForm ContainerForm {
			get {
				return mContainerForm;
			}
		}

		public Minevan.Core.Actions.IDxAction Action {
			get {
				return mAction;
			}
			set {
				mAction=value;
			}
		}

		/// <summary>
		/// Populates the form controls from a data object
		/// </summary>
		public virtual void Populate() {
		}

		public bool AllowControlValidation {
			get {return mAllowControlValidation;}
			set {mAllowControlValidation=value;}
		}
		
		public event DxControlValidateEventHandler ControlValidating {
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

		/// <summary>
		/// Each check returns right after adding its descriptor, so only the first failing rule is
		/// reported; an empty mandatory box never reaches the length check. A check whose flag is
		/// off is skipped.
		/// </summary>
		public virtual void ValidateControl(ArrayList aErrorControls) {			
		
			// Si es obligatorio se comprueba su valor
			if (mMandatory && Text.Trim()=="") {
				aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "{0} es obligatorio", Name));
				return;
			}
			
			// Length is measured on the untrimmed text. With the default of 6, "abc" fails and "
			// abc" passes.
			if (mAllowControlLength && Text.Length<mLengthPassword) {
				aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "{0} tiene que tener un mínimo de {1} caracteres", Name,mLengthPassword));
				return;
			}
			
			// Blank text is left to the mandatory check, so an optional e-mail field may stay
			// empty.
			if (mValidEmail && Text.Trim()!="" && !this.EmailValid()) {
				aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "Dirección de correo electrónico invalido"));
				return;
			}
			
			if (!mAllowCertainChars && this.HasInvalidChars()){
				aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "{0} contiene ciertos caracteres invalidos", Name));
				return;

			}

		}
				
		private bool HasInvalidChars(){
			foreach(char aChar in this.Text)
				if (mInvalidChars.Contains(aChar))
					return true;
			return false;
		}
				
		public bool AllowTextInput {
			set {
				mAllowTextInput=value;
			}
			get {
				return mAllowTextInput;
			}
		}

		public bool AllowCertainChars {
			set {
				mAllowCertainChars=value;
				// Forbidding certain characters also makes the box mandatory, so empty text is
				// reported as missing. Setting the flag back to true does not clear Mandatory.
				if (!this.mAllowCertainChars && !this.mMandatory)
					this.mMandatory=true;
			 }
			get {
				return mAllowCertainChars;
			}
		}
		
		public bool Mandatory {
			get {return mMandatory;}
			set {mMandatory=value;}
		}

		public bool ValidEmail {
			get {return mValidEmail;}
			set {mValidEmail=value;}
		}

		public bool AllowControlLength {
			get {return mAllowControlLength;}
			set {mAllowControlLength=value;}
		}

		public int LengthPassword {
			get {return mLengthPassword;}
		}

		/// <summary>Comprueba si la direccion de email es correcta</summary>
		private bool EmailValid() { 
		// Accepts a local part of letters, digits, underscore, hyphen and dot. After the @ comes
		// either a bracketed numeric host or dot-terminated labels, ending in 2 to 4 letters or 1
		// to 3 digits. The text is trimmed before matching.
		string strRegex =  @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +  
				  @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))" +
				  @"([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$"; 
		Regex aRegex = new Regex(strRegex); 
			
		if (aRegex.IsMatch(Text.Trim())) { 
			return (true); 
		} 
		else { 
			return (false); 
		} 
		}

		public void AddValidationChars(char[] aCharacters){		
			foreach(char lCharacter in aCharacters)
				AddValidationChars(lCharacter);
		}		

		public void AddValidationChars(char aCharacter){		
			if (!mInvalidChars.Contains(aCharacter))
				mInvalidChars.Add(aCharacter);
		}		
		
		public void RemoveValidationChars(char[] aCharacters){		
			foreach(char lCharacter in aCharacters)
				RemoveValidationChars(lCharacter);
		}		

		public void RemoveValidationChars(char aCharacter){		
			if (mInvalidChars.Contains(aCharacter))
				mInvalidChars.Remove(aCharacter);
		}	

		protected override void WndProc(ref Message m) {
			// Message 0x007b is dropped while text input is off; every other message, and that one
			// when input is on, reaches the base procedure.
			if (m.Msg!=0x007b || AllowTextInput)
				base.WndProc (ref m);						
		}
		private bool enableKey = false;
		/// <summary>
		/// While input is off, every typed character is suppressed except the one that follows a
		/// Ctrl+C key-down, so copying still works.
		/// </summary>
		private void ProcessKeyPress(object sender, KeyPressEventArgs e) {
			if (!AllowTextInput && !this.enableKey) 
				e.Handled = true;
		}

		private void ProcessKeyDown(object sender, KeyEventArgs e) {
			if (!AllowTextInput) {				
			   // enableKey is set only for Ctrl+C and cleared by any other key, so it covers just
			   // the keypress that follows that combination.
			   switch(e.KeyData) {
				case Keys.Control | Keys.C:{
						this.enableKey = true;
						return;
					}
				default:
					this.enableKey = false;
					break;
			   }
			}
					
		}
		
	}
}
