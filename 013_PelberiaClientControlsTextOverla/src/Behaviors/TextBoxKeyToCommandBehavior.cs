/*
 * Runs a bound command when a chosen key goes down in a TextBox. Command and Key are direct
 * Avalonia properties, so both can be bound. The key handler is added on attach and removed on
 * detach.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Behaviors;

public class TextBoxKeyToCommandBehavior : Behavior<TextBox>
{
    private ICommand? _command;
    private Key _key;

    public static readonly DirectProperty<TextBoxKeyToCommandBehavior, ICommand?> CommandProperty =
        AvaloniaProperty.RegisterDirect<TextBoxKeyToCommandBehavior, ICommand?>(nameof(Command),
            o => o.Command,
            (o, v) => o.Command = v);

    public static readonly DirectProperty<TextBoxKeyToCommandBehavior, Key> KeyProperty =
        AvaloniaProperty.RegisterDirect<TextBoxKeyToCommandBehavior, Key>(nameof(Key), o => o.Key, (o, v) => o.Key = v);

    public ICommand? Command
    {
        get => _command;
        set => SetAndRaise(CommandProperty, ref _command, value);
    }

    public Key Key
    {
        get => _key;
        set => SetAndRaise(KeyProperty, ref _key, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        // The handler is registered for the tunnel phase, so it sees the key before the TextBox's
        // own bubbling handlers. For example, with Key set to Enter, the command runs before the
        // box acts on Enter.
        AssociatedObject.AddHandler(InputElement.KeyDownEvent, KeyDownHandler, RoutingStrategies.Tunnel);
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        AssociatedObject.RemoveHandler(InputElement.KeyDownEvent, KeyDownHandler);
    }

    protected void KeyDownHandler(object? sender, KeyEventArgs e)
    {
        // The command gets a null parameter. Marking the event handled stops later handlers on the
        // route. Any other key, or a null Command, leaves the event untouched.
        if (e.Key == Key && Command != null)
        {
            Command.Execute(null);
            e.Handled = true;
        }
    }
}
