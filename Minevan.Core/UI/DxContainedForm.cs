/*
 * Keeps its own active or inactive state for the form and keeps the title bar drawing and two
 * events in step with it. Non-client left clicks and maximizing set IsActive to true, as do clicks
 * on any child control while MonitorControlsClick is on. Minimizing and closing set it to false.
 * Each change goes through the IsActive setter, which raises Activated or Deactivate, repaints the
 * caption with WM_NCACTIVATE and, on activation, brings the form to the front.
 */
using System;
using System.Windows.Forms;

namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxContainedForm.
	/// </summary>
	public class DxContainedForm : DxForm
	{
		private EventHandler ClickHandler;
		private bool mIsActive;
		private bool mMonitorControlsClick;

		/// <summary>
		/// These declarations hide Form's own Activated and Deactivate events, so handlers attached
		/// through this type fire only on IsActive changes.
		/// </summary>
		public event EventHandler Activated;
		public event EventHandler Deactivate;

		public DxContainedForm()
		{
			Initialize();
		}

		private void Initialize()
		{
			TopLevel = true;
			mIsActive = false;
			mMonitorControlsClick = false;
			ClickHandler = new EventHandler (ControlsClickEvent);
			SizeChanged += new EventHandler(FormSizeChanged);
			Closed += new EventHandler(FormClosed);
		}

		public bool IsActive
		{
			get
			{
				return mIsActive;
			}

			set
			{
				//Bool para las comparaciones booleanas
				const bool BOOL_TRUE	= true;
				const bool BOOL_FALSE	= false;

				if (value == mIsActive)
					return;

				switch (value)
				{
					case BOOL_FALSE :
						OnDeactivated(null, new EventArgs());
						ActivateForm(false);
						break;

					case BOOL_TRUE :
						OnActivated(null, new EventArgs());
						ActivateForm(true);
						BringToFront();
						break;
				}

				// The new value is stored only after the events are raised, because OnActivated
				// and OnDeactivated test the old value and return early once it matches the new
				// one.
				mIsActive = value;
			}
		}

		public bool MonitorControlsClick
		{
			get
			{
				return mMonitorControlsClick;
			}

			set
			{	
				const bool BOOL_TRUE	= true;
				const bool BOOL_FALSE	= false;

				if (mMonitorControlsClick == value)
					return;

				mMonitorControlsClick = value;

				switch(mMonitorControlsClick)
				{
					case BOOL_FALSE :
						RemoveClickHandler(this);
						break;
					case BOOL_TRUE :
						AddClickHandler(this);
						break;
				}
			}
		}

		private void AddClickHandler(Control aControl)
		{

			RegisterClickHandler (true, aControl);
		}

		private void RemoveClickHandler(Control aControl)
		{
			RegisterClickHandler (false, aControl);
		}

		/// <summary>
		/// Walks depth-first over aControl and all its descendants; only controls present at the
		/// moment of the call are hooked or unhooked.
		/// </summary>
		private void RegisterClickHandler(bool aRegister, Control aControl)
		{
			if(aControl.Controls.Count > 0)
			{
				foreach (Control ctrl in aControl.Controls)
				{
					RegisterClickHandler(aRegister, ctrl);
				}
			}

			if(aRegister)
				aControl.Click+=ClickHandler;
			else
				aControl.Click-=ClickHandler;
		}

		public void OnActivated(object sender, System.EventArgs e)
		{
			if(mIsActive) return;

			if(Activated != null)
			{
				Activated(this, e);
			}
		}

		public void OnDeactivated(object sender, System.EventArgs e)
		{
			if(!mIsActive) return;

			if(Deactivate != null)
			{
				Deactivate(this, e);
			}
		}

		protected override void WndProc (ref Message m)
		{
			// Dependiendo del mensaje que se detecte cambia mIsActive
			// los controles utilizan WM_LBUTTONDOWN para hacer click 

			switch (m.Msg)
			{

				case NativeMethods.WM_NCLBUTTONDOWN:
					IsActive = true;
					break;
			}
			
			base.WndProc (ref m);	
		}

		private void ControlsClickEvent(object sender, EventArgs e)
		{
			// Toolbar parts are excluded, so clicking a toolbar button does not activate the form.
			if((sender is DxToolBarButton) || (sender is DxToolBar) || (sender is DxToolBarSeparator) 
				|| (sender is DxToolBarToggleButton))
				return;
			IsActive = true;
		}

		internal void ActivateForm(bool aActive)
		{
			if (IsDisposed)
				return;

			// A wParam of 1 draws the caption as active and 0 as inactive; the IsDisposed check
			// keeps Handle from being read on a disposed form.
			NativeMethods.SendMessage(Handle, Convert.ToUInt32(NativeMethods.WM_NCACTIVATE), new IntPtr(Convert.ToInt32(aActive)), new IntPtr(0));
		}

		private void FormSizeChanged(object sender, EventArgs e)
		{
			// Restoring to Normal leaves IsActive unchanged.
			switch(WindowState)
			{
				case FormWindowState.Maximized :
					IsActive = true;
					break;

				case FormWindowState.Minimized :
					IsActive = false;
					break;
			}
		}

		private void FormClosed(object sender, EventArgs e)
		{
			IsActive = false;
		}
	}
}
