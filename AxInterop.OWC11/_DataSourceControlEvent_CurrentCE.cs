/*
 * Handler signature taking the sender and a _DataSourceControlEvent_CurrentEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_CurrentEventHandler(object sender, _DataSourceControlEvent_CurrentEvent e);
}
