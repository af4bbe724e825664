/*
 * Drives a modal dialog for picking which games of the current team to compare. The games are held
 * as selectable facets in a GamesComparisonFilter model that a facets service fills. On navigation
 * the dialog either snapshots an already loaded model, so that cancel or close can put it back, or
 * loads the games again. Each facet is then marked by whether the tag reports' games filter
 * already holds it. A selection mode (All, Opposite, Custom) and three tri-state category switches
 * stay in step with facet selection in both directions, and guard flags stop each update from
 * echoing back. A change of team filter clears the model and the snapshot.
 */
using Pelberia;
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;
using System;
using System.Linq;
using System.Net;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TelvaRia.Core.ViewModels.Filters.Games;

public class GamesComparisonFilterViewModel : ModalViewModelBase<GamesComparisonFilter>, INavigationTargetAsync
{
	private const string GamesLoadGenericErrorMsg = "An error occurred, could not load games.";
	private const string GamesLoadTimeoutErrorMsg = "An error occurred, could not load games. Connection has timed out.";
	private readonly ITagReportsStateProvider _tagReportsStateProvider;
	private readonly IMessageBoxService _messageBoxService;
	private readonly IFilterFacetsService _facetsService;
	/// <summary>
	/// Snapshot of the facet selection taken when the dialog reopens on loaded facets; cancel or
	/// close restores it, and a team change drops it.
	/// </summary>
	private IFilterFacetGroupState<HeatMapShot>? _stateToRestore;
	private ComparisonSelection _currentSelection;
	private bool _showGamesSelection;
	private int _gamesSelectedInFilterCount;
	private string? _gamesSelectionSummary;
	private string? _comparisonSelectionSummary;
	private bool _isConferenceSwitchAvailable;
	private bool? _awaySelected;
	private bool? _loosesSelected;
	private bool? _nonConferenceSelected;
	/// <summary>
	/// Source of the load in progress, so closing the dialog can cancel it; null when no load is
	/// running.
	/// </summary>
	private CancellationTokenSource? _cancelSource;
	/// <summary>
	/// True while SyncGroupsToFacetsSelection sets IsSelected on facets, so those changes do not
	/// switch the mode to Custom.
	/// </summary>
	private bool _groupsToFacetsSync;
	/// <summary>
	/// One guard shared by both directions of the category sync, so a switch change and a model
	/// selection change do not feed each other endlessly.
	/// </summary>
	private bool _facetsWithSubGroupsSyncInProgress;

	public GamesComparisonFilterViewModel(
		ITagReportsStateProvider tagReportsStateProvider,
		IAppliedFilterStateProvider appliedFilterStateProvider,
		IDataFiltersFactory dataFiltersFactory,
		IFilterFacetsServiceFactory filterFacetsServiceFactory,
		IMessageBoxService messageBoxService) :
			base("Games comparison")
	{
		_tagReportsStateProvider = tagReportsStateProvider;
		_messageBoxService = messageBoxService;
		Model = dataFiltersFactory.GetDataFilter<GamesComparisonFilter>();
		_facetsService = filterFacetsServiceFactory.GetFilterFacetsService("GamesFilter");

		CurrentSelection = ComparisonSelection.All;
		YesCommand = ReactiveCommand.CreateFromTask(OnYes, CanExecuteYes());

		// Only a real change of team selection triggers a reset; repeated equal selections are
		// ignored, and so is the null the bus first replays for no team filter yet.
		appliedFilterStateProvider.ApplyTeamFilter
			.AsObservable(this)
			.Where(args => args != null)
			.Select(args => args.Filter.ToTeamSelection())
			.CombineWithPrevious()
			.Where(v => v.Item2.IsEqualTo(v.Item1) == false)
			.SafeSubscribe(v => OnTeamFilterSelectionChanged(v.Item2))
			.DisposeWith(this);

		// A facet the user ticks or unticks turns the mode into Custom; changes made by the group
		// sync itself are filtered out by the flag.
		Model.AllFacets.ItemChanged
			.Where(e => e.PropertyName == nameof(Pelberia.Common.ISelectableModel.IsSelected))
			.Where(_ => _groupsToFacetsSync == false)
			.SafeSubscribe(_ => CurrentSelection = ComparisonSelection.Custom)
			.DisposeWith(this);

		// WhenAnyValue also emits the current value on subscribe, so the facets are synced once
		// here in the constructor as well.
		this.WhenAnyValue(vm => vm.CurrentSelection)
			.SafeSubscribe(_ => SyncGroupsToFacetsSelection())
			.DisposeWith(this);

		// sub-groups are synced only when away, losses or non-conference are changed through vm props, won't handle change in model directly
		this.WhenAnyValue(vm => vm.AwaySelected, vm => vm.LoosesSelected, vm => vm.NonConferenceSelected)
			.Where(v => _facetsWithSubGroupsSyncInProgress == false)
			.SafeSubscribe(v => SyncSubGroupsToFacetsSelection(AwaySelected, LoosesSelected, NonConferenceSelected))
			.DisposeWith(this);
		
		// Model selection changes update the Away, Losses and NonConference switches, unless the
		// switches themselves caused the change.
		Model.Selected.Changed
			.Where(_ => _facetsWithSubGroupsSyncInProgress == false)
			.SafeSubscribe(_ => SyncFacetsSelectionToSubGroups())
			.DisposeWith(this);

		Model.Selected.Changed
			.SafeSubscribe(_ => ComparisonSelectionSummary = Model.GetGamesSummary())
			.DisposeWith(this);

		ShowGamesCommand = ReactiveCommand.Create(() => ShowGamesSelection = true);
	}

	public GamesComparisonFilter Model { get; }

	public ComparisonSelection CurrentSelection
	{
		get => _currentSelection;
		set => this.RaiseAndSetIfChanged(ref _currentSelection, value);
	}
	
	public bool ShowGamesSelection
	{
		get => _showGamesSelection;
		set => this.RaiseAndSetIfChanged(ref _showGamesSelection, value);
	}

	public int GamesSelectedInFilterCount
	{
		get => _gamesSelectedInFilterCount;
		private set => this.RaiseAndSetIfChanged(ref _gamesSelectedInFilterCount, value);
	}

	public string? GamesSelectionSummary
	{
		get => _gamesSelectionSummary;
		private set => this.RaiseAndSetIfChanged(ref _gamesSelectionSummary, value);
	}
	
	public string? ComparisonSelectionSummary
	{
		get => _comparisonSelectionSummary;
		private set => this.RaiseAndSetIfChanged(ref _comparisonSelectionSummary, value);
	}

	public bool IsConferenceSwitchAvailable
	{
		get => _isConferenceSwitchAvailable;
		private set => this.RaiseAndSetIfChanged(ref _isConferenceSwitchAvailable, value);
	}
	
	public bool? AwaySelected
	{
		get => _awaySelected;
		set => this.RaiseAndSetIfChanged(ref _awaySelected, value);
	}
	
	public bool? LoosesSelected
	{
		get => _loosesSelected;
		set => this.RaiseAndSetIfChanged(ref _loosesSelected, value);
	}
	
	public bool? NonConferenceSelected
	{
		get => _nonConferenceSelected;
		set => this.RaiseAndSetIfChanged(ref _nonConferenceSelected, value);
	}

	public ICommand ShowGamesCommand { get; }
	public ICommand DeselectAllCommand { get; }
	
	public async Task OnNavigatedTo()
	{
		if (Model.HasAnyFacets)
		{
			// Cancel or close later restores this state, undoing edits made while the dialog was
			// open.
			_stateToRestore = Model.GetState();
			// since we navigate back without reloading the facets, we need to reset the target selection
			CurrentSelection = ComparisonSelection.Custom;
		}
		else
		{
			await LoadGames();
		}

		// Facets are compared with the games filter currently applied to the tag reports to decide
		// which ones are already in it.
		var gamesFilter = _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault().GetChildFilter<GamesFilter>();

		MarkSelectedInFilter(gamesFilter);
		UpdateGamesSelectionInfo();
	}
	
	protected override IObservable<bool> CanExecuteYes()
	{
		if (Model is null)
		{
			return Observable.Return(false);
		}

		// Yes is enabled only while at least one facet is selected, re-checked on each change of
		// the Selected collection.
		return Model.Selected.Changed.Select(_ => Model.Selected.Any());
	}

	protected override Task OnYes()
	{
		SetModalResult(Model);
		return Task.CompletedTask;
	}

	protected override void OnCancel()
	{
		HandleModalClosing();
		base.OnCancel();
	}

	protected override void OnClose()
	{
		HandleModalClosing();
		base.OnClose();
	}

	private void HandleModalClosing()
	{
		// A running load is cancelled before the selection is restored, so it cannot repopulate
		// the model afterwards.
		_cancelSource?.Cancel();
		RestoreSelection();
	}

	private async Task LoadGames()
	{
		CurrentSelection = ComparisonSelection.All;
		GamesSelectedInFilterCount = 0; // reset

		var cancelSource = new CancellationTokenSource();
		try
		{
			_cancelSource = cancelSource;
			// The message box service runs the fetch with the error texts above. A
			// TaskCanceledException, or a WebException once the source has been cancelled, ends
			// the load quietly and skips the final sync.
			await _messageBoxService.ExecuteAndHandleApiErrors(() => FetchGames(cancelSource.Token), GamesLoadGenericErrorMsg, GamesLoadTimeoutErrorMsg, GamesLoadGenericErrorMsg);
		}
		catch (TaskCanceledException)
		{
			return;
		}
		catch (WebException) when (cancelSource.IsCancellationRequested)
		{
			return;
		}
		finally
		{
			// The source is disposed, and cleared if a later load has not replaced it, so that a
			// later close does not cancel a disposed source.
			cancelSource.Dispose();
			if (_cancelSource == cancelSource)
				_cancelSource = null;
		}
		
		// CurrentSelection was already All before the facets arrived, so setting it again would
		// raise no change; this call applies All to the newly loaded facets.
		SyncGroupsToFacetsSelection();
	}

	private async Task FetchGames(CancellationToken cancellationToken)
	{
		// The busy cover is disposed when the fetch finishes, whether it succeeds or fails.
		using var busyCoverScope = MakeBusy("Loading games...");

		Model.Clear();
		// TeamContext is taken as non-null here, although a team change with an empty team id sets
		// it to null.
		await _facetsService.PopulateFilter(Model, Model.TeamContext!, cancellationToken);
	}

	private void MarkSelectedInFilter(GamesFilter gamesFilter)
	{
		// Process everything
		if (gamesFilter.IsEmpty)
		{
			// An empty games filter stands for all games, so every facet counts as already in the
			// filter.
			Model.AllFacets.OfType<GamesComparisonFilterFacet>().DoNow(f => f.IsSelectedInFilter = true);
			return;
		}

		var selectedGamesIds = gamesFilter.Selected.Select(i => i.GameId).ToHashSet();
		// For example, if the filter holds games 5 and 9, only the facets with those GameIds are
		// marked.
		Model.AllFacets.OfType<GamesComparisonFilterFacet>().DoNow(f => f.IsSelectedInFilter = selectedGamesIds.Contains(f.Model.GameId));
	}

	private void OnTeamFilterSelectionChanged(ITeamSelection teamSelection)
	{
		// An empty team id leaves the model with no team context, which also makes
		// UpdateConferenceSwitchAvailability fall back to league 0.
		Model.TeamContext = teamSelection.TeamId.IsEmpty ? null : teamSelection;

		// Always make sure to invalidate the state on team change
		_stateToRestore = null;
		// Clearing both the state and the model makes the next navigation start again from the
		// team's current games.
		Model.Clear();

		ShowGamesSelection = false; // always hide on team change
		UpdateConferenceSwitchAvailability();
		UpdateGamesSelectionInfo();
	}

	private void SyncGroupsToFacetsSelection()
	{
		// The disposable clears the flag when the method exits, even if a facet setter throws.
		using var _ = Disposable.Create(() => _groupsToFacetsSync = false);
		_groupsToFacetsSync = true;

		var facets = Model.AllFacets.OfType<GamesComparisonFilterFacet>().ToArray();

		switch (CurrentSelection)
		{
			case ComparisonSelection.All:
				facets.DoNow(f => f.IsSelected = true);
				break;

			case ComparisonSelection.Opposite:
				// If no facet is in the filter, the opposite selection deselects everything
				// instead of selecting all games.
				if (facets.All(f => f.IsSelectedInFilter == false))
				{
					facets.DoNow(f => f.IsSelected = false);
					break;
				}

				// For example, with A in the filter and B and C not in it, A is deselected and B
				// and C are selected.
				facets.DoNow(f => f.IsSelected = !f.IsSelectedInFilter);
				break;

			default:
				// no changes when custom selection, its all handled in the facets group
				break;
		}
	}

	private void SyncSubGroupsToFacetsSelection(bool? awaySelected, bool? loosesSelected, bool? nonConferenceSelected)
	{
		// The flag makes the Model.Selected.Changed handler ignore the selection changes that
		// SelectFacetsByCategory causes.
		using var _ = Disposable.Create(() => _facetsWithSubGroupsSyncInProgress = false);
		_facetsWithSubGroupsSyncInProgress = true;

		Model.SelectFacetsByCategory(awaySelected, loosesSelected, nonConferenceSelected);
	}

	private void SyncFacetsSelectionToSubGroups()
	{
		using var _ = Disposable.Create(() => _facetsWithSubGroupsSyncInProgress = false);
		_facetsWithSubGroupsSyncInProgress = true;

		// Reads the flags of the game types present among the selected facets and turns each pair
		// into a tri-state switch.
		var selectedGameTypes = Model.GetSelectedGameTypes();

		var homeSelected = selectedGameTypes.HasFlag(GameType.Home);
		var awaySelected = selectedGameTypes.HasFlag(GameType.Away);
		var winsSelected = selectedGameTypes.HasFlag(GameType.Win);
		var lossesSelected = selectedGameTypes.HasFlag(GameType.Loss);
		var conferenceSelected = selectedGameTypes.HasFlag(GameType.Conference);
		var nonConferenceSelected = selectedGameTypes.HasFlag(GameType.NonConference);

		// Home is checked first: if any home game is selected the switch is false; if only away
		// games are, it is true; if neither is, it is null.
		AwaySelected = homeSelected ? false : awaySelected ? true : null;
		LoosesSelected = winsSelected ? false : lossesSelected ? true : null;
		// When the switch is unavailable, NonConferenceSelected keeps its previous value.
		if (IsConferenceSwitchAvailable)
		{
			NonConferenceSelected = conferenceSelected ? false : nonConferenceSelected ? true : null;
		}
	}

	private void RestoreSelection()
	{
		if (_stateToRestore is not null)
		{
			_stateToRestore.RestoreState(Model);
		}
		else
		{
			// With no snapshot to restore, for instance after a fresh load or a team change, the
			// model returns to its default selection.
			Model.Reset();
		}
	}

	/// <summary>
	/// Tournament games could appear even if team has no conference - non conference configuration
	/// So, we need to allow switch here
	/// </summary>
	private void UpdateConferenceSwitchAvailability()
	{
		// With no team context the league id used for the check becomes 0.
		IsConferenceSwitchAvailable = (Model.TeamContext?.LeagueId.Iid ?? 0).HasConferenceNonConferenceGames();
	}

	private void UpdateGamesSelectionInfo()
	{
		var gamesFilter = _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault().GetChildFilter<GamesFilter>();

		// The summary is null when the applied games filter is empty, that is, when every game is
		// in scope.
		GamesSelectionSummary = gamesFilter.IsEmpty ? null : gamesFilter.GetGamesSummary();
		// This count uses the IsSelectedInFilter marks, so it is only meaningful after
		// MarkSelectedInFilter has run; after a team change the model has just been cleared.
		GamesSelectedInFilterCount = Model.AllFacets.OfType<GamesComparisonFilterFacet>().Count(f => f.IsSelectedInFilter);
	}
}
