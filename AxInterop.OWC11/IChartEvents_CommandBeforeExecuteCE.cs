/*
 * Handler signature taking the sender and an IChartEvents_CommandBeforeExecuteEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_CommandBeforeExecuteEventHandler(object sender, IChartEvents_CommandBeforeExecuteEvent e);
}
