/*
 * Handler type for the CommandExecute holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_CommandExecuteEventHandler(object sender, IPivotControlEvents_CommandExecuteEvent e);
}
