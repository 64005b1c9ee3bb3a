/*
 * Handler type for the KeyDown holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_KeyDownEventHandler(object sender, IPivotControlEvents_KeyDownEvent e);
}
