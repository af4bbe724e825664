/*
 * Shows a practice sim game by reusing the shared game view model. It listens to the state
 * provider's current game and only takes a session of type SimGame as its model. Each model change
 * subscribes to the quick-select at-bat; a pick marks its inning half, rebuilds the at-bat list
 * with the pick selected, publishes both to the state provider and collapses the quick-select
 * panel. Refresh reloads the full session by its id and forces it in as the model.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Export;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using static Pelberia.Common.Extensions;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.Practice;

public sealed class SimGameViewModel : CommonGameViewModel<PracticeSession>
{
    private SimGameViewModel()
    {
    }

    public SimGameViewModel(
        IDataService dataService,
        IPracticeGameStateProvider stateProvider,
        INavigationStateProvider navigationStateProvider,
        ILocalizationStateProvider localizationStateProvider,
        IApplicationStateProvider appState,
        INotificationService notificationService,
        IConfigurationProvider configurationProvider,
        ILocalizationService localizationService,
        ICsvExportHelper csvExportHelper,
        IGameCsvExporterFactory csvExporterFactory,
        ISingleGameTelemetry singleGameTelemetry)
        : base(
            dataService,
            stateProvider,
            navigationStateProvider,
            localizationStateProvider,
            appState,
            notificationService,
            configurationProvider,
            localizationService,
            csvExportHelper,
            csvExporterFactory,
            singleGameTelemetry
        )
    {
        // Checks arguments for null after they have already been passed to the base constructor.
        ArgumentNullException.ThrowIfNull(dataService);
        ArgumentNullException.ThrowIfNull(stateProvider);
        ArgumentNullException.ThrowIfNull(navigationStateProvider);
        ArgumentNullException.ThrowIfNull(localizationStateProvider);
        ArgumentNullException.ThrowIfNull(appState);
        ArgumentNullException.ThrowIfNull(notificationService);
        ArgumentNullException.ThrowIfNull(configurationProvider);
        ArgumentNullException.ThrowIfNull(localizationService);
        ArgumentNullException.ThrowIfNull(csvExportHelper);
        ArgumentNullException.ThrowIfNull(csvExporterFactory);

        // This subscription lasts as long as the view model itself.
        stateProvider.Game
            .Listen(this, OnGameChanged)
            .DisposeWith(this);
    }

    protected override async Task OnRefreshGame()
    {
        // The busy indicator is released when the block ends, also if loading throws.
        using (MakeBusy(BusyIndicator.PleaseWait))
        {
            var id = Model.Id.Id;
            var pitchByPitch = await _dataService.PracticeSessions.LoadFullPracticeSession(id);
            // Replaces the current model with the freshly loaded full session.
            SetModelForced(pitchByPitch);
        }
    }

    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        // With no model there is nothing to select, so no quick-select subscription is made.
        if (Model == null)
        {
            return;
        }

        // Tied to the current model, so each model change gets its own quick-select subscription.
        StateProvider.QuickSelect.SelectedInningAtBat
            .Listen(this, OnQuickSelectInningAtBatChanged)
            .DisposeWithModel(this);
    }

    private void OnQuickSelectInningAtBatChanged(AtBat? selectedAtBat)
    {
        // A null pick leaves the current selection as it is.
        if (selectedAtBat == null)
        {
            return;
        }

        foreach (var ih in _gameInningHalves)
        {
            // Identity comparison: only the exact inning-half instance of the pick is marked
            // selected.
            ih.IsSelected = ReferenceEquals(ih.Model, selectedAtBat.InningHalf);
        }

        // Stays null if the picked at-bat is not found by reference in its own inning half's list.
        SelectableModel<AtBat>? selectedModel = null;
        _gameSelectedAtBats.Clear();
        foreach (var atBat in selectedAtBat.InningHalf.AtBats)
        {
            var model = new SelectableModel<AtBat>(atBat);
            if (ReferenceEquals(atBat, selectedAtBat))
            {
                model.IsSelected = true;
                selectedModel = model;
            }

            _gameSelectedAtBats.Add(model);
        }

        // The list is sent before the single selected at-bat.
        StateProvider.SelectedAtBats.Send(_gameSelectedAtBats);
        StateProvider.SelectedAtBat.Send(selectedModel);

        IsQuickSelectExpanded = false;
    }

    private void OnGameChanged(PracticeSession? model)
    {
        // Null and non-sim-game sessions are ignored and the current model is kept.
        if (model is not { PracticeType: PracticeSessionType.SimGame })
        {
            return;
        }

        Model = model;
    }
}
