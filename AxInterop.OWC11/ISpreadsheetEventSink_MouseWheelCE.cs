/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_MouseWheelEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_MouseWheelEventHandler(object sender, ISpreadsheetEventSink_MouseWheelEvent e);
}
