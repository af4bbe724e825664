/*
 * Holds the state of a games comparison for a reports set. The comparison filter is the Model, and
 * the view model tracks game counts and summaries for the main and sub sets plus two display
 * toggles. The sub side is taken from the filter passed to Update. The main side is derived from
 * the provider's current composite filter; it is recomputed on every composite-filter change and
 * on each Update. Toggle changes after the initial values are sent to telemetry on the thread
 * pool. Clear empties the counts, summaries and Model but keeps the toggles.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.Telemetry;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.Extensions;
using Pelberia.Client.Telemetry;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels;

public class ReportsSetComparisonViewModel : ViewModelBase<GamesComparisonFilter>, IReportsSetComparisonViewModel
{
    private readonly ITagReportsStateProvider _tagReportsStateProvider;
    private bool _showColors;
    private bool _showComparisonRow;
    private int _mainGamesCount;
    private int _subGamesCount;
    private string? _mainGamesSummary;
    private string? _subGamesSummary;

    public ReportsSetComparisonViewModel(ITagReportsStateProvider tagReportsStateProvider)
    {
        _tagReportsStateProvider = tagReportsStateProvider;
        ShowColors = true;
        ShowComparisonRow = true;

        // HasComparison is computed from Model, so its change notification is raised by hand
        // whenever Model changes.
        this.WhenAnyValue(vm => vm.Model)
            .SafeSubscribe(_ => this.RaisePropertyChanged(nameof(HasComparison)))
            .DisposeWith(this);

        tagReportsStateProvider.CompositeFilter
            .AsObservable()
            .SafeSubscribe(UpdateMainGamesCount)
            .DisposeWith(this);

        // Skip(1) drops the initial pair that WhenAnyValue emits, so the constructor defaults are
        // not reported. With no Meter, nothing is tracked.
        this.WhenAnyValue(vm => vm.ShowColors, vm => vm.ShowComparisonRow)
            .Skip(1)
            .ObserveOnThreadPool()
            .SafeSubscribe(values => OpenTelemetryClient.Instance.Meter?.TrackPclaComparisonSettingsChanged(values.Item1, values.Item2))
            .DisposeWith(this);
    }

    public bool IsAvailable => true;

    public bool HasComparison => Model != null;

    public bool ShowColors
    {
        get => _showColors;
        set => this.RaiseAndSetIfChanged(ref _showColors, value);
    }

    public bool ShowComparisonRow
    {
        get => _showComparisonRow;
        set => this.RaiseAndSetIfChanged(ref _showComparisonRow, value);
    }

    public int MainGamesCount
    {
        get => _mainGamesCount;
        private set => this.RaiseAndSetIfChanged(ref _mainGamesCount, value);
    }

    public int SubGamesCount
    {
        get => _subGamesCount;
        private set => this.RaiseAndSetIfChanged(ref _subGamesCount, value);
    }

    public string? MainGamesSummary
    {
        get => _mainGamesSummary;
        private set => this.RaiseAndSetIfChanged(ref _mainGamesSummary, value);
    }

    public string? SubGamesSummary
    {
        get => _subGamesSummary;
        private set => this.RaiseAndSetIfChanged(ref _subGamesSummary, value);
    }

    public void Update(GamesComparisonFilter filter)
    {
        Model = filter;
        // The sub set is the games selected in the comparison filter itself.
        SubGamesCount = filter.Selected.Count;
        SubGamesSummary = filter.GetGamesSummary();
        // The main count can depend on the new Model's AllFacets, so it is recomputed after Model
        // is assigned.
        var compositeFilter = _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault();
        UpdateMainGamesCount(compositeFilter);
    }

    public void Clear()
    {
        Model = null;
        MainGamesCount = 0;
        SubGamesCount = 0;
        MainGamesSummary = null;
        SubGamesSummary = null;
    }

    public void PopulateWith(IReportsSetComparisonViewModel source)
    {
        // An unavailable source is ignored, leaving this instance's state unchanged.
        if (!source.IsAvailable)
        {
            return;
        }

        Model = source.Model;
        ShowColors = source.ShowColors;
        ShowComparisonRow = source.ShowComparisonRow;
        MainGamesCount = source.MainGamesCount;
        SubGamesCount = source.SubGamesCount;
        MainGamesSummary = source.MainGamesSummary;
        SubGamesSummary = source.SubGamesSummary;
    }

    private void UpdateMainGamesCount(ICompositeFilter compositeFilter)
    {
        // GetCurrentOrDefault may hand over null, so the child filter lookup is null-conditional.
        var gamesFilter = compositeFilter?.GetChildFilter<GamesFilter>();

        // With no games filter, or an empty one, the main set counts as all games in the
        // comparison model. For example, a Model with 12 facets gives 12, and no Model gives 0.
        // The summary is null in this case.
        if (gamesFilter?.IsEmpty ?? true)
        {
            MainGamesCount = Model?.AllFacets.Count ?? 0;
            MainGamesSummary = null;
            return;
        }

        MainGamesCount = gamesFilter.Selected.Count;
        MainGamesSummary = gamesFilter.GetGamesSummary();
    }
}
