using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Pelberia.Client.Controls.Avalonia;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.Avalonia.Linux.Services;

/// <summary>
/// The modifier keys held now, as the app last saw them: Avalonia gives no global query of the
/// keyboard, so each key and pointer event that reaches a window (popups included) records its
/// modifiers before any control handles it. Made at start, so the first click already reads them.
/// </summary>
public class KeyboardStateProvider : IKeyboardStateProvider
{
    private KeyModifiers _modifiers;

    public KeyboardStateProvider()
    {
        InputElement.KeyDownEvent.AddClassHandler<TopLevel>((_, e) => _modifiers = e.KeyModifiers, RoutingStrategies.Tunnel, true);
        InputElement.KeyUpEvent.AddClassHandler<TopLevel>((_, e) => _modifiers = e.KeyModifiers, RoutingStrategies.Tunnel, true);
        InputElement.PointerMovedEvent.AddClassHandler<TopLevel>((_, e) => _modifiers = e.KeyModifiers, RoutingStrategies.Tunnel, true);
        InputElement.PointerPressedEvent.AddClassHandler<TopLevel>((_, e) => _modifiers = e.KeyModifiers, RoutingStrategies.Tunnel, true);
        InputElement.PointerReleasedEvent.AddClassHandler<TopLevel>((_, e) => _modifiers = e.KeyModifiers, RoutingStrategies.Tunnel, true);
    }

    public ModifierKeys GetCurrentModifiers() => _modifiers.ToModifiers();
}
