namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// Many aliases share Professional's value, so ToString on it may return any of them.
	/// DalreliaLite and None have no aliases.
	/// </summary>
	public enum SgEdition
	{
		DalreliaLite,
		Lite,
		Professional,

		// Meanings the callers use that had no member
		None,

		// Other spellings used by the callers
		Basic = Lite,
		PRO = Professional,
		SgPro = Professional,
		Professional_2 = Professional,
		Principal = Professional,
		EnterpriseEdition = Professional,
		ENTERPRISE = Professional,
		SgEnterprise = Professional,
		Standard = Professional,
		STANDARD = Professional,
		SGEF = Professional,
		ISAGEF = Professional,
		SGEN_AEX = Professional,
		Municipal = Professional,
		Minevan = Professional,
		Ejecutivo = Professional,
		Free = Professional
	}
}
