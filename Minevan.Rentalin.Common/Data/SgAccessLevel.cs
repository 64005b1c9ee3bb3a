namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// Each alias below has the value of the member it names, so it compares equal to that member.
	/// PROTECTED equals Public, not Protected.
	/// </summary>
	public enum SgAccessLevel
	{
		Private,
		Protected,
		Public,
		External,

		// Meanings the callers use that had no member
		Sistema,

		// Other spellings used by the callers
		PRIVATE = Private,
		Privado = Private,
		ForAdministrator = Private,
		Hidden = Private,
		Administrator = Private,
		SuperUser = Protected,
		PUBLIC = Public,
		Publico = Public,
		ForAllID = Public,
		UNSECURE = Public,
		Autorized = Public,
		SPIM = External,
		Spim = External,
		ForSPIM = External,
		ExternalWrite = Sistema,
		ForUser = Sistema,
		MINEVAN = Sistema,
		Minevan = Sistema,
		ReadOnly = Sistema,
		Administration = Sistema,
		// publishing: a published book is public (last, so that Mono writes the levels as Public and Sistema)
		PROTECTED = Public,
		PrivateToGroup = Public
	}
}
