namespace Pelberia.Client.Skia.Services;

/// <summary>
/// Reads the live modifier state, not one taken from an event.
/// </summary>
public interface IKeyboardStateProvider
{
    /// <summary>
    /// Returns a flag that represents the current state of modifier keys, such as SHIFT, ALT or Ctrl.
    /// </summary>
    /// <returns></returns>
    ModifierKeys GetCurrentModifiers();
}
