/*
 * Tracks edits of live games in a cache keyed by game Iid, with one LiveGameSubscription per game.
 * Registering an edit that is flagged live and has a game Iid adds it to that game's subscription
 * and returns the subscription as the disposable, while every other edit gets Disposable.Empty.
 * IsGameComplete answers from the cache alone and returns null for a game that has no
 * subscription. SetGameCompleted marks the subscription complete and stores the completed flag on
 * each registered edit that lacks it, blocking the caller until that finishes.
 */
using System.Reactive.Disposables;
using System.Collections.Concurrent;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Data.Queries;
using Pelberia.Data.Commands;
using Pelberia.Editor.Infrastructure.Data.Abstract;

namespace Pelberia.Editor.Infrastructure.Services.Content;

public class LiveGameService(IDataProvider dataProvider, IDataAggregator dataAggregator) : ILiveGameService
{
    private readonly RefCountCache<uint, LiveGameSubscription> _liveGameCache = new();

    public IDisposable RegisterLiveGameObserver(CustomerEditState edit)
    {
        if (!ExtendedDataKeys.GetIsLiveGame(edit))
            return Disposable.Empty;
        var gameIid = ExtendedDataKeys.GetGameIid(edit);
        if (!gameIid.HasValue)
            return Disposable.Empty;
        return RegisterLiveGameObserver(edit, gameIid.Value);
    }

    public bool? IsGameComplete(uint gameIid)
    {
        if (_liveGameCache.TryGetValue(gameIid, out var subscription))
        {
            return subscription.IsCompleted;
        }
        return null;
    }

    public void SetGameCompleted(uint gameIid)
    {
        if (_liveGameCache.TryGetValue(gameIid, out var subscription))
        {
            // Wait blocks until every edit has been handled; failures are caught and logged
            // inside, so none reach the caller.
            NotifyGameCompleted(subscription)
                .Wait();
        }
    }

    private IDisposable RegisterLiveGameObserver(CustomerEditState edit, uint gameIid)
    {
        // The factory runs only when the Iid has no entry and adds the edit itself, so for a new
        // subscription the next call changes nothing, since adding is keyed by edit.
        var liveGameSubscription = _liveGameCache.GetOrAdd(gameIid, () => CreateLiveGameChangesObservable(edit));
        liveGameSubscription.TryAddEdit(edit);
        return liveGameSubscription;
    }

    private static LiveGameSubscription CreateLiveGameChangesObservable(CustomerEditState edit)
    {
        LiveGameSubscription subscription = new();
        subscription.TryAddEdit(edit);

        // The first edit's stored completion flag seeds the subscription, and edits registered
        // later do not change it.
        if (ExtendedDataKeys.GetIsLiveGameCompleted(edit))
        {
            subscription.IsCompleted = true;
        }
        return subscription;
    }

    private async Task NotifyGameCompleted(LiveGameSubscription subscription)
    {
        try
        {
            // The flag is set before any write, so IsGameComplete reports true even when storing
            // the flag fails.
            subscription.IsCompleted = true;
            foreach (var edit in subscription.GetEdits())
            {
                if (!ExtendedDataKeys.GetIsLiveGameCompleted(edit))
                {
                    // The edit is fetched again and the flag is set on that fetched copy, not on
                    // the registered instance that the check above reads.
                    var updatedEdit = await dataProvider.Edits.Get(edit.Data.Id, CancellationToken.None);
                    ExtendedDataKeys.SetIsLiveGameCompleted(updatedEdit, true);
                    await dataAggregator.Edits.Update(updatedEdit);
                }
            }
        }
        catch (Exception e)
        {
            // The first failure ends the loop, so the edits after it keep their stored flag unset.
            Pelberia.Data.Logger.Warning(e, "Failed to get live data for game");
        }
    }
}

internal class LiveGameSubscription : CacheObject
{
    /// <summary>
    /// Used as a concurrent set of edits, and the int value is always 0.
    /// </summary>
    private readonly ConcurrentDictionary<CustomerEditState, int> _edits = new();

    public bool IsCompleted;

    public void TryAddEdit(CustomerEditState edit)
    {
        _edits.TryAdd(edit, 0);
    }

    /// <summary>
    /// Returns a snapshot array, so edits added during enumeration do not affect a loop that is
    /// already running.
    /// </summary>
    public IEnumerable<CustomerEditState> GetEdits() => _edits.Keys.ToArray();
}
