/*
 * Handler signature taking the sender and a _DataSourceControlEvent_BeforeExpandEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_BeforeExpandEventHandler(object sender, _DataSourceControlEvent_BeforeExpandEvent e);
}
