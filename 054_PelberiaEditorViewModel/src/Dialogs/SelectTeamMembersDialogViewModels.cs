/*
 * Builds the team-member picker used for sharing: a dialog view model hosts one tab that lists
 * team members and lets the user move them into a result list, giving each chosen member a Viewer
 * or Editor permission. The tab keeps a permission dictionary and a cache of row view models, both
 * keyed by user id, and rebuilds SelectedMemberEntries from ResultItems after each add or remove.
 * Initialize seeds the results from the incoming ShareWithSelection, and GetShareWithSelection
 * turns results and permissions back into viewer and editor lists. The dialog enables Accept once
 * results change after initialization or a permission changes.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using Pelberia.Data;
using DynamicData;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Services.TeamMemberLabeling;
using Pelberia.Editor.ViewModel.ViewModel.TeamMemberLabeling;
using LanvaLix.Security;
using ReactiveUI;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// Adds a per-member share permission to the team member selection, plus label-based bulk picking
/// and bulk permission setting.
/// </summary>
public class NamedTeamMembersSelectionTabViewModel : TeamMembersSelectionTabViewModel
{
    /// <summary>
    /// Read in Initialize to preselect members and in GetShareWithSelection to keep users who are
    /// not listed in this tab.
    /// </summary>
    private readonly ShareWithSelection _currentSelection;
    
    /// <summary>
    /// These three flags are computed on read; bindings only see new values when
    /// NotifyBulkSharePermissionPropertiesChanged raises them.
    /// </summary>
    public bool IsBulkSharePermissionVisible => ResultItemsCount > 0;

    /// <summary>
    /// True only when every result member has Viewer recorded; with two Viewers and one Editor,
    /// this flag and the Editor flag are both false.
    /// </summary>
    public bool IsBulkSharePermissionViewer =>
        ResultItemsCount > 0 &&
        ResultItems.Items.All(member => _permissions.TryGetValue(member.User.Id, out var permission) &&
                                        permission == TeamMemberSharePermission.Viewer);

    public bool IsBulkSharePermissionEditor =>
        ResultItemsCount > 0 &&
        ResultItems.Items.All(member => _permissions.TryGetValue(member.User.Id, out var permission) &&
                                        permission == TeamMemberSharePermission.Editor);
    
    /// <summary>
    /// Applies one permission to every current result member through SetAllSharePermission.
    /// </summary>
    public ReactiveCommand<TeamMemberSharePermission, Unit> SetAllSharePermissionCommand { get; }

    /// <summary>
    /// Raised only when an existing member's permission actually changes, not when members are
    /// added or removed.
    /// </summary>
    public event EventHandler? PermissionChanged;
    
    /// <summary>
    /// Holds one entry per member in ResultItems, added in Initialize or AddToResults and removed
    /// in RemoveFromResults; SyncSelectedMemberEntries indexes it directly, so a result member
    /// without an entry would throw KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<string, TeamMemberSharePermission> _permissions = new();
    /// <summary>
    /// Caches row view models so a member keeps the same row across rebuilds; dropped with the
    /// permission when the member is removed.
    /// </summary>
    private readonly Dictionary<string, SelectedTeamMemberEntryViewModel> _entryViewModels = new();

    /// <summary>
    /// Rebuilt in ResultItems order by SyncSelectedMemberEntries.
    /// </summary>
    public ObservableCollection<SelectedTeamMemberEntryViewModel> SelectedMemberEntries { get; } = new();
    
    public TeamMemberLabelSelectionViewModel TeamMemberLabelPick { get; }

    public NamedTeamMembersSelectionTabViewModel(AppBroker appBroker,
        InfrastructureBroker infrastructureBroker,
        ContextBroker contextBroker,
        TeamMemberLabelsViewModel teamMemberLabelsViewModel,
        ITeamMembersLabelService teamMembersLabelService,
        ShareWithSelection currentSelection)
        : base(appBroker, infrastructureBroker, contextBroker, teamMemberLabelsViewModel, teamMembersLabelService)
    {
        _currentSelection = currentSelection;
        // Picking labels moves each available member carrying any picked label into the results,
        // one TransferToResultCommand call per member; members already in the results are skipped.
        TeamMemberLabelPick = new TeamMemberLabelSelectionViewModel(
            infrastructureBroker,
            appBroker,
            contextBroker,
            teamMembersLabelService,
            teamMemberLabelsViewModel)
        {
            OnPickLabels = (labels) =>
            {
                var selectedLabelIds = labels.Select(x => x.Id).ToHashSet();
                AllAvailableItems.Items
                    .Where(member => member.Labels.Any(label => selectedLabelIds.Contains(label.Id)))
                    .Where(member => ResultItems.Items.All(x => x.User.Id != member.User.Id))
                    .ForEach(member => TransferToResultCommand.Execute(member));
            }
        };
        // When labels change for some users, only the matching available members refresh; ids with
        // no available member are ignored.
        teamMembersLabelService.TeamMemberLabelUpdated.Subscribe((userIds) =>
        {
            userIds.Select(userId => AllAvailableItems.Items.FirstOrDefault(x => x.User.Id == userId))
                .Where(member => member != null).ForEach(member => member!.RefreshLabels());
        }).DisposeWith(_disposables);
        
        
        // Each time AllAvailableItems is replaced, every member in the new list refreshes its
        // labels.
        this.WhenAnyValue(x => x.AllAvailableItems).Subscribe((allAvailableItems) =>
        {
            allAvailableItems.Items.ForEach(member => member.RefreshLabels());
        }).DisposeWith(_disposables);

        SetAllSharePermissionCommand = ReactiveCommand.Create<TeamMemberSharePermission>(SetAllSharePermission);
    }
    
    public ShareWithSelection GetShareWithSelection()
    {
        // The result keeps the order of ResultItems, followed by users from the current selection
        // that are not available here; a member with no recorded permission appears in neither list.
        var availableIds = AllAvailableItems.Items.Select(member => member.User.Id).ToHashSet();
        // Editors from the incoming selection that this tab does not list are kept as editors, and
        // their ids are kept out of the viewers, so an unlisted user named in both lists comes
        // back only as Editor; with incoming Editors {A} and Viewers {A, B}, neither listed here,
        // the result is editors [A] and viewers [B].
        var unlistedEditors = _currentSelection.Editors.Where(x => !availableIds.Contains(x.Id)).ToList();
        var unlistedEditorIds = unlistedEditors.Select(x => x.Id).ToHashSet();

        var viewers = ResultItems.Items.Where(member =>
            _permissions.TryGetValue(member.User.Id, out var permission) &&
            permission == TeamMemberSharePermission.Viewer).Select(member => member.User)
            .Concat(_currentSelection.Viewers.Where(x => !availableIds.Contains(x.Id) && !unlistedEditorIds.Contains(x.Id)))
            .ToArray();

        var editors = ResultItems.Items.Where(member =>
            _permissions.TryGetValue(member.User.Id, out var permission) &&
            permission == TeamMemberSharePermission.Editor).Select(member => member.User)
            .Concat(unlistedEditors)
            .ToArray();

        return new ShareWithSelection(viewers, editors);
    }

    /// <summary>
    /// The base is awaited first because the loop below reads AllAvailableItems.
    /// </summary>
    public override async Task Initialize()
    {
        await base.Initialize();
        
        // Users in the current selection who are not in AllAvailableItems, for example team
        // members missing a first or last name, are not shown here; GetShareWithSelection keeps
        // their existing share.
        var editorIds = _currentSelection.Editors.Select(x => x.Id).ToHashSet();
        var viewerIds = _currentSelection.Viewers.Select(x => x.Id).ToHashSet();
        var toSelect = new List<TeamMemberViewModel>();

        foreach (var member in AllAvailableItems.Items)
        {
            // Editor takes priority: a user in both incoming lists is recorded as Editor and the
            // continue skips the viewer check.
            if (editorIds.Contains(member.User.Id))
            {
                _permissions[member.User.Id] = TeamMemberSharePermission.Editor;
                toSelect.Add(member);
                continue;
            }
            
            if (viewerIds.Contains(member.User.Id))
            {
                _permissions[member.User.Id] = TeamMemberSharePermission.Viewer;
                toSelect.Add(member);
            }
        }

        if (toSelect.Count > 0)
        {
            // Calls the base method, not the override, so the permissions just recorded are used
            // as they are; the row list then has to be synced here.
            base.AddToResults(toSelect);
            SyncSelectedMemberEntries();
        }
    }

    /// <summary>
    /// Skips items already in the results; when nothing is new it returns before syncing or raising
    /// any notification.
    /// </summary>
    protected override void AddToResults(IEnumerable<TeamMemberViewModel> items)
    {
        var itemsToAdd = items.Where(item => !ResultItems.Items.Contains(item)).ToList();
        if (itemsToAdd.Count == 0)
        {
            return;
        }
        
        foreach (var item in itemsToAdd)
        {
            // TryAdd gives new members the default Viewer but keeps any permission already
            // recorded for that id.
            _permissions.TryAdd(item.User.Id, TeamMemberSharePermission.Viewer);
        }
        base.AddToResults(itemsToAdd);
        SyncSelectedMemberEntries();
    }

    /// <summary>
    /// Permission and cached row are dropped before the base removal, so a member added again
    /// starts over as Viewer with a fresh row.
    /// </summary>
    protected override void RemoveFromResults(IEnumerable<TeamMemberViewModel> items)
    {
        var removedIds = items.Select(x => x.User.Id).ToList();
        foreach (var id in removedIds)
        {
            _permissions.Remove(id);
            _entryViewModels.Remove(id);
        }
        base.RemoveFromResults(items);
        SyncSelectedMemberEntries();
    }
    
    /// <summary>
    /// Does nothing for a member with no recorded permission, which means one not in the results,
    /// or when the value is unchanged; otherwise it updates the dictionary, the row's displayed
    /// value, PermissionChanged and the bulk flags, in that order.
    /// </summary>
    private void SetMemberPermission(TeamMemberViewModel member, TeamMemberSharePermission permission)
    {
        if (!_permissions.TryGetValue(member.User.Id, out var currentPermission) ||
            currentPermission == permission)
        {
            return;
        }

        _permissions[member.User.Id] = permission;
        if (_entryViewModels.TryGetValue(member.User.Id, out var entryViewModel))
        {
            entryViewModel.SetPermission(permission);
        }

        PermissionChanged?.Invoke(this, EventArgs.Empty);
        NotifyBulkSharePermissionPropertiesChanged();
    }
    
    /// <summary>
    /// Iterates a copy of the results; each member that changes raises its own PermissionChanged,
    /// so switching three Viewers to Editor raises three events and members already at the target
    /// raise none.
    /// </summary>
    private void SetAllSharePermission(TeamMemberSharePermission permission)
    {
        foreach (var member in ResultItems.Items.ToList())
        {
            SetMemberPermission(member, permission);
        }
    }

    private void NotifyBulkSharePermissionPropertiesChanged()
    {
        this.RaisePropertyChanged(nameof(IsBulkSharePermissionVisible));
        this.RaisePropertyChanged(nameof(IsBulkSharePermissionViewer));
        this.RaisePropertyChanged(nameof(IsBulkSharePermissionEditor));
    }

    /// <summary>
    /// Clears and refills the bound list in ResultItems order, reusing cached rows and pushing the
    /// current permission into them; new rows get callbacks bound to their member for permission
    /// changes and removal.
    /// </summary>
    private void SyncSelectedMemberEntries()
    {
        SelectedMemberEntries.Clear();
        foreach (var member in ResultItems.Items)
        {
            if (!_entryViewModels.TryGetValue(member.User.Id, out var entryViewModel))
            {
                var currentPermission = _permissions[member.User.Id];
                entryViewModel = new SelectedTeamMemberEntryViewModel(
                    member,
                    currentPermission,
                    newPermission => SetMemberPermission(member, newPermission),
                    () => RemoveFromResultCommand.Execute(member));
                _entryViewModels[member.User.Id] = entryViewModel;
            }
            else
            {
                entryViewModel.SetPermission(_permissions[member.User.Id]);
            }

            SelectedMemberEntries.Add(entryViewModel);
        }

        NotifyBulkSharePermissionPropertiesChanged();
    }
}

/// <summary>
/// One row of the selected-members list; the row does not change its own Permission when
/// SetPermissionCommand runs, it forwards to the owner, which pushes the accepted value back
/// through SetPermission.
/// </summary>
public class SelectedTeamMemberEntryViewModel : ReactiveObject
{
    private TeamMemberSharePermission _permission;
    
    public TeamMemberViewModel Member { get; }
    
    public TeamMemberSharePermission Permission
    {
        get => _permission;
        // RaiseAndSetIfChanged raises PropertyChanged only when the value differs.
        private set => this.RaiseAndSetIfChanged(ref _permission, value);
    }
    
    public ReactiveCommand<TeamMemberSharePermission, Unit> SetPermissionCommand { get; }
    
    public System.Windows.Input.ICommand RemoveCommand { get; }
    
    public SelectedTeamMemberEntryViewModel(
        TeamMemberViewModel member,
        TeamMemberSharePermission permission,
        Action<TeamMemberSharePermission> onPermissionChanged,
        Action removeAction)
    {
        Member = member;
        _permission = permission;
        SetPermissionCommand = ReactiveCommand.Create<TeamMemberSharePermission>(onPermissionChanged);
        RemoveCommand = ReactiveCommand.Create(removeAction);
    }
    
    public void SetPermission(TeamMemberSharePermission permission)
    {
        Permission = permission;
    }
}

/// <summary>
/// Dialog with a single team-members tab; its result counts as valid only after the user has
/// changed something.
/// </summary>
public class SelectTeamMembersDialogViewModel : SelectionDialogViewModel
{
    public const TeamMemberSharePermission DefaultSharePermission = TeamMemberSharePermission.Viewer;
    private readonly IDependencyInjectionContainer _diContainer;
    private readonly ShareWithSelection _currentSelection;
    private bool _isDirty = false;

    /// <summary>
    /// Never reset to false in this class, so once any change is seen Accept stays enabled.
    /// </summary>
    public override bool HasValidResult => _isDirty;

    /// <summary>
    /// Null when no tab of this type exists, in which case GetShareWithSelection returns empty
    /// lists.
    /// </summary>
    public NamedTeamMembersSelectionTabViewModel? TeamMembersTab => Tabs.OfType<NamedTeamMembersSelectionTabViewModel>().FirstOrDefault();

    public SelectTeamMembersDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker, 
        IDependencyInjectionContainer diContainer,
        ShareWithSelection currentSelection)
        : base(infrastructureBroker, appBroker)
    {
        Title = "Select Team Members";
        MaxWidth = 700;
        _diContainer = diContainer;
        _currentSelection = currentSelection;
        ShowEmptyGroupPlaceholder = true;
    }

    public ShareWithSelection GetShareWithSelection()
    {
        return TeamMembersTab?.GetShareWithSelection() ?? new ShareWithSelection(Array.Empty<UserRef>(), Array.Empty<UserRef>());
    }
    
    public override async Task Initialize()
    {
        await base.Initialize();

        // Every tab of this type in Tabs marks the dialog dirty when a member's permission
        // changes.
        foreach (var t in Tabs.OfType<NamedTeamMembersSelectionTabViewModel>())
        {
            t.PermissionChanged += OnTeamMemberPermissionChanged;
        }
    }
    
    
    protected override IEnumerable<ISelectionTabViewModel> GetAllTabs()
    {
        // The argument name must match the tab constructor's currentSelection parameter for the
        // container to pass the incoming selection in.
        yield return _diContainer.CreateInstance<NamedTeamMembersSelectionTabViewModel>(("currentSelection", _currentSelection));
    }

    protected override void OnTabResultItemsChanged((object Sender, System.ComponentModel.PropertyChangedEventArgs PropertyChangedEventArgs) obj)
    {
        base.OnTabResultItemsChanged(obj);
        // Changes reported while the tab's IsInitializing is true, such as seeding from the
        // current selection, are not counted as user edits.
        if (obj.Sender is NamedTeamMembersSelectionTabViewModel { IsInitializing: false })
        {
            _isDirty = true;
            AcceptCommand.RaiseCanExecuteChanged();
        }
    }

    private void OnTeamMemberPermissionChanged(object? sender, EventArgs e)
    {
        _isDirty = true;
        AcceptCommand.RaiseCanExecuteChanged();
    }
}

/// <summary>
/// Lists team members for selection; new members cannot be created or edited, so every edit hook
/// throws.
/// </summary>
public class TeamMembersSelectionTabViewModel : SelectionTabViewModel<TeamMemberViewModel, string>
{
    private readonly TeamMemberLabelsViewModel _teamMemberLabelsViewModel;
    private readonly ITeamMembersLabelService _teamMembersLabelService;
    private readonly IUserContext _userContext;

    public override string PluralName => "Team Members";
    public override string SingularName => "Team Member";
    public override bool CanAddNewItems => false;

    public TeamMembersSelectionTabViewModel(AppBroker appBroker, InfrastructureBroker infrastructureBroker, ContextBroker contextBroker,
        TeamMemberLabelsViewModel teamMemberLabelsViewModel,
        ITeamMembersLabelService teamMembersLabelService)
        : base(appBroker, infrastructureBroker, contextBroker)
    {
        _teamMemberLabelsViewModel = teamMemberLabelsViewModel;
        _teamMembersLabelService = teamMembersLabelService;
        _userContext = contextBroker.UserContext;
    }

    protected override string GetSortingFieldName() => nameof(TeamMemberViewModel.FullName);

    protected override string GetDisplayText(TeamMemberViewModel? item) => item?.FullName ?? string.Empty;

    protected override Task<IEnumerable<TeamMemberViewModel>> GetAllAvailableItems()
    {
        // Only members with a non-blank first and last name are offered; a null TeamMembers list
        // gives an empty result.
        var users = _userContext.Current.TeamMembers?.Where(x => !string.IsNullOrWhiteSpace(x.First) && !string.IsNullOrWhiteSpace(x.Last)) ?? Array.Empty<UserRef>();
        // The projection is deferred, so each enumeration of the returned sequence creates new
        // TeamMemberViewModel instances.
        return Task.FromResult(users.Select(x =>
            new TeamMemberViewModel(x, _teamMemberLabelsViewModel, _teamMembersLabelService)));
    }

    protected override bool FilterItem(string filterText, TeamMemberViewModel teamMember)
    {
        // An empty filter matches everyone; otherwise the match is case-insensitive on the full
        // name or the label text, so "des" matches a member labelled "Design".
        return string.IsNullOrEmpty(filterText)
               || teamMember.FullName.Contains(filterText, StringComparison.InvariantCultureIgnoreCase)
               || teamMember.LabelInfo.Contains(filterText, StringComparison.InvariantCultureIgnoreCase);
    }

    protected override Task<TeamMemberViewModel?> CreateNewItem(string newName)
    {
        // Reachable only if adding is attempted, which CanAddNewItems being false is meant to
        // prevent.
        throw new NotSupportedException("You can't add new team members");
    }

    protected override TeamMemberViewModel? GetExistingItem(string newName)
    {
        throw new NotSupportedException("You can't add new team members");
    }

    protected override string? GetValidationError(string newValue, TeamMemberViewModel? editingItem)
    {
        throw new NotSupportedException("You can't add or edit new team members");
    }

    protected override string GetEditValue(TeamMemberViewModel item)
    {
        throw new NotSupportedException("You can't add or edit new team members");
    }

    protected override void SetEditedValue(TeamMemberViewModel item, string newValue)
    {
        throw new NotSupportedException("You can't add or edit new team members");
    }
}
