/*
 * Handler type for the BeforeKeyPress holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_BeforeKeyPressEventHandler(object sender, IPivotControlEvents_BeforeKeyPressEvent e);
}
