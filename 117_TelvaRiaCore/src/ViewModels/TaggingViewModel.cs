using System.Reactive.Linq;
using LightInject;
using ReactiveUI;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Persistance.Tags;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Services;
using Pelberia.Common;
using System.Windows.Input;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.Video;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Core.ViewModels.Leaderboards;

namespace TelvaRia.Core.ViewModels;

/// <summary>
/// The tag reports of the tagging screen: the report sets the user may see, the selected one, and the
/// tags of the editable set (added, edited, cloned and removed through the tags state messages,
/// saved into and loaded from an application state).
/// </summary>
public class TaggingViewModel : ViewModelBase
{
    private readonly IReportsSetViewModelFactory _reportsSetViewModelFactory;
    private readonly ITagReportsStateProvider _tagReportsStateProvider;
    private readonly IAppStatePersistanceService _appStatePersistanceService;
    private readonly IAppNavigationStateProvider _navigationStateProvider;
    private readonly IVideoEditorNavigator _videoEditorNavigator;
    private IReadOnlyCollection<ReportsSetViewModelBase> _reportsSets = Array.Empty<ReportsSetViewModelBase>();
    private ReportsSetViewModelBase? _selectedReportsSet;
    private IReadOnlyCollection<string> _orderedColumnKeys = Array.Empty<string>();

    [Inject] public IConfigurationProvider? ConfigurationProvider { get; set; }

    /// <summary>The modals the grid opens: a report row's options and the games to compare with.</summary>
    [Inject] public IAppModalsService? ModalsService { get; set; }

    /// <summary>Whether the report grids may be copied to the clipboard, as the program is configured.</summary>
    public bool IsClipboardCopySupported => ConfigurationProvider?.DataGridClipboardCopySupport ?? false;

    public TaggingViewModel(IReportsSetViewModelFactory reportsSetViewModelFactory,
        ITagReportsStateProvider tagReportsStateProvider,
        ITagsStateProvider tagsStateProvider,
        IAppStatePersistanceService appStatePersistanceService,
        IAuthenticationService authenticationService,
        ITaggingViewModelFactory taggingViewModelFactory,
        IAppNavigationStateProvider navigationStateProvider,
        IVideoEditorNavigator videoEditorNavigator)
    {
        _reportsSetViewModelFactory = reportsSetViewModelFactory;
        _tagReportsStateProvider = tagReportsStateProvider;
        _appStatePersistanceService = appStatePersistanceService;
        _navigationStateProvider = navigationStateProvider;
        _videoEditorNavigator = videoEditorNavigator;

        Settings = taggingViewModelFactory.GetSettingsViewModel();
        Settings.DisposeWith(this);
        GoToLinkCommand = ReactiveCommand.Create<TagReportLineLinkCommandParameter>(GoToLink);
        OpenRowOptionsCommand = ReactiveCommand.CreateFromTask<IReportRow>(OpenRowOptions);
        SelectComparisonGamesCommand = ReactiveCommand.CreateFromTask(SelectComparisonGames);
        ClearComparisonCommand = ReactiveCommand.CreateFromTask(ClearComparison);

        tagsStateProvider.AddTag.AsObservable(this, false)
            .SafeSubscribeAsync(AddTag)
            .DisposeWith(this);
        tagsStateProvider.EditTag.AsObservable(this, false)
            .SafeSubscribeAsync(tag => EditableSet is { } set ? set.AddOrReplaceTag(tag, CurrentFilter) : Task.CompletedTask)
            .DisposeWith(this);
        tagsStateProvider.CloneTag.AsObservable(this, false)
            .SafeSubscribeAsync(CloneTag)
            .DisposeWith(this);
        tagsStateProvider.RemoveTag.AsObservable(this, false)
            .Subscribe(row => EditableSet?.RemoveRowFromReport(row))
            .DisposeWith(this);
        tagsStateProvider.ResetAllTags.AsObservable(this, false)
            .Subscribe(_ => ResetTags())
            .DisposeWith(this);

        // The sets depend on the user's scopes, so they are made once someone is signed in.
        authenticationService.LoggedIn
            .Where(user => user is not null)
            .SubscribeSequentialAsync(_ => LoadReportsSets())
            .DisposeWith(this);
        // A filter applied (the composite filter published) or a refresh asked for reloads the
        // selected set's rows; while a saved state loads, its partial changes wait for the filter
        // the load publishes at its end.
        tagReportsStateProvider.CompositeFilter.AsObservable(this, false).Select(_ => (object)this)
            .Merge(tagReportsStateProvider.RefreshReports.AsObservable(this, false))
            .Where(_ => !tagReportsStateProvider.AppStateLoadInProgress.GetCurrentOrDefault())
            .SafeSubscribeAsync(_ => RefreshReports())
            .DisposeWith(this);
        tagReportsStateProvider.CompositeFilter.AsObservable(this, false)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(FilterSupportsLeaderboards)))
            .DisposeWith(this);
        this.WhenAnyValue(vm => vm.ReportsSets)
            .Subscribe(sets => _tagReportsStateProvider.HasReports.Send(sets.Count > 0))
            .DisposeWith(this);
        this.WhenAnyValue(vm => vm.SelectedReportsSet)
            .Where(set => set is not null)
            .Subscribe(set => _tagReportsStateProvider.ReportsSetSelected.Send(set!.Key))
            .DisposeWith(this);
    }

    /// <summary>The tagging settings (where a report cell's link leads).</summary>
    public TaggingSettingsViewModel Settings { get; }

    /// <summary>
    /// Follows a report cell's link: to the leaderboards of the cell's statistic when the settings
    /// link there, else to the video of the cell's possessions.
    /// </summary>
    public ICommand GoToLinkCommand { get; }

    /// <summary>
    /// Opens a report row's options (its tag edited in the tag query builder, cloned, deleted, and the
    /// tags by games); the rows of a read-only set only show their tags by games.
    /// </summary>
    public ICommand OpenRowOptionsCommand { get; }

    /// <summary>Compares the selected set with the games picked in the games comparison.</summary>
    public ICommand SelectComparisonGamesCommand { get; }

    public ICommand ClearComparisonCommand { get; }

    /// <summary>Whether the applied filter allows the leaderboards (a cell's link may lead there).</summary>
    public bool FilterSupportsLeaderboards => CurrentFilter is { LeaderboardsDisabled: false };

    /// <summary>The report sets of this screen, in display order.</summary>
    public IReadOnlyCollection<ReportsSetViewModelBase> ReportsSets
    {
        get => _reportsSets;
        private set => this.RaiseAndSetIfChanged(ref _reportsSets, value);
    }

    public ReportsSetViewModelBase? SelectedReportsSet
    {
        get => _selectedReportsSet;
        set => this.RaiseAndSetIfChanged(ref _selectedReportsSet, value);
    }

    /// <summary>The rows of the selected set as the grid shows them (sorted and filtered).</summary>
    public IReadOnlyCollection<IReportRow> ReportRows =>
        SelectedReportsSet?.ReportRowsView.Items.OfType<IReportRow>().ToArray() ?? Array.Empty<IReportRow>();

    /// <summary>The grid's column keys in display order, as the view last reported them.</summary>
    public IReadOnlyCollection<string> OrderedColumnKeys
    {
        get => _orderedColumnKeys;
        set => this.RaiseAndSetIfChanged(ref _orderedColumnKeys, value);
    }

    /// <summary>Makes the report sets (the first one selected); earlier sets are disposed.</summary>
    private async Task LoadReportsSets()
    {
        var sets = await _reportsSetViewModelFactory.GetReportsSets();

        foreach (var oldSet in ReportsSets)
        {
            oldSet.Dispose();
        }

        ReportsSets = sets;
        SelectedReportsSet = sets.FirstOrDefault();
    }

    public void SaveTags(ApplicationState appState)
    {
        _appStatePersistanceService.SaveTags(appState, EditableSet?.SelectedTags ?? Array.Empty<TagPlaceholder>());
    }

    /// <summary>
    /// Replaces the tags of the editable set by the saved ones and reports them again; the result
    /// carries the tags that could be restored.
    /// </summary>
    public async Task<OperationResult<List<TagPlaceholder>>> LoadTags(List<TagPlaceholderState> tagsStateList)
    {
        var result = await _appStatePersistanceService.LoadTags(tagsStateList);

        if (EditableSet is { } set && result.Result is { } tags)
        {
            set.ClearSelectedTags();
            set.AddSelectedTags(tags.ToArray());
            _tagReportsStateProvider.RefreshReports.Send();
        }

        return result;
    }

    private ReportsSetViewModel? EditableSet => ReportsSets.OfType<ReportsSetViewModel>().FirstOrDefault();

    private ICompositeFilter CurrentFilter => _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault();

    private void GoToLink(TagReportLineLinkCommandParameter link)
    {
        if (Settings.LinkToLeaderboards)
        {
            _navigationStateProvider.GoToLeaderboard.Send(new ReportLineState(link.Column, link.Row,
                SelectedReportsSet?.Options.SelectedViewOption.ToPossessionOption() ?? PossessionOptions.TotalPossessions));
        }
        else
        {
            _videoEditorNavigator.GoToVideoEditor(link.Row, link.Column.ToFiltrationStatistic(), CurrentFilter, link.ReportDescriptor);
        }
    }

    private Task OpenRowOptions(IReportRow row) =>
        ModalsService?.OpenReportRowEdit(new ReportRowArgs(row, SelectedReportsSet?.IsReadOnly ?? true)) ?? Task.CompletedTask;

    /// <summary>The games picked become the selected set's comparison; leaving the modal picks none.</summary>
    private async Task SelectComparisonGames()
    {
        if (SelectedReportsSet is not { } set || ModalsService == null)
        {
            return;
        }

        var games = await ModalsService.OpenGamesComparison();
        if (games == null)
        {
            return;
        }

        set.Comparison.Update(games);
        await RefreshReports();
    }

    private Task ClearComparison()
    {
        SelectedReportsSet?.Comparison.Clear();
        return RefreshReports();
    }

    private Task RefreshReports() =>
        SelectedReportsSet is { } set && CurrentFilter is { } filter
            ? set.DataProvider.RefreshReportData(filter)
            : Task.CompletedTask;

    private async Task AddTag(TagPlaceholder tag)
    {
        if (EditableSet is not { } set)
        {
            return;
        }

        set.AddSelectedTags(tag);
        await set.AddOrReplaceTag(tag, CurrentFilter);
    }

    private async Task CloneTag(IReportRow row)
    {
        if (EditableSet is not { } set)
        {
            return;
        }

        var clone = set.CloneSelectedTag(row);
        await set.AddOrReplaceTag(clone, CurrentFilter);
    }

    private void ResetTags()
    {
        if (EditableSet is not { } set)
        {
            return;
        }

        foreach (var row in set.ReportRowsSource.Items.Where(r => r.ParentRow == null).ToArray())
        {
            set.RemoveRowFromReport(row);
        }

        set.ClearSelectedTags();
    }
}
