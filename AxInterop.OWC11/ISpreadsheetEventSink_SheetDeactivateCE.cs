/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_SheetDeactivateEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_SheetDeactivateEventHandler(object sender, ISpreadsheetEventSink_SheetDeactivateEvent e);
}
