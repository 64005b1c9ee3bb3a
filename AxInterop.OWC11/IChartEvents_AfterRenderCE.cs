/*
 * Handler signature taking the sender and an IChartEvents_AfterRenderEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_AfterRenderEventHandler(object sender, IChartEvents_AfterRenderEvent e);
}
