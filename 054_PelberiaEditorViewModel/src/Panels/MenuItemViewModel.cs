/*
 * Models one menu entry with its label, command, optional command parameter and submenu entries,
 * plus an icon name and hotkey that notify the view when changed. The parameter constructor chains
 * to the basic one.
 */
using System.Collections.Generic;
using System.Windows.Input;

using ReactiveUI.SourceGenerators;

using Pelberia.Client.Skia.Services;
using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Editor.ViewModel.Panels;

public partial class MenuItemViewModel : ReactiveViewModel
{
    public string Text { get; }

    public ICommand Command { get; }

    public object CommandParameter { get; }

    public IEnumerable<MenuItemViewModel> Children { get; }

    [Reactive]
    public partial string IconResourceName { get; set; }

    [Reactive]
    public partial HotKey? HotKey { get; set; }

    public bool IsSplitter { get; private init; }

    /// <summary>
    /// IsSplitter has a private init, so this shared instance is the only one where it is true; its
    /// text and command are null.
    /// </summary>
    public static MenuItemViewModel Splitter { get; } = new(null, null) { IsSplitter = true };

    public MenuItemViewModel(string text, ICommand command, IEnumerable<MenuItemViewModel> children = null)
    {
        Text = text;

        Command = command;

        // Null becomes an empty collection, so code walking submenus never meets a null Children.
        Children = children ?? [];
    }

    public MenuItemViewModel(string text, ICommand command, object commandParameter, IEnumerable<MenuItemViewModel> children = null) : this(text, command, children)
    {
        CommandParameter = commandParameter;
    }
}
