/*
 * Builds the right-click menu for the matrix panel and turns each choice into a panel call or an
 * app event. The constructor fills MenuItems once, in a fixed order: the panel's clipboard items,
 * a splitter, Create Edit, a splitter, then Export, and finally prunes splitters. Each action
 * raises CloseRequested first and only then does its work, so a host listening to that event can
 * hide the menu before the export or create flow starts.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.ViewModel.Matrix;

public class MatrixContextMenuViewModel : IContextMenuViewModelWithCloseRequest
{
    private readonly MatrixPanelViewModel _matrixPanel;
    private readonly IEventManager _eventManager;
    private readonly IAppActionService _appActionService;

    public event Action? CloseRequested;

    public ObservableCollection<ContextMenuItemViewModel> MenuItems { get; private set; }
        = new ObservableCollection<ContextMenuItemViewModel>();

    public MatrixContextMenuViewModel(
        MatrixPanelViewModel matrixPanel,
        IEventManager eventManager,
        IAppActionService appActionService)
    {
        _matrixPanel = matrixPanel;
        _eventManager = eventManager;
        _appActionService = appActionService;

        // The callback reads CloseRequested when it runs, not when it is built, so handlers
        // attached after construction still receive the clipboard items' close requests.
        foreach (var item in _matrixPanel.GetContextMenuClipboardItems(
                     () => CloseRequested?.Invoke()))
        {
            MenuItems.Add(item);
        }

        MenuItems.Add(ContextMenuItemViewModel.Splitter);

        MenuItems.Add(new ContextMenuItemViewModel("Create Edit",
            ReactiveCommand.Create(DoCreateEdit)));

        MenuItems.Add(ContextMenuItemViewModel.Splitter);

        MenuItems.Add(new ContextMenuItemViewModel(Strings.ExportMenu,
            ReactiveCommand.Create(DoExport),
            hotKey: ActionKeysExtensions.TryGetHotkeyForAppAction(_appActionService, ActionKeys.FormExport)));

        // Splitters are added above without checking their neighbours, and this call is left to
        // drop any that end up redundant.
        ContextMenuItemViewModel.RemoveRedundantSplitters(MenuItems);
    }

    protected virtual void DoExport()
    {
        CloseRequested?.Invoke();
        _eventManager.Raise<ShareEditRequestEvent, ShareEditRequestEventArgs>(
            new ExportEditRequestEventArgs(
                _matrixPanel.GetDescriptor(), ShareEditRequestEventArgs.OperationType.Export,
                forceSelectionAsDefault: true,
                !_matrixPanel.PlaylistType.IsComposite));
    }

    protected virtual void DoCreateEdit()
    {
        CloseRequested?.Invoke();
        _matrixPanel.RequestCreateEdit("untitled");
    }
}
