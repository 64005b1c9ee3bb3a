/*
 * Handler type for the EndEdit holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_EndEditEventHandler(object sender, IPivotControlEvents_EndEditEvent e);
}
