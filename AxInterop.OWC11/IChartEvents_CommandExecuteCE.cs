/*
 * Handler signature taking the sender and an IChartEvents_CommandExecuteEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_CommandExecuteEventHandler(object sender, IChartEvents_CommandExecuteEvent e);
}
