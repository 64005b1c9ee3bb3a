/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_BindingAddedEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_BindingAddedEventHandler(object sender, ISpreadsheetEventSink_BindingAddedEvent e);
}
