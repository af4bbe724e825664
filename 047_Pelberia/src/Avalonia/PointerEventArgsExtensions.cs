using Avalonia.Input;

namespace Avalonia
{
    /// <summary>
    /// Method-style accessors over the event args properties, so call sites read the button and
    /// modifiers as calls.
    /// </summary>
    public static class PointerEventArgsExtensions
    {
        /// <summary>
        /// Gets the mouse button that triggered the event.
        /// </summary>
        /// <param name="e">The event args.</param>
        public static MouseButton MouseButton(this PointerPressedEventArgs e) => e.GetCurrentPoint(null).Properties.PointerUpdateKind.GetMouseButton();

        /// <summary>
        /// Gets the input modifiers active for the event.
        /// </summary>
        /// <param name="e">The event args.</param>
        public static KeyModifiers InputModifiers(this PointerPressedEventArgs e) => e.KeyModifiers;
    }
}
