/*
 * Item kinds a search can target. Any is 0, Cube is 12 and Folder is 13, and each alias below
 * reuses a base value.
 */
namespace Minevan.Rentalin.Common.Data
{
	public enum SgSearchItemType
	{
		Any,
		Report,
		ReportBook,
		DataSource,
		Tool,
		ToolFile,
		User,
		UserRole,
		Repository,
		DataMart,
		Task,
		Job,
		Cube,

		// Meanings the callers use that had no member
		Folder,

		// Other spellings used by the callers
		None = Any,
		/// <summary>
		/// Workspace, like None, equals Any (0).
		/// </summary>
		Workspace = Any,
		REPORT = Report,
		ReportModel = Report,
		REPORTBOOK = ReportBook,
		REPORT_BOOK = ReportBook,
		DATASOURCE = DataSource,
		DATA_SOURCE = DataSource,
		TOOL = Tool,
		TOOLFILE = ToolFile,
		TOOL_FILE = ToolFile,
		USER = User,
		Users_System = User,
		USERROLE = UserRole,
		USER_ROLE = UserRole,
		Profiles_System = UserRole,
		REPOSITORY = Repository,
		DATAMART = DataMart,
		DATA_MART = DataMart,
		TASK = Task,
		ETLTask = Task,
		JOB = Job,
		CreateDataMartJob = Job,
		CUBE = Cube,
		/// <summary>
		/// SgCubeModel here is only an enum name equal to Cube (12), not the model type.
		/// </summary>
		SgCubeModel = Cube
	}
}
