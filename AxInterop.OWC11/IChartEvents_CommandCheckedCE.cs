/*
 * Handler signature taking the sender and an IChartEvents_CommandCheckedEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_CommandCheckedEventHandler(object sender, IChartEvents_CommandCheckedEvent e);
}
