/*
 * Handler type for the CommandChecked holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_CommandCheckedEventHandler(object sender, IPivotControlEvents_CommandCheckedEvent e);
}
