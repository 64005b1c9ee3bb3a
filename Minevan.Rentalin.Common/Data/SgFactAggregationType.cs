/*
 * Aggregation kinds for a fact, valued 0 to 3 in declaration order.
 */
namespace Minevan.Rentalin.Common.Data
{
	public enum SgFactAggregationType
	{
		Suma,
		Promedio,
		Conteo,
		Otro
	}
}
