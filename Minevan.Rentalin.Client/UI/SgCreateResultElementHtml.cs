/*
 * Produces the HTML string that renders one search result element.
 */
#region Using Directives


using Minevan.Core.Data;

#endregion

namespace Minevan.Rentalin.Client.UI
{
    public delegate string SgCreateResultElementHtml(DxSearchResult aSearchResult);
}
