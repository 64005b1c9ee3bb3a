/*
 * Handler signature taking the sender and an IChartEvents_AfterLayoutEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_AfterLayoutEventHandler(object sender, IChartEvents_AfterLayoutEvent e);
}
