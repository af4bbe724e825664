/*
 * Hosts the tagging properties dialog in a window whose own drag area moves it on a single left
 * click. On platforms other than macOS it shows only a border and refuses to stay minimized while
 * visible.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using ReactiveUI;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Runtime;

namespace Pelberia.Editor.View.Dialogs;
public partial class TaggingPropertiesWindow : WindowBase
{
	private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

	private Interactive _titleBar;

	public TaggingPropertiesWindow()
		: base(false)
	{
		InitializeComponent();
	}

	public TaggingPropertiesWindow(TaggingPropertiesDockableDialogViewModel dockableDialogViewModel)
		: base(dockableDialogViewModel, true)
	{
		InitializeComponent();
		// Tunnel routing lets this handler see the press before child controls inside the window
		// can handle it.
		AddHandler(InputElement.PointerPressedEvent, OnPointerPressed, RoutingStrategies.Tunnel);
		base.SystemDecorations = base.IsOsx ? SystemDecorations.Full : SystemDecorations.BorderOnly;
		if (base.IsOsx) return;

		// Any minimize while visible is undone at once, and the subscription ends with the base
		// Disposables.
		this.WhenAnyValue(o => o.WindowState)
			.Where(o => o == WindowState.Minimized && IsVisible)
			.Do(_ => WindowState = WindowState.Normal)
			.Subscribe().DisposeWith(Disposables);
	}

	private void OnPointerPressed(object sender, PointerPressedEventArgs e)
	{
		if (_titleBar == null)
		{
			// If no Grid has this name, the field stays null and the search repeats on every
			// press.
			_titleBar = this.GetVisualDescendants().OfType<Grid>().FirstOrDefault(g => g.Name == "DragContainer");
		}

		// The source must be the grid itself, so presses on its child controls or double clicks
		// start no drag.
		if (e.GetCurrentPoint(null).Properties.IsLeftButtonPressed && e.Source == _titleBar && e.ClickCount == 1)
		{
			BeginMoveDrag(e);
			e.Handled = true;
		}
	}
}
