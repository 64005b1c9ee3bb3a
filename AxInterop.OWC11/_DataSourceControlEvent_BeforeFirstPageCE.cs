/*
 * Handler signature taking the sender and a _DataSourceControlEvent_BeforeFirstPageEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_BeforeFirstPageEventHandler(object sender, _DataSourceControlEvent_BeforeFirstPageEvent e);
}
