/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_MouseOverEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_MouseOverEventHandler(object sender, ISpreadsheetEventSink_MouseOverEvent e);
}
