/*
 * Signature for handlers told that a model searcher's state has changed.
 */
namespace Minevan.Rentalin.Client.Managers
{
    public delegate void ModelSearcherStateChanged(
        object                             aSource, 
        SgClSearcherStateChangedEventArgs aEventArgs);
}
