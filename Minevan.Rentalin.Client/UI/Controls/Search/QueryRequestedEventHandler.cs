/*
 * Handler signature for query requests, carrying the sender and SgClQueryEventArgs details.
 */
namespace Minevan.Rentalin.Client.UI.Controls.Search
{
    public delegate void QueryRequestedEventHandler(
        object          sender, 
        SgClQueryEventArgs      e);
}
