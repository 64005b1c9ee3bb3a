/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_BindingDeletedEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_BindingDeletedEventHandler(object sender, ISpreadsheetEventSink_BindingDeletedEvent e);
}
