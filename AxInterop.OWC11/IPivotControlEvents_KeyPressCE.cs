/*
 * Handler type for the KeyPress holder the pivot multicaster builds per callback.
 */
namespace AxOWC11 {
    
    
    public delegate void IPivotControlEvents_KeyPressEventHandler(object sender, IPivotControlEvents_KeyPressEvent e);
}
