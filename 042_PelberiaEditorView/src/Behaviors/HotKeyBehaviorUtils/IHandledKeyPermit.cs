/*
 * A single check that decides whether a given key event is permitted.
 */
using Avalonia.Input;

namespace Pelberia.Editor.View.Behaviors.HotKeyBehaviorUtils;

public interface IHandledKeyPermit
{
    bool IsAllowed(KeyEventArgs e);
}
