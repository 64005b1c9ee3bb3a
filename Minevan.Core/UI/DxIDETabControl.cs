/*
 * Hosts a borderless tab strip on a DxForm and treats every page as a DxIDETabPage: population and
 * validation are passed on to each page in TabPages order, and pages can be removed from any
 * thread or found by their Tag. The control has no launch action of its own and always reports
 * that it takes part in validation, so a caller that walks IDxControl instances reaches the pages
 * through ValidateControl.
 */
using System;
using System.Windows.Forms;
using Crownwood.Magic.Controls;

namespace Minevan.Core.UI
{
    public class DxIDETabControl : Crownwood.Magic.Controls.TabControl, IDxControl
    {
        protected DxForm mContainerForm;

        public DxIDETabControl(DxForm aContainerForm)
        {
            mContainerForm = aContainerForm;
            BorderStyle = System.Windows.Forms.BorderStyle.None;
        }
        #region Ownership

        public DxForm ContainerForm
        {
            get
            {
                return mContainerForm;
            }
        }


        #endregion

        #region Launch Action
        public Actions.IDxAction Action
        {
            get
            {
                return null;
            }
        }

        #endregion
        #region Population
        /// <summary>
        /// Each entry of TabPages is cast to DxIDETabPage, so a page of any other type raises
        /// InvalidCastException and the pages after it are not populated.
        /// </summary>
        public virtual void Populate()
        {
            foreach (DxIDETabPage lPage in TabPages)
            {
                lPage.Populate();
            }
        }

        #endregion

        #region Control validation

        public bool AllowControlValidation
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return true;
            }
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
        public event DxControlValidateEventHandler ControlValidating;
        public event System.EventHandler ControlValidated;
        /// <summary>
        /// Pages whose AllowControlValidation is false are skipped. Each validating page appends
        /// its own error descriptors to the shared aErrorControls list, so errors build up in tab
        /// order.
        /// </summary>
        public virtual void ValidateControl(System.Collections.ArrayList aErrorControls)
        {
            foreach(DxIDETabPage lPage in TabPages)
            {
                if(lPage.AllowControlValidation)
                {
                    lPage.ValidateControl(aErrorControls);
                }
            }
        }


        #endregion

        #region thread safe functions

        delegate void RemoveTabDelegate(Crownwood.Magic.Controls.TabPage page);

        /// <summary>
        /// When called from a worker thread, the method re-enters itself on the UI thread through
        /// the blocking Invoke, so the page is already removed when the call returns. On the UI
        /// thread it removes the page directly.
        /// </summary>
        public void RemoveTab(Crownwood.Magic.Controls.TabPage page)
        {
            if (this.InvokeRequired)
            {
                RemoveTabDelegate invoker = new RemoveTabDelegate(RemoveTab);
                this.Invoke(invoker, new Object[] { page });
            }
            else
            {
                this.TabPages.Remove(page);
            }
        }

        /// <summary>
        /// Returns tab page by tag
        /// </summary>
        /// <param name="aTag"></param>
        /// <returns></returns>
        public DxIDETabPage GetTabPageByTag(object aTag)
        {
            // Returns the first page whose Tag equals aTag, or null if no page matches. aTag must
            // not be null, because Equals is called on it.
            foreach (DxIDETabPage page in TabPages)
            {
                if (aTag.Equals(page.Tag))
                {
                    return page;
                }
            }
            return null;
        }
        #endregion

    }
}
