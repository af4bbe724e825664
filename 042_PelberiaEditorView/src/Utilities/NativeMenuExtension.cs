/*
 * Fluent helpers that add items to a NativeMenu and return the same menu, so calls can be chained
 * as NativeMenuBuilder does. The plain overloads call Add, while the WithVisibility overloads go
 * through AddWithVisibility. Only the overload that takes a CompositeDisposable keeps the returned
 * disposable, registering it there.
 */
using Avalonia.Controls;
using Avalonia.Input;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Windows.Input;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.View.Tools;

namespace Pelberia.Editor.View.Utilities;

public static class NativeMenuExtension
{
    /// <summary>
    /// Unlike the NativeMenuItem overload, this one has no icon parameter.
    /// </summary>
    public static NativeMenu AddMenuItem(this NativeMenu source, string header, ICommand command, object? commandParameter = null,  KeyGesture? gesture = null)
    {
        source.Add(new NativeMenuItem
        {
            Header = header,
            Command = command,
            CommandParameter = commandParameter,
            Gesture = gesture
        });

        return source;
    }

    /// <summary>
    /// The icon name is turned into a bitmap first, so an unknown name leaves the item without an
    /// icon.
    /// </summary>
    public static NativeMenu AddMenuItemWithVisibility(this NativeMenu source, CompositeDisposable subscriptions, string header, ICommand command, object? commandParameter = null, KeyGesture? gesture = null, string? icon = null)
    {
        source.AddWithVisibility(new NativeMenuItem
        {
            Header = header,
            Command = command,
            CommandParameter = commandParameter,
            Gesture = gesture,
            Icon = icon.ToBitmapForMenu()
        }).DisposeWith(subscriptions);

        return source;
    }

    public static NativeMenu AddMenuItem(this NativeMenu source, NativeMenuItem menuItem)
    {
        source.Add(menuItem);

        return source;
    }

    public static NativeMenu AddMenuItemWithVisibility(this NativeMenu source, NativeMenuItem menuItem)
    {
        source.AddWithVisibility(menuItem);

        return source;
    }

    /// <summary>
    /// Separators land wherever this call falls in the chain.
    /// </summary>
    public static NativeMenu AddSeparator(this NativeMenu source)
    {
        source.Add(new NativeMenuItemSeparator());

        return source;
    }
}
