/*
 * Handler signature taking the sender and a _DataSourceControlEvent_BeforeInitialBindEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_BeforeInitialBindEventHandler(object sender, _DataSourceControlEvent_BeforeInitialBindEvent e);
}
