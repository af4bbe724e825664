/*
 * Backs one zone and spray chart card in a multi-game view. It holds the zone and spray
 * sub-view-models, tracks whether its chart is the selected one for its report, and turns menu
 * picks into chart-type changes or edit, duplicate and delete requests sent through the shared
 * chart state. Filter, visual-filter and pitch-selection events push the visible pitch count into
 * a behavior subject, which refreshes the playback description and enables the play command.
 * Playback uses the selected pitches when any exist, otherwise all enabled pitches. Export picks
 * go to the SendToPdf and SendToCsv delegates, which must be assigned before a mode is chosen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Media;
using CsvHelper;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Splat;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.MultiGame.VisualSettings;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common.Collections;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

public abstract partial class ZoneSprayVisualizationViewModelBase : ZoneSprayLegendChartViewModel
{
	#region Fields

	protected readonly IDataFilterStateProvider _dataFilterState;
	protected readonly IMultiEntityStateProvider _chartState;
	protected readonly INavigationStateProvider _navigation;
	protected readonly INotificationService _notification;
	/// <summary>
	/// Shared map from a report to its currently selected chart, taken from the chart state at
	/// construction; IsSelected compares this card's Model against the entry for its report.
	/// </summary>
	private IReactiveDictionary<ZoneSprayChartReport, ZoneSprayChart> _selectedCharts;
	
	#endregion

	#region Action Definitions

	/// <summary>
	/// Receives the chosen PDF option caption each time SelectedSendToPDFMode gets a non-null
	/// value; it is invoked directly, so it must be set by then.
	/// </summary>
	public Action<string> SendToPdf { get; set; }

	public Action<string> SendToCsv { get; set; }

	public static string PdfCaptionSingle => Baseball.Resources.Core.Master.PdfCaptionSingle;
	public static string PdfCaptionSingleImagesOnly => Baseball.Resources.Core.Master.PdfCaptionSingleImagesOnly;
	public static string PdfCaptionAllNoData => Baseball.Resources.Core.Master.PdfCaptionAllNoData;
	public static string PdfCaptionAllWithData => Baseball.Resources.Core.Master.PdfCaptionAllWithData;
	
	/// <summary>
	/// The array order is the order the options are offered in; being expression-bodied, it builds
	/// a new array from the resource strings on every read.
	/// </summary>
	private static string[] _pdfOptions => [
		PdfCaptionSingle,
		PdfCaptionSingleImagesOnly,
		PdfCaptionAllWithData,
		PdfCaptionAllNoData
	];
	
	public static string CsvExportEvents => Baseball.Resources.Core.Master.CsvExportEvents;
	public static string CsvExportStats => Baseball.Resources.Core.Master.CsvExportStats;
	
	
	private static string[] _csvOptions => [
		CsvExportEvents,
		CsvExportStats,
	];
	
	
	/// Permet d'ajouter des actions spécifiques dans le menu (Ex: Sup)
	private readonly object[] _chartTypes = Enum.GetValues<ZoneSprayChartType>()
		.Where(value => value != ZoneSprayChartType.CombinedView)
		.Cast<object>()
		.Concat([
			Baseball.Resources.Core.Master.EditDisplay,
			Baseball.Resources.Core.Master.Duplicate,
			Baseball.Resources.Core.Master.Delete])
		.ToArray();

	// Helper class for logging
	public struct ClickRowStateForLogging
	{
		public bool IsClickRow { get; set; }
		public string Table { get; set; }
		public string Row { get; set; }
	}

	// Helper class for logging
	public struct ClickOnImageStateForLogging
	{
		public bool IsClickOnImage { get; set; }
		public string LocationImage { get; set; }
	}
	
	#endregion

	#region Constructors

	protected ZoneSprayVisualizationViewModelBase(IDataFilterStateProvider stateProvider, IMultiEntityStateProvider chartState, INavigationStateProvider navigation, INotificationService notification, IChartsSettingsService settings, IConfigurationProvider configurationProvider)
    {
		ArgumentNullException.ThrowIfNull(stateProvider);
		ArgumentNullException.ThrowIfNull(chartState);
		ArgumentNullException.ThrowIfNull(navigation);
		ArgumentNullException.ThrowIfNull(notification);
		ArgumentNullException.ThrowIfNull(settings);
		ArgumentNullException.ThrowIfNull(configurationProvider);

		_dataFilterState = stateProvider;
		_chartState = chartState;
		_navigation = navigation;
		_notification = notification;

		// ZoneViewModel and SprayViewModel both receive this card as parent, plus the shared chart
		// state and settings.
		ZoneViewModel = new ZoneChartViewModel(this, chartState, settings);
		SprayViewModel = new SprayChartViewModel(this, chartState, settings, configurationProvider);
		// InfieldSprayViewModel is the same instance as SprayViewModel, so both properties expose
		// one spray chart.
		InfieldSprayViewModel = SprayViewModel;
		ZoneViewModel.DisposeWith(this);
		SprayViewModel.DisposeWith(this);
		InfieldSprayViewModel.DisposeWith(this);

		// The BehaviorSubject delivers its initial 0 at subscription, so the description is
		// computed at once; with no Model there are no pitches and it becomes NoEvents.
		_visiblePitchesCountSubject.Subscribe(_ => PitchSelectionChanged());
		
		// Select is enabled only while this card is not already the selected chart for its report.
		SelectCommand = ReactiveCommand.Create(SelectChart, this.WhenAnyValue(vm => vm.IsSelected).Select(x => !x));
		// Play is enabled only while the last pushed visible count is above zero.
		PlayVideoCommand = ReactiveCommandFactory.ToCommandAsync(_visiblePitchesCountSubject.Select(v => v > 0), PlayVideo);
		
		GoToBrowserCommand = ReactiveCommandFactory.Create(
			canExecute: this.WhenAnyValue(vm => vm.Model.LinkUrl).Select(s => !string.IsNullOrEmpty(s)),
			execute: GoToBrowser);

		_selectedCharts = chartState.ReportsWithSelectedChart.GetCurrentOrDefault();
		// Model is read when each event arrives, not at subscription. IsSelected is raised only
		// when a change for this report moves the selection onto or off this Model, so changes for
		// other reports are ignored.
		_selectedCharts.ValueChanged.Where(e => e.Key == Model.Report && (e.OldValue == Model || e.NewValue == Model)).Subscribe(e => this.RaisePropertyChanged(nameof(IsSelected))).DisposeWith(this);
		_selectedCharts.ItemsAdded.Where(p => p.Key == Model.Report).Subscribe(e => this.RaisePropertyChanged(nameof(IsSelected))).DisposeWith(this);

		// A visual-settings change for this chart recomputes the description directly, without
		// pushing a new visible count.
		chartState.VisualSettingsChanged.AsObservable(this).Where(v => Model != null && v?.Item2.Chart == Model).Subscribe(_ => PitchSelectionChanged()).DisposeWith(this);

		// Subscribes to the PDF and CSV export mode selections
		this.WhenAnyValue(x => x.SelectedSendToPDFMode)
			.WhereNotNull()
			.Subscribe(mode => SendToPdf.Invoke(mode))
			.DisposeWith(this);

		this.WhenAnyValue(x => x.SelectedSendToCsvMode)
			.WhereNotNull()
			.Subscribe(mode => SendToCsv.Invoke(mode))
			.DisposeWith(this);
	}

	#endregion

	#region Tracking Methods

	public void TrackExportPdfCompleted(string exportOption) => TrackChartAction("exportPdf", "User exported search results to PDF", exportOption);

	public void TrackExportCsvCompleted(string exportOption) => TrackChartAction("exportCsv", "User exported search results to CSV", exportOption);

	/// <summary>
	/// Nothing is tracked when the model or its filter is missing, or when the helper does not
	/// treat the filter's mode as multi-entity.
	/// </summary>
	private void TrackChartAction(string activityName, string description, string actionContext = null)
	{
		if (Model?.DataFilter == null) return;
		if (!MultiEntityTelemetryHelper.IsMultiEntityMode(Model.DataFilter.Mode)) return;

		MultiEntityTelemetryHelper.TrackTabAction(Model.DataFilter.Mode, activityName, description, actionContext);
	}
	#endregion

	#region Properties

	public ZoneChartViewModel ZoneViewModel { get; }
	public SprayChartViewModel SprayViewModel { get; }
	public SprayChartViewModel InfieldSprayViewModel { get; }

	private async Task PlayVideo()
	{
		// The chart is announced before assets are gathered, so it is sent even when no video
		// follows.
		_chartState.SelectedChartToPlayVideo.Send(Model);

		var playEvents = GetPlayPitches();
		var assets =
			playEvents.SelectMany(p => p.AtBatEvent.Assets)
				     .ToArray();

		if (assets.Any())
		{
			string playlistName = Model.DataFilter.GetPlaylistName();
			// GameType is MultiPractice only for the MultiPractice filter mode; every other mode
			// maps to MultiGame.
			var options = new ShowVideoOptions
			{
				PlaylistName = playlistName,
				GameType = Model.DataFilter.Mode == DataFilterMode.MultiPractice ? GameType.MultiPractice
					: GameType.MultiGame// Identifier what game type is used, here is MultiGame				
			};

			_navigation.GoToDataPanelVideo.Send(assets, null, options);
		}
		else
		{
			// With no assets at all, the user gets a message and navigation is skipped; the
			// analytics logging below still runs.
			await _notification.ShowCustomMessage(Pelberia.Baseball.Resources.Core.DataPanel.NoVideoAssets);
		}

		// log call for analytics tracking
		if (Model != null)
		{
			// Row clicks are logged whatever the pitch selection, image locations only when
			// pitches are selected, and "All" only when neither click flag is set and nothing is
			// selected, so one playback writes zero, one or two entries.
			if (ClickRowStateStruct.IsClickRow)
			{
				this.LogInformation(LogAreaBaseballClient.MultiGame, "TeamId: {@teamId}, PlayerId: {@playerId}, TableSelection: {@Table}, RowsSelections: {@Row}", Model.DataFilter.MainPlayerFilter.TeamId.Id, Model.DataFilter.MainPlayerFilter.PlayerId.Id, ClickRowStateStruct.Table, ClickRowStateStruct.Row);
			}
		    if (HasSelectedPitches() && ClickOnImageStateStruct.IsClickOnImage)
		    {
			    this.LogInformation(LogAreaBaseballClient.MultiGame, "TeamId: {@teamId}, PlayerId: {@playerId}, LocationSelection: {@LocationSelection}", Model.DataFilter.MainPlayerFilter.TeamId.Id, Model.DataFilter.MainPlayerFilter.PlayerId.Id, ClickOnImageStateStruct.LocationImage);
		    }
			if (!HasSelectedPitches() && !ClickRowStateStruct.IsClickRow && !ClickOnImageStateStruct.IsClickOnImage)
			{
				this.LogInformation(LogAreaBaseballClient.MultiGame, "TeamId: {@teamId}, PlayerId: {@playerId}, SelectedAll: {@LocationSelection}", Model.DataFilter.MainPlayerFilter.TeamId.Id, Model.DataFilter.MainPlayerFilter.PlayerId.Id, "All");
			}
		}
	}

	public IEnumerable ChartTypes => _chartTypes;

	public static string[] PdfOptions => _pdfOptions;

	public static string[] CsvOptions => _csvOptions;


	/// <summary>
	/// Select command
	/// </summary>
	public ICommand SelectCommand { get; }

	public ICommand PlayVideoCommand { get; }

	public ICommand GoToBrowserCommand { get; }

	/// <summary>
	/// TryGetValue leaves chart null when the report has no entry, so a report with nothing
	/// selected reads as not selected.
	/// </summary>
	public bool IsSelected
	{
		get
		{
			if (Model == null) return false;
			_selectedCharts.TryGetValue(Model.Report, out var chart);
			return chart == Model;
		}
	}

	
	private object _selectedChartType;
	/// <summary>
	/// Takes either a ZoneSprayChartType or one of the three menu captions listed in ChartTypes.
	/// </summary>
	public object SelectedChartType
	{
		get => _selectedChartType;
		set
		{
			if (value == null) return;
			// This is a reference comparison on object; a boxed enum equal to the stored one still
			// passes, and the Equals check below is what stops a redundant write.
			if (_selectedChartType == value)
			{
				return;
			}

			// The field takes the new value before the Model check, so with no Model the pick is
			// remembered but not applied.
			_selectedChartType = value;

			if (value.GetType() == typeof(ZoneSprayChartType))
			{
				if (Model == null)
				{
					return;
				}

				if (!Model.VisualSettings.ChartType.Equals(value))
				{
					Model.VisualSettings.ChartType = (ZoneSprayChartType)value;
					// Track chart view change
					TrackChartAction("chartViewChanged", "User changed chart view layout",
						MultiEntityTelemetryHelper.MapChartViewType((ZoneSprayChartType)value));
					this.RaisePropertyChanged(nameof(SelectedChartType));
				}
			}
			else
			{
				// Handle display settings if value is not type of ZoneSprayChartType
				if (Baseball.Resources.Core.Master.EditDisplay.Equals(value))
				{
					// Setting IsEdited to true triggers the Initialize subscription that sends
					// ViewFilterSummary for this model.
					IsEdited = true;

				}
				else if (Baseball.Resources.Core.Master.Duplicate.Equals(value))
				{
					// Track chart duplication
					TrackChartAction("duplicateChart", "User duplicated chart");
					_chartState.DuplicateChart.Send(Model);

					// Because we can't bind if value is not type of ZoneSprayChartType (posted: the menu ignores a change raised while it writes its pick)
					Avalonia.Threading.Dispatcher.UIThread.Post(() =>
					{
						SelectedChartType = Model.VisualSettings.ChartType;
						this.RaisePropertyChanged(nameof(SelectedChartType));
					});
				}
				else if (Baseball.Resources.Core.Master.Delete.Equals(value))
				{
					// Track chart deletion
					TrackChartAction("deleteChart", "User deleted chart");
					// Deletion is only requested through the chart state; the menu value is not
					// reset here.
					_chartState.DeleteChart.Send(Model);
				}
				else
				{
					// Any object outside the enum and the three captions is rejected.
					throw new NotSupportedException<object>(value);
				}
			}
		}
	}

	[Reactive]
	public partial string SelectedSendToPDFMode { get; set; }

	[Reactive]
	public partial string SelectedSendToCsvMode { get; set; }

	
	[Reactive]
	public partial bool IsEdited { get; private set; }

	#endregion Properties

	#region State

	protected override void Initialize()
	{
        base.Initialize();

		_chartState.PitchesSelectionChanged.AsObservable(this)
            .Where(z => Model != null && z?.Item2 == Model)
            .Subscribe(_ => OnVisiblePitchesChanged()).DisposeWith(this);

		// Only the change to true sends a summary request; resetting IsEdited to false sends
		// nothing.
		this.ObservableForProperty(vm => vm.IsEdited)
			.Where(e => e.Value)
			.Subscribe(_ => _chartState.ViewFilterSummary.Send(Model));

		_chartState.CloseFilterSummary.Listen(this, value =>
		{
			if (value == Model)
			{
				// Writes the backing field rather than the setter, so the edit, duplicate or
				// delete actions cannot run again while the menu goes back to the chart's current
				// type.
				_selectedChartType = Model.VisualSettings.ChartType;
				this.RaisePropertyChanged(nameof(SelectedChartType));
				// Reset flag if current model is closed
				IsEdited = false;				
				}
            }).DisposeWith(this);

		// Each listener compares the event's filter or chart with the current Model by reference,
		// so events for other cards are ignored.
		_dataFilterState.EndLoadData.Listen(this, filter =>
		{
			if (Model != null && filter == Model.DataFilter)
			{
				OnFilterDataLoaded();
			}
		}).DisposeWith(this);

		_dataFilterState.FilterApplied.Listen(this, filter =>
		{			
			if (Model != null && filter == Model.DataFilter)
			{
				OnDataFilterApplied();
			}
		}).DisposeWith(this);

		_chartState.VisualFilterApplied.Listen(this, chart =>
		{
			if (Model != null && chart == Model)
			{
				OnVisualFilterApplied();
			}
		}).DisposeWith(this);
	}

	#endregion

	#region Methods

	protected override void OnModelChanged()
	{
		base.OnModelChanged();

		if (Model != null)
		{
			// The enum is boxed anew, so the setter's reference check passes, but its Equals check
			// finds the same type and nothing is written or tracked; only the remembered menu
			// value follows the new model.
			SelectedChartType = Model.VisualSettings.ChartType;
			OnVisiblePitchesChanged();
		}

		this.RaisePropertyChanged(nameof(IsSelected));
	}

	protected virtual void OnDataFilterApplied()
	{
		OnVisiblePitchesChanged();
	}

	protected virtual void OnVisualFilterApplied()
	{
		OnVisiblePitchesChanged();
	}

	/// <summary>
	/// Empty hook for subclasses; it runs when data for this card's filter finishes loading.
	/// </summary>
	protected virtual void OnFilterDataLoaded()
	{

	}

	private void SelectChart()
	{
		// Overwriting the report's entry takes selection away from any other chart of the same
		// report, which hears it through ValueChanged.
		_selectedCharts[Model.Report] = Model;
		this.RaisePropertyChanged(nameof(IsSelected));
	}

	private void GoToBrowser()
	{
		// A null model or LinkUrl passes an empty string.
		Pelberia.Helpers.OpenInBrowser(Model?.LinkUrl ?? "");
	}

	#endregion

	#region Commands

	/// <summary>
	/// For example, three selected enabled pitches give "3 " followed by the EventsForPlayback
	/// text; with none selected, all enabled pitches are counted.
	/// </summary>
	private void PitchSelectionChanged()
	{
		var playEvents = GetPlayPitches();
		var count = playEvents.Count();
		PlayVideoDescription = count == 0 ? Baseball.Resources.Core.Master.NoEvents : $"{count} {Baseball.Resources.Core.Master.EventsForPlayback}";
	}

	private IEnumerable<IAtBatEventEx> GetVisiblePitches()
	{			
		return Model == null ? Enumerable.Empty<IAtBatEventEx>() : Model.Pitches.Where(p => !p.IsDisabled);
	}
		
	private bool HasSelectedPitches()
	{
		return Model?.Pitches.Any(p => !p.IsDisabled && p.IsSelected) == true;
	}

	private IEnumerable<IAtBatEventEx> GetSelectedPitches()
	{			
		// Only reached after HasSelectedPitches returned true, so Model is not null here.
		return Model.Pitches.Where(p => !p.IsDisabled && p.IsSelected);
	}
		
	private IEnumerable<IAtBatEventEx> GetPlayPitches()
	{
		if (!HasSelectedPitches())
		{
			return GetVisiblePitches();
		}
		return GetSelectedPitches();
	}

	public string PlayVideoDescription
	{
		get => _playVideoDescription;
		set => this.RaiseAndSetIfChanged(ref _playVideoDescription, value);
	}

	private string _playVideoDescription = "vm selected pitches ???";


	#endregion

	#region Subjects

	private void OnVisiblePitchesChanged()
	{
		// Counts enabled pitches only; the selection does not change this number.
		_visiblePitchesCountSubject.OnNext(GetVisiblePitches().Count());
	}

	/// <summary>
	/// Replays the latest count to each new subscriber, starting from 0.
	/// </summary>
	private ISubject<int> _visiblePitchesCountSubject = new BehaviorSubject<int>(0);
		
	#endregion

	/// <summary>
	/// Read by PlayVideo to choose which analytics entries to write; the defaults mean no row click
	/// and no image click.
	/// </summary>
	public ClickRowStateForLogging ClickRowStateStruct = new()
	{
		IsClickRow = false,
		Table = "",
		Row = ""
	};

	public ClickOnImageStateForLogging ClickOnImageStateStruct = new()
	{
		IsClickOnImage = false,
		LocationImage = ""
	};

}
