using System;
using System.Windows.Forms;

using Crownwood.Magic.Controls;

using Minevan.Core.Actions;


namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxIDETabPage.
	/// </summary>
	public class DxIDETabPage: Crownwood.Magic.Controls.TabPage, IDxControl
	{
		protected DxIDETabControl mTabControl;

		
		public event DxControlValidateEventHandler ControlValidating;
		public event EventHandler ControlValidated;


		
		/// <summary>
		/// aTabControl is stored as given, and ContainerForm reads through it on every call.
		/// </summary>
		public DxIDETabPage(DxIDETabControl aTabControl)
		{
			mTabControl = aTabControl;

			//in order to have a nicer appearance, we assign no style to the border
			//because on Windows, the selected tab has a real border, thus resulting in a 
			//3D plan looks
			this.BorderStyle = BorderStyle.None;
		}


		/// <summary>
		/// Always null with no setter, unlike the other Dx controls, so a page never carries an
		/// action.
		/// </summary>
		public IDxAction Action
		{
			get{return null;}
		}
		//get will return a read only property without having created a property over the variable
		public DxForm ContainerForm
		{
			get{return mTabControl.ContainerForm;}
		}

		/// <summary>
		/// Children are not populated here, unlike DxPanel and DxGroupBox, so derived pages do it
		/// themselves.
		/// </summary>
		public virtual void Populate()
		{
		}
		
		/// <summary>
		/// Not virtual, so every tab page takes part in validation.
		/// </summary>
		public bool AllowControlValidation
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
		/// Validation goes only to direct IDxControl children that allow it.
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
