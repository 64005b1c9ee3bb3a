/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_SheetFollowHyperlinkEvent
 * object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_SheetFollowHyperlinkEventHandler(object sender, ISpreadsheetEventSink_SheetFollowHyperlinkEvent e);
}
