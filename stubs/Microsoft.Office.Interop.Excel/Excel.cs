// Stand-in for the Microsoft Excel primary interop assembly (COM automation of Excel, Windows only; not served
// by any registry): only the members Minevan's print code calls (reached through `using Excel = ...`).
// There is no Excel to automate here: the application object can be made, shown, hidden and quit, but
// Workbooks.Add fails as it does where Excel cannot start, and the callers report that to the user.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	#region Enumerations
	public enum XlPaperSize { xlPaperLetter = 1 }
	public enum XlPageOrientation { xlPortrait = 1, xlLandscape = 2 }
	public enum XlBuiltInDialog { xlDialogPrint = 8 }
	#endregion

	/// <summary>The Excel application.</summary>
	public class Application
	{
		#region Members
		private readonly Workbooks mWorkbooks = new Workbooks();
		private readonly Dialogs mDialogs = new Dialogs();
		#endregion

		public Workbooks Workbooks { get { return mWorkbooks; } }
		public Dialogs Dialogs { get { return mDialogs; } }
		/// <summary>Version of the automated Excel ("" : none).</summary>
		public string Version { get { return ""; } }
		public bool UserControl { get; set; }
		public bool Visible { get; set; }
		public bool DisplayAlerts { get; set; }

		/// <summary>Ends the application (nothing was started).</summary>
		public void Quit()
		{
		}
	}

	/// <summary>The creatable class of Application.</summary>
	public class ApplicationClass : Application
	{
	}

	/// <summary>The open workbooks.</summary>
	public class Workbooks
	{
		/// <summary>Creates a workbook: fails, since no Excel is installed on this system.</summary>
		public Workbook Add(object aTemplate)
		{
			throw new COMException("Microsoft Excel is not installed on this system.");
		}
	}

	/// <summary>The built-in dialogs.</summary>
	public class Dialogs
	{
		public Dialog this[XlBuiltInDialog aDialog] { get { return new Dialog(); } }
	}

	/// <summary>A built-in dialog.</summary>
	public class Dialog
	{
		/// <summary>Shows the dialog: fails without Excel.</summary>
		public bool Show(params object[] aArguments)
		{
			throw new COMException("Microsoft Excel is not installed on this system.");
		}
	}

	/// <summary>A workbook and its sheets.</summary>
	public class Workbook
	{
		private readonly Sheets mWorksheets = new Sheets();
		public Sheets Worksheets { get { return mWorksheets; } }
	}

	/// <summary>The sheets of a workbook (by 1-based position).</summary>
	public class Sheets
	{
		private readonly List<Worksheet> mSheets = new List<Worksheet> { new Worksheet() };
		public object this[object aIndex] { get { return mSheets[(int)aIndex - 1]; } }
	}

	/// <summary>A worksheet.</summary>
	public class Worksheet
	{
		private readonly PageSetup mPageSetup = new PageSetup();
		private readonly Range mUsedRange = new Range();

		public PageSetup PageSetup { get { return mPageSetup; } }
		public Range UsedRange { get { return mUsedRange; } }

		public Range get_Range(object aCell1, object aCell2)
		{
			return new Range();
		}

		/// <summary>Pastes the clipboard: fails without Excel.</summary>
		public void Paste(object aDestination, object aLink)
		{
			throw new COMException("Microsoft Excel is not installed on this system.");
		}

		/// <summary>Shows the print preview: fails without Excel.</summary>
		public void PrintPreview(object aEnableChanges)
		{
			throw new COMException("Microsoft Excel is not installed on this system.");
		}
	}

	/// <summary>A range of cells.</summary>
	public class Range
	{
		public Range Columns { get { return this; } }

		public object AutoFit()
		{
			return true;
		}
	}

	/// <summary>The page setup of a worksheet.</summary>
	public class PageSetup
	{
		public string PrintTitleRows { get; set; }
		public string PrintTitleColumns { get; set; }
		public bool PrintGridlines { get; set; }
		public string CenterHeader { get; set; }
		public string CenterFooter { get; set; }
		public XlPaperSize PaperSize { get; set; }
		public XlPageOrientation Orientation { get; set; }
	}
}
