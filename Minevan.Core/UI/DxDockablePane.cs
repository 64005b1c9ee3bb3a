/*
 * Wraps a Crownwood Magic docking content as an IDxControl pane bound to one DxDockingManager, and
 * takes its container form from that manager. The manager sets WindowContent when it docks the
 * pane, and later tabbing or zone placement reads it back. Showing and hiding go through the
 * manager, so the change runs on the form's thread.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Minevan.Core.Actions;
using Magic = Crownwood.Magic;

namespace Minevan.Core.UI
{
	public class DxDockablePane : Magic.Docking.Content, IDxControl
	{
		protected DxDockingManager					mDockingManager;
		protected IDxAction							mAction;
		protected Magic.Docking.WindowContent		mWindowContent;

		public DxDockablePane(DxDockingManager aDockingManager) : base(aDockingManager)
		{
			mDockingManager = aDockingManager;
			mAction = null;
			mWindowContent = null;

			// Initial display size given to the docking library: 250 wide by 100 high.
			DisplaySize = new Size(250, 100);
		}

		#region IDxControl

		#region Declarations
		public event DxControlValidateEventHandler	ControlValidating;
		public event EventHandler					ControlValidated;
		#endregion Declarations

		#region Properties
		public DxForm ContainerForm
		{
			get { return mDockingManager.ContainerForm; } 
		}

		public IDxAction Action
		{
			get { return mAction; }
			set { mAction = value; }
		}
		#endregion Properties
		
		public virtual void Populate()
		{
			// Only a hosted control that is itself an IDxControl is populated; any other control
			// is left untouched.
			if (Control is IDxControl)
			{
				((IDxControl)Control).Populate();
			}
		}

		public bool AllowControlValidation
		{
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



		/// <summary>
		/// This stays null until DxDockingManager.Add docks the pane. AddToDockablePane
		/// dereferences it when this pane is the target, so a target must be added first.
		/// </summary>
		public Magic.Docking.WindowContent WindowContent
		{
			get { return mWindowContent; }
			set { mWindowContent = value; }
		}

		public bool Visible
		{
			get { return base.Visible; }
			// Writes do not set base.Visible directly; they call the manager's ShowContent or
			// HideContent, which marshal onto the container form's thread.
			set
			{ 
				if (value)
					mDockingManager.ShowContent(this);
				else
					mDockingManager.HideContent(this);
			}
		}



	}
}
