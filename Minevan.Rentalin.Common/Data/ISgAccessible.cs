/*
 * Contract for any object that carries a settable SgAccessLevel value.
 */
namespace Minevan.Rentalin.Common.Data
{
	public interface ISgAccessible
	{
		SgAccessLevel AccessLevel{get;set;}
	}
}
