/*
 * Fluent helpers that add children to a NativeMenuItem's submenu and return the parent item for
 * chaining, plus conversions from menu view models and icon resource names. Check and radio items
 * subscribe to a view-model property with WhenAnyValue, which pushes the current value at once and
 * again on each change. Each of those subscriptions goes into the caller's CompositeDisposable.
 * Icons are looked up as StreamGeometry application resources and rendered to bitmaps.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using ReactiveUI;
using Pelberia.Client.Skia.Services;
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.View.Tools;
using Pelberia.Client.Controls.Avalonia.Extensions;

namespace Pelberia.Editor.View.Utilities;

public static class NativeMenuItemExtension
{
    public static NativeMenuItem AddMenuItem(this NativeMenuItem source, string header, System.Windows.Input.ICommand command, object? commandParameter = null, KeyGesture? gesture = null, string? icon = null)
    {
        // Menu must already be set, as CreateSubMenu does; on an item without a submenu this
        // dereference throws.
        source.Menu!.Add(new NativeMenuItem
        {
            Header = header,
            Command = command,
            CommandParameter = commandParameter,
            Gesture = gesture,
            Icon = icon.ToBitmapForMenu(),
        });

        return source;
    }

    public static NativeMenuItem AddCheckMenuItem(this NativeMenuItem source, string header,
        System.Windows.Input.ICommand command, AppMenuViewModel viewModel, CompositeDisposable subscriptions,
        Expression<Func<AppMenuViewModel, bool>> isCheckedProperty, Action<NativeMenuItem>? configure = null,
        bool negate = false)
    {
        var menuItem = new NativeMenuItem
        {
            Header = header,
            ToggleType = NativeMenuItemToggleType.CheckBox,
            Command = command,
        };

        // The check state is set before configure runs and before the item is added; with negate
        // true, a true property shows as unchecked.
        viewModel
            .WhenAnyValue(isCheckedProperty)
            .Subscribe(v => menuItem.IsChecked = negate ? !v : v)
            .DisposeWith(subscriptions);

        if(configure != null)
        {
            configure(menuItem);
        }

        source.Menu!.Add(menuItem);

        return source;
    }

    public static NativeMenuItem AddRadioMenuItem<T>(this NativeMenuItem source, string header,
        System.Windows.Input.ICommand command, object commandParameter, AppMenuViewModel viewModel, CompositeDisposable subscriptions,
        Expression<Func<AppMenuViewModel, T>> sourceProperty, Func<T, bool> convert, int? priority,
        Action<NativeMenuItem>? configure = null)
    {
        var menuItem = new NativeMenuItem
        {
            Header = header,
            ToggleType = NativeMenuItemToggleType.Radio,
            Command = command,
            CommandParameter = commandParameter
        };

        // convert decides the checked state for each value; for example, a converter v => v == 2
        // checks this item only while the property is 2.
        viewModel
            .WhenAnyValue(sourceProperty)
            .Subscribe(v => menuItem.IsChecked = convert(v))
            .DisposeWith(subscriptions);

        if (priority.HasValue)
        {
            NativeMenuItemPriorityBehavior.SetPriority(menuItem, priority.Value);
        }

        configure?.Invoke(menuItem);


        source.Menu!.Add(menuItem);

        return source;
    }

    public static NativeMenuItem AddSeparator(this NativeMenuItem source)
    {
        source.Menu!.Add(new NativeMenuItemSeparator());
        return source;
    }

    public static NativeMenuItem AddMenuItem(this NativeMenuItem source, NativeMenuItem menuItem)
    {
        source.Menu!.Add(menuItem);
        return source;
    }

    public static NativeMenuItem ToNativeMenuItem(this MenuItemViewModel menuItem)
    {
        // Copies text, command, parameter, converted hotkey and icon; a missing hotkey or icon
        // name leaves the gesture or icon null.
        var result = new NativeMenuItem(menuItem.Text)
        {
            Command = menuItem.Command,
            CommandParameter = menuItem.CommandParameter,
            Gesture = menuItem.HotKey?.TryGetAvaloniaKeyGesture().Item2,
            Icon = menuItem.IconResourceName.ToBitmapForMenu()
        };

        return result;
    }

    internal static Bitmap? ToBitmapForMenu(this string? iconName)
    {
        // Null or empty names return null without touching application resources.
        if (string.IsNullOrEmpty(iconName)) return null;

        // The resource must exist and be a StreamGeometry; any other resource type, or no running
        // Application, yields null. Matches are rendered at 32x32 with a white brush.
        if (Application.Current?.TryGetResource(iconName, null, out var resource) == true && resource is StreamGeometry geometry)
        {
            return AvaloniaPathRenderer.RenderPathToBitmap(geometry, new Size(32, 32), Brushes.White);
        }

        return null;
    }
}
