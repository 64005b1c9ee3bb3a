/*
 * Holds a searcher's previous and new state together, so a state-change handler receives both
 * values for comparison.
 */
namespace Minevan.Rentalin.Client.Managers
{
	public class SgClSearcherStateChangedEventArgs
	{
		public SgClSearcherState PreviousState;
		public SgClSearcherState NewState;
		public SgClSearcherStateChangedEventArgs(SgClSearcherState aPreviousState,SgClSearcherState aNewState)
		{
			PreviousState=aPreviousState;
			NewState=aNewState;
		}
	}
}
