/*
 * Handler type for the ViewChange holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_ViewChangeEventHandler(object sender, IPivotControlEvents_ViewChangeEvent e);
}
