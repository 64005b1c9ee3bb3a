/*
 * Handler signature taking the sender and an IChartEvents_AfterFinalRenderEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_AfterFinalRenderEventHandler(object sender, IChartEvents_AfterFinalRenderEvent e);
}
