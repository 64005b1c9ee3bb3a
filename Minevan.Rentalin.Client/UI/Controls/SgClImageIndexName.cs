namespace Minevan.Rentalin.Client.UI.Controls
{
	/// <summary>
	/// Indexes of the images in the image list of SgClToolTreeView (in the order it adds them).
	/// </summary>
	public enum SgClImageIndexName
	{
		/// <summary>
		/// Each value must equal the position at which its image is added; changing that order
		/// shifts them all.
		/// </summary>
		CLOSED_FOLDER = 0,
		OPEN_FOLDER = 1,
		TOOL = 2,
		TOOL_PROJECT = 3,
		TOOL_PROJECT_FILE = 4,
		TOOL_PROJECT_FILE_CHECKED_OUT = 5,
		TOOL_PROJECT_FILE_CHECKED_IN = 6,
		EXCEL_FILE = 7,
		TOOLS_ROOT = 8
	}
}
