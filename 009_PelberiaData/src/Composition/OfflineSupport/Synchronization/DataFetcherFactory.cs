/*
 * Builds named synchronization chain steps, each wrapping an async fetcher that pulls one kind of
 * data through a provider so it is held locally for offline use. Initialize has to run first: it
 * stores the sync-status provider, the online and offline objects handed to every step, and the
 * delay function each fetcher uses to pause before requests. The edits fetcher does the most work.
 * It syncs edits newer than a stored watermark, oldest first, or, when none remain, walks older
 * history backwards in chunks of 100. For each edit it warms slides, assets and overlay images,
 * then moves the stored time while still connected. The tagging templates fetcher keeps its own
 * watermark in the same way.
 */
using Serilog;
using Pelberia.Data.Entities;
using Pelberia.Data.Local;
using Pelberia.Data.Queries;
using Pelberia.Data.Web;
using LanvaLix;
using LanvaLix.Assets;
using LanvaLix.Config;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization;

public class DataFetcherFactory : IDataFetcherFactory
{
    private static class DelaySettings
    {
        /// <summary>
        /// Pause length used before fetch requests by every fetcher in this class.
        /// </summary>
        public const int DefaultMilliseconds = 2000;
    }
    
    private ILastSyncStatusProvider _statusProvider;
    private IOnline _online;
    private IOffline _offline;
    /// <summary>
    /// Every wait goes through this injected function, so the caller decides how a pause is carried
    /// out; it receives the milliseconds and the token.
    /// </summary>
    private Func<int,CancellationToken, Task> _delayTask;

    /// <summary>
    /// Steps capture _online and _offline when a Create method runs, so this must be called before
    /// any Create method, not just before the steps execute.
    /// </summary>
    public void Initialize(ILastSyncStatusProvider lastSyncStatusProvider, IOnline online, IOffline offline, Func<int, CancellationToken, Task> delayTask)
    {
        _statusProvider = lastSyncStatusProvider;
        _online = online;
        _offline = offline;
        _delayTask = delayTask;
    }

    private Task Delay(int delay, CancellationToken cancellation)
    {
        return _delayTask(delay, cancellation);
    }
    
    public SynchronizationChainStep CreateEditsFetcher(
        IUserContext userContext,
        IDataEditsProvider editsProvider,
        IDataClipsProvider clipsProvider,
        IDataAssetsProvider assetsProvider,
        IDataTextOverlaysProvider textOverlaysProvider,
        Func<string, CancellationToken, Task> overlayImagesDownloader)
    {
        // One run does a single pass: either all recent edits or one chunk of history, never both.
        async Task FetcherTask(CancellationToken cancellation)
        {
            try
            {
                // Sync user's recent updates (in the last 7 days that didn't sync)
                DateTime? lastModifiedTime = await _statusProvider.GetLastModifiedTime(s => s.EditsSyncLastModifiedTime);
                // With no stored watermark, the window starts seven days before now in UTC. That
                // time is saved both as the last-modified watermark and as the history start, so
                // history later works backwards from the same point. These saves are not awaited.
                if (lastModifiedTime == null)
                {
                    lastModifiedTime = DateTime.UtcNow.AddDays(-7);
                    //server record's modifiedTime is stored in UTC.
                    _ = _statusProvider.SetLastModifiedTime(s => s.EditsSyncLastModifiedTime, lastModifiedTime.Value);
                    _ = _statusProvider.SetFirstModifiedTime(s => s.EditsSyncHistoryFirstModifiedTime, lastModifiedTime.Value);
                }
                
                List<CustomerEditState> recentEdits =
                    (await editsProvider.GetAll(since: lastModifiedTime, cancellation: cancellation).ConfigureAwait(false)).ToList();
                cancellation.ThrowIfCancellationRequested();

                // The server result is filtered again on the client with a strict greater-than
                // after converting to UTC. An edit updated exactly at the watermark, usually the
                // last one already synced, is therefore not loaded again. Sorting oldest first
                // lets the watermark only move forward.
                recentEdits = (from e in recentEdits
                    where LastSyncStatusProvider.ConvertToUtc(e.Data.Updated) > lastModifiedTime.Value
                    orderby e.Data.Updated
                    select e).ToList();

                // History is only touched once no edit is newer than the watermark.
                if (recentEdits.Count > 0)
                {
                    Log.Information("Starting recent Edits sync process: Number of recent Edits {Edits}", recentEdits.Count);
                    
                    await ProcessEditsChunk(recentEdits, false, cancellation).ConfigureAwait(false);
                    cancellation.ThrowIfCancellationRequested();
                }
                else
                {
                    //History 
                    DateTime? firstHistoryModifiedTime = await _statusProvider.GetLastModifiedTime(s => s.EditsSyncHistoryFirstModifiedTime);
                    // Without a stored history start, history begins at the watermark.
                    firstHistoryModifiedTime ??= lastModifiedTime.Value;
                    
                    List<CustomerEditState> history =
                        (await editsProvider.GetAll(cancellation: cancellation).ConfigureAwait(false)).ToList();
                    cancellation.ThrowIfCancellationRequested();

                    // Keeps edits strictly older than the history start, newest first, so each run
                    // continues backwards from where the previous run stopped.
                    List<CustomerEditState> historyEdits =
                        (from e in history
                            where LastSyncStatusProvider.ConvertToUtc(e.Data.Updated) < firstHistoryModifiedTime
                            orderby e.Data.Updated descending
                            select e).ToList();

                    if (historyEdits.Count > 0)
                    {
                        Log.Information("Starting history Edits sync process: Number of history Edits {Edits}", historyEdits.Count);

                        // Each run handles at most 100 history edits. The rest are picked up by
                        // later runs, because the history start moves back after each processed
                        // edit.
                        List<CustomerEditState> editsChunk = historyEdits.Take(100).ToList();
                        
                        await ProcessEditsChunk(editsChunk, true, cancellation).ConfigureAwait(false);
                        cancellation.ThrowIfCancellationRequested();
                    }
                }
            }
            finally
            {
                await Delay(DelaySettings.DefaultMilliseconds, cancellation).ConfigureAwait(false);
            }
        }
        
        // Works through a set of edits. It fetches their shared media assets in one batch, then
        // handles each edit in turn: clips, slides, extra assets and overlay images. After each
        // edit it stores that edit's update time as the new sync position.
        async Task ProcessEditsChunk(List<CustomerEditState> edits, bool processHistory, CancellationToken cancellation)
        {
            //Sync assets for the specified list of edits
            // Get list and song tracks assetIDs from each edit to sync
            List<string> commonMediaSources = (from edit in edits 
                where edit.Data.MediaSources != null 
                from ms in edit.Data.MediaSources 
                select ms?.MediaIdentifier?.Split(';').FirstOrDefault() into mi 
                where !string.IsNullOrEmpty(mi) 
                select mi)
                .Distinct()
                .ToList();
            
            if (commonMediaSources.Any())
            {
                //Sync track assets in bigger request
                await assetsProvider.GetAll(commonMediaSources.ToArray(), excludeEventHistory: true, true, cancellation).ConfigureAwait(false);    
            }


            (string EditId, DateTime Updated)[] editsToLoad = processHistory
                ? edits.OrderByDescending(e => e.Data.Updated).Select(edit => (edit.Data.Id, edit.Data.Updated)).ToArray()
                : edits.OrderBy(e => e.Data.Updated).Select(edit => (edit.Data.Id, edit.Data.Updated)).ToArray();
            // This empties the list the caller passed in. Only the id and update time of each edit
            // are kept for the loop below.
            edits.Clear();

            foreach ((string editId, DateTime updated) in editsToLoad)
            {
                // Collects asset ids for this edit only; they are fetched together after all its
                // clips are scanned.
                HashSet<string> assetIds = new HashSet<string>();
                
                cancellation.ThrowIfCancellationRequested();
                //Let the rest of the system to be able to finish in case it needs to do real time requests
                await Delay(DelaySettings.DefaultMilliseconds, cancellation).ConfigureAwait(false);
                
                CustomerClipState[] clips = (await clipsProvider.GetClips(editId, cancellation).ConfigureAwait(false)).ToArray();
                
                foreach (CustomerClipState customerClipState in clips)
                {
                    EditorClip clip = customerClipState.Data;
                    cancellation.ThrowIfCancellationRequested();
                    
                    //Sync SLIDE background
                    CustomerClip slideAsClip = clip.CustomerClip;
                    // Only slide ids that parse as a Guid are requested.
                    if (!string.IsNullOrEmpty(slideAsClip?.SlideID) && Guid.TryParse(slideAsClip.SlideID, out Guid slideId))
                    {
                        //Warm-up cache
                        await clipsProvider.GetSlide(slideId, cancellation).ConfigureAwait(false);
                    }
                    
                    //Sync clip MediaSources assets
                    List<MediaSource> mediaSources = new List<MediaSource>();
                    if (clip.MediaSources != null)
                    {
                        mediaSources.AddRange(clip.MediaSources);
                    }

                    if (slideAsClip?.MediaSources != null)
                    {
                        mediaSources.AddRange(slideAsClip.MediaSources);
                    }
                    
                    // Unlike the batch above, only HyperAsset sources are taken here, from both
                    // the clip and its slide.
                    mediaSources.Where(ms => ms.SourceType == MediaSourceType.HyperAsset)
                        .Select(ms => ms.MediaIdentifier.Split(';').FirstOrDefault())
                        .Where(id=>!string.IsNullOrEmpty(id))
                        .ToList().ForEach(id => assetIds.Add(id));

                    //Sync angles assets
                    List<VideoAngle> angles = clip.Angles;
                    // Angles contribute the asset ids of their HyperAsset video sources; angles or
                    // sources that are null add nothing.
                    angles?.SelectMany(a => a.VideoSources?.OfType<HyperAsset>() ?? Enumerable.Empty<HyperAsset>())
                        .Select(ha => ha.Asset?.AssetId)
                        .Where(id=>!string.IsNullOrEmpty(id))
                        .Distinct().ToList()
                        .ForEach(id => assetIds.Add(id));
                    
                    //Sync editor overlays as image assets
                    string overlayId = clip.TextOverlay?.Id;
                    if (!string.IsNullOrEmpty(overlayId))
                    {
                        TextOverlay overlay = await textOverlaysProvider.Get(overlayId, cancellation).ConfigureAwait(false);
                        if (overlay != null)
                        {
                            // The downloader receives the overlay's JSON, not its id.
                            await overlayImagesDownloader(overlay.Json, cancellation).ConfigureAwait(false);
                        }
                    }
                }
                
                // Drops ids already requested in the batch call for the whole set.
                assetIds.RemoveWhere(commonMediaSources.Contains);
                
                // Only ids that parse as a Guid are requested.
                assetIds.RemoveWhere(assetId => !Guid.TryParse(assetId, out Guid id));
                
                if (assetIds.Any())
                {
                    await assetsProvider.GetAll(assetIds.ToArray(), excludeEventHistory: true, true, cancellation).ConfigureAwait(false);    
                }

                // When offline, the loop stops without recording this edit's time. That edit and
                // every later one in the set are retried on a later run.
                if (!_online.IsConnected)
                {
                    return;
                }

                // For history, the history start moves back to this edit's time, without awaiting
                // the save. For recent edits, the watermark moves forward to it and the save is
                // awaited before the next edit.
                if (processHistory)
                {
                    _ = _statusProvider.SetFirstModifiedTime(x => x.EditsSyncHistoryFirstModifiedTime, updated);    
                }
                else
                {
                    await _statusProvider.SetLastModifiedTime(s => s.EditsSyncLastModifiedTime, updated);
                }
            }
        }
        
        // The step receives the online and offline objects captured at this call.
        return new SynchronizationChainStep("EditsFetcher", FetcherTask, _online, _offline);
    }
    
    /// <summary>
    /// Requests one piece of application data per name, with a pause before each; an empty
    /// collection makes the step do nothing.
    /// </summary>
    public SynchronizationChainStep CreateApplicationDataFetcher(IDataApplicationStorageProvider userDataProvider, ICollection<string> names)
    {
        async Task FetcherTask(CancellationToken cancellation)
        {
            foreach (string name in names)
            {
                await Delay(DelaySettings.DefaultMilliseconds, cancellation).ConfigureAwait(false);

                await userDataProvider.GetApplicationData(name, cancellation).ConfigureAwait(false);
            }
        }

        return new SynchronizationChainStep("ApplicationDataFetcher", FetcherTask, _online, _offline);
    }

    /// <summary>
    /// The team id is read from the current user context when the step runs, not when it is
    /// created.
    /// </summary>
    public SynchronizationChainStep CreateSportDataFetcher(IUserContext userContext, IDataCommonProvider commonProvider)
    {
        async Task FetcherTask(CancellationToken cancellation)
        {
            //Let the rest of the system to be able to finish in case it needs to do real time requests
            await Delay(DelaySettings.DefaultMilliseconds, cancellation);
            
            await commonProvider.GetCustomersByTeam(userContext.Current.TeamId, cancellation: cancellation).ConfigureAwait(false);
        }

        return new SynchronizationChainStep("SportDataFetcher", FetcherTask, _online, _offline);
    }

    /// <summary>
    /// Loads the session details and then the user, with a pause before each request.
    /// </summary>
    public SynchronizationChainStep CreateUserDataFetcher(IDataUserProvider userDataProvider)
    {
        async Task FetcherTask(CancellationToken cancellation)
        {
            //Delaying here a bit to give time for the other synchronizer jobs to start
            await Delay(DelaySettings.DefaultMilliseconds, cancellation).ConfigureAwait(false);
            
            await userDataProvider.GetSessionDetails(cancellation).ConfigureAwait(false);
            
            await Delay(DelaySettings.DefaultMilliseconds, cancellation).ConfigureAwait(false);
            
            await userDataProvider.GetUser(cancellation).ConfigureAwait(false);
        }

        return new SynchronizationChainStep("UserDataFetcher", FetcherTask, _online, _offline);
    }
    
    /// <summary>
    /// Passes null as the id list, where the edits fetcher passes explicit ids.
    /// </summary>
    public SynchronizationChainStep CreateAssetDataFetcher(IDataAssetsProvider dataProvider)
    {
        async Task FetcherTask(CancellationToken cancellation)
        {
            //Delaying here a bit to give time for the other synchronizer jobs to start
            await Delay(DelaySettings.DefaultMilliseconds, cancellation).ConfigureAwait(false);
            
            //Download metadata and contents of asset library
            await dataProvider.GetAll(null, excludeEventHistory: true, true, cancellation).ConfigureAwait(false);
        }

        return new SynchronizationChainStep("AssetDataFetcher", FetcherTask, _online, _offline);
    }
    
    /// <summary>
    /// Lists the team's templates and downloads those changed since the stored watermark, oldest
    /// first. The watermark moves forward after each one while online.
    /// </summary>
    public SynchronizationChainStep CreateTaggingTemplatesDataFetcher(IDataEventTagsProvider dataProvider)
    {
        async Task FetcherTask(CancellationToken cancellation)
        {
            await Delay(DelaySettings.DefaultMilliseconds, cancellation).ConfigureAwait(false);

            IEnumerable<TaggingTemplateRef> templateRefsAll = await dataProvider.GetTeamTemplates(cancellation).ConfigureAwait(false);
            TaggingTemplateRef[] templateRefs = templateRefsAll.ToArray();

            DateTime? lastModifiedTime = await _statusProvider.GetLastModifiedTime(s => s.TaggingTemplatesSyncLastModifiedTime);
            // With no stored watermark, every template is synced.
            if (lastModifiedTime != null)
            {
                templateRefs = (from tt in templateRefs
                    where LastSyncStatusProvider.ConvertToUtc(tt.Updated) > lastModifiedTime
                    select tt).ToArray();
            }

            // Ascending order keeps the watermark moving forward only.
            templateRefs = (from tt in templateRefs
                orderby tt.Updated
                select tt).ToArray();

            if (templateRefs.Any())
            {
                Log.Information("Starting Tagging Templates sync process: Number of TT {TaggingTemplates}", templateRefs.Length);
            }
            
            foreach (TaggingTemplateRef templateRef in templateRefs)
            {
                cancellation.ThrowIfCancellationRequested();
                await Delay(DelaySettings.DefaultMilliseconds, cancellation).ConfigureAwait(false);
                await dataProvider.GetTemplate(templateRef.Id, cancellation).ConfigureAwait(false);
                
                // When offline after a download, the step pauses and ends without saving the
                // watermark. Example: templates updated at T1 and T2; after T1 the watermark is
                // T1, and if the connection drops after T2 is fetched, T2 is fetched again on the
                // next run.
                if (!_online.IsConnected)
                {
                    await Delay(DelaySettings.DefaultMilliseconds, cancellation).ConfigureAwait(false);
                    return;
                }

                await _statusProvider.SetLastModifiedTime(s => s.TaggingTemplatesSyncLastModifiedTime, templateRef.Updated);
            }
        }

        return new SynchronizationChainStep("TaggingTemplatesDataFetcher", FetcherTask, _online, _offline);
    }
    
    /// <summary>
    /// Pauses, then requests all practice sessions through the provider.
    /// </summary>
    public SynchronizationChainStep CreatePracticeSessionsDataFetcher(IDataPracticeSessionsProvider dataProvider)
    {
        async Task FetcherTask(CancellationToken cancellation)
        {
            //Delaying here a bit to give time for the other synchronizer jobs to start
            await Delay(DelaySettings.DefaultMilliseconds, cancellation).ConfigureAwait(false);
            
            await dataProvider.GetAll(cancellation).ConfigureAwait(false);
        }

        return new SynchronizationChainStep("PracticeSessionsDataFetcher", FetcherTask, _online, _offline);
    }
    
    /// <summary>
    /// Pauses, then requests all generic items through the provider.
    /// </summary>
    public SynchronizationChainStep CreateGenericItemsDataFetcher(IDataGenericItemsProvider genericItemsProvider)
    {
        async Task FetcherTask(CancellationToken cancellation)
        {
            await Delay(DelaySettings.DefaultMilliseconds, cancellation).ConfigureAwait(false);
            
            await genericItemsProvider.GetAll(cancellation).ConfigureAwait(false);
        }

        return new SynchronizationChainStep("GenericItemsDataFetcher", FetcherTask, _online, _offline);
    }
}
