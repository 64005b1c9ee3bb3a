/*
 * Handler signature taking the sender and a _DataSourceControlEvent_BeforeCollapseEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_BeforeCollapseEventHandler(object sender, _DataSourceControlEvent_BeforeCollapseEvent e);
}
