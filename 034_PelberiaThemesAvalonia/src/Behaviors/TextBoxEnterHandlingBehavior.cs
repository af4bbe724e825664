/*
 * Turns Enter in a TextBox into a command: plain Enter on non-blank text runs Command, while
 * Shift+Enter or Alt+Enter inserts a line break at the caret.
 */
using System;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class TextBoxEnterHandlingBehavior : Behavior<TextBox>
{
    public static readonly DirectProperty<TextBoxEnterHandlingBehavior, ICommand> CommandProperty =
        AvaloniaProperty.RegisterDirect<TextBoxEnterHandlingBehavior, ICommand>(nameof(Command),
            o => o.Command, (o, v) => o.Command = v);

    private ICommand _command = null!;

    public ICommand Command
    {
        get => _command;
        set => SetAndRaise(CommandProperty, ref _command, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        // The tunnel route lets this handler see Enter before the TextBox handles it, so marking
        // the event handled stops the default Enter behavior.
        AssociatedObject!.AddHandler(
            InputElement.KeyDownEvent, KeyDownHandler,
            RoutingStrategies.Tunnel);
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        AssociatedObject!.RemoveHandler(
            InputElement.KeyDownEvent, KeyDownHandler);
    }

    protected virtual void KeyDownHandler(object? sender, KeyEventArgs e)
    {
        if (AssociatedObject == null)
            return;

        // Modifiers are compared exactly, so Shift+Alt+Enter or Ctrl+Enter falls through both
        // branches untouched.
        if ((e.KeyModifiers == KeyModifiers.Alt || e.KeyModifiers == KeyModifiers.Shift) && e.Key == Key.Enter)
        {
            // Allow multiline mode with SHIFT or ALT key pressed
            var index = AssociatedObject.CaretIndex;
            // For text "ab" with the caret at 1 and a two-character NewLine, the text becomes "a",
            // NewLine, "b" and the caret moves to 3, after the break.
            AssociatedObject.Text = (AssociatedObject.Text ?? string.Empty).Insert(index, Environment.NewLine);
            AssociatedObject.CaretIndex = index + Environment.NewLine.Length;
            e.Handled = true;
        }
        else
        {
            // Blank or whitespace-only text is not submitted; the key then goes on to the TextBox.
            if (e.KeyModifiers == KeyModifiers.None && e.Key == Key.Enter && !string.IsNullOrWhiteSpace(AssociatedObject.Text))
            {
                // The command always receives a null parameter.
                Command?.Execute(null);
                e.Handled = true;
            }
        }
    }
}
