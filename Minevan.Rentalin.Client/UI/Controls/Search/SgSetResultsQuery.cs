/*
 * Callback that receives a query's DxSearchResults2 to set as the results.
 */
#region Using Directives

using Minevan.Core.Data;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.Search
{
    public delegate void SgSetResultsQuery(DxSearchResults2 aResults);
}
