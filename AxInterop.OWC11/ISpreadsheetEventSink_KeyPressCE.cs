/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_KeyPressEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_KeyPressEventHandler(object sender, ISpreadsheetEventSink_KeyPressEvent e);
}
