/*
 * Handler signature taking the sender and a _DataSourceControlEvent_AfterInsertEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_AfterInsertEventHandler(object sender, _DataSourceControlEvent_AfterInsertEvent e);
}
