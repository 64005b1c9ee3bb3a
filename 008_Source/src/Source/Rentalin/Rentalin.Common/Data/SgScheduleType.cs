namespace Minevan.Rentalin.Common.Data
{
	public enum SgScheduleType
	{
		Diario,
		Semanal,
		Mensual,
		Unica,
		Nunca
	}
}
