/*
 * Handler signature taking the sender and an IChartEvents_MouseUpEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_MouseUpEventHandler(object sender, IChartEvents_MouseUpEvent e);
}
