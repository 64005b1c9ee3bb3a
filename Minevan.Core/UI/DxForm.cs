/*
 * Base form for the application's screens: it owns a resource manager keyed by the form's runtime
 * type, an optional menu control and a lazily created tooltip, and it drives the Populate and
 * validation passes over its controls. Both passes walk the control tree, call each IDxControl
 * they meet and descend only into plain controls, so each IDxControl handles its own children.
 * Validate collects DxControlValidateErrorDescriptor entries into one list, can show them in a
 * single message box and focuses the first failing control.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Minevan.Core.App;

namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxForm.
	/// </summary>
	public class DxForm : System.Windows.Forms.Form
	{
		protected DxResourceManager	mResourceManager;
		protected DxMainMenu		mMenu;
		protected ToolTip			mToolTip;
		
		public DxForm() : base()
		{
			// GetType() returns the derived form's type, so each screen gets the resources of its
			// own class.
			mResourceManager = new DxResourceManager(this.GetType());
			mMenu		= null;

			this.Closing += new CancelEventHandler(FormClosing);
		}
		
		public DxMainMenu Menu
		{
			get
			{
				return mMenu;
			}
			set
			{
				if(mMenu == value)
					return;
					
				// The old menu is removed from Controls before the new one is added, so only one
				// menu control is hosted at a time.
				Controls.Remove(mMenu);
			
				mMenu		= value;
				Controls.Add(mMenu);
			}
		}
		
		public virtual DxResourceManager	ResourceManager
		{
			get
			{
				return mResourceManager;
			}
		}
		
		public Control FocusedControl
		{
			get
			{
				return GetFocusedControl(this);
			}
		}
		
		/// <summary>
		/// Searches depth-first and returns the first focused control found, or null when nothing
		/// in the tree has focus.
		/// </summary>
		protected Control GetFocusedControl(	Control aControl)
		{
			if(aControl.Focused)
				return aControl;
				
			int controlCount = aControl.Controls.Count;
			Control control;
			
			for(int controlIndex = 0; controlIndex < controlCount; controlIndex++)
			{
				control = GetFocusedControl(aControl.Controls[controlIndex]);
				if(control != null)
					return control;
			}
			
			return null;
		}
		
		public virtual void Populate()
		{
			foreach(System.Windows.Forms.Control control in Controls)
			{
				Populate(control);
			}
		}
		
		protected void Populate(	 System.Windows.Forms.Control aControl)
		{
			if(aControl is IDxControl)
			{
				((IDxControl)aControl).Populate();
			}
			else
			{
				foreach(System.Windows.Forms.Control control in aControl.Controls)
				{
					Populate(control);
				}
			}
		}
		
		public virtual bool Validate(		  bool aShowValidationErrorMessageBox)
		{
			ArrayList errorControls = new ArrayList(); 
			
			IDxControl dxControl;
			
			foreach(System.Windows.Forms.Control control in Controls)
			{
				if(control is IDxControl)
				{
					dxControl = (IDxControl)control;
					// An IDxControl whose AllowControlValidation is false is skipped together with
					// all its children.
					if(dxControl.AllowControlValidation)
						dxControl.ValidateControl(errorControls);
				}
				else
				{
					ValidateNestedControls(control, errorControls);
				}
			}
			
			if(aShowValidationErrorMessageBox)
				ShowValidationErrorMessageBox(errorControls);
			
			// True means no control reported an error.
			return (errorControls.Count == 0);
		}
		
		private void ValidateNestedControls(	System.Windows.Forms.Control aControl, ArrayList aErrorControls)
		{
			foreach(System.Windows.Forms.Control control in aControl.Controls)
			{
				if(control is IDxControl)
				{
					IDxControl dxControl = (IDxControl)control;
					if(dxControl.AllowControlValidation)
						dxControl.ValidateControl(aErrorControls);
				}
				else
				{
					ValidateNestedControls(control, aErrorControls);
				}
			}
		}
		 
		public virtual bool ShowValidationErrorMessageBox(				 ArrayList aErrorControls)
		{
			int errorControlCount = aErrorControls.Count;
			
			// With no errors it returns false, so no empty box is shown.
			if(errorControlCount == 0)
				return false;
			
			string msg = "";
			
			if(errorControlCount == 1)
				msg = "El siguiente error ha sido detectado:";
			
			if(errorControlCount > 1)
				msg = "Los siguientes errores han sido detectados:";
			
			foreach(DxControlValidateErrorDescriptor desc in aErrorControls)
			{
				// Colons are stripped from each message; every entry must be a
				// DxControlValidateErrorDescriptor, or the loop throws InvalidCastException.
				msg += "\n\t- " + desc.ErrorMessage.Replace(":", "");
			}
			
			MessageBox.Show(this, msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			((DxControlValidateErrorDescriptor)(aErrorControls[0])).Control.Focus();
			
			return true;
		}

		internal sealed class FormNativeMethods
		{
			[DllImport("user32.dll")]
			internal static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
			[DllImport("user32.dll")]
			internal static extern int EnableMenuItem(IntPtr hMenu, int wIDEnableItem, int wEnable);

			/// <summary>
			/// The Win32 system menu command for Close, and the flag that greys out a menu item.
			/// </summary>
			internal const int SC_CLOSE = 0xF060;
			internal const int MF_GRAYED	= 0x00000001;

			private FormNativeMethods(){}
		}
		public ToolTip ToolTip
		{
			get
			{
				if(null == mToolTip)
				{
					mToolTip = new ToolTip();				
				}

				return mToolTip;
			}
		}
		private void FormClosing(object sender,CancelEventArgs e)
		{
			// Errors from the native calls are swallowed so they cannot interrupt closing; the
			// close itself is not cancelled here.
			try
			{
				//Desactiva el click sobre el control close del sistema
				IntPtr hMenu = FormNativeMethods.GetSystemMenu(this.Handle,false);
				FormNativeMethods.EnableMenuItem(hMenu,FormNativeMethods.SC_CLOSE,FormNativeMethods.MF_GRAYED);
			}
			catch(Exception)
			{
			}
			

		}
	}
}
