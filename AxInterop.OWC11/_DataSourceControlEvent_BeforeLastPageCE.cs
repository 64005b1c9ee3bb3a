/*
 * Handler signature taking the sender and a _DataSourceControlEvent_BeforeLastPageEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_BeforeLastPageEventHandler(object sender, _DataSourceControlEvent_BeforeLastPageEvent e);
}
