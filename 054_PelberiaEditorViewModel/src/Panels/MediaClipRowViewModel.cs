/*
 * Row view model for a clip backed by media files. Media sources come from the model's filtered
 * video sources first and from its File-type sources otherwise. GetMediaPath and
 * GetFallbackCachePath map the first and second of these sources into the storage locator's local
 * video cache. Playback timings are created lazily as MediaClipPlaybackTimings, and a real
 * duration set before or after that creation is applied to them. Cloning builds a new row on a
 * copied model with the same services.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pelberia.Data;
using Pelberia.Editor.Data;
using Pelberia.Editor.Infrastructure.Content;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sport;
using LanvaLix.Assets;
using LanvaLix.Editor;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Panels;

public class MediaClipRowViewModel : PlaylistTaggableRowBaseViewModel, IResourceFallbackContent, IExportMediaContent
{
    private readonly IStorageLocator _storageLocator;
    private readonly IScopeAccessProvider _scopeAccess;

    /// <summary>
    /// Duration known from the media itself; it is kept here so InitTimings can apply it if it was
    /// set before the timings existed.
    /// </summary>
    private ulong? _realDuration;

    private MediaClipPlaybackTimings? _timings;

    /// <inheritdoc />
    public MediaClipRowViewModel(CustomerClipState model,
                                 ISportsContent sportsData,
                                 IStorageLocator storageLocator,
                                 IScopeAccessProvider scopeAccess,
                                 IAppConfigurationService appConfigurationService,
                                 IDispatcher dispatcher,
                                 IMvvmManager mvvmManager,
                                 ITaggingCommander taggingCommander,
                                 IClipTrimService clipTrimService)
        : base(model, sportsData, dispatcher, appConfigurationService, mvvmManager, taggingCommander, clipTrimService)
    {
        _storageLocator = storageLocator;
        _scopeAccess = scopeAccess;
    }

    public override MediaContentType ContentType => MediaContentType.Media;

    /// <summary>
    /// Has no setter and is not assigned here, so it reads false.
    /// </summary>
    public override bool CanSwitchPlayerMode { get; }

    public override bool CanStartLate => true;

    public ulong? RealDuration
    {
        get => _realDuration;
        set
        {
            _realDuration = value;

            // Does nothing until InitTimings has created the timings; the stored value is applied
            // then.
            _timings?.OverrideDuration(value);
        }
    }

    protected override IPlaybackTimings InitTimings(CustomerClipState model)
    {
        // Creates the timings once; later calls return the same instance, even for a different
        // model.
        if (_timings == null)
        {
            _timings = new MediaClipPlaybackTimings(model);
            if (_realDuration.HasValue) _timings.OverrideDuration(_realDuration);
        }

        return _timings;
    }

    protected override int GetAdjustedTimeForModel(ulong? time)
    {
        // Relies on InitTimings having run, since _timings is dereferenced without a null check.
        return System.Convert.ToInt32(_timings.GetAdjustedTimeForSet(time));
    }

    string IResourceContent.GetCachePath()
    {
        return GetMediaPath();
    }

    /// <summary>
    /// Gets the local path on disk to where the source should be stored.
    /// </summary>
    /// <returns>The an URL to the clip on disk.</returns>
    public string GetMediaPath()
    {
        var videoLocation = _storageLocator.LocalVideoCache;
        var videoSource = GetMediaSource();
        // No source yields an empty string, not null.
        if (videoSource == null)
            return string.Empty;

        return Path.Combine(videoLocation, videoSource.FileName);
    }

    public string? GetFallbackCachePath()
    {
        var videoLocation = _storageLocator.LocalVideoCache;
        var videoSources = GetMediaSources();

        // A fallback needs at least two non-null sources; the second element of the sequence is
        // then used.
        if (videoSources.Count(vs => vs != null) < 2) return string.Empty;

        var fileName = videoSources.Skip(1).FirstOrDefault()?.FileName;

        if (fileName == null) return string.Empty;

        return Path.Combine(videoLocation, fileName);
    }

    public string GetExtension()
    {
        var videoSource = GetMediaSource();
        // Keeps everything from the first dot onward, so "clip.final.mp4" yields ".final.mp4".
        return videoSource.FileName.Substring(videoSource.FileName.IndexOf('.'));
    }

    /// <summary>
    /// Filtered video sources come first; the model's plain file source is used only when none
    /// matches.
    /// </summary>
    public override IResourceMediaSource? GetMediaSource() => RetrieveVideoSource<IResourceMediaSource>(FilteredVideoSources()) ??             // Video
                                                              RetrieveMediaSource<IResourceMediaSource>(MediaSourceType.File);             // File source

    public IEnumerable<IResourceMediaSource> GetMediaSources()
    {
        // The File-type sources are used only when the filtered video list is null or empty.
        var videoSources = RetrieveVideoSources<IResourceMediaSource>(FilteredVideoSources());
        if (videoSources != null && videoSources.Any())
        {
            return videoSources;
        }

        return RetrieveMediaSources<IResourceMediaSource>(MediaSourceType.File);
    }

    public override CustomerClipRowBaseViewModel Clone()
    {
        // Passing resetIds false keeps the model's identifiers, while CloneForCustomEdit passes
        // true. CopySyncState carries the sync state into the new row.
        var model = (CustomerClipState)Model.Clone(resetIds: false);
        var viewModel = new MediaClipRowViewModel(model, SportsData, _storageLocator, _scopeAccess, AppConfigurationService, Dispatcher, Mvvm, TaggingCommander, ClipTrimService);
        CopySyncState(viewModel);
        return viewModel;
    }

    public override CustomerClipRowBaseViewModel CloneForCustomEdit()
    {
        var model = (CustomerClipState)Model.Clone(resetIds: true);
        var viewModel = new MediaClipRowViewModel(model, SportsData, _storageLocator, _scopeAccess, AppConfigurationService, Dispatcher, Mvvm, TaggingCommander, ClipTrimService);
        CopySyncState(viewModel);
        return viewModel;
    }

    /// <summary>
    /// Passes true as the third argument, whereas SegmentedClipViewModel's version defaults it to
    /// false.
    /// </summary>
    private IEnumerable<VideoSource> FilteredVideoSources() => Model.GetVideoSources(AppConfigurationService.VideoDeliveryHost,  _scopeAccess.HighQualityVideo, true);
}
