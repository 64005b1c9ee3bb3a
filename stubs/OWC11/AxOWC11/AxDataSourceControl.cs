// Stand-in for the AxOWC11.AxDataSourceControl ActiveX wrapper (aximp output over the OWC11 DataSourceControl;
// COM, Windows only, not served by any registry): a Control wrapping OWC11.DataSourceControlClass (binding
// and definition only; no data access here, so its data events have nothing to report).
using System;

namespace AxOWC11
{
	/// <summary>
	/// The DataSourceControl: binding, XMLData and the control's events.
	/// </summary>
	public class AxDataSourceControl : AxOwcControl
	{
		/// <summary>
		/// As in the chart stub, the component exists from construction, so its properties never
		/// meet the real wrapper's AxHost.InvalidActiveXStateException for an uncreated control.
		/// </summary>
		private readonly OWC11.DataSourceControlClass mOcx = new OWC11.DataSourceControlClass();

		/// <summary>
		/// Only repainting is hooked here and no event sink is created, unlike the real wrapper's
		/// CreateSink, so the events below reach handlers only when a RaiseOn method is called.
		/// </summary>
		public AxDataSourceControl()
		{
			AttachOcx();
		}

		protected override OWC11.OwcComponent Ocx { get { return mOcx; } }

		#region Events
		public event _DataSourceControlEvent_FocusEventHandler FocusEvent;
		internal void RaiseOnFocusEvent(object aSender, _DataSourceControlEvent_FocusEvent aArgs) { if (FocusEvent != null) FocusEvent(aSender, aArgs); }
		public event _DataSourceControlEvent_UndoEventHandler Undo;
		internal void RaiseOnUndo(object aSender, _DataSourceControlEvent_UndoEvent aArgs) { if (Undo != null) Undo(aSender, aArgs); }
		public event _DataSourceControlEvent_RecordExitEventHandler RecordExit;
		internal void RaiseOnRecordExit(object aSender, _DataSourceControlEvent_RecordExitEvent aArgs) { if (RecordExit != null) RecordExit(aSender, aArgs); }
		public event _DataSourceControlEvent_DirtyEventHandler Dirty;
		internal void RaiseOnDirty(object aSender, _DataSourceControlEvent_DirtyEvent aArgs) { if (Dirty != null) Dirty(aSender, aArgs); }
		public event _DataSourceControlEvent_BeforeUpdateEventHandler BeforeUpdate;
		internal void RaiseOnBeforeUpdate(object aSender, _DataSourceControlEvent_BeforeUpdateEvent aArgs) { if (BeforeUpdate != null) BeforeUpdate(aSender, aArgs); }
		public event _DataSourceControlEvent_BeforeOverwriteEventHandler BeforeOverwrite;
		internal void RaiseOnBeforeOverwrite(object aSender, _DataSourceControlEvent_BeforeOverwriteEvent aArgs) { if (BeforeOverwrite != null) BeforeOverwrite(aSender, aArgs); }
		public event _DataSourceControlEvent_BeforeInsertEventHandler BeforeInsert;
		internal void RaiseOnBeforeInsert(object aSender, _DataSourceControlEvent_BeforeInsertEvent aArgs) { if (BeforeInsert != null) BeforeInsert(aSender, aArgs); }
		public event _DataSourceControlEvent_BeforeDeleteEventHandler BeforeDelete;
		internal void RaiseOnBeforeDelete(object aSender, _DataSourceControlEvent_BeforeDeleteEvent aArgs) { if (BeforeDelete != null) BeforeDelete(aSender, aArgs); }
		public event _DataSourceControlEvent_AfterUpdateEventHandler AfterUpdate;
		internal void RaiseOnAfterUpdate(object aSender, _DataSourceControlEvent_AfterUpdateEvent aArgs) { if (AfterUpdate != null) AfterUpdate(aSender, aArgs); }
		public event _DataSourceControlEvent_AfterInsertEventHandler AfterInsert;
		internal void RaiseOnAfterInsert(object aSender, _DataSourceControlEvent_AfterInsertEvent aArgs) { if (AfterInsert != null) AfterInsert(aSender, aArgs); }
		public event _DataSourceControlEvent_AfterDeleteEventHandler AfterDelete;
		internal void RaiseOnAfterDelete(object aSender, _DataSourceControlEvent_AfterDeleteEvent aArgs) { if (AfterDelete != null) AfterDelete(aSender, aArgs); }
		public event _DataSourceControlEvent_RecordsetSaveProgressEventHandler RecordsetSaveProgress;
		internal void RaiseOnRecordsetSaveProgress(object aSender, _DataSourceControlEvent_RecordsetSaveProgressEvent aArgs) { if (RecordsetSaveProgress != null) RecordsetSaveProgress(aSender, aArgs); }
		public event _DataSourceControlEvent_BeforeInitialBindEventHandler BeforeInitialBind;
		internal void RaiseOnBeforeInitialBind(object aSender, _DataSourceControlEvent_BeforeInitialBindEvent aArgs) { if (BeforeInitialBind != null) BeforeInitialBind(aSender, aArgs); }
		public event _DataSourceControlEvent_DataPageCompleteEventHandler DataPageComplete;
		internal void RaiseOnDataPageComplete(object aSender, _DataSourceControlEvent_DataPageCompleteEvent aArgs) { if (DataPageComplete != null) DataPageComplete(aSender, aArgs); }
		public event _DataSourceControlEvent_DataErrorEventHandler DataError;
		internal void RaiseOnDataError(object aSender, _DataSourceControlEvent_DataErrorEvent aArgs) { if (DataError != null) DataError(aSender, aArgs); }
		public event _DataSourceControlEvent_BeforeLastPageEventHandler BeforeLastPage;
		internal void RaiseOnBeforeLastPage(object aSender, _DataSourceControlEvent_BeforeLastPageEvent aArgs) { if (BeforeLastPage != null) BeforeLastPage(aSender, aArgs); }
		public event _DataSourceControlEvent_BeforeNextPageEventHandler BeforeNextPage;
		internal void RaiseOnBeforeNextPage(object aSender, _DataSourceControlEvent_BeforeNextPageEvent aArgs) { if (BeforeNextPage != null) BeforeNextPage(aSender, aArgs); }
		public event _DataSourceControlEvent_BeforePreviousPageEventHandler BeforePreviousPage;
		internal void RaiseOnBeforePreviousPage(object aSender, _DataSourceControlEvent_BeforePreviousPageEvent aArgs) { if (BeforePreviousPage != null) BeforePreviousPage(aSender, aArgs); }
		public event _DataSourceControlEvent_BeforeFirstPageEventHandler BeforeFirstPage;
		internal void RaiseOnBeforeFirstPage(object aSender, _DataSourceControlEvent_BeforeFirstPageEvent aArgs) { if (BeforeFirstPage != null) BeforeFirstPage(aSender, aArgs); }
		public event _DataSourceControlEvent_BeforeCollapseEventHandler BeforeCollapse;
		internal void RaiseOnBeforeCollapse(object aSender, _DataSourceControlEvent_BeforeCollapseEvent aArgs) { if (BeforeCollapse != null) BeforeCollapse(aSender, aArgs); }
		public event _DataSourceControlEvent_BeforeExpandEventHandler BeforeExpand;
		internal void RaiseOnBeforeExpand(object aSender, _DataSourceControlEvent_BeforeExpandEvent aArgs) { if (BeforeExpand != null) BeforeExpand(aSender, aArgs); }
		public event _DataSourceControlEvent_CurrentEventHandler Current;
		internal void RaiseOnCurrent(object aSender, _DataSourceControlEvent_CurrentEvent aArgs) { if (Current != null) Current(aSender, aArgs); }
		#endregion
	}
}
