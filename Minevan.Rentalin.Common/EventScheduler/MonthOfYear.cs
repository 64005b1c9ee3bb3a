/*
 * Month names from Enero at 0 to Diciembre at 11, one less than DateTime.Month.
 */
namespace Minevan.Rentalin.Common.EventScheduler
{
	public enum MonthOfYear
	{
		Enero,
		Febrero,
		Marzo,
		Abril,
		Mayo,
		Junio,
		Julio,
		Agosto,
		Septiembre,
		Octubre,
		Noviembre,
		Diciembre
	}
}
