/*
 * Handler signature taking the sender and an ISpreadsheetEventSink_ParametersOutReadyEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void ISpreadsheetEventSink_ParametersOutReadyEventHandler(object sender, ISpreadsheetEventSink_ParametersOutReadyEvent e);
}
