/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_CommandTipTextEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_CommandTipTextEventHandler(object sender, ISpreadsheetEventSink_CommandTipTextEvent e);
}
