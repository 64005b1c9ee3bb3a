/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_CommandEnabledEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_CommandEnabledEventHandler(object sender, ISpreadsheetEventSink_CommandEnabledEvent e);
}
