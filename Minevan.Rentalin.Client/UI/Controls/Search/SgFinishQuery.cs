/*
 * Parameterless callback with no result, used to finish a query.
 */
#region Using Directives


#endregion

namespace Minevan.Rentalin.Client.UI.Controls.Search
{
    public delegate void SgFinishQuery();
}
