/*
 * Replaces the DataGrid's built-in copy with text that a content provider builds.
 * HandleCopyToClipboard listens to KeyDown and keeps only Ctrl+C presses. For each one,
 * ProcessCopyRequest passes the selected rows and the current view option to the provider and
 * writes the returned text to the clipboard of the grid's top-level window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Platform;
using TelvaRia.App.Services.DataGrid;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.Extensions;
using System.Reactive.Linq;

namespace TelvaRia.App.Views.Shared;

public static class DataGridExtensions
{
    public static IDisposable HandleCopyToClipboard(this DataGrid dataGrid, Func<IDataGridClipboardContentProvider> getClipboardContentProvider, Func<ReportsViewOption> getReportsViewOption)
    {
        // Turns off the grid's own clipboard copy, so only this handler writes clipboard text.
        dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
        return Observable.FromEventPattern<KeyEventArgs>(
                handler => dataGrid.KeyDown += handler,
                handler => dataGrid.KeyDown -= handler)
            .Where(e => CheckIsCopyCommand(e.EventArgs))
            .SubscribeAsync(async e =>
            {
                // Both getters are called on every matching key press, so the provider and view
                // option used are the ones in effect at copy time.
                await ProcessCopyRequest((DataGrid)e.Sender!, getClipboardContentProvider(), getReportsViewOption());
                e.EventArgs.Handled = true;
            });
    }

    private static bool CheckIsCopyCommand(KeyEventArgs keyArgs)
    {
        var isControlDown = (keyArgs.KeyModifiers & KeyModifiers.Control) == KeyModifiers.Control;
        var isShiftlDown = (keyArgs.KeyModifiers & KeyModifiers.Shift) == KeyModifiers.Shift;
        var isAltDown = (keyArgs.KeyModifiers & KeyModifiers.Alt) == KeyModifiers.Alt;

        // Shift and Alt must be up: Ctrl+C returns true, while Ctrl+Shift+C and Ctrl+Alt+C return
        // false.
        return (keyArgs.Key == Key.C) && isControlDown && !isShiftlDown && !isAltDown;
    }

    private static Task ProcessCopyRequest(DataGrid dataGrid, IDataGridClipboardContentProvider? clipboardContentProvider, ReportsViewOption reportsViewOption)
    {
        var text = clipboardContentProvider.GetContent(dataGrid.SelectedItems.OfType<object>().ToArray(), reportsViewOption);

        var clipboard = TopLevel.GetTopLevel(dataGrid)!.Clipboard!;
        return clipboard.SetTextAsync(text);
    }
}
