/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_BindingErrorEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_BindingErrorEventHandler(object sender, ISpreadsheetEventSink_BindingErrorEvent e);
}
