namespace Minevan.Rentalin.Client.UI.Controls
{
	/// <summary>
	/// Indexes of the images in the tool tree's image list, in the order SgClToolTreeView adds them.
	/// </summary>
	public enum SgClImageIndexName
	{
		CLOSED_FOLDER,
		OPEN_FOLDER,
		TOOL,
		TOOL_PROJECT,
		TOOL_PROJECT_FILE,
		TOOL_PROJECT_FILE_CHECK_OUT,
		TOOL_PROJECT_FILE_CHECK_IN,
		EXCEL_FILE,
		TOOLS_ROOT
	}
}
