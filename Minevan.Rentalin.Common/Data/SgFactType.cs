/*
 * Kinds of fact, valued 0 to 5 in declaration order.
 */
namespace Minevan.Rentalin.Common.Data
{
	public enum SgFactType
	{
		Totales,
		Acumulados,
		Saldos,
		Indices,
		Tasas,
		Otros
	}
}
