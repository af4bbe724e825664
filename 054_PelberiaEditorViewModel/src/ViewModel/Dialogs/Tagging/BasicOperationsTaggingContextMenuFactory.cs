/*
 * Creates menu items for the five basic tagging operations: cut, copy, paste, undo and redo. Each
 * item is bound to the matching command of the tagging canvas. Every item gets a localized label,
 * a system hot key, an icon resource name and the same null, null and true constructor arguments.
 * Each call returns a new item instance.
 */
using Pelberia.Client.Controls.Tagging.ViewModels;
namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging;

using Client.Controls.Tagging.ViewModels;
using Editor.ViewModel.Abstract;
using Infrastructure.Events;
using Editor.Mvvm;
using Editor.Services.Configuration;

/// <summary>
/// The manager and the close callback go to ContextMenuFactoryBase. The canvas is captured for the
/// command lookups.
/// </summary>
internal class BasicOperationsTaggingContextMenuFactory(TaggingCanvasViewModel taggingCanvas, IMvvmManager mvvmManager, Action closeRequest) : ContextMenuFactoryBase(mvvmManager, closeRequest)
{
    public ContextMenuItemViewModel CreateCut()
    {
        // The canvas command is not used directly. It is passed through CreateCommandWithClose,
        // which the base builds with the close callback.
        return new ContextMenuItemViewModel(                
            Editor.ViewModel.Resources.Strings.Cut,
            CreateCommandWithClose(taggingCanvas.CutCommand),
            null,
            null,
            SystemHotKeys.Cut,
            true)
        {
            IconResourceName = "Cut20",
        };
    }

    public ContextMenuItemViewModel CreateCopy()
    {
        return new ContextMenuItemViewModel(
            Editor.ViewModel.Resources.Strings.Copy,
            CreateCommandWithClose(taggingCanvas.CopyCommand),
            null,
            null,
            SystemHotKeys.Copy,
            true)
        {
            IconResourceName = "Copy20",
        };
    }

    public ContextMenuItemViewModel CreatePaste()
    {
        return new ContextMenuItemViewModel(
            Editor.ViewModel.Resources.Strings.Paste,
            CreateCommandWithClose(taggingCanvas.PasteCommand),
            null,
            null,
            SystemHotKeys.Paste,
            true)
        {
            IconResourceName = "Paste20",
        };
    }

    public ContextMenuItemViewModel CreateUndo()
    {
        return new ContextMenuItemViewModel(
            Editor.ViewModel.Resources.Strings.Undo, 
            CreateCommandWithClose(taggingCanvas.UndoCommand),
            null, 
            null, 
            SystemHotKeys.Undo, 
            true)
        {
            IconResourceName = "Undo20",
        };
    }

    public ContextMenuItemViewModel CreateRedo()
    {
        return new ContextMenuItemViewModel(
            Editor.ViewModel.Resources.Strings.Redo,
            CreateCommandWithClose(taggingCanvas.RedoCommand),
            null,
            null,
            SystemHotKeys.Redo,
            true)
        {
            IconResourceName = "Redo20",
        };
    }
}
