/*
 * Turns syncable playback content into a media sync job that downloads or caches its media. Create
 * checks the wrapped content first, and when that yields a message it returns a failed job
 * carrying it; otherwise it builds the job. Validation and creation both pick a handler by the
 * content's interface, with the same pattern order, so each value is checked and built by the
 * matching ValidateSpecific and CreateSpecificJob overloads. Slide images become asset jobs, plain
 * and fallback resources become online jobs, and stream content becomes stream download jobs at
 * the user's preferred video quality.
 */
using System;
using System.Linq;
using Pelberia.Client.Media;
using Pelberia.Client.Skia;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Infrastructure.Services.HyperStore.Syncing;
using ISlideResourceContent = Pelberia.Editor.Model.Content.Interfaces.ISlideResourceContent;

namespace Pelberia.Editor.Services
{
    public class MediaSyncJobFactory : IMediaSyncJobFactory
    {
        #region Private Members

        private readonly IUserConfigurationService _userConfigurationService;
        
        #endregion

        #region Private Properties

        /// <summary>
        /// Re-read from the current user options each time a stream job is built, so a changed
        /// playback quality applies to jobs created afterwards.
        /// </summary>
        private EditorVideoQuality PreferredVideoQuality => _userConfigurationService.Options.Current.PlaybackOptions.VideoQuality;

        #endregion

        #region Constructor
       
        public MediaSyncJobFactory(IUserConfigurationService userConfigurationService)
        {
            _userConfigurationService = userConfigurationService;
        }

        #endregion
        
        #region Public Methods
        
        /// <summary>
        /// Null content yields null rather than a job. Content that none of the dispatch arms match
        /// throws NotSupportedException during validation, before any job is built.
        /// </summary>
        public MediaSyncJob Create<TContent>(TContent content, Guid? jobId = default) where TContent : class, ISyncableContent
        {
            if (content is null)
                return null;

            var validationError = Validate(content.Content);
            if (!string.IsNullOrEmpty(validationError))
                return MediaSyncJob.FailedJob(validationError);

            return CreateJob(content.Content, jobId);
        }
        #endregion
        #region Private Methods
       
        private string Validate(IPlaybackContent content)
        {
            // Arms are tried in order and the first matching interface wins. Content implementing
            // several of these interfaces is therefore handled as slide content first, then as
            // fallback content, and only then as plain resource or stream content.
            return content switch
            {
                ISlideResourceContent specificContent => ValidateSpecific(specificContent),
                IResourceFallbackContent specificContent => ValidateSpecific(specificContent),
                IResourceContent specificContent => ValidateSpecific(specificContent),
                IStreamMediaContent specificContent => ValidateSpecific(specificContent),
                _ => throw new NotSupportedException()
            };
        }
        
        private MediaSyncJob CreateJob(IPlaybackContent content, Guid? jobId)
        {
            // Keeps the same arm order as Validate, so a value is built by the overload that
            // matches the one that validated it.
            return content switch
            {
                ISlideResourceContent specificContent => CreateSpecificJob(specificContent, jobId),
                IResourceFallbackContent specificContent => CreateSpecificJob(specificContent, jobId),
                IResourceContent specificContent => CreateSpecificJob(specificContent, jobId),
                IStreamMediaContent specificContent => CreateSpecificJob(specificContent, jobId),
                _ => throw new NotSupportedException(),
            };

        }
        
        private MediaSyncJob CreateSpecificJob(ISlideResourceContent content, Guid? jobId = default)
        {
            // Slide content without an image has nothing to sync, so it gets an already completed
            // job.
            if (!content.HasImage)
                return MediaSyncJob.CompletedJob();
            
            return new AssetMediaSyncJob(jobId)
            {
                LocalPath = content.GetCachePath(),
                SlideId = content.SlideId,
                ImageType = content.ImageType,
                Type = MediaSyncJobType.Image
            };
        }
        
        /// <summary>
        /// Plain resource content is fetched from its media source location into its cache path.
        /// When called through Create, validation has already required both to be present.
        /// </summary>
        private MediaSyncJob CreateSpecificJob(IResourceContent content, Guid? jobId = default)
        {
            return new OnlineMediaSyncJob(jobId)
            {
                LocalPath = content.GetCachePath(),
                Uri = content.GetMediaSource().Location,
                Type = MediaSyncJobType.Video
            };
        }

        private MediaSyncJob CreateSpecificJob(IStreamMediaContent content, Guid? jobId = default)
        {
            var assetRef = content.GetMediaSource().AssetRef;
            switch (content.ContentType)
            {
                case MediaContentType.StreamClip:
                    // Live clips are not downloaded; they get a completed job that carries only
                    // the asset reference.
                    if (content is IStreamPlaybackLiveState { IsLive: true })
                        return DownloadHyperMediaSyncJob.CompletedJob(assetRef);

                    // The clip range is widened by the safe-zone margins on both sides, and a
                    // missing start or end counts as zero. For example, with 2000 ms margins, a
                    // clip from 10000 to 25000 is requested as 8000 to 27000. The casts require
                    // the content to also implement IStreamContent, otherwise InvalidCastException
                    // is thrown.
                    var startTimeSafe = ((IStreamContent)content).StartTime.GetValueOrDefault() -
                                        (ulong)Asset.DownloadClient.Constants.HlsSegmentSafeZoneBefore.TotalMilliseconds;
                    var endTimeSafe = ((IStreamContent)content).EndTime.GetValueOrDefault() +
                                        (ulong)Asset.DownloadClient.Constants.HlsSegmentSafeZoneAfter.TotalMilliseconds;
                    
                    return new DownloadHyperMediaSyncJob(
                        assetRef,
                        startTimeSafe,
                        endTimeSafe,
                        PreferredVideoQuality.GetDownloadVideoQuality(),
                        DownloadTarget.Cache,
                        jobId);
                
                case MediaContentType.AssetMediaSync:
                case MediaContentType.FullStream:
                    // A full stream (also a Media view's asset row) is requested with a zero start and end, not a clipped range.
                    return new DownloadHyperMediaSyncJob(
                        assetRef,
                        0,
                        0,
                        PreferredVideoQuality.GetDownloadVideoQuality(),
                        DownloadTarget.Cache,
                        jobId);

                default:
                    throw new NotSupportedException();
            }
        }
        
        private MediaSyncJob CreateSpecificJob(IResourceFallbackContent content, Guid? jobId = default)
        {
            var mediaSources = content.GetMediaSources();
            var mediaSourcesArray = mediaSources as IResourceMediaSource[] ?? mediaSources.ToArray();
            // With fewer than two sources there is nothing to fall back to, so a plain online job
            // is built from the content's single media source.
            if (mediaSourcesArray.Count() < 2)
            {
                return new OnlineMediaSyncJob(jobId)
                {
                    LocalPath = content.GetCachePath(),
                    Uri = content.GetMediaSource().Location,
                    Type = MediaSyncJobType.Video
                };
            }
            // Only the first two sources are used. The first is the primary download into the
            // cache path, and the second is the fallback download into the fallback cache path;
            // any further sources are ignored.
            return new OnlineMediaFallbackSyncJob(jobId)
            {
                LocalPath = content.GetCachePath(),
                Uri = mediaSourcesArray.FirstOrDefault()?.Location,
                FallbackLocalPath = content.GetFallbackCachePath(),
                FallbackUri = mediaSourcesArray.Skip(1).FirstOrDefault()?.Location,
                Type = MediaSyncJobType.Video
            };
        }

        private string ValidateSpecific(ISlideResourceContent content)
        {
            // Slide content without an image always passes, and one with an image fails only when
            // its cache path is null or empty.
            return !content.HasImage
                ? null
                : content.HasImage && string.IsNullOrEmpty(content.GetCachePath())
                    ? "Invalid content local cache location"
                    : null;
        }

        private string ValidateSpecific(IStreamMediaContent content)
        {
            var mediaSource = content.GetMediaSource();
            // Checks run in order and the first failure's message is returned; a null result means
            // the content is valid.
            if (mediaSource is null)
                return "Missing asset media source";
                
            if (string.IsNullOrEmpty(mediaSource.AssetRef?.AssetID))
                return "Missing asset id";
                
            if (content is IStreamPlaybackLiveState { IsLive: true })
                return null;
                
            // Non-live content must not end before it starts. A missing start or end counts as
            // zero, so a missing end with a set start fails.
            return ((IStreamContent)content).EndTime.GetValueOrDefault() < ((IStreamContent)content).StartTime.GetValueOrDefault()
                ? "EndPoint is less than StartPoint"
                : null;
        }
        
        private string ValidateSpecific(IResourceFallbackContent content)
        {
            var mediaSources = content.GetMediaSources();
            var enumerable = mediaSources as IResourceMediaSource[] ?? mediaSources.ToArray();
            // Each check fails only when every source lacks the item, so one usable source is
            // enough. An empty source list also fails here, because All is true for an empty
            // sequence.
            if (enumerable.All(ms => ms == null))
            {
                return "Missing asset media source";
            }

            if (enumerable.All(ms => ms?.Location == null))
            {
                return "Missing resource online uri";
            }

            if (enumerable.All(ms => ms?.Location == null))
            {
                return "Missing resource online uri";
            }

            // A set primary or fallback cache path is enough to pass.
            if (string.IsNullOrEmpty(content.GetCachePath()) && string.IsNullOrEmpty(content.GetFallbackCachePath()))
            {
                return "Missing content local placement";
            }

            return null;
        }
        
        private string ValidateSpecific(IResourceContent content)
        {
            var mediaSource = content.GetMediaSource();
            if (mediaSource is null)
                return "Missing asset media source";
                
            if (mediaSource.Location == null)
                return "Missing resource online uri";
            
            if (string.IsNullOrEmpty(content.GetCachePath()))
                return "Missing content local placement";
                
            return null;
        }
        #endregion
    }

}
