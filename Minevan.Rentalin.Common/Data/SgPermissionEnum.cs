namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// IDs of the permissions (table "permission") that the data mart tree checks; the same IDs as the
	/// client's permission list.
	/// </summary>
	public enum SgPermissionEnum
	{
		/// <summary>
		/// Values are the permission table IDs and must not be renumbered. Gaps are IDs not listed
		/// here.
		/// </summary>
		OPEN_CUBE = 5,
		NEW_DATAMART = 34,
		DELETE_DATAMART = 35,
		EDIT_DATAMART = 36,
		NEW_FOLDER = 37,
		DELETE_FOLDER = 38,
		EDIT_FOLDER = 39,
		NEW_JOB = 40,
		EDIT_JOB = 41,
		NEW_TASK = 42,
		DELETE_TASK = 43,
		EDIT_TASK = 44,
		NEW_CUBE = 45,
		DELETE_CUBE = 46,
		EDIT_CUBE = 47,
		EXECUTE_JOB_NOW = 56,
		EXECUTE_TASK_NOW = 57,
		DELETE_JOB = 59,
		UPDATE_EXTERNAL_SOURCE_ADMIN = 65
	}
}
