/*
 * Handler type for the BeforeKeyUp holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_BeforeKeyUpEventHandler(object sender, IPivotControlEvents_BeforeKeyUpEvent e);
}
