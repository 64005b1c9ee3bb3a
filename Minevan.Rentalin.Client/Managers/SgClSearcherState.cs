/*
 * Searcher states with fixed values: Active is zero and Inactive is three.
 */
namespace Minevan.Rentalin.Client.Managers
{
    public enum SgClSearcherState
    {
        Active     = 0,
        Updating   = 1,
        Querying   = 2,
        Inactive   = 3,
    }
}
