/*
 * Handler type for the DataChange holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_DataChangeEventHandler(object sender, IPivotControlEvents_DataChangeEvent e);
}
