using System;
using System.Reactive.Linq;
using System.Windows.Input;
using Avalonia.Controls.Selection;
using ReactiveUI;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.ReportNotificationService;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Common;
using Pelberia.Common.Services;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.Persistence;

/// <summary>
/// The saved reports page: the signed-in user's own reports ("my reports") or those shared with
/// the user, as the servers list them; the ticked (or selected) reports open again in the screen
/// of their mode, and the user's own are deleted. Its tab choice is kept in the saved report
/// state, so it stands when the page is left and opened again (the main view model clears it on
/// log out).
/// </summary>
public sealed class SavedReportsViewModel : RoutableViewModelBase, ISavedReportsViewModel
{
    private readonly ISavedReportStateProvider _savedReportState;
    private readonly IReportNotificationService _reportNotifications;
    private readonly IDataService _dataService;
    private readonly INotificationService _notifications;
    private IReadOnlyList<Report> _reports = [];
    private IReadOnlyList<SelectableModel<Report>> _orderedReports = [];
    private string[] _knownReportIds = [];
    private User? _currentUser;
    private IEnumerable<User> _users = [];
    private ShareReportModel? _shareReportModel;

    public SavedReportsViewModel(ISavedReportStateProvider savedReportState, IReportNotificationService reportNotifications,
        IDataService dataService, INotificationService notifications, IApplicationStateProvider appState)
    {
        _savedReportState = savedReportState ?? throw new ArgumentNullException(nameof(savedReportState));
        _reportNotifications = reportNotifications ?? throw new ArgumentNullException(nameof(reportNotifications));
        _dataService = dataService ?? throw new ArgumentNullException(nameof(dataService));
        _notifications = notifications ?? throw new ArgumentNullException(nameof(notifications));
        ArgumentNullException.ThrowIfNull(appState);

        appState.Changed.Select(x => x.New.User).StartWith(appState.Current.User).Subscribe(user => CurrentUser = user).DisposeWith(this);
        _reportNotifications.KnownReportIdsObservable.Subscribe(ids => KnownReportIds = ids ?? []).DisposeWith(this);
        // The share dialog closes (its changes saved or dropped): the list shows the reports' sharing again.
        _savedReportState.CloseShareReportPermissionView.Listen(this, async _ =>
        {
            ShareReportModel = null;
            await LoadAsync();
        }).DisposeWith(this);

        OpenCommand = ReactiveCommandFactory.Create(Open);
        DeleteCommand = ReactiveCommandFactory.CreateAsyncTask(DeleteAsync);
        ShareCommand = ReactiveCommandFactory.CreateAsyncTask(ShareAsync);
        SelectDeselectAllCommand = ReactiveCommandFactory.Create(() =>
        {
            var select = !AreAllSelected;
            OrderedReports.DoNow(r => r.IsSelected = select);
            this.RaisePropertyChanged(nameof(AreAllSelected));
        });
        SortReportsCommand = ReactiveCommandFactory.Create<SavedReportsColumns>(Sort);
    }

    public bool IsMyReportTab
    {
        // A tab never chosen (null) opens on "my reports".
        get => _savedReportState.SavedReportsOrdering.IsMyReportTab ?? true;
        set
        {
            var ordering = _savedReportState.SavedReportsOrdering;
            ordering.IsMyReportTab = value;
            _savedReportState.SavedReportsOrdering = ordering;
            this.RaisePropertyChanged();
            Order();
        }
    }

    public bool IsFullScreen => false;

    /// <summary>The reports of the chosen tab, in the chosen column's order.</summary>
    public IReadOnlyList<SelectableModel<Report>> OrderedReports
    {
        get => _orderedReports;
        private set => this.RaiseAndSetIfChanged(ref _orderedReports, value);
    }

    public SelectionModel<SelectableModel<Report>> SelectionModel { get; } = new() { SingleSelect = false };

    public bool AreAllSelected => OrderedReports.Any() && OrderedReports.All(r => r.IsSelected);

    /// <summary>The shared reports the user has seen (the others carry the new-report dot).</summary>
    public string[] KnownReportIds
    {
        get => _knownReportIds;
        private set => this.RaiseAndSetIfChanged(ref _knownReportIds, value);
    }

    public User? CurrentUser
    {
        get => _currentUser;
        private set => this.RaiseAndSetIfChanged(ref _currentUser, value);
    }

    /// <summary>The users of the user's team, with whom reports are shared.</summary>
    public IEnumerable<User> Users
    {
        get => _users;
        private set => this.RaiseAndSetIfChanged(ref _users, value);
    }

    /// <summary>The reports the share dialog edits the permissions of, while it is open.</summary>
    public ShareReportModel? ShareReportModel
    {
        get => _shareReportModel;
        private set => this.RaiseAndSetIfChanged(ref _shareReportModel, value);
    }

    public SortOrder OrderByReportName => OrderOf(SavedReportsColumns.ReportName);

    public SortOrder OrderBySource => OrderOf(SavedReportsColumns.Source);

    public SortOrder OrderByUserName => OrderOf(SavedReportsColumns.UserName);

    public SortOrder OrderByModifiedOn => OrderOf(SavedReportsColumns.ModifiedOn);

    /// <summary>The column the saved report state orders by; none chosen stands for the newest first.</summary>
    private SavedReportsColumns OrderByColumn => _savedReportState.SavedReportsOrdering.OrderByColumn is SavedReportsColumns.None
        ? SavedReportsColumns.ModifiedOn
        : _savedReportState.SavedReportsOrdering.OrderByColumn;

    private SortOrder OrderOf(SavedReportsColumns column) =>
        column != OrderByColumn ? SortOrder.None
        : _savedReportState.SavedReportsOrdering.OrderByColumn is SavedReportsColumns.None ? SortOrder.Descending
        : _savedReportState.SavedReportsOrdering.SortOrder;

    public ICommand OpenCommand { get; }

    public ICommand DeleteCommand { get; }

    public ICommand ShareCommand { get; }

    public ICommand SelectDeselectAllCommand { get; }

    public ICommand SortReportsCommand { get; }

    public void OnNavigateTo(IRootViewModel nextViewModel)
    {
    }

    public async void OnNavigateFrom(IRootViewModel previousViewModel) => await LoadAsync();

    /// <summary>Asks the servers for the user's reports and those shared with the user.</summary>
    internal async Task LoadAsync()
    {
        try
        {
            _reports = (await _reportNotifications.LoadReportsAsync(updateBadgeReportsCount: true)).ToArray();
        }
        catch (Exception e)
        {
            this.LogError(LogAreaBaseballClient.SavedReports, e, "Loading the saved reports failed.");
            _reports = [];
        }

        Order();
    }

    private bool IsMine(Report report) => report.User?.Id is { } id && CurrentUser is not null && (EntityId)id == CurrentUser.Id;

    private IEnumerable<SelectableModel<Report>> Picked =>
        OrderedReports.Where(r => r.IsSelected).Union(SelectionModel.SelectedItems.OfType<SelectableModel<Report>>());

    /// <summary>Opens the picked reports again in the screen of the first one's mode.</summary>
    private void Open()
    {
        var reports = Picked.Select(r => r.Model).ToArray();
        if (reports.Length == 0)
        {
            return;
        }

        // The screen that opens takes the reports in when it is navigated to.
        if (reports[0].DataFilterMode == DataFilterMode.MultiPractice)
            _savedReportState.IsMPLoadReportPending = true;
        else
            _savedReportState.IsMGLoadReportPending = true;
        _savedReportState.LoadReports.Send(reports);
    }

    /// <summary>Deletes the picked reports of the user's own, once the user confirms.</summary>
    private async Task DeleteAsync()
    {
        var ids = Picked.Select(r => r.Model).Where(IsMine).Select(r => r.Id).ToArray();
        if (ids.Length == 0 || await _notifications.ShowMessage(Resources.Core.Master.Delete + "?", Resources.Core.Master.Confirmation, MessageButtons.YesNo, MessageIcon.Question) != true)
        {
            return;
        }

        await _dataService.Reports.DeleteReports(ids);
        await LoadAsync();
    }

    /// <summary>Opens the share dialog over the ticked reports of the user's own (all of them where none is ticked).</summary>
    private async Task ShareAsync()
    {
        var mine = Picked.Select(r => r.Model).Where(IsMine).ToArray();
        if (mine.Length == 0)
        {
            mine = _reports.Where(IsMine).ToArray();
        }

        if (mine.Length == 0 || CurrentUser is null)
        {
            return;
        }

        var team = await _dataService.Teams.LoadTeamUsers();
        Users = team.Select(u => new User((EntityId)u.Id, u.Username, (EntityId)u.Team?.Id) { FirstName = u.First, LastName = u.Last }).ToArray();
        ShareReportModel = new ShareReportModel
        {
            CurrentUser = CurrentUser,
            SavedReports = mine,
            Users = Users,
            OrderByColumn = SavedReportsColumns.None,
            SortOrder = SortOrder.Descending,
        };
    }

    private void Sort(SavedReportsColumns column)
    {
        column = column is SavedReportsColumns.None ? SavedReportsColumns.ModifiedOn : column;
        // A column's first click sorts it ascending, each later click flips it; the others show no order.
        var ordering = _savedReportState.SavedReportsOrdering;
        ordering.SortOrder = OrderOf(column) == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
        ordering.OrderByColumn = column;
        _savedReportState.SavedReportsOrdering = ordering;
        this.RaisePropertyChanged(nameof(OrderByReportName));
        this.RaisePropertyChanged(nameof(OrderBySource));
        this.RaisePropertyChanged(nameof(OrderByUserName));
        this.RaisePropertyChanged(nameof(OrderByModifiedOn));
        Order();
    }

    private void Order()
    {
        var reports = _reports.Where(r => IsMine(r) == IsMyReportTab);
        Func<Report, object?> key = OrderByColumn switch
        {
            SavedReportsColumns.ReportName => r => r.Name,
            SavedReportsColumns.Source => r => r.DataFilterMode,
            SavedReportsColumns.UserName => r => r.User?.Name,
            _ => r => r.LastUpdateTime,
        };
        var descending = OrderOf(OrderByColumn) == SortOrder.Descending;
        OrderedReports = (descending ? reports.OrderByDescending(key) : reports.OrderBy(key)).Select(r => new SelectableModel<Report>(r)).ToArray();
        this.RaisePropertyChanged(nameof(AreAllSelected));
    }
}
