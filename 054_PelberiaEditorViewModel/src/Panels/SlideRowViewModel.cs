/*
 * Represents a static slide in a playlist. It is an image slide when the clip's SlideID parses as
 * a GUID, and a text slide otherwise. Duration is edited through the Duration setter, which writes
 * through EndTime into GroupDuration for groups or Timings.StartOut for single slides, then raises
 * property-change notifications and an UpdateSlideDurationEvent. Image slides map to a file in the
 * image cache named by the slide GUID and image type. Trimming, simple text overlay editing, late
 * start and player mode switching are all reported as unsupported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ReactiveUI;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Panels
{
  /// <summary>
  /// Statische Bilder
  /// </summary>
  public class SlideRowViewModel : CustomerClipRowBaseViewModel, ISlideResourceContent, ITextOverlayContent
  {
    /// <summary>
    /// The event manager receives UpdateSlideDurationEvent on every effective duration change; it
    /// is kept along with the locator and dispatcher so clones get the same instances.
    /// </summary>
    private readonly IEventManager _events;
    private readonly IStorageLocator _storageLocator;
    private readonly IDispatcher _dispatcher;
    /// <summary>
    /// Filled as a side effect of reading HasImage, which is why SlideId reads HasImage before
    /// returning it.
    /// </summary>
    private Guid _slideId;

    public override MediaContentType ContentType
    {
      get
      {
        if (HasImage)
        {
          return MediaContentType.ImageSlide;
        }
        return MediaContentType.TextSlide;
      }
    }

    public bool HasImage
    {
      get
      {
        // Guid.TryParse rewrites _slideId on every read; an empty or non-GUID SlideID yields false
        // and turns the row into a text slide.
        return (!string.IsNullOrEmpty(Model.Data.CustomerClip.SlideID)
                && Guid.TryParse(Model.Data.CustomerClip.SlideID, out _slideId));
      }
    }

    public override bool IsWatchedPercentSupported => false;

    public Guid SlideId
    {
      get
      {
        if (!HasImage)
        {
          return Guid.Empty;
        }
        return _slideId;
      }
    }

    public string ImageType => Model.Data.CustomerClip.ImageType;

    public IImageFileInfo ImageToUpload
    {
      get;
      set;
    }

    public override ulong? EndTime
    {
      get => PlaybackTimings.EndTime;
      set
      {
        // A null value becomes 0. Groups store it as unsigned GroupDuration, single slides as
        // signed Timings.StartOut, so Convert throws OverflowException for values that do not fit
        // the target type.
        ulong efValue = value ?? 0;
        if (IsGroup)
        {
          Model.Data.CustomerClip.GroupDuration = Convert.ToUInt32(efValue);
        }
        else
        {
          Model.Data.CustomerClip.Timings.StartOut = Convert.ToInt32(efValue);
        }
      }
    }

    public ulong? Duration
    {
      get => PlaybackTimings.GetPlaybackDuration();
      set
      {
        // Null or an unchanged value returns early with no notifications; for example, setting
        // 5000 when the timings already report 5000 does nothing.
        if (!value.HasValue || value.Value == PlaybackTimings.GetPlaybackDuration())
        {
          return;
        }

        // The old value is read first so the event can carry both. Capping at Int32.MaxValue keeps
        // the conversions in the EndTime setter in range.
        var oldValue = Duration;
        EndTime = Math.Min(value.Value, Int32.MaxValue);

        RaisePropertyChanged("Duration");
        RaisePropertyChanged("DurationIsVisible");
        // The new duration is reread from PlaybackTimings here, so the event reports what the
        // timings now compute, which need not equal the requested value.
        this._events.Raise<UpdateSlideDurationEvent, SlideDurationChangedEventArgs>(
          new SlideDurationChangedEventArgs(Id, IsGroup, oldValue ?? 0, Duration ?? 0));

        RaiseModelChanged("Duration");
      }
    }

    public override bool DurationIsReadOnly
    {
      get
      {
        return false;
      }
    }

    public override bool DurationIsVisible
    {
      get
      {
        // A group shows its duration only once a positive GroupDuration is set; single slides
        // always show it.
        if (IsGroup)
        {
          return Model.Data.CustomerClip.GroupDuration > 0;
        }
        return true;
      }
    }

    public override bool IsSlide => true;

    public override bool CanEditSimpleTextOverlay => false;

    public override bool CanTrim => false;

    public override bool CanSwitchPlayerMode => false;

    public override bool CanStartLate => false;

    public SlideRowViewModel(CustomerClipState model,
      ISportsContent sportsData,
      ulong? defaultDuration,
      IEventManager events,
      IStorageLocator storageLocator,
      IDispatcher dispatcher,
      IAppConfigurationService appConfigurationService,
      IClipTrimService clipTrimService)
      : base(model, sportsData, dispatcher, appConfigurationService, clipTrimService)
    {
      _events = events;
      _storageLocator = storageLocator;
      _dispatcher = dispatcher;

      // A text slide has nothing to fetch, so progress is marked complete straight away; image
      // slides keep the initial progress.
      if (!HasImage)
      {
        DownloadProgress = 100;
      }

      // This goes through the Duration setter, so a non-null default that differs from the current
      // timings is written into the model and raises the duration event during construction.
      Duration = defaultDuration;
    }

    protected override IPlaybackTimings InitTimings(CustomerClipState model)
    {
      return new Infrastructure.Content.SlidePlaybackRangeTimings(model);
    }

    string IResourceContent.GetCachePath()
    {
      return GetMediaPath();
    }

    public string GetMediaPath()
    {
      if (HasImage)
      {
        // For example, an ImageType of png gives the slide GUID followed by .png inside the
        // ImageCache folder.
        string path = Path.Combine(this._storageLocator.ImageCache, $"{SlideId}.{ImageType}");
        return path;
      }

      return string.Empty;
    }

    IResourceMediaSource IMediaSourceProvider<IResourceMediaSource>.GetMediaSource()
    {
      // Slides expose no resource media source through this interface; callers always get null.
      return null;
    }

    public override CustomerClipRowBaseViewModel Clone()
    {
      // Clone passes false to Model.Clone while CloneForCustomEdit passes true. Both hand the
      // current Duration to the constructor, which writes it back through the setter.
      return new SlideRowViewModel(
        (CustomerClipState)this.Model.Clone(false),
        SportsData,
        Duration,
        _events,
        _storageLocator, _dispatcher, AppConfigurationService, ClipTrimService);
    }

    public override CustomerClipRowBaseViewModel CloneForCustomEdit()
    {
      return new SlideRowViewModel(
        (CustomerClipState)this.Model.Clone(true),
        SportsData,
        Duration,
        _events,
        _storageLocator,
        _dispatcher, AppConfigurationService, ClipTrimService);
    }

    public override IEnumerable<TrimmingBase> GetTrimmings()
    {
      return Enumerable.Empty<TrimmingBase>();
    }

    public override bool SetTrimming(TrimmingBase trimming, double? sourceLength)
    {
      // not supported
      return false;
    }

    public TimeSpan DurationMinValue
    {
      // Groups may go down to zero; single slides need at least one second. Both share the
      // one-hour maximum below.
      get { return IsGroup ? TimeSpan.Zero : TimeSpan.FromSeconds(1.0); }
    }

    public TimeSpan DurationMaxValue => TimeSpan.FromHours(1);
  }
}
