/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_ViewChangeEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_ViewChangeEventHandler(object sender, ISpreadsheetEventSink_ViewChangeEvent e);
}
