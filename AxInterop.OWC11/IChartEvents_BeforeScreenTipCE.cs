/*
 * Handler signature taking the sender and an IChartEvents_BeforeScreenTipEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_BeforeScreenTipEventHandler(object sender, IChartEvents_BeforeScreenTipEvent e);
}
