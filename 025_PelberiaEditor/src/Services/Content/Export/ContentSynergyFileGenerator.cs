/*
 * Packages items into an edit file. Each item is awaited until cached, its media files are added
 * through an EditFileWriter, and the edit, clips and playlist type are saved at the end.
 * Single-file content is added by file name. Stream content is first resolved to either the
 * temporary cache or permanent storage, then added with paths relative to that storage root.
 * Stream clips take the master playlist, one chosen variant, the media tracks and only the
 * segments near the clip's range; full streams take every .ts and .m3u8 file under the asset
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Utilities;
using Newtonsoft.Json.Linq;
using Serilog;
using Pelberia.Asset.DownloadClient;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Services.Content.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Media.Formats.HLS;

namespace Pelberia.Editor.Services.Content.Export
{
    internal class ContentSynergyFileGenerator
    {
        private readonly ILocalStoragePathBuilderFactory _assetLocator;
        private readonly IUserConfigurationService _userConfigurationService;
        /// <summary>
        /// Both separators are trimmed from the start of playlist URIs. Index 1, the forward slash,
        /// is then replaced by the platform separator.
        /// </summary>
        private static readonly char[] _slash = {'\\', '/'};

        public ContentSynergyFileGenerator(ILocalStoragePathBuilderFactory assetLocator, IUserConfigurationService userConfigurationService)
        {
            _assetLocator = assetLocator;
            _userConfigurationService = userConfigurationService;
        }

        public Task<ExportResult> ExportEdit(IEnumerable<IExportContent> items, ExportSynergyFileOptions options,
            IExportProgress progress = null, CancellationToken token = default)
        {
            // Runs on the thread pool, so the synchronous file reads and copies inside the loop
            // stay off the caller's thread.
            return Task.Run(async () =>
            {
                var bigResult = ExportResult.Success;

                // The writer is disposed on every exit, including the Canceled return. Save is
                // reached only when the loop completes without cancellation.
                using (var fileWriter = new EditFileWriter(options.OutputPath, token, "2.0"))
                {
                    fileWriter.Open();

                    // Counts finished items. It drives both the first-item download message and
                    // the progress position.
                    var index = 0;
                    var itemsList = items.ToList();
                    var entity = itemsList.GetExportEntityName();
                    foreach (var item in itemsList)
                    {
                        // Waits without throwing, and download progress is shown only while the
                        // first item is downloading. A canceled wait falls through to the break
                        // below.
                        await item.WaitUntilCached(token, false, () =>
                        {
                            if (index == 0 && item is ISyncableContent syncableContent)
                                progress?.ReportStage(syncableContent.DownloadProgress, $"Downloading first {entity.ToLower()} ...");
                        });
                        
                        if (token.IsCancellationRequested)
                            break;
                        
                        try
                        {
                            // Per-file progress from 0 to 100 becomes a fractional position: index
                            // 2 at 50 reports 2.5 out of the item count.
                            var result = await GenerateContent(fileWriter, item, token,
                                p => progress?.ReportItem(index + p / 100.0, itemsList.Count, item, entity)).ConfigureAwait(false);
                            bigResult = bigResult.Combine(result);
                        }
                        catch (Exception e)
                        {
                            // Any exception for an item, such as an unreadable track playlist,
                            // marks the whole export as Failed, while the loop moves on to the
                            // next item.
                            bigResult = ExportResult.Failed;
                            Log.Logger.Warning(e,$"Failed to export media for '{item?.Title}'");
                        }

                        // The index advances even after a failure, so failed items still count
                        // toward progress.
                        progress?.ReportItem(++index, itemsList.Count, item, entity);
                    }

                    if (token.IsCancellationRequested)
                        return ExportResult.Canceled;

                    progress?.ReportStage(100, "Finalizing export ...");
                    fileWriter.Save(options.Edit, options.Clips, options.PlaylistType);
                }

                return bigResult;
            }, token);
        }

        private Task<bool> GenerateContent(EditFileWriter fileWriter, IExportContent item, CancellationToken token,
            Action<int> progressReport = null)
        {
            // Photos add nothing to the package and count as success. Unknown types count as
            // failure.
            switch (item.ContentType)
            {
                case MediaContentType.Photo:
                    return Task.FromResult(true);

                // These types are single files copied straight from their cached media path.
                case MediaContentType.Website:
                case MediaContentType.Image:
                case MediaContentType.Vod:
                case MediaContentType.Media:
                    return Task.FromResult(CopyCachedContent(fileWriter, item as IExportMediaContent, token));
                
                case MediaContentType.StreamClip:
                    // Stream clips copy only the segments around the clip's playback range,
                    // whereas full streams copy every segment of the asset.
                    return CopyStreamContent(fileWriter, item as IExportStreamContent, token);

                // Full streams are the only type that receives the progress callback.
                case MediaContentType.FullStream:
                    return  CopyFullStream(fileWriter, item as IExportStreamContent, token,
                        progressReport);

                default:
                    return Task.FromResult(false);
            }
        }

        
        /// <summary>
        /// Carries the resolved master playlist and the storage root it sits under. On failure,
        /// both paths are null.
        /// </summary>
        private class AssetPathResolutionResult
        {
            public string MasterPlaylistPath { get; }
            public string RootPath { get; }
            public bool Success { get; }
            
            
            public AssetPathResolutionResult(bool success)
            {
                Success = success;
            }
            
            public AssetPathResolutionResult(bool success, string masterPlaylistPath, string rootPath) : this(success)
            {
                MasterPlaylistPath = masterPlaylistPath;
                RootPath = rootPath;
            }

        }
        
        private async Task<bool> CopyStreamContent(EditFileWriter fileWriter, IExportStreamContent item,
            CancellationToken token)
        {
            var result = await ResolveMediaPath(item.AssetID);
            if (!result.Success)
                return false;

            var hlsSerializer = new HLSSerializer();
            // The playlist is parsed only to choose tracks; the master file itself is added
            // unchanged further down.
            var masterPlaylist = hlsSerializer.Deserialize(System.IO.File.ReadAllText(result.MasterPlaylistPath)) as HLSMasterPlaylist;

            // When there are several variants, only the first one after sorting by priority for
            // the user's video quality is kept, so segments of a single variant are collected.
            if (masterPlaylist.Variants.Count > 1)
            {
                var quality = _userConfigurationService.Options.Current.PlaybackOptions.VideoQuality;
                var prioritizedVariants = masterPlaylist.Variants.VariantsSortedByPriority(quality)
                    .FirstOrDefault();
                
                masterPlaylist.Variants = new List<HLSVariant>() {prioritizedVariants};
            }

            // The clip's playback range, in milliseconds, bounds which segments are taken.
            var timeFrame = TimeFrame.FromMilliseconds((long)item.GetPlaybackStartTime(),
                (long)item.GetPlaybackEndTime());
            
            var paths = ProcessMasterPlaylist(Path.GetDirectoryName(result.MasterPlaylistPath), item.AssetID, token, masterPlaylist, timeFrame);

            // The master playlist is added after its tracks and segments.
            paths.Add(result.MasterPlaylistPath);
            var success = true;
            
            foreach (var path in paths)
            {
                // Removing the root leaves a path relative to storage: with root /store, the file
                // /store/abc/master.m3u8 gives /abc/master.m3u8.
                var file = new MediaFile
                {
                    RelativePath = path.Replace(result.RootPath, string.Empty),
                    ContentType = (int)item.ContentType
                };
                // One failed add marks the item as failed, but the remaining files are still
                // attempted.
                success &= fileWriter.AddMedia(file, path, token);;
            }

            return success;
        }

        private async Task<bool> CopyFullStream(EditFileWriter fileWriter, IExportStreamContent item,
            CancellationToken token, Action<int> progressReport = null)
        {
            var result = await ResolveMediaPath(item.AssetID);
            if (!result.Success)
                return false;
            
            // Segments come first and playlists after them, both found recursively under the asset
            // folder of the chosen root.
            var paths = Directory.GetFiles(Path.Combine(result.RootPath, item.AssetID), "*.ts", SearchOption.AllDirectories)
                .Concat(Directory.GetFiles(Path.Combine(result.RootPath, item.AssetID), "*.m3u8",
                    SearchOption.AllDirectories)).ToArray();

            var success = true;
            for (int i = 0; i < paths.Length; i++)
            {
                var path = paths[i];
                var file = new MediaFile
                {
                    RelativePath = path.Replace(result.RootPath, string.Empty),
                    ContentType = (int)item.ContentType
                };
                success &= fileWriter.AddMedia(file, path, token);
                // Progress is reported before advancing, so four files report 0, 25, 50 and 75.
                // The caller's own item report then completes the step.
                progressReport?.Invoke(Convert.ToInt32((double)i / paths.Length * 100));
            }

            return success;
        }

        private async Task<AssetPathResolutionResult> ResolveMediaPath(string assetId)
        {
            // The non-permanent location is the default; the permanent one may replace it below.
            var cachedBuilder = _assetLocator.Create(permanent: false);
            var localPath = cachedBuilder.GetMasterPlaylistPath(assetId);
            var rootPath = cachedBuilder.GetRootPath();
            
            var fullBuilder = _assetLocator.Create(permanent: true);
            var fullPath = fullBuilder.GetMasterPlaylistPath(assetId);
            var fullRoot = fullBuilder.GetRootPath();
            
            if (System.IO.File.Exists(fullPath))
            {
                // Permanent storage wins outright when the non-permanent location has no master
                // playlist.
                var shouldSwitchToFullPath = !System.IO.File.Exists(localPath);
                if (!shouldSwitchToFullPath)
                {
                    var cachedSegmentCount = new DirectoryInfo(Path.Combine(rootPath, assetId))
                        .GetFiles("*.ts", SearchOption.AllDirectories).Count();
                    
                    var fullSegmentCount = new DirectoryInfo(Path.Combine(fullRoot, assetId))
                        .GetFiles("*.ts", SearchOption.AllDirectories).Count();
                    
                    // Otherwise permanent storage wins only with strictly more .ts files, for
                    // example 120 against 40. Equal counts keep the non-permanent copy.
                    shouldSwitchToFullPath = fullSegmentCount > cachedSegmentCount; 
                }

                if (shouldSwitchToFullPath)
                {
                    localPath = fullPath;
                    rootPath = fullRoot;
                }
            }
            
            // Fails when neither location holds the master playlist.
            if (!System.IO.File.Exists(localPath))
            {
                Log.Logger.Warning($"Cannot resolve local path for {assetId}");
                return new AssetPathResolutionResult(false);
            }

            return new AssetPathResolutionResult(true, localPath, rootPath);
        }

        /// <summary>
        /// Union drops URIs that appear both as a media and as a variant, so no track is listed
        /// twice. Each track contributes its playlist path followed by its segment paths.
        /// </summary>
        private List<string> ProcessMasterPlaylist(string root, string assetId, CancellationToken ct, HLSMasterPlaylist masterPlaylist, TimeFrame timeFrame)
        {

            // Get all track indexes for all variants and medias. 
            // Then, for each one, get the list of segments within the time frame of the requested media,
            // for the variants and medias combined
            var trackIndexes = masterPlaylist.Medias.Select(x => x.Uri)
                .Union(masterPlaylist.Variants.Select(x => x.Uri))
                .Select(x =>
                {
                    // For example, '/audio/en/index.m3u8' becomes audio, en and index.m3u8 joined
                    // by the platform separator, under the master playlist's folder.
                    var localPath = x.TrimStart(_slash).Replace(_slash[1], Path.DirectorySeparatorChar);
                    return Path.Combine(root, localPath);
                })
                .SelectMany(x => GetTrackSegments(x, assetId, ct, timeFrame))
                .ToList();

            Log.Logger.Information("Exporting Edit: Found {Count} files for copying", trackIndexes.Count);

            return trackIndexes;
        }

        private List<string> GetTrackSegments(string trackUri, string assetId, CancellationToken ct, TimeFrame timeFrame = null)
        {
            var playlist = new List<string>();
            var trackPath = trackUri;

            // The track playlist itself comes first in the returned list, ahead of its segments.
            playlist.Add(trackPath);

            HLSMediaPlaylist trackPlaylist = null;
            
            try
            {
                trackPlaylist =
                    (HLSMediaPlaylist) new HLSSerializer().Deserialize(File.ReadAllText(trackPath));
            }
            catch (Exception e)
            {
                // Read or parse failures surface with the playlist path, and they end the whole
                // item in ExportEdit's catch.
                throw new InvalidOperationException("Unable to read the media play list file " + trackPath, e);
            }

            // Segment URIs are resolved against the track playlist's folder, not the master's.
            var root = Path.GetDirectoryName(trackPath);

            List<HLSMediaSegment> segments = null;
            if (timeFrame != null)
            {
                // Segments are sorted by start time, so the first three taken below are the
                // earliest segments of the track.
                segments = trackPlaylist.Segments.OrderBy(seg => seg.StartTime).ToList();
                // Playlist data as of 29/04/2022 sometimes does not have the correct EXT-X-DISCONTINUITY tag in the playlist, which caused the last frame
                // of the previous playlist and the first frame of the next playlist be rendered at the same time, cause flickering.
                // This is a workaround to render the last few frames of the previous playlist before the current playlist.
                var preInsertSegments = segments.Take(3);
                // Keeps the segments that overlap the range once it is widened by the safe zones.
                // A segment from 10 to 16 survives a start of 18 only if the zone before is at
                // least 2.
                segments = segments.Where(seg => timeFrame.StartTime - Pelberia.Asset.DownloadClient.Constants.HlsSegmentSafeZoneBefore <= seg.StartTime + seg.Duration &&
                                  seg.StartTime <= timeFrame.EndTime + Pelberia.Asset.DownloadClient.Constants.HlsSegmentSafeZoneAfter).ToList();
                // The earliest segments not already kept are placed at the front, in start order.
                segments.InsertRange(0, preInsertSegments.Where(s => !segments.Contains(s)));
            }
            else
            {
                // Without a range, every segment is kept in playlist order.
                segments = trackPlaylist.Segments;
            }

            playlist.AddRange(segments.Select(x =>
            {
                var localPath = x.Uri;
                return Path.Combine(root, localPath);
            }).ToList());
            return playlist;

        }
        

        private bool CopyCachedContent(EditFileWriter fileWriter, IExportMediaContent item,
            CancellationToken token)
        {
            var filePath = item.GetMediaPath();
            if (!File.Exists(filePath))
            {
                Log.Logger.Warning("Missing image file " + filePath + " while exporting");
                return false;
            }
            
            // Only the file name is kept, so the file sits at the package root rather than under
            // an asset folder.
            var fileName = Path.GetFileName(filePath);
            var file = new MediaFile
            {
                RelativePath = fileName,
                ContentType = (int)item.ContentType
            };
            return fileWriter.AddMedia(file, filePath, token);
        }
    }
}
