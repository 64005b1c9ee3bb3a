/*
 * Handler signature raised with only the sender when a query initialises.
 */
namespace Minevan.Rentalin.Client.UI.Controls.Search
{
    public delegate void QueryInitEventHandler(object sender);
}
