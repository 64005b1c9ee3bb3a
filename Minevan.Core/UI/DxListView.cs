/*
 * Provides a single-selection, full-row list view tied to an owning DxForm that can hold a launch
 * action, take part in form validation and accept items from any thread. When Mandatory is set,
 * ValidateControl reports an empty list to the caller's error list. AddItem and RemoveItem move
 * onto the UI thread before touching Items. Mandatory has an effect only through ValidateControl.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Minevan.Core.UI
{
    public class DxListView : System.Windows.Forms.ListView, IDxControl
	{
        #region Fields
        protected DxForm mContainerForm;
        protected Actions.IDxAction mAction;
        protected bool mAllowControlValidation;
        protected bool mMandatory;
        #endregion

        #region Constructor

        /// <summary>
        /// Starts with no action, validation off and not mandatory. MultiSelect false means at most
        /// one item is selected at a time.
        /// </summary>
        public DxListView(DxForm aContainerForm)
		{
            mContainerForm = aContainerForm;
            mAction = null;
            mAllowControlValidation = false;
            mMandatory = false;
            this.FullRowSelect = true;
		    this.MultiSelect = false;
            this.ItemCheck += new ItemCheckEventHandler(ProcessItemCheck);

		}

        #endregion

        #region Properties
        #region Container
        public DxForm ContainerForm
        {
            get
            {
                return mContainerForm;
            }
        }

        #endregion

        #region Mandatory

        /// <summary>
        /// When true, ValidateControl flags the list while Items.Count is zero. The flag does not
        /// stop items from being removed.
        /// </summary>
        public bool Mandatory
        {
			get
            {
                return mMandatory;
            }
            set
            {
                mMandatory = value;
            }
        }
        #endregion
        #region Launch Action

        public Actions.IDxAction Action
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
        #endregion
        #region Control validation

        /// <summary>
        /// Defaults to false. ValidateControl does not read this value itself; the list only
        /// reports it as set.
        /// </summary>
        public bool AllowControlValidation
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return mAllowControlValidation;
            }
            set
            {
                mAllowControlValidation = value;
            }
        }

        #endregion
        #endregion Properties
        #region Methods

        #region Control validation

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
        public event DxListModified CheckedListModified;
        public event DxListModified CheckedIndicesModified;

        public virtual void Populate() { }



        /// <summary>
        /// Adds one descriptor holding this control, a format message and the control's Name as its
        /// single argument. For example, a list named lstRoutes that is Mandatory and has no items
        /// yields one error; in every other case nothing is added.
        /// </summary>
        public virtual void ValidateControl(System.Collections.ArrayList aErrorControls)
        {
            if(this.mMandatory && Items.Count == 0)
            {
                aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "{0} debe tener al menos un ítem", new object[]{this.Name}));
            }
        }


        /// <summary>
        /// Invoke blocks until the UI thread has added the item, so a worker-thread caller finds it
        /// in Items on return. ProcessItemInvoker wraps ProcessAddItem for that switch of threads.
        /// </summary>
        public void AddItem(ListViewItem aItem)
        {
            if (this.InvokeRequired)
            {
                ProcessItemInvoker lInvoker = new ProcessItemInvoker(this.ProcessAddItem);
                this.Invoke(lInvoker, new object[] { aItem });
            }
            else
            {
                ProcessAddItem(aItem);
            }
        }

        /// <summary>
        /// Mirrors AddItem: the removal runs on the UI thread and is finished before the method
        /// returns.
        /// </summary>
        public void RemoveItem(ListViewItem aItem)
        {
            if (this.InvokeRequired)
            {
                ProcessItemInvoker lInvoker = new ProcessItemInvoker(this.ProcessRemoveItem);
                this.Invoke(lInvoker, new object[] { aItem });
            }
            else
            {
                ProcessRemoveItem(aItem);
            }
        }

        protected void ProcessAddItem(ListViewItem aItem)
        {
            Items.Add(aItem);
        }

        protected void ProcessRemoveItem(ListViewItem aItem)
        {
            Items.Remove(aItem);
        }

        #endregion

        #region Item Check

        protected void ProcessItemCheck(object sender,ItemCheckEventArgs e)
        {
        }

        #endregion Item Check
        #endregion

        protected delegate void ProcessItemInvoker(ListViewItem aItem);
	}
}
