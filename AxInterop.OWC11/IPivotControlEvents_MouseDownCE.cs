/*
 * Handler type for the MouseDown holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_MouseDownEventHandler(object sender, IPivotControlEvents_MouseDownEvent e);
}
