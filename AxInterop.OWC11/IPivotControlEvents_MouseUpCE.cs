/*
 * Handler type for the MouseUp holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_MouseUpEventHandler(object sender, IPivotControlEvents_MouseUpEvent e);
}
