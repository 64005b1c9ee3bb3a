/*
 * Handler signature taking the sender and a _NavigationEvent_ButtonClickEvent object.
 */
namespace AxOWC11 {
    
    
    public delegate void _NavigationEvent_ButtonClickEventHandler(object sender, _NavigationEvent_ButtonClickEvent e);
}
