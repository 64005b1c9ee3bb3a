using System;

namespace Minevan.Core.Data
{
	/// <summary>
	/// What happened to a model.
	/// </summary>
	public enum DxModelUpdateType
	{
		/// <summary>
		/// Aliases share these numbers, so they compare equal; CubeInfo (3) has no alias.
		/// </summary>
		None = 0,
		Addition = 1,
		Edition = 2,
		CubeInfo = 3,
		Deletion = 4,

		// Other spellings used by the callers
		NONE = None,
		Default = None,
		ADDITION = Addition,
		Add = Addition,
		Added = Addition,
		eAdded = Addition,
		UPDATETYPE_INSERT = Addition,
		Edited = Edition,
		eModified = Edition,
		UPDATE = Edition,
		Name = Edition,
		DELETION = Deletion,
		Deleted = Deletion,
		eDeleted = Deletion,
		Remove = Deletion,
		Removed = Deletion,
		UPDATETYPE_DELETE = Deletion
	}
}
