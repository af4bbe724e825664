/*
 * Lists edits that have been deleted, lets the user filter them by words of their titles, and
 * restores the selected ones. Rows come from the data provider, are built by the row factory and
 * are written into the base class's item list in one batched edit. Any refresh-edits event reloads
 * the list, and a restore raises that event after every attempt, successful or not, so the pane
 * reloads itself. Sort choices are kept in user configuration, and logout empties the displayed
 * list.
 */
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Serilog;
using Pelberia.Client;
using Pelberia.Client.Skia.Services;
using Pelberia.Controls;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services.Configuration;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Security;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Panels;

public class DeletedEditsPaneViewModel : DataPanelBaseViewModel<DeletedEditRowViewModel>, IContextMenuProvider, IAppActionTarget, IPaneDescriptor
{
    private readonly EditRowFactory _editRowFactory;
    private readonly ObservableAsPropertyHelper<bool> _isOnline;
    /// <summary>
    /// Rows are keyed by EditId, so adding a row whose id is already present replaces it rather
    /// than duplicating it.
    /// </summary>
    private readonly SourceCache<DeletedEditRowViewModel, string> _deletedEdits = new(o => o.EditId);

    public DeletedEditsPaneViewModel(PanelPlacement placement, AppBroker appBroker, ContextBroker contextBroker, InfrastructureBroker infrastructureBroker, DataBroker dataBroker, EditRowFactory editRowFactory, IFilterOptionsProviderFactory filterOptionsProviderFactory)
        : base(placement, appBroker, infrastructureBroker, dataBroker)
    {
        _editRowFactory = editRowFactory;
        FilterOptionsProvider = filterOptionsProviderFactory.ForView(PresentationViewType.Edits);
        Header.Title = "Deleted Edits";
        Header.IconResourceName = "Restore20";
        IsHeaderBarVisible = false;
        // When no sort is saved, or the saved list is empty, rows sort by "Updated"; any later
        // change is written back to DeletedEditsSortDescriptions.
        ItemsProxy.ConfigureListProxySortingRestorer(
                contextBroker.UserConfigurationService,
                gridSortOptions => gridSortOptions.DeletedEditsSortDescriptions.OrDefaultIfNullOrEmpty(() =>
                    new List<SortDescription> { new("Updated") }),
                (gridSortOptions, sorting) => gridSortOptions.DeletedEditsSortDescriptions = sorting,
                InfrastructureBroker.SchedulerProvider)
            .DisposeWith(Disposables)
            .RestoreSorting();
        

        // The handler runs on the UI thread and awaits a full reload through Refresh.
        EventManager.GetEvent<RefreshEditsEvent>()
            .SubscribeAsync(RefreshEditsEventHandler, ThreadOption.UIThread)
            .DisposeWith(Disposables);

        EventManager.GetEvent<ApplicationLogoutEvent>()
            .Subscribe(ApplicationLogoutEventHandler)
            .DisposeWith(Disposables);

        // The search box runs it with its text, which a parameterless ReactiveCommand refuses.
        FilterCommand = InfrastructureBroker.MvvmManager.CreateCommand(DoFilter);
        
        // The command is enabled only while at least one row is selected, because the selection
        // count is observed through WhenAnyValue.
        RestoreCommand = ReactiveCommand.CreateFromTask(
            DoRestore,
            this.WhenAnyValue(vm => vm.SelectedItems.Count, count => count > 0)).DisposeWith(Disposables);

        _isOnline = Online.ServiceStatus
            .ToProperty(this, o => o.IsOnline)
            .DisposeWith(Disposables);

        // Keeps ItemsSourceList in step with the keyed cache.
        _deletedEdits.Connect()
            .PopulateIntoSourceList(ItemsSourceList)
            .DisposeWith(Disposables);

        // The first load starts without being awaited, so the constructor returns at once; a
        // failure is only logged.
        Refresh().Forget(ex => Log.Error(ex, "Refresh failed"));
    }

    public override IEnumerable<ContextMenuItemViewModel> ContextMenuItems
    {
        get
        {
            yield return new ContextMenuItemViewModel(
                "Close", CloseByUserCommand, null, null, null, true);
        }
    }

    public IEnumerable<ContextMenuItemViewModel> MenuItems
    {
        get
        {
            yield return new ContextMenuItemViewModel("Restore Edit", RestoreCommand, null, null, null, true)
            {
                IconResourceName = "Restore20"
            };
        }
    }

    /// <summary>
    /// MenuItems always yields exactly one entry, so this is always true.
    /// </summary>
    public bool CanShowMenu => MenuItems.Any();

    public override PanelDescriptor GetDescriptor()
    {
        return new PanelDescriptor(Placement)
        {
            Id = PanelId.GetHashCode(),
            PlaylistType = new PlaylistType()
        };
    }

    /// <summary>
    /// Any change of selection activates the pane, which then announces whether anything is
    /// selected.
    /// </summary>
    protected override void OnSelectedItemsChanged()
    {
        Activate();
    }

    public override void Activate()
    {
        base.Activate();

        RaiseActivePanelChangedEvent(HasSelection);
    }

    private async Task RefreshEditsEventHandler(EditTypeEventArgs arg)
    {
        await Refresh();
    }

    private void ApplicationLogoutEventHandler(EventArgs obj)
    {
        ItemsSourceList.Clear();
    }

    private async Task Refresh()
    {
        await WithBusy(async () =>
        {
            SendStatusUpdate("Loading Deleted Edits...");
            var deletedEdits = await DataProvider.Edits.GetDeletedEdits();
            // All rows are built before the list is touched, so the edit below is just one Clear
            // plus one AddRange.
            var editsViewModels = deletedEdits.Select(e => _editRowFactory.CreateDeleted(e)).ToArray();
            // With notifications suspended, the proxy sees one change instead of a clear and then
            // an add; the using block ends the suspension even if the edit throws.
            using (ItemsProxy.SuspendNotifications())
            {
                ItemsSourceList.Edit(list =>
                {
                    list.Clear();
                    list.AddRange(editsViewModels);
                });
            }
        });
    }

    protected override Func<DeletedEditRowViewModel, bool> GetFilter()
    {
        // An empty or null filter keeps every row; otherwise a row stays when any word of its
        // Title starts with the filter text, and a null Title counts as empty text.
        return (edit) =>
            string.IsNullOrEmpty(FilterText) || (edit.Title ?? string.Empty).AnyWordStartsWith(FilterText);
    }

    private async Task DoRestore()
    {
        // The ids are copied before the await, so a selection change during the restore does not
        // alter the request.
        var editIds = SelectedItems.Select(e => e.EditId).ToArray();
        try
        {
            await DataAggregator.Edits.Restore(editIds);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Could not restore edits");
            SendStatusUpdate("Failed to restore edits");
            await DialogService.MessageBoxAsync("Synergy Editor Error", "Failed to restore edit(s)");
        }
        // This is raised after both success and failure, so the reload shows whatever the server
        // now holds.
        EventManager.Raise<RefreshEditsEvent, EditTypeEventArgs>(new EditTypeEventArgs());
    }

    public bool IsOnline => _isOnline.Value;

    public ICommand RestoreCommand { get; }
    public ICommand FilterCommand { get; }
    public IFilterOptionsProvider FilterOptionsProvider { get; }

    public override bool Execute(ActionKeys action, HotKey key)
    {
        // The pane handles no app actions; returning false leaves each one unhandled here.
        return false;
    }
}
