/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_RowReadyEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_RowReadyEventHandler(object sender, ISpreadsheetEventSink_RowReadyEvent e);
}
