/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_SheetChangeEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_SheetChangeEventHandler(object sender, ISpreadsheetEventSink_SheetChangeEvent e);
}
