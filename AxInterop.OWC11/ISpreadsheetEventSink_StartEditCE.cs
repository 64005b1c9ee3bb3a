/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_StartEditEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_StartEditEventHandler(object sender, ISpreadsheetEventSink_StartEditEvent e);
}
