using global::Avalonia.Input;

namespace Pelberia.Client.Controls.Avalonia;

/// <summary>
/// Holds the last status of known key presses / status.
/// </summary>
public interface IAvaloniaKeyboardStateProvider
{
    /// <summary>
    /// Sets the key to be pressed or not.
    /// </summary>
    /// <param name="key">The key to check.</param>
    /// <param name="isPressed">True for pressed, else false.</param>
    void SetKeyStatus(Key key, bool isPressed);

    /// <summary>
    /// Gets whether the given key is pressed.
    /// </summary>
    /// <param name="key">The key to check.</param>
    /// <returns>True if pressed, else false.</returns>
    bool GetKeyStatus(Key key);

    /// <summary>
    /// Gets all pressed keys.
    /// </summary>
    /// <returns>The snapshot of pressed keys as an enumeration.</returns>
    IEnumerable<Key> GetAllPressedKeys();

    /// <summary>
    /// Clears all the keys.
    /// </summary>
    void Reset();
}
