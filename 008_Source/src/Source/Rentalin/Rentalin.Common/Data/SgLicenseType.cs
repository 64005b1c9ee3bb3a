namespace Minevan.Rentalin.Common.Data
{
	public enum SgLicenseType
	{
		Evaluation,
		Perpetual,
		Suscription
	}

}
