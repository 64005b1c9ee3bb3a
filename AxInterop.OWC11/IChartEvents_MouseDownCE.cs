/*
 * Handler signature taking the sender and an IChartEvents_MouseDownEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_MouseDownEventHandler(object sender, IChartEvents_MouseDownEvent e);
}
