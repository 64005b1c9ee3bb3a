/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_SheetCalculateEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_SheetCalculateEventHandler(object sender, ISpreadsheetEventSink_SheetCalculateEvent e);
}
