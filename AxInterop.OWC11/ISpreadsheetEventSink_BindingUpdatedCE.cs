/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_BindingUpdatedEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_BindingUpdatedEventHandler(object sender, ISpreadsheetEventSink_BindingUpdatedEvent e);
}
