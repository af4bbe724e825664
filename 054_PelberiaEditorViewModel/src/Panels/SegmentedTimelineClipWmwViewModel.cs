/*
 * Specializes the segmented timeline clip row for media that comes from the model's video sources
 * as an IResourceMediaSource. It swaps in MediaClipPlaybackTimings built over the same model and
 * resolves its media through RetrieveVideoSource. Cloning builds a new instance of this same type
 * rather than the parent type, so the copy keeps this timing and media-source behaviour.
 */
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Content;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Panels
{
  internal class SegmentedTimelineClipWmwViewModel : SegmentedTimelineClipViewModel
  {
    public SegmentedTimelineClipWmwViewModel(
        CustomerClipState model, ISportsContent sportsData,
        IStorageLocator storageLocator,
        IScopeAccessProvider scopeAccess,
        IAppConfigurationService appConfigurationService,
        IDispatcher dispatcher,
        IMvvmManager mvvmManager,
        ITaggingCommander taggingCommander,
        ISyncJobsRegistry syncJobsRegistry,
        IPlaylistRowFactory playlistRowFactory,
        IClipTrimService clipTrimService)
        : base(model, sportsData, storageLocator,
               scopeAccess, appConfigurationService,
               dispatcher, mvvmManager, taggingCommander, syncJobsRegistry,
               playlistRowFactory, clipTrimService)
    {
    }

    /// <summary>
    /// Timings are built over the same model instance the row wraps, so playback start and end
    /// follow MediaClipPlaybackTimings rather than whatever the parent class would otherwise
    /// supply.
    /// </summary>
    protected override IPlaybackTimings InitTimings(CustomerClipState model)
    {
      return new MediaClipPlaybackTimings(model);
    }

    public override IMediaSource GetMediaSource()
    {
      // Only the model's video sources are searched, and only for an IResourceMediaSource; what
      // comes back when none matches is decided by RetrieveVideoSource.
      return this.RetrieveVideoSource<IResourceMediaSource>(this.Model.GetVideoSources());
    }

    public override CustomerClipRowBaseViewModel Clone()
    {
      // The copy receives its own model from Model.Clone(true), while every injected service
      // instance is shared with this row.
      return new SegmentedTimelineClipWmwViewModel((CustomerClipState)this.Model.Clone(true), this.SportsData, this.StorageLocator,
          this.ScopeAccess, this.AppConfigurationService,
          this.Dispatcher, this.Mvvm, this.TaggingCommander, this.SyncJobsRegistry, this.PlaylistRowFactory, this.ClipTrimService);
    }
  }
}
