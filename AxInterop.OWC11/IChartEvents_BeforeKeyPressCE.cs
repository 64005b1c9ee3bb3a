/*
 * Handler signature taking the sender and an IChartEvents_BeforeKeyPressEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_BeforeKeyPressEventHandler(object sender, IChartEvents_BeforeKeyPressEvent e);
}
