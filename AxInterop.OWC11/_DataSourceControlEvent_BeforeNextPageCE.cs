/*
 * Handler signature taking the sender and a _DataSourceControlEvent_BeforeNextPageEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_BeforeNextPageEventHandler(object sender, _DataSourceControlEvent_BeforeNextPageEvent e);
}
