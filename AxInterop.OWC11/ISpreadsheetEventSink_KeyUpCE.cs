/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_KeyUpEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_KeyUpEventHandler(object sender, ISpreadsheetEventSink_KeyUpEvent e);
}
