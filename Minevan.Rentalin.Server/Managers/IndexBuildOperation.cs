/*
 * Declares a two-member enum whose values are Build and Rebuild.
 */
namespace Minevan.Rentalin.Server.Managers
{
    public enum IndexBuildOperation
    {
        Build,
        Rebuild
    }
}
