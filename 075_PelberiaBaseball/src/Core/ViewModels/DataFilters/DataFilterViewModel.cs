/*
 * Drives a data-filter panel for one DataFilter model: it builds a menu of filter items, opens the
 * filter view model that matches the chosen item, and keeps an event-type multi-select in step
 * with the model's event-types filter. The constructor builds the menu tree from the type map and
 * the parent/child table, Initialize subscribes to the state provider's menu, cancel, apply and
 * load messages, and OnModelChanged wires the per-model subscriptions and opens the first screen.
 * Subclasses decide which data sources are offered and which menu items exist. Resets, applies and
 * source changes report back through CompleteFilter and queue telemetry only in multi-entity
 * modes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Caching;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Common;
using Pelberia.Common.Collections;
using Pelberia.Filtering;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public abstract partial class DataFilterViewModel : AsyncViewModelBase<DataFilter>
{
	/// <summary>
	/// Message hub shared with the filter screens: SelectedMenu, CancelFilter, ChangePlayer,
	/// ApplyFilter, EndLoadData, ResetFilter and CompleteFilter all go through it, and several
	/// handlers here both listen to and send on the same channel.
	/// </summary>
	private readonly IDataFilterStateProvider _stateProvider;
	/// <summary>
	/// Holds at most the open filter view model: ShowMenu navigates with NavigateAndReset, which
	/// replaces the stack, and clears the stack when the panel closes.
	/// </summary>
	private readonly RoutingState _router = new();
	/// <summary>
	/// Filter view models are requested from this cache by type, both for navigation and for
	/// telemetry lookups; it is disposed together with this view model.
	/// </summary>
	private readonly ViewModelCache _viewModelsCache;
	private readonly IMultiEntityStateProvider _multiEntityStateProvider;
	private readonly IConfigurationProvider _configurationProvider;
	private readonly ILocalizationService _localizationService;
	/// <summary>
	/// Gate for RefreshEventTypes. OnModelChanged clears it while a new model is being wired in and
	/// sets it again at the end, so a RefreshEventTypes reached during that wiring leaves the new
	/// model's stored event-type selection untouched.
	/// </summary>
	private bool _setEventTypes = true;
	/// <summary>
	/// Menu item to screen type. The five player menus share one entry type, but ShowMenu picks
	/// their real type from the main player filter. Only keys that survive FilteredViewModelsByMenu
	/// get a menu item.
	/// </summary>
	private readonly Dictionary<DataFilterMenuItem, Type> _availableViewModelsByMenu = new()
	{
		[DataFilterMenuItem.Pitchers] = typeof(PlayerFilterViewModel),
		[DataFilterMenuItem.Batters] = typeof(PlayerFilterViewModel),
		[DataFilterMenuItem.LeftRight] = typeof(LeftRightFilterViewModel),
		[DataFilterMenuItem.Fielders] = typeof(PlayerFilterViewModel),
		[DataFilterMenuItem.BaseRunners] = typeof(PlayerFilterViewModel),
		[DataFilterMenuItem.Catchers] = typeof(PlayerFilterViewModel),

		[DataFilterMenuItem.Games] = typeof(GamesDataFilterViewModel),
		[DataFilterMenuItem.Innings] = typeof(InningsDataFilterViewModel),
		[DataFilterMenuItem.Score] = typeof(ScoreDataFilterViewModel),
		[DataFilterMenuItem.RunnersOnBase] = typeof(BaserunnersDataFilterViewModel),
		[DataFilterMenuItem.Outs] = typeof(OutsDataFilterViewModel),
		[DataFilterMenuItem.Count] = typeof(CountDataFilterViewModel),
		[DataFilterMenuItem.PitchTypeVelocity] = typeof(PitchTypeVelocityDataFilterViewModel),
		[DataFilterMenuItem.PitchResult] = typeof(PitchResultFilterViewModel),
		[DataFilterMenuItem.BIPType] = typeof(BipTypeFilterViewModel),
		[DataFilterMenuItem.BipResult] = typeof(BipResultDataFilterViewModel),
		[DataFilterMenuItem.BipZone] = typeof(BipZoneFilterViewModel),
		[DataFilterMenuItem.NonBipResult] = typeof(NonBipResultDataFilterViewModel),
		[DataFilterMenuItem.Bunts] = typeof(BuntsFilterViewModel),
		[DataFilterMenuItem.PitchSequence] = typeof(PitchSequenceDataFilterViewModel),
		[DataFilterMenuItem.PitchCount] = typeof(PitchCountDataFilterViewModel),
		[DataFilterMenuItem.BattingOrder] = typeof(BattingOrderViewModel),
		[DataFilterMenuItem.ByPosition] = typeof(BattingPositionViewModel),
		[DataFilterMenuItem.InZone] = typeof(InZoneFilterViewModel),
		[DataFilterMenuItem.BaserunnerMovement] = typeof(BaserunnerMovementFilterViewModel),
		[DataFilterMenuItem.FielderPosition] = typeof(FielderPositionDataFilterViewModel),
		[DataFilterMenuItem.FielderTouchOrder] = typeof(FielderTouchOrderDataFilterViewModel),
		[DataFilterMenuItem.PreviousFielder] = typeof(PreviousFielderDataFilterViewModel),
		[DataFilterMenuItem.NextFielder] = typeof(NextFielderDataFilterViewModel),
		[DataFilterMenuItem.StartBaserunnerLocation] = typeof(StartBaserunnerLocationDataFilterViewModel),
		[DataFilterMenuItem.EndBaserunnerLocation] = typeof(EndBaserunnerLocationDataFilterViewModel),
		[DataFilterMenuItem.BipHardness] = typeof(BipHardnessDataFilterViewModel),
		[DataFilterMenuItem.FielderThrowToBase] = typeof(FielderThrowToBaseDataFilterViewModel),
		[DataFilterMenuItem.FielderThrowAccuracy] = typeof(FielderThrowAccuracyDataFilterViewModel),
		[DataFilterMenuItem.GameType] = typeof(GameTypeDataFilterViewModel),
		[DataFilterMenuItem.FielderThrowType] = typeof(FielderThrowTypeDataFilterViewModel),
		[DataFilterMenuItem.FielderFieldingType] = typeof(FielderFieldingTypeDataFilterViewModel),
		[DataFilterMenuItem.FielderFieldingDirection] = typeof(FielderFieldingDirectionDataFilterViewModel),
		[DataFilterMenuItem.FielderFieldingExtraEffort] = typeof(FielderFieldingExtraEffortDataFilterViewModel),
		[DataFilterMenuItem.Conference] = typeof(ConferenceDataFilterViewModel),
		[DataFilterMenuItem.Division] = typeof(DivisionDataFilterViewModel),

		[DataFilterMenuItem.Labels] = typeof(LabelsDataFilterViewModel),
		[DataFilterMenuItem.PitcherPitchDelivery] = typeof(PitcherPitchDeliveryDataFilterViewModel),
		[DataFilterMenuItem.PitcherMoundPosition] = typeof(PitcherMoundPositionDataFilterViewModel),
		[DataFilterMenuItem.PitcherLegKick] = typeof(PitcherLegKickDataFilterViewModel),
		[DataFilterMenuItem.PitcherArmReleaseAngle] = typeof(PitcherArmReleaseAngleDataFilterViewModel),

		[DataFilterMenuItem.BatterHands] = typeof(BatterHandsDataFilterViewModel),
		[DataFilterMenuItem.BatterStride] = typeof(BatterStrideDataFilterViewModel),
		[DataFilterMenuItem.BatterLegKick] = typeof(BatterLegKickDataFilterViewModel),
		[DataFilterMenuItem.BatterSwingType] = typeof(BatterSwingTypeDataFilterViewModel),

		[DataFilterMenuItem.CatcherBlocks] = typeof(CatcherBlocksDataFilterViewModel),
		[DataFilterMenuItem.CatcherThrows] = typeof(CatcherThrowsDataFilterViewModel),

		[DataFilterMenuItem.GameStartDate] = typeof(GameStartDateDataFilterViewModel),
		[DataFilterMenuItem.GameEndDate] = typeof(GameEndDateDataFilterViewModel),
		[DataFilterMenuItem.PreviousGames] = typeof(PreviousGamesDataFilterViewModel),
		[DataFilterMenuItem.PreviousAtBats] = typeof(PreviousAtBatsDataFilterViewModel),
		[DataFilterMenuItem.GameDayOfTheWeek] = typeof(GameDayOfTheWeekDataFilterViewModel),

		[DataFilterMenuItem.CameraAngle] = typeof(CameraAngleFilterViewModel),
		
		[DataFilterMenuItem.PracticeType] = typeof(PracticeTypeDataFilterViewModel),
		[DataFilterMenuItem.BatterSwingResult] = typeof(BatterSwingResultDataFilterViewModel),

		[DataFilterMenuItem.PitchExecution] = typeof(PitchExecutionDataFilterViewModel),
		[DataFilterMenuItem.IntendedPitchZone] = typeof(IntendedPitchZoneDataFilterViewModel),

		[DataFilterMenuItem.CatcherPopTime] = typeof(CatcherPopTimeDataFilterViewModel),

		[DataFilterMenuItem.BatterExitVelocity] = typeof(BatterExitVelocityDataFilterViewModel),

		[DataFilterMenuItem.PitchTypeSpinRate] = typeof(PitchTypeSpinRateDataFilterViewModel),
		[DataFilterMenuItem.PitchTypeExtensionFeet] = typeof(PitchTypeExtensionFeetDataFilterViewModel),
		[DataFilterMenuItem.PitchTypeTilt] = typeof(PitchTypeTiltDataFilterViewModel),
		[DataFilterMenuItem.PitchTypeEffectiveVelocity] = typeof(PitchTypeEffectiveVelocityDataFilterViewModel),
		[DataFilterMenuItem.BatterLaunchAngle] = typeof(BatterLaunchAngleDataFilterViewModel),
		[DataFilterMenuItem.PitchTypeHorizontalBreak] = typeof(PitchTypeHorizontalBreakDataFilterViewModel),
		[DataFilterMenuItem.PitchTypeVerticalBreak] = typeof(PitchTypeVerticalBreakDataFilterViewModel),
		[DataFilterMenuItem.PitchTypeInducedVerticalBreak] = typeof(PitchTypeInducedVerticalBreakDataFilterViewModel),
		[DataFilterMenuItem.PitchTypeVerticalReleaseAngle] = typeof(PitchTypeVerticalReleaseAngleDataFilterViewModel),
		[DataFilterMenuItem.PitchTypeHorizontalReleaseAngle] = typeof(PitchTypeHorizontalReleaseAngleDataFilterViewModel),
		[DataFilterMenuItem.PitchTypeSpinAxis] = typeof(PitchTypeSpinAxisDataFilterViewModel),
		[DataFilterMenuItem.PitchTypeVerticalApproachAngle] = typeof(PitchTypeVerticalApproachAngleDataFilterViewModel),
		[DataFilterMenuItem.PitchTypeHorizontalApproachAngle] = typeof(PitchTypeHorizontalApproachAngleDataFilterViewModel),
		[DataFilterMenuItem.PitchTypeReleaseHeight] = typeof(PitchTypeReleaseHeightDataFilterViewModel),
		[DataFilterMenuItem.PitchTypeReleaseSide] = typeof(PitchTypeReleaseSideDataFilterViewModel),
		[DataFilterMenuItem.PitchTypeHomePlateSpeed] = typeof(PitchTypeHomePlateSpeedDataFilterViewModel),
		[DataFilterMenuItem.PitchTypeTimeToHomePlate] = typeof(PitchTypeTimeToHomePlateDataFilterViewModel),

		[DataFilterMenuItem.BatterDirection] = typeof(BatterDirectionDataFilterViewModel),
		[DataFilterMenuItem.BatterHitSpinRate] = typeof(BatterHitSpinRateDataFilterViewModel),
		[DataFilterMenuItem.BatterBearing] = typeof(BatterBearingDataFilterViewModel),
		[DataFilterMenuItem.BatterEstimatedHitDistance] = typeof(BatterEstimatedHitDistanceDataFilterViewModel),
		[DataFilterMenuItem.BatterLastTrackedDistance] = typeof(BatterLastTrackedDistanceDataFilterViewModel),
		[DataFilterMenuItem.BatterHangTime] = typeof(BatterHangTimeDataFilterViewModel),

		[DataFilterMenuItem.PickoffAttempts] = typeof(PickoffAttemptsFilterViewModel),
	};

	/// <summary>
	/// Parent menu item to the items shown nested under it. The constructor nests the child menu
	/// items under their parent and drops them from the top level. The table is mutable because
	/// softball mode and RemoveFilter prune it.
	/// </summary>
	private readonly Dictionary<DataFilterMenuItem, DataFilterMenuItem[]> _childFilters = new()
	{
		[DataFilterMenuItem.Pitchers] =
		[
			DataFilterMenuItem.PitcherPitchDelivery,
			DataFilterMenuItem.PitcherMoundPosition,
			DataFilterMenuItem.PitcherLegKick,
			DataFilterMenuItem.PitcherArmReleaseAngle
		],
		[DataFilterMenuItem.Batters] =
		[
			DataFilterMenuItem.BatterHands,
			DataFilterMenuItem.BatterStride,
			DataFilterMenuItem.BatterLegKick,
			DataFilterMenuItem.BatterSwingType,
			DataFilterMenuItem.BatterExitVelocity,
			DataFilterMenuItem.BatterLaunchAngle,
			DataFilterMenuItem.BatterDirection,
			DataFilterMenuItem.BatterHitSpinRate,
			DataFilterMenuItem.BatterBearing,
			DataFilterMenuItem.BatterEstimatedHitDistance,
			DataFilterMenuItem.BatterLastTrackedDistance,
			DataFilterMenuItem.BatterHangTime,
			DataFilterMenuItem.BatterSwingResult
		],
		[DataFilterMenuItem.Catchers] =
		[
			DataFilterMenuItem.CatcherBlocks,
			DataFilterMenuItem.CatcherThrows,
			DataFilterMenuItem.CatcherPopTime
		],
		[DataFilterMenuItem.Fielders] =
		[
			DataFilterMenuItem.FielderPosition,
			DataFilterMenuItem.FielderTouchOrder,
			DataFilterMenuItem.PreviousFielder,
			DataFilterMenuItem.NextFielder,
			DataFilterMenuItem.FielderFieldingType,
			DataFilterMenuItem.FielderFieldingDirection,
			DataFilterMenuItem.FielderFieldingExtraEffort,
			DataFilterMenuItem.FielderThrowType,
			DataFilterMenuItem.FielderThrowToBase,
			DataFilterMenuItem.FielderThrowAccuracy,
		],
		[DataFilterMenuItem.BaseRunners] =
		[
			DataFilterMenuItem.StartBaserunnerLocation,
			DataFilterMenuItem.EndBaserunnerLocation
		],
		[DataFilterMenuItem.Games] =
		[
			DataFilterMenuItem.GameStartDate,
			DataFilterMenuItem.GameEndDate,
			DataFilterMenuItem.PreviousGames,
			DataFilterMenuItem.PreviousAtBats,
			DataFilterMenuItem.GameDayOfTheWeek,
			DataFilterMenuItem.GameType,
			DataFilterMenuItem.Conference,
			DataFilterMenuItem.Division,
			DataFilterMenuItem.Labels
		],
		[DataFilterMenuItem.PitchTypeVelocity] =
		[
			DataFilterMenuItem.PitchTypeSpinRate,
			DataFilterMenuItem.PitchTypeExtensionFeet,
			DataFilterMenuItem.PitchTypeTilt,
			DataFilterMenuItem.PitchTypeEffectiveVelocity,
			DataFilterMenuItem.PitchTypeHorizontalBreak,
			DataFilterMenuItem.PitchTypeVerticalBreak,
			DataFilterMenuItem.PitchTypeInducedVerticalBreak,
			DataFilterMenuItem.PitchTypeVerticalReleaseAngle,
			DataFilterMenuItem.PitchTypeHorizontalReleaseAngle,
			DataFilterMenuItem.PitchTypeSpinAxis,
			DataFilterMenuItem.PitchTypeVerticalApproachAngle,
			DataFilterMenuItem.PitchTypeHorizontalApproachAngle,
			DataFilterMenuItem.PitchTypeReleaseHeight,
			DataFilterMenuItem.PitchTypeReleaseSide,
			DataFilterMenuItem.PitchTypeHomePlateSpeed,
			DataFilterMenuItem.PitchTypeTimeToHomePlate
		],
		[DataFilterMenuItem.InZone] =
		[
			DataFilterMenuItem.PitchExecution, // TrackMan
			DataFilterMenuItem.IntendedPitchZone // TrackMan
		]
	};

	private DataFilterViewModelBase _currentFilterViewModel;
	/// <summary>
	/// Snapshot of SelectedEventTypes taken when the event-type drop-down opens; on close it is
	/// compared with the current selection to decide whether anything needs applying.
	/// </summary>
	private AtBatEventType[] _previousSelectedEventTypes;

	/// <summary>
	/// Receives the sport flag and the full type map and returns the map actually used for building
	/// menu items, navigating to non-player screens and walking filters for telemetry.
	/// </summary>
	protected abstract Dictionary<DataFilterMenuItem, Type> FilteredViewModelsByMenu(bool isBaseball, Dictionary<DataFilterMenuItem, Type> viewModelsByMenu);

	/// <summary>
	/// Data sources offered in Sources, each shown with its localized name.
	/// </summary>
	protected abstract IEnumerable<DataSourceType> GetDataSources();

	/// <summary>
	/// Evaluated on every read, so each use calls FilteredViewModelsByMenu again with the current
	/// sport flag.
	/// </summary>
	private Dictionary<DataFilterMenuItem, Type> ViewModelsByMenu
		=> FilteredViewModelsByMenu(_configurationProvider.IsBaseball, _availableViewModelsByMenu);

	/// <summary>
	/// Set while this class writes the event-type selection itself, so EnsureEventTypesSelection,
	/// which also runs from the model's Selected.Changed notification, returns early instead of
	/// rebuilding SelectedEventTypes in the middle of that write.
	/// </summary>
	private bool _suppressEventTypesChanged;
	/// <summary>
	/// In non-baseball mode, the constructor removes these items from every parent group;
	/// subclasses can also read the list in FilteredViewModelsByMenu.
	/// </summary>
	protected static readonly DataFilterMenuItem[] HiddenSoftballFilters =
	[
		DataFilterMenuItem.PitcherPitchDelivery,
		DataFilterMenuItem.PitcherMoundPosition,
		DataFilterMenuItem.PitcherLegKick,
		DataFilterMenuItem.PitcherArmReleaseAngle,
		DataFilterMenuItem.BatterHands,
		DataFilterMenuItem.BatterStride,
		DataFilterMenuItem.BatterLegKick,
		DataFilterMenuItem.CatcherPopTime
	];

	/// <summary>
	/// Membership is passed as the last constructor argument of each menu item view model, marking
	/// which items carry that flag.
	/// </summary>
	private static readonly HashSet<DataFilterMenuItem> TrackManFilters = new()
	{
		DataFilterMenuItem.BatterExitVelocity,
		DataFilterMenuItem.CatcherPopTime,
		DataFilterMenuItem.PitchTypeSpinRate,
		DataFilterMenuItem.PitchTypeExtensionFeet,
		DataFilterMenuItem.PitchTypeTilt,
		DataFilterMenuItem.PitchTypeEffectiveVelocity,
		DataFilterMenuItem.BatterLaunchAngle,
		DataFilterMenuItem.PitchTypeHorizontalBreak,
		DataFilterMenuItem.PitchTypeVerticalBreak,
		DataFilterMenuItem.PitchTypeInducedVerticalBreak,
		DataFilterMenuItem.PitchTypeVerticalReleaseAngle,
		DataFilterMenuItem.PitchTypeHorizontalReleaseAngle,
		DataFilterMenuItem.PitchTypeSpinAxis,
		DataFilterMenuItem.PitchTypeVerticalApproachAngle,
		DataFilterMenuItem.PitchTypeHorizontalApproachAngle,
		DataFilterMenuItem.PitchTypeReleaseHeight,
		DataFilterMenuItem.PitchTypeReleaseSide,
		DataFilterMenuItem.PitchTypeHomePlateSpeed,
		DataFilterMenuItem.PitchTypeTimeToHomePlate,
		DataFilterMenuItem.BatterDirection,
		DataFilterMenuItem.BatterHitSpinRate,
		DataFilterMenuItem.BatterBearing,
		DataFilterMenuItem.BatterEstimatedHitDistance,
		DataFilterMenuItem.BatterLastTrackedDistance,
		DataFilterMenuItem.BatterHangTime
	};

	/// <summary>
	/// Guards most dependencies, stores them, then builds the reset commands, the data-source list
	/// and the menu tree, and wires the event-type selection. Subscriptions that need the model are
	/// left to Initialize and OnModelChanged.
	/// </summary>
	protected DataFilterViewModel(
		IDataFilterStateProvider stateProvider,
		ILocalizationService localizationService,
		ILocalizationStateProvider localizationStateProvider,
		IDataPanelStateProvider dataPanelState,
		INavigationStateProvider navigationStateProvider,
		IMultiEntityStateProvider multiEntityStateProvider,
		IConfigurationProvider configurationProvider,
		IViewModelFactory viewModelFactory,
		IApplicationStateProvider appState,
		IDispatcher dispatcher)
	{
		ArgumentNullException.ThrowIfNull(appState, nameof(appState));
		ArgumentNullException.ThrowIfNull(localizationService, nameof(localizationService));
		ArgumentNullException.ThrowIfNull(localizationStateProvider, nameof(localizationStateProvider));
		ArgumentNullException.ThrowIfNull(viewModelFactory, nameof(viewModelFactory));
		ArgumentNullException.ThrowIfNull(dataPanelState, nameof(dataPanelState));
		ArgumentNullException.ThrowIfNull(stateProvider, nameof(stateProvider));
		ArgumentNullException.ThrowIfNull(multiEntityStateProvider, nameof(multiEntityStateProvider));
		ArgumentNullException.ThrowIfNull(configurationProvider, nameof(configurationProvider));

		_viewModelsCache = new ViewModelCache(viewModelFactory);
		_stateProvider = stateProvider;
		_multiEntityStateProvider = multiEntityStateProvider;
		_configurationProvider = configurationProvider;
		_localizationService = localizationService;

		// StartWith gives CurrentUser its value immediately, DistinctUntilChanged skips repeats of
		// the same user, and the assignment happens on the UI thread.
		appState.Changed
			.Select(x => x.New.User)
			.StartWith(appState.Current.User)
			.DistinctUntilChanged()
			.ObserveOnUI()
			.Subscribe(user => CurrentUser = user)
			.DisposeWith(this);

		// Must run before the menu items are built, because the parent/child loop below reads the
		// pruned _childFilters table.
		RemoveHiddenSoftballSubFilters();

		var CanExecute = this.WhenAnyValue(vm => vm.Model.IsEmpty);
		ResetFiltersCommand = ReactiveCommandFactory.Create(CanExecute.Select(value => !value), ResetFilters); // true every time if data not empty
		// Event filters are all of the model's filters except main player, player seasons and
		// event types. The list is replaced whenever Model changes; change tracking lets an item's
		// IsEmpty change raise ItemChanged.
		var eventFilters = new ReactiveList<IDataFilter> { ChangeTrackingEnabled = true };
		this.WhenAnyValue(vm => vm.Model)
			.Where(m => m != null)
			.Subscribe(m => eventFilters.Replace(GetEventFilters(m)))
			.DisposeWith(this);
		// Recomputed on each list replacement or IsEmpty change. It enables clearing only when the
		// model is not empty and at least one event filter holds a value.
		var allEmptyObservable = eventFilters.Changed.OfType<object>()
									.Merge(eventFilters.ItemChanged.Where(v => v.PropertyName is "IsEmpty")
												.OfType<object>())
									.Select(a => Model?.IsEmpty == false && eventFilters.Any(v => !v.IsEmpty));
		ResetEventFiltersCommand = ReactiveCommandFactory.Create(allEmptyObservable, ResetEventFilters);

		// Loads the data-source choices from GetDataSources, pairing each value with its localized
		// name.
		Sources.InitLoad(
			 t => Task.FromResult(GetDataSources().Select(v => new NamedModel<DataSourceType>(v, _localizationService.Localize(v)))));

		// One menu item per enum value present in ViewModelsByMenu, in enum declaration order;
		// each is disposed with this view model.
		AllMenuItemViewModels = EnumHelper
							   .GetValues<DataFilterMenuItem>()
							   .Where(v => ViewModelsByMenu.ContainsKey(v))
							   .Select(m => new DataFilterMenuItemViewModel(stateProvider, m, _localizationService, localizationStateProvider, dataPanelState, navigationStateProvider, TrackManFilters.Contains(m)))
							   .Do(vm => vm.DisposeWith(this))
							   .ToArray();

		// Working copy of the top-level list: it starts with every item, and each child is removed
		// as it is attached to its parent.
		var menuItemViewModelsList = new List<DataFilterMenuItemViewModel>(AllMenuItemViewModels);

		// Configure parent-child relationships
		foreach (var filter in _childFilters)
		{
			// If the subclass filtered out the parent, its group is skipped and the children stay
			// at the top level, because the RemoveAll below never runs for them.
			var parentVm = menuItemViewModelsList.FirstOrDefault(vm => vm.MenuItem == filter.Key);
			if (parentVm == null)
				continue;

			// The children come out in menu-list order, which is enum order, not the order of the
			// table's array.
			var children =
				 menuItemViewModelsList
					 .Where(vm => filter.Value.Contains(vm.MenuItem))
					 .ToArray();

			parentVm.ReplaceChildItems(children);
			menuItemViewModelsList.RemoveAll(p => children.Contains(p));
		}

		MenuItemViewModels = menuItemViewModelsList;

		Sources.SelectedChanged.Subscribe(v =>
		{
			// The handler runs only when Model is not null and a source is chosen (a filter whose
			// source is not among those offered, e.g. the multi-game screen's Server, selects none).
			if (Model is { } && v is not null)
			{
				// Player screens stay open across a source change; any other open filter screen is
				// closed by broadcasting None.
				var isPlayerMenu = CurrentFilterViewModel?.MenuItem.IsPlayerMenu() ?? false;
				if (!isPlayerMenu)
				{
					_stateProvider.SelectedMenu.Send(DataFilterMenuItem.None);
				}

				// Only a real source change starts an edit. If the seasons step of a player screen
				// is open, ChangePlayer is sent, and Initialize turns that into reopening the main
				// player's menu.
				if (Model.DataSourceType != v.Model)
				{
					if (isPlayerMenu && CurrentFilterViewModel is PlayerSeasonsFilterViewModel)
					{
						_stateProvider.ChangePlayer.Send();
					}

					Model.BeginEdit();
				}

				// Assigned even when unchanged, so the menu rebuild and the event-type refresh
				// below run on every selection.
				Model.DataSourceType = v.Model;
				UpdateVisibleMenuItems();

				//hack to reset selected EventTypes based on IsPickoffReportSelected value
				RefreshEventTypes();

				TrackFilterTelemetry("filter.dataSource", "User changed data source", v.Model.ToString());

				this.LogInformation(LogAreaBaseballClient.DataFilter, "User made {@DataFilterSource} Source selection from the DataFilter on {@DataFilterShowMode} view", v?.Name, Model?.Mode);
			}
		});

		// Starts empty and is filled from the model by EnsureEventTypesSelection once a model is
		// set.
		SelectedEventTypes = [];

		// Reset actions are ignored, which covers the Clear inside EnsureEventTypesSelection. On
		// an Add or Remove the header is rebuilt, and if a removal empties the list, the removed
		// type is posted back. For example, unticking the only selected type leaves Count at 0
		// with that type in OldItems, so it is added again on a later dispatcher turn and at least
		// one type stays selected.
		System.Reactive.Linq.Observable.FromEventPattern<NotifyCollectionChangedEventArgs>(SelectedEventTypes, nameof(SelectedEventTypes.CollectionChanged))
				.Where(args => args.EventArgs.Action is not NotifyCollectionChangedAction.Reset)
				.Subscribe(args =>
				{
					UpdateSelectionHeaderForEventTypes();
					var old = args.EventArgs.OldItems?[0];
					if (SelectedEventTypes.Count == 0 && old is not null)
						dispatcher.Post(() => SelectedEventTypes.Add((AtBatEventType)old));
				}).DisposeWith(this);

		// Selection header for EventTypes
		UpdateSelectionHeaderForEventTypes();

		// Any ResetFilter message, including the one ResetFilters sends, empties the model's
		// event-type selection.
		_stateProvider.ResetFilter.Listen(this, ResetSelectedEventTypes).DisposeWith(this);

		// Once data for this exact model has loaded, the data-source chooser is hidden.
		_stateProvider.EndLoadData.Listen(this, dataFilter =>
		{
			if (dataFilter == Model)
			{
				IsDataSourceFilterVisible = false;
			}
		}).DisposeWith(this);

		this.WhenAnyValue(@_ => @_.IsEventTypeDrowDownOpen).Where(isOpen => isOpen)
			.Subscribe(a => _previousSelectedEventTypes = SelectedEventTypes.ToArray())
			.DisposeWith(this);

		// Skip(1) drops the initial false value. On closing with a changed set, the selection is
		// pushed to the model, any open filter screen is closed with its edit cancelled, and
		// CompleteFilter reports EventTypes.
		this.WhenAnyValue(vm => vm.IsEventTypeDrowDownOpen).Skip(1)
			.Where(isOpen => !isOpen && !IsSameEventTypes(_previousSelectedEventTypes, SelectedEventTypes))
			.Subscribe(a =>
			{
				SetSelectedEventTypes(SelectedEventTypes.ToArray());

				if (CurrentFilterViewModel != null)
				{
					// A null type closes the panel and broadcasts None before the model's pending
					// edit is cancelled.
					ShowMenu(null, DataFilterMenuItem.None, true);
					Model.CancelEdit();
				}

				TrackFilterTelemetry("filter.eventTypes", "User changed event types",
					MultiEntityTelemetryHelper.FormatEventTypesContext(EventTypes.Where(SelectedEventTypes.Contains)));
				_stateProvider.CompleteFilter.Send(DataFilterMenuItem.EventTypes, Model);
			})
			.DisposeWith(this);
	}

	/// <summary>
	/// Writes the selection to the model with the suppression flag set, so the Selected.Changed
	/// notification it triggers does not rebuild SelectedEventTypes mid-write.
	/// </summary>
	private void SetSelectedEventTypes(AtBatEventType[] eventTypes)
	{
		_suppressEventTypesChanged = true;
		Model.EventTypesFilter.SetSelected(eventTypes, true);
		_suppressEventTypesChanged = false;
	}

	/// <summary>
	/// Picks the model's event types after a source change or a player apply: a pickoff report gets
	/// only PickOff, anything else gets the filter's default selection, and the result is then
	/// copied into SelectedEventTypes.
	/// </summary>
	private void RefreshEventTypes()
	{
		if (!_setEventTypes)
			return;

		if (Model.IsPickoffReportSelected)
		{
			Model.EventTypesFilter.SetSelected(new[] { AtBatEventType.PickOff }, true);
		}
		else
		{
			Model.EventTypesFilter.SetDefaultSelection(true);
		}

		EnsureEventTypesSelection();
	}

	/// <summary>
	/// Mirrors the model's selected event types into SelectedEventTypes. Clear raises Reset, which
	/// the collection observer ignores, and each Add rebuilds the header; because the count only
	/// grows, the re-add rule never fires here.
	/// </summary>
	private void EnsureEventTypesSelection()
	{
		if (_suppressEventTypesChanged)
			return;

		_suppressEventTypesChanged = true;

		SelectedEventTypes.Clear();
		foreach (var eventType in Model.EventTypesFilter.Selected)
		{
			SelectedEventTypes.Add(eventType);
		}

		// A model that already holds filter values no longer shows the data-source chooser.
		if (!Model.IsEmpty)
		{
			IsDataSourceFilterVisible = false;
		}

		_suppressEventTypesChanged = false;
	}

	/// <summary>
	/// Softball only. Each hidden item is removed from its group and as a group key, then groups
	/// left with no children are dropped. For example, all four Pitchers children are in the hidden
	/// list, so the Pitchers group empties and is removed, while Catchers keeps two of its three.
	/// Only the grouping changes here; whether the items get menu entries depends on
	/// FilteredViewModelsByMenu.
	/// </summary>
	private void RemoveHiddenSoftballSubFilters()
	{
		if (_configurationProvider.IsBaseball) return;

		foreach (var hiddenFilter in HiddenSoftballFilters)
		{
			RemoveFilter(hiddenFilter);
		}

		var childFiltersToRemove = _childFilters
								  .Where(i => i.Value.Length == 0)
								  .Select(i => i.Key).ToArray();
		foreach (var filter in childFiltersToRemove)
			_ = _childFilters.Remove(filter);
	}

	/// <summary>
	/// Takes an item out of the first group that lists it and drops any group keyed by it. The menu
	/// tree built by the constructor picks the change up the next time UpdateVisibleMenuItems runs.
	/// </summary>
	protected void RemoveFilter(DataFilterMenuItem hiddenFilter)
	{
		// When no group contains the item, FirstOrDefault returns a default pair whose Value is
		// null, hence the null check.
		var hiddenFilterGroup = _childFilters.FirstOrDefault(parentFilterGroup => parentFilterGroup.Value.Contains(hiddenFilter));
		if (hiddenFilterGroup.Value != null)
			_childFilters[hiddenFilterGroup.Key] = hiddenFilterGroup.Value.Except([hiddenFilter]).ToArray();
		_ = _childFilters.Remove(hiddenFilter);
	}

	/// <summary>
	/// Every handler is ignored while Model is null. Cancel closes the panel and broadcasts None,
	/// ChangePlayer opens the main player's menu, ApplyFilter commits the open screen, and a
	/// finished load of this model refreshes the open screen's state.
	/// </summary>
	protected override void Initialize()
	{
		base.Initialize();

		_stateProvider.SelectedMenu.AsObservable(this)
			.Where(_ => Model is not null)
			.Subscribe(menuItem =>
			{
				// false keeps the handler from echoing the same SelectedMenu message back to
				// itself.
				ShowMenu(menuItem, false);
			}).DisposeWith(this);

		_stateProvider.CancelFilter.AsObservable(this)
			.Where(_ => Model is not null)
			.Subscribe(_ => ShowMenu(DataFilterMenuItem.None, true)).DisposeWith(this);

		_stateProvider.ChangePlayer.AsObservable(this)
			.Where(_ => Model is not null)
			.Subscribe(_ => ShowMenu(Model.MainPlayerFilter.PlayerType.GetMenuItem(), true)).DisposeWith(this);

		_stateProvider.ApplyFilter.AsObservable(this)
			.Where(_ => Model is not null)
			.Subscribe(_ => ApplyFilter()).DisposeWith(this);

		_stateProvider.EndLoadData.AsObservable(this)
			.Where(f => Model is not null && f == Model)
			.Subscribe(_ => CurrentFilterViewModel?.UpdateFilterState())
			.DisposeWith(this);
	}

	public ILoadableCollectionEx<NamedModel<DataSourceType>> Sources { get; } = new LoadableCollectionEx<NamedModel<DataSourceType>>(true, false);

	public User CurrentUser { get; private set; }

	public RoutingState Router => _router;

	public ReactiveCommand<Unit> ResetFiltersCommand { get; }

	public ReactiveCommand<Unit> ResetEventFiltersCommand { get; }

	public IEnumerable<DataFilterMenuItemViewModel> AllMenuItemViewModels { get; }

	public IEnumerable<DataFilterMenuItemViewModel> MenuItemViewModels { get; private set; }

	public IEnumerable<AtBatEventType> EventTypes => Model?.EventTypesFilter?.GetAllValues();

	public ObservableCollection<AtBatEventType> SelectedEventTypes { get; }

	/// <summary>
	/// Set only by ShowMenu; null means no filter screen is open.
	/// </summary>
	public DataFilterViewModelBase CurrentFilterViewModel
	{
		get => _currentFilterViewModel;
		private set
		{
			this.RaiseAndSetIfChanged(ref _currentFilterViewModel, value);
		}
	}

	/// <summary>
	/// Computed, so ShowMenu raises its change by hand after every navigation.
	/// </summary>
	public bool IsFullScreenMenu => CurrentFilterViewModel == null || CurrentFilterViewModel.IsFullScreen;

	[Reactive]
	public partial bool IsDataSourceFilterVisible { get; set; } = true;

	[Reactive]
	public partial string SelectionBoxHeaderForEventTypes { get; set; }

	[Reactive]
	public partial bool IsEventTypeDrowDownOpen { get; set; }

	/// <summary>
	/// The cached filter view models are disposed before the base disposal.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		_viewModelsCache.Dispose();
		base.Dispose(disposing);
	}

	/// <summary>
	/// Resolves a menu item to a screen type. With no model, the call becomes a close.
	/// Duplicate-filter and player-history items have fixed types, and player menus depend on the
	/// main player filter. Any other item must be a key of ViewModelsByMenu, or the dictionary
	/// indexer throws KeyNotFoundException.
	/// </summary>
	private void ShowMenu(DataFilterMenuItem menuItem, bool notifyMessageBus)
	{
		if (Model == null)
		{
			ShowMenu(null, menuItem, notifyMessageBus);
			return;
		}

		// The open screen is told where navigation is going before the new screen is chosen.
		CurrentFilterViewModel?.OnNavigatingTo(menuItem);

		if (menuItem == DataFilterMenuItem.MultiPlayersForDuplicate)
		{
			MultipleDuplicateTeamOrPlayersShowMenu();
			return;
		}

		var viewModelType = menuItem switch
		{
			DataFilterMenuItem.None => null,
			DataFilterMenuItem.Pitchers or DataFilterMenuItem.Batters or DataFilterMenuItem.Fielders or DataFilterMenuItem.BaseRunners or DataFilterMenuItem.Catchers // players
				=> GetPlayersFilterViewModelType(menuItem),
			DataFilterMenuItem.PlayerHistory => typeof(PlayerSeasonsFilterViewModel),
			_ => ViewModelsByMenu[menuItem]
		};

		ShowMenu(viewModelType, menuItem, notifyMessageBus);
	}

	/// <summary>
	/// An empty main player filter, or a menu for the same player type it holds, opens the
	/// single-player screen. Otherwise the multiple-players screen opens. For example, with a
	/// pitcher selected, opening Batters gives MultiplePlayersFilterViewModel.
	/// </summary>
	private Type GetPlayersFilterViewModelType(DataFilterMenuItem menuItem)
	{
		var currentPlayerType = menuItem.GetPlayerFilterType();
		return Model.MainPlayerFilter.IsEmpty
			? typeof(PlayerFilterViewModel)
			: Model.MainPlayerFilter.PlayerType == currentPlayerType
				? typeof(PlayerFilterViewModel)
				: typeof(MultiplePlayersFilterViewModel);
	}

	private void MultipleDuplicateTeamOrPlayersShowMenu()
	{
		ShowMenu(typeof(MultiplePlayersFilterDuplicateViewModel), DataFilterMenuItem.MultiPlayersForDuplicate, false);
	}

	/// <summary>
	/// A null type clears the open screen and the router. If the requested type is already open,
	/// the call returns early unless it is a player menu for a type other than the main filter's.
	/// That early return, like a cache miss, also skips the IsFullScreenMenu notification and the
	/// broadcast.
	/// </summary>
	private void ShowMenu(Type viewModelType, DataFilterMenuItem menuItem, bool notifyMessageBus)
	{
		if (viewModelType == null)
		{
			CurrentFilterViewModel = null;
			_router.NavigationStack.Clear();
		}
		else
		{
			if (viewModelType == _currentFilterViewModel?.GetType())
			{
				if (!menuItem.IsPlayerMenu()
					|| menuItem.GetPlayerFilterType() == Model.MainPlayerFilter.PlayerType)
				{
					return;
				}
			}

			if (_viewModelsCache.GetViewModel(viewModelType) is not DataFilterViewModelBase viewModel)
				return;

			viewModel.Model = Model;
			// When reopening the main player's own menu on a non-empty main filter, if every
			// season pick belongs to that player but none matches its season and team, the main
			// filter moves to the latest pick. With no picks, All is true and Any is false, so
			// this is entered, but GetLatestSeason returns default and nothing changes.
			if (viewModel is PlayerFilterViewModel && (menuItem.GetPlayerFilterType() == Model.MainPlayerFilter.PlayerType && !Model.MainPlayerFilter.IsEmpty && !CheckIfInitialFilterIsSelected(out var anyChanged))
				&& anyChanged)
			{
				PlayerSeasonId latesSeason = GetLatestSeason();
				if (latesSeason != default)
				{
					Model.MainPlayerFilter.LeagueId = latesSeason.League;
					Model.MainPlayerFilter.SeasonId = latesSeason.Season;
					Model.MainPlayerFilter.TeamId = latesSeason.Team;
					Model.MainPlayerFilter.PlayerId = latesSeason.Player;
				}
			}

			CurrentFilterViewModel = viewModel;
			// NavigateAndReset leaves this view model as the router's only entry.
			_ = _router.NavigateAndReset.Execute(viewModel);
			viewModel.OnNavigated(menuItem);
		}

		this.RaisePropertyChanged(nameof(IsFullScreenMenu));

		if (notifyMessageBus)
		{
			// Broadcast after navigation, so listeners see the menu that is actually shown.
			_stateProvider.SelectedMenu.Send(menuItem);
		}
	}

	/// <summary>
	/// Takes the highest Season.Iid among the picks and breaks ties by league name. For example,
	/// picks with Iid 12 and two with 14 in leagues B and A return the league A pick with 14.
	/// Returns default when nothing is picked.
	/// </summary>
	private PlayerSeasonId GetLatestSeason()
	{
		if (!Model.PlayerSeasonsFilter.Selected.Any())
			return default;

		var maxSeason = Model.PlayerSeasonsFilter.Selected.Max(s => s.Season.Iid);
		var season = Model.PlayerSeasonsFilter.Selected
			.Where(s => s.Season.Iid == maxSeason)
			.OrderBy(s => s.LeagueName)
			.FirstOrDefault();
		return season;
	}

	/// <summary>
	/// samePlayer is true when the main filter has a player and every pick is that player;
	/// vacuously true for every pick when there are none. The result also needs one pick matching
	/// the main filter's season and team.
	/// </summary>
	private bool CheckIfInitialFilterIsSelected(out bool samePlayer)
	{
		samePlayer = Model.PlayerSeasonsFilter.Selected.All(selected => selected.Player.Id == Model.MainPlayerFilter.PlayerId) && !Model.MainPlayerFilter.PlayerId.IsEmpty;
		return samePlayer && Model.PlayerSeasonsFilter.Selected.Any(selected =>
			selected.Season.Id == Model.MainPlayerFilter.SeasonId && selected.Team.Id == Model.MainPlayerFilter.TeamId);
	}

	/// <summary>
	/// Commits the open screen. A player screen with a chosen player moves on to the seasons step,
	/// keeping the menu item and returning before any completion. Otherwise, parent groups are
	/// collapsed, telemetry is queued, the edit ends, CompleteFilter is sent, the panel closes and
	/// every menu item is deselected.
	/// </summary>
	private void ApplyFilter()
	{
		if (_currentFilterViewModel == null)
		{
			return;
		}
		switch (CurrentFilterViewModel.MenuItem)
		{
			case DataFilterMenuItem.Pitchers:
			case DataFilterMenuItem.Batters:
			case DataFilterMenuItem.Fielders:
			case DataFilterMenuItem.BaseRunners:
			case DataFilterMenuItem.Catchers:
				if (CurrentFilterViewModel is PlayerFilterViewModel)
				{
					if (Model.MainPlayerFilter.PlayerId.IsEmpty)
					{
						// With no player chosen, the player step completes here, so event types
						// are refreshed for the current report setting.
						RefreshEventTypes();
					}
					else
					{
						ShowMenu(typeof(PlayerSeasonsFilterViewModel), CurrentFilterViewModel.MenuItem, false);
						return;
					}
				}
				else if (CurrentFilterViewModel.Filter is PlayerSeasonsFilter)
				{
					// Finishing the seasons step refreshes event types before completion.
					RefreshEventTypes();
				}
				break;
		}
		HandleParentFilters();

		// In multi-entity modes, confirming seasons records how many seasons were picked.
		if (Model != null && MultiEntityTelemetryHelper.IsMultiEntityMode(Model.Mode))
		{
			if (CurrentFilterViewModel.Filter is PlayerSeasonsFilter seasonsFilter)
			{
				MultiEntityTelemetryBridge.TrackSearchSeasonsConfirmed(
					MultiEntityTelemetryHelper.CreateSearchSeasonsConfirmedContext(Model, Model.Mode,
						seasonsFilter.Selected.Count));
			}
		}

		if (Model != null
			&& MultiEntityTelemetryHelper.IsMultiEntityMode(Model.Mode)
			&& MultiEntityTelemetryHelper.IsSearchConfirmation(CurrentFilterViewModel.MenuItem, CurrentFilterViewModel.Filter))
		{
			MultiEntityTelemetryBridge.MarkSearchConfirmed();
		}

		TrackAppliedFilterTelemetry();

		// Ends the edit on this screen's filter only, if it has one, before CompleteFilter reports
		// it.
		CurrentFilterViewModel.Filter?.EndEdit();

		_stateProvider.CompleteFilter.Send(CurrentFilterViewModel.MenuItem, Model);
		ShowMenu(DataFilterMenuItem.None, true);
		foreach (var item in AllMenuItemViewModels)
		{
			item.IsSelected = false;
		}
	}

	/// <summary>
	/// When the applied screen is a parent that is visible at the top level, the parent is
	/// collapsed and Reset is called on each child's MenuFilter.
	/// </summary>
	private void HandleParentFilters()
	{
		if (_childFilters.TryGetValue(_currentFilterViewModel.MenuItem, out DataFilterMenuItem[] subFilters))
		{
			var parentFilter = MenuItemViewModels.FirstOrDefault(vm => vm.MenuItem == _currentFilterViewModel.MenuItem);
			if (parentFilter != null)
			{
				parentFilter.IsExpanded = false;

				foreach (var subFilterItem in subFilters)
				{
					var menuFilter = AllMenuItemViewModels.FirstOrDefault(vm => vm.MenuItem == subFilterItem);
					menuFilter?.MenuFilter.Reset();
				}
			}
		}
	}

	/// <summary>
	/// Collapses every parent group that is visible at the top level; used by both reset commands.
	/// </summary>
	private void CollapseAllSubFilters()
	{
		foreach (var parentFilter in _childFilters)
		{
			// Find the corresponding parent filter in the UI
			var parentFilterVM = MenuItemViewModels.FirstOrDefault(vm => vm.MenuItem == parentFilter.Key);
			if (parentFilterVM != null)
			{
                parentFilterVM.IsExpanded = false;
			}
		}
	}

	/// <summary>
	/// Uses the player type from the model's last valid state, falling back to Pitchers when there
	/// is none or it maps to None.
	/// </summary>
	private DataFilterMenuItem GetDefaultMenuType()
	{
		var type = Model?.LastValidState?.Player?.PlayerType.GetMenuItem();
		if (type != null && type != DataFilterMenuItem.None)
			return (DataFilterMenuItem)type;

		return DataFilterMenuItem.Pitchers;
	}

	/// <summary>
	/// Queues reset telemetry before suppression starts, then runs the reset with filter telemetry
	/// suppressed. Only the final CompleteFilter is sent outside that scope.
	/// </summary>
	private void ResetFilters()
	{
		TrackFilterTelemetry("filter.resetAll", "User reset all filters");

		RunWithoutFilterTelemetry(() =>
		{
			Model.PendingResetDuplicateFilter = null;
			if (!Model.MainPlayerFilter.IsEmpty)
			{
				// Facets are built from the loaded pitches before Duplicate, so the pending copy
				// is taken after that step.
				if (Model.Pitches.Source.Any())
				{
					Model.CreateFacets(Model.Pitches.Source);
				}

				Model.PendingResetDuplicateFilter = Model.Duplicate();
			}

			Model.BeginEdit();
			Model.Reset();

			Model.ClearLoadedData();
			Model.ClearLastValidState();
			Model.LoadedToken = null;
			Model.IsLoadingReportWithDataFilter = false;

            // Collapse all sub-filters after reset
            CollapseAllSubFilters();

            Model.EndEdit();

			// The panel closes first, then ResetFilter empties event types and marks the model
			// new. Player type and display mode are cleared before Pitchers opens, so Pitchers
			// resolves against a cleared main filter.
			ShowMenu(DataFilterMenuItem.None, true);
			_stateProvider.ResetFilter.Send();
			Model.MainPlayerFilter.PlayerType = default;
			Model.MainPlayerFilter.DisplayMode = default;
			ShowMenu(DataFilterMenuItem.Pitchers, true);
		});

		_stateProvider.CompleteFilter.Send(DataFilterMenuItem.None, Model);
		this.LogInformation(LogAreaBaseballClient.DataFilter, "Data Filter {@ResetType} action performed", "ResetFilterAll");
	}

	/// <summary>
	/// Resets only the event filters, leaving player, seasons and event types as they were, then
	/// records the result as the last valid state and closes the panel.
	/// </summary>
	private void ResetEventFilters()
	{
		TrackFilterTelemetry("filter.clearFilters", "User cleared filters");

		RunWithoutFilterTelemetry(() =>
		{
			Model.BeginEdit();

			foreach (var filter in GetEventFilters(Model))
			{
				filter.Reset();
			}

			CollapseAllSubFilters();

			Model.EndEdit();

			Model.UpdateLastValidState(true);

			ShowMenu(DataFilterMenuItem.None, true);
		});
		_stateProvider.CompleteFilter.Send(DataFilterMenuItem.None, Model);

		this.LogInformation(LogAreaBaseballClient.DataFilter, "Data Filter {@ResetType} action performed", "ResetEvent");
	}

	private static void RunWithoutFilterTelemetry(Action action)
		=> MultiEntityTelemetryBridge.RunWithoutFilterTelemetry(action);

	/// <summary>
	/// Queued only when suppression is off, a model is set and its mode is a multi-entity mode.
	/// </summary>
	private void TrackFilterTelemetry(string activityName, string description, string actionContext = null)
	{
		if (MultiEntityTelemetryBridge.IsFilterTelemetrySuppressed || Model is null)
		{
			return;
		}

		if (!MultiEntityTelemetryHelper.IsMultiEntityMode(Model.Mode))
		{
			return;
		}

		MultiEntityTelemetryBridge.QueuePendingFilterTelemetry(new PendingFilterTelemetryEntry
		{
			Mode = Model.Mode,
			ActivityName = activityName,
			Description = description,
			ActionContext = actionContext
		});
	}

	/// <summary>
	/// Checks every menu item of the current map, so a single apply can queue entries for several
	/// changed filters.
	/// </summary>
	private void TrackAppliedFilterTelemetry()
	{
		if (MultiEntityTelemetryBridge.IsFilterTelemetrySuppressed || Model is null)
		{
			return;
		}

		if (!MultiEntityTelemetryHelper.IsMultiEntityMode(Model.Mode))
		{
			return;
		}

		foreach (var menuItem in ViewModelsByMenu.Keys)
		{
			TrackAppliedFilterTelemetryForMenuItem(menuItem);
		}
	}

	/// <summary>
	/// Skips items the helper does not track and filters that are missing or unchanged. Emptiness
	/// at edit start comes from the cached screen, or from the filter's current IsEmpty when no
	/// screen is found, and a null resolved action queues nothing.
	/// </summary>
	private void TrackAppliedFilterTelemetryForMenuItem(DataFilterMenuItem menuItem)
	{
		if (!MultiEntityTelemetryHelper.ShouldTrackFilterMenuItem(menuItem))
		{
			return;
		}

		var filter = Model.GetFilterByMenu(menuItem);
		if (filter is null || !filter.IsChanged)
		{
			return;
		}

		var filterViewModel = GetFilterViewModel(menuItem);
		var filterAction = MultiEntityTelemetryHelper.ResolveFilterAction(
			filterViewModel?.WasEmptyAtEditStart ?? filter.IsEmpty,
			filter.IsEmpty,
			filter.IsChanged);

		if (filterAction is null)
		{
			return;
		}

		MultiEntityTelemetryBridge.QueuePendingFilterTelemetry(new PendingFilterTelemetryEntry
		{
			Mode = Model.Mode,
			ActivityName = MultiEntityTelemetryHelper.MapFilterActivityName(menuItem),
			FilterAction = filterAction,
			UseFilterNameAction = true
		});
	}

	/// <summary>
	/// Player menus resolve through the main-player rule, other items through the map; an unmapped
	/// item gives null.
	/// </summary>
	private DataFilterViewModelBase GetFilterViewModel(DataFilterMenuItem menuItem)
	{
		Type viewModelType;
		if (menuItem.IsPlayerMenu())
		{
			viewModelType = GetPlayersFilterViewModelType(menuItem);
		}
		else if (!ViewModelsByMenu.TryGetValue(menuItem, out viewModelType))
		{
			return null;
		}

		return viewModelType is not null ? _viewModelsCache.GetViewModel(viewModelType) as DataFilterViewModelBase : null;
	}

	/// <summary>
	/// Exclusion is by reference against the model's three non-event filters.
	/// </summary>
	private static IEnumerable<IDataFilter> GetEventFilters(DataFilter filter)
		=> filter.Filters
			.Where(f => f != filter.MainPlayerFilter &&
						f != filter.PlayerSeasonsFilter &&
						f != filter.EventTypesFilter);

	/// <summary>
	/// Runs for each new model. The player screen gets the model first and the event types are
	/// mirrored with the refresh gate closed. Per-model subscriptions then sync the source choice,
	/// rebuild the menu and re-mirror selection changes. After that, the menu items get the model
	/// and the first screen opens.
	/// </summary>
	protected override void OnModelChanged()
	{
		base.OnModelChanged();

		if (Model != null)
		{
			var filter = _viewModelsCache.GetViewModel(typeof(PlayerFilterViewModel));
			filter.SetModel(Model);

			EnsureEventTypesSelection();
			_setEventTypes = false;
		}

		Model?.WhenAnyValue(m => m.DataSourceType)
			.Subscribe(v =>
			{
				// Keeps the chooser on the model's source; a source not in the offered list leaves
				// nothing selected.
				Sources.Selected = Sources.FirstOrDefault(s => s.Model == v);
				UpdateVisibleMenuItems();
			})
			.DisposeWithModel(this);

		Model?.EventTypesFilter.Selected.Changed.Subscribe(_ =>
		{
			EnsureEventTypesSelection();
		})
		.DisposeWithModel(this);

		foreach (DataFilterMenuItemViewModel item in AllMenuItemViewModels)
		{
			item.DataFilter = Model;
		}

		if (Model is not null)
		{
			// A new or empty model opens the default player menu; otherwise the menu last
			// broadcast on SelectedMenu is reopened.
			if (Model.IsNew || Model.IsEmpty)
				ShowMenu(GetDefaultMenuType(), true);
			else
			{
				var currentMenu = _stateProvider.SelectedMenu.GetCurrentOrDefault();
				ShowMenu(currentMenu, true);
			}
		}

		//open subfilters where selection exists
		var currentSelectedChart = _multiEntityStateProvider.SelectedReport.GetCurrentOrDefault()?.Charts?.FirstOrDefault();
		if (currentSelectedChart != null)
		{
			ExpandSetSubFiltersForChart(currentSelectedChart);
		}

		// Restored even when Model is null, where it was never cleared.
		_setEventTypes = true;
	}

	/// <summary>
	/// Expands each parent whose children hold a value in the chart's filter. It never collapses a
	/// parent.
	/// </summary>
	private void ExpandSetSubFiltersForChart(IZoneSprayChart chart)
	{
		if (chart == null)
			return;

		foreach (var parentFilter in _childFilters)
		{
			bool anySubFilterHasValues = parentFilter.Value.Any(childFilter =>
			{
				var chartFilter = chart.DataFilter.GetFilterByMenu(childFilter);
				return !chartFilter.IsEmpty;
			});

			// If any subfilter has values, expand the parent filter
			if (anySubFilterHasValues)
			{
				var parentFilterViewModel = MenuItemViewModels.FirstOrDefault(vm => vm.MenuItem == parentFilter.Key);

				if (parentFilterViewModel != null)
				{
					parentFilterViewModel.IsExpanded = true; // Expands parent
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the top-level list and the child groups as the constructor does. For the
	/// duplicate-filter source, Labels is left out of the Games children but is still removed from
	/// the top level by RemoveAll, so it appears nowhere.
	/// </summary>
	private void UpdateVisibleMenuItems()
	{
		var menuItemViewModelsList = new List<DataFilterMenuItemViewModel>(AllMenuItemViewModels);

		foreach (var filter in _childFilters)
		{
			// SingleOrDefault relies on there being one menu item per enum value.
			var parentVm = menuItemViewModelsList.SingleOrDefault(vm => vm.MenuItem == filter.Key);
			if (parentVm is not null)
			{
				var children = menuItemViewModelsList.Where(vm => filter.Value.Contains(vm.MenuItem));
				if (parentVm.MenuItem == DataFilterMenuItem.Games
					&& Model?.DataSourceType == DataSourceType.ForDuplicateFilter)
				{
					children = children.Where(sf => sf.MenuItem is not DataFilterMenuItem.Labels);
				}

				parentVm.ReplaceChildItems(children);

				menuItemViewModelsList.RemoveAll(p => filter.Value.Contains(p.MenuItem));
			}
		}

		MenuItemViewModels = menuItemViewModelsList;
		// The property has a plain setter, so the change notification is raised here.
		this.RaisePropertyChanged(nameof(MenuItemViewModels));
	}

	/// <summary>
	/// Joins the localized names of the selected types in EventTypes order. For example, if
	/// EventTypes lists three types and the first and third are selected in either order, the
	/// header shows the first name, a comma and the third name.
	/// </summary>
	private void UpdateSelectionHeaderForEventTypes()
	{
		if (EventTypes == null || SelectedEventTypes == null)
			return;

		var selected = EventTypes.Where(SelectedEventTypes.Contains);
		SelectionBoxHeaderForEventTypes = string.Join(", ", selected.Select(_localizationService.Localize));
	}

	/// <summary>
	/// Shows the data-source chooser again, empties the model's selection with the suppression flag
	/// set, and marks the model new so OnModelChanged treats it like a fresh filter.
	/// </summary>
	private void ResetSelectedEventTypes()
	{
		IsDataSourceFilterVisible = true;

		if (Model != null)
		{
			SetSelectedEventTypes([]);
			Model.IsNew = true;
		}
	}

	/// <summary>
	/// Compares as sets, so order and repeated entries do not count as changes.
	/// </summary>
	private static bool IsSameEventTypes(IList<AtBatEventType> list1, IList<AtBatEventType> list2)
	{
		var set1 = new HashSet<AtBatEventType>(list1);
		return set1.SetEquals(list2);
	}
}
