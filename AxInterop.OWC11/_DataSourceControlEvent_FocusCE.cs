/*
 * Handler signature taking the sender and a _DataSourceControlEvent_FocusEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_FocusEventHandler(object sender, _DataSourceControlEvent_FocusEvent e);
}
