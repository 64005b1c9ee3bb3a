/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_BeforeKeyDownEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_BeforeKeyDownEventHandler(object sender, ISpreadsheetEventSink_BeforeKeyDownEvent e);
}
