/*
 * Handler type for the BeforeKeyDown holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_BeforeKeyDownEventHandler(object sender, IPivotControlEvents_BeforeKeyDownEvent e);
}
