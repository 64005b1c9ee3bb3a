/*
 * Handler signature taking the sender and an IChartEvents_CommandEnabledEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_CommandEnabledEventHandler(object sender, IChartEvents_CommandEnabledEvent e);
}
