/*
 * Row view model for stream and video clips. Its playback timings replace an unset start time with
 * the clip's event timing, and shift trims that sit below the start into absolute time. After
 * StartTime or EndTime has stayed unchanged for one second, the clip's sync job is cancelled,
 * download progress drops to 0, and a new sync is scheduled if a duration exists. The EndTime path
 * then raises IsLive on the main thread. The playback range depends on MediaMode: Synchronized
 * defers to the base class, Full uses archive MP4 segment bounds or the broadcast event timing,
 * and other modes give 0.
 */
using ReactiveUI;
using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Content;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Interfaces;
using LanvaLix.Editor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Panels
{
  /// <summary>
  /// Video content - both streams and videos
  /// </summary>
  public class StreamClipRowViewModel : PlaylistTaggableRowBaseViewModel, IStreamMediaContent, IExportStreamContent
  {
    /// <summary>
    /// Required: the constructor throws on null, because the EndTime pipeline uses it to get back
    /// onto the main thread.
    /// </summary>
    private readonly ISchedulerProvider _schedulerProvider;

    protected ISyncJobsRegistry SyncJobsRegistry { get; }

    /// <summary>
    /// Null when there is no media source or no asset reference.
    /// </summary>
    public string AssetID => GetMediaSource()?.AssetRef?.AssetID;

    public virtual bool IsLive => false;

    public override MediaContentType ContentType
    {
      get
      {
        return MediaContentType.StreamClip;
      }
    }

    public override ulong MinimumStartTime
    {
      // Never below 1, even when the full-mode start works out to 0.
      get => Math.Max(1, GetPlaybackRangeStartTimeFullMode());
    }

    public StreamClipRowViewModel(
      CustomerClipState model, ISportsContent sportsData,
      ISyncJobsRegistry syncJobsRegistry,
      IDispatcher dispatcher,
      IMvvmManager mvvmManager,
      ITaggingCommander taggingCommander,
      IAppConfigurationService appConfigurationService,
      IClipTrimService clipTrimService,
      ISchedulerProvider schedulerProvider)
       : base(model, sportsData, dispatcher, appConfigurationService, mvvmManager, taggingCommander, clipTrimService)
    {
      SyncJobsRegistry = syncJobsRegistry;
      _schedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(schedulerProvider));

      // Skip(1) drops the value WhenAnyValue emits on subscription. Throttle waits until the value
      // has stayed unchanged for one second, so a burst of edits resets the sync job once. Both
      // subscriptions end when Disposables is disposed.
      this.WhenAnyValue(x => x.StartTime)
                .Skip(1) // only trigger when there is actually a change
                .Throttle(TimeSpan.FromSeconds(1))
                .Subscribe(_ => ResetSyncJob("Changed clip start"))
                .DisposeWith(this.Disposables);

      // The sync reset runs in Do, before ObserveOnMainThread, so it is not moved to the main
      // thread; only the IsLive notification is.
      this.WhenAnyValue(x => x.EndTime)
                .Skip(1) // only trigger when there is actually a change
                .Throttle(TimeSpan.FromSeconds(1))
                .Do(_ => ResetSyncJob("Changed clip end"))
                .ObserveOnMainThread(_schedulerProvider)
                .Subscribe(_ => this.RaisePropertyChanged(nameof(IsLive)))
                .DisposeWith(this.Disposables);
    }

    protected override IPlaybackTimings InitTimings(CustomerClipState model)
    {
      return new StreamClipPlaybackTimings(model);
    }

    public override IStreamMediaSource GetMediaSource()
    {
      // A video source wins; otherwise the archive media source is looked up.
      return this.RetrieveVideoSource<IStreamMediaSource>()
        ?? this.RetrieveMediaSource<IStreamMediaSource>(MediaSourceType.Archive);
    }

    public StreamPlaybackMode MediaMode
    {
      get;
      set;
    }

    /// <summary>
    /// Only synchronized mode allows a clip to start late.
    /// </summary>
    public override bool CanStartLate => MediaMode == StreamPlaybackMode.Synchronized;

    /// <summary>
    /// Timings that cover clips not yet synced, whose stored start is 0 and whose trims are still
    /// relative to the start.
    /// </summary>
    protected class StreamClipPlaybackTimings : DirectPlaybackTimings
    {
      private readonly CustomerClipState _clip;

      public StreamClipPlaybackTimings(CustomerClipState data)
        : base(data)
      {
        _clip = data;
      }

      // Check whether or not the IN and OUT values of the trimmings are absolute or relative to the start time
      // which they will be after the stream has been synced. This helps us tell the difference between newly
      // created stream clips that don't have their trims updated yet (relative) and existing stream clips that
      // DO (absolute)
      private bool HasRelativeTrims()
      {
        // StartTime here is the overriding getter, so an unsynced clip is compared against its
        // event-timing start. For example, with a start of 600000 a TrimIn of 5000 counts as
        // relative, while 605000 counts as absolute.
        if (base.TrimInTime.HasValue)
        {
          if (base.TrimInTime.Value < StartTime.GetValueOrDefault())
          {
            return true;
          }
        }

        if (base.TrimOutTime.HasValue)
        {
          if (base.TrimOutTime.Value < StartTime.GetValueOrDefault())
          {
            return true;
          }
        }

        return false;
      }

      // NOTE: because newly created stream clips do not have the start time
      // set correctly, we have to return the EventTiming instead.
      // This SHOULD only happen on NEWLY CREATED CLIPS, as existing clips
      // will have the StartTime set after they have been synced.
      // Note 2: We assume that newly created clips will have their
      // trimmings set and the HasRelativeTrims method will return true
      // see: [Frontend] Stream clips trimmings are offset
      private bool IsStartTimeCorrect()
      {
        // A base start of 0 or null counts as not yet set.
        return base.StartTime.GetValueOrDefault() != 0;
      }

      public override ulong? StartTime
      {
        get
        {
          if (IsStartTimeCorrect())
          {
            return base.StartTime;
          }

          // Fallback order: the base start if set, then the event-timing start, then the base
          // value if there is no event timing. Null is returned when the event timing has no
          // start, and a TimeSpan value is truncated to whole milliseconds.
          var timing = _clip.GetClipEventTiming();
          if (timing == null)
          {
            return base.StartTime;
          }

          if (!timing.StartTime.HasValue)
          {
            return null;
          }

          return (ulong)timing.StartTime.Value.TotalMilliseconds;
        }
      }

      public override ulong? EndTime
      {
        get
        {
          if (IsStartTimeCorrect())
          {
            // The choice depends on whether the base start is set, not the base end, and an unset
            // base end is returned as 0 rather than null.
            return base.EndTime.GetValueOrDefault();
          }

          var timing = _clip.GetClipEventTiming();
          if (timing == null)
          {
            return base.EndTime.GetValueOrDefault();
          }

          if (!timing.EndTime.HasValue)
          {
            return null;
          }

          return (ulong)timing.EndTime.Value.TotalMilliseconds;
        }
      }

      public override ulong? TrimInTime
      {
        get
        {
          if (!HasRelativeTrims())
          {
            return base.TrimInTime;
          }

          if (base.TrimInTime.HasValue)
          {
            // For example, a start of 600000 and a stored TrimIn of 5000 give 605000.
            return StartTime.GetValueOrDefault() + base.TrimInTime.Value;
          }

          return base.TrimInTime;
        }
      }

      public override ulong? TrimOutTime
      {
        get
        {
          if (!HasRelativeTrims())
          {
            return base.TrimOutTime;
          }

          if (base.TrimOutTime.HasValue)
          {
            // This uses the same offset as TrimInTime, so both trims move together by the start
            // time.
            return StartTime.GetValueOrDefault() + base.TrimOutTime.Value;
          }

          return base.TrimOutTime;
        }
      }
    }

    public override CustomerClipRowBaseViewModel Clone()
    {
      // The model is cloned with false here and with true in CloneForCustomEdit. In both,
      // CopySyncState carries sync state over to the new row.
      var clone = CloneInternal((CustomerClipState)Model.Clone(false));
      CopySyncState(clone);
      return clone;
    }

    public override CustomerClipRowBaseViewModel CloneForCustomEdit()
    {
      var clone = CloneInternal((CustomerClipState)Model.Clone(true));
      CopySyncState(clone);
      return clone;
    }

    /// <summary>
    /// Virtual so that subclasses can produce their own row type while reusing the clone and
    /// sync-copy steps.
    /// </summary>
    protected virtual StreamClipRowViewModel CloneInternal(CustomerClipState clip)
    {
      return new StreamClipRowViewModel(
        clip, SportsData,
        SyncJobsRegistry,
        Dispatcher,
        Mvvm,
        TaggingCommander,
        AppConfigurationService,
        ClipTrimService,
        _schedulerProvider);
    }

    public override IEnumerable<TrimmingBase> GetTrimmings()
    {
      // The cut range is the current StartTime/EndTime and always comes first, followed by the
      // inner trimming.
      var trimming = new PlayRangeTrimming
      {
        Start = StartTime,
        End = EndTime,
        Type = PlayRangeTrimming.RangeType.Cut
      };

      var orgTrimming = GetInnerTrimming(true);

      return new TrimmingBase[] { trimming, orgTrimming };
    }

    public override bool SetTrimming(TrimmingBase trimming, double? sourceLength)
    {
      // Anything that is not a PlayRangeTrimming is rejected with false.
      if (!(trimming is PlayRangeTrimming plTrimming))
      {
        return false;
      }

      // Inner trims go to the base class; every other range type is handled as a cut by
      // ClipTrimService.
      if (plTrimming.Type == PlayRangeTrimming.RangeType.InnerTrim)
      {
        return base.SetTrimming(plTrimming, sourceLength);
      }

      var trimChanged = ClipTrimService.SetCutTrim(this, plTrimming, sourceLength);
      // Reset current trim values so that they get requeried from CemLib
      if (trimChanged)
      {
        TrimInTime = null;
        TrimOutTime = null;
      }

      // Returns true for any cut, whether or not it changed the trims.
      return true;
    }

    private void ResetSyncJob(string reason)
    {
      // A null Duration leaves the clip with no new job and progress at 0.
      SyncJobsRegistry.CancelSyncJob(this, false, reason);
      DownloadProgress = 0;
      if (this.Duration != null)
      {
        SyncJobsRegistry.ScheduleSyncJob(new MediaSyncRequest(this));
      }
    }

    protected ulong GetPlaybackRangeStartTimeFullMode()
    {
      // Missing broadcast timing or a missing start gives a fallback of 0.
      var edr = Model.GetBroadcastEventTiming();
      var fallback = edr?.StartTime?.TotalMilliseconds ?? 0;
      return GetTimeFromMp4SegmentInfo(segmentInfo => segmentInfo.SegmentStartTime, (ulong)fallback);
    }

    protected ulong GetPlaybackRangeEndTimeFullMode()
    {
      var edr = Model.GetBroadcastEventTiming();
      var fallback = edr?.EndTime?.TotalMilliseconds ?? 0;
      // End is segment start plus segment duration; for example, 3600000 and 3600000 give 7200000.
      return GetTimeFromMp4SegmentInfo(segmentInfo => segmentInfo.SegmentStartTime + segmentInfo.Duration, (ulong)fallback);
    }

    /// <summary>
    /// A clip with a video source always gets the broadcast fallback. Otherwise the first archive
    /// media source's segment settings are used if present, and the fallback if not.
    /// </summary>
    private ulong GetTimeFromMp4SegmentInfo(Func<Mp4SegmentSettings, ulong> timeFunc, ulong defaultTime)
    {
      // Full stream's duration must not be limited by source segment
      // for streams which do not fit in a 1-hour segment
      if (Model.Data.HasVideoSource())
      {
        return defaultTime;
      }

      var mediaSource = Model.Data.CustomerClip.MediaSources?
                            .FirstOrDefault(ms => ms.SourceType == MediaSourceType.Archive);

      if (mediaSource?.Mp4SegmentSettings != null)
      {
        // A null selector also falls back to the default.
        return timeFunc == null ? defaultTime : timeFunc(mediaSource.Mp4SegmentSettings);
      }

      return defaultTime;
    }

    public override ulong GetPlaybackRangeStartTime()
    {
      // Any mode other than these two yields 0.
      switch (MediaMode)
      {
        case StreamPlaybackMode.Synchronized:
          return base.GetPlaybackRangeStartTime();
        case StreamPlaybackMode.Full:
          return GetPlaybackRangeStartTimeFullMode();
        default:
          return 0;
      }
    }

    public override ulong GetPlaybackRangeEndTime()
    {
      switch (MediaMode)
      {
        case StreamPlaybackMode.Synchronized:
          return base.GetPlaybackRangeEndTime();
        case StreamPlaybackMode.Full:
          return GetPlaybackRangeEndTimeFullMode();
        default:
          return 0;
      }
    }

    IStreamMediaSource IMediaSourceProvider<IStreamMediaSource>.GetMediaSource()
    {
      // Same lookup as the public GetMediaSource, exposed through the explicit interface.
      return this.RetrieveVideoSource<IStreamMediaSource>()
        ?? this.RetrieveMediaSource<IStreamMediaSource>(MediaSourceType.Archive);
    }
  }
}
