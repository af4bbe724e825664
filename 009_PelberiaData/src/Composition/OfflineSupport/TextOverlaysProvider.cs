/*
 * Serves text overlays and their images by combining local and web data with pending offline
 * changes. Get runs through IFlow with a no-op store update and merges every pending text overlay
 * change, passing along the result's clip id. GetImage reads local bytes first and falls back to a
 * web download when those are null or empty. It throws only when both attempts failed, then passes
 * the bytes through ApplyChanges to merge any pending image overlay change.
 */
using Pelberia.Data.Local.Storage;
using System;
using Pelberia.Data.Entities;
using Pelberia.Data.Local;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using Pelberia.Data.Utils;
using Pelberia.Data.Web;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.OfflineSupport
{
  public class TextOverlaysProvider : IDataTextOverlaysProvider
  {
    private readonly IDataTextOverlaysProvider _localProvider;
    private readonly IDataTextOverlaysProvider _webProvider;
    private readonly IChangesFilter<TextOverlay> _textOverlayChangesFilter;
    private readonly IChangesFilter<ImageOverlayEntity> _imageOverlayChangesFilter;
    private readonly IOffline _offline;
    private readonly IOnline _online;
    private readonly IFlow _flow;

    public TextOverlaysProvider(
        IDataTextOverlaysProvider localProvider,
        IDataTextOverlaysProvider webProvider,
        IChangesStoreFactory changesStoreFactory,
        IOnline online,
        IOffline offline,
        IFlow flow)
    {
      _localProvider = localProvider;
      _webProvider = webProvider;
      _online = online ?? throw new System.ArgumentNullException(nameof(online));
      _offline = offline ?? throw new System.ArgumentNullException(nameof(offline));
      _flow = flow ?? throw new System.ArgumentNullException(nameof(flow));

      var textOverlayChangesStore = changesStoreFactory.CreateTextOverlayChangesStore();
      _textOverlayChangesFilter = ChangesFilterFactory.CreateTextOverlayChangesFilter(textOverlayChangesStore);

      var imageOverlayChangesStore = changesStoreFactory.CreateImageOverlayChangesStore();
      _imageOverlayChangesFilter = ChangesFilterFactory.CreateImageOverlayChangesFilter(imageOverlayChangesStore);
    }

    public Task<TextOverlay> Get(string textOverlayId, CancellationToken cancellation = default)
    {
      return _flow.ProcessQuery(
        offlineTsk: async clipCancellation =>
          await _localProvider.Get(textOverlayId, clipCancellation).ConfigureAwait(false),

        onlineTsk: async clipCancellation =>
          await _webProvider.Get(textOverlayId, clipCancellation).ConfigureAwait(false),

        offlineUpdate: data =>
          Task.CompletedTask,

        mergeOfflineChanges: async context =>
        {
          var result = context.Result;

          // All pending text overlay changes are fetched unfiltered, and the result's Clip.Id is
          // passed with them to the merge.
          var textOverlayChangesQuery = await _offline.TryQuery(
            async () => await _textOverlayChangesFilter.GetAll(_ => true));

          if (!textOverlayChangesQuery.Success)
          {
            Logger.Warning(textOverlayChangesQuery.Error, "Failed to apply Text Overlay changes");
          }

          // A null result skips merging and is returned as null.
          if (textOverlayChangesQuery.Success && textOverlayChangesQuery.Result != null && result != null)
          {
            result = MergingStrategies.MergeTextOverlayChanges(
              result, 
              textOverlayChangesQuery.Result, 
              result.Clip.Id);
          }

          return result;
        },
        cancellation);
    }

    public async Task<byte[]> GetImage(string imageId, CancellationToken cancellation = default)
    {
      AttemptResult<byte[]> imageQuery = await _offline.TryQuery(
        async () => await _localProvider.GetImage(imageId));

      var image = imageQuery.Result;
      AttemptResult<byte[]> onlineImageQuery = AttemptResult<byte[]>.Default;

      if(image == null || image.Length == 0) // Try to download it if not found locally
      {
        onlineImageQuery = await _online.TryQuery(async () => await _webProvider.GetImage(imageId, cancellation));
      }

      // Cancellation is checked only after both reads, so a cancelled call still waits for the
      // local read and any download.
      cancellation.ThrowIfCancellationRequested();

      // A successful download replaces the local bytes; onlineImageQuery stays at
      // AttemptResult.Default when no download was tried.
      if (onlineImageQuery.Success)
      {
        image = onlineImageQuery.Result;
      }

      // The exception needs both attempts to have failed. A local success with empty bytes plus a
      // failed download still returns, and those empty bytes go on to ApplyChanges.
      if (!imageQuery.Success && !onlineImageQuery.Success)
      {
        throw new NoDataServicesException("Data services are not available.");
      }

      image = await ApplyChanges(imageId, image);
      return image;
    }
    private async Task<byte[]> ApplyChanges(string imageId, byte[] data)
    {
      var imageChangeQuery = await _offline.TryQuery(
              async () =>
              {
                return await _imageOverlayChangesFilter.Get(imageId);
              });

      if (!imageChangeQuery.Success)
      {
        Logger.Warning(imageChangeQuery.Error, $"Failed to apply Overlay image changes for ImageId: {imageId}");
      }

      // HasChanges must also be true, so an entry without changes leaves the bytes untouched.
      // Otherwise the bytes are wrapped in a temporary ImageOverlayEntity so the entity-level
      // merge can run, and its Data is returned.
      if (imageChangeQuery.Success && imageChangeQuery.Result != null && imageChangeQuery.Result.HasChanges)
      {
        var imageEntity = new ImageOverlayEntity(string.Empty, data);
        imageEntity = MergingStrategies.ApplyChanges(imageEntity, imageChangeQuery.Result);
        data = imageEntity.Data;
      }

      return data;
    }
  }
}
