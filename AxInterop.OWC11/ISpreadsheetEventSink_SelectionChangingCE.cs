/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_SelectionChangingEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_SelectionChangingEventHandler(object sender, ISpreadsheetEventSink_SelectionChangingEvent e);
}
