/*
 * Handler signature taking the sender and a _DataSourceControlEvent_BeforeInsertEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_BeforeInsertEventHandler(object sender, _DataSourceControlEvent_BeforeInsertEvent e);
}
