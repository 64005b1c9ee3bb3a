/*
 * Handler signature taking the sender and an IChartEvents_CommandTipTextEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_CommandTipTextEventHandler(object sender, IChartEvents_CommandTipTextEvent e);
}
