/*
 * Handler type for the StartEdit holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_StartEditEventHandler(object sender, IPivotControlEvents_StartEditEvent e);
}
