/*
 * Polls the backend for new assets of live games that registered edits reference, and publishes an
 * append-media event for each new asset of each edit. RegisterAssetsChangesObserver puts a
 * subscription keyed by edit and game into _assetsCache and chains a live-game observer to it. A
 * timer runs RunIteration, which groups cached subscriptions by game so each game is queried once
 * per tick. Every subscription keeps the last asset list it saw and publishes only the difference.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using Pelberia.Data;
using Pelberia.Data.Queries;
using Pelberia.Editor.Infrastructure.Data.Abstract;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Model.Events;
using LanvaLix.Sport;
using TimeSpan = System.TimeSpan;

namespace Pelberia.Editor.Infrastructure.Services.Content;

using Logger = Pelberia.Data.Logger;

public sealed class LiveVideoService : ILiveVideoService, IDisposable
{
    private readonly IEventManager _eventManager;
    private readonly IDataProvider _dataProvider;
    private readonly ILiveGameService _liveGameService;
    private readonly CompositeDisposable _disposables = new();
    /// <summary>
    /// Keyed by edit id plus game iid and game id; RunIteration reads a snapshot of it on each
    /// tick.
    /// </summary>
    private readonly RefCountCache<GameInEditIdentifier, AssetsSubscription> _assetsCache = new();
    public LiveVideoService(IEventManager eventManager, IDataProvider dataProvider, ILiveGameService liveGameService)
    {
        _eventManager = eventManager;
        _dataProvider = dataProvider;
        _liveGameService = liveGameService;
        // The first tick comes 10 seconds after construction and then every 2 minutes; the
        // subscription is released when the service is disposed.
        Observable.Timer(TimeSpan.FromSeconds(10), TimeSpan.FromMinutes(2))
                  .Subscribe(_ => RunIteration())
                     .DisposeWith(_disposables);
    }
    /// <summary>
    /// Games are checked one after another, and Wait blocks the timer callback until each check
    /// ends. Errors are caught inside the check, so one failing game does not stop the rest; three
    /// edits on game (5,"g") and one on (7,"h") make two backend checks.
    /// </summary>
    internal void RunIteration()
    {
        // Optimization: instead of checking for each edit,
        // group edits by gameId and check only one request per game
        // and then propagate updates to all edits which reference this game
        var keys = _assetsCache.GetSnapshot()
                               .GroupBy(i => (i.Key.GameIid, i.Key.GameId));
        foreach (var group in keys)
        {
            var gameIid = group.Key.GameIid;
            var gameId = group.Key.GameId;
            var testSubscriptions = group.Select(g => g.Value);
            CheckAssetsForChanges(gameIid, gameId, testSubscriptions).Wait();
        }
    }
    /// <summary>
    /// Nothing is registered, and an empty disposable comes back, when the edit is not on a live
    /// game or lacks a game iid or id.
    /// </summary>
    public IDisposable RegisterAssetsChangesObserver(CustomerEditState edit)
    {
        // If the edit is not on a live game, no need to check for changes
        if (edit.GetIsLiveGame() == false)
            return Disposable.Empty;
        var gameIid = edit.GetGameIid();
        if (gameIid.HasValue is false)
            return Disposable.Empty;
        var gameId = edit.GetGameId();
        if (string.IsNullOrEmpty(gameId))
            return Disposable.Empty;
        return RegisterAssetsChangesObserver(edit, gameIid.Value, gameId!);
    }
    private AssetsSubscription RegisterAssetsChangesObserver(CustomerEditState edit, uint gameIid, string gameId)
    {
        return _assetsCache.GetOrAdd(new(edit.Data.Id, gameIid, gameId), () => CreateAssetsChangesObservable(edit));
    }
    /// <summary>
    /// A new subscription starts with an empty asset list, so its first check publishes every asset
    /// the game has at that moment.
    /// </summary>
    private AssetsSubscription CreateAssetsChangesObservable(CustomerEditState edit)
    {
        var subscription = new AssetsSubscription()
        {
            EditId = edit.Data.Id
        };
        subscription.ChainedResources.Add(_liveGameService.RegisterLiveGameObserver(edit));
        return subscription;
    }
    private async Task CheckAssetsForChanges(uint gameIid, string gameId, IEnumerable<AssetsSubscription> assetsSubscriptions)
    {
        try
        {
            // The group is materialised so the passes below do not re-enumerate the lazy grouping.
            assetsSubscriptions = assetsSubscriptions.ToArray();
            // When every subscription is already complete, no backend call is made.
            if (assetsSubscriptions.All(s => s.IsCompleted)) //no processing is needed
                return;
            // Subscriptions are marked complete, but this pass still fetches assets once more, so
            // assets added before completion are delivered and later ticks skip the game.
            if (_liveGameService.IsGameComplete(gameIid) == true)
                assetsSubscriptions.ForEach(assetsSubscription => assetsSubscription.IsCompleted = true);
            var game = await _dataProvider.Common.GetGame(gameId).ConfigureAwait(false);
            // A completed phase is reported to the live-game service, so the next tick marks the
            // subscriptions complete.
            if (game.Phase == LoggingPhase.Completed)
                _liveGameService.SetGameCompleted(gameIid);
            //retrieve from backend currentAssets
            var assets = (await _dataProvider.Common.GetAssetsForGame(gameIid)).ToArray();
            //for each subscription publish AppendMediaToEditEvent
            foreach (var assetsSubscription in assetsSubscriptions)
            {
                // Except is a set difference on whole strings, so an id whose text after ';'
                // changes counts as new. Only the part before the first ';' is published as the
                // asset id, e.g. "a1;x" gives "a1".
                var freshAssets = assets.Except(assetsSubscription.LastAssetsList.AssetIds);
                foreach (var asset in freshAssets)
                {
                    _eventManager.GetEvent<AppendMediaToEditEvent>()
                        .Publish(new AppendMediaToEditEventArgs() { EditId = assetsSubscription.EditId, AssetId = asset.Split(';')[0], AssetTitle = "", AutoPlay = false });
                }
                // The stored list is replaced after publishing, so the next check diffs only
                // against this fetch.
                assetsSubscription.LastAssetsList = new AssetsList() { AssetIds = assets };
            }
        }
        catch (Exception ex)
        {
            // On failure, subscriptions not yet processed keep their old list, so the next tick
            // retries them.
            Logger.Warning(ex, "Failed to get assets for game");
        }
    }
    public void Dispose()
    {
        _disposables.Dispose();
    }
}
internal class AssetsSubscription : CacheObject
{
    public string? EditId;
    public bool IsCompleted;
    //Game can have more assets
    public AssetsList LastAssetsList = new();
}
internal class AssetsList
{
    /// <summary>
    /// Defaults to an empty list, so a new subscription treats every fetched asset as fresh.
    /// </summary>
    public IEnumerable<string> AssetIds { get; init; } = new List<string>();
}
