/*
 * Handler signature taking the sender and a _DataSourceControlEvent_AfterUpdateEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_AfterUpdateEventHandler(object sender, _DataSourceControlEvent_AfterUpdateEvent e);
}
