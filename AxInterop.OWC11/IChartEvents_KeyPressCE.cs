/*
 * Handler signature taking the sender and an IChartEvents_KeyPressEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void IChartEvents_KeyPressEventHandler(object sender, IChartEvents_KeyPressEvent e);
}
