/*
 * Exposes whether the docked player pane is shown and whether it may be undocked, both recomputed
 * from the placement service on every read, plus a command that undocks the player and opens it in
 * a dialog. The service's placement and view-mode events are marshalled through the dispatcher
 * into property-change notifications, so bindings re-read those computed properties.
 */
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels;

public class PlayerDockPaneViewModel : ReactiveObject
{
    private readonly IDialogService _dialogService;

    public ICommand DetachPlayerCommand { get; }
    /// <summary>
    /// Undocking is allowed only while the player is docked and the view mode is the default
    /// (editing) one.
    /// </summary>
    public bool CanUndock => IsVisible && PlayerPositionService.ViewMode
        is AppViewMode.Default;

    public bool IsVisible => PlayerPositionService?.Position.IsDocked ?? false;

    public IMediaPlayerPlacementService PlayerPositionService { get; }

    public PlayerDockPaneViewModel(
        IDialogService dialogService,
        IMvvmManager mvvmManager,
        IDispatcher dispatcher,
        IMediaPlayerPlacementService playerPositionService)
    {
        _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        PlayerPositionService = playerPositionService ?? throw new ArgumentNullException(nameof(playerPositionService));
        // A placement change can flip IsVisible, and CanUndock depends on IsVisible, so both names
        // are raised together.
        PlayerPositionService.PlacementChanged += () => dispatcher.Invoke(() => this.RaisePropertyChanged(nameof(IsVisible),
                    nameof(CanUndock)));
        DetachPlayerCommand = mvvmManager.CreateCommand(DetachPlayer);

        PlayerPositionService.ViewModeChanged += OnViewModeChanged;

        return;

        // A view-mode change affects only CanUndock, so only that name is raised.
        void OnViewModeChanged(object? sender, ViewModeChangedEventArgs e) =>
            dispatcher.Invoke(() => this.RaisePropertyChanged(nameof(CanUndock)));
    }

    private void DetachPlayer()
    {
        // The dialog view model is resolved before undocking, and the navigation factory hands
        // back that same instance.
        var playerDialogViewModel = DependencyResolver.Get<PlayerDialogViewModel>();
        PlayerPositionService.Undock();
        _dialogService.NavigateTo(() => playerDialogViewModel);
    }
}
