/*
 * Handler signature taking the sender and an IChartEvents_BeforeKeyDownEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_BeforeKeyDownEventHandler(object sender, IChartEvents_BeforeKeyDownEvent e);
}
