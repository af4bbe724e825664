/*
 * Models one context menu entry. An entry has text, a command with an optional parameter, nested
 * children, an optional custom popup contract, check state, colors and a hotkey, or it is a
 * separator. Only IsEnabled and IconResourceName raise change notifications; the other settable
 * properties don't notify. RemoveRedundantSplitters tidies separators in a built list.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.ViewModel.Abstract;

public partial class ContextMenuItemViewModel : ReactiveObject
{
    private bool _isEnabled;
    [Reactive] public partial string IconResourceName { get; set; }

    public string? Text { get; }
    public ICommand? Command { get; }
    public object? CommandParameter { get; }
    public IEnumerable<ContextMenuItemViewModel> Children { get; }
    public string? CustomPopupContentContract { get; }
    
    /// <summary>
    /// One shared instance serves as the separator wherever one is needed. IsSplitter can only be
    /// set from inside this class.
    /// </summary>
    public static ContextMenuItemViewModel Splitter = new(null, null, null)
    {
        IsSplitter = true
    };

    public bool IsSplitter { get; private set; }
    public bool IsCheckable { get; set; }
    public bool IsCheckInvisible { get; set; }

    public bool IsChecked { get; set; }

    public bool IsEnabled
    {
        get => _isEnabled;
        set => this.RaiseAndSetIfChanged(ref _isEnabled, value);
    }

    public Color? Background { get; set; }
    public Color? Foreground { get; set; }
    public HotKey? HotKey { get; set; }

    public ContextMenuItemViewModel(string? text, ICommand? command, IEnumerable<ContextMenuItemViewModel>? children = null, string? customChildPopupContentContract = null, HotKey? hotKey = null, bool isEnabled = true)
    {
        Text = text;
        Command = command;
        CustomPopupContentContract = customChildPopupContentContract;
        // Null children become an empty collection, so Children can be enumerated without a null
        // check.
        Children = children ?? [];
        HotKey = hotKey;
        IsEnabled = isEnabled;
    }

    /// <summary>
    /// Chains to the main constructor, so an item built this way has no custom popup contract and
    /// starts enabled.
    /// </summary>
    public ContextMenuItemViewModel(string? text, ICommand? command, object commandParameter, IEnumerable<ContextMenuItemViewModel>? children = null, HotKey? hotKey = null) : this(text, command, children, hotKey: hotKey)
    {
        CommandParameter = commandParameter;
    }

    /// <summary>
    /// Walks from the end so that RemoveAt never shifts indices still to be visited, and Count is
    /// re-read on each pass. Example: [S, A, S, S, B, S]. S at index 5 is last and is removed. S at
    /// index 3 follows a splitter and is removed. S at index 2 is kept. S at index 0 is first and
    /// is removed. The result is [A, S, B].
    /// </summary>
    public static void RemoveRedundantSplitters(IList<ContextMenuItemViewModel> items)
    {
        for (var i = items.Count - 1; i >= 0; i--)
        {
            if (!items[i].IsSplitter)
            {
                continue;
            }

            // keep a splitter only if it is neither at an end nor right after another splitter
            if (i != 0 && i != items.Count - 1 && !items[i - 1].IsSplitter)
            {
                continue;
            }

            items.RemoveAt(i);
        }
    }
}
