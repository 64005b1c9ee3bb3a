/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_CommandCheckedEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_CommandCheckedEventHandler(object sender, ISpreadsheetEventSink_CommandCheckedEvent e);
}
