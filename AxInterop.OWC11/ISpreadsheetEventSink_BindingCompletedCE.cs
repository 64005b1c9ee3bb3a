/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_BindingCompletedEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_BindingCompletedEventHandler(object sender, ISpreadsheetEventSink_BindingCompletedEvent e);
}
