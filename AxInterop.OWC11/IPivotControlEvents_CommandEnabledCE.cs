/*
 * Handler type for the CommandEnabled holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_CommandEnabledEventHandler(object sender, IPivotControlEvents_CommandEnabledEvent e);
}
