/*
 * Handler signature taking the sender and a _DataSourceControlEvent_UndoEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_UndoEventHandler(object sender, _DataSourceControlEvent_UndoEvent e);
}
