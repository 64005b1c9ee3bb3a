/*
 * Handler type for the KeyUp holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_KeyUpEventHandler(object sender, IPivotControlEvents_KeyUpEvent e);
}
