using Synergy.StateManager;

namespace Synergy.SynergyAppState
{
    /// <summary>The on-screen movement joystick of the iOS app: whether it moves the user now, and did in the frame before.</summary>
    public class IosJoystickState : StateHolder<IosJoystickState>
    {
        public StateField<bool> IsMoving = new StateField<bool>(false);
        public StateField<bool> WasMoving = new StateField<bool>(false);
    }
}
