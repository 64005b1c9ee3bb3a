/*
 * Handler signature taking the sender and a _DataSourceControlEvent_DataPageCompleteEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_DataPageCompleteEventHandler(object sender, _DataSourceControlEvent_DataPageCompleteEvent e);
}
