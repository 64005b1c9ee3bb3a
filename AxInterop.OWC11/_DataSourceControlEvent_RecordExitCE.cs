/*
 * Handler signature taking the sender and a _DataSourceControlEvent_RecordExitEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_RecordExitEventHandler(object sender, _DataSourceControlEvent_RecordExitEvent e);
}
