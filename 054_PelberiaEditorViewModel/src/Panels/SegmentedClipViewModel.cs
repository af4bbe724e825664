/*
 * Row view model for a segmented stream clip whose capture cut (StartTime/EndTime) and inner trim
 * (TrimInTime/TrimOutTime) can both be edited. GetTrimmings exposes the two as PlayRangeTrimming
 * objects, and SetTrimming routes them back. Inner trims go to the base class, and any other range
 * goes to the clip trim service, after which the inner trim is cleared. MediaMode decides whether
 * the base playback range applies or the range reads 0, and whether a late start is allowed. Media
 * sources are looked up from filtered video sources, then Image, then Video source types.
 */
using System.Collections.Generic;
using System.IO;
using Pelberia.Data;
using Pelberia.Editor.Data;
using Pelberia.Editor.Infrastructure.Content;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sport;
using LanvaLix.Editor;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Interfaces;
using VideoSource = LanvaLix.Assets.VideoSource;

namespace Pelberia.Editor.ViewModel.Panels;

public class SegmentedClipViewModel : PlaylistTaggableRowBaseViewModel,
                                      IResourceContent,
                                      IStreamPlaybackLiveState,
                                      IPlaybackTimingsWithPlaybackMode
{
    protected IStorageLocator StorageLocator { get; }

    protected IScopeAccessProvider ScopeAccess { get; }

    protected virtual bool IsUserClip { get; } = true;

    /// <summary>
    /// A clip with no EndTime is treated as still live.
    /// </summary>
    public virtual bool IsLive => !EndTime.HasValue;

    /// <inheritdoc />
    public SegmentedClipViewModel(CustomerClipState model,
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
        StorageLocator = storageLocator;
        ScopeAccess = scopeAccess;
    }

    public override MediaContentType ContentType => MediaContentType.SegmentMedia;

    /// <summary>
    /// Not initialised here, so it holds the enum's zero value until assigned; CanStartLate and
    /// both playback-range getters depend on it.
    /// </summary>
    public StreamPlaybackMode MediaMode { get; set; }

    protected override IPlaybackTimings InitTimings(CustomerClipState model)
    {
        return new DirectPlaybackTimings(model);
    }

    public override bool CanTrim => true;

    public override bool CanSwitchPlayerMode => true;

    public override bool CanStartLate => MediaMode == StreamPlaybackMode.Default;

    public override ulong GetPlaybackRangeStartTime()
    {
        // Only Default mode uses the base range; Live and any other mode report 0.
        return MediaMode switch
        {
            StreamPlaybackMode.Default => base.GetPlaybackRangeStartTime(),
            StreamPlaybackMode.Live => 0,
            _ => 0
        };
    }

    public override ulong GetPlaybackRangeEndTime()
    {
        return MediaMode switch
        {
            StreamPlaybackMode.Default => base.GetPlaybackRangeEndTime(),
            StreamPlaybackMode.Live => 0,
            _ => 0
        };
    }

    public override CustomerClipRowBaseViewModel Clone()
    {
        var model = (CustomerClipState)Model.Clone(resetIds: false);
        // Clone keeps the model's ids and CloneForCustomEdit resets them; both copy the sync
        // state.
        var viewModel = new SegmentedClipViewModel(model, SportsData, StorageLocator, ScopeAccess, AppConfigurationService, Dispatcher, Mvvm, TaggingCommander, ClipTrimService);
        CopySyncState(viewModel);
        return viewModel;
    }

    public override CustomerClipRowBaseViewModel CloneForCustomEdit()
    {
        var model = (CustomerClipState)Model.Clone(resetIds: true);
        var viewModel = new SegmentedClipViewModel(model, SportsData, StorageLocator, ScopeAccess, AppConfigurationService, Dispatcher, Mvvm, TaggingCommander, ClipTrimService);
        CopySyncState(viewModel);
        return viewModel;
    }

    public override IEnumerable<TrimmingBase>? GetTrimmings()
    {
        // Cut edges come first and the inner trim second; either range can hold null edges.
        var captureCutTrimming = new PlayRangeTrimming
        {
            Start = StartTime,
            End = EndTime,
            Type = PlayRangeTrimming.RangeType.Cut
        };

        var customTrim = new PlayRangeTrimming
        {
            Start = TrimInTime,
            End = TrimOutTime,
            Type = PlayRangeTrimming.RangeType.InnerTrim
        };

        return new[]
        {
            captureCutTrimming,
            customTrim
        };
    }

    public override bool SetTrimming(TrimmingBase trimming,
                                     double? sourceLength)
    {
        if (trimming is not PlayRangeTrimming t)
            return false;

        // Inner trims use the base class handling; every other range type is treated as a cut.
        if (t.Type == PlayRangeTrimming.RangeType.InnerTrim)
            return base.SetTrimming(t, sourceLength);

        // After a successful cut change, the inner trim points are cleared so none is left from
        // the previous cut. True is returned for any non-inner range, whether or not the cut was
        // applied.
        if (ClipTrimService.SetCutTrim(this, t, sourceLength))
        {
            TrimInTime = null;
            TrimOutTime = null;
        }

        return true;
    }

    string IResourceContent.GetCachePath()
    {
        return GetMediaPath();
    }

    public string GetMediaPath()
    {
        var videoLocation = StorageLocator.LocalVideoCache;
        // A source that is not an IResourceMediaSource, including a missing one, gives an empty
        // path.
        var videoSource = GetMediaSource() as IResourceMediaSource;
        if (videoSource == null)
            return string.Empty;

        return Path.Combine(videoLocation, videoSource.FileName);
    }

    /// <summary>
    /// Order: filtered video sources, then an Image-type source, then a Video-type source.
    /// </summary>
    public override IMediaSource? GetMediaSource() => RetrieveVideoSource<IResourceMediaSource>(FilteredVideoSources()) ??             // Video
                                                      RetrieveMediaSource<IResourceMediaSource>(MediaSourceType.Image) ??                  // video thumbnail
                                                      RetrieveMediaSource<IResourceMediaSource>(MediaSourceType.Video) as IMediaSource;                  // Video source

    /// <summary>
    /// The typed interface view returns null when the chosen source is not an IResourceMediaSource.
    /// </summary>
    IResourceMediaSource? IMediaSourceProvider<IResourceMediaSource>.GetMediaSource() => GetMediaSource() as IResourceMediaSource;

    /// <summary>
    /// useClipVideo defaults to false, and GetMediaSource calls this without an argument.
    /// </summary>
    private IEnumerable<VideoSource> FilteredVideoSources(bool useClipVideo = false) => Model.GetVideoSources(AppConfigurationService.VideoDeliveryHost,  ScopeAccess.HighQualityVideo, useClipVideo);
}
