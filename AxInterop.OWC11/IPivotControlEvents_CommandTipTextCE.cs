/*
 * Handler type for the CommandTipText holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_CommandTipTextEventHandler(object sender, IPivotControlEvents_CommandTipTextEvent e);
}
