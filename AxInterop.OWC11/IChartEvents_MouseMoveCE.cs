/*
 * Handler signature taking the sender and an IChartEvents_MouseMoveEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_MouseMoveEventHandler(object sender, IChartEvents_MouseMoveEvent e);
}
