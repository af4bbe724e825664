/*
 * Extension methods append the tagging canvas's standard commands to an observable menu
 * collection. AddBasicOperationsMenus adds undo and redo, then a splitter, then cut, copy and
 * paste. Each group creates its own BasicOperationsTaggingContextMenuFactory from the same canvas,
 * manager and close callback. Items are only ever appended, never cleared.
 */
using System.Collections.ObjectModel;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Client.Controls.Tagging.ViewModels;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging;

using Client.Controls.Tagging.ViewModels;
using Editor.Mvvm;

/// <summary>
/// Extension metoda pro přidání se běžnými operacemi do menu.
/// </summary>
public static class BasicOperationsTaggingContextExtensions
{
    /// <summary>
    /// The shared ContextMenuItemViewModel.Splitter instance separates the two groups. Calling this
    /// twice on one collection adds a second full set.
    /// </summary>
    public static void AddBasicOperationsMenus(this ObservableCollection<ContextMenuItemViewModel> menu, TaggingCanvasViewModel taggingCanvas, IMvvmManager mvvmManager, Action closeRequest)
    {
        menu.AddUndoRedoOperationsMenus(taggingCanvas, mvvmManager, closeRequest);
        menu.Add(ContextMenuItemViewModel.Splitter);
        menu.AddCopyPasteOperationsMenus(taggingCanvas, mvvmManager, closeRequest);
    }

    public static void AddUndoRedoOperationsMenus(this ObservableCollection<ContextMenuItemViewModel> menu, TaggingCanvasViewModel taggingCanvas, IMvvmManager mvvmManager, Action closeRequest)
    {
        // The factory is cheap and holds only the passed arguments, so building a fresh one per
        // group costs nothing extra.
        var builder = new BasicOperationsTaggingContextMenuFactory(taggingCanvas, mvvmManager, closeRequest);

        menu.Add(builder.CreateUndo());
        menu.Add(builder.CreateRedo());
    }

    public static void AddCopyPasteOperationsMenus(this ObservableCollection<ContextMenuItemViewModel> menu, TaggingCanvasViewModel taggingCanvas, IMvvmManager mvvmManager, Action closeRequest)
    {
        var builder = new BasicOperationsTaggingContextMenuFactory(taggingCanvas, mvvmManager, closeRequest);

        menu.Add(builder.CreateCut());
        menu.Add(builder.CreateCopy());
        menu.Add(builder.CreatePaste());
    }
}
