/*
 * Handler type for the PivotTableChange holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_PivotTableChangeEventHandler(object sender, IPivotControlEvents_PivotTableChangeEvent e);
}
