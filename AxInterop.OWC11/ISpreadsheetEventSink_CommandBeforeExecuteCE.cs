/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_CommandBeforeExecuteEvent
 * object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_CommandBeforeExecuteEventHandler(object sender, ISpreadsheetEventSink_CommandBeforeExecuteEvent e);
}
