/*
 * Maintains a most-recent-first list of up to 10 opened items, stored in the user's view options.
 * The list is filled only when configuration raises Loaded and stays empty until then. Add and
 * reopen-failure events are handled on the UI thread. An add moves the item to the front, and a
 * failed reopen shows a message and then drops the item; each of these then saves the whole list.
 * Reopen itself only publishes an event.
 */
using System.Collections.Immutable;
using ReactiveUI;
using System.Reactive.Linq;

using DynamicData;
using DynamicData.Binding;

using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Services;

public class RecentlyOpenItemsService : ServiceWithEvents, IRecentlyOpenItemsService
{
    private const int LimitCount = 10;

    private readonly SourceList<RecentlyOpenItem> _recentlyOpenItems = new();
    private readonly Editor.Services.Interfaces.IUserConfigurationService _userConfigurationService;
    private readonly IDialogService _dialogService;

    public RecentlyOpenItemsService(InfrastructureBroker infrastructureBroker, ContextBroker contextBroker) : base(infrastructureBroker.EventManager)
    {
        _dialogService = infrastructureBroker.DialogService;
        _userConfigurationService = contextBroker.UserConfigurationService;

        Observable.FromEventPattern(h => _userConfigurationService.Loaded += h, h => _userConfigurationService.Loaded -= h)
            .ObserveOnUI()
            .Subscribe(_ =>
            {
                // The stored list is copied as it is, without the 10-item trim that later adds
                // apply.
                var storedRecentlyOpenItemsList = _userConfigurationService.Options.Current.ViewOptions.RecentlyOpenItemsList ?? ImmutableList<RecentlyOpenItem>.Empty;
                _recentlyOpenItems.Edit(u =>
                {
                    u.Clear();
                    foreach (var item in storedRecentlyOpenItemsList)
                    {
                        u.Add(item);
                    }
                });
            })
            .DisposeWith(Disposables);

        EventsManager.GetEvent<AddRecentlyOpenedItemEvent>()
            .SubscribeAsync(OnAddRecentlyOpenedItem, ThreadOption.UIThread)
            .DisposeWith(Disposables);

        EventsManager.GetEvent<RecentlyOpenedItemReopenFailedEvent>()
            .SubscribeAsync(OnRecentlyOpenedItemReopenFailed, ThreadOption.UIThread)
            .DisposeWith(Disposables);
    }

    public IObservable<IChangeSet<RecentlyOpenItem>> Connect()
    {
        return _recentlyOpenItems.Connect();
    }

    public void Reopen(RecentlyOpenItem item)
    {
        EventsManager.GetEvent<ReopenRecentlyOpenedItemEvent>().Publish(new RecentlyOpenedItemEventArgs(item));
    }

    private async Task OnAddRecentlyOpenedItem(RecentlyOpenedItemEventArgs args)
    {
        _recentlyOpenItems.Edit(u =>
        {
            // Removing first moves an item that is already present to the front instead of listing
            // it twice. The loop then trims from the end, so an eleventh distinct item pushes out
            // the oldest.
            u.Remove(args.Item);
            u.Insert(0, args.Item);
            while (u.Count > LimitCount)
            {
                u.RemoveAt(u.Count - 1);
            }
        });

        await Save();
    }

    private async Task OnRecentlyOpenedItemReopenFailed(RecentlyOpenedItemEventArgs args)
    {
        // The item is removed and the list saved only after the message box task completes.
        await _dialogService.MessageBoxAsync("Failed to open recent item", args.Item.Name + Environment.NewLine + "was not found.");

        _recentlyOpenItems.Edit(u =>
        {
            u.Remove(args.Item);
        });

        await Save();
    }

    private async Task Save()
    {
        // An immutable snapshot of the current items goes into the options before SaveViewOptions
        // persists them.
        _userConfigurationService.Options.Current.Update(x =>
        {
            x.RecentlyOpenItemsList = _recentlyOpenItems.Items.ToImmutableList();
        });

        await _userConfigurationService.SaveViewOptions();
    }
}
