/*
 * Schedule kinds valued 0 to 4. Each English and SG_SCHEDULE_ alias reuses one of them; for
 * example, None and NoSchedule equal Nunca (4).
 */
namespace Minevan.Rentalin.Common.Data
{
	public enum SgScheduleType
	{
		Diario,
		Semanal,
		Mensual,
		Unica,
		Nunca,

		// Other spellings used by the callers
		Daily = Diario,
		SG_SCHEDULE_DAILY = Diario,
		Weekly = Semanal,
		SG_SCHEDULE_WEEKLY = Semanal,
		Monthly = Mensual,
		SG_SCHEDULE_MONTHLY = Mensual,
		OneTime = Unica,
		SG_SCHEDULE_ONE_TIME = Unica,
		None = Nunca,
		NoSchedule = Nunca,
		SG_SCHEDULE_NONE = Nunca
	}
}
