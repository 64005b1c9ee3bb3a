/*
 * Handler signature taking the sender and a _DataSourceControlEvent_BeforePreviousPageEvent
 * object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_BeforePreviousPageEventHandler(object sender, _DataSourceControlEvent_BeforePreviousPageEvent e);
}
