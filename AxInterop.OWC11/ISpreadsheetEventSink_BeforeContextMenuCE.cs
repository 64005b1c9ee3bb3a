/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_BeforeContextMenuEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_BeforeContextMenuEventHandler(object sender, ISpreadsheetEventSink_BeforeContextMenuEvent e);
}
