/*
 * Maps one configurable key to a command on the grid. A tunnelling KeyDown handler sees the key
 * before the grid's children do. When the key matches, it executes Command with a null parameter
 * and marks the event handled. Events that are already handled, or that come from a TextBox, pass
 * through, so typing in an editor is not intercepted.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Behaviors;

public class KeyToCommandBehavior : Behavior<GridView>
{
	public static readonly DirectProperty<KeyToCommandBehavior, ICommand?> CommandProperty =
		AvaloniaProperty.RegisterDirect<
			KeyToCommandBehavior,
			ICommand?>(nameof(Command),
				o => o.Command,
				(o, v) => o.Command = v);

	public static readonly DirectProperty<KeyToCommandBehavior, Key> KeyProperty =
		AvaloniaProperty.RegisterDirect<
			KeyToCommandBehavior, Key>(nameof(Key),
			o => o.Key,
			(o, v) => o.Key = v);

	private ICommand? _command;
	/// <summary>
	/// Defaults to the enum's zero value until set.
	/// </summary>
	private Key _key;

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

	protected virtual bool ShouldIgnoreEvent(KeyEventArgs e) => false;

	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject!.AddHandler(InputElement.KeyDownEvent, KeyDownHandler, RoutingStrategies.Tunnel);
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject!.RemoveHandler(InputElement.KeyDownEvent, KeyDownHandler);
	}

	private void KeyDownHandler(object? sender, KeyEventArgs e)
	{
		// Skipping TextBox sources keeps the key available for text input while a cell is being
		// edited.
		if (e.Handled || e.Source is TextBox)
			return;

		// CanExecute is not consulted; a non-null command is always executed when the key matches.
		if (e.Key == Key && Command != null)
		{
			Command.Execute(null);
			e.Handled = true;
		}
	}
}
