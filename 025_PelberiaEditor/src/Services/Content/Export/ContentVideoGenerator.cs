/*
 * Exports content items as MP4 files by handing an SDK concatenation encoder a build of inputs and
 * overlays. GenerateAsync allows only one export at a time: it holds a VideoBuild snapshot of the
 * items in Build while the derived GenerateAsyncInternal runs, and clears it afterwards. The
 * protected helpers are available to derived code: WaitUntilCached prepares an item, and
 * GenerateContent picks a slide, cached-media or stream input by content type, adds text overlays
 * and encodes. Temporary slide, overlay and playlist files go to a shared temp folder and are
 * deleted through a CompositeDisposable once encoding ends.
 */
using Pelberia.Client;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model;
using static Pelberia.Editor.Model.Constants;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Services.Content.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Media.Formats.HLS;
using Pelberia.SourceManager.VMS.Services;
using Pelberia.Vid.Sdk.Model.Common;
using Pelberia.Vid.Sdk.Model.Cut;
using Pelberia.Vid.Sdk.Service.Concat;
using System.Reactive.Disposables;

namespace Pelberia.Editor.Services.Content.Export;

internal abstract partial class ContentVideoGenerator : IContentGenerator
{
    public ContentGenerationType Type => ContentGenerationType.Video;

    /// <summary>
    /// Output frame size passed to the encoder for every MP4; slide bitmaps use the separate
    /// SlideMeasures size.
    /// </summary>
    protected const int VideoWidth = 1280;
    protected const int VideoHeight = 720;

    /// <summary>
    /// Non-null only while GenerateAsync runs; GenerateTextOverlayItems reads it, so overlays can
    /// only be built during an export.
    /// </summary>
    protected internal VideoBuild Build { get; private set; }

    protected bool IsBuildInProgress => Build != null;

    protected string ExportPath { get; }

    protected IExportProgress Progress { get; }

    protected IMediaFileAnalyzer MediaFileAnalyzer { get; }

    /// <summary>
    /// Read from the live user options on each access, so a changed setting applies to the next
    /// playlist that is narrowed.
    /// </summary>
    protected EditorVideoQuality PreferredQuality => _userConfigurationService.Options.Current.PlaybackOptions.VideoQuality;

    /// <summary>
    /// Scratch folder under the system temp path, shared by slide PNGs and overlay images; created
    /// in the constructor.
    /// </summary>
    private readonly string _tempPath;


    private readonly ILocalStoragePathBuilderFactory _assetLocalStorage;
    private readonly IOriginalVideoLinkProvider _originalVideoLinkProvider;
    private readonly IUserConfigurationService _userConfigurationService;
    private readonly ITextOverlayContentGenerator _textOverlayContentGenerator;
    private readonly IFileSystemHelper _fileSystemHelper;
    private readonly IEncodeClientProvider _encoderClientProvider;
    private readonly bool _includeTextOverlay;

    public ContentVideoGenerator(ILocalStoragePathBuilderFactory assetLocator,
        IOriginalVideoLinkProvider originalVideoLinkProvider,
        IUserConfigurationService userConfigurationService,
        ITextOverlayContentGenerator textOverlayContentGenerator,
        IFileSystemHelper fileSystemHelper,
        IEncodeClientProvider encoderClientProvider,
        string path, bool includeTextOverlay, IExportProgress progress,
        IMediaFileAnalyzer mediaFileAnalyzer,
        string videoFolder = "video"
        )
    {

        // Only the asset locator and the analyzer are null-checked; the other dependencies are
        // stored as given.
        _assetLocalStorage = assetLocator ?? throw new ArgumentNullException(nameof(assetLocator));
        _originalVideoLinkProvider = originalVideoLinkProvider;
        _userConfigurationService = userConfigurationService;
        _textOverlayContentGenerator = textOverlayContentGenerator;
        _fileSystemHelper = fileSystemHelper;
        _encoderClientProvider = encoderClientProvider;
        _includeTextOverlay = includeTextOverlay;
        MediaFileAnalyzer = mediaFileAnalyzer ?? throw new ArgumentNullException(nameof(mediaFileAnalyzer));
        Progress = progress;
        // Output goes into a subfolder of the given path, "video" by default; CleanupAsync deletes
        // that subfolder.
        ExportPath = Path.Combine(path, videoFolder);
        _tempPath = Path.Combine(Path.GetTempPath(), "SynergyEditor");
        fileSystemHelper.DirectoryEnsureExists(_tempPath);
    }

    public async Task<bool> GenerateAsync(IEnumerable<IExportContent> items, CancellationToken token)
    {
        // Currently each export needs to be performed serially.
        // For this reason we skip new requests while one is in progress.
        if (IsBuildInProgress)
        {
            return false;
        }

        try
        {
            // Build is set before the derived work starts so overlay generation can find each
            // item's position in the list.
            Build = new VideoBuild(items);
            return await GenerateAsyncInternal(items, token);
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown without being logged.
            throw;
        }
        catch (Exception ex)
        {
            // Other failures are logged here and rethrown; the finally block runs in every case.
            Serilog.Log.Error(ex, "Export failed");
            throw;
        }
        finally
        {
            // Clearing Build after success, failure or cancellation lets the next request run
            // instead of being skipped.
            Build = null;
        }
    }

    protected abstract Task<bool> GenerateAsyncInternal(IEnumerable<IExportContent> items, CancellationToken token);

    protected async Task WaitUntilCached(IExportContent item, int index, CancellationToken token)
    {
        // Progress is reported only while the first item (index 0) downloads, and only if it is
        // syncable.
        await item.WaitUntilCached(token, throwIfCanceled: true, doSomething: () =>
        {
            if (index == 0 && item is ISyncableContent syncable)
            {
                Progress.ReportStage(syncable.DownloadProgress, $"Downloading first {item.GetExportEntityName(false).ToLower()}...");
            }
        });

        // An item that did not cache is only logged; no exception is thrown, and the input
        // builders later return null when its file is absent, which marks it as missing.
        if (item.Cached == CacheState.Cached)
        {
            await item.PopulateRealDuration(MediaFileAnalyzer);
        }
        else
        {
            Serilog.Log.Error("Could not cache item {Id} for export.", item.Id);
        }
    }

    public Task CleanupAsync()
    {
        // Deletion runs on the thread pool: every file in every subfolder is deleted, then the top
        // folder with a non-recursive Delete. Any exception, such as a missing folder or leftover
        // subfolders, is swallowed, so the returned task does not fault.
        return Task.Run(() =>
        {
            try
            {
                var directory = new DirectoryInfo(ExportPath);
                foreach (var file in directory.EnumerateFiles("*.*", SearchOption.AllDirectories))
                {
                    file.Delete();
                }

                directory.Delete();
            }
            catch
            {
            }
        });
    }

    /// <summary>
    /// Encodes one item to ExportPath/{order}.mp4 and returns true only if the encoder succeeded
    /// and the item's input was found. Unlike GenerateAsync, every exception here, cancellation
    /// included, is logged and turned into false.
    /// </summary>
    protected async Task<bool> GenerateContent(int order, IExportContent item, CancellationToken token)
    {
        try
        {
            SingleMp4Build build = new();
            IConcat concatter = _encoderClientProvider.CreateConcatter();

            // The handler gets a one-item list, so Concatter_Progressed, which reports only for
            // more than one item, reports nothing on this path.
            concatter.Progressed += (_, e) => Concatter_Progressed(e, [item]);
            concatter.Traced += Concatter_Traced;
            concatter.Errored += Concatter_Errored;

            var hasMissingItem = false;
            // Offset 0 because the item starts at the beginning of its own output file.
            var (itemProcessed, cleanup) = await GenerateContent(order, item, 0, build);
            if (!itemProcessed)
            {
                Serilog.Log.Warning($"Export has some missing item");
                hasMissingItem = true;
            }

            // Disposed when this method returns, after Start has completed, so temporary slides
            // and playlists exist for the whole encode.
            using var _ = new CompositeDisposable((IDisposable)cleanup);

            // Cancelling the token asks the running encoder to stop.
            token.Register(() => concatter.Stop());

            var orderString = order.ToString();
            // For example order 3 writes ExportPath/3.mp4.
            var path = Path.Combine(ExportPath, $"{orderString}.mp4");

            Result result = await concatter.Start(build, path, VideoWidth, VideoHeight);
            if (!result.Success)
            {
                Serilog.Log.Error($"Export failed with error {{Error}}", result.Error.Message);
            }

            return result.Success && !hasMissingItem;
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Export failed");
            return false;
        }
    }

    protected async Task<(bool, CompositeDisposable)> GenerateContent(int order, IExportContent item, ulong itemStartOffset, SingleMp4Build build)
    {
        // Collects deletions of temporary files; it is returned on both paths so the caller always
        // disposes it.
        var cleanup = new CompositeDisposable();

        SingleMp4BuildInputItem input;
        if (item is IPlaybackTimingsWithPlaybackMode direct)
        {
            // Items that support a playback mode are forced to direct mode before their input is
            // built.
            direct.MediaMode = StreamPlaybackMode.Direct;
        }
        switch (item.ContentType)
        {
            case MediaContentType.Image:
            case MediaContentType.TextSlide:
                input = AddSlide(item, cleanup);
                break;

            case MediaContentType.LiveCameraVideo:
            case MediaContentType.LiveCameraImage:
            case MediaContentType.LocationVideo:
            case MediaContentType.Media:
                input = AddCachedContent(item as IExportMediaContent);
                break;

            case MediaContentType.StreamClip:
            case MediaContentType.FullStream:
                input = await AddStreamContent(item as IExportStreamContent, cleanup);
                break;

            // Should never get here...
            default:
                // GenerateContent(order, item, token) catches this and returns false.
                throw new NotSupportedException();
        }

        if (input == null)
        {
            // No input was found, so nothing is added to the build and no overlays are generated.
            return (false, cleanup);
        }

        build.AddInput(input);

        // Images and text slides always get overlays, even with text overlays off, since a slide
        // is only a black still.
        if (_includeTextOverlay || item.ContentType is MediaContentType.Image or MediaContentType.TextSlide)
        {
            foreach (var entity in await GenerateTextOverlayItems(order, item, itemStartOffset))
            {
                build.AddOverlay(entity);
            }
        }

        return (true, cleanup);
    }

    /// <summary>
    /// A slide is a black still of the slide size written to a temporary PNG, shown for the
    /// item's playback duration; its text overlays are laid over it. The file is deleted on
    /// cleanup.
    /// </summary>
    private SingleMp4BuildInputItem AddSlide(IExportContent item, CompositeDisposable cleanup)
    {
        // A random name keeps slides from overwriting each other in the shared temp folder.
        var slidePath = Path.Combine(_tempPath, $"{Guid.NewGuid():N}.png");
        using (var bitmap = CreateSlideBitmap(item))
        using (var stream = _fileSystemHelper.CreateFileStream(slidePath, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            WriteSlide(bitmap, stream);
        }

        cleanup.Add(Disposable.Create(() => _fileSystemHelper.FileDelete(slidePath)));
        // The still is shown for the item's playback duration, converted from milliseconds.
        return new ImageInputItem(slidePath, TimeSpan.FromMilliseconds(item.GetPlaybackDuration()));
    }

    /// <summary>
    /// Stream content is read from the asset's HLS playlist (offline, then online), else from the
    /// original video; null when none exists. A multi-quality playlist is narrowed to the
    /// preferred quality in a temporary playlist that is deleted on cleanup.
    /// </summary>
    private Task<SingleMp4BuildInputItem> AddStreamContent(IExportStreamContent item, CompositeDisposable cleanup)
    {
        var assetPath = GetAssetPath(item, out var isOriginalVideo);
        // A null input makes the caller report a missing item.
        if (string.IsNullOrEmpty(assetPath) || !_fileSystemHelper.FileExists(assetPath))
        {
            return Task.FromResult<SingleMp4BuildInputItem>(null);
        }

        // Only HLS playlists are narrowed; with more than one variant, assetPath is replaced by a
        // temporary single-variant copy.
        if (!isOriginalVideo && GenerateSingleQualityMasterPlaylist(ref assetPath))
        {
            // Copied to a local so the delete closure captures the final temporary path.
            var singleQualityPlaylist = assetPath;
            cleanup.Add(Disposable.Create(() => _fileSystemHelper.FileDelete(singleQualityPlaylist)));
        }

        TimeSpan trimInOffset = TimeSpan.FromMilliseconds(item.GetPlaybackStartTime());
        TimeSpan trimDuration = TimeSpan.FromMilliseconds(item.GetPlaybackDuration());
        return Task.FromResult<SingleMp4BuildInputItem>(new VideoInputItem(assetPath, trimDuration, trimInOffset));
    }

    private SingleMp4BuildInputItem AddCachedContent(IExportMediaContent item)
    {
        if (!_fileSystemHelper.FileExists(item.GetMediaPath()))
        {
            return null;
        }

        // When the item type can't seek, an untrimmed item uses the whole file with its measured
        // real duration; a trimmed one falls through to the normal trim below.
        if (item is IPlaybackRangeNotSupported rangeNotSupported)
        {
            if (rangeNotSupported.RealDuration.HasValue && !item.HasTrim())
            {
                return new VideoInputItem(item.GetMediaPath(), TimeSpan.FromMilliseconds(rangeNotSupported.RealDuration.Value));
            }
        }

        // Pass exactly the relevant part of the originalvideo
        TimeSpan trimInOffset = TimeSpan.FromMilliseconds(item.GetPlaybackStartTime());
        TimeSpan trimDuration = TimeSpan.FromMilliseconds(item.GetPlaybackDuration());
        return new VideoInputItem(item.GetMediaPath(), trimDuration, trimInOffset);
    }

    private (TimeSpan contentRelativeStartTime, TimeSpan duration) GetContentTiming(IExportContent content)
    {
        // Same rule as AddCachedContent, in content-relative time: an untrimmed item with
        // RealDuration 12000 gives (0, 12 s).
        if (content is IPlaybackRangeNotSupported rangeNotSupported)
        {
            if (rangeNotSupported.RealDuration.HasValue && !content.HasTrim())
            {
                return (TimeSpan.Zero, TimeSpan.FromMilliseconds(rangeNotSupported.RealDuration.Value));
            }
        }

        return (TimeSpan.FromMilliseconds(content.GetRelativePlaybackStartTime()), TimeSpan.FromMilliseconds(content.GetPlaybackDuration()));
    }
    private async Task<IEnumerable<SingleMp4BuildOverlayItem>> GenerateTextOverlayItems(int order, IExportContent item, ulong itemStartOffset)
    {
        var result = new List<SingleMp4BuildOverlayItem>();

        // Worked example: itemStartOffset 10000 puts the item at 10 s in the output; with trim-in
        // 5 s and duration 20 s the clip ends at 30 s.
        var clipStartTime = TimeSpan.FromMilliseconds(itemStartOffset);
        var contentTiming = GetContentTiming(item);
        var contentRelativeTrimInTime = contentTiming.contentRelativeStartTime;
        var contentRelativeTrimOutTime = contentRelativeTrimInTime + contentTiming.duration;

        // Special check for text overlay content tags
        if (item is ITextOverlayContentSource textOverlayContentSource)
        {
            // Timing was already read from the original item above, so its trim still drives the
            // overlay times.
            item = (IExportContent)textOverlayContentSource.GetTextOverlayContent();
        }

        var clipEndTime = clipStartTime + contentTiming.duration;
        // Looked up after the replacement above, in the array snapshot held by Build.
        var isLastItem = Build.ItemsToExport.IndexOf(item) == Build.ItemsToExport.Length - 1;

        if (item is ITextOverlayContent textOverlayContent)
        {
            var textOverlayPaths = await _textOverlayContentGenerator
                .GenerateTextOverlayContent(textOverlayContent, order, _tempPath, contentRelativeTrimOutTime)
                .ToList();


            for (var index = 0; index < textOverlayPaths.Count; index++)
            {
                // An overlay's own start maps to output time as clipStart + start - trimIn; with
                // the example above, a start of 2 s gives 7 s, which is clamped to 10 s.
                var startTime = clipStartTime + textOverlayPaths[index].startTime - contentRelativeTrimInTime;
                if (startTime < clipStartTime)
                {
                    startTime = clipStartTime;
                }

                // Each overlay lasts until the next one starts, the last until the clip ends; a
                // next start of 8 s gives 10 + 8 - 5 = 13 s, so the first overlay runs from 10 s
                // to 13 s and the second from 13 s to 30 s.
                var stopTime = index < textOverlayPaths.Count - 1
                   ? clipStartTime + textOverlayPaths[index + 1].startTime - contentRelativeTrimInTime
                   : clipEndTime;

                // Overlays that end before the clip starts, or have no length, are dropped.
                if (stopTime <= clipStartTime || startTime == stopTime)
                {
                    continue;
                }

                result.Add(new SingleMp4BuildOverlayItem(textOverlayPaths[index].filename, startTime, stopTime));
            }

            // StopTime holds milliseconds, as the comparison shows. Overlays ending exactly at the
            // clip end are moved by 100 ms: in a single-file build, before the last item, 30000
            // becomes 29900 so the text doesn't spill onto the next item; otherwise it becomes
            // 30100.
            foreach(var replaceOverlay in result.Where(o=>o.StopTime.GetValueOrDefault() == clipEndTime.TotalMilliseconds))
            {
                if (Build.IsSingleFile && !isLastItem)
                {
                    replaceOverlay.StopTime = replaceOverlay.StopTime.Value - 100;
                }
                else
                {
                    replaceOverlay.StopTime = replaceOverlay.StopTime.Value + 100;
                }
            }
        }

        return result;
    }

    protected void Concatter_Progressed(EventProgressed e, IEnumerable<IExportContent> itemsToExport)
    {
        // Reports only when stats arrive and more than one item is exported, and the fraction is
        // always 0.
        if (e.Stats != null)
        {
            var items = itemsToExport.ToList();
            var entityName = items.GetExportEntityName();
            if (items.Count > 1)
            {
                // The concat stats of this SDK model name no item index, so the stage is reported
                // for the whole list.
                Progress.ReportStage(0, $"Exporting {items.Count} {entityName}...");
            }
        }
    }

    protected void Concatter_Errored(object sender, EventErrored e)
    {
        if (e.Error != null)
        {
            // Missing message or stack trace parts are logged as "(empty)".
            Serilog.Log.Error($"VidSDK Error: Exception {{Msg}}, StackTrace {{StackTrace}}",
                e.Error.HasMessage ? e.Error.Message : "(empty)",
                e.Error.HasStackTrace ? e.Error.StackTrace : "(empty)");
        }
    }

    protected void Concatter_Traced(object sender, EventTraced e)
    {
        if (e.Trace != null)
        {
            Serilog.Log.Information($"VidSDK: {{Line}}", e.Trace.Line);
        }
    }

    protected static SkiaSharp.SKBitmap CreateSlideBitmap(IExportContent item)
    {
        // Opaque black bitmap of the slide size; no text is drawn here, since the text comes from
        // overlays.
        var bitmap = new SkiaSharp.SKBitmap(
            SlideMeasures.SlideWidth,
            SlideMeasures.SlideHeight,
            SkiaSharp.SKColorType.Rgb888x,
            SkiaSharp.SKAlphaType.Opaque);

        bitmap.Erase(SkiaSharp.SKColors.Black);

        return bitmap;
    }

    protected static void WriteSlide(SkiaSharp.SKBitmap bitmap, Stream stream)
    {
        using var image = SkiaSharp.SKImage.FromBitmap(bitmap);
        // Encoded as PNG with 80 as the quality argument.
        using var encoded = image.Encode(SkiaSharp.SKEncodedImageFormat.Png, 80);
        encoded.SaveTo(stream);
    }

    /// <summary>
    /// Generates the new master playlist if anly variant other than the selected exist.
    /// </summary>
    /// <param name="masterPlaylistPath"></param>
    /// <returns>True if a new playlist has been created, false otherwise</returns>
    protected bool GenerateSingleQualityMasterPlaylist(ref string masterPlaylistPath)
    {
        HLSSerializer serializer = new HLSSerializer(null);
        // Only a master playlist with more than one variant is rewritten; a media playlist or a
        // single variant returns false and leaves the path unchanged.
        if ((serializer.Deserialize(_fileSystemHelper.ReadAllText(masterPlaylistPath)) as HLSMasterPlaylist) is HLSMasterPlaylist masterPlaylist
            && masterPlaylist?.Variants.Count > 1)
        {
            // Keeps the first variant in priority order for the preferred quality.
            HLSVariant preferredVariant = masterPlaylist.Variants.VariantsSortedByPriority(PreferredQuality)
                .FirstOrDefault();
            masterPlaylist.Variants = new List<HLSVariant>() { preferredVariant };
            // Create a new temporary file with only one variant
            string newPath =
                Path.Combine(
                    Path.GetDirectoryName(Path.GetFullPath(masterPlaylistPath)),
                    Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".m3u8"
                );
            _fileSystemHelper.WriteAllText(newPath, serializer.Serialize(masterPlaylist));
            masterPlaylistPath = newPath;
            return true;
        }

        return false;
    }

    protected string GetAssetPath(IExportStreamContent item, out bool isOriginalVideo)
    {
        // Lookup order: permanent storage, then non-permanent storage, then the original video
        // link.
        isOriginalVideo = false;

        // Just take the network path, do not try go get a local one.
        // In case there is a local HLS, is not garanteed the sequencing matches exactly the same time than original video we're trimming.
        var assetPath = _assetLocalStorage.Create(permanent: true)
            .GetMasterPlaylistPath(item.AssetID);

        // Try with online
        if (!_fileSystemHelper.FileExists(assetPath))
        {
            assetPath = _assetLocalStorage.Create(permanent: false)
                .GetMasterPlaylistPath(item.AssetID);
        }

        // Try with the original video
        if (!_fileSystemHelper.FileExists(assetPath))
        {
            assetPath = _originalVideoLinkProvider.ReadLink(item.AssetID)?.OriginalVideoPath;
            // Set whenever this fallback is reached, even if no link exists and the path is null;
            // the caller checks for an empty path.
            isOriginalVideo = true;
        }

        return assetPath;
    }

    /// <summary>
    /// Snapshot of the items of one export, held in Build for its duration.
    /// </summary>
    internal class VideoBuild
    {
        public IExportContent[] ItemsToExport { get; }

        /// <summary>
        /// Not set in this class; when true, overlays ending at a non-last item's end are shortened
        /// instead of extended.
        /// </summary>
        public bool IsSingleFile { get; set; } = false;   

        public VideoBuild(IEnumerable<IExportContent> itemsToExport)
        {
            // Copied to an array, so later changes to the source sequence don't affect index
            // lookups.
            ItemsToExport = itemsToExport.ToArray();
        }

    }
}
