/*
 * Handler signature taking the sender and an IChartEvents_KeyUpEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_KeyUpEventHandler(object sender, IChartEvents_KeyUpEvent e);
}
