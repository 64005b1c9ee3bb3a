/*
 * A menu command tied to a container form that runs an optional action when clicked and raises
 * Popup when its submenu starts to open. The click passes the action a tag: the item's own Tag,
 * or, if the form's focused control is a DxTreeView, that tree's selected node's Tag. An exception
 * from the action goes to the application's exception handler along with the container form.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using Crownwood.Magic.Collections;
using Minevan.Core.App;
using Minevan.Core.Actions;

namespace Minevan.Core.UI
{
	public class DxMenuItem : Crownwood.Magic.Menus.MenuCommand, IDxControl
	{
		protected DxForm mContainerForm;
		protected IDxAction mAction;

		public event EventHandler Popup;

		public event DxControlValidateEventHandler ControlValidating;
		public event EventHandler ControlValidated;

		public DxMenuItem(DxForm aContainerForm) : base ()
		{
			this.mContainerForm = aContainerForm;
			this.mAction = null;
		}

		public DxMenuItem(DxForm aContainerForm, object aTag) : base ()
		{
			this.mContainerForm = aContainerForm;
			this.mAction = null;

			Tag = aTag;
		}

		public DxForm ContainerForm {
			get {
				return mContainerForm;
			}
		}

		public IDxAction Action {
			get {
				return mAction;
			}
			set {
				mAction = value;
			}
		}

		public virtual void Populate()
		{
		}

		/// <summary>
		/// Menu items take no part in control validation; ValidateControl is empty.
		/// </summary>
		public bool AllowControlValidation {
			get { return false; }
		}

		public virtual void OnControlValidating(DxControlValidateEventArgs aEvent)
		{
			if (ControlValidating != null) {
				ControlValidating(this, aEvent);
			}
		}

		public virtual void OnControlValidated(EventArgs aEvent)
		{
			if (ControlValidated != null) {
				ControlValidated(this, aEvent);
			}
		}

		public virtual void ValidateControl(ArrayList aErrorControls)
		{
		}

		public override void OnClick(EventArgs aEvent)
		{
			base.OnClick(aEvent);

			if (mAction != null) {
				try	{
					Control tFocusedControl = ContainerForm.FocusedControl;
					object tTag = Tag;
					TreeNode tNode = null;
					// The tree-view case applies even when no node is selected, so the action then
					// gets null rather than the item's Tag.
					if (tFocusedControl is DxTreeView) {
						tNode = ((DxTreeView)tFocusedControl).SelectedNode;
						tTag = (tNode == null ? null : tNode.Tag);
					}
					mAction.Execute(this, tTag);
				} catch (Exception ex) {
					DxApplication.Application.ProcessException(mContainerForm, ex);
				}
			}
		}

		public override void OnPopupStart()
		{
			base.OnPopupStart();
			OnPopup(new EventArgs());
		}

		protected virtual void OnPopup(EventArgs aEvent)
		{
			if (Popup != null) {
				Popup(this, aEvent);
			}
		}

		public MenuCommandCollection MenuItems {
			get { return MenuCommands; }
		}
	
	}
}
