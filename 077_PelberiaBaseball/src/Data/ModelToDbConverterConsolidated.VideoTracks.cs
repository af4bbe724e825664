/*
 * Converts a model video clip into a stored video track segment. It turns the clip's start time
 * and duration into whole milliseconds and picks the segment's shape. A clip with no asset becomes
 * a placeholder entity. Any other clip becomes a full entity, with variants and components mapped
 * through the two builder helpers. The caller's eventVideoNumber counter moves forward on every
 * call, so successive clips get consecutive numbers. CreateEmptyVideoGroup gives an empty group
 * whose source depends on the same SetOwner flag that the owner choice uses.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using Pelberia.Baseball.Data;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Games.Video;
using Pelberia.Common;
using Pelberia.Logger;
using LanvaLix;
using LanvaLix.Assets;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;
using LanvaLix.Sport.Baseball;

#endregion

namespace Pelberia.Baseball.Data
{
    #region Using Directives


    #endregion

    public static partial class ModelToDbConverterConsolidated
    {
        #region Constants

        #endregion

        #region Methods

        #region AtBats

        #endregion

        #region AtBatEvents

        #endregion

        #region OldEventInfoMethods.

        #endregion

        #region Converters

        private static VideoTrackSegment AggregateVideoTrackSegment(VideoClip clip, VideoAssetType assetType, OwnerRef owner, ref int eventVideoNumber)
        {
            // The counter goes up before any check, so a clip that fails to convert still uses up
            // a number. For example, a counter at 3 becomes 4 for a rejected clip, and the next
            // accepted clip gets 5.
            eventVideoNumber++;
            ulong offset = 0;
            ulong duration = 0;
            try
            {
                // The value is rounded to the nearest millisecond, so 1234.6 ms becomes 1235. A
                // start below -0.5 ms rounds to a negative number, and ulong cannot hold it, so
                // the catch logs the error and the method returns null.
                offset = Convert.ToUInt64(Math.Round(clip.StartTime.TotalMilliseconds));
            }
            catch (OverflowException ex)
            {
                PelberiaLogger.Error("VideoPlayer", ex, $"Overflow exception while converting clip start time ({clip.StartTime.TotalMilliseconds}).");
                return null;
            }

            try
            {
                duration = Convert.ToUInt64(Math.Round(clip.Duration.TotalMilliseconds));
            }
            catch (OverflowException ex)
            {
                PelberiaLogger.Error("VideoPlayer", ex, $"Overflow exception while converting clip duration ({clip.Duration.TotalMilliseconds}).");
                return null;
            }

            // A clip with no asset gets a null Id and the NoVideo location. It keeps one SD
            // variant and its UTC start and end times, but no owner, duration or components.
            if (clip.StartAssetId == DbConstants.Video.NoVideoAssetId)
            {
                return new VideoTrackSegment()
                {
                    PostitionMillis = offset,
                    Video = new VideoEntity()
                    {
                        Id = null,
                        VideoFileType = VideoFileType.Video,
                        VideoLocationType = VideoLocationType.NoVideo,
                        VideoVariants = new List<LanvaLix.Baseball.Consolidated.Source.VideoVariant>() { new LanvaLix.Baseball.Consolidated.Source.VideoVariant() { VideoQuality = VideoQuality.SD } },
                        AngleVideoId = null,
                        EventAssetType = assetType,
                        EventVideoNumber = eventVideoNumber,
                        UtcTimeStart = clip.StartTimeUtc,
                        UtcTimeEnd = clip.EndTimeUtc,
                    }
                };
            }

            // This writes back to the caller's clip, so after the call it holds a single SD
            // variant. The Select below then always has at least one variant to map.
            if (clip.VideoVariants == null || clip.VideoVariants.IsEmpty())
            {
                clip.VideoVariants = new List<Pelberia.Baseball.Model.Games.VideoVariant>() { new Pelberia.Baseball.Model.Games.VideoVariant() { VideoQuality = SegmentVideoQuality.SD } };
            }

            // Some clips have embedded multiple video assets.  In this case, we should compute the duration based upon component data (if available), otherwise based on backwards compatible fixed positions.
            Pelberia.Baseball.Model.Games.VideoComponent primaryVideoComponent = clip.VideoComponents.FirstOrDefault();
            // The duration from components replaces the clip's own Duration only in these two
            // cases; any other component count keeps it. clip.VideoComponents is read without a
            // null check, so it must be set. Two components: 90 s AssetDuration minus 10 s
            // PositionStart gives 80000 ms. One component: PositionEnd minus PositionStart. A
            // missing PositionStart counts as zero.
            if (primaryVideoComponent?.AssetDuration != null && clip.VideoComponents.Count == 2)
            {
                // Casting the double to ulong drops any fraction of a millisecond instead of
                // rounding, unlike the conversions above.
                duration = (ulong)((TimeSpan)(primaryVideoComponent.AssetDuration - (primaryVideoComponent.PositionStart ?? TimeSpan.Zero))).TotalMilliseconds;
            }
            else if (primaryVideoComponent?.PositionEnd != null && clip.VideoComponents.Count == 1)
            {
                duration = (ulong)((TimeSpan)(primaryVideoComponent.PositionEnd - (primaryVideoComponent.PositionStart ?? TimeSpan.Zero))).TotalMilliseconds;
            }

            // The passed owner is used only when SetOwner is on and the owner is not empty;
            // otherwise the owner comes from clip.Owner. Both end offsets are offset + duration,
            // and AngleVideoId repeats the asset id.
            return new VideoTrackSegment()
            {
                PostitionMillis = offset,
                Video = new VideoEntity()
                {
                    Id = clip.StartAssetId,
                    Owner = (ModelToDbConverter.SetOwner && !owner.IsEmpty()) ? owner : ModelToDbConverter.CreateVideoOwnerRef(clip.Owner),
                    Updated = clip.Updated,
                    InterestedMillisOffsetStart = offset,
                    InterestedMillisOffsetEnd = offset + duration,
                    VideoFileType = clip.VideoFileType,
                    VideoLocationType = clip.VideoLocationType,
                    VideoVariants = clip.VideoVariants.Select(BuildVideoVariant).ToList(),
                    AngleVideoId = clip.StartAssetId,
                    MillisOffsetEnd = offset + duration,
                    EventAssetType = assetType,
                    EventVideoNumber = eventVideoNumber,
                    VideoComponents = clip.VideoComponents.Select(BuildVideoComponent).ToList(),
                }
            };
        }

        private static LanvaLix.Assets.VideoComponent BuildVideoComponent(Pelberia.Baseball.Model.Games.VideoComponent videoComponent)
        {
            return new LanvaLix.Assets.VideoComponent()
            {
                AssetId = videoComponent.AssetId,
                AssetDuration = videoComponent.AssetDuration,
                Offset = videoComponent.Offset,
                PositionStart = videoComponent.PositionStart,
                PositionEnd = videoComponent.PositionEnd
            };
        }

        /// <summary>
        /// The quality is cast by its numeric value, so the two quality enums must keep matching
        /// underlying values.
        /// </summary>
        private static LanvaLix.Baseball.Consolidated.Source.VideoVariant BuildVideoVariant(Pelberia.Baseball.Model.Games.VideoVariant videoVariant)
        {
            return new LanvaLix.Baseball.Consolidated.Source.VideoVariant()
            {
                EndpointRelativePath = videoVariant.EndpointRelativePath,
                VideoQuality = (VideoQuality)videoVariant.VideoQuality,
            };
        }

        /// <summary>
        /// The source is Import when SetOwner is on and Sync otherwise. The track list starts empty
        /// so callers can append to it.
        /// </summary>
        internal static VideoGroup CreateEmptyVideoGroup(OwnerRef owner)
        {
            return new VideoGroup()
            {
                Datasource = AggregateSource(ModelToDbConverter.SetOwner ? Source.Import : Source.Sync),
                Owner = owner,
                VideoTracks = new List<VideoTrack>(),
            };
        }

        #endregion

        #endregion

        /// <summary>
        /// The counters are passed by ref so that each call continues the numbering from where the
        /// last call stopped.
        /// </summary>
        private delegate IReadOnlyDictionary<object, TEventEntity[]> CreateEventEntitiesDelegate<TEventEntity>(IEnumerable<Pelberia.Baseball.Model.Games.AtBat> atBats, ref int eventNum, ref int legacyEntityIndex, ref int pitchNumberInGame, ref int pickOffNumberInGame);
    }
}
