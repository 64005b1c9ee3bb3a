/*
 * Wraps a Crownwood Magic popup menu so it can be held among the form's IDxControl members and
 * shown at a point given in a control's own coordinates. It takes no part in validation:
 * AllowControlValidation is false and ValidateControl adds nothing, though the validation events
 * can still be raised through the On methods. Populate is an empty virtual hook.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Crownwood.Magic.Collections;
using Crownwood.Magic.Common;
using Crownwood.Magic.Menus;

using Minevan.Core.App;
using Minevan.Core.Actions;

namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxContextMenu.
	/// </summary>
	public class DxContextMenu :	PopupMenu,
									IDxControl
	{
		protected DxForm mContainerForm;
		protected IDxAction mAction;
		
		public DxContextMenu(DxForm aContainerForm)
		{
			mContainerForm =aContainerForm;
			mAction = null;
			
			base.Style = VisualStyle.IDE;
		}
		
        //
        // IDxControl Members
        //

        public DxForm ContainerForm
        {
            get
            {
                return mContainerForm;
            }
        }

        public IDxAction Action
        {
            get
            {
                return mAction;
            }
            set
            {
                mAction = value;
            }
        }

        public virtual void Populate()
        {
        }

        public bool AllowControlValidation
        {
            get
            {
                return false;
            }
        }

        public event DxControlValidateEventHandler ControlValidating;
        public event EventHandler ControlValidated;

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

        public virtual void ValidateControl(ArrayList aErrorControls)
        {
        }

        /// <summary>
        /// aPos is in aControl's client coordinates and is converted to screen coordinates, because
        /// TrackPopup places the menu on the screen; DxDataGrid passes its mouse-up point here.
        /// </summary>
        public void Show(Control aControl, Point aPos)
        {
            base.TrackPopup(aControl.PointToScreen(aPos));
        }

        /// <summary>
        /// Exposes the base MenuCommands collection under another name, so items are added to it
        /// directly.
        /// </summary>
        public MenuCommandCollection MenuItems
        {
            get
            {
                return base.MenuCommands;
            }
        }
	}
}
