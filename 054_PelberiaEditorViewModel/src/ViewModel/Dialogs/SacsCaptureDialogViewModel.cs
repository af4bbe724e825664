/*
 * A dialog view model that collects the settings for a SACS recording: an arena, a season, a
 * competition, a recording action, a time range and an optional alternative title. Construction
 * starts the arena load, and each arena selection reloads the seasons for that arena. Each season
 * selection fills the competitions from that season's group. Validation rules require a valid time
 * range, a selected season and competition, and a title for KubeDev competitions. GetResult turns
 * the selections into a result with UTC times, but only after the dialog was accepted.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Validation.Extensions;
using ReactiveUI.Validation.States;
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Common;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using ReactiveUI.SourceGenerators;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs;

public sealed partial class SacsCaptureDialogViewModel : DialogValidationViewModel, IWithResult<SacsCaptureDialogViewModelResult>
{
    private readonly Pelberia.Data.Queries.IDataProvider _dataProvider;

    /// <summary>
    /// Counter that tags each season load; a load whose tag is no longer the latest discards its
    /// response. For example, if arena A then arena B are picked quickly, A's call gets 1 and B's
    /// gets 2, so A's late response sees 1 != 2 and is dropped.
    /// </summary>
    private long _seasonRequestId;

    public BusyIndicatorViewModel BusyIndicatorViewModel { get; }

    public SacsDateTimeRangeViewModel SacsDateTimeRangeViewModel { get; }

    public ListViewModel<ItemWithIsEnabledViewModel<Arena>> ArenasLookup { get; }

    /// <summary>
    /// Each entry is a group of CanScheduleSeason records sharing one season name, with one record
    /// per competition in that season.
    /// </summary>
    public ListViewModel<ItemWithIsEnabledViewModel<IGrouping<string, CanScheduleSeason>>> SeasonsLookup { get; }

    public ListViewModel<ItemWithIsEnabledViewModel<CanScheduleSeason>> CompetitionLookup { get; }

    public ListViewModel<ItemWithIsEnabledViewModel<SacsRecordingActions>> BralavanRecordingActionsLookup { get; }

    [Reactive]
    public partial string? AlternativeTitle { get; set; }

    public SacsCaptureDialogViewModel(
        InfrastructureBroker infrastructureBroker,
        AppBroker appBroker,
        DataBroker dataBroker
        ) : base(infrastructureBroker, appBroker)
    {
        _dataProvider = dataBroker.DataProvider;
        Title = "SACS Recording";

        BusyIndicatorViewModel = new BusyIndicatorViewModel().DisposeWith(Disposables);
        SacsDateTimeRangeViewModel = new SacsDateTimeRangeViewModel(infrastructureBroker.EventManager)
            .DisposeWith(Disposables);
        ArenasLookup = new ListViewModel<ItemWithIsEnabledViewModel<Arena>>(
            eventsManager: infrastructureBroker.EventManager,
            dispatcher: appBroker.Dispatcher,
            items: Enumerable.Empty<ItemWithIsEnabledViewModel<Arena>>()
        );
        SeasonsLookup = new ListViewModel<ItemWithIsEnabledViewModel<IGrouping<string, CanScheduleSeason>>>(
            eventsManager: infrastructureBroker.EventManager,
            dispatcher: appBroker.Dispatcher,
            items: Enumerable.Empty<ItemWithIsEnabledViewModel<IGrouping<string, CanScheduleSeason>>>()
        );

        CompetitionLookup = new ListViewModel<ItemWithIsEnabledViewModel<CanScheduleSeason>>(
            eventsManager: infrastructureBroker.EventManager,
            dispatcher: appBroker.Dispatcher,
            items: Enumerable.Empty<ItemWithIsEnabledViewModel<CanScheduleSeason>>()
        );

        BralavanRecordingActionsLookup = new(
            eventsManager: infrastructureBroker.EventManager,
            dispatcher: appBroker.Dispatcher,
            items:
            [
                new(SacsRecordingActions.CreateTimeline, "Create Timeline at Start"),
                new(SacsRecordingActions.CreateCustomEdit, "Create Custom Edit at Start"),
                new(SacsRecordingActions.CaptureOnly, "Capture Only")
            ]
        );
        // Preselects the first listed action, CreateTimeline, so an action is always chosen by
        // default.
        BralavanRecordingActionsLookup.SelectedItem = BralavanRecordingActionsLookup.ItemsProxy.FirstOrDefault();

        this.ValidationRule(SacsDateTimeRangeViewModel.IsValid(), "Date time selection must be valid")
            .DisposeWith(Disposables);

        // WhenAnyValue also emits the current value on subscribe, so this runs once with the
        // initial selection; a null arena just empties the season and competition lists.
        ArenasLookup
            .WhenAnyValue(o => o.SelectedItem)
            .Subscribe(async (ItemWithIsEnabledViewModel<Arena>? arena) =>
            {
                try
                {
                    await GetSeasonsFromApi(arena?.ItemValue?.ArenaId);
                }
                catch (Exception)
                {
                    // A failed load leaves the season and competition lists empty, so their rules fail.
                }
            })
            .DisposeWith(Disposables);

        // Nulls are filtered out, so clearing the season selection during a reload leaves
        // competitions alone; GetSeasonsFromApi clears them itself.
        SeasonsLookup
            .WhenAnyValue(o => o.SelectedItem)
            .Where(v => v != null)
            .Subscribe((ItemWithIsEnabledViewModel<IGrouping<string, CanScheduleSeason>>? o) =>
            {
                CompetitionLookup.Items.Clear();
                CompetitionLookup.Items.AddRange(
                    o!.ItemValue.Select(v => new ItemWithIsEnabledViewModel<CanScheduleSeason>(v, v.CompetitionName))
                );
                // Selecting the first competition lets the competition rule pass as soon as a
                // season with entries is chosen.
                CompetitionLookup.SelectedItem = CompetitionLookup.Items.FirstOrDefault();
            })
            .DisposeWith(Disposables);

        this.ValidationRule(
            viewModel => viewModel.SeasonsLookup.SelectedItem,
            (o) => o != null!,
            "Season must be selected")
            .DisposeWith(Disposables);

        this.ValidationRule(
            viewModel => viewModel.CompetitionLookup.SelectedItem,
            (o) => o != null!,
            "Competition must be selected")
            .DisposeWith(Disposables);

        // The rule watches both the title and the competition, so it is checked again when either
        // one changes. With a KubeDev competition and a title of "  " it fails; with a Ptz
        // competition and a null title it passes. With no competition, the null-conditional yields
        // null, the check passes, and only the competition rule reports the error.
        this.ValidationRule(
            viewModel => viewModel.AlternativeTitle,
            this
                .WhenAnyValue(o => o.AlternativeTitle, o => o.CompetitionLookup.SelectedItem, (title, competition) => (title, competition))
                .Select((o) =>
                {
                    if (o.competition?.ItemValue.Competition.Type == CompetitionType.KubeDev && string.IsNullOrWhiteSpace(o.title))
                    {
                        return new ValidationState(false, "Title should not be empty");
                    }

                    return ValidationState.Valid;
                })
            ).DisposeWith(Disposables);

        // The returned Task is not awaited, so construction ends while the arenas are still
        // loading.
        Initialize();
    }

    public async Task Initialize()
    {
        await BusyIndicatorViewModel.WithBusyIndicatorAsync(GetArenasFromApi());
    }

    private async Task GetArenasFromApi()
    {
        // IsLoading is reset in finally so a failed call does not leave the list loading; the
        // exception still reaches the Task returned by Initialize.
        ArenasLookup.IsLoading = true;

        try
        {
            var arenas = await _dataProvider.ExternalAsset.GetArenas(new GetArenasRequest());

            ArenasLookup.Items.Clear();
            // Only arenas marked CanSchedule are listed. Selecting the first one fires the arena
            // subscription, which loads its seasons.
            ArenasLookup.Items.AddRange(arenas.Where(o => o.CanSchedule).Select(o => new ItemWithIsEnabledViewModel<Arena>(o, o.Name)));
            ArenasLookup.SelectedItem = ArenasLookup.Items.FirstOrDefault();
        }
        finally
        {
            ArenasLookup.IsLoading = false;
        }
    }

    private async Task GetSeasonsFromApi(long? arenaId)
    {
        var requestId = ++_seasonRequestId;
        SeasonsLookup.IsLoading = true;
        CompetitionLookup.IsLoading = true;

        try
        {
            // Lists are cleared before the null check, so removing the arena also empties the
            // seasons and competitions that depend on it.
            SeasonsLookup.Items.Clear();
            SeasonsLookup.SelectedItem = null;
            CompetitionLookup.Items.Clear();
            CompetitionLookup.SelectedItem = null;

            // Returning here still runs finally, which clears the loading flags because this
            // request is still the latest.
            if(!arenaId.HasValue) return;

            var seasons = await _dataProvider.ExternalAsset.GetCanScheduleSeason(new GetCanScheduleSeasonRequest
            {
                ArenaId = arenaId.Value
            });

            // A newer selection started another load during the await, so this response is stale
            // and must not fill the lists.
            if (requestId != _seasonRequestId) return;
            
            // Only KubeDev and Ptz competitions are kept, and records are grouped by season name
            // so each season appears once.
            var filteredSeasonGroups = seasons
                .Where(o => o.Competition.Type is CompetitionType.KubeDev or CompetitionType.Ptz)
                .GroupBy(o => o.Name);

            SeasonsLookup.Items.AddRange(filteredSeasonGroups.Select(o => new ItemWithIsEnabledViewModel<IGrouping<string, CanScheduleSeason>>(o, o.Key)));
            // Selecting the first group fires the season subscription, which fills and selects the
            // competitions.
            SeasonsLookup.SelectedItem = SeasonsLookup.Items.FirstOrDefault();
        }
        finally
        {
            // Only the latest request clears the flags, so an older request that ends later cannot
            // hide the loading state of a newer one.
            if (requestId == _seasonRequestId)
            {
                SeasonsLookup.IsLoading = false;
                CompetitionLookup.IsLoading = false;
            }
        }
    }

    public SacsCaptureDialogViewModelResult? GetResult()
    {
        // The null-forgiving selections depend on the rules: a competition exists only after a
        // season of the selected arena was loaded.
        if (Accepted)
        {
            // Both times are converted to UTC before they leave the dialog.
            return new SacsCaptureDialogViewModelResult(
                (SacsRecordingActions)BralavanRecordingActionsLookup.SelectedItem!,
                CompetitionLookup.SelectedItem!.ItemValue.SeasonId,
                ArenasLookup.SelectedItem!.ItemValue.ArenaId,
                SacsDateTimeRangeViewModel.StartRecordingDateTime.ToUniversalTime(),
                SacsDateTimeRangeViewModel.EndRecording.ToUniversalTime(),
                AlternativeTitle,
                // This dialog has no team pickers, so the recording names no teams.
                HomeTeamId: null,
                HomeTeamColor: null,
                GuestTeamId: null,
                GuestTeamColor: null);
        }

        return null;
    }
}
