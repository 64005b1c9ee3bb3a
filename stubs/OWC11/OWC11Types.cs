// Stand-in for the Office Web Components 11 type library (Interop.OWC11, COM; not served by any registry):
// the event interfaces, helper interfaces and enumerations that the AxInterop.OWC11 code and the report components name.

namespace OWC11
{
	#region Helper interfaces
	/// <summary>
	/// A value passed by reference to an event handler (the handler may change it).
	/// </summary>
	public interface ByRef
	{
		object Value { get; set; }
	}

	/// <summary>
	/// The drawing surface handed to the chart rendering events.
	/// </summary>
	public interface ChChartDraw
	{
	}

	/// <summary>
	/// Information about a data source control event.
	/// </summary>
	public interface DSCEventInfo
	{
	}
	#endregion

	#region Event interfaces
	/// <summary>
	/// Events of the PivotTable control (implemented by AxPivotTableEventMulticaster).
	/// </summary>
	public interface IPivotControlEvents
	{
		void BeforeScreenTip(ByRef screenTipText, object sourceObject);
		void EndEdit(bool accept, ByRef finalValue, ByRef cancel, ByRef errorDescription);
		void StartEdit(object selection, object activeObject, ByRef initialValue, ByRef arrowMode, ByRef caretPosition, ByRef cancel, ByRef errorDescription);
		void BeforeContextMenu(int x, int y, ByRef menu, ByRef cancel);
		void BeforeKeyPress(int keyAscii, ByRef cancel);
		void BeforeKeyUp(int keyCode, int shift, ByRef cancel);
		void BeforeKeyDown(int keyCode, int shift, ByRef cancel);
		void KeyPress(int keyAscii);
		void KeyUp(int keyCode, int shift);
		void KeyDown(int keyCode, int shift);
		void CommandExecute(object command, bool succeeded);
		void CommandBeforeExecute(object command, ByRef cancel);
		void CommandTipText(object command, ByRef caption);
		void CommandChecked(object command, ByRef @checked);
		void CommandEnabled(object command, ByRef enabled);
		void DblClick();
		void Click();
		void MouseWheel(bool page, int count);
		void MouseUp(int button, int shift, int x, int y);
		void MouseMove(int button, int shift, int x, int y);
		void MouseDown(int button, int shift, int x, int y);
		void OnDisconnect();
		void OnConnect();
		void Query();
		void BeforeQuery();
		/// <summary>
		/// PivotTableReasonEnum and PivotViewReasonEnum have no members in this stub, unlike OWC11,
		/// which names each reason; a handler here gets the reason only as a number.
		/// </summary>
		void PivotTableChange(PivotTableReasonEnum reason);
		void DataChange(PivotDataReasonEnum reason);
		void ViewChange(PivotViewReasonEnum reason);
		void SelectionChange();
	}

	/// <summary>
	/// Events of the ChartSpace control (implemented by AxChartSpaceEventMulticaster).
	/// </summary>
	public interface IChartEvents
	{
		void ViewChange();
		void AfterLayout(ChChartDraw drawObject);
		void AfterFinalRender(ChChartDraw drawObject);
		void AfterRender(ChChartDraw drawObject, object chartObject);
		void BeforeRender(ChChartDraw drawObject, object chartObject, ByRef cancel);
		void BeforeContextMenu(int x, int y, ByRef menu, ByRef cancel);
		void CommandExecute(object command, bool succeeded);
		void CommandBeforeExecute(object command, ByRef cancel);
		void CommandTipText(object command, ByRef caption);
		void CommandChecked(object command, ByRef @checked);
		void CommandEnabled(object command, ByRef enabled);
		void BeforeScreenTip(ByRef tipText, object contextObject);
		void SelectionChange();
		void MouseWheel(bool page, int count);
		void MouseUp(int button, int shift, int x, int y);
		void MouseMove(int button, int shift, int x, int y);
		void MouseDown(int button, int shift, int x, int y);
		void BeforeKeyPress(int keyAscii, ByRef cancel);
		void BeforeKeyUp(int keyCode, int shift, ByRef cancel);
		void BeforeKeyDown(int keyCode, int shift, ByRef cancel);
		void KeyPress(int keyAscii);
		void KeyUp(int keyCode, int shift);
		void KeyDown(int keyCode, int shift);
		void Click();
		void DblClick();
		void DataSetChange();
	}

	/// <summary>
	/// Events of the DataSourceControl (implemented by AxDataSourceControlEventMulticaster).
	/// </summary>
	public interface _DataSourceControlEvent
	{
		void Focus(DSCEventInfo dSCEventInfo);
		void Undo(DSCEventInfo dSCEventInfo);
		void RecordExit(DSCEventInfo dSCEventInfo);
		void Dirty(DSCEventInfo dSCEventInfo);
		void BeforeUpdate(DSCEventInfo dSCEventInfo);
		void BeforeOverwrite(DSCEventInfo dSCEventInfo);
		void BeforeInsert(DSCEventInfo dSCEventInfo);
		void BeforeDelete(DSCEventInfo dSCEventInfo);
		void AfterUpdate(DSCEventInfo dSCEventInfo);
		void AfterInsert(DSCEventInfo dSCEventInfo);
		void AfterDelete(DSCEventInfo dSCEventInfo);
		void RecordsetSaveProgress(DSCEventInfo dSCEventInfo);
		void BeforeInitialBind(DSCEventInfo dSCEventInfo);
		void DataPageComplete(DSCEventInfo dSCEventInfo);
		void DataError(DSCEventInfo dSCEventInfo);
		void BeforeLastPage(DSCEventInfo dSCEventInfo);
		void BeforeNextPage(DSCEventInfo dSCEventInfo);
		void BeforePreviousPage(DSCEventInfo dSCEventInfo);
		void BeforeFirstPage(DSCEventInfo dSCEventInfo);
		void BeforeCollapse(DSCEventInfo dSCEventInfo);
		void BeforeExpand(DSCEventInfo dSCEventInfo);
		void Current(DSCEventInfo dSCEventInfo);
	}

	/// <summary>
	/// Events of the RecordNavigationControl.
	/// </summary>
	public interface _NavigationEvent
	{
		/// <summary>
		/// NavButtonEnum has no members in this stub, unlike OWC11, which names each navigation
		/// button.
		/// </summary>
		void ButtonClick(NavButtonEnum navButton);
	}
	#endregion

	#region Record navigation control
	/// <summary>
	/// The record navigation control's own interface (wrapped by AxRecordNavigationControl).
	/// </summary>
	public interface INavigationControl
	{
		msdatasrc.DataSource DataSource { get; set; }
		string RecordSource { get; set; }
		string RecordsetLabel { get; set; }
		bool ShowFirstButton { get; set; }
		bool ShowPrevButton { get; set; }
		bool ShowNextButton { get; set; }
		bool ShowLastButton { get; set; }
		bool ShowNewButton { get; set; }
		bool ShowDelButton { get; set; }
		bool ShowSaveButton { get; set; }
		bool ShowUndoButton { get; set; }
		bool ShowSortAscendingButton { get; set; }
		bool ShowSortDescendingButton { get; set; }
		bool ShowFilterBySelectionButton { get; set; }
		bool ShowToggleFilterButton { get; set; }
		bool ShowHelpButton { get; set; }
		bool ShowLabel { get; set; }
		string FontName { get; set; }
		string _State { get; set; }
		void ReleaseDataPage();
		void Redraw();
		bool IsButtonEnabled(NavButtonEnum navbtn);
	}
	#endregion

	#region Enumerations
	/// <summary>Why the data of a PivotTable changed.</summary>
	public enum PivotDataReasonEnum
	{
		plDataReasonRecalc,
		plDataReasonSort
	}

	/// <summary>Why a PivotTable changed (no member is used by Minevan).</summary>
	public enum PivotTableReasonEnum
	{
	}

	/// <summary>Why a PivotTable view changed (no member is used by Minevan).</summary>
	public enum PivotViewReasonEnum
	{
	}

	/// <summary>A button of the record navigation control (no member is used by Minevan).</summary>
	public enum NavButtonEnum
	{
	}

	/// <summary>The kind of provider behind a PivotTable.</summary>
	public enum ProviderType
	{
		plProviderTypeUnknown,
		plProviderTypeRelational,
		plProviderTypeOLAP
	}

	/// <summary>Where the chart space legend sits.</summary>
	public enum ChartLegendPositionEnum
	{
		chLegendPositionAutomatic,
		chLegendPositionBottom
	}

	/// <summary>How multiple charts are laid out.</summary>
	public enum ChartChartLayoutEnum
	{
		chChartLayoutAutomatic,
		chChartLayoutHorizontal,
		chChartLayoutVertical
	}

	/// <summary>Special colour values.</summary>
	public enum ChartColorIndexEnum
	{
		chColorAutomatic = -1,
		chColorNone = -2
	}

	/// <summary>The kind of data a chart space is bound to.</summary>
	public enum ChartDataSourceTypeEnum
	{
		chDataSourceMultidimensional,
		chDataSourcePivotCube,
		chDataSourcePivotTable,
		chDataSourceRelational
	}
	#endregion
}
