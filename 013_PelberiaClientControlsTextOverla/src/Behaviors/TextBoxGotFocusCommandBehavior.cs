/*
 * Runs a bound command, with a null parameter, each time the attached TextBox gains focus,
 * provided the command's CanExecute allows it. The GotFocus handler is added in OnAttached and
 * removed in OnDetaching, so a detached behavior stops reacting.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Behaviors;

public class TextBoxGotFocusCommandBehavior : Behavior<TextBox>
{
    private ICommand? _command;

    /// <summary>
    /// Direct property backed by _command, so Command can be set from a XAML binding and raises
    /// change notifications.
    /// </summary>
    public static readonly DirectProperty<TextBoxGotFocusCommandBehavior, ICommand?> CommandProperty = AvaloniaProperty.RegisterDirect<TextBoxGotFocusCommandBehavior, ICommand?>(
        nameof(Command),
        o => o.Command,
        (o, v) => o.Command = v);

    public ICommand? Command
    {
        get => _command;
        set => SetAndRaise(CommandProperty, ref _command, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject == null)
            return;

        AssociatedObject.GotFocus += OnAssociatedObjectGotFocus;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (AssociatedObject == null)
            return;

        AssociatedObject.GotFocus -= OnAssociatedObjectGotFocus;
    }

    private void OnAssociatedObjectGotFocus(object? sender, GotFocusEventArgs e)
    {
        // Focus while Command is not yet bound does nothing.
        if (Command != null && Command.CanExecute(null))
        {
            // CanExecute is checked just before this call, so a command that is disabled at focus
            // time is skipped rather than run.
            Command.Execute(null); // NOSONAR
        }
    }
}
