/*
 * Extends the Crownwood Magic docking manager so DxDockablePane panes can be added, grouped,
 * removed, shown and hidden from any thread. Each public method checks InvokeRequired on the
 * container form and, when needed, runs its Process counterpart synchronously through Invoke with
 * a matching delegate. Adding a pane stores the returned window content on the pane, and later
 * tabbing or zone placement relies on it. A Multiline switch attaches a handler that makes newly
 * created tab controls wrap their tabs.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.Actions;
using Magic = Crownwood.Magic;

namespace Minevan.Core.UI
{
	public class DxDockingManager : Magic.Docking.DockingManager, IDxControl
	{
		protected IDxAction						mAction;
		protected DxForm						mContainerForm;

		public DxDockingManager(DxContainerControl aContainerControl) : base(aContainerControl, Magic.Common.VisualStyle.IDE)
		{
			mAction = null;
			// Panes hosted inside a container control marshal their calls to that control's form.
			mContainerForm = aContainerControl.ContainerForm;
		}

		public DxDockingManager(DxForm aContainerForm) : base(aContainerForm, Magic.Common.VisualStyle.IDE)
		{
			mAction = null;
			mContainerForm = aContainerForm;
		}

		public void Add(DxDockablePane aDockablePane, DxDockablePosition aPosition)
		{
			// Invoke blocks until the UI thread has run ProcessAdd, so the pane is docked by the
			// time Add returns.
			if (mContainerForm.InvokeRequired)
				mContainerForm.Invoke(new AddInvoker(ProcessAdd), new object[] { aDockablePane, aPosition });
			else
				ProcessAdd(aDockablePane, aPosition);
		}

		private delegate void AddInvoker(DxDockablePane aDockablePane, DxDockablePosition aPosition);
		private void ProcessAdd(DxDockablePane aDockablePane, DxDockablePosition aPosition)
		{
			// The pane joins Contents first and is then docked. The window content that comes back
			// is kept on the pane for AddToDockablePane.
			Contents.Add(aDockablePane);

			// The cast picks the State member with the same underlying value, so
			// DxDockablePosition values must line up with the library's State values.
			Magic.Docking.WindowContent lWindowContent = AddContentWithState(aDockablePane, (Magic.Docking.State)aPosition);
			aDockablePane.WindowContent = lWindowContent; 
		}

		public void AddToDockablePane(DxDockablePane aTargetDockablePane, DxDockablePane aSourceDockablePane, bool aTabbed)
		{
			if (mContainerForm.InvokeRequired)
				mContainerForm.Invoke(new AddToDockablePaneInvoker(ProcessAddToDockablePane), new object[] { aTargetDockablePane, aSourceDockablePane, aTabbed });
			else
				ProcessAddToDockablePane(aTargetDockablePane, aSourceDockablePane, aTabbed);
		}
		private delegate void AddToDockablePaneInvoker(DxDockablePane aTargetDockablePane, DxDockablePane aSourceDockablePane, bool aTabbed);
		private void ProcessAddToDockablePane(DxDockablePane aTargetDockablePane, DxDockablePane aSourceDockablePane, bool aTabbed)
		{
			// In the tabbed case the source is first docked on its own at Left and then moved into
			// the target's window content, so both share one tabbed window. Add is re-entered here
			// on the UI thread and goes straight to ProcessAdd.
			if (aTabbed)
			{
				Add(aSourceDockablePane, DxDockablePosition.Left);
				AddContentToWindowContent(aSourceDockablePane, aTargetDockablePane.WindowContent);
			}
			else
			{
				// In the side-by-side case the source is inserted at index 0 of the zone that
				// holds the target's window.
				Contents.Add(aSourceDockablePane);

				AddContentToZone(aSourceDockablePane,
					((Magic.Docking.Window)aTargetDockablePane.WindowContent).ParentZone, 0); 
			}
		}

		public void RemoveDockablePane(DxDockablePane aDockablePane)
		{
			if (mContainerForm.InvokeRequired)
				mContainerForm.Invoke(new RemoveDockablePaneInvoker(ProcessRemoveDockablePane), new object[] { aDockablePane });
			else
				ProcessRemoveDockablePane(aDockablePane);
		}
		private delegate void RemoveDockablePaneInvoker(DxDockablePane aDockablePane);
		private void ProcessRemoveDockablePane(DxDockablePane aDockablePane)
		{
			// Removing a pane that is not in Contents does nothing.
			if (Contents.Contains(aDockablePane))
			{
				Contents.Remove(aDockablePane);
			}
		}

		#region IDxControl

		#region Declarations
		public event DxControlValidateEventHandler	ControlValidating;
		public event EventHandler					ControlValidated;
		#endregion

		#region Properties
		public DxForm ContainerForm
		{
			get { return mContainerForm; } 
		}

		public IDxAction Action
		{
			get { return mAction; }
			set { mAction = value; }
		}
		#endregion
		
		public virtual void Populate()
		{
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






	
		public bool ShowContent(DxDockablePane aPane)
		{
			if (mContainerForm.InvokeRequired)
				mContainerForm.Invoke(new ShowContentInvoker(ProcessShowContent), new object[] { aPane });
			else
				ProcessShowContent(aPane);

			// Returns true whatever the base call did.
			return true;
		}
		private delegate void ShowContentInvoker(DxDockablePane aPane);
		protected void ProcessShowContent(DxDockablePane aPane)
		{
			base.ShowContent(aPane);
		}

		public bool HideContent(DxDockablePane aPane)
		{
			if (mContainerForm.InvokeRequired)
				mContainerForm.Invoke(new HideContentInvoker(ProcessHideContent), new object[] { aPane });
			else
				ProcessHideContent(aPane);

			return true;
		}
		private delegate void HideContentInvoker(DxDockablePane aPane);
		protected void ProcessHideContent(DxDockablePane aPane)
		{
			base.HideContent(aPane);
		}

		protected bool mMultiline = false;
		public bool Multiline
		{
			get { return mMultiline; }
			set
			{
				// Only a real change from false to true, or true to false, touches the event, so
				// repeated sets never attach the handler twice. The -= works with a fresh delegate
				// because delegates compare by target and method.
				if (mMultiline == false)
				{
					if (value == true)
					{
						mMultiline = value;
						TabControlCreated += new TabControlCreatedHandler(ProcessNewTabControlCreated);
					}
				}
				else
				{
					if (value == false)
					{
						mMultiline = value;
						TabControlCreated -= new TabControlCreatedHandler(ProcessNewTabControlCreated);
					}
				}
			}
		}

		/// <summary>
		/// This affects only tab controls created after Multiline was turned on; tab controls that
		/// already exist keep their setting.
		/// </summary>
		protected void ProcessNewTabControlCreated(Crownwood.Magic.Controls.TabControl tabControl)
		{
			if (mMultiline == true)
			{
				tabControl.Multiline = true;
				tabControl.MultilineFullWidth = true;
			}
		}
	}
}
