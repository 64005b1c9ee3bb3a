/*
 * License kinds valued 0 to 2; aliases share those values, for example Trial (0) or Secure (2).
 */
namespace Minevan.Rentalin.Common.Data
{
	public enum SgLicenseType
	{
		Evaluation,
		Perpetual,
		Suscription,

		// Other spellings used by the callers
		sgEvaluation = Evaluation,
		Trial = Evaluation,
		SgUnlimited = Perpetual,
		sgServer = Perpetual,
		sgSubscription = Suscription,
		Sucribed = Suscription,
		Secure = Suscription
	}
}
