/*
 * Modal offering edit, clone, delete and tags-by-games actions for one report row. OnNavigatedTo
 * stores the row and the read-only flag and must run before any command, since each command reads
 * the stored row. Every action hands the row, or a filter state built from its expression, to a
 * provider and closes the modal through OnCancel.
 */
using System.Windows.Input;
using Avalonia.Threading;
using ReactiveUI;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Model.Reporting;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.ReportGrid;

[CacheableViewModel(IsCached = false, AllowDispose = true)]
public class ReportRowEditViewModel : ModalViewModelBase<bool>, INavigationTargetAsync<ReportRowArgs>
{

    private readonly IAppNavigationStateProvider _navigationStateProvider;
    private readonly ITagsStateProvider _tagsStateProvider;
    private readonly IAppModalsService _modalsService;
    
    private IReportRow _contextRow;
    private string _raportName;
    private bool _isReadOnly;

    public ReportRowEditViewModel(
        IAppNavigationStateProvider navigationStateProvider,
        ITagsStateProvider tagsStateProvider,
        IAppModalsService modalsService)
        : base("Report's options")
    {
        _navigationStateProvider = navigationStateProvider;
        _tagsStateProvider = tagsStateProvider;
        _modalsService = modalsService;

        EditRowCommand = ReactiveCommand.Create(EditRow);
        CloneRowCommand = ReactiveCommand.Create(CloneRow);
        DeleteRowCommand = ReactiveCommand.Create(DeleteRow);
        OpenTagsByGamesCommand = ReactiveCommand.CreateFromTask(OpenTagsByGames);
    }

    public Task OnNavigatedTo(ReportRowArgs editArgs)
    {
        IReportRow reportRow = editArgs.ReportRow;

        IsReadOnly = editArgs.IsReadOnly;
        // A null expression name becomes an empty string, and surrounding whitespace is trimmed.
        RaportName = reportRow.Expression.Name?.Trim() ?? string.Empty;
        _contextRow = reportRow;

        return Task.CompletedTask;
    }

    public ICommand EditRowCommand { get; }

    public ICommand CloneRowCommand { get; }

    public ICommand DeleteRowCommand { get; }

    public ICommand OpenTagsByGamesCommand { get; }

    public bool IsReadOnly
    {
        get => _isReadOnly;
        private set => this.RaiseAndSetIfChanged(ref _isReadOnly, value);
    }

    public string RaportName
    {
        get => _raportName;
        private set => this.RaiseAndSetIfChanged(ref _raportName, value);
    }

    private void EditRow()
    {
        // Editing opens the query builder seeded with the row's expression instead of changing the
        // row here.
        TagFiltersState status = new TagFiltersState(_contextRow.Expression);
        _navigationStateProvider.GoToTagQueryBuilder.Send(status);
        OnCancel();
    }

    private void CloneRow()
    {
        // Clone and delete send the row itself; the tag state provider carries out the change.
        _tagsStateProvider.CloneTag.Send(_contextRow);
        OnCancel();
    }

    private void DeleteRow()
    {
        _tagsStateProvider.RemoveTag.Send(_contextRow);
        OnCancel();
    }

    private async Task OpenTagsByGames()
    {
        // The modal closes before the tags-by-games modal opens, and the open call is dispatched
        // to the UI thread.
        OnCancel();
        await Dispatcher.UIThread.InvokeAsync(() => _modalsService.OpenTagsByGames());
    }
}
