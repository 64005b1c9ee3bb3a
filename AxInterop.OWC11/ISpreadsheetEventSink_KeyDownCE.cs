/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_KeyDownEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_KeyDownEventHandler(object sender, ISpreadsheetEventSink_KeyDownEvent e);
}
