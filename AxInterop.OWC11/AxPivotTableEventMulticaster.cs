/*
 * Turns the pivot control's COM event callbacks into .NET events on an AxPivotTable.
 * AxPivotTableEventMulticaster implements OWC11.IPivotControlEvents. For each callback it wraps
 * the arguments in the matching IPivotControlEvents_*Event class, or in a new System.EventArgs
 * when the callback has no arguments. It then passes that object to the parent's RaiseOn method,
 * with the parent as sender. The event classes only hold data: their public fields mirror the
 * callback parameters in the same order. The multicaster keeps no state besides its parent, so
 * every callback is independent and builds a fresh argument object on each call.
 */
namespace AxOWC11 {
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;
    
    
    /// <summary>
    /// Argument holder for BeforeScreenTip; both values are stored exactly as the callback received
    /// them, with no checks, so either may be null.
    /// </summary>
    public class IPivotControlEvents_BeforeScreenTipEvent {
        
        public OWC11.ByRef screenTipText;
        
        public object sourceObject;
        
        /// <summary>
        /// Parameter order must match BeforeScreenTip in the multicaster, which passes
        /// screenTipText first and sourceObject second.
        /// </summary>
        public IPivotControlEvents_BeforeScreenTipEvent(OWC11.ByRef screenTipText, object sourceObject) {
            this.screenTipText = screenTipText;
            this.sourceObject = sourceObject;
        }
    }
    
    /// <summary>
    /// Argument holder for EndEdit. accept is a plain bool copied in, while the other three are the
    /// control's ByRef arguments kept as passed.
    /// </summary>
    public class IPivotControlEvents_EndEditEvent {
        
        /// <summary>
        /// A copied value: a handler that changes it affects only this object, because EndEdit
        /// never reads e back after raising.
        /// </summary>
        public bool accept;
        
        public OWC11.ByRef finalValue;
        
        public OWC11.ByRef cancel;
        
        public OWC11.ByRef errorDescription;
        
        /// <summary>
        /// The three ByRef parameters share one type, so a swapped argument here or in the
        /// multicaster would still compile; keep the order finalValue, cancel, errorDescription.
        /// </summary>
        public IPivotControlEvents_EndEditEvent(bool accept, OWC11.ByRef finalValue, OWC11.ByRef cancel, OWC11.ByRef errorDescription) {
            this.accept = accept;
            this.finalValue = finalValue;
            this.cancel = cancel;
            this.errorDescription = errorDescription;
        }
    }
    
    /// <summary>
    /// Argument holder for StartEdit, with seven fields. The first two are plain objects and the
    /// other five are ByRef values, stored in callback order.
    /// </summary>
    public class IPivotControlEvents_StartEditEvent {
        
        public object selection;
        
        public object activeObject;
        
        public OWC11.ByRef initialValue;
        
        public OWC11.ByRef arrowMode;
        
        public OWC11.ByRef caretPosition;
        
        public OWC11.ByRef cancel;
        
        public OWC11.ByRef errorDescription;
        
        /// <summary>
        /// Five consecutive ByRef parameters share a type, so keep the order exactly as StartEdit
        /// passes it: initialValue, arrowMode, caretPosition, cancel, errorDescription.
        /// </summary>
        public IPivotControlEvents_StartEditEvent(object selection, object activeObject, OWC11.ByRef initialValue, OWC11.ByRef arrowMode, OWC11.ByRef caretPosition, OWC11.ByRef cancel, OWC11.ByRef errorDescription) {
            this.selection = selection;
            this.activeObject = activeObject;
            this.initialValue = initialValue;
            this.arrowMode = arrowMode;
            this.caretPosition = caretPosition;
            this.cancel = cancel;
            this.errorDescription = errorDescription;
        }
    }
    
    /// <summary>
    /// Argument holder for BeforeContextMenu; x and y are copied ints, while menu and cancel keep
    /// the ByRef values from the callback.
    /// </summary>
    public class IPivotControlEvents_BeforeContextMenuEvent {
        
        public int x;
        
        public int y;
        
        public OWC11.ByRef menu;
        
        public OWC11.ByRef cancel;
        
        public IPivotControlEvents_BeforeContextMenuEvent(int x, int y, OWC11.ByRef menu, OWC11.ByRef cancel) {
            this.x = x;
            this.y = y;
            this.menu = menu;
            this.cancel = cancel;
        }
    }
    
    /// <summary>
    /// Argument holder for BeforeKeyPress: the key value is copied, and cancel is the ByRef passed
    /// in.
    /// </summary>
    public class IPivotControlEvents_BeforeKeyPressEvent {
        
        public int keyAscii;
        
        public OWC11.ByRef cancel;
        
        public IPivotControlEvents_BeforeKeyPressEvent(int keyAscii, OWC11.ByRef cancel) {
            this.keyAscii = keyAscii;
            this.cancel = cancel;
        }
    }
    
    /// <summary>
    /// Argument holder for BeforeKeyUp; keyCode and shift are both int, so their order in the
    /// constructor call must not be swapped.
    /// </summary>
    public class IPivotControlEvents_BeforeKeyUpEvent {
        
        public int keyCode;
        
        public int shift;
        
        public OWC11.ByRef cancel;
        
        public IPivotControlEvents_BeforeKeyUpEvent(int keyCode, int shift, OWC11.ByRef cancel) {
            this.keyCode = keyCode;
            this.shift = shift;
            this.cancel = cancel;
        }
    }
    
    /// <summary>
    /// Argument holder for BeforeKeyDown, with the same shape and the same ordering rule as the
    /// BeforeKeyUp holder.
    /// </summary>
    public class IPivotControlEvents_BeforeKeyDownEvent {
        
        public int keyCode;
        
        public int shift;
        
        public OWC11.ByRef cancel;
        
        public IPivotControlEvents_BeforeKeyDownEvent(int keyCode, int shift, OWC11.ByRef cancel) {
            this.keyCode = keyCode;
            this.shift = shift;
            this.cancel = cancel;
        }
    }
    
    /// <summary>
    /// Argument holder for KeyPress; it carries only a copied key value and has nothing for a
    /// handler to write back.
    /// </summary>
    public class IPivotControlEvents_KeyPressEvent {
        
        public int keyAscii;
        
        public IPivotControlEvents_KeyPressEvent(int keyAscii) {
            this.keyAscii = keyAscii;
        }
    }
    
    /// <summary>
    /// Argument holder for KeyUp: two ints in callback order, keyCode then shift, with no ByRef to
    /// report back through.
    /// </summary>
    public class IPivotControlEvents_KeyUpEvent {
        
        public int keyCode;
        
        public int shift;
        
        public IPivotControlEvents_KeyUpEvent(int keyCode, int shift) {
            this.keyCode = keyCode;
            this.shift = shift;
        }
    }
    
    /// <summary>
    /// Argument holder for KeyDown, built the same way as the KeyUp holder.
    /// </summary>
    public class IPivotControlEvents_KeyDownEvent {
        
        public int keyCode;
        
        public int shift;
        
        public IPivotControlEvents_KeyDownEvent(int keyCode, int shift) {
            this.keyCode = keyCode;
            this.shift = shift;
        }
    }
    
    /// <summary>
    /// Argument holder for CommandExecute; succeeded is a copied bool, so setting it in a handler
    /// changes nothing outside this object.
    /// </summary>
    public class IPivotControlEvents_CommandExecuteEvent {
        
        public object command;
        
        public bool succeeded;
        
        public IPivotControlEvents_CommandExecuteEvent(object command, bool succeeded) {
            this.command = command;
            this.succeeded = succeeded;
        }
    }
    
    /// <summary>
    /// Argument holder for CommandBeforeExecute; the command object and the cancel ByRef are passed
    /// through exactly as received.
    /// </summary>
    public class IPivotControlEvents_CommandBeforeExecuteEvent {
        
        public object command;
        
        public OWC11.ByRef cancel;
        
        public IPivotControlEvents_CommandBeforeExecuteEvent(object command, OWC11.ByRef cancel) {
            this.command = command;
            this.cancel = cancel;
        }
    }
    
    /// <summary>
    /// Argument holder for CommandTipText; caption is the ByRef the callback supplied.
    /// </summary>
    public class IPivotControlEvents_CommandTipTextEvent {
        
        public object command;
        
        public OWC11.ByRef caption;
        
        public IPivotControlEvents_CommandTipTextEvent(object command, OWC11.ByRef caption) {
            this.command = command;
            this.caption = caption;
        }
    }
    
    /// <summary>
    /// Argument holder for CommandChecked; it pairs the command with the ByRef the callback
    /// supplied.
    /// </summary>
    public class IPivotControlEvents_CommandCheckedEvent {
        
        public object command;
        
        /// <summary>
        /// The @ prefix is required because checked is a C# keyword; the field's name is still
        /// checked.
        /// </summary>
        public OWC11.ByRef @checked;
        
        public IPivotControlEvents_CommandCheckedEvent(object command, OWC11.ByRef @checked) {
            this.command = command;
            this.@checked = @checked;
        }
    }
    
    /// <summary>
    /// Argument holder for CommandEnabled; same layout as CommandChecked, with the ByRef stored in
    /// enabled.
    /// </summary>
    public class IPivotControlEvents_CommandEnabledEvent {
        
        public object command;
        
        public OWC11.ByRef enabled;
        
        public IPivotControlEvents_CommandEnabledEvent(object command, OWC11.ByRef enabled) {
            this.command = command;
            this.enabled = enabled;
        }
    }
    
    /// <summary>
    /// Argument holder for MouseWheel; page and count are copied, bool first and then int, as the
    /// callback passes them.
    /// </summary>
    public class IPivotControlEvents_MouseWheelEvent {
        
        public bool page;
        
        public int count;
        
        public IPivotControlEvents_MouseWheelEvent(bool page, int count) {
            this.page = page;
            this.count = count;
        }
    }
    
    /// <summary>
    /// Argument holder for MouseUp. It has four int fields, all copied in callback order (button,
    /// shift, x, y), so a swap would compile without error.
    /// </summary>
    public class IPivotControlEvents_MouseUpEvent {
        
        public int button;
        
        public int shift;
        
        public int x;
        
        public int y;
        
        public IPivotControlEvents_MouseUpEvent(int button, int shift, int x, int y) {
            this.button = button;
            this.shift = shift;
            this.x = x;
            this.y = y;
        }
    }
    
    /// <summary>
    /// Argument holder for MouseMove, with the same four ints and the same ordering rule as
    /// MouseUp.
    /// </summary>
    public class IPivotControlEvents_MouseMoveEvent {
        
        public int button;
        
        public int shift;
        
        public int x;
        
        public int y;
        
        public IPivotControlEvents_MouseMoveEvent(int button, int shift, int x, int y) {
            this.button = button;
            this.shift = shift;
            this.x = x;
            this.y = y;
        }
    }
    
    /// <summary>
    /// Argument holder for MouseDown, laid out identically to MouseUp and MouseMove.
    /// </summary>
    public class IPivotControlEvents_MouseDownEvent {
        
        public int button;
        
        public int shift;
        
        public int x;
        
        public int y;
        
        public IPivotControlEvents_MouseDownEvent(int button, int shift, int x, int y) {
            this.button = button;
            this.shift = shift;
            this.x = x;
            this.y = y;
        }
    }
    
    /// <summary>
    /// Argument holder for PivotTableChange; the reason enum value is copied through unchanged.
    /// </summary>
    public class IPivotControlEvents_PivotTableChangeEvent {
        
        public OWC11.PivotTableReasonEnum reason;
        
        public IPivotControlEvents_PivotTableChangeEvent(OWC11.PivotTableReasonEnum reason) {
            this.reason = reason;
        }
    }
    
    /// <summary>
    /// Argument holder for DataChange, carrying the OWC11.PivotDataReasonEnum value the callback
    /// received.
    /// </summary>
    public class IPivotControlEvents_DataChangeEvent {
        
        public OWC11.PivotDataReasonEnum reason;
        
        public IPivotControlEvents_DataChangeEvent(OWC11.PivotDataReasonEnum reason) {
            this.reason = reason;
        }
    }
    
    /// <summary>
    /// Argument holder for ViewChange, carrying the OWC11.PivotViewReasonEnum value the callback
    /// received.
    /// </summary>
    public class IPivotControlEvents_ViewChangeEvent {
        
        public OWC11.PivotViewReasonEnum reason;
        
        public IPivotControlEvents_ViewChangeEvent(OWC11.PivotViewReasonEnum reason) {
            this.reason = reason;
        }
    }

    /// <summary>
    /// ClassInterface(ClassInterfaceType.None) means no class interface is generated for COM, so
    /// COM clients reach this object only through IPivotControlEvents. No method reads its argument
    /// object back after raising, so only changes made through ByRef fields can leave a handler.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxPivotTableEventMulticaster : OWC11.IPivotControlEvents {
        
        /// <summary>
        /// The single piece of state: it is both the object whose RaiseOn methods are called and
        /// the sender passed to them. It is set only in the constructor, and a null value would
        /// make every callback throw NullReferenceException.
        /// </summary>
        private AxPivotTable parent;
        
        /// <summary>
        /// Stores parent without checking it; the caller must pass the AxPivotTable that should
        /// raise these events.
        /// </summary>
        public AxPivotTableEventMulticaster(AxPivotTable parent) {
            this.parent = parent;
        }

        
        /// <summary>
        /// Every callback in this class follows the same two steps: wrap the arguments, then raise
        /// on the parent. Methods are virtual, so a subclass can override one to intercept or
        /// replace that forwarding.
        /// </summary>
        public virtual void BeforeScreenTip(OWC11.ByRef screenTipText, object sourceObject) {
            IPivotControlEvents_BeforeScreenTipEvent e = new IPivotControlEvents_BeforeScreenTipEvent(screenTipText, sourceObject);
            parent.RaiseOnBeforeScreenTip(parent, e);
        }
        
        /// <summary>
        /// Passes accept, finalValue, cancel and errorDescription into the holder in that order;
        /// the handler sees exactly the values the control supplied.
        /// </summary>
        public virtual void EndEdit(bool accept, OWC11.ByRef finalValue, OWC11.ByRef cancel, OWC11.ByRef errorDescription) {
            IPivotControlEvents_EndEditEvent e = new IPivotControlEvents_EndEditEvent(accept, finalValue, cancel, errorDescription);
            parent.RaiseOnEndEditEvent(parent, e);
        }
        
        /// <summary>
        /// Forwards all seven StartEdit arguments; the ByRef ones reach the handler as they were
        /// received.
        /// </summary>
        public virtual void StartEdit(object selection, object activeObject, OWC11.ByRef initialValue, OWC11.ByRef arrowMode, OWC11.ByRef caretPosition, OWC11.ByRef cancel, OWC11.ByRef errorDescription) {
            IPivotControlEvents_StartEditEvent e = new IPivotControlEvents_StartEditEvent(selection, activeObject, initialValue, arrowMode, caretPosition, cancel, errorDescription);
            parent.RaiseOnStartEditEvent(parent, e);
        }
        
        /// <summary>
        /// The coordinates are copied into the event, so a handler can read them but not change
        /// them for the control.
        /// </summary>
        public virtual void BeforeContextMenu(int x, int y, OWC11.ByRef menu, OWC11.ByRef cancel) {
            IPivotControlEvents_BeforeContextMenuEvent e = new IPivotControlEvents_BeforeContextMenuEvent(x, y, menu, cancel);
            parent.RaiseOnBeforeContextMenu(parent, e);
        }
        
        /// <summary>
        /// The three Before-key callbacks differ from KeyPress, KeyUp and KeyDown only in carrying
        /// a cancel ByRef.
        /// </summary>
        public virtual void BeforeKeyPress(int keyAscii, OWC11.ByRef cancel) {
            IPivotControlEvents_BeforeKeyPressEvent e = new IPivotControlEvents_BeforeKeyPressEvent(keyAscii, cancel);
            parent.RaiseOnBeforeKeyPress(parent, e);
        }
        
        public virtual void BeforeKeyUp(int keyCode, int shift, OWC11.ByRef cancel) {
            IPivotControlEvents_BeforeKeyUpEvent e = new IPivotControlEvents_BeforeKeyUpEvent(keyCode, shift, cancel);
            parent.RaiseOnBeforeKeyUp(parent, e);
        }
        
        public virtual void BeforeKeyDown(int keyCode, int shift, OWC11.ByRef cancel) {
            IPivotControlEvents_BeforeKeyDownEvent e = new IPivotControlEvents_BeforeKeyDownEvent(keyCode, shift, cancel);
            parent.RaiseOnBeforeKeyDown(parent, e);
        }
        
        /// <summary>
        /// No cancel is offered here; the handler gets only the copied key value.
        /// </summary>
        public virtual void KeyPress(int keyAscii) {
            IPivotControlEvents_KeyPressEvent e = new IPivotControlEvents_KeyPressEvent(keyAscii);
            parent.RaiseOnKeyPressEvent(parent, e);
        }
        
        public virtual void KeyUp(int keyCode, int shift) {
            IPivotControlEvents_KeyUpEvent e = new IPivotControlEvents_KeyUpEvent(keyCode, shift);
            parent.RaiseOnKeyUpEvent(parent, e);
        }
        
        public virtual void KeyDown(int keyCode, int shift) {
            IPivotControlEvents_KeyDownEvent e = new IPivotControlEvents_KeyDownEvent(keyCode, shift);
            parent.RaiseOnKeyDownEvent(parent, e);
        }
        
        /// <summary>
        /// The five Command callbacks each pass the command object through untouched, plus either a
        /// copied bool or a ByRef.
        /// </summary>
        public virtual void CommandExecute(object command, bool succeeded) {
            IPivotControlEvents_CommandExecuteEvent e = new IPivotControlEvents_CommandExecuteEvent(command, succeeded);
            parent.RaiseOnCommandExecute(parent, e);
        }
        
        public virtual void CommandBeforeExecute(object command, OWC11.ByRef cancel) {
            IPivotControlEvents_CommandBeforeExecuteEvent e = new IPivotControlEvents_CommandBeforeExecuteEvent(command, cancel);
            parent.RaiseOnCommandBeforeExecute(parent, e);
        }
        
        public virtual void CommandTipText(object command, OWC11.ByRef caption) {
            IPivotControlEvents_CommandTipTextEvent e = new IPivotControlEvents_CommandTipTextEvent(command, caption);
            parent.RaiseOnCommandTipText(parent, e);
        }
        
        public virtual void CommandChecked(object command, OWC11.ByRef @checked) {
            IPivotControlEvents_CommandCheckedEvent e = new IPivotControlEvents_CommandCheckedEvent(command, @checked);
            parent.RaiseOnCommandChecked(parent, e);
        }
        
        public virtual void CommandEnabled(object command, OWC11.ByRef enabled) {
            IPivotControlEvents_CommandEnabledEvent e = new IPivotControlEvents_CommandEnabledEvent(command, enabled);
            parent.RaiseOnCommandEnabled(parent, e);
        }
        
        /// <summary>
        /// Callbacks with no arguments still create a new EventArgs on each call instead of reusing
        /// a shared one.
        /// </summary>
        public virtual void DblClick() {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnDblClick(parent, e);
        }
        
        public virtual void Click() {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnClickEvent(parent, e);
        }

        /// <summary>
        /// MouseWheel keeps page before count, matching the holder's constructor.
        /// </summary>
        public virtual void MouseWheel(bool page, int count) {
            IPivotControlEvents_MouseWheelEvent e = new IPivotControlEvents_MouseWheelEvent(page, count);
            parent.RaiseOnMouseWheelEvent(parent, e);
        }
        
        /// <summary>
        /// For example, MouseUp(1, 0, 10, 20) builds an event whose button, shift, x and y are 1,
        /// 0, 10 and 20, then calls RaiseOnMouseUpEvent with parent as sender.
        /// </summary>
        public virtual void MouseUp(int button, int shift, int x, int y) {
            IPivotControlEvents_MouseUpEvent e = new IPivotControlEvents_MouseUpEvent(button, shift, x, y);
            parent.RaiseOnMouseUpEvent(parent, e);
        }
        
        public virtual void MouseMove(int button, int shift, int x, int y) {
            IPivotControlEvents_MouseMoveEvent e = new IPivotControlEvents_MouseMoveEvent(button, shift, x, y);
            parent.RaiseOnMouseMoveEvent(parent, e);
        }
        
        public virtual void MouseDown(int button, int shift, int x, int y) {
            IPivotControlEvents_MouseDownEvent e = new IPivotControlEvents_MouseDownEvent(button, shift, x, y);
            parent.RaiseOnMouseDownEvent(parent, e);
        }
        
        /// <summary>
        /// The callback name already begins with On, which is why the parent method it calls reads
        /// RaiseOnOnDisconnect.
        /// </summary>
        public virtual void OnDisconnect() {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnOnDisconnect(parent, e);
        }
        
        /// <summary>
        /// Like OnDisconnect: a new EventArgs per call, forwarded to RaiseOnOnConnect.
        /// </summary>
        public virtual void OnConnect() {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnOnConnect(parent, e);
        }
        
        /// <summary>
        /// Query and BeforeQuery carry no data, so handlers learn only that the callback happened.
        /// </summary>
        public virtual void Query() {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnQuery(parent, e);
        }
        
        public virtual void BeforeQuery() {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnBeforeQuery(parent, e);
        }
        
        /// <summary>
        /// The three change callbacks wrap their reason enum value unchanged; the holders add no
        /// interpretation of it.
        /// </summary>
        public virtual void PivotTableChange(OWC11.PivotTableReasonEnum reason) {
            IPivotControlEvents_PivotTableChangeEvent e = new IPivotControlEvents_PivotTableChangeEvent(reason);
            parent.RaiseOnPivotTableChange(parent, e);
        }
        
        public virtual void DataChange(OWC11.PivotDataReasonEnum reason) {
            IPivotControlEvents_DataChangeEvent e = new IPivotControlEvents_DataChangeEvent(reason);
            parent.RaiseOnDataChange(parent, e);
        }
        
        public virtual void ViewChange(OWC11.PivotViewReasonEnum reason) {
            IPivotControlEvents_ViewChangeEvent e = new IPivotControlEvents_ViewChangeEvent(reason);
            parent.RaiseOnViewChange(parent, e);
        }
        
        /// <summary>
        /// SelectionChange passes no selection data; a handler that needs it must get it from the
        /// sender.
        /// </summary>
        public virtual void SelectionChange() {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnSelectionChange(parent, e);
        }
    }
}
