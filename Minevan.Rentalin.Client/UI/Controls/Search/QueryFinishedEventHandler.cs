/*
 * Handler signature raised with only the sender when a query finishes.
 */
namespace Minevan.Rentalin.Client.UI.Controls.Search
{
    public delegate void QueryFinishedEventHandler(object sender);
}
