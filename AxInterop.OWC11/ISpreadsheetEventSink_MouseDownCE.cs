/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_MouseDownEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_MouseDownEventHandler(object sender, ISpreadsheetEventSink_MouseDownEvent e);
}
