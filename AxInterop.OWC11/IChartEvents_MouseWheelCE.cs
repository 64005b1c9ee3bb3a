/*
 * Handler signature taking the sender and an IChartEvents_MouseWheelEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_MouseWheelEventHandler(object sender, IChartEvents_MouseWheelEvent e);
}
