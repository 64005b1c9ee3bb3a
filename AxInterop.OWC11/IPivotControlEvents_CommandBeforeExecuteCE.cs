/*
 * Handler type for the CommandBeforeExecute holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_CommandBeforeExecuteEventHandler(object sender, IPivotControlEvents_CommandBeforeExecuteEvent e);
}
