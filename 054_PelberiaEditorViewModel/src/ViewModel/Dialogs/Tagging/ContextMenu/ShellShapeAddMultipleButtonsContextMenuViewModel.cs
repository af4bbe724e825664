/*
 * Builds a context menu for a shell shape whose root items offer button types to add. The items
 * are created once in the constructor from the canvas, the click location and the parent shell,
 * and RaiseCloseRequest is passed along as the callback for closing the menu.
 */
using System.Diagnostics.CodeAnalysis;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Events;
using Pelberia.Editor.ViewModel.ViewModel.Abstract;
using SkiaSharp;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging.ContextMenu;

public class ShellShapeAddMultipleButtonsContextMenuViewModel : BaseContextMenuViewModel
{
    /// <summary>
    /// Nothing is kept in fields: every input goes straight into the menu-item builder, so the menu
    /// content is fixed for the menu's lifetime.
    /// </summary>
    public ShellShapeAddMultipleButtonsContextMenuViewModel(
        SharedHotkeyTaggingCanvasViewModel taggingCanvas,
        SKPoint location,
        IShapeParent parentShell,
        IMvvmManager mvvmManager,
        IEventManager eventsManager) : base(eventsManager)
    {
        // add new button menu items
        RootMenuItems.AddButtonTypesMenuItemsForShellShape(taggingCanvas, 
            mvvmManager,
            location,
            RaiseCloseRequest, parentShell);
    }
}
