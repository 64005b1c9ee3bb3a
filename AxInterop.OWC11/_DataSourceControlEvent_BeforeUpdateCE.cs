/*
 * Handler signature taking the sender and a _DataSourceControlEvent_BeforeUpdateEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_BeforeUpdateEventHandler(object sender, _DataSourceControlEvent_BeforeUpdateEvent e);
}
