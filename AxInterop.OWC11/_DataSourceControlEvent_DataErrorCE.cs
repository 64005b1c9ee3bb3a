/*
 * Handler signature taking the sender and a _DataSourceControlEvent_DataErrorEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_DataErrorEventHandler(object sender, _DataSourceControlEvent_DataErrorEvent e);
}
