/*
 * Wraps a link label so that a click anywhere on it runs the assigned IDxAction with the label and
 * its Tag. Clicks on a link region arrive through OnLinkClicked and clicks elsewhere through
 * OnClick, and each path runs the action once. Any exception thrown there goes to the
 * application's exception handler along with the owning form. Validation is disabled and
 * population does nothing, while the tool tip text is stored on the container form's shared
 * ToolTip.
 */
using Minevan.Core.Actions;
using Minevan.Core.App;
using System;

namespace Minevan.Core.UI
{
	public class DxLinkLabel :  System.Windows.Forms.LinkLabel, IDxControl
	{
        #region Fields

        protected Minevan.Core.UI.DxForm mContainerForm;
        protected IDxAction mAction;

        #endregion

        #region Constructor

        public DxLinkLabel(DxForm aContainerForm)
		{
            mContainerForm = aContainerForm;
            mAction = null;
		}

        #endregion

        #region Properties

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
        /// <summary>
        /// While this is null, clicks do nothing beyond the base behaviour. The constructor clears
        /// it, so it must be set after construction.
        /// </summary>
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

        #endregion

        #endregion

        #region Methods

        #region Population
        public virtual void Populate() { }

        #endregion

        #region Control validation

        /// <summary>
        /// Always false, so this label reports itself as excluded from validation, and
        /// ValidateControl adds no errors either.
        /// </summary>
        public bool AllowControlValidation
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return false;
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
        public virtual void ValidateControl(System.Collections.ArrayList aErrorControls)
        { }


        #endregion

        #endregion

        #region Event overrides
        #region Click and DoubleClick

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            try
            {
                System.Drawing.Point lPos = this.PointToClient(System.Windows.Forms.Control.MousePosition);
                // PointInLink returns null only when the cursor is outside every link, so this
                // branch skips clicks that OnLinkClicked already handles. Without the check, one
                // click on a link would run the action twice.
                if (mAction != null && this.PointInLink(lPos.X, lPos.Y) == null)
                {
                    System.Windows.Forms.Control FocusedControl = this.ContainerForm.FocusedControl;
                    object lObj = this.Tag;
                    mAction.Execute(this, lObj);
                }
            }
            catch (Exception ex)
            {
                // Catches any failure from the cursor lookup or the action, so it is reported
                // against the owning form instead of escaping the click handler.
                Minevan.Core.App.DxApplication.Application.ProcessException(mContainerForm, ex);
            }
        }

        protected override void OnLinkClicked(System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);
            try
            {
                if (mAction != null)
                {
                    System.Windows.Forms.Control FocusedControl = this.ContainerForm.FocusedControl;
                    object lObj = this.Tag;
                    mAction.Execute(this, lObj);
                }
            }
            catch (Exception ex)
            {
                Minevan.Core.App.DxApplication.Application.ProcessException(mContainerForm, ex);
            }
        }



        #endregion

        #endregion


        #region ToolTip
        public string ToolTipText
        {
            set
            {
                // Write-only: the text is held by the container form's ToolTip, so the container
                // form must be non-null before this is assigned.
                this.mContainerForm.ToolTip.SetToolTip(this, value);
            }
        }

        #endregion
	}
}
