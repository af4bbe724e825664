using Avalonia.Input;

namespace Pelberia.Editor.View.Behaviors.HotKeyBehaviorUtils;

// Can handle a key event that has already been handled. For example if a control is targeted, it will handle events,
// so the key combination should be acted on by a parent.
public abstract class HandledKeyDownPermit : IHandledKeyPermit
{
    /// <summary>
    /// Return true to let a handled key event still be acted on.
    /// </summary>
    public abstract bool IsAllowed(KeyEventArgs e);
}
