/*
 * Caches text overlay data per clip id in a concurrent dictionary fed by load and unload events,
 * by direct calls and by data-aggregator change notifications. Each entry counts references by
 * clip transient id. Loading adds a reference, deserializes the JSON model and starts image
 * downloads. Unloading drops references and cancels entries that no longer have any. Get and
 * GetOrCreate rebuild the model from the stored JSON on each call and carry over resolved image
 * paths. Save copies images into the image cache through the data commands, serializes the model
 * and then creates or updates the stored overlay.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ReactiveUI;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Visitors;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.Queries;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.TextOverlay;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.TextOverlay;
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Editor;
using Serilog;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Services
{
    public class TextOverlayRegistryService : ServiceWithEvents, ITextOverlayRegistryService
    {
        private readonly ITextOverlayDeserializer _textOverlayDeserializer;
        private readonly ITextOverlaySerializer _textOverlaySerializer;
        private readonly IFileSystemHelper _fileSystemHelper;
        private readonly IStorageLocator _storageLocator;

        private readonly ITextOverlaysCommands _textOverlaysCommands;

        /// <summary>
        /// Keyed by clip id. Entries are shared between background event handlers and callers, so
        /// they are only added or removed through atomic dictionary operations.
        /// </summary>
        private readonly ConcurrentDictionary<string, ClipOverlayInfo> _overlays = new ConcurrentDictionary<string, ClipOverlayInfo>();
        private readonly TextOverlayImageDownloader _downloader;

        public TextOverlayRegistryService(
            IEventManager eventManager,
            IStorageLocator storageLocator,
            IDataProvider dataProvider,
            IDataAggregator dataAggregator,
            ITextOverlayDeserializer textOverlayDeserializer,
            ITextOverlaySerializer textOverlaySerializer,
            IFileSystemHelper fileSystemHelper)
            : base(eventManager)
        {
            _textOverlayDeserializer = textOverlayDeserializer;
            _textOverlaySerializer = textOverlaySerializer;
            _fileSystemHelper = fileSystemHelper;
            _storageLocator = storageLocator;

            var dataTextOverlaysProvider = dataProvider.TextOverlays;
            _textOverlaysCommands = dataAggregator.TextOverlays;
            _downloader = new TextOverlayImageDownloader(_storageLocator, dataTextOverlaysProvider, _fileSystemHelper);

            // Loading runs asynchronously on a background thread. Unloading is synchronous but is
            // also dispatched in the background.
            SubscribeAsync<LoadTextOverlaysEvent, TextOverlaysEventArgs>(LoadTextOverlaysEventHandler, ThreadOption.BackgroundThread);
            Subscribe<UnloadTextOverlaysEvent, TextOverlayClipIdsEventArgs>(UnloadTextOverlaysEventHandler, ThreadOption.BackgroundThread);

            dataAggregator
                .TextOverlaysChanges
                .Subscribe(changes => GetOrCreate(changes.Data.Clip.Id, Guid.Empty.ToString(), changes.Data))
                .DisposeWith(Disposables);
        }

        /// <summary>
        /// Returns null for an empty id or an unknown clip. For a known clip, the model is rebuilt
        /// from JSON before it is returned.
        /// </summary>
        public ClipOverlayInfo Get(string clipId)
        {
            if (string.IsNullOrEmpty(clipId))
            {
                return null;
            }

            if (_overlays.TryGetValue(clipId, out var overlay))
            {
                ReloadAndCloneOverlayModel(overlay);
            }

            return overlay;
        }

        /// <summary>
        /// Returns null when either id is empty. Otherwise it returns the shared entry after adding
        /// a reference and rebuilding its model.
        /// </summary>
        public ClipOverlayInfo GetOrCreate(string clipId, string clipTransientId, LanvaLix.Editor.TextOverlay model = null)
        {
            var overlayData = GetOrCreateInternal(clipId, clipTransientId, model);
            if (overlayData != null)
            {
                ReloadAndCloneOverlayModel(overlayData);
            }

            return overlayData;
        }

        public Task Load(string editId, IEnumerable<TextOverlayWithClipId> overlays)
        {
            return LoadTextOverlaysEventHandler(new TextOverlaysEventArgs(editId, overlays));
        }

        /// <summary>
        /// An empty or null list returns early without raising TextOverlaysChangedEvent. Otherwise
        /// every overlay is processed concurrently, and the event is raised once with the same args
        /// after all of them finish.
        /// </summary>
        private async Task LoadTextOverlaysEventHandler(TextOverlaysEventArgs args)
        {
            if (args.Overlays == null || !args.Overlays.Any())
            {
                return;
            }

            await Task.WhenAll(
                    args.Overlays.Select(overlay =>
                        {
                            // The clip id falls back to the id on the overlay's own clip. Entries
                            // that still lack an id or a transient id are skipped.
                            var clipId = overlay.ClipId ?? overlay.Overlay?.Clip?.Id;
                            var transientId = overlay.ClipTransientId;
                            if (string.IsNullOrEmpty(clipId) || string.IsNullOrEmpty(transientId))
                            {
                                return Task.CompletedTask;
                            }

                            if (overlay.Overlay == null)
                            {
                                // A null overlay removes the cached entry whatever references it
                                // holds. Cancelling its token stops any downloads still running
                                // for it.
                                if (_overlays.TryRemove(clipId, out var staleOverlayData))
                                {
                                    staleOverlayData.Cancel();
                                }

                                return Task.CompletedTask;
                            }

                            var overlayData = GetOrCreateInternal(clipId, transientId, overlay.Overlay);
                            return ProcessTextOverlay(overlayData);
                        })
                        .ToArray())
                .ConfigureAwait(false);

            EventsManager.Raise<TextOverlaysChangedEvent, TextOverlaysEventArgs>(args);
        }

        public void Unload(IEnumerable<TextOverlayClipIdsEventArgs.ClipIdsTuple> clipIds)
        {
            UnloadTextOverlaysEventHandler(new TextOverlayClipIdsEventArgs(clipIds));
        }

        /// <summary>
        /// Ids that are not cached are ignored. An entry is removed and cancelled only once its
        /// last transient reference is dropped.
        /// </summary>
        private void UnloadTextOverlaysEventHandler(TextOverlayClipIdsEventArgs args)
        {
            args.Ids.ForEach(tuple =>
            {
                if (_overlays.TryGetValue(tuple.ClipId, out var overlayData))
                {
                    overlayData.DerefClip(tuple.TransientId);
                    if (!overlayData.IsReferenced() && _overlays.TryRemove(tuple.ClipId, out var removedOverlayData))
                    {
                        removedOverlayData.Cancel();
                    }
                }
            });
        }

        /// <summary>
        /// Returns a completed task when there is no JSON. Deserialization errors and cancellation
        /// are logged or ignored here. The download task itself is returned to the caller, so
        /// failures inside it surface in the caller's await.
        /// </summary>
        private Task ProcessTextOverlay(ClipOverlayInfo overlayData)
        {
            if (overlayData.TextOverlayData == null || string.IsNullOrEmpty(overlayData.TextOverlayData.Json))
            {
                return Task.CompletedTask;
            }

            try
            {
                overlayData.Model = GetOverlayModel(overlayData.TextOverlayData);
                // This check stops the work when the entry was cancelled, for example by an
                // unload, while its model was being deserialized.
                overlayData.CancellationTokenSource.Token.ThrowIfCancellationRequested();

                return _downloader.DownloadImages(overlayData.Model.TextOverlays, overlayData.CancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                // ignored
            }
            catch (Exception e)
            {
                Log.Logger.Warning(e, "Failed to process overlay");
            }

            return Task.CompletedTask;
        }

        private ClipOverlayInfo GetOrCreateInternal(string clipId, string clipTransientId, LanvaLix.Editor.TextOverlay overlayData)
        {
            if (string.IsNullOrEmpty(clipId) || string.IsNullOrEmpty(clipTransientId))
            {
                return null;
            }

            // A new entry starts with an empty V2 model. Under contention the factory may run more
            // than once, but only one entry is stored and returned.
            var entry = _overlays.GetOrAdd(clipId, key => new ClipOverlayInfo(key, null)
            {
                Model = new TextOverlayModelV2()
            });

            // The transient reference is added even when no overlay data is passed. This keeps the
            // entry alive until a matching unload.
            entry.RefClip(clipTransientId);

            ApplyTextOverlayData(entry, overlayData);

            return entry;
        }

        private static void ApplyTextOverlayData(ClipOverlayInfo target, LanvaLix.Editor.TextOverlay source)
        {
            if (source == null)
            {
                return;
            }

            // The fields are copied into the existing TextOverlayData object rather than replacing
            // it. A null source leaves the previous data untouched.
            target.TextOverlayData.Id = source.Id;
            target.TextOverlayData.Json = source.Json;
            target.TextOverlayData.Clip = source.Clip;
        }

        private TextOverlayModel GetOverlayModel(LanvaLix.Editor.TextOverlay overlay)
        {
            if (!string.IsNullOrEmpty(overlay?.Json))
            {
                // After deserializing, null elements are dropped and fonts are replaced where
                // needed before timing mode is read. Empty or missing JSON yields an empty V2
                // model instead.
                var model = _textOverlayDeserializer.Deserialize(overlay.Json);
                model.TextOverlays.RemoveAll(i => i == null);
                model.ReplaceFontIfNeeded();
                model.ReadTimingMode();

                return model;
            }

            return new TextOverlayModelV2();
        }

        /// <summary>
        /// Replaces overlay.Model with a fresh deserialization of the stored JSON. Image settings
        /// are resolved against the previous model, when there is one, so runtime paths and
        /// original names are filled in on the new configurations.
        /// </summary>
        private void ReloadAndCloneOverlayModel(ClipOverlayInfo overlay)
        {
            var reloadedModel = GetOverlayModel(overlay.TextOverlayData);
            if (overlay.Model != null)
            {
                // Snapshots each image in the current model as its file name plus its runtime path
                // resolved against the image cache, taken before the model is replaced.
                var imageConfigurations = overlay.Model.TextOverlays
                    .Select(o => o?.Data?.ShapeConfiguration)
                    .OfType<IImageConfiguration>()
                    .Select(sc => new { FileName = Path.GetFileName(IOHelper.NormalizePath(sc.ImagePath)), RuntimePath = sc.ResolveRuntimeImagePath(_storageLocator.ImageCache) })
                    .ToArray();


                foreach (var config in reloadedModel.TextOverlays.Select(o => o?.Data?.ShapeConfiguration).OfType<IImageConfiguration>())
                {
                    var imageFileName = Path.GetFileName(IOHelper.NormalizePath(config.ImagePath));
                    // Images are matched by file name alone, ignoring case and directory, so
                    // "Cache/LOGO.png" matches "logo.png".
                    var runtimeImagePath = imageConfigurations.FirstOrDefault(sc => string.Compare(sc.FileName, imageFileName, StringComparison.OrdinalIgnoreCase) == 0);
                    if (runtimeImagePath != null)
                    {
                        config.ImageRuntimePath = runtimeImagePath.RuntimePath;
                    }

                    config.ImageRuntimePath = config.ResolveRuntimeImagePath(_storageLocator.ImageCache);
                    // A missing original name is filled from the stored path without its
                    // extension, so "img/logo.png" gives "logo".
                    if (string.IsNullOrEmpty(config.ImageOriginalFileName) && !string.IsNullOrEmpty(config.ImagePath))
                    {
                        config.ImageOriginalFileName = Path.GetFileNameWithoutExtension(config.ImagePath);
                    }
                }
            }

            overlay.Model = reloadedModel;
        }

        /// <summary>
        /// Processes every image configuration concurrently. Each image is copied into the cache
        /// and its configuration is pointed at the new path before the adapter is serialized and
        /// stored. Any failure, including in a single image, is logged and the whole save stops
        /// without rethrowing.
        /// </summary>
        public async Task Save(ClipOverlayInfo model, IEnumerable<IImageConfiguration> imageCfgs, ITextOverlayElement dataAdapter)
        {
            try
            {
                (await Task.WhenAll(imageCfgs
                            .Select(async cfg =>
                            {
                                var rtImagePath = cfg.GetRuntimeImagePath();
                                // With no runtime path, the original name is set to that same
                                // empty value. A path outside "ImageCache" takes its name from the
                                // file, so "C:\pics\logo.png" gives "logo". Paths inside the cache
                                // keep their existing name.
                                if (string.IsNullOrEmpty(rtImagePath))
                                {
                                    cfg.ImageOriginalFileName = rtImagePath;
                                }
                                else if (!rtImagePath.Contains("ImageCache"))
                                {
                                    cfg.ImageOriginalFileName = Path.GetFileNameWithoutExtension(rtImagePath);
                                }

                                var newPath = await AddImage(rtImagePath).ConfigureAwait(false);
                                return new Tuple<IImageConfiguration, string>(cfg, newPath);
                            })
                    ).ConfigureAwait(false)).ToList()
                    .ForEach(t => ApplyUploadedImagePath(t.Item1, t.Item2));

                model.TextOverlayData.Json = _textOverlaySerializer.Serialize(dataAdapter, compact: false);
                await SaveTextOverlay(model).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Warning(e, "Unable to save text overlay for {ClipId}", model.ClipId);
            }
        }

        public async Task Save(ClipOverlayInfo model)
        {
            try
            {
                // The model must be a TextOverlayModelV2. Any other type throws on the cast, and
                // the exception is caught and logged below.
                model.TextOverlayData.Json = _textOverlaySerializer.Serialize((TextOverlayModelV2)model.Model, compact: false);
                await SaveTextOverlay(model).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Warning(e, "Unable to save text overlay for {ClipId}", model.ClipId);
            }
        }

        private Task SaveTextOverlay(ClipOverlayInfo model)
        {
            // No id yet means the overlay was never stored, so it is created. Otherwise it is
            // updated.
            return string.IsNullOrEmpty(model.TextOverlayData.Id)
                ? _textOverlaysCommands.Create(new TextOverlayState(model.TextOverlayData))
                : _textOverlaysCommands.Update(new TextOverlayState(model.TextOverlayData));
        }

        /// <summary>
        /// Returns an empty string for a missing file and null when copying fails. A path already
        /// inside the cache folder is returned unchanged, and that check is a plain string
        /// comparison of the directory. Otherwise the bytes are registered as an image entity and
        /// the file is copied, overwriting, to the cache under the entity's overlay id plus the
        /// original extension. For example, "D:\a\logo.png" with id "x1" becomes ImageCache\x1.png.
        /// </summary>
        internal async Task<string> AddImage(string path)
        {
            if (string.IsNullOrEmpty(path) || !_fileSystemHelper.FileExists(path))
            {
                return string.Empty;
            }

            // if the path already references the cache folder, there is no reason to duplicate the image. Just return the original path.
            if (Path.GetDirectoryName(path) == _storageLocator.ImageCache)
            {
                return path;
            }

            try
            {
                var fileName = Path.GetFileName(path);
                var imageContent = await _fileSystemHelper.ReadAllBytesAsync(path).ConfigureAwait(false);
                var entryImageName = await AddImage(fileName, imageContent).ConfigureAwait(false);

                var extension = Path.GetExtension(path);   // get extension
                var dest = Path.Combine(_storageLocator.ImageCache, entryImageName + extension);
                _fileSystemHelper.FileCopy(path, dest, true);
                return dest;
            }
            catch (Exception e)
            {
                Log.Logger.Warning(e, "Failed to upload text overlay image");
            }

            return null;
        }

        /// <summary>
        /// Returns the entity's OverlayId once the add-image command completes. That id becomes the
        /// cached file name.
        /// </summary>
        private async Task<string> AddImage(string fileName, byte[] imageContent)
        {
            var image = new ImageOverlayEntity(fileName, imageContent);
            await _textOverlaysCommands.AddImage(image).ConfigureAwait(false);

            return image.OverlayId;
        }

        private static void ApplyUploadedImagePath(IImageConfiguration configuration, string uploadedImagePath)
        {
            // An empty or null result, such as a missing file or a failed copy, clears both paths
            // to that same value.
            if (string.IsNullOrEmpty(uploadedImagePath))
            {
                configuration.ImageRuntimePath = uploadedImagePath;
                configuration.ImagePath = uploadedImagePath;
                return;
            }

            var normalizedPath = Infrastructure.IOHelper.NormalizePath(uploadedImagePath);
            // The runtime path keeps the full normalized cache path, while ImagePath stores only
            // the file name, for example "x1.png".
            configuration.ImageRuntimePath = normalizedPath;
            configuration.ImagePath = Path.GetFileName(normalizedPath);
        }
    }
}
