/*
 * Handler signature that delivers a query's DxSearchResults2 results along with the sender.
 */
#region Using Directives

using Minevan.Core.Data;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.Search
{
    public delegate void QueryProcessedEventHandler(object sender, DxSearchResults2 aResults);
}
