// Stand-in for the AxOWC11.AxPivotTable ActiveX wrapper (aximp output over the OWC11 PivotTable; COM, Windows
// only, not served by any registry): a Control wrapping OWC11.PivotTableClass. Its events reach handlers
// through AxInterop.OWC11's AxPivotTableEventMulticaster, as with the real wrapper.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxOWC11
{
	/// <summary>
	/// The PivotTable control: properties of OWC11.PivotTableClass, clipboard copy and the control's events.
	/// </summary>
	public class AxPivotTable : AxOwcControl
	{
		#region Members
		private readonly OWC11.PivotTableClass mOcx = new OWC11.PivotTableClass();
		private readonly OWC11.IPivotControlEvents mEvents;
		#endregion

		public AxPivotTable()
		{
			// The multicaster is created before AttachOcx and is fed by the WinForms overrides
			// below. In the real wrapper, the COM control itself calls its event sink through a
			// connection point, so events in this stub follow WinForms input rather than the
			// control's own.
			mEvents = new AxPivotTableEventMulticaster(this);
			AttachOcx();
		}

		#region Properties
		protected override OWC11.OwcComponent Ocx { get { return mOcx; } }

		[Browsable(false)]
		public OWC11.PivotView ActiveView { get { return mOcx.ActiveView; } }
		[Browsable(false)]
		public OWC11.PivotData ActiveData { get { return mOcx.ActiveData; } }
		[Browsable(false)]
		public ADODB.Connection Connection { get { return mOcx.Connection; } }
		[Browsable(false)]
		public OWC11.ProviderType ProviderType { get { return mOcx.ProviderType; } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public msdatasrc.DataSource DataSource
		{
			get { return mOcx.DataSource; }
			set { mOcx.DataSource = value; OnDataChanged(); }
		}

		public bool DisplayToolbar { get { return mOcx.DisplayToolbar; } set { mOcx.DisplayToolbar = value; } }
		public bool DisplayOfficeLogo { get { return mOcx.DisplayOfficeLogo; } set { mOcx.DisplayOfficeLogo = value; } }
		public bool DisplayBranding { get { return mOcx.DisplayBranding; } set { mOcx.DisplayBranding = value; } }
		public bool DisplayPropertyToolbox { get { return mOcx.DisplayPropertyToolbox; } set { mOcx.DisplayPropertyToolbox = value; } }
		public bool AllowPropertyToolbox { get { return mOcx.AllowPropertyToolbox; } set { mOcx.AllowPropertyToolbox = value; } }
		public bool AllowDetails { get { return mOcx.AllowDetails; } set { mOcx.AllowDetails = value; } }
		public bool AllowCustomOrdering { get { return mOcx.AllowCustomOrdering; } set { mOcx.AllowCustomOrdering = value; } }
		public bool AutoFit { get { return mOcx.AutoFit; } set { mOcx.AutoFit = value; } }
		#endregion

		#region Methods
		/// <summary>Copies the view (aObject: the active view) to the clipboard as tab-separated text.</summary>
		public void Copy(object aObject)
		{
			// aObject is ignored in this stub: the whole view text is always copied, and an empty
			// view leaves the clipboard untouched. The real wrapper passes the argument on to the
			// control's Copy.
			string lText = mOcx.ViewText();
			if (lText.Length == 0)
				return;
			try
			{
				Clipboard.SetDataObject(lText, true);
			}
			catch (ExternalException)
			{
				// no clipboard on this display
			}
		}

		/// <summary>The data were (re)loaded: DataChange with plDataReasonRecalc.</summary>
		protected override void OnDataChanged()
		{
			base.OnDataChanged();
			if (!Initializing)
				mEvents.DataChange(OWC11.PivotDataReasonEnum.plDataReasonRecalc);
		}

		protected override void OnClick(EventArgs e) { base.OnClick(e); mEvents.Click(); }
		protected override void OnDoubleClick(EventArgs e) { base.OnDoubleClick(e); mEvents.DblClick(); }
		protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); mEvents.MouseDown(ButtonCode(e.Button), ShiftCode(ModifierKeys), e.X, e.Y); }
		protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); mEvents.MouseUp(ButtonCode(e.Button), ShiftCode(ModifierKeys), e.X, e.Y); }
		protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); mEvents.MouseMove(ButtonCode(e.Button), ShiftCode(ModifierKeys), e.X, e.Y); }
		protected override void OnMouseWheel(MouseEventArgs e) { base.OnMouseWheel(e); mEvents.MouseWheel(false, e.Delta / 120); }
		protected override void OnKeyDown(KeyEventArgs e) { base.OnKeyDown(e); mEvents.KeyDown((int)e.KeyCode, ShiftCode(e.Modifiers)); }
		protected override void OnKeyUp(KeyEventArgs e) { base.OnKeyUp(e); mEvents.KeyUp((int)e.KeyCode, ShiftCode(e.Modifiers)); }
		protected override void OnKeyPress(KeyPressEventArgs e) { base.OnKeyPress(e); mEvents.KeyPress(e.KeyChar); }
		#endregion

		#region Events
		public event IPivotControlEvents_BeforeScreenTipEventHandler BeforeScreenTip;
		internal void RaiseOnBeforeScreenTip(object aSender, IPivotControlEvents_BeforeScreenTipEvent aArgs) { if (BeforeScreenTip != null) BeforeScreenTip(aSender, aArgs); }
		public event IPivotControlEvents_EndEditEventHandler EndEditEvent;
		internal void RaiseOnEndEditEvent(object aSender, IPivotControlEvents_EndEditEvent aArgs) { if (EndEditEvent != null) EndEditEvent(aSender, aArgs); }
		public event IPivotControlEvents_StartEditEventHandler StartEditEvent;
		internal void RaiseOnStartEditEvent(object aSender, IPivotControlEvents_StartEditEvent aArgs) { if (StartEditEvent != null) StartEditEvent(aSender, aArgs); }
		public event IPivotControlEvents_BeforeContextMenuEventHandler BeforeContextMenu;
		internal void RaiseOnBeforeContextMenu(object aSender, IPivotControlEvents_BeforeContextMenuEvent aArgs) { if (BeforeContextMenu != null) BeforeContextMenu(aSender, aArgs); }
		public event IPivotControlEvents_BeforeKeyPressEventHandler BeforeKeyPress;
		internal void RaiseOnBeforeKeyPress(object aSender, IPivotControlEvents_BeforeKeyPressEvent aArgs) { if (BeforeKeyPress != null) BeforeKeyPress(aSender, aArgs); }
		public event IPivotControlEvents_BeforeKeyUpEventHandler BeforeKeyUp;
		internal void RaiseOnBeforeKeyUp(object aSender, IPivotControlEvents_BeforeKeyUpEvent aArgs) { if (BeforeKeyUp != null) BeforeKeyUp(aSender, aArgs); }
		public event IPivotControlEvents_BeforeKeyDownEventHandler BeforeKeyDown;
		internal void RaiseOnBeforeKeyDown(object aSender, IPivotControlEvents_BeforeKeyDownEvent aArgs) { if (BeforeKeyDown != null) BeforeKeyDown(aSender, aArgs); }
		public event IPivotControlEvents_KeyPressEventHandler KeyPressEvent;
		internal void RaiseOnKeyPressEvent(object aSender, IPivotControlEvents_KeyPressEvent aArgs) { if (KeyPressEvent != null) KeyPressEvent(aSender, aArgs); }
		public event IPivotControlEvents_KeyUpEventHandler KeyUpEvent;
		internal void RaiseOnKeyUpEvent(object aSender, IPivotControlEvents_KeyUpEvent aArgs) { if (KeyUpEvent != null) KeyUpEvent(aSender, aArgs); }
		public event IPivotControlEvents_KeyDownEventHandler KeyDownEvent;
		internal void RaiseOnKeyDownEvent(object aSender, IPivotControlEvents_KeyDownEvent aArgs) { if (KeyDownEvent != null) KeyDownEvent(aSender, aArgs); }
		public event IPivotControlEvents_CommandExecuteEventHandler CommandExecute;
		internal void RaiseOnCommandExecute(object aSender, IPivotControlEvents_CommandExecuteEvent aArgs) { if (CommandExecute != null) CommandExecute(aSender, aArgs); }
		public event IPivotControlEvents_CommandBeforeExecuteEventHandler CommandBeforeExecute;
		internal void RaiseOnCommandBeforeExecute(object aSender, IPivotControlEvents_CommandBeforeExecuteEvent aArgs) { if (CommandBeforeExecute != null) CommandBeforeExecute(aSender, aArgs); }
		public event IPivotControlEvents_CommandTipTextEventHandler CommandTipText;
		internal void RaiseOnCommandTipText(object aSender, IPivotControlEvents_CommandTipTextEvent aArgs) { if (CommandTipText != null) CommandTipText(aSender, aArgs); }
		public event IPivotControlEvents_CommandCheckedEventHandler CommandChecked;
		internal void RaiseOnCommandChecked(object aSender, IPivotControlEvents_CommandCheckedEvent aArgs) { if (CommandChecked != null) CommandChecked(aSender, aArgs); }
		public event IPivotControlEvents_CommandEnabledEventHandler CommandEnabled;
		internal void RaiseOnCommandEnabled(object aSender, IPivotControlEvents_CommandEnabledEvent aArgs) { if (CommandEnabled != null) CommandEnabled(aSender, aArgs); }
		public event EventHandler DblClick;
		internal void RaiseOnDblClick(object aSender, EventArgs aArgs) { if (DblClick != null) DblClick(aSender, aArgs); }
		public event EventHandler ClickEvent;
		internal void RaiseOnClickEvent(object aSender, EventArgs aArgs) { if (ClickEvent != null) ClickEvent(aSender, aArgs); }
		public event IPivotControlEvents_MouseWheelEventHandler MouseWheelEvent;
		internal void RaiseOnMouseWheelEvent(object aSender, IPivotControlEvents_MouseWheelEvent aArgs) { if (MouseWheelEvent != null) MouseWheelEvent(aSender, aArgs); }
		public event IPivotControlEvents_MouseUpEventHandler MouseUpEvent;
		internal void RaiseOnMouseUpEvent(object aSender, IPivotControlEvents_MouseUpEvent aArgs) { if (MouseUpEvent != null) MouseUpEvent(aSender, aArgs); }
		public event IPivotControlEvents_MouseMoveEventHandler MouseMoveEvent;
		internal void RaiseOnMouseMoveEvent(object aSender, IPivotControlEvents_MouseMoveEvent aArgs) { if (MouseMoveEvent != null) MouseMoveEvent(aSender, aArgs); }
		public event IPivotControlEvents_MouseDownEventHandler MouseDownEvent;
		internal void RaiseOnMouseDownEvent(object aSender, IPivotControlEvents_MouseDownEvent aArgs) { if (MouseDownEvent != null) MouseDownEvent(aSender, aArgs); }
		public event EventHandler OnDisconnect;
		internal void RaiseOnOnDisconnect(object aSender, EventArgs aArgs) { if (OnDisconnect != null) OnDisconnect(aSender, aArgs); }
		public event EventHandler OnConnect;
		internal void RaiseOnOnConnect(object aSender, EventArgs aArgs) { if (OnConnect != null) OnConnect(aSender, aArgs); }
		public event EventHandler Query;
		internal void RaiseOnQuery(object aSender, EventArgs aArgs) { if (Query != null) Query(aSender, aArgs); }
		public event EventHandler BeforeQuery;
		internal void RaiseOnBeforeQuery(object aSender, EventArgs aArgs) { if (BeforeQuery != null) BeforeQuery(aSender, aArgs); }
		public event IPivotControlEvents_PivotTableChangeEventHandler PivotTableChange;
		internal void RaiseOnPivotTableChange(object aSender, IPivotControlEvents_PivotTableChangeEvent aArgs) { if (PivotTableChange != null) PivotTableChange(aSender, aArgs); }
		public event IPivotControlEvents_DataChangeEventHandler DataChange;
		internal void RaiseOnDataChange(object aSender, IPivotControlEvents_DataChangeEvent aArgs) { if (DataChange != null) DataChange(aSender, aArgs); }
		public event IPivotControlEvents_ViewChangeEventHandler ViewChange;
		internal void RaiseOnViewChange(object aSender, IPivotControlEvents_ViewChangeEvent aArgs) { if (ViewChange != null) ViewChange(aSender, aArgs); }
		public event EventHandler SelectionChange;
		internal void RaiseOnSelectionChange(object aSender, EventArgs aArgs) { if (SelectionChange != null) SelectionChange(aSender, aArgs); }
		#endregion
	}
}
