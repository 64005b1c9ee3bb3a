/*
 * Handler type for the BeforeScreenTip holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_BeforeScreenTipEventHandler(object sender, IPivotControlEvents_BeforeScreenTipEvent e);
}
