/*
 * Handler type for the BeforeContextMenu holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_BeforeContextMenuEventHandler(object sender, IPivotControlEvents_BeforeContextMenuEvent e);
}
