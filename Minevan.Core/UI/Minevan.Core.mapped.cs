/*
 * A set of WinForms controls that implement IDxControl: each keeps the DxForm it was built for,
 * and most expose an optional IDxAction plus Populate, ValidateControl and validation-event hooks,
 * which in many classes here do nothing. DxMultipleComboBox is the most involved. It shows a label
 * and a button, and clicking either opens a borderless popup form holding a checkbox list;
 * checking items rewrites the label as a comma-separated list. DxParameterForm builds a dialog by
 * handing its control list to DxParameterPanel, which lays the controls out under generated labels
 * and reports the size the dialog needs. DxNativeForm hooks a parent form's window messages so a
 * child form's caption follows the parent's activation, and DxStatusBarPanel moves text updates
 * onto the UI thread.
 */
namespace Minevan.Core.UI {
    using Minevan.Core.Actions;
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Multi-select drop-down. The visible part is a label filled with the selected item texts plus
    /// a button docked at the right. The item list sits on a separate borderless DxForm that is
    /// positioned under the control and shown on click.
    /// </summary>
    public class DxMultipleComboBox : UserControl, IDxControl {
        /// <summary>
        /// Lives on mItemsForm, not in this control's Controls collection, so the Populate and
        /// ValidateControl loops below never reach it.
        /// </summary>
        protected DxListView mItemsListView;
        protected DxForm mContainerForm;
        protected IDxAction mAction;
        protected DxForm mItemsForm;
        protected DxLabel mShowedTextLabel;
        protected cboButton mClickButton;
        /// <summary>
        /// A single instance that the AllSelectionEnabled setter inserts at index 0 and removes
        /// again, so toggling the setting reuses the same item and keeps its state.
        /// </summary>
        protected ListViewItem mAllListViewItem;
        /// <summary>
        /// Zero means no limit: the popup grows to fit every item.
        /// </summary>
        protected int mMaxDropDownItems = 0;
        protected bool mAllSelectionEnabled = false;
        protected bool mShowIcons = false;

        public event DxControlValidateEventHandler ControlValidating;

        public event EventHandler ControlValidated;

        public DxMultipleComboBox(DxForm aContainerForm) : base() {
            this.mContainerForm = aContainerForm;
            this.mShowedTextLabel = new DxLabel(aContainerForm);
            this.mClickButton = new cboButton();
            this.mAction = null;

            this.mShowedTextLabel.Dock = DockStyle.Fill;
            this.mShowedTextLabel.BackColor = SystemColors.Menu;
            this.mShowedTextLabel.Text = "";
            this.mShowedTextLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mShowedTextLabel.Click += new EventHandler(this.ProcessClick);

            this.mClickButton.Dock = DockStyle.Right;
            this.mClickButton.Text = ">";
            this.mClickButton.TextAlign = ContentAlignment.MiddleCenter;
            this.mClickButton.Width = 20;
            this.mClickButton.Click += new EventHandler(this.ProcessClick);

            this.mItemsForm = new DxForm();
            this.mItemsForm.StartPosition = FormStartPosition.Manual;
            this.mItemsForm.AutoScroll = true;
            this.mItemsForm.FormBorderStyle = FormBorderStyle.None;
            this.mItemsForm.ShowInTaskbar = false;
            // The popup hides itself when it loses activation, so clicking anywhere else closes
            // it.
            this.mItemsForm.Activated += new EventHandler(this.mItemsForm_Activated);
            this.mItemsForm.Deactivate += new EventHandler(this.mItemsForm_Deactivate);
            this.mItemsListView = new DxListView(this.mItemsForm);
            this.mItemsListView.Dock = DockStyle.Fill;
            this.mItemsListView.ItemCheck += new ItemCheckEventHandler(this.mItemsListView_ItemCheck);
            this.mItemsListView.CheckBoxes = true;
            this.mItemsListView.Scrollable = true;
            this.mItemsListView.View = View.Details;

            this.mItemsListView.HeaderStyle = ColumnHeaderStyle.None;
            this.mAllListViewItem = new ListViewItem("(Todos)");

            this.Controls.Add(this.mShowedTextLabel);
            this.Controls.Add(this.mClickButton);
            this.mItemsForm.Controls.Add(this.mItemsListView);
            // Replaces the Menu colour set above so the label matches the list background.
            this.mShowedTextLabel.BackColor = mItemsListView.BackColor;
            this.AllSelectionEnabled = true;
        }
        public DxForm ContainerForm {
            get {
                return this.mContainerForm;
            }
        }

        public IDxAction Action {
            get {
                return this.mAction;
            }
            set {
                this.mAction = value;
            }
        }
        /// <summary>
        /// Forwards Populate only to direct children that implement IDxControl, meaning the label
        /// and button; items in the popup list are not touched.
        /// </summary>
        public virtual void Populate() {
            foreach (Control ctrl in Controls) {
                if (ctrl is IDxControl) {
                    ((IDxControl)ctrl).Populate();
                }
            }
        }
        /// <summary>
        /// Always true, so a container that checks this flag will always call ValidateControl here.
        /// </summary>
        public virtual bool AllowControlValidation {
            get {
                return true;
            }
        }
        public virtual void OnControlValidating(DxControlValidateEventArgs aEvent) {
            if (this.ControlValidating != null) {
                this.ControlValidating(this, aEvent);
            }
        }

        public virtual void OnControlValidated(EventArgs aEvent) {
            if (this.ControlValidated != null) {
                this.ControlValidated(this, aEvent);
            }
        }

        /// <summary>
        /// Validates only direct children that implement IDxControl and allow validation; it adds
        /// no error of its own for the selection.
        /// </summary>
        public virtual void ValidateControl(ArrayList aErrorControls) {
            foreach (Control ctrl in Controls) {
                if (ctrl is IDxControl) {
                    IDxControl lControl = (IDxControl)ctrl;
                    if (lControl.AllowControlValidation) {
                        lControl.ValidateControl(aErrorControls);
                    }
                }
            }
        }

        /// <summary>
        /// Positions, sizes and shows the popup just under this control, with the list's last
        /// column stretched to fill the width. The list must have at least one column before this
        /// runs, because the last column is indexed as Columns.Count - 1.
        /// </summary>
        private void ProcessClick(object sender, EventArgs e) {
            // PointToScreen treats the point as client coordinates, so subtracting Left and Top
            // again leaves the screen position of this control's origin; adding Height places the
            // popup directly below it.
            Point pt = this.PointToScreen(new Point(this.Left, this.Top));
            this.mItemsForm.Left = pt.X - this.Left;
            this.mItemsForm.Top = pt.Y + this.Height - this.Top;
            this.mItemsForm.Width = this.Width;
            int ColumnsTotalWidth = 0;
            foreach (ColumnHeader header in mItemsListView.Columns) {
                ColumnsTotalWidth += header.Width;
            }
            int newHeight = 0;
            int newMaxDropDownHeight = 0;
            // Adds each item's height plus 1 to the full height. When a limit applies, it also
            // adds height plus 5 for only the first mMaxDropDownItems items. For example, with 10
            // items 17 pixels high and a limit of 4, the limited height is 4 × 22 = 88.
            for (int i = 0; i < mItemsListView.Items.Count; i++) {
                ListViewItem item = mItemsListView.Items[i];
                newHeight += item.Bounds.Height + 1;
                if (((this.mMaxDropDownItems != 0) && (this.mMaxDropDownItems < mItemsListView.Items.Count)) && (i < this.mMaxDropDownItems)) {
                    newMaxDropDownHeight += item.Bounds.Height + 5;
                }
            }
            // Without a limit (or with a limit at least the item count), the full height is used
            // and the last column gets 15 extra pixels. For example, with Width 200, columns
            // totalling 150 and a last column of 100, the new width is 100 + (200 - 150 - 22) + 15
            // = 143; the limited branch gives 128.
            if ((this.mMaxDropDownItems == 0) || (this.mMaxDropDownItems >= mItemsListView.Items.Count)) {
                mItemsListView.Columns[(mItemsListView.Columns.Count - 1)].Width = mItemsListView.Columns[(mItemsListView.Columns.Count - 1)].Width + ((this.Width - ColumnsTotalWidth) - 0x16) + 15;
                this.mItemsForm.Height = newHeight;
            } else {
                mItemsListView.Columns[(mItemsListView.Columns.Count - 1)].Width = mItemsListView.Columns[(mItemsListView.Columns.Count - 1)].Width + ((this.Width - ColumnsTotalWidth) - 0x16);
                this.mItemsForm.Height = newMaxDropDownHeight;
            }
            // Show is not modal, so this returns at once; the popup then stays open until its
            // Deactivate handler hides it.
            this.mItemsForm.Show();
        }
        /// <summary>
        /// Set while an ordinary item is being handled, so the nested ItemCheck raised by
        /// unchecking item 0 returns at once instead of unchecking every item.
        /// </summary>
        bool isFirstChecked = false;
        /// <summary>
        /// ItemCheck fires before the item's Checked state changes. So e.NewValue gives the coming
        /// state, and the item at e.Index is still missing from CheckedItems when being checked but
        /// still present when being unchecked.
        /// </summary>
        private void mItemsListView_ItemCheck(object sender, ItemCheckEventArgs e) {
            bool isChecked = e.NewValue == CheckState.Checked;
            if (this.mAllSelectionEnabled && (e.Index == 0)) {
                if (isFirstChecked)
                    return;
                if (this.mItemsListView.Items.Count > 1) {
                    for (int i = 1; i < this.mItemsListView.Items.Count; i++) {
                        ListViewItem item = this.mItemsListView.Items[i];
                        if (item.Checked != isChecked) {
                            item.Checked = isChecked;
                        }
                    }

                }
                return;
            }
            isFirstChecked = true;
            if (this.mAllSelectionEnabled && this.mItemsListView.Items[0].Checked) {
                this.mItemsListView.Items[0].Checked = false;
            }

            this.mShowedTextLabel.Text = "";
            foreach (ListViewItem lCheckedItem in this.mItemsListView.CheckedItems) {
                if (!this.mAllSelectionEnabled || (lCheckedItem.Index != 0)) {
                    // When checking, every already-checked item is listed and the new item is
                    // appended after the loop. When unchecking, the item at e.Index is still in
                    // CheckedItems, so it is left out by its index.
                    if (isChecked)
                        this.mShowedTextLabel.Text = this.mShowedTextLabel.Text + lCheckedItem.Text + ", ";
                    else if (this.mItemsListView.Items.IndexOf(lCheckedItem) != e.Index)
                        this.mShowedTextLabel.Text = this.mShowedTextLabel.Text + lCheckedItem.Text + ", ";
                }
            }
            if (isChecked)
                this.mShowedTextLabel.Text = this.mShowedTextLabel.Text + this.mItemsListView.Items[e.Index].Text + ", ";
            // Cuts the trailing ", ": for example "A, B, " becomes "A, B". An empty text is left
            // alone, so unchecking the last item leaves a blank label.
            if (((mShowedTextLabel.Text != null) && (this.mShowedTextLabel.Text.Length > 0)))
                this.mShowedTextLabel.Text = this.mShowedTextLabel.Text.Substring(0, this.mShowedTextLabel.Text.Length - 2);
            isFirstChecked = false;
        }
        private void mItemsForm_Activated(object sender, EventArgs e) {
            this.mItemsForm.Visible = true;
        }
        private void mItemsForm_Deactivate(object sender, EventArgs e) {
            this.mItemsForm.Visible = false;
        }

        /// <summary>
        /// Changing the value rewrites ImageIndex only for items already in the list; items added
        /// later are not updated by this setter.
        /// </summary>
        public bool ShowIcons {
            get {
                return this.mShowIcons;
            }
            set {
                if (this.mShowIcons != value) {
                    this.mShowIcons = value;
                    for (int i = 0; i < this.mItemsListView.Items.Count; i++) {
                        if ((!this.AllSelectionEnabled || (i != 0))) {
                            ListViewItem item = this.mItemsListView.Items[i];
                            if (value) {
                                if (this.AllSelectionEnabled)
                                    item.ImageIndex = i - 1;
                                else
                                    item.ImageIndex = i;
                            } else
                                item.ImageIndex = -1;
                        }
                    }
                }
            }
        }

        public bool AllSelectionEnabled {
            get {
                return this.mAllSelectionEnabled;
            }
            set {
                if (this.mAllSelectionEnabled != value) {
                    if (value) {
                        this.mItemsListView.Items.Insert(0, this.mAllListViewItem);
                    } else {
                        this.mItemsListView.Items.RemoveAt(0);
                    }
                    this.mAllSelectionEnabled = value;
                }
            }
        }
        public int MaxDropDownItems {
            get {
                return this.mMaxDropDownItems;
            }
            set {
                this.mMaxDropDownItems = value;
            }
        }
        public DxListView ItemsListView {
            get {
                return this.mItemsListView;
            }
        }
    }

    /// <summary>
    /// Attaches to the child's parent form window through NativeWindow. Every message is passed to
    /// the default procedure, and when the parent's non-client activation changes, the same
    /// WM_NCACTIVATE is sent to the child. The child's caption then looks active or inactive
    /// together with the parent.
    /// </summary>
    public class DxNativeForm : NativeWindow {
        private Form mParent;
        private Form mChild;

        public DxNativeForm(Form aChild) : base() {
            // With no ParentForm, nothing is attached and both fields stay null. Any exception
            // while attaching is caught, leaving the instance unattached.
            if (aChild.ParentForm != null) {
                try {
                    this.mParent = aChild.ParentForm;
                    this.mChild = aChild;
                    this.mChild.HandleDestroyed += new EventHandler(this.OnHandleDestroyed);
                    // AssignHandle routes the parent's messages through WndProc below. The
                    // immediate ActivateChild call starts the child in the active state.
                    base.AssignHandle(this.mParent.Handle);
                    this.ActivateChild(true);
                } catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Detaches from the parent window once the child's handle is gone, so later parent
        /// messages are no longer forwarded.
        /// </summary>
        private void OnHandleDestroyed(object aSource, EventArgs aEvent) {
            this.ReleaseHandle();
        }

        /// <summary>
        /// DefWndProc runs first, so the parent keeps its normal handling. For WM_NCACTIVATE, a
        /// nonzero WParam means active, and Convert.ToBoolean maps nonzero to true.
        /// </summary>
        protected override void WndProc(ref Message m) {
            base.DefWndProc(ref m);
            switch (m.Msg) {
                case NativeMethods.WM_NCACTIVATE:
                    ActivateChild(Convert.ToBoolean(m.WParam.ToInt32()));
                    return;
            }
            return;
        }

        /// <summary>
        /// Sends WM_NCACTIVATE to the child with WParam 1 for active or 0 for inactive, and skips
        /// it once the child is disposed.
        /// </summary>
        internal void ActivateChild(bool aActive) {
            if (!this.mChild.IsDisposed) {
                NativeMethods.SendMessage(this.mChild.Handle, Convert.ToUInt32(NativeMethods.WM_NCACTIVATE), new IntPtr(Convert.ToInt32(aActive)), IntPtr.Zero);
            }
        }
    }

    /// <summary>
    /// NumericUpDown that can add a range error to a shared error list when marked Mandatory.
    /// </summary>
    public class DxNumericUpDown : NumericUpDown, IDxControl {
        protected DxForm mContainerForm;
        protected IDxAction mAction;

        public event DxControlValidateEventHandler ControlValidating;

        public event EventHandler ControlValidated;

        protected bool mMandatory;
        /// <summary>
        /// Defaults to false, so a container that checks AllowControlValidation (as
        /// DxMultipleComboBox does) skips this control unless it is set to true.
        /// </summary>
        protected bool mAllowControlValidation;

        public DxNumericUpDown(DxForm aContainerForm) : base() {
            mContainerForm = aContainerForm;
            mAction = null;
        }

        public DxForm ContainerForm {
            get {
                return this.mContainerForm;
            }
        }

        public IDxAction Action {
            get {
                return mAction;
            }
            set {
                this.mAction = value;
            }
        }

        public void Populate() {
        }

        public bool AllowControlValidation {
            get {
                return mAllowControlValidation;
            }
            set {
                mAllowControlValidation = value;
            }
        }

        public virtual void OnControlValidating(DxControlValidateEventArgs aEvent) {
            if (this.ControlValidating != null) {
                this.ControlValidating(this, aEvent);
            }
        }

        public virtual void OnControlValidated(EventArgs aEvent) {
            if (this.ControlValidated != null) {
                this.ControlValidated(this, aEvent);
            }
        }

        /// <summary>
        /// Adds an error only when Mandatory is set and Value is outside Minimum..Maximum. The
        /// descriptor gets this control, the format text and an argument array holding its Name.
        /// </summary>
        public virtual void ValidateControl(ArrayList aErrorControls) {
            if (this.mMandatory && ((this.Value < this.Minimum) || (this.Value > this.Maximum))) {
                aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "{0} no está en rango válido.", new object[] { this.Name }));
            }
        }

        public bool Mandatory {
            get {
                return this.mMandatory;
            }
            set {
                this.mMandatory = value;
            }
        }

    }

    /// <summary>
    /// Dialog whose body is a DxParameterPanel built from the supplied controls, with a button
    /// panel below. After it closes, the caller reads OkPressed to tell a confirmed OK from a
    /// cancel or close.
    /// </summary>
    public class DxParameterForm : DxForm {
        protected IList mControlList;
        protected DxParameterPanel mParameterPanel;
        protected DxButtonPanel mButtonPanel;
        protected bool mOkPressed;

        public DxParameterForm(IList aControlList) {
            mControlList = aControlList;
            InitControl();
        }

        private void InitControl() {
            this.mOkPressed = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowInTaskbar = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            // 0x10 (16) is the Y offset of the first parameter row inside the panel.
            this.mParameterPanel = new DxParameterPanel(this, mControlList, 0x10);
            mParameterPanel.Dock = DockStyle.Fill;
            Controls.Add(mParameterPanel);
            mButtonPanel = new DxButtonPanel(this, true, false, false, true);
            mButtonPanel.OkButton.Click += new EventHandler(this.ProcessOkButtonClick);
            Controls.Add(mButtonPanel);

            // The client size is computed from the panel's layout extents, so the panel must be
            // fully built before this point. Height is MaxY plus the button panel height plus a
            // 5-pixel margin; width is MaxX plus 5.
            int newHeight = mParameterPanel.MaxY + this.mButtonPanel.Height + 5;
            int newWidth = mParameterPanel.MaxX + 5;
            this.ClientSize = new Size(newWidth, newHeight);
            this.AcceptButton = mButtonPanel.OkButton;
            this.CancelButton = mButtonPanel.CancelButton;
            this.CenterToScreen();
        }

        /// <summary>
        /// Closes with OkPressed set only when Validate(true) returns true; otherwise the dialog
        /// stays open and OkPressed stays false.
        /// </summary>
        protected void ProcessOkButtonClick(object aSource, EventArgs aEvent) {
            if (Validate(true)) {
                this.mOkPressed = true;
                this.Close();
            }
        }
        public IList ControlList {
            get {
                return this.mControlList;
            }
        }

        public bool OkPressed {
            get {
                return this.mOkPressed;
            }
        }

    }

    /// <summary>
    /// Lays out the given controls as one row each, with a name label on the left. It records the
    /// right-most and bottom-most extents so the owning form can size itself.
    /// </summary>
    public class DxParameterPanel : DxPanel {
        protected IList mControlList;
        protected int mInitialY;

        protected int mMaxX;
        protected int mMaxY;

        public DxParameterPanel(DxForm aContainerForm, IList aControlList, int aInitialY) : base(aContainerForm) {
            mControlList = aControlList;
            mInitialY = aInitialY;
            InitParameterPanel();
        }

        protected void InitParameterPanel() {
            mMaxX = 0;
            mMaxY = 0;
            int nParameter = mControlList.Count;
            int currentY = mInitialY;
            int maxlabelwidth = 0;
            Control ctrl;
            // First pass: stacks rows downward from mInitialY with an 8-pixel gap and labels 2
            // pixels lower than their control. Each label reads its control's Name plus ":". Each
            // control is added to this panel at a provisional Left of 60 while the widest label
            // width is tracked.
            for (int lcv = 0; lcv < nParameter; lcv++) {
                ctrl = (Control)mControlList[lcv];
                DxLabel label = new DxLabel(mContainerForm);
                label.Top = currentY + 2;
                label.Left = 8;
                label.AutoSize = true;
                label.Text = ctrl.Name + ":";
                Controls.Add(label);
                int currentWidth = label.Width;
                if (maxlabelwidth < currentWidth) {
                    maxlabelwidth = currentWidth;
                }
                ctrl.Top = currentY;
                ctrl.Left = 60;
                Controls.Add(ctrl);
                currentY += ctrl.Height + 8;
            }
            maxlabelwidth += 16;
            // Second pass: aligns every control 16 pixels right of the widest label. For example,
            // labels 40 and 55 wide put all controls at 71; a 100-wide control then gives MaxX of
            // 171.
            for (int lcv = 0; lcv < nParameter; lcv++) {
                ctrl = (Control)mControlList[lcv];
                ctrl.Left = maxlabelwidth;
                mMaxX = Math.Max(mMaxX, maxlabelwidth + ctrl.Width);
            }
            // The row advance after the last control, so MaxY includes the final 8-pixel gap. An
            // empty list gives MaxX 0 and MaxY equal to mInitialY.
            mMaxY = currentY;
        }

        public int MaxY {
            get {
                return mMaxY;
            }
        }

        public int MaxX {
            get {
                return mMaxX;
            }
        }

    }

    /// <summary>
    /// RadioButton that opts out of validation: AllowControlValidation is false and ValidateControl
    /// adds nothing.
    /// </summary>
    public class DxRadioButton : RadioButton, IDxControl {
        protected DxForm mContainerForm;
        protected IDxAction mAction;

        public event DxControlValidateEventHandler ControlValidating;

        public event EventHandler ControlValidated;

        public DxRadioButton(DxForm aContainerForm) : base() {
            this.mContainerForm = aContainerForm;
            this.mAction = null;
        }

        public DxForm ContainerForm {
            get {
                return this.mContainerForm;
            }
        }

        public IDxAction Action {
            get {
                return this.mAction;
            }
            set {
                this.mAction = value;
            }
        }

        public virtual void Populate() {
        }

        public bool AllowControlValidation {
            get {
                return false;
            }
        }

        public virtual void OnControlValidating(DxControlValidateEventArgs aEvent) {
            if (this.ControlValidating != null) {
                this.ControlValidating(this, aEvent);
            }
        }

        public virtual void OnControlValidated(EventArgs aEvent) {
            if (this.ControlValidated != null) {
                this.ControlValidated(this, aEvent);
            }
        }

        public virtual void ValidateControl(ArrayList aErrorControls) {
        }
    }

    /// <summary>
    /// One-pixel-high bordered panel used as a line, and excluded from validation by overriding
    /// AllowControlValidation.
    /// </summary>
    public class DxSeparator : DxPanel {

        public DxSeparator(DxForm aContainerForm) : base(aContainerForm) {
            this.Height = 1;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        public override bool AllowControlValidation {
            get {
                return false;
            }
        }

    }

    /// <summary>
    /// Splitter with no action: Action always returns null and has no setter, and validation is
    /// switched off.
    /// </summary>
    public class DxSplitter : Splitter, IDxControl {
        protected DxForm mContainerForm;

        public event DxControlValidateEventHandler ControlValidating;

        public event EventHandler ControlValidated;

        public DxSplitter(DxForm aContainerForm) : base() {
            this.mContainerForm = aContainerForm;
        }

        public DxForm ContainerForm {
            get {
                return this.mContainerForm;
            }
        }

        public IDxAction Action {
            get {
                return null;
            }
        }

        public virtual void Populate() {
        }

        public bool AllowControlValidation {
            get {
                return false;
            }
        }

        public virtual void OnControlValidating(DxControlValidateEventArgs aEvent) {
            if (this.ControlValidating != null) {
                this.ControlValidating(this, aEvent);
            }
        }

        public virtual void OnControlValidated(EventArgs aEvent) {
            if (this.ControlValidated != null) {
                this.ControlValidated(this, aEvent);
            }
        }

        public virtual void ValidateControl(ArrayList aErrorControls) {
        }

    }

    /// <summary>
    /// StatusBar whose Action has no setter, so it stays the null assigned in the constructor.
    /// </summary>
    public class DxStatusBar : StatusBar, IDxControl {
        private DxForm mContainerForm;
        private IDxAction mAction;

        public event DxControlValidateEventHandler ControlValidating;

        public event EventHandler ControlValidated;

        public DxStatusBar(DxForm aContainerForm) : base() {
            this.mContainerForm = aContainerForm;
            mAction = null;
        }

        public DxForm ContainerForm {
            get {
                return this.mContainerForm;
            }
        }

        public IDxAction Action {
            get {
                return this.mAction;
            }
        }

        public void Populate() {
        }

        public virtual void ValidateControl(ArrayList aErrorControls) {
        }

        public bool AllowControlValidation {
            get {
                return false;
            }
        }

        public virtual void OnControlValidating(DxControlValidateEventArgs aEvent) {
            if (this.ControlValidating != null) {
                this.ControlValidating(this, aEvent);
            }
        }

        public virtual void OnControlValidated(EventArgs aEvent) {
            if (this.ControlValidated != null) {
                this.ControlValidated(this, aEvent);
            }
        }

    }

    /// <summary>
    /// StatusBarPanel is a component rather than a control, so ContainerForm supplies the form used
    /// for cross-thread calls in SetText. The validation hooks here do nothing and never raise the
    /// declared events.
    /// </summary>
    public class DxStatusBarPanel : StatusBarPanel, IDxControl {
        protected DxForm containerForm;
        protected IDxAction action;

        public event DxControlValidateEventHandler ControlValidating;

        public event EventHandler ControlValidated;

        public DxStatusBarPanel(DxForm containerForm) : base() {
            this.containerForm = containerForm;
        }

        protected delegate void SetTextInvoker(string text);

        /// <summary>
        /// Called from a non-UI thread, this re-enters itself on the form's thread through Invoke
        /// and waits for it to finish. On that pass InvokeRequired is false, so Text is set
        /// directly; with no container form, Text is always set on the calling thread.
        /// </summary>
        public void SetText(string text) {
            if ((this.containerForm != null) && this.containerForm.InvokeRequired) {
                this.containerForm.Invoke(new SetTextInvoker(this.SetText), new object[] { text });
            } else {
                this.Text = text;
            }
        }

        public DxForm ContainerForm {
            get {
                return this.containerForm;
            }
        }

        public IDxAction Action {
            get {
                return this.action;
            }
            set {
                this.action = value;
            }
        }

        public void Populate() {
        }

        public void ValidateControl(ArrayList aErrorControls) {
        }

        public bool AllowControlValidation {
            get {
                return false;
            }
        }

        public void OnControlValidating(DxControlValidateEventArgs aEvent) {
        }

        public void OnControlValidated(EventArgs aEvent) {
        }

    }

    /// <summary>
    /// TabControl that is skipped by validation. Its OnControlValidating and OnControlValidated are
    /// empty, so the declared events are not raised through them.
    /// </summary>
    public class DxTabControl : TabControl, IDxControl {
        protected DxForm mContainerForm;
        protected IDxAction mAction;

        public event DxControlValidateEventHandler ControlValidating;

        public event EventHandler ControlValidated;

        public DxTabControl(DxForm aContainerForm) : base() {
            this.mContainerForm = aContainerForm;
        }

        public DxForm ContainerForm {
            get {
                return this.mContainerForm;
            }
        }

        public IDxAction Action {
            get {
                return this.mAction;
            }
            set {
                this.mAction = value;
            }
        }

        public void Populate() {
        }

        public virtual void ValidateControl(ArrayList aErrorControls) {
        }

        public bool AllowControlValidation {
            get {
                return false;
            }
        }

        public virtual void OnControlValidating(DxControlValidateEventArgs aEvent) {
        }

        public virtual void OnControlValidated(EventArgs aEvent) {
        }

    }

    /// <summary>
    /// TabPage with the same behaviour as DxTabControl: validation is disabled, and the
    /// event-raising methods leave ControlValidating and ControlValidated uncalled.
    /// </summary>
    public class DxTabPage : TabPage, IDxControl {
        protected DxForm mContainerForm;
        protected IDxAction mAction;

        public event DxControlValidateEventHandler ControlValidating;

        public event EventHandler ControlValidated;

        public DxTabPage(DxForm aContainerForm) : base() {
            this.mContainerForm = aContainerForm;
        }

        public DxForm ContainerForm {
            get {
                return this.mContainerForm;
            }
        }

        public IDxAction Action {
            get {
                return this.mAction;
            }
            set {
                this.mAction = value;
            }
        }

        public void Populate() {
        }

        public virtual void ValidateControl(ArrayList aErrorControls) {
        }

        public bool AllowControlValidation {
            get {
                return false;
            }
        }

        public virtual void OnControlValidating(DxControlValidateEventArgs aEvent) {
        }

        public virtual void OnControlValidated(EventArgs aEvent) {
        }

    }
}
