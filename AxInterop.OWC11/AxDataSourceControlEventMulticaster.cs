/*
 * Connects Office Web Components COM objects to Windows Forms. The small argument classes each
 * hold the one value that a COM event passes in. AxDataSourceControlEventMulticaster acts as the
 * sink for _DataSourceControlEvent: each callback wraps its DSCEventInfo in the matching argument
 * object and hands it to a Raise method on its owning AxDataSourceControl.
 * AxRecordNavigationControl hosts a navigation ActiveX control through AxHost. AttachInterfaces
 * casts the hosted object to INavigationControl, CreateSink connects a second multicaster to the
 * _NavigationEvent connection point, and each ButtonClick callback runs through that multicaster
 * and RaiseOnButtonClick to the subscribed handlers. Its members forward to the attached interface
 * and throw until it exists, except DataSource, which is cached and pushed to the control when it
 * becomes in-place active.
 */
namespace AxOWC11
{
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// Argument object built by AxDataSourceControlEventMulticaster.Focus; it stores the DSCEventInfo
/// reference as given, with no null check or copy.
/// </summary>
public class _DataSourceControlEvent_FocusEvent
{
    /// <summary>
    /// Public field that handlers read directly; it can be reassigned after construction, and all
    /// handlers of the same raise see the same object.
    /// </summary>
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_FocusEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Carries the DSCEventInfo for the Undo callback, in the same shape as the other argument classes
/// in this namespace.
/// </summary>
public class _DataSourceControlEvent_UndoEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_UndoEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by RecordExit; it holds only the event info reference it was given.
/// </summary>
public class _DataSourceControlEvent_RecordExitEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_RecordExitEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by the Dirty callback and passed unchanged to RaiseOnDirty.
/// </summary>
public class _DataSourceControlEvent_DirtyEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_DirtyEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by BeforeUpdate; any per-event data a handler needs comes from the wrapped DSCEventInfo.
/// </summary>
public class _DataSourceControlEvent_BeforeUpdateEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_BeforeUpdateEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by BeforeOverwrite and forwarded through RaiseOnBeforeOverwrite.
/// </summary>
public class _DataSourceControlEvent_BeforeOverwriteEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_BeforeOverwriteEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by BeforeInsert; it wraps the info object without reading it.
/// </summary>
public class _DataSourceControlEvent_BeforeInsertEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_BeforeInsertEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by BeforeDelete and handed to RaiseOnBeforeDelete.
/// </summary>
public class _DataSourceControlEvent_BeforeDeleteEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_BeforeDeleteEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by AfterUpdate; it follows the same single-field pattern as the other argument classes.
/// </summary>
public class _DataSourceControlEvent_AfterUpdateEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_AfterUpdateEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by AfterInsert and forwarded through RaiseOnAfterInsert.
/// </summary>
public class _DataSourceControlEvent_AfterInsertEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_AfterInsertEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by AfterDelete and forwarded through RaiseOnAfterDelete.
/// </summary>
public class _DataSourceControlEvent_AfterDeleteEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_AfterDeleteEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by RecordsetSaveProgress. The progress details, if any, stay inside the wrapped
/// DSCEventInfo.
/// </summary>
public class _DataSourceControlEvent_RecordsetSaveProgressEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_RecordsetSaveProgressEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by BeforeInitialBind and passed to RaiseOnBeforeInitialBind.
/// </summary>
public class _DataSourceControlEvent_BeforeInitialBindEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_BeforeInitialBindEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by DataPageComplete and passed to RaiseOnDataPageComplete.
/// </summary>
public class _DataSourceControlEvent_DataPageCompleteEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_DataPageCompleteEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by DataError; any error details travel only inside the wrapped DSCEventInfo.
/// </summary>
public class _DataSourceControlEvent_DataErrorEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_DataErrorEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by BeforeLastPage and handed to RaiseOnBeforeLastPage.
/// </summary>
public class _DataSourceControlEvent_BeforeLastPageEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_BeforeLastPageEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by BeforeNextPage and handed to RaiseOnBeforeNextPage.
/// </summary>
public class _DataSourceControlEvent_BeforeNextPageEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_BeforeNextPageEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by BeforePreviousPage and handed to RaiseOnBeforePreviousPage.
/// </summary>
public class _DataSourceControlEvent_BeforePreviousPageEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_BeforePreviousPageEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by BeforeFirstPage and handed to RaiseOnBeforeFirstPage.
/// </summary>
public class _DataSourceControlEvent_BeforeFirstPageEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_BeforeFirstPageEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by BeforeCollapse and handed to RaiseOnBeforeCollapse.
/// </summary>
public class _DataSourceControlEvent_BeforeCollapseEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_BeforeCollapseEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by BeforeExpand and handed to RaiseOnBeforeExpand.
/// </summary>
public class _DataSourceControlEvent_BeforeExpandEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_BeforeExpandEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Built by the Current callback and handed to RaiseOnCurrent.
/// </summary>
public class _DataSourceControlEvent_CurrentEvent
{
    public OWC11.DSCEventInfo dSCEventInfo;
    
    public _DataSourceControlEvent_CurrentEvent(OWC11.DSCEventInfo dSCEventInfo)
    {
        this.dSCEventInfo = dSCEventInfo;
    }
    

}

/// <summary>
/// Implements the COM event interface so the data source control can call back into managed code.
/// Each method does two steps: it wraps the incoming DSCEventInfo in a fresh argument object, so no
/// instance is shared between events, and then it calls the parent's Raise method with the parent
/// as sender. Handlers therefore see the host control, not this sink, as the sender. No method
/// catches exceptions, so an exception thrown by a handler travels back up this call.
/// </summary>
public class AxDataSourceControlEventMulticaster : OWC11._DataSourceControlEvent
{
    
    /// <summary>
    /// Set once in the constructor and never changed. It has no null check, so a null parent would
    /// make every callback throw NullReferenceException.
    /// </summary>
    private AxDataSourceControl parent;
    
    public AxDataSourceControlEventMulticaster(AxDataSourceControl parent)
    {
        this.parent = parent;
    }
    /// <summary>
    /// Forwards through RaiseOnFocusEvent. This is the one callback here whose raise method carries
    /// the Event suffix, so a rename has to follow that exact name.
    /// </summary>
    public virtual void Focus(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_FocusEvent e = new _DataSourceControlEvent_FocusEvent(dSCEventInfo);
        parent.RaiseOnFocusEvent(parent, e);
    }
    
    public virtual void Undo(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_UndoEvent e = new _DataSourceControlEvent_UndoEvent(dSCEventInfo);
        // Same pattern as Focus: a new argument object is built for each call, then the call goes
        // to the parent.
        parent.RaiseOnUndo(parent, e);
    }
    
    public virtual void RecordExit(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_RecordExitEvent e = new _DataSourceControlEvent_RecordExitEvent(dSCEventInfo);
        parent.RaiseOnRecordExit(parent, e);
    }
    
    public virtual void Dirty(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_DirtyEvent e = new _DataSourceControlEvent_DirtyEvent(dSCEventInfo);
        parent.RaiseOnDirty(parent, e);
    }
    
    public virtual void BeforeUpdate(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_BeforeUpdateEvent e = new _DataSourceControlEvent_BeforeUpdateEvent(dSCEventInfo);
        parent.RaiseOnBeforeUpdate(parent, e);
    }
    
    public virtual void BeforeOverwrite(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_BeforeOverwriteEvent e = new _DataSourceControlEvent_BeforeOverwriteEvent(dSCEventInfo);
        parent.RaiseOnBeforeOverwrite(parent, e);
    }
    
    public virtual void BeforeInsert(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_BeforeInsertEvent e = new _DataSourceControlEvent_BeforeInsertEvent(dSCEventInfo);
        parent.RaiseOnBeforeInsert(parent, e);
    }
    
    public virtual void BeforeDelete(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_BeforeDeleteEvent e = new _DataSourceControlEvent_BeforeDeleteEvent(dSCEventInfo);
        parent.RaiseOnBeforeDelete(parent, e);
    }
    
    public virtual void AfterUpdate(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_AfterUpdateEvent e = new _DataSourceControlEvent_AfterUpdateEvent(dSCEventInfo);
        parent.RaiseOnAfterUpdate(parent, e);
    }
    
    public virtual void AfterInsert(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_AfterInsertEvent e = new _DataSourceControlEvent_AfterInsertEvent(dSCEventInfo);
        parent.RaiseOnAfterInsert(parent, e);
    }
    
    public virtual void AfterDelete(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_AfterDeleteEvent e = new _DataSourceControlEvent_AfterDeleteEvent(dSCEventInfo);
        parent.RaiseOnAfterDelete(parent, e);
    }
    
    public virtual void RecordsetSaveProgress(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_RecordsetSaveProgressEvent e = new _DataSourceControlEvent_RecordsetSaveProgressEvent(dSCEventInfo);
        // The raise call runs synchronously inside the COM callback, so a slow handler delays
        // whatever the control does after raising this event.
        parent.RaiseOnRecordsetSaveProgress(parent, e);
    }
    
    public virtual void BeforeInitialBind(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_BeforeInitialBindEvent e = new _DataSourceControlEvent_BeforeInitialBindEvent(dSCEventInfo);
        parent.RaiseOnBeforeInitialBind(parent, e);
    }
    
    public virtual void DataPageComplete(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_DataPageCompleteEvent e = new _DataSourceControlEvent_DataPageCompleteEvent(dSCEventInfo);
        parent.RaiseOnDataPageComplete(parent, e);
    }
    
    public virtual void DataError(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_DataErrorEvent e = new _DataSourceControlEvent_DataErrorEvent(dSCEventInfo);
        // An argument object is built even when no handler is listening. Whether anything receives
        // it depends only on the parent's raise method.
        parent.RaiseOnDataError(parent, e);
    }
    
    public virtual void BeforeLastPage(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_BeforeLastPageEvent e = new _DataSourceControlEvent_BeforeLastPageEvent(dSCEventInfo);
        parent.RaiseOnBeforeLastPage(parent, e);
    }
    
    public virtual void BeforeNextPage(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_BeforeNextPageEvent e = new _DataSourceControlEvent_BeforeNextPageEvent(dSCEventInfo);
        parent.RaiseOnBeforeNextPage(parent, e);
    }
    
    public virtual void BeforePreviousPage(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_BeforePreviousPageEvent e = new _DataSourceControlEvent_BeforePreviousPageEvent(dSCEventInfo);
        parent.RaiseOnBeforePreviousPage(parent, e);
    }
    
    public virtual void BeforeFirstPage(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_BeforeFirstPageEvent e = new _DataSourceControlEvent_BeforeFirstPageEvent(dSCEventInfo);
        parent.RaiseOnBeforeFirstPage(parent, e);
    }
    
    public virtual void BeforeCollapse(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_BeforeCollapseEvent e = new _DataSourceControlEvent_BeforeCollapseEvent(dSCEventInfo);
        parent.RaiseOnBeforeCollapse(parent, e);
    }
    
    public virtual void BeforeExpand(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_BeforeExpandEvent e = new _DataSourceControlEvent_BeforeExpandEvent(dSCEventInfo);
        parent.RaiseOnBeforeExpand(parent, e);
    }
    
    public virtual void Current(OWC11.DSCEventInfo dSCEventInfo)
    {
        _DataSourceControlEvent_CurrentEvent e = new _DataSourceControlEvent_CurrentEvent(dSCEventInfo);
        // Last callback of the interface. Every one of the interface's methods needs an
        // implementation here, so it cannot be dropped even if nothing subscribes to it.
        parent.RaiseOnCurrent(parent, e);
    }
}
/// <summary>
/// The CLSID in this attribute and the string passed to the base constructor must name the same
/// class, because AxHost uses the constructor's CLSID to create the control.
/// </summary>
[AxHost.Clsid("{0002e55c-0000-0000-c000-000000000046}")]
[DesignTimeVisible(true)]
public class AxRecordNavigationControl : AxHost
{
    
    /// <summary>
    /// Typed interface to the hosted object. It stays null until AttachInterfaces succeeds, and
    /// every member except DataSource checks it before use.
    /// </summary>
    private OWC11.INavigationControl ocx;
    
    /// <summary>
    /// Holds the sink object that CreateSink registers, so it stays referenced while it is
    /// connected.
    /// </summary>
    private AxRecordNavigationControlEventMulticaster eventMulticaster;
    
    /// <summary>
    /// Connection returned by CreateSink and used only by DetachSink. It stays null if the
    /// connection failed.
    /// </summary>
    private AxHost.ConnectionPointCookie cookie;
    
    /// <summary>
    /// Cached DataSource value. It is kept even while ocx is null, so a value assigned early is not
    /// lost.
    /// </summary>
    private msdatasrc.DataSource axDataSource;
    
    public AxRecordNavigationControl() : 
            base("0002e55c-0000-0000-c000-000000000046")
    {
    }
    
    /// <summary>
    /// The setter stores the value first and forwards it only when the control is attached and
    /// PropsValid() holds. Otherwise the cached value is applied later by OnInPlaceActive. The
    /// getter always returns the cache, never a value read back from the control. Unlike the other
    /// properties it is not hidden from designer serialization.
    /// </summary>
    [DispId(700)]
    public virtual msdatasrc.DataSource DataSource
    {
        set
        {
            this.axDataSource = value;
            if ((ocx != null) && PropsValid())
            {
                ocx.DataSource = value;
            }
        }
        get
        {
            return axDataSource;
        }
    }
    
    /// <summary>
    /// Pass-through property. With no attached control, both get and set throw
    /// InvalidActiveXStateException, tagged with the property name and access kind, instead of a
    /// NullReferenceException.
    /// </summary>
    [DispId(701)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual string RecordSource
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("RecordSource", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.RecordSource = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("RecordSource", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.RecordSource;
        }
    }
    
    /// <summary>
    /// Same guarded pass-through as RecordSource. The value lives only in the hosted control, not
    /// in a field of this class.
    /// </summary>
    [DispId(702)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual string RecordsetLabel
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("RecordsetLabel", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.RecordsetLabel = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("RecordsetLabel", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.RecordsetLabel;
        }
    }
    
    /// <summary>
    /// This property and the other Show... properties below are hidden from designer serialization,
    /// so the designer writes no code for them. Setting one before the control is attached throws
    /// instead of being cached.
    /// </summary>
    [DispId(704)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool ShowFirstButton
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowFirstButton", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.ShowFirstButton = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowFirstButton", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.ShowFirstButton;
        }
    }
    
    [DispId(705)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool ShowPrevButton
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowPrevButton", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.ShowPrevButton = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowPrevButton", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.ShowPrevButton;
        }
    }
    
    [DispId(706)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool ShowNextButton
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowNextButton", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.ShowNextButton = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowNextButton", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.ShowNextButton;
        }
    }
    
    [DispId(707)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool ShowLastButton
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowLastButton", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.ShowLastButton = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowLastButton", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.ShowLastButton;
        }
    }
    
    [DispId(708)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool ShowNewButton
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowNewButton", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.ShowNewButton = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowNewButton", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.ShowNewButton;
        }
    }
    
    [DispId(709)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool ShowDelButton
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowDelButton", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.ShowDelButton = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowDelButton", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.ShowDelButton;
        }
    }
    
    /// <summary>
    /// Same guard as the other Show... properties: set and get both go straight to the control.
    /// </summary>
    [DispId(710)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool ShowSaveButton
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowSaveButton", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.ShowSaveButton = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowSaveButton", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.ShowSaveButton;
        }
    }
    
    [DispId(711)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool ShowUndoButton
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowUndoButton", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.ShowUndoButton = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowUndoButton", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.ShowUndoButton;
        }
    }
    
    [DispId(712)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool ShowSortAscendingButton
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowSortAscendingButton", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.ShowSortAscendingButton = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowSortAscendingButton", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.ShowSortAscendingButton;
        }
    }
    
    [DispId(713)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool ShowSortDescendingButton
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowSortDescendingButton", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.ShowSortDescendingButton = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowSortDescendingButton", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.ShowSortDescendingButton;
        }
    }
    
    [DispId(714)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool ShowFilterBySelectionButton
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowFilterBySelectionButton", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.ShowFilterBySelectionButton = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowFilterBySelectionButton", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.ShowFilterBySelectionButton;
        }
    }
    
    [DispId(715)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool ShowToggleFilterButton
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowToggleFilterButton", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.ShowToggleFilterButton = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowToggleFilterButton", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.ShowToggleFilterButton;
        }
    }
    
    [DispId(716)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool ShowHelpButton
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowHelpButton", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.ShowHelpButton = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowHelpButton", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.ShowHelpButton;
        }
    }
    
    /// <summary>
    /// Pass-through like the button flags. Without an attached control it throws rather than
    /// returning false.
    /// </summary>
    [DispId(718)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool ShowLabel
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowLabel", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.ShowLabel = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowLabel", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.ShowLabel;
        }
    }
    
    /// <summary>
    /// Stored only in the hosted control. Reading it before attachment throws, and the wrapper does
    /// not check the returned string.
    /// </summary>
    [DispId(719)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual string FontName
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("FontName", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx.FontName = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("FontName", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx.FontName;
        }
    }
    
    /// <summary>
    /// Besides being hidden from serialization like its neighbours, Browsable(false) keeps it out
    /// of the property grid. It is otherwise the same guarded pass-through.
    /// </summary>
    [DispId(720)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public virtual string _State
    {
        set
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("_State", AxHost.ActiveXInvokeKind.PropertySet);
            }
            ocx._State = value;
        }
        get
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("_State", AxHost.ActiveXInvokeKind.PropertyGet);
            }
            return ocx._State;
        }
    }
    
    /// <summary>
    /// Backing delegate for ButtonClick. It is null while no handler is subscribed, which is why
    /// RaiseOnButtonClick checks it.
    /// </summary>
    private _NavigationEvent_ButtonClickEventHandler co;
    
    /// <summary>
    /// Explicit accessors store handlers in co. Delegate.Combine with a null co returns the added
    /// handler unchanged, and removing the last handler sets co back to null.
    /// </summary>
    public event _NavigationEvent_ButtonClickEventHandler ButtonClick
    {
        add
        {
            co = (_NavigationEvent_ButtonClickEventHandler)System.Delegate.Combine(co, value);
        }
        remove
        {
            co = (_NavigationEvent_ButtonClickEventHandler)System.Delegate.Remove(co, value);
        }
    }
    
    /// <summary>
    /// Method forwarders use the MethodInvoke kind in the exception, so the error says which call
    /// was made before the control was attached.
    /// </summary>
    public virtual void ReleaseDataPage()
    {
        if ((ocx == null))
        {
            throw new AxHost.InvalidActiveXStateException("ReleaseDataPage", AxHost.ActiveXInvokeKind.MethodInvoke);
        }
        ocx.ReleaseDataPage();
    }
    
    /// <summary>
    /// Forwards straight to the control after the same attachment check as ReleaseDataPage.
    /// </summary>
    public virtual void Redraw()
    {
        if ((ocx == null))
        {
            throw new AxHost.InvalidActiveXStateException("Redraw", AxHost.ActiveXInvokeKind.MethodInvoke);
        }
        ocx.Redraw();
    }
    
    /// <summary>
    /// Returns the control's answer for the given button value. The wrapper adds no mapping or
    /// caching of its own.
    /// </summary>
    public virtual bool IsButtonEnabled(OWC11.NavButtonEnum navbtn)
    {
        if ((ocx == null))
        {
            throw new AxHost.InvalidActiveXStateException("IsButtonEnabled", AxHost.ActiveXInvokeKind.MethodInvoke);
        }
        return ocx.IsButtonEnabled(navbtn);
    }
    
    /// <summary>
    /// Creates the sink and connects it to the control's _NavigationEvent connection point. Any
    /// failure is swallowed. In that case ButtonClick never fires and cookie stays null, with
    /// nothing to report the problem.
    /// </summary>
    protected override void CreateSink()
    {
        try
        {
            eventMulticaster = new AxRecordNavigationControlEventMulticaster(this);
            cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(OWC11._NavigationEvent));
        }
        catch (Exception)
        {
        }
    }
    
    /// <summary>
    /// Disconnects the sink registered in CreateSink. If the connection was never made, cookie is
    /// null and the resulting exception is swallowed by the empty catch.
    /// </summary>
    protected override void DetachSink()
    {
        try
        {
            cookie.Disconnect();
        }
        catch (Exception)
        {
        }
    }
    
    /// <summary>
    /// GetOcx returns the hosted object. If the cast to INavigationControl fails, the exception is
    /// swallowed and ocx stays null, so every guarded member then throws
    /// InvalidActiveXStateException.
    /// </summary>
    protected override void AttachInterfaces()
    {
        try
        {
            ocx = ((OWC11.INavigationControl)(GetOcx()));
        }
        catch (Exception)
        {
        }
    }
    
    /// <summary>
    /// Internal so the multicaster in this assembly can call it. The null check skips the call when
    /// nothing is subscribed. Handlers run in subscription order on the caller's thread.
    /// </summary>
    internal void RaiseOnButtonClick(object sender, _NavigationEvent_ButtonClickEvent e)
    {
        if ((co != null))
        {
            co(sender, e);
        }
    }

    /// <summary>
    /// The base call runs first, then any DataSource cached earlier is pushed to the control. For
    /// example, a DataSource set before the control was attached is only stored in axDataSource,
    /// and it reaches the control here. A null cache leaves the control's DataSource untouched.
    /// </summary>
    protected override void OnInPlaceActive()
    {
        base.OnInPlaceActive();
        if (axDataSource!=null)
        {
            ocx.DataSource = axDataSource;
        }
    }
}

/// <summary>
/// Argument for ButtonClick. It holds the NavButtonEnum value the control reported, which handlers
/// can compare against the same enum used by IsButtonEnabled.
/// </summary>
public class _NavigationEvent_ButtonClickEvent
{
    public OWC11.NavButtonEnum navButton;
    
    public _NavigationEvent_ButtonClickEvent(OWC11.NavButtonEnum navButton)
    {
        this.navButton = navButton;
    }
    

}

/// <summary>
/// Sink for the navigation control's events, created in CreateSink. It turns the COM ButtonClick
/// call into a managed event raised on the host control.
/// </summary>
public class AxRecordNavigationControlEventMulticaster : OWC11._NavigationEvent
{
    
    /// <summary>
    /// Owning control, set in the constructor. CreateSink always passes the host itself.
    /// </summary>
    private AxRecordNavigationControl parent;
    
    public AxRecordNavigationControlEventMulticaster(AxRecordNavigationControl parent)
    {
        this.parent = parent;
    }
    /// <summary>
    /// Wraps the button value in a new argument object and raises it with the host control as
    /// sender. A handler's exception is not caught here and travels back up this COM call.
    /// </summary>
    public virtual void ButtonClick(OWC11.NavButtonEnum navButton)
    {
        _NavigationEvent_ButtonClickEvent e = new _NavigationEvent_ButtonClickEvent(navButton);
        parent.RaiseOnButtonClick(parent, e);
    }
}
}
