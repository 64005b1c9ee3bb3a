/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_MouseUpEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_MouseUpEventHandler(object sender, ISpreadsheetEventSink_MouseUpEvent e);
}
