namespace Minevan.Rentalin.Common.Data
{
	public enum SgUserState
	{
		Activo,
		Inactivo,
		Deleted,

		// Meanings the callers use that had no member
		NotDeclared,

		// Other spellings used by the callers
		ACTIVATED = Activo,
		/// <summary>
		/// Aliases share their member's value, so comparisons and switches treat every spelling
		/// alike.
		/// </summary>
		ACTIVE = Activo,
		Active = Activo,
		SgActiveUser = Activo,
		Enabled = Activo,
		INACTIVE = Inactivo,
		Inactive = Inactivo,
		SgUnActiveUser = Inactivo,
		Disabled = Inactivo,
		REMOVED = Deleted,
		sgDeleted = Deleted,
		SG_USER_STATE_OBSOLETE = Deleted
	}
}
