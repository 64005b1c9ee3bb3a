/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_BeforeKeyUpEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_BeforeKeyUpEventHandler(object sender, ISpreadsheetEventSink_BeforeKeyUpEvent e);
}
