/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_EndEditEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_EndEditEventHandler(object sender, ISpreadsheetEventSink_EndEditEvent e);
}
