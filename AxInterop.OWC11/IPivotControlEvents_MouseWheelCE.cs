/*
 * Handler type for the MouseWheel holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_MouseWheelEventHandler(object sender, IPivotControlEvents_MouseWheelEvent e);
}
