/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_SheetActivateEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_SheetActivateEventHandler(object sender, ISpreadsheetEventSink_SheetActivateEvent e);
}
