using System;
using System.Linq;
using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Editor.Data;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Services;

/// <summary>
/// Builds a playlist row of the clip's kind: slide, stream clip, segmented clip or media clip.
/// </summary>
public class PlaylistRowFactory(
    SlideRowViewModelFactory slideRows,
    IUserContext user,
    IStorageLocator storageLocator,
    IScopeAccessProvider scopeAccess,
    IAppConfigurationService appConfigurationService,
    IDispatcher dispatcher,
    IMvvmManager mvvmManager,
    ITaggingCommander taggingCommander,
    ISyncJobsRegistry syncJobsRegistry,
    IClipTrimService clipTrimService,
    ISchedulerProvider schedulerProvider) : IPlaylistRowFactory
{
    /// <summary>
    /// The kind of a stored clip: a slide id, or the image type of an image slide whose image is
    /// not uploaded yet, makes a slide, and so does a clip with no media source and no angle (a
    /// text slide, which has no video); a stream source, an archive source without a file (a clip
    /// of an asset, e.g. an imported XML's), or a hyper asset in its clip angle, a stream clip; segment sources or other camera angles (a game clip) a segmented clip;
    /// anything else media.
    /// </summary>
    public static MediaContentType KindOf(CustomerClipState clip)
    {
        var customerClip = clip.Data.CustomerClip;
        if (!string.IsNullOrEmpty(customerClip?.SlideID) || !string.IsNullOrEmpty(customerClip?.ImageType))
            return MediaContentType.ImageSlide;
        var types = customerClip?.MediaSources?.Select(ms => ms.SourceType).ToList() ?? [];
        if (types.Count == 0 && !(clip.Data.Angles?.Any() ?? false))
            return MediaContentType.TextSlide;
        if (types.Contains(MediaSourceType.Stream) || types.Contains(MediaSourceType.Archive) && !types.Contains(MediaSourceType.File) || clip.HasHyperAssetClipVideoAngle())
            return MediaContentType.StreamClip;
        if (types.Contains(MediaSourceType.MP4Segment) || types.Contains(MediaSourceType.Segment) || (clip.Data.Angles?.Any() ?? false))
            return MediaContentType.SegmentMedia;
        return MediaContentType.Media;
    }

    public CustomerClipRowBaseViewModel Create(string editId, CreatedContentRow clipSpecs)
    {
        var source = clipSpecs.MediaSource switch
        {
            MediaSourceEx ex => (MediaSource)ex.AsBase(),
            MediaSourceBase b => (MediaSource)b,
            _ => null
        };
        var clip = new CustomerClipState(new EditorClip
        {
            CustomerClip = new CustomerClip
            {
                Title = clipSpecs.Title,
                Color = clipSpecs.Color,
                Edit = new DocumentRef(editId),
                Added = DateTime.UtcNow,
                MediaSources = source == null ? [] : [source]
            },
            Tags = clipSpecs.Tags?.ToList() ?? [],
            CustomerEvent = clipSpecs.CustomerEvent
        });
        var row = Create(clip, clipSpecs.ContentType);
        row.StartTime = clipSpecs.StartTime;
        row.EndTime = clipSpecs.EndTimeIsDuration && clipSpecs.EndTime.HasValue
            ? clipSpecs.StartTime.GetValueOrDefault() + clipSpecs.EndTime
            : clipSpecs.EndTime;
        return row;
    }

    public CustomerClipRowBaseViewModel Create(CustomerClipState clip, CustomerEditState edit)
    {
        if (clip.Data.CustomerClip is { Edit: null } customerClip && edit?.Data != null)
            customerClip.Edit = new DocumentRef(edit.Data.Id);
        return Create(clip, KindOf(clip));
    }

    private CustomerClipRowBaseViewModel Create(CustomerClipState clip, MediaContentType kind)
    {
        if (((MediaContentType?)kind).IsSlide())
            return slideRows.Create(clip);
        var sportsData = SportsContentProviderFactory.Get(user);
        return kind switch
        {
            MediaContentType.StreamClip or MediaContentType.FullStream => new StreamClipRowViewModel(clip, sportsData, syncJobsRegistry, dispatcher, mvvmManager, taggingCommander, appConfigurationService, clipTrimService, schedulerProvider),
            MediaContentType.SegmentMedia => new SegmentedClipViewModel(clip, sportsData, storageLocator, scopeAccess, appConfigurationService, dispatcher, mvvmManager, taggingCommander, clipTrimService),
            _ => new MediaClipRowViewModel(clip, sportsData, storageLocator, scopeAccess, appConfigurationService, dispatcher, mvvmManager, taggingCommander, clipTrimService)
        };
    }
}
