// Stand-in for the AxOWC11.AxSpreadsheet ActiveX wrapper (aximp output over the OWC11 Spreadsheet; COM, Windows
// only, not served by any registry): a Control wrapping OWC11.SpreadsheetClass (definition only; no
// calculation engine here), with the ISpreadsheetEventSink event classes that AxInterop.OWC11's delegates name.
using System;

namespace AxOWC11
{
	/// <summary>
	/// The Spreadsheet control: XMLData, binding and the control's events.
	/// </summary>
	public class AxSpreadsheet : AxOwcControl
	{
		private readonly OWC11.SpreadsheetClass mOcx = new OWC11.SpreadsheetClass();

		public AxSpreadsheet()
		{
			// Unlike AxPivotTable here, this class overrides no WinForms input handlers, so clicks
			// and keys on it lead to none of the events below from within this class. The real
			// Spreadsheet control raises them itself from its own input and editing.
			AttachOcx();
		}

		protected override OWC11.OwcComponent Ocx { get { return mOcx; } }

		#region Events
		public event ISpreadsheetEventSink_BeforeContextMenuEventHandler BeforeContextMenu;
		internal void RaiseOnBeforeContextMenu(object aSender, ISpreadsheetEventSink_BeforeContextMenuEvent aArgs) { if (BeforeContextMenu != null) BeforeContextMenu(aSender, aArgs); }
		public event ISpreadsheetEventSink_BeforeKeyDownEventHandler BeforeKeyDown;
		internal void RaiseOnBeforeKeyDown(object aSender, ISpreadsheetEventSink_BeforeKeyDownEvent aArgs) { if (BeforeKeyDown != null) BeforeKeyDown(aSender, aArgs); }
		public event ISpreadsheetEventSink_BeforeKeyPressEventHandler BeforeKeyPress;
		internal void RaiseOnBeforeKeyPress(object aSender, ISpreadsheetEventSink_BeforeKeyPressEvent aArgs) { if (BeforeKeyPress != null) BeforeKeyPress(aSender, aArgs); }
		public event ISpreadsheetEventSink_BeforeKeyUpEventHandler BeforeKeyUp;
		internal void RaiseOnBeforeKeyUp(object aSender, ISpreadsheetEventSink_BeforeKeyUpEvent aArgs) { if (BeforeKeyUp != null) BeforeKeyUp(aSender, aArgs); }
		public event ISpreadsheetEventSink_BindingAddedEventHandler BindingAdded;
		internal void RaiseOnBindingAdded(object aSender, ISpreadsheetEventSink_BindingAddedEvent aArgs) { if (BindingAdded != null) BindingAdded(aSender, aArgs); }
		public event ISpreadsheetEventSink_BindingCompletedEventHandler BindingCompleted;
		internal void RaiseOnBindingCompleted(object aSender, ISpreadsheetEventSink_BindingCompletedEvent aArgs) { if (BindingCompleted != null) BindingCompleted(aSender, aArgs); }
		public event ISpreadsheetEventSink_BindingDeletedEventHandler BindingDeleted;
		internal void RaiseOnBindingDeleted(object aSender, ISpreadsheetEventSink_BindingDeletedEvent aArgs) { if (BindingDeleted != null) BindingDeleted(aSender, aArgs); }
		public event ISpreadsheetEventSink_BindingErrorEventHandler BindingError;
		internal void RaiseOnBindingError(object aSender, ISpreadsheetEventSink_BindingErrorEvent aArgs) { if (BindingError != null) BindingError(aSender, aArgs); }
		public event ISpreadsheetEventSink_BindingUpdatedEventHandler BindingUpdated;
		internal void RaiseOnBindingUpdated(object aSender, ISpreadsheetEventSink_BindingUpdatedEvent aArgs) { if (BindingUpdated != null) BindingUpdated(aSender, aArgs); }
		public event ISpreadsheetEventSink_CommandBeforeExecuteEventHandler CommandBeforeExecute;
		internal void RaiseOnCommandBeforeExecute(object aSender, ISpreadsheetEventSink_CommandBeforeExecuteEvent aArgs) { if (CommandBeforeExecute != null) CommandBeforeExecute(aSender, aArgs); }
		public event ISpreadsheetEventSink_CommandCheckedEventHandler CommandChecked;
		internal void RaiseOnCommandChecked(object aSender, ISpreadsheetEventSink_CommandCheckedEvent aArgs) { if (CommandChecked != null) CommandChecked(aSender, aArgs); }
		public event ISpreadsheetEventSink_CommandEnabledEventHandler CommandEnabled;
		internal void RaiseOnCommandEnabled(object aSender, ISpreadsheetEventSink_CommandEnabledEvent aArgs) { if (CommandEnabled != null) CommandEnabled(aSender, aArgs); }
		public event ISpreadsheetEventSink_CommandExecuteEventHandler CommandExecute;
		internal void RaiseOnCommandExecute(object aSender, ISpreadsheetEventSink_CommandExecuteEvent aArgs) { if (CommandExecute != null) CommandExecute(aSender, aArgs); }
		public event ISpreadsheetEventSink_CommandTipTextEventHandler CommandTipText;
		internal void RaiseOnCommandTipText(object aSender, ISpreadsheetEventSink_CommandTipTextEvent aArgs) { if (CommandTipText != null) CommandTipText(aSender, aArgs); }
		public event ISpreadsheetEventSink_EndEditEventHandler EndEditEvent;
		internal void RaiseOnEndEditEvent(object aSender, ISpreadsheetEventSink_EndEditEvent aArgs) { if (EndEditEvent != null) EndEditEvent(aSender, aArgs); }
		public event ISpreadsheetEventSink_KeyDownEventHandler KeyDownEvent;
		internal void RaiseOnKeyDownEvent(object aSender, ISpreadsheetEventSink_KeyDownEvent aArgs) { if (KeyDownEvent != null) KeyDownEvent(aSender, aArgs); }
		public event ISpreadsheetEventSink_KeyPressEventHandler KeyPressEvent;
		internal void RaiseOnKeyPressEvent(object aSender, ISpreadsheetEventSink_KeyPressEvent aArgs) { if (KeyPressEvent != null) KeyPressEvent(aSender, aArgs); }
		public event ISpreadsheetEventSink_KeyUpEventHandler KeyUpEvent;
		internal void RaiseOnKeyUpEvent(object aSender, ISpreadsheetEventSink_KeyUpEvent aArgs) { if (KeyUpEvent != null) KeyUpEvent(aSender, aArgs); }
		public event ISpreadsheetEventSink_MouseDownEventHandler MouseDownEvent;
		internal void RaiseOnMouseDownEvent(object aSender, ISpreadsheetEventSink_MouseDownEvent aArgs) { if (MouseDownEvent != null) MouseDownEvent(aSender, aArgs); }
		public event ISpreadsheetEventSink_MouseOutEventHandler MouseOut;
		internal void RaiseOnMouseOut(object aSender, ISpreadsheetEventSink_MouseOutEvent aArgs) { if (MouseOut != null) MouseOut(aSender, aArgs); }
		public event ISpreadsheetEventSink_MouseOverEventHandler MouseOver;
		internal void RaiseOnMouseOver(object aSender, ISpreadsheetEventSink_MouseOverEvent aArgs) { if (MouseOver != null) MouseOver(aSender, aArgs); }
		public event ISpreadsheetEventSink_MouseUpEventHandler MouseUpEvent;
		internal void RaiseOnMouseUpEvent(object aSender, ISpreadsheetEventSink_MouseUpEvent aArgs) { if (MouseUpEvent != null) MouseUpEvent(aSender, aArgs); }
		public event ISpreadsheetEventSink_MouseWheelEventHandler MouseWheelEvent;
		internal void RaiseOnMouseWheelEvent(object aSender, ISpreadsheetEventSink_MouseWheelEvent aArgs) { if (MouseWheelEvent != null) MouseWheelEvent(aSender, aArgs); }
		public event ISpreadsheetEventSink_ParametersOutReadyEventHandler ParametersOutReady;
		internal void RaiseOnParametersOutReady(object aSender, ISpreadsheetEventSink_ParametersOutReadyEvent aArgs) { if (ParametersOutReady != null) ParametersOutReady(aSender, aArgs); }
		public event ISpreadsheetEventSink_RowReadyEventHandler RowReady;
		internal void RaiseOnRowReady(object aSender, ISpreadsheetEventSink_RowReadyEvent aArgs) { if (RowReady != null) RowReady(aSender, aArgs); }
		public event ISpreadsheetEventSink_SelectionChangingEventHandler SelectionChanging;
		internal void RaiseOnSelectionChanging(object aSender, ISpreadsheetEventSink_SelectionChangingEvent aArgs) { if (SelectionChanging != null) SelectionChanging(aSender, aArgs); }
		public event ISpreadsheetEventSink_SheetActivateEventHandler SheetActivate;
		internal void RaiseOnSheetActivate(object aSender, ISpreadsheetEventSink_SheetActivateEvent aArgs) { if (SheetActivate != null) SheetActivate(aSender, aArgs); }
		public event ISpreadsheetEventSink_SheetCalculateEventHandler SheetCalculate;
		internal void RaiseOnSheetCalculate(object aSender, ISpreadsheetEventSink_SheetCalculateEvent aArgs) { if (SheetCalculate != null) SheetCalculate(aSender, aArgs); }
		public event ISpreadsheetEventSink_SheetChangeEventHandler SheetChange;
		internal void RaiseOnSheetChange(object aSender, ISpreadsheetEventSink_SheetChangeEvent aArgs) { if (SheetChange != null) SheetChange(aSender, aArgs); }
		public event ISpreadsheetEventSink_SheetDeactivateEventHandler SheetDeactivate;
		internal void RaiseOnSheetDeactivate(object aSender, ISpreadsheetEventSink_SheetDeactivateEvent aArgs) { if (SheetDeactivate != null) SheetDeactivate(aSender, aArgs); }
		public event ISpreadsheetEventSink_SheetFollowHyperlinkEventHandler SheetFollowHyperlink;
		internal void RaiseOnSheetFollowHyperlink(object aSender, ISpreadsheetEventSink_SheetFollowHyperlinkEvent aArgs) { if (SheetFollowHyperlink != null) SheetFollowHyperlink(aSender, aArgs); }
		public event ISpreadsheetEventSink_StartEditEventHandler StartEditEvent;
		internal void RaiseOnStartEditEvent(object aSender, ISpreadsheetEventSink_StartEditEvent aArgs) { if (StartEditEvent != null) StartEditEvent(aSender, aArgs); }
		public event ISpreadsheetEventSink_ViewChangeEventHandler ViewChange;
		internal void RaiseOnViewChange(object aSender, ISpreadsheetEventSink_ViewChangeEvent aArgs) { if (ViewChange != null) ViewChange(aSender, aArgs); }
		#endregion
	}

	#region Event arguments
	/// <summary>Arguments of the Spreadsheet BeforeContextMenu event.</summary>
	public class ISpreadsheetEventSink_BeforeContextMenuEvent
	{
		public int x;
		public int y;
		public OWC11.ByRef menu;
		public OWC11.ByRef cancel;
		public ISpreadsheetEventSink_BeforeContextMenuEvent(int x, int y, OWC11.ByRef menu, OWC11.ByRef cancel)
		{
			this.x = x;
			this.y = y;
			this.menu = menu;
			this.cancel = cancel;
		}
	}

	/// <summary>Arguments of the Spreadsheet BeforeKeyDown event.</summary>
	public class ISpreadsheetEventSink_BeforeKeyDownEvent
	{
		public int keyCode;
		public int shift;
		public OWC11.ByRef cancel;
		public ISpreadsheetEventSink_BeforeKeyDownEvent(int keyCode, int shift, OWC11.ByRef cancel)
		{
			this.keyCode = keyCode;
			this.shift = shift;
			this.cancel = cancel;
		}
	}

	/// <summary>Arguments of the Spreadsheet BeforeKeyPress event.</summary>
	public class ISpreadsheetEventSink_BeforeKeyPressEvent
	{
		public int keyAscii;
		public OWC11.ByRef cancel;
		public ISpreadsheetEventSink_BeforeKeyPressEvent(int keyAscii, OWC11.ByRef cancel)
		{
			this.keyAscii = keyAscii;
			this.cancel = cancel;
		}
	}

	/// <summary>Arguments of the Spreadsheet BeforeKeyUp event.</summary>
	public class ISpreadsheetEventSink_BeforeKeyUpEvent
	{
		public int keyCode;
		public int shift;
		public OWC11.ByRef cancel;
		public ISpreadsheetEventSink_BeforeKeyUpEvent(int keyCode, int shift, OWC11.ByRef cancel)
		{
			this.keyCode = keyCode;
			this.shift = shift;
			this.cancel = cancel;
		}
	}

	/// <summary>Arguments of the Spreadsheet BindingAdded event.</summary>
	public class ISpreadsheetEventSink_BindingAddedEvent
	{
		public object binding;
		public ISpreadsheetEventSink_BindingAddedEvent(object binding)
		{
			this.binding = binding;
		}
	}

	/// <summary>Arguments of the Spreadsheet BindingCompleted event.</summary>
	public class ISpreadsheetEventSink_BindingCompletedEvent
	{
		public object binding;
		public ISpreadsheetEventSink_BindingCompletedEvent(object binding)
		{
			this.binding = binding;
		}
	}

	/// <summary>Arguments of the Spreadsheet BindingDeleted event.</summary>
	public class ISpreadsheetEventSink_BindingDeletedEvent
	{
		public object binding;
		public ISpreadsheetEventSink_BindingDeletedEvent(object binding)
		{
			this.binding = binding;
		}
	}

	/// <summary>Arguments of the Spreadsheet BindingError event.</summary>
	public class ISpreadsheetEventSink_BindingErrorEvent
	{
		public object binding;
		public string errorDescription;
		public ISpreadsheetEventSink_BindingErrorEvent(object binding, string errorDescription)
		{
			this.binding = binding;
			this.errorDescription = errorDescription;
		}
	}

	/// <summary>Arguments of the Spreadsheet BindingUpdated event.</summary>
	public class ISpreadsheetEventSink_BindingUpdatedEvent
	{
		public object binding;
		public ISpreadsheetEventSink_BindingUpdatedEvent(object binding)
		{
			this.binding = binding;
		}
	}

	/// <summary>Arguments of the Spreadsheet CommandBeforeExecute event.</summary>
	public class ISpreadsheetEventSink_CommandBeforeExecuteEvent
	{
		public object command;
		public OWC11.ByRef cancel;
		public ISpreadsheetEventSink_CommandBeforeExecuteEvent(object command, OWC11.ByRef cancel)
		{
			this.command = command;
			this.cancel = cancel;
		}
	}

	/// <summary>Arguments of the Spreadsheet CommandChecked event.</summary>
	public class ISpreadsheetEventSink_CommandCheckedEvent
	{
		public object command;
		public OWC11.ByRef @checked;
		public ISpreadsheetEventSink_CommandCheckedEvent(object command, OWC11.ByRef @checked)
		{
			this.command = command;
			this.@checked = @checked;
		}
	}

	/// <summary>Arguments of the Spreadsheet CommandEnabled event.</summary>
	public class ISpreadsheetEventSink_CommandEnabledEvent
	{
		public object command;
		public OWC11.ByRef enabled;
		public ISpreadsheetEventSink_CommandEnabledEvent(object command, OWC11.ByRef enabled)
		{
			this.command = command;
			this.enabled = enabled;
		}
	}

	/// <summary>Arguments of the Spreadsheet CommandExecute event.</summary>
	public class ISpreadsheetEventSink_CommandExecuteEvent
	{
		public object command;
		public bool succeeded;
		public ISpreadsheetEventSink_CommandExecuteEvent(object command, bool succeeded)
		{
			this.command = command;
			this.succeeded = succeeded;
		}
	}

	/// <summary>Arguments of the Spreadsheet CommandTipText event.</summary>
	public class ISpreadsheetEventSink_CommandTipTextEvent
	{
		public object command;
		public OWC11.ByRef caption;
		public ISpreadsheetEventSink_CommandTipTextEvent(object command, OWC11.ByRef caption)
		{
			this.command = command;
			this.caption = caption;
		}
	}

	/// <summary>Arguments of the Spreadsheet EndEdit event.</summary>
	public class ISpreadsheetEventSink_EndEditEvent
	{
		public bool accept;
		public OWC11.ByRef finalValue;
		public OWC11.ByRef cancel;
		public OWC11.ByRef errorDescription;
		public ISpreadsheetEventSink_EndEditEvent(bool accept, OWC11.ByRef finalValue, OWC11.ByRef cancel, OWC11.ByRef errorDescription)
		{
			this.accept = accept;
			this.finalValue = finalValue;
			this.cancel = cancel;
			this.errorDescription = errorDescription;
		}
	}

	/// <summary>Arguments of the Spreadsheet KeyDown event.</summary>
	public class ISpreadsheetEventSink_KeyDownEvent
	{
		public int keyCode;
		public int shift;
		public ISpreadsheetEventSink_KeyDownEvent(int keyCode, int shift)
		{
			this.keyCode = keyCode;
			this.shift = shift;
		}
	}

	/// <summary>Arguments of the Spreadsheet KeyPress event.</summary>
	public class ISpreadsheetEventSink_KeyPressEvent
	{
		public int keyAscii;
		public ISpreadsheetEventSink_KeyPressEvent(int keyAscii)
		{
			this.keyAscii = keyAscii;
		}
	}

	/// <summary>Arguments of the Spreadsheet KeyUp event.</summary>
	public class ISpreadsheetEventSink_KeyUpEvent
	{
		public int keyCode;
		public int shift;
		public ISpreadsheetEventSink_KeyUpEvent(int keyCode, int shift)
		{
			this.keyCode = keyCode;
			this.shift = shift;
		}
	}

	/// <summary>Arguments of the Spreadsheet MouseDown event.</summary>
	public class ISpreadsheetEventSink_MouseDownEvent
	{
		public int button;
		public int shift;
		public int x;
		public int y;
		public ISpreadsheetEventSink_MouseDownEvent(int button, int shift, int x, int y)
		{
			this.button = button;
			this.shift = shift;
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>Arguments of the Spreadsheet MouseOut event.</summary>
	public class ISpreadsheetEventSink_MouseOutEvent
	{
		public int button;
		public int shift;
		public object target;
		public ISpreadsheetEventSink_MouseOutEvent(int button, int shift, object target)
		{
			this.button = button;
			this.shift = shift;
			this.target = target;
		}
	}

	/// <summary>Arguments of the Spreadsheet MouseOver event.</summary>
	public class ISpreadsheetEventSink_MouseOverEvent
	{
		public int button;
		public int shift;
		public object target;
		public ISpreadsheetEventSink_MouseOverEvent(int button, int shift, object target)
		{
			this.button = button;
			this.shift = shift;
			this.target = target;
		}
	}

	/// <summary>Arguments of the Spreadsheet MouseUp event.</summary>
	public class ISpreadsheetEventSink_MouseUpEvent
	{
		public int button;
		public int shift;
		public int x;
		public int y;
		public ISpreadsheetEventSink_MouseUpEvent(int button, int shift, int x, int y)
		{
			this.button = button;
			this.shift = shift;
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>Arguments of the Spreadsheet MouseWheel event.</summary>
	public class ISpreadsheetEventSink_MouseWheelEvent
	{
		public bool page;
		public int count;
		public ISpreadsheetEventSink_MouseWheelEvent(bool page, int count)
		{
			this.page = page;
			this.count = count;
		}
	}

	/// <summary>Arguments of the Spreadsheet ParametersOutReady event.</summary>
	public class ISpreadsheetEventSink_ParametersOutReadyEvent
	{
		public object parameters;
		public ISpreadsheetEventSink_ParametersOutReadyEvent(object parameters)
		{
			this.parameters = parameters;
		}
	}

	/// <summary>Arguments of the Spreadsheet RowReady event.</summary>
	public class ISpreadsheetEventSink_RowReadyEvent
	{
		public object row;
		public ISpreadsheetEventSink_RowReadyEvent(object row)
		{
			this.row = row;
		}
	}

	/// <summary>Arguments of the Spreadsheet SelectionChanging event.</summary>
	public class ISpreadsheetEventSink_SelectionChangingEvent
	{
		public object range;
		public ISpreadsheetEventSink_SelectionChangingEvent(object range)
		{
			this.range = range;
		}
	}

	/// <summary>Arguments of the Spreadsheet SheetActivate event.</summary>
	public class ISpreadsheetEventSink_SheetActivateEvent
	{
		public object sheet;
		public ISpreadsheetEventSink_SheetActivateEvent(object sheet)
		{
			this.sheet = sheet;
		}
	}

	/// <summary>Arguments of the Spreadsheet SheetCalculate event.</summary>
	public class ISpreadsheetEventSink_SheetCalculateEvent
	{
		public object sheet;
		public ISpreadsheetEventSink_SheetCalculateEvent(object sheet)
		{
			this.sheet = sheet;
		}
	}

	/// <summary>Arguments of the Spreadsheet SheetChange event.</summary>
	public class ISpreadsheetEventSink_SheetChangeEvent
	{
		public object sheet;
		public object target;
		public ISpreadsheetEventSink_SheetChangeEvent(object sheet, object target)
		{
			this.sheet = sheet;
			this.target = target;
		}
	}

	/// <summary>Arguments of the Spreadsheet SheetDeactivate event.</summary>
	public class ISpreadsheetEventSink_SheetDeactivateEvent
	{
		public object sheet;
		public ISpreadsheetEventSink_SheetDeactivateEvent(object sheet)
		{
			this.sheet = sheet;
		}
	}

	/// <summary>Arguments of the Spreadsheet SheetFollowHyperlink event.</summary>
	public class ISpreadsheetEventSink_SheetFollowHyperlinkEvent
	{
		public object sheet;
		public object target;
		public ISpreadsheetEventSink_SheetFollowHyperlinkEvent(object sheet, object target)
		{
			this.sheet = sheet;
			this.target = target;
		}
	}

	/// <summary>Arguments of the Spreadsheet StartEdit event.</summary>
	public class ISpreadsheetEventSink_StartEditEvent
	{
		public object element;
		public OWC11.ByRef initialValue;
		public OWC11.ByRef cancel;
		public OWC11.ByRef errorDescription;
		public ISpreadsheetEventSink_StartEditEvent(object element, OWC11.ByRef initialValue, OWC11.ByRef cancel, OWC11.ByRef errorDescription)
		{
			this.element = element;
			this.initialValue = initialValue;
			this.cancel = cancel;
			this.errorDescription = errorDescription;
		}
	}

	/// <summary>Arguments of the Spreadsheet ViewChange event.</summary>
	public class ISpreadsheetEventSink_ViewChangeEvent
	{
		public object target;
		public ISpreadsheetEventSink_ViewChangeEvent(object target)
		{
			this.target = target;
		}
	}
	#endregion
}
