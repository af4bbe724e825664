/*
 * Outcome of handling a hotkey: nothing done, completed, or started.
 */
namespace Pelberia.Editor.Infrastructure;

public enum HotKeyExecutionResult
{
    None,
    Finished,
    Started
}
