/*
 * Handler signature taking the sender and an IChartEvents_BeforeRenderEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_BeforeRenderEventHandler(object sender, IChartEvents_BeforeRenderEvent e);
}
