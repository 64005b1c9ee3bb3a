/*
 * Handler signature taking the sender and a _DataSourceControlEvent_RecordsetSaveProgressEvent
 * object.
 */
namespace AxOWC11 {
    
    
    public delegate void _DataSourceControlEvent_RecordsetSaveProgressEventHandler(object sender, _DataSourceControlEvent_RecordsetSaveProgressEvent e);
}
