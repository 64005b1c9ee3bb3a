/*
 * Day names from Domingo at 0 to Sábado at 6, in the same order as DayOfWeek.
 */
namespace Minevan.Rentalin.Common.EventScheduler
{
	public enum DiaDeSemana
	{
		Domingo,
		Lunes,
		Martes,
		Miércoles,
		Jueves,
		Viernes,
		Sábado
	}
}
