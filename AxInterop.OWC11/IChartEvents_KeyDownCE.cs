/*
 * Handler signature taking the sender and an IChartEvents_KeyDownEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_KeyDownEventHandler(object sender, IChartEvents_KeyDownEvent e);
}
