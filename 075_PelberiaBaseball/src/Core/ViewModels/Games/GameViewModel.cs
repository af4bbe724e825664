/*
 * Drives the single-game screen. When the game state provider publishes a selected game, the view
 * model loads the game's full details through the data service, hands them to the base class, and
 * collapses the game chooser and quick-select panels. A token source field tracks the load in
 * progress, so a newer selection or a navigation cancels the older load. A quick-select at-bat
 * change rebuilds the selectable at-bats for that half-inning and publishes them back to the state
 * provider. A game that fails with a 404 or a GameException is reported, then cleared from the
 * selection and sent as excluded.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Export;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed class GameViewModel : CommonGameViewModel<Game>, IGameViewModel
{
    private readonly IGameStateProvider _stateProvider;

    private bool _isChooseGameExpanded = true;
    /// <summary>
    /// Belongs to the latest load only and is null when no load is running. Each LoadGameDetails
    /// call replaces it, and a call clears it only while it is still the call that set it.
    /// </summary>
    private CancellationTokenSource? _currentLoadTokenSource;

    public GameViewModel(
        IDataService dataService,
        IGameStateProvider stateProvider,
        INavigationStateProvider navigationStateProvider,
        ILocalizationStateProvider localizationStateProvider,
        IApplicationStateProvider appState,
        INotificationService notificationService,
        IConfigurationProvider configurationProvider,
        ILocalizationService localizationService,
        ICsvExportHelper csvExportHelper,
        IGameCsvExporterFactory csvExporterFactory,
        ISingleGameTelemetry singleGameTelemetry
    ) : base(dataService, stateProvider, navigationStateProvider, localizationStateProvider, appState, notificationService, configurationProvider, localizationService, csvExportHelper, csvExporterFactory, singleGameTelemetry)
    {
        _stateProvider = stateProvider;
        // Item1 of the published pair is the game and the second item is its data source. The
        // subscription is disposed together with this view model.
        _stateProvider.SelectedGame.Listen(this, (g, s) => LoadGameDetails(g, s!))
                      .DisposeWith(this);

        _stateProvider.QuickSelect.SelectedInningAtBat.Listen(this, OnQuickSelectInningAtBatChanged)
                      .DisposeWith(this);
    }

    public bool IsChooseGameExpanded
    {
        get => _isChooseGameExpanded;
        set => this.RaiseAndSetIfChanged(ref _isChooseGameExpanded, value);
    }

    public bool IsFullScreen => false;

    public void OnNavigateTo(IRootViewModel nextViewModel)
    {
        // After cancelling, a load still awaiting data sees the request on its own local token
        // source and drops its result.
        _currentLoadTokenSource?.Cancel();
        _currentLoadTokenSource = null;
    }

    public void OnNavigateFrom(IRootViewModel previousViewModel)
    {
        // Video player and app state event triggers a navigation to games view-model
        if (previousViewModel is not VideoViewModel)
        {
            OnRefreshAsync();
        }
    }

    protected override Task OnRefreshGame()
    {
        var gameDetails = _stateProvider.SelectedGame.GetCurrentOrDefault();
        // With no game selected there is nothing to reload, so a completed task is returned.
        if (gameDetails?.Item1 is null)
        {
            return Task.CompletedTask;
        }

        return LoadGameDetails(gameDetails.Item1, gameDetails.Item2);
    }

    private void OnQuickSelectInningAtBatChanged(AtBat? selectedAtBat)
    {
        if (selectedAtBat is null)
        {
            return;
        }

        // Select the half-inning
        foreach (var gameInningHalf in _gameInningHalves)
        {
            // Selection uses reference equality, so only the exact half-inning instance the at-bat
            // points to is marked.
            gameInningHalf.IsSelected = ReferenceEquals(gameInningHalf.Model, selectedAtBat.InningHalf);
        }

        // Select the at bats
        ISelectableModel<AtBat>? selectedModel = null;
        // The list is rebuilt with new wrappers on every change. If no at-bat in the half-inning
        // is the same instance as the chosen one, selectedModel stays null and null is sent as the
        // selected at-bat.
        _gameSelectedAtBats.Clear();
        foreach (var atBat in selectedAtBat.InningHalf.AtBats)
        {
            var selectableAtBat = new SelectableModel<AtBat>(atBat);
            if (ReferenceEquals(atBat, selectedAtBat))
            {
                selectableAtBat.IsSelected = true;
                selectedModel = selectableAtBat;
            }

            _gameSelectedAtBats.Add(selectableAtBat);
        }
        _stateProvider.SelectedAtBats.Send(_gameSelectedAtBats);
        _stateProvider.SelectedAtBat.Send(selectedModel);

        // Collapse quick select
        IsQuickSelectExpanded = false;
    }

    private async Task LoadGameDetails(Game game, DataSourceType source)
    {
        // Cancel any previous loading operation.
        _currentLoadTokenSource?.Cancel();

        // Create and store the new token source for this loading operation.
        var tokenSource = _currentLoadTokenSource = new CancellationTokenSource();

        try
        {
            // Disposing at the end of the try block ends the busy state on every exit path,
            // including the early return for a null game.
            using var _ = MakeBusy(BusyIndicator.PleaseWait);
            
            if (game is null)
            {
                return;
            }

            // ignoreUserScopes is true only for a League-role user loading from GameChanger.
            var fullGame = await _dataService.Games.LoadGameWithDetails(
                                                   ignoreUserScopes: (_currentUser.Role is UserRole.League) && source is DataSourceType.GameChanger,
                                                   game.Id.Id,
                                                   source,
                                                   null,
                                                   false,
                                                   includeTrackManFields: _currentUser.HasTrackManAccess(game),
                                                   _currentLoadTokenSource.Token);

            // Check if this load was canceled while awaiting the data.
            if (tokenSource?.IsCancellationRequested ?? false)
            {
                // A newer load or a navigation cancelled this one, so its result is discarded
                // rather than overwriting a newer game.
                return;
            }

            SetModelForced(fullGame);

            IsChooseGameExpanded = false;
            IsQuickSelectExpanded = false;
        }
        catch (HttpRequestException ex)
        {
            // A 404 is recognised from the message text. Any other HTTP failure is rethrown to the
            // caller.
            if (ex.Message.Contains("404"))
            {
                await GameNotFound(game);
            }
            else
            {
                throw;
            }
        }
        catch (GameException)
        {
            await GameNotFound(game);
        }
        catch (OperationCanceledException)
        {
            // Don't show errors when leaving game viewmodel before loaded. i.e., navigating to videoplayer.
        }

        // Example: load A starts, load B replaces the field, then A finishes. A leaves B's token
        // source in place, and only B clears it.
        if (ReferenceEquals(_currentLoadTokenSource, tokenSource))
        {
            _currentLoadTokenSource = null;
        }
    }

    private async Task GameNotFound(Game game)
    {
        await _notificationService.ShowMessage(Errors.GameNotFound, Master.SingleGame);

        // Remove the currently selected game to not re-load it
        _stateProvider.SelectedGame.Send(null);
        _stateProvider.ExcludedGame.Send(game);
    }
}
