/*
 * Handler signature taking the sender and a _DataSourceControlEvent_AfterDeleteEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_AfterDeleteEventHandler(object sender, _DataSourceControlEvent_AfterDeleteEvent e);
}
