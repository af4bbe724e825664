/*
 * Runs a bound command each time its TextBox loses focus, as long as the command can execute with
 * a null parameter. The LostFocus subscription is made on attach and removed on detach.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Behaviors;

public class TextBoxLostFocusCommandBehavior : Behavior<TextBox>
{
    public static readonly DirectProperty<TextBoxLostFocusCommandBehavior, ICommand?> CommandProperty =
        AvaloniaProperty.RegisterDirect<TextBoxLostFocusCommandBehavior, ICommand?>(nameof(Command),
            o => o.Command,
            (o, v) => o.Command = v);

    private ICommand? _command;

    public ICommand? Command
    {
        get => _command;
        set => SetAndRaise(CommandProperty, ref _command, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        // With no TextBox attached, nothing is subscribed, and the matching guard on detach then
        // has nothing to remove.
        if (AssociatedObject == null)
        {
            return;
        }

        AssociatedObject.LostFocus += OnAssociatedObjectLostFocus;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (AssociatedObject == null)
        {
            return;
        }

        AssociatedObject.LostFocus -= OnAssociatedObjectLostFocus;
    }

    private void OnAssociatedObjectLostFocus(object? sender, RoutedEventArgs e)
    {
        // CanExecute and Execute both receive null, so a command that needs a parameter will not
        // run from here.
        if (Command != null && Command.CanExecute(null))
        {
            Command.Execute(null!);
        }
    }
}
