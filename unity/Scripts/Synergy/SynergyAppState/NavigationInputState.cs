using Synergy.StateManager;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// Movement input: locked while any script holds a lock (a menu, a dialog, a text field).
    /// </summary>
    public class NavigationInputState : StateHolder<NavigationInputState>
    {
        public AggregatedLockedStateField MovementLock = new AggregatedLockedStateField();
    }
}
