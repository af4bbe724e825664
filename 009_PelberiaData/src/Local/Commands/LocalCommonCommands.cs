/*
 * Handles playback reports offline: reporting a watched video needs a connection, while clip
 * progress is written into the locally stored clips.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;

namespace Pelberia.Data.Local.Commands;

public class LocalCommonCommands : IDataCommonCommands
{
    private readonly IPermanentStore<EditorClipEntity> _clipsStore;

    public LocalCommonCommands(IPermanentStoreFactory permanentStoreFactory)
    {
        _clipsStore = permanentStoreFactory.CreateEditorClipStore();
    }


    public Task ReportVideoWatched(uint? awareAssetId, uint customerId, string hyperAssetId, uint possessionEventId, string source)
    {
        // Throws at once, so offline callers must expect this exception.
        throw new NotSupportedInOfflineModeException("Can't report video watched while offline", nameof(ReportVideoWatched));
    }

    public async Task ReportClipWatched(ClipWatchedEntity[] clipWatchedData)
    {
        var clipIds = clipWatchedData.Select(c => c.ClipId).ToArray();
        var queryBuilder = new ExpressionBuilder<EditorClipEntity>()
            .When(c => clipIds.Contains(c.Id));

        var clips = await _clipsStore.QueryAsync(queryBuilder.Build());

        var clipsToUpdate = new List<EditorClipEntity>();

        foreach (var clip in clips)
        {
            // If one clip has several entries, only the first is used; reports for clips missing
            // from the store are never visited and are dropped.
            var watchedPercent = clipWatchedData.FirstOrDefault(c => c.ClipId == clip.Id)?.WatchedPercent;
            // Only update if the new value is greater than the current value, or resets it to zero
            if (watchedPercent != null && (watchedPercent > (clip.CustomerClip.WatchedPercent ?? 0) || watchedPercent == 0))
            {
                clip.CustomerClip.WatchedPercent = watchedPercent;
                clipsToUpdate.Add(clip);
            }
        }

        // Runs even when no clip qualified, passing an empty list.
        await _clipsStore.Refresh(clipsToUpdate);
    }
}
