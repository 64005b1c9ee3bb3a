#pragma warning disable 1591

namespace AxOWC11 
{

    /// <summary>
    /// Argument holder for the AfterLayout callback: the constructor copies its one parameter into
    /// the public field and does nothing else, so a null drawObject is stored as null.
    /// </summary>
    public class IChartEvents_AfterLayoutEvent 
    {
        
        public OWC11.ChChartDraw drawObject;
        
        public IChartEvents_AfterLayoutEvent(OWC11.ChChartDraw drawObject)
        {
            this.drawObject = drawObject;
        }
    }
    
    public class IChartEvents_AfterFinalRenderEvent 
    {
        
        public OWC11.ChChartDraw drawObject;
        
        public IChartEvents_AfterFinalRenderEvent(OWC11.ChChartDraw drawObject)
        {
            this.drawObject = drawObject;
        }
    }
    
    /// <summary>
    /// chartObject is typed only as object, so a handler must cast or inspect it; the constructor
    /// stores it without checking its type or null.
    /// </summary>
    public class IChartEvents_AfterRenderEvent 
    {
        
        public OWC11.ChChartDraw drawObject;

        public object chartObject;
        
        public IChartEvents_AfterRenderEvent(OWC11.ChChartDraw drawObject, object chartObject)
        {
            this.drawObject = drawObject;
            this.chartObject = chartObject;
        }
    }
    
    /// <summary>
    /// Unlike the After* holders, this one also carries cancel as the OWC11.ByRef the callback
    /// received; the constructor neither reads nor sets it, so any use of it is left to code
    /// reading the field.
    /// </summary>
    public class IChartEvents_BeforeRenderEvent 
    {
        
        public OWC11.ChChartDraw drawObject;

        public object chartObject;

        public OWC11.ByRef cancel;
        
        public IChartEvents_BeforeRenderEvent(OWC11.ChChartDraw drawObject, object chartObject, OWC11.ByRef cancel)
        {
            this.drawObject = drawObject;
            this.chartObject = chartObject;
            this.cancel = cancel;
        }
    }
    
    /// <summary>
    /// x and y are plain ints stored as given, with no range check; menu and cancel sit beside them
    /// as OWC11.ByRef values.
    /// </summary>
    public class IChartEvents_BeforeContextMenuEvent 
    {
        
        public int x;
        
        public int y;

        public OWC11.ByRef menu;

        public OWC11.ByRef cancel;
        
        public IChartEvents_BeforeContextMenuEvent(int x, int y, OWC11.ByRef menu, OWC11.ByRef cancel)
        {
            this.x = x;
            this.y = y;
            this.menu = menu;
            this.cancel = cancel;
        }
    }
    
    public class IChartEvents_CommandExecuteEvent 
    {
        
        public object command;

        /// <summary>
        /// succeeded is a by-value bool, so unlike the Before* holders this one has no ByRef slot
        /// for a handler to act on.
        /// </summary>
        public bool succeeded;
        
        public IChartEvents_CommandExecuteEvent(object command, bool succeeded)
        {
            this.command = command;
            this.succeeded = succeeded;
        }
    }
    
    public class IChartEvents_CommandBeforeExecuteEvent 
    {
        
        public object command;

        public OWC11.ByRef cancel;
        
        public IChartEvents_CommandBeforeExecuteEvent(object command, OWC11.ByRef cancel)
        {
            this.command = command;
            this.cancel = cancel;
        }
    }
    
    public class IChartEvents_CommandTipTextEvent 
    {
        
        public object command;

        public OWC11.ByRef caption;
        
        public IChartEvents_CommandTipTextEvent(object command, OWC11.ByRef caption)
        {
            this.command = command;
            this.caption = caption;
        }
    }
    
    public class IChartEvents_CommandCheckedEvent 
    {
        
        public object command;

        /// <summary>
        /// The @ prefix lets the C# keyword checked be used as a field and parameter name.
        /// </summary>
        public OWC11.ByRef @checked;
        
        public IChartEvents_CommandCheckedEvent(object command, OWC11.ByRef @checked)
        {
            this.command = command;
            this.@checked = @checked;
        }
    }
    
    public class IChartEvents_CommandEnabledEvent 
    {
        
        public object command;

        public OWC11.ByRef enabled;
        
        public IChartEvents_CommandEnabledEvent(object command, OWC11.ByRef enabled)
        {
            this.command = command;
            this.enabled = enabled;
        }
    }
    
    /// <summary>
    /// The fields are in the same order as the BeforeScreenTip callback parameters: tipText first,
    /// then contextObject.
    /// </summary>
    public class IChartEvents_BeforeScreenTipEvent 
    {
        
        public OWC11.ByRef tipText;

        public object contextObject;
        
        public IChartEvents_BeforeScreenTipEvent(OWC11.ByRef tipText, object contextObject)
        {
            this.tipText = tipText;
            this.contextObject = contextObject;
        }
    }
    
    /// <summary>
    /// page and count are stored unchanged; count is an int with no sign or range check here.
    /// </summary>
    public class IChartEvents_MouseWheelEvent 
    {
        
        public bool page;

        public int count;
        
        public IChartEvents_MouseWheelEvent(bool page, int count)
        {
            this.page = page;
            this.count = count;
        }
    }
    
    /// <summary>
    /// The MouseUp, MouseMove and MouseDown holders all hold the same four ints in the same order:
    /// button, shift, x, y.
    /// </summary>
    public class IChartEvents_MouseUpEvent 
    {
        
        public int button;

        public int shift;

        public int x;

        public int y;
        
        public IChartEvents_MouseUpEvent(int button, int shift, int x, int y)
        {
            this.button = button;
            this.shift = shift;
            this.x = x;
            this.y = y;
        }
    }
    
    public class IChartEvents_MouseMoveEvent 
    {
        
        public int button;

        public int shift;

        public int x;

        public int y;
        
        public IChartEvents_MouseMoveEvent(int button, int shift, int x, int y)
        {
            this.button = button;
            this.shift = shift;
            this.x = x;
            this.y = y;
        }
    }
    
    public class IChartEvents_MouseDownEvent 
    {
        
        public int button;

        public int shift;

        public int x;

        public int y;
        
        public IChartEvents_MouseDownEvent(int button, int shift, int x, int y)
        {
            this.button = button;
            this.shift = shift;
            this.x = x;
            this.y = y;
        }
    }
    
    /// <summary>
    /// The Before* key holders pair the key value with a cancel ByRef, while the KeyPress, KeyUp
    /// and KeyDown holders further down hold only plain ints.
    /// </summary>
    public class IChartEvents_BeforeKeyPressEvent 
    {
        
        public int keyAscii;

        public OWC11.ByRef cancel;
        
        public IChartEvents_BeforeKeyPressEvent(int keyAscii, OWC11.ByRef cancel)
        {
            this.keyAscii = keyAscii;
            this.cancel = cancel;
        }
    }
    
    public class IChartEvents_BeforeKeyUpEvent 
    {
        
        public int keyCode;

        public int shift;

        public OWC11.ByRef cancel;
        
        public IChartEvents_BeforeKeyUpEvent(int keyCode, int shift, OWC11.ByRef cancel)
        {
            this.keyCode = keyCode;
            this.shift = shift;
            this.cancel = cancel;
        }
    }
    
    public class IChartEvents_BeforeKeyDownEvent 
    {
        
        public int keyCode;

        public int shift;

        public OWC11.ByRef cancel;
        
        public IChartEvents_BeforeKeyDownEvent(int keyCode, int shift, OWC11.ByRef cancel)
        {
            this.keyCode = keyCode;
            this.shift = shift;
            this.cancel = cancel;
        }
    }
    
    public class IChartEvents_KeyPressEvent 
    {
        
        public int keyAscii;
        
        public IChartEvents_KeyPressEvent(int keyAscii)
        {
            this.keyAscii = keyAscii;
        }
    }
    
    public class IChartEvents_KeyUpEvent 
    {
        
        public int keyCode;

        public int shift;
        
        public IChartEvents_KeyUpEvent(int keyCode, int shift)
        {
            this.keyCode = keyCode;
            this.shift = shift;
        }
    }
    
    public class IChartEvents_KeyDownEvent 
    {
        
        public int keyCode;

        public int shift;
        
        public IChartEvents_KeyDownEvent(int keyCode, int shift)
        {
            this.keyCode = keyCode;
            this.shift = shift;
        }
    }

    /// <summary>
    /// ClassInterfaceType.None stops COM interop from generating a class interface, so COM sees
    /// this object only through the interfaces it implements, here OWC11.IChartEvents.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class AxChartSpaceEventMulticaster : OWC11.IChartEvents
    {
        /// <summary>
        /// This is the only instance state: it is assigned once in the constructor, and every
        /// callback calls its RaiseOn method on it and also passes it as the first argument.
        /// </summary>
        AxChartSpace parent;

		/// <summary>
		/// parent is stored without a null check; if it is null, the first callback throws
		/// NullReferenceException at its RaiseOn call.
		/// </summary>
		public AxChartSpaceEventMulticaster(AxChartSpace parent)
		{
			this.parent = parent;
		}

		/// <summary>
		/// Callbacks without arguments get a new System.EventArgs on each call instead of a custom
		/// holder, so no instance is shared between calls.
		/// </summary>
		public virtual void ViewChange()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnViewChange(parent, e);
		}
        
        /// <summary>
        /// Every callback is virtual, so a subclass can override one to change or skip forwarding
        /// for that event while the others keep this default path.
        /// </summary>
        public virtual void AfterLayout(OWC11.ChChartDraw drawObject)
        {
            IChartEvents_AfterLayoutEvent e = new IChartEvents_AfterLayoutEvent(drawObject);
            parent.RaiseOnAfterLayout(parent, e);
        }
        
        public virtual void AfterFinalRender(OWC11.ChChartDraw drawObject)
        {
            IChartEvents_AfterFinalRenderEvent e = new IChartEvents_AfterFinalRenderEvent(drawObject);
            parent.RaiseOnAfterFinalRender(parent, e);
        }
        
        public virtual void AfterRender(OWC11.ChChartDraw drawObject, object chartObject)
        {
            IChartEvents_AfterRenderEvent e = new IChartEvents_AfterRenderEvent(drawObject, chartObject);
            parent.RaiseOnAfterRender(parent, e);
        }
        
        /// <summary>
        /// For example, BeforeRender(draw, obj, cancel) puts the three arguments into drawObject,
        /// chartObject and cancel of a new holder, which becomes the second argument to
        /// RaiseOnBeforeRender; nothing here reads cancel after that call returns.
        /// </summary>
        public virtual void BeforeRender(OWC11.ChChartDraw drawObject, object chartObject, OWC11.ByRef cancel)
        {
            IChartEvents_BeforeRenderEvent e = new IChartEvents_BeforeRenderEvent(drawObject, chartObject, cancel);
            parent.RaiseOnBeforeRender(parent, e);
        }
        
        /// <summary>
        /// The holder takes x, y, menu and cancel in the same order as the callback; swapping x and
        /// y here would still compile but would misplace the coordinates, since both are int.
        /// </summary>
        public virtual void BeforeContextMenu(int x, int y, OWC11.ByRef menu, OWC11.ByRef cancel)
        {
            IChartEvents_BeforeContextMenuEvent e = new IChartEvents_BeforeContextMenuEvent(x, y, menu, cancel);
            parent.RaiseOnBeforeContextMenu(parent, e);
        }
        
        /// <summary>
        /// command is passed through as object without inspection, and succeeded keeps the value
        /// given by the caller.
        /// </summary>
        public virtual void CommandExecute(object command, bool succeeded)
        {
            IChartEvents_CommandExecuteEvent e = new IChartEvents_CommandExecuteEvent(command, succeeded);
            parent.RaiseOnCommandExecute(parent, e);
        }
        
        public virtual void CommandBeforeExecute(object command, OWC11.ByRef cancel)
        {
            IChartEvents_CommandBeforeExecuteEvent e = new IChartEvents_CommandBeforeExecuteEvent(command, cancel);
            parent.RaiseOnCommandBeforeExecute(parent, e);
        }
        
        /// <summary>
        /// CommandTipText, CommandChecked and CommandEnabled share one pattern: a command object
        /// plus a single ByRef value, bundled and forwarded unchanged.
        /// </summary>
        public virtual void CommandTipText(object command, OWC11.ByRef caption)
        {
            IChartEvents_CommandTipTextEvent e = new IChartEvents_CommandTipTextEvent(command, caption);
            parent.RaiseOnCommandTipText(parent, e);
        }
        
        public virtual void CommandChecked(object command, OWC11.ByRef @checked)
        {
            IChartEvents_CommandCheckedEvent e = new IChartEvents_CommandCheckedEvent(command, @checked);
            parent.RaiseOnCommandChecked(parent, e);
        }
        
        public virtual void CommandEnabled(object command, OWC11.ByRef enabled)
        {
            IChartEvents_CommandEnabledEvent e = new IChartEvents_CommandEnabledEvent(command, enabled);
            parent.RaiseOnCommandEnabled(parent, e);
        }
        
        public virtual void BeforeScreenTip(OWC11.ByRef tipText, object contextObject)
        {
            IChartEvents_BeforeScreenTipEvent e = new IChartEvents_BeforeScreenTipEvent(tipText, contextObject);
            parent.RaiseOnBeforeScreenTip(parent, e);
        }

		/// <summary>
		/// SelectionChange carries no data and builds a new EventArgs on each call, like
		/// ViewChange.
		/// </summary>
		public virtual void SelectionChange()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnSelectionChange(parent, e);
		}
        
        /// <summary>
        /// The mouse callbacks, KeyPress, KeyUp, KeyDown and Click forward to parent methods whose
        /// names end in Event, while the Before* key callbacks and most others do not; each call
        /// must name the parent method exactly.
        /// </summary>
        public virtual void MouseWheel(bool page, int count)
        {
            IChartEvents_MouseWheelEvent e = new IChartEvents_MouseWheelEvent(page, count);
            parent.RaiseOnMouseWheelEvent(parent, e);
        }
        
        public virtual void MouseUp(int button, int shift, int x, int y)
        {
            IChartEvents_MouseUpEvent e = new IChartEvents_MouseUpEvent(button, shift, x, y);
            parent.RaiseOnMouseUpEvent(parent, e);
        }
        
        public virtual void MouseMove(int button, int shift, int x, int y)
        {
            IChartEvents_MouseMoveEvent e = new IChartEvents_MouseMoveEvent(button, shift, x, y);
            parent.RaiseOnMouseMoveEvent(parent, e);
        }
        
        /// <summary>
        /// For example, MouseDown(1, 0, 30, 40) builds a holder with button 1, shift 0, x 30 and y
        /// 40 and passes it to RaiseOnMouseDownEvent.
        /// </summary>
        public virtual void MouseDown(int button, int shift, int x, int y)
        {
            IChartEvents_MouseDownEvent e = new IChartEvents_MouseDownEvent(button, shift, x, y);
            parent.RaiseOnMouseDownEvent(parent, e);
        }
        
        /// <summary>
        /// keyAscii and cancel go into the holder in callback order; the key value is not checked
        /// or translated here.
        /// </summary>
        public virtual void BeforeKeyPress(int keyAscii, OWC11.ByRef cancel)
        {
            IChartEvents_BeforeKeyPressEvent e = new IChartEvents_BeforeKeyPressEvent(keyAscii, cancel);
            parent.RaiseOnBeforeKeyPress(parent, e);
        }
        
        public virtual void BeforeKeyUp(int keyCode, int shift, OWC11.ByRef cancel)
        {
            IChartEvents_BeforeKeyUpEvent e = new IChartEvents_BeforeKeyUpEvent(keyCode, shift, cancel);
            parent.RaiseOnBeforeKeyUp(parent, e);
        }
        
        public virtual void BeforeKeyDown(int keyCode, int shift, OWC11.ByRef cancel)
        {
            IChartEvents_BeforeKeyDownEvent e = new IChartEvents_BeforeKeyDownEvent(keyCode, shift, cancel);
            parent.RaiseOnBeforeKeyDown(parent, e);
        }
        
        /// <summary>
        /// Unlike BeforeKeyPress, this callback has no cancel ByRef, so its holder carries only the
        /// key value.
        /// </summary>
        public virtual void KeyPress(int keyAscii)
        {
            IChartEvents_KeyPressEvent e = new IChartEvents_KeyPressEvent(keyAscii);
            parent.RaiseOnKeyPressEvent(parent, e);
        }
        
        public virtual void KeyUp(int keyCode, int shift)
        {
            IChartEvents_KeyUpEvent e = new IChartEvents_KeyUpEvent(keyCode, shift);
            parent.RaiseOnKeyUpEvent(parent, e);
        }
        
        public virtual void KeyDown(int keyCode, int shift)
        {
            IChartEvents_KeyDownEvent e = new IChartEvents_KeyDownEvent(keyCode, shift);
            parent.RaiseOnKeyDownEvent(parent, e);
        }

		/// <summary>
		/// Click and DblClick both forward a new EventArgs, to RaiseOnClickEvent and
		/// RaiseOnDblClick respectively.
		/// </summary>
		public virtual void Click()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnClickEvent(parent, e);
		}
        
        public virtual void DblClick()
        {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnDblClick(parent, e);
        }
        
        /// <summary>
        /// DataSetChange, like the other callbacks without arguments, allocates a fresh EventArgs
        /// per call.
        /// </summary>
        public virtual void DataSetChange()
        {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnDataSetChange(parent, e);
        }
    }
}

#pragma warning restore 1591
