/*
 * Drives the batting practice screen, narrowing a spray chart, the inning-half selection and the
 * at-bat list as the user picks a practice group and then a player within that group. The
 * constructor subscribes to the shared game state, and each batting practice session that arrives
 * becomes Model. OnModelChanged then resets the selections and wires change handlers tied to that
 * model. A group change filters chart pitches and inning halves by group id and clears the player,
 * a player change narrows the at bats to that batter, and an at-bat change redraws the chart for
 * that at bat alone. The _isGroupChanging flag keeps the group and player handlers from
 * re-entering each other.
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
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.Practice;

public sealed partial class BattingPracticeViewModel :
    CommonGameViewModel<PracticeSession>
{
    private BattingPracticeViewModel()
    {
    }

    public BattingPracticeViewModel(
        // Analysis disable once ConstructorOverloadsWithOptionalAndParamsArguments
        IDataService dataService,
        IPracticeGameStateProvider stateProvider,
        INavigationStateProvider navigationStateProvider,
        Services.StateProvider.Localization.ILocalizationStateProvider localizationStateProvider,
        App.IApplicationStateProvider appState,
        IChartsSettingsService chartsSettingsService,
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
            PracticeSessionType.BattingPractice)
    {
        ArgumentNullException.ThrowIfNull(dataService);
        ArgumentNullException.ThrowIfNull(stateProvider);
        ArgumentNullException.ThrowIfNull(navigationStateProvider);
        ArgumentNullException.ThrowIfNull(localizationStateProvider);
        ArgumentNullException.ThrowIfNull(appState);
        ArgumentNullException.ThrowIfNull(chartsSettingsService);
        ArgumentNullException.ThrowIfNull(notificationService);
        ArgumentNullException.ThrowIfNull(configurationProvider);
        ArgumentNullException.ThrowIfNull(localizationService);
        ArgumentNullException.ThrowIfNull(csvExportHelper);
        ArgumentNullException.ThrowIfNull(csvExporterFactory);

        AtBatDetails.IsSprayChartVisible = true;

        // Owned by this view model: created once here and disposed with it, while
        // DisplayPitchesOnSprayChart refills it with pitches on each selection change.
        PracticeSprayChart =
            new PracticeSprayChartViewModel(
                chartsSettingsService,
                stateProvider,
                configurationProvider,
                singleGameTelemetry);

        PracticeSprayChart.DisposeWith(this);

        // OnGameChanged filters what arrives here, so only batting practice sessions are assigned
        // to Model.
        stateProvider
            .Game
            .Listen(
                this,
                OnGameChanged)
            .DisposeWith(this);
    }

    public PracticeSessionGroup SelectedPracticeSessionGroup
    {
        get;
        set
        {
            this.RaiseAndSetIfChanged(
                ref field,
                value);
        }
    }

    public Player SelectedPlayerInGroup
    {
        get;
        set
        {
            this.RaiseAndSetIfChanged(
                ref field,
                value);
        }
    }

    /// <summary>
    /// Computed from the selected group, so it is null while no group is selected and raises no
    /// change notice of its own; OnModelChanged and SelectedGroupChanged raise it by name.
    /// </summary>
    public IEnumerable<Player>? PlayersInSelectedGroup => SelectedPracticeSessionGroup?.Players;

    public PracticeSprayChartViewModel PracticeSprayChart { get; }

    /// <summary>
    /// True while one selection handler is changing the other selection, so the re-entered handler
    /// skips telemetry and does not call back into SelectedGroupChanged.
    /// </summary>
    private bool _isGroupChanging;

    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        if (Model != null)
        {
            // A new session starts with no group or player selected.
            SelectedPlayerInGroup = null;
            SelectedPracticeSessionGroup = null;

            // WhenAnyValue emits the current value as soon as it is subscribed; Skip(1) drops that
            // emission, so these handlers run only for later changes and not for the nulls just
            // set.
            this.WhenAnyValue(_ => _.SelectedPracticeSessionGroup)
                .Skip(1)
                .Subscribe(SelectedGroupChanged)
                .DisposeWithModel(this);

            this.WhenAnyValue(_ => _.SelectedPlayerInGroup)
                .Skip(1)
                .Subscribe(SelectedPlayerChanged)
                .DisposeWithModel(this);

            // Every non-null at-bat selection redraws the chart with only that at bat's pitches,
            // for as long as this model is current.
            StateProvider
                .SelectedAtBat
                .Listen(
                    this,
                    SelectedAtBatChanged)
                .DisposeWithModel(this);

            // all pitches in the game
            DisplayAllPitchesOnSprayChart();

            // select all inning halves
            foreach (var inningHalf in _gameInningHalves)
            {
                // Matches the no-group case in SelectedGroupChanged, where every inning half is
                // selected.
                inningHalf.IsSelected
                    = true;
            }

            this.RaisePropertyChanged(
                nameof(PlayersInSelectedGroup));
        }
    }

    private void OnGameChanged(PracticeSession model)
    {
        // The property pattern also fails on null, so a null or non-batting session leaves Model
        // unchanged.
        if (model is
           {
               PracticeType: PracticeSessionType.BattingPractice
           })
        {
            Model = model;
        }
    }

    private void DisplayAllPitchesOnSprayChart()
    {
        DisplayPitchesOnSprayChart(_ => true);
    }

    /// <summary>
    /// Filters the whole session's pitches, converts each one to a chart event and hands the
    /// materialized array to the chart; when nothing matches, the chart receives an empty array.
    /// </summary>
    private void DisplayPitchesOnSprayChart(
        Func<Pitch, bool> predicate)
    {
        var sprayChartPitches =
            Model
                .Pitches
                .Where(predicate)
                .Select(PracticeAtBatEventEx.Create)
                .ToArray();

        PracticeSprayChart.Initialize(sprayChartPitches);
    }

    private void SelectedGroupChanged(PracticeSessionGroup group)
    {
        // Telemetry is skipped for a cleared group and for calls made from SelectedPlayerChanged,
        // which sets _isGroupChanging before calling in.
        if (group != null && !_isGroupChanging)
        {
            GameTelemetryHelper.Track(
                _singleGameTelemetry,
                Model,
                "practiceGroupSelected",
                "User selected batting practice group",
                group.ToString());
        }

        if (group == null)
        {
            DisplayAllPitchesOnSprayChart();
        }
        else
        {
            DisplayPitchesOnSprayChart(
                p => p.PracticeSessionGroupId == group.Id);
        }

        // since the selected group changed, select all inning halves appropriately
        foreach (var inningHalf in _gameInningHalves)
        {
            // With a group, an inning half stays selected only when its first pitch belongs to
            // that group; for example, a group with id 7 keeps the halves whose first pitch
            // carries group id 7 and deselects the rest.
            inningHalf.IsSelected =
                group == null
                    ? true
                    : group.Id == inningHalf.Model.FirstPitch?.PracticeSessionGroupId;
        }

        // if the group changes, set the selected player to null
        _isGroupChanging = true;
        // If a player was selected, clearing it re-enters SelectedPlayerChanged; the flag makes
        // that call restore only the at-bat list instead of calling back into this method.
        SelectedPlayerInGroup = null;
        _isGroupChanging = false;

        // the inning halves are still bound to the chart, so we
        // need to fire them to rebuild everything
        OnInningHalfUISelected();

        this.RaisePropertyChanged(
            nameof(PlayersInSelectedGroup));
    }

    /// <summary>
    /// A non-null player needs a selected group, because the chart filter reads
    /// SelectedPracticeSessionGroup.Id.
    /// </summary>
    private void SelectedPlayerChanged(Player player)
    {
        if (player != null)
        {
            GameTelemetryHelper.Track(
                _singleGameTelemetry,
                Model,
                "practicePlayerSelected",
                "User selected batting practice player",
                player.FullName);
        }

        // Clearing the player falls back to the group filter and restores the full at-bat list;
        // when a group change itself clears the player, only the at-bat list is restored.
        if (player == null)
        {
            // reset the selected group
            if (!_isGroupChanging)
            {
                // Re-running the group handler with the current group redraws the chart and inning
                // halves for the group alone; the flag suppresses its telemetry, and its own
                // clearing of the player changes nothing because the player is already null.
                _isGroupChanging = true;
                SelectedGroupChanged(SelectedPracticeSessionGroup);
                _isGroupChanging = false;
            }

            // and at bats
            StateProvider.SelectedAtBats.Send(_gameSelectedAtBats);
            // The full game at-bat list is sent and a default chosen from it whether the user or a
            // group change cleared the player.
            SelectDefaultAtBat(_gameSelectedAtBats);
        }
        else
        {
            // since the selected group changed, we need to update the at bat listing

            List<ISelectableModel<AtBat>> atBatsToRemove = new();

            foreach (var atBat in _gameSelectedAtBats)
            {
                // An at bat is kept only when the batter of its first pitch equals this player.
                if (!player.Equals(
                        atBat.Model.FirstPitch
                             ?.BatterShift
                             .Player))
                {
                    atBatsToRemove.Add(atBat);
                }
            }

            var selectedAtBats =
                _gameSelectedAtBats
                    .Except(atBatsToRemove)
                    .ToArray();

            // The chart filter below runs after the default at bat is chosen, so its at-bat test
            // reads the selection current at that point; a pitch is drawn only when it matches the
            // group, the batter and that at bat.
            StateProvider.SelectedAtBats.Send(selectedAtBats);

            // if there are multiple at bats, default to the first one.
            SelectDefaultAtBat(selectedAtBats);

            // update the chart with the selected player
            DisplayPitchesOnSprayChart(
                p => p.PracticeSessionGroupId == SelectedPracticeSessionGroup.Id
                     && player.Equals(
                           p.BatterShift.Player)
                     && IsPitchInSelectedAtBat(p));
        }
    }

    /// <summary>
    /// Compares the pitch's at bat with the model of the current at-bat selection, which is null
    /// when nothing is selected.
    /// </summary>
    private bool IsPitchInSelectedAtBat(Pitch pitch)
    {
        return
            pitch.AtBat
            ==
            StateProvider.SelectedAtBat.GetCurrentOrDefault()?.Model;
    }

    private void SelectedAtBatChanged(
        ISelectableModel<AtBat> model)
    {
        // A null selection leaves the chart as the group or player filters last drew it.
        if (model is null)
        {
            // ignore null values.
            return;
        }

        // Ignores the group and player filters, so only the pitches of the selected at bat are
        // drawn.
        DisplayPitchesOnSprayChart(p => IsPitchInSelectedAtBat(p));
    }
}
