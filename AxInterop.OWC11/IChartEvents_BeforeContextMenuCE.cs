/*
 * Handler signature taking the sender and an IChartEvents_BeforeContextMenuEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_BeforeContextMenuEventHandler(object sender, IChartEvents_BeforeContextMenuEvent e);
}
