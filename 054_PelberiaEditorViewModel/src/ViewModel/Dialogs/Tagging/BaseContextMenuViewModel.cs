/*
 * Base for context menus whose items live in RootMenuItems. Derived classes call RaiseCloseRequest
 * to fire CloseRequested so the host can close the menu.
 */
using Pelberia.Editor.Infrastructure.Events;
using System.Collections.ObjectModel;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging;

using Client.Controls.Skia.ViewModels;
using Editor.ViewModel.Abstract;

public abstract class BaseContextMenuViewModel(IEventManager eventsManager) : ReactiveViewModelWithEvents(eventsManager), IContextMenuViewModelWithCloseRequest
{
    public ObservableCollection<ContextMenuItemViewModel> RootMenuItems { get; } = [];
    public event Action? CloseRequested;

    protected void RaiseCloseRequest()
    {
        // Does nothing when no handler is attached.
        CloseRequested?.Invoke();
    }
}
