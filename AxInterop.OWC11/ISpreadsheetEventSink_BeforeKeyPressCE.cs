/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_BeforeKeyPressEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_BeforeKeyPressEventHandler(object sender, ISpreadsheetEventSink_BeforeKeyPressEvent e);
}
