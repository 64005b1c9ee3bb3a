/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_CommandExecuteEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_CommandExecuteEventHandler(object sender, ISpreadsheetEventSink_CommandExecuteEvent e);
}
