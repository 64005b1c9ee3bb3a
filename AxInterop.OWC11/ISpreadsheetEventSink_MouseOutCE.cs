/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_MouseOutEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_MouseOutEventHandler(object sender, ISpreadsheetEventSink_MouseOutEvent e);
}
