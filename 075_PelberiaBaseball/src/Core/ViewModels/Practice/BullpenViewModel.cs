/*
 * Drives the bullpen screen, grouping a practice session's pitches by pitcher and letting the user
 * narrow the at-bat list to one pitcher's at bats. It listens to the shared game state, accepts
 * only bullpen sessions as Model, and on each model change rebuilds the pitcher groups and wires
 * handlers that live with that model. A fixed set of 45 selectable zones is highlighted from the
 * intended zones of whichever pitch is selected. Refreshing reloads the session from the data
 * service, then restores the previous group and at-bat selection.
 */
using System.Reactive.Linq;

using ReactiveUI;
using ReactiveUI.SourceGenerators;

using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Export;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.Practice;

public sealed partial class BullpenViewModel :
CommonGameViewModel<PracticeSession>
{
    public List<SelectablePitchZone> PitchZones { get; } = [];

    private const int NumberOfPitchZones = 45;

    private BullpenViewModel()
    {
    }

    public BullpenViewModel(
        // Analysis disable once ConstructorOverloadsWithOptionalAndParamsArguments
        IDataService dataService,
        IPracticeGameStateProvider stateProvider,
        INavigationStateProvider navigationStateProvider,
        Services.StateProvider.Localization.ILocalizationStateProvider localizationStateProvider,
        App.IApplicationStateProvider appState,
        Common.Services.INotificationService notificationService,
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
            singleGameTelemetry,
            PracticeSessionType.Bullpen)
    {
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

        // Creates zones numbered 1 through 45 in order, all unselected, so zone number n sits at
        // index n - 1; for example, zone 12 is at index 11, as SelectIntendedZones expects.
        for (var i = 1; i <= NumberOfPitchZones; i++)
        {
            var selectablePitchZone = new SelectablePitchZone(i);
            selectablePitchZone.IsSelected = false;
            PitchZones.Add(selectablePitchZone);
        }

        stateProvider
            .Game
            .Listen(
                this,
                OnGameChanged)
            .DisposeWith(this);
    }

    /// <summary>
    /// Assigned through a private setter that raises nothing, so OnModelChanged raises the change
    /// by name after rebuilding it.
    /// </summary>
    public IEnumerable<BullpenGroup>? BullpenGroups { get; private set; }

    public BullpenGroup SelectedGroup
    {
        get;
        set
        {
            this.RaiseAndSetIfChanged(
                ref field,
                value);
        }
    }

    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        if (Model != null)
        {
            // get all the unique players
            var players =
                Model
                    .Pitches
                    .Select(x => x.PitcherShift.Player)
                    .Distinct();

            // now create the bullpen groups based on
            // the pitchers that were used in the practice
            var bullpenGroups =
                Model
                    .Pitches
                    .GroupBy(x => x.PitcherShift.Player);

            // A group's appearance number is the pitcher's one-based position in order of first
            // pitch thrown: pitches by A, B, A, C give A with 2 pitches as appearance 1, B with 1
            // pitch as 2 and C with 1 pitch as 3.
            BullpenGroups =
                bullpenGroups
                    .Select(g => new BullpenGroup(
                                players.IndexOf(g.Key) + 1,
                                g.Key,
                                g.Count()))
                    .ToArray();

            this.RaisePropertyChanged(
                nameof(BullpenGroups));

            // Skip(1) drops the value WhenAnyValue emits on subscribing, so only later changes to
            // SelectedGroup send telemetry and update the at-bat list.
            this.WhenAnyValue(
                    _ => _.SelectedGroup)
                .Skip(1)
                .Subscribe(g =>
                {
                    if (g != null)
                    {
                        // Uses the appearance number as the telemetry label when the group has no
                        // pitcher.
                        GameTelemetryHelper.Track(
                            _singleGameTelemetry,
                            Model,
                            "bullpenGroupSelected",
                            "User selected bullpen pitcher group",
                            g.Pitcher?.FullName
                            ?? g.PitcherAppearance.ToString());
                    }

                    if (g is null)
                    {
                        // Clearing the group restores the full game at-bat list and its default
                        // selection.
                        StateProvider.SelectedAtBats.Send(_gameSelectedAtBats);
                        SelectDefaultAtBat(_gameSelectedAtBats);
                    }
                    else
                    {
                        // since the selected group changed, we need
                        // to update the at bat listing
                        var selectedAtBats
                            = Model
                               .AtBats
                               .Where(x => x.PitcherShift.Player.Equals(g.Pitcher))
                               .OrderBy(x => x.DisplayIndex)
                               .Select(x => new SelectableModel<AtBat>(x, false))
                               .ToArray();

                        // The list holds only this pitcher's at bats in DisplayIndex order, each
                        // wrapped as unselected.
                        StateProvider.SelectedAtBats.Send(selectedAtBats);

                        // if there are multiple at bats, default to the first one.
                        SelectDefaultAtBat(selectedAtBats);
                    }
                })
                .DisposeWithModel(this);

            StateProvider
               .SelectedPitchViewModelWrapper
               .Listen(
                    this,
                    (PitchViewModelWrapper wrapper) =>
                    {
                        // A null wrapper or pitch clears every zone; otherwise only that pitch's
                        // intended zones are highlighted.
                        SelectIntendedZones(wrapper?.Model);
                    })
               .DisposeWithModel(this);
        }
    }

    private void OnGameChanged(PracticeSession model)
    {
        if (model is
           {
               // A null or non-bullpen session is ignored.
               PracticeType: PracticeSessionType.Bullpen
           })
        {
            Model = model;
        }
    }

    protected override async Task OnRefreshAsync()
    {
        // The busy indicator is held for the whole reload and released when the using block ends,
        // including when the load throws.
        using (MakeBusy(BusyIndicator.PleaseWait))
        {
            // The id, selected at bat and group are captured before loading, while they still
            // refer to the old session.
            var modelId = Model.Id.Id;
            var selectedAtBat = StateProvider.SelectedAtBat.GetCurrentOrDefault()?.Model;

            // save the currently selected group
            var selectedGroup = SelectedGroup;

            var model =
                await _dataService
                      .PracticeSessions
                      .LoadFullPracticeSession(
                          modelId);

            // Zones are cleared first because they show a pitch from the session about to be
            // replaced.
            ClearSelectedZones();

            SetModelForced(model);

            // if the user had selected a group, reselect that group
            if (selectedGroup != null)
            {
                // Matched by pitcher rather than by reference, since the rebuilt groups are new
                // objects; if that pitcher threw no pitches in the reloaded session, the result is
                // null and the group handler restores the full at-bat list.
                SelectedGroup
                    = BullpenGroups
                        .FirstOrDefault(
                            g => g.Pitcher.Equals(selectedGroup.Pitcher));
            }

            // Runs after the group is reselected, so the at-bat list for that group is already
            // sent when the old at bat is restored.
            RestoreSelectedAtBat(selectedAtBat);
        }
    }

    private void SelectIntendedZones(Pitch? model)
    {
        ClearSelectedZones();

        var selectedZones = model?.IntendedPitchZones;

        if (selectedZones != null)
        {
            foreach (var zone in selectedZones)
            {
                // Zone numbers are one-based; a number outside 1 to 45 makes the list indexer
                // throw ArgumentOutOfRangeException.
                PitchZones[zone - 1].IsSelected = true;
            }
        }
    }

    private void ClearSelectedZones()
    {
        foreach (var zone in PitchZones)
            zone.IsSelected = false;
    }
}
