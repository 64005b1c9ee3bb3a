/*
 * Handler signature taking the sender and a _DataSourceControlEvent_BeforeDeleteEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_BeforeDeleteEventHandler(object sender, _DataSourceControlEvent_BeforeDeleteEvent e);
}
