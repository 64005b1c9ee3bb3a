/*
 * Handler type for the MouseMove holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_MouseMoveEventHandler(object sender, IPivotControlEvents_MouseMoveEvent e);
}
