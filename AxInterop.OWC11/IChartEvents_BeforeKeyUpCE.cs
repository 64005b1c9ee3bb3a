/*
 * Handler signature taking the sender and an IChartEvents_BeforeKeyUpEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_BeforeKeyUpEventHandler(object sender, IChartEvents_BeforeKeyUpEvent e);
}
