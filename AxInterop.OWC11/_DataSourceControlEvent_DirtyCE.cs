/*
 * Handler signature taking the sender and a _DataSourceControlEvent_DirtyEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_DirtyEventHandler(object sender, _DataSourceControlEvent_DirtyEvent e);
}
