/*
 * Handler signature taking the sender and a _DataSourceControlEvent_BeforeOverwriteEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_BeforeOverwriteEventHandler(object sender, _DataSourceControlEvent_BeforeOverwriteEvent e);
}
