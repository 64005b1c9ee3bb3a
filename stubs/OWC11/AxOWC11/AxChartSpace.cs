// Stand-in for the AxOWC11.AxChartSpace ActiveX wrapper (aximp output over the OWC11 ChartSpace; COM, Windows
// only, not served by any registry): a Control wrapping OWC11.ChartSpaceClass. Its events reach handlers
// through AxInterop.OWC11's AxChartSpaceEventMulticaster while EnableEvents is true.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxOWC11
{
	/// <summary>
	/// The ChartSpace control: properties of OWC11.ChartSpaceClass, picture export and the control's events.
	/// </summary>
	public class AxChartSpace : AxOwcControl
	{
		#region Members
		/// <summary>
		/// The component exists from construction, so every property below reads and writes it at
		/// once; the real aximp wrapper creates its OCX only together with the control's handle and
		/// throws AxHost.InvalidActiveXStateException when a property is used before that.
		/// </summary>
		private readonly OWC11.ChartSpaceClass mOcx = new OWC11.ChartSpaceClass();
		private readonly OWC11.IChartEvents mEvents;
		#endregion

		public AxChartSpace()
		{
			// The multicaster is made here and joins no connection point; the real wrapper makes
			// it in CreateSink and connects it to the OCX's IChartEvents, while in this stub only
			// the overrides below and OnDataChanged call it.
			mEvents = new AxChartSpaceEventMulticaster(this);
			AttachOcx();
		}

		#region Properties
		protected override OWC11.OwcComponent Ocx { get { return mOcx; } }

		/// <summary>Whether the control raises its events.</summary>
		public bool EnableEvents { get { return mOcx.EnableEvents; } set { mOcx.EnableEvents = value; } }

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
		public bool DisplayFieldButtons { get { return mOcx.DisplayFieldButtons; } set { mOcx.DisplayFieldButtons = value; } }
		public bool HasChartSpaceLegend { get { return mOcx.HasChartSpaceLegend; } set { mOcx.HasChartSpaceLegend = value; } }
		public bool HasChartSpaceTitle { get { return mOcx.HasChartSpaceTitle; } set { mOcx.HasChartSpaceTitle = value; } }
		public bool HasUnifiedScales { get { return mOcx.HasUnifiedScales; } set { mOcx.HasUnifiedScales = value; } }
		public int ChartWrapCount { get { return mOcx.ChartWrapCount; } set { mOcx.ChartWrapCount = value; } }
		public OWC11.ChartChartLayoutEnum ChartLayout { get { return mOcx.ChartLayout; } set { mOcx.ChartLayout = value; } }
		[Browsable(false)]
		public OWC11.ChTitle ChartSpaceTitle { get { return mOcx.ChartSpaceTitle; } }
		[Browsable(false)]
		public OWC11.ChLegend ChartSpaceLegend { get { return mOcx.ChartSpaceLegend; } }
		[Browsable(false)]
		public OWC11.ChBorder Border { get { return mOcx.Border; } }
		[Browsable(false)]
		public OWC11.ChCharts Charts { get { return mOcx.Charts; } }
		[Browsable(false)]
		public bool HasMultipleCharts { get { return mOcx.HasMultipleCharts; } }
		[Browsable(false)]
		public OWC11.ChartDataSourceTypeEnum DataSourceType { get { return mOcx.DataSourceType; } }
		#endregion

		#region Methods
		/// <summary>The chart as the bytes of an image file ("png", "gif", "jpg").</summary>
		public object GetPicture(string aFilter, int aWidth, int aHeight)
		{
			return mOcx.GetPicture(aFilter, aWidth, aHeight);
		}

		/// <summary>Writes the chart as an image file.</summary>
		public void ExportPicture(string aFileName, string aFilter, int aWidth, int aHeight)
		{
			mOcx.ExportPicture(aFileName, aFilter, aWidth, aHeight);
		}

		/// <summary>The data set changed: DataSetChange.</summary>
		protected override void OnDataChanged()
		{
			base.OnDataChanged();
			if (mOcx.EnableEvents && !Initializing)
				mEvents.DataSetChange();
		}

		/// <summary>
		/// These overrides turn WinForms input into IChartEvents calls on the multicaster while
		/// EnableEvents is true; in the real wrapper the OWC control raises these events itself
		/// through its connection point.
		/// </summary>
		protected override void OnClick(EventArgs e) { base.OnClick(e); if (mOcx.EnableEvents) mEvents.Click(); }
		protected override void OnDoubleClick(EventArgs e) { base.OnDoubleClick(e); if (mOcx.EnableEvents) mEvents.DblClick(); }
		protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); if (mOcx.EnableEvents) mEvents.MouseDown(ButtonCode(e.Button), ShiftCode(ModifierKeys), e.X, e.Y); }
		protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); if (mOcx.EnableEvents) mEvents.MouseUp(ButtonCode(e.Button), ShiftCode(ModifierKeys), e.X, e.Y); }
		protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); if (mOcx.EnableEvents) mEvents.MouseMove(ButtonCode(e.Button), ShiftCode(ModifierKeys), e.X, e.Y); }
		/// <summary>
		/// The wheel delta is cut to whole notches of 120: a delta of 240 gives 2, -120 gives -1,
		/// and any delta under 120 in size gives 0.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e) { base.OnMouseWheel(e); if (mOcx.EnableEvents) mEvents.MouseWheel(false, e.Delta / 120); }
		protected override void OnKeyDown(KeyEventArgs e) { base.OnKeyDown(e); if (mOcx.EnableEvents) mEvents.KeyDown((int)e.KeyCode, ShiftCode(e.Modifiers)); }
		protected override void OnKeyUp(KeyEventArgs e) { base.OnKeyUp(e); if (mOcx.EnableEvents) mEvents.KeyUp((int)e.KeyCode, ShiftCode(e.Modifiers)); }
		protected override void OnKeyPress(KeyPressEventArgs e) { base.OnKeyPress(e); if (mOcx.EnableEvents) mEvents.KeyPress(e.KeyChar); }
		#endregion

		#region Events
		public event EventHandler ViewChange;
		internal void RaiseOnViewChange(object aSender, EventArgs aArgs) { if (ViewChange != null) ViewChange(aSender, aArgs); }
		public event IChartEvents_AfterLayoutEventHandler AfterLayout;
		internal void RaiseOnAfterLayout(object aSender, IChartEvents_AfterLayoutEvent aArgs) { if (AfterLayout != null) AfterLayout(aSender, aArgs); }
		public event IChartEvents_AfterFinalRenderEventHandler AfterFinalRender;
		internal void RaiseOnAfterFinalRender(object aSender, IChartEvents_AfterFinalRenderEvent aArgs) { if (AfterFinalRender != null) AfterFinalRender(aSender, aArgs); }
		public event IChartEvents_AfterRenderEventHandler AfterRender;
		internal void RaiseOnAfterRender(object aSender, IChartEvents_AfterRenderEvent aArgs) { if (AfterRender != null) AfterRender(aSender, aArgs); }
		public event IChartEvents_BeforeRenderEventHandler BeforeRender;
		internal void RaiseOnBeforeRender(object aSender, IChartEvents_BeforeRenderEvent aArgs) { if (BeforeRender != null) BeforeRender(aSender, aArgs); }
		public event IChartEvents_BeforeContextMenuEventHandler BeforeContextMenu;
		internal void RaiseOnBeforeContextMenu(object aSender, IChartEvents_BeforeContextMenuEvent aArgs) { if (BeforeContextMenu != null) BeforeContextMenu(aSender, aArgs); }
		public event IChartEvents_CommandExecuteEventHandler CommandExecute;
		internal void RaiseOnCommandExecute(object aSender, IChartEvents_CommandExecuteEvent aArgs) { if (CommandExecute != null) CommandExecute(aSender, aArgs); }
		public event IChartEvents_CommandBeforeExecuteEventHandler CommandBeforeExecute;
		internal void RaiseOnCommandBeforeExecute(object aSender, IChartEvents_CommandBeforeExecuteEvent aArgs) { if (CommandBeforeExecute != null) CommandBeforeExecute(aSender, aArgs); }
		public event IChartEvents_CommandTipTextEventHandler CommandTipText;
		internal void RaiseOnCommandTipText(object aSender, IChartEvents_CommandTipTextEvent aArgs) { if (CommandTipText != null) CommandTipText(aSender, aArgs); }
		public event IChartEvents_CommandCheckedEventHandler CommandChecked;
		internal void RaiseOnCommandChecked(object aSender, IChartEvents_CommandCheckedEvent aArgs) { if (CommandChecked != null) CommandChecked(aSender, aArgs); }
		public event IChartEvents_CommandEnabledEventHandler CommandEnabled;
		internal void RaiseOnCommandEnabled(object aSender, IChartEvents_CommandEnabledEvent aArgs) { if (CommandEnabled != null) CommandEnabled(aSender, aArgs); }
		public event IChartEvents_BeforeScreenTipEventHandler BeforeScreenTip;
		internal void RaiseOnBeforeScreenTip(object aSender, IChartEvents_BeforeScreenTipEvent aArgs) { if (BeforeScreenTip != null) BeforeScreenTip(aSender, aArgs); }
		public event EventHandler SelectionChange;
		internal void RaiseOnSelectionChange(object aSender, EventArgs aArgs) { if (SelectionChange != null) SelectionChange(aSender, aArgs); }
		public event IChartEvents_MouseWheelEventHandler MouseWheelEvent;
		internal void RaiseOnMouseWheelEvent(object aSender, IChartEvents_MouseWheelEvent aArgs) { if (MouseWheelEvent != null) MouseWheelEvent(aSender, aArgs); }
		public event IChartEvents_MouseUpEventHandler MouseUpEvent;
		internal void RaiseOnMouseUpEvent(object aSender, IChartEvents_MouseUpEvent aArgs) { if (MouseUpEvent != null) MouseUpEvent(aSender, aArgs); }
		public event IChartEvents_MouseMoveEventHandler MouseMoveEvent;
		internal void RaiseOnMouseMoveEvent(object aSender, IChartEvents_MouseMoveEvent aArgs) { if (MouseMoveEvent != null) MouseMoveEvent(aSender, aArgs); }
		public event IChartEvents_MouseDownEventHandler MouseDownEvent;
		internal void RaiseOnMouseDownEvent(object aSender, IChartEvents_MouseDownEvent aArgs) { if (MouseDownEvent != null) MouseDownEvent(aSender, aArgs); }
		public event IChartEvents_BeforeKeyPressEventHandler BeforeKeyPress;
		internal void RaiseOnBeforeKeyPress(object aSender, IChartEvents_BeforeKeyPressEvent aArgs) { if (BeforeKeyPress != null) BeforeKeyPress(aSender, aArgs); }
		public event IChartEvents_BeforeKeyUpEventHandler BeforeKeyUp;
		internal void RaiseOnBeforeKeyUp(object aSender, IChartEvents_BeforeKeyUpEvent aArgs) { if (BeforeKeyUp != null) BeforeKeyUp(aSender, aArgs); }
		public event IChartEvents_BeforeKeyDownEventHandler BeforeKeyDown;
		internal void RaiseOnBeforeKeyDown(object aSender, IChartEvents_BeforeKeyDownEvent aArgs) { if (BeforeKeyDown != null) BeforeKeyDown(aSender, aArgs); }
		public event IChartEvents_KeyPressEventHandler KeyPressEvent;
		internal void RaiseOnKeyPressEvent(object aSender, IChartEvents_KeyPressEvent aArgs) { if (KeyPressEvent != null) KeyPressEvent(aSender, aArgs); }
		public event IChartEvents_KeyUpEventHandler KeyUpEvent;
		internal void RaiseOnKeyUpEvent(object aSender, IChartEvents_KeyUpEvent aArgs) { if (KeyUpEvent != null) KeyUpEvent(aSender, aArgs); }
		public event IChartEvents_KeyDownEventHandler KeyDownEvent;
		internal void RaiseOnKeyDownEvent(object aSender, IChartEvents_KeyDownEvent aArgs) { if (KeyDownEvent != null) KeyDownEvent(aSender, aArgs); }
		public event EventHandler ClickEvent;
		internal void RaiseOnClickEvent(object aSender, EventArgs aArgs) { if (ClickEvent != null) ClickEvent(aSender, aArgs); }
		public event EventHandler DblClick;
		internal void RaiseOnDblClick(object aSender, EventArgs aArgs) { if (DblClick != null) DblClick(aSender, aArgs); }
		public event EventHandler DataSetChange;
		internal void RaiseOnDataSetChange(object aSender, EventArgs aArgs) { if (DataSetChange != null) DataSetChange(aSender, aArgs); }
		#endregion
	}
}
