/*
 * Declares a result type that carries no data and has only a parameterless constructor.
 */
namespace Minevan.Rentalin.Common.Data
{
	public class SgSearchResult
	{
		#region Constructors

		public SgSearchResult()
		{
		}
		
		#endregion
	}
}
