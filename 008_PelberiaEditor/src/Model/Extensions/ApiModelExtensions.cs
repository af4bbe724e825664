/*
 * Extension helpers over the editor's clip and edit models. They read and merge the asset
 * references held in media sources, classify edit types and sports, and pick and order a clip's
 * video sources by angle and quality. They also clone clip state, events and tags so the copies
 * can be stored as new records. All asset lookups go through the private GetAssets over media
 * sources, and the video-source queries flatten a clip's angles through the EditorClip
 * GetVideoSources, where the "Clips" angle name separates clip video from the other angles.
 * CloneLocalCaptureEvent must run before CloneEventTags for the copied tags to point at the cloned
 * event rather than the original.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Pelberia.Client.Media;
using Pelberia.Data;
using Pelberia.Data.Utils;
using Pelberia.Editor.Data;
using Pelberia.Editor.Data.Model;
using LanvaLix;
using LanvaLix.Assets;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using VideoSource = LanvaLix.Assets.VideoSource;

namespace Pelberia.Editor.Model.Extensions
{
    using System;

    public static class ApiModelExtensions
    {
        /// <summary>
        /// A clip's sports value by key, as the sports content adapters cached it from the clip's
        /// event data; null when the clip has none under that key.
        /// </summary>
        public static object GetSportsData(this CustomerClipState clip, string key)
            => clip.EventDataCache.TryGetValue(key, out var value) ? value : null;

        /// <summary>
        /// A null edit or missing media sources give an empty sequence instead of null, so
        /// MergeMediaSourcesToEdit can project the result directly.
        /// </summary>
        public static IEnumerable<IAssetLookup> GetAssets(this CustomerEdit edit)
        {
            if (edit == null || edit.MediaSources == null)
            {
                return Enumerable.Empty<IAssetLookup>();
            }

            return GetAssets(edit.MediaSources);
        }

        /// <summary>
        /// Adds a StreamMediaSource to the edit for each asset the clips reference that the edit
        /// does not list yet, and returns true only when something was added. Null or empty clips,
        /// or clips whose assets are all listed already, leave the edit untouched and return false.
        /// </summary>
        public static bool MergeMediaSourcesToEdit(this CustomerEdit edit, params CustomerClip[] clips)
        {
            if (edit == null || clips == null || !clips.Any())
            {
                return false;
            }

            var listedAssets = edit.GetAssets().Select(row => row.AssetID).Distinct().ToList();
            // Assets are keyed on the hash of their AssetID, so two clips that reference the same
            // new asset add it only once.
            var assetsToAdd = clips.SelectMany(c => GetAssets(c.MediaSources))
                .Where(asset => !listedAssets.Contains(asset.AssetID)).Distinct(asset => asset.AssetID.GetHashCode()).ToList();

            if (!assetsToAdd.Any())
            {
                return false;
            }

            // The list is created only after something is known to be addable, so an edit with
            // null sources stays null whenever the method returns false.
            if (edit.MediaSources == null)
            {
                edit.MediaSources = new List<MediaSource>();
            }

            assetsToAdd.ForEach(asset => edit.MediaSources.Add(new StreamMediaSource(asset)));

            return true;
        }

        public static bool IsCustomEdit(this EditType editType) => editType == EditType.Custom;
        /// <summary>
        /// Each nullable overload treats a missing edit type as false, since the null-conditional
        /// yields null and null is not equal to true.
        /// </summary>
        public static bool IsCustomEdit(this EditType? editType) => editType?.IsCustomEdit() == true;

        public static bool IsTeamSourceEdit(this EditType editType) => editType == EditType.TeamSourceEdit;
        public static bool IsTeamSourceEdit(this EditType? editType) => editType?.IsTeamSourceEdit() == true;

        public static bool IsSynergySourceEdit(this EditType editType) => editType == EditType.PelberiaSourceEdit;
        public static bool IsSynergySourceEdit(this EditType? editType) => editType?.IsSynergySourceEdit() == true;

        /// <summary>
        /// Team source and synergy source edits order their playlist chronologically by timeline.
        /// </summary>
        public static bool UsesTimelineChronologicalPlaylistOrder(this EditType editType)
        {
            return editType == EditType.PelberiaSourceEdit || editType == EditType.TeamSourceEdit;
        }

        /// <summary>
        /// A null edit type yields false, like the other nullable overloads.
        /// </summary>
        public static bool UsesTimelineChronologicalPlaylistOrder(this EditType? editType) =>
            editType?.UsesTimelineChronologicalPlaylistOrder() == true;

        /// <summary>
        /// The clip's own media sources win, and the customer clip's sources are used only when the
        /// clip has none; a null clip gives an empty sequence.
        /// </summary>
        public static IEnumerable<IAssetLookup> GetAssets(this EditorClip clip)
        {
            if (clip?.MediaSources?.Any() == true)
            {
                return GetAssets(clip.MediaSources);
            }

            if (clip?.CustomerClip?.MediaSources?.Any() == true)
            {
                return GetAssets(clip.CustomerClip.MediaSources);
            }

            return Enumerable.Empty<IAssetLookup>();
        }

        /// <summary>
        /// The result is materialized with ToArray, so the factory runs once per source rather than
        /// on every enumeration by callers.
        /// </summary>
        private static IEnumerable<IAssetLookup> GetAssets(IEnumerable<MediaSource> mediaSources)
        {
            if (mediaSources == null)
            {
                return Enumerable.Empty<IAssetLookup>();
            }

            // Only HyperAsset sources and the Stream sources an asset's stream media source writes,
            // which the factory turns into StreamMediaSource, give an asset; others are dropped, and
            // duplicate references are removed.
            return mediaSources.Where(ms => ms.SourceType is MediaSourceType.HyperAsset or MediaSourceType.Stream)
                               .Select(ms => MediaSourceFactory.Create(ms))
                               .OfType<StreamMediaSource>()
                               .Select(hs => hs.AssetRef)
                               .Distinct()
                               .ToArray();
        }

        /// <summary>
        /// Sources are matched by MediaIdentifier, not by reference, and every matching entry is
        /// replaced, not only the first. Only the customer clip's list is changed. The method
        /// returns false when an input is missing or nothing matched.
        /// </summary>
        public static bool ReplaceAsset(this EditorClip clip, MediaSourceBase oldSource, MediaSourceBase newSource)
        {
            if (clip?.CustomerClip?.MediaSources == null || oldSource == null || newSource == null)
            {
                return false;
            }

            bool replaced = false;
            // An index loop is used because a foreach loop cannot assign to the element it visits.
            for (int i = 0; i < clip.CustomerClip.MediaSources.Count; i++)
            {
                if (clip.CustomerClip.MediaSources[i].MediaIdentifier == oldSource.MediaIdentifier)
                {
                    clip.CustomerClip.MediaSources[i] = newSource;
                    replaced = true;
                }
            }

            return replaced;
        }

        /// <summary>
        /// Sport checks compare the Name exactly and case-sensitively, and a null sport returns
        /// false.
        /// </summary>
        public static bool IsBaseball(this Sport sport) => sport?.Name == "Baseball";

        public static bool IsSoftball(this Sport sport) => sport?.Name == "Softball";

        public static bool IsBasketball(this Sport sport) => sport?.Name == "Basketball";

        public static bool IsHockey(this Sport sport) => sport?.Name == "Hockey";

        /// <summary>
        /// The int is converted to its string form and parsed as ulong. A negative value fails the
        /// parse, so TryParse leaves 0: for example, -5 becomes 0, while 1200 stays 1200.
        /// </summary>
        public static ulong SafeConvert(this ClipTimings trimmings, Func<ClipTimings, int> prop)
        {
            var s = prop.Invoke(trimmings).ToString();
            ulong.TryParse(s, out var x);
            return x;
        }

        public static void SetRemoteServer(this MediaFile media, string remoteServer)
        {
            // Files with a Game of 0 keep their server unchanged.
            if (media.Game == 0) return;

            // A host that already appears in the current value is left alone. Because Contains of
            // an empty string is true, an empty host also returns here whenever RemoteServer is
            // set.
            if (remoteServer != null && media.RemoteServer?.Contains(remoteServer) == true) return;

            // A null, empty or non-absolute host changes nothing.
            if (!string.IsNullOrEmpty(remoteServer) && Uri.IsWellFormedUriString(remoteServer, UriKind.Absolute))
            {
                if (Uri.IsWellFormedUriString(media.RemoteServer, UriKind.Absolute))
                {
                    // The new host, without its trailing slash, supplies scheme and authority,
                    // while only the escaped path of the current value carries over. The host's
                    // own path and the current query are not kept.
                    var baseUri = new UriBuilder(remoteServer.TrimEnd('/')) { Path = new Uri(media.RemoteServer).GetComponents(UriComponents.Path, UriFormat.UriEscaped) };
                    media.RemoteServer = baseUri.Uri.AbsoluteUri;
                    return;
                }
                // When the current value is not an absolute URI, the host replaces it outright.
                media.RemoteServer = remoteServer;
            }
        }

        /// <summary>
        /// A null state returns false, and a group clip whose GroupDuration is null or zero cannot
        /// play.
        /// </summary>
        public static bool CanPlayGroupSlide(this CustomerClipState clip)
        {
            if (clip == null) return false;

            return clip.Data.CustomerClip.IsGroup && clip.Data.CustomerClip.GroupDuration.GetValueOrDefault() != 0;
        }

        /// <summary>
        /// A method that creates a clone of the CustomerClipState object.
        /// </summary>
        /// <param name="clip">The CustomerClipState object to be cloned.</param>
        /// <param name="cleanCopy">A boolean value indicating whether the clone should be a clean copy or not.</param>
        /// <returns>The cloned CustomerClipState object.</returns>
        /// <remarks>This method JSON-clones the EditorClip and metadata objects. For a clean copy it resets the persisted IDs
        /// so the result represents a new clip record, even when the clone starts from an existing saved clip.</remarks>
        public static CustomerClipState Clone(this CustomerClipState clip, bool cleanCopy = true)
        {
            // The state is copied by a JSON round trip using these two converters.
            var newClip = CloneExtensions.CloneJson(clip, new JsonConverter[] { new VideoSourceConverter(), new DictionaryConverter() });

            // Copy the EventData
            newClip.Data.CustomerClip.EventData = clip.Data.CustomerClip.EventData;
            // A clean copy starts again at version 1, drops its edit link, ids and watched
            // percentage, and detaches its text overlay from the old clip.
            if (cleanCopy)
            {
                // Clear the Ids, so it doesn't look like an edit to NRules
                newClip.Version = 1;
                newClip.Data.CustomerClip.Edit = null;
                newClip.Data.CustomerClip.Id = null;
                newClip.Data.CustomerClip.Iid = 0;
                newClip.Data.CustomerClip.WatchedPercent = 0;
                if (newClip.Data.TextOverlay is { } textOverlay)
                {
                    textOverlay.Id = null;
                    textOverlay.Clip = null;
                }
            }
            return newClip;
        }

        /// <summary>
        /// Works in place and returns the same state. The event becomes a JSON copy with cleared
        /// ids, and the out value is that copy, or null when the clip has no event, in which case
        /// nothing changes.
        /// </summary>
        public static CustomerClipState CloneLocalCaptureEvent(this CustomerClipState clip, out LocalCaptureEvent localCaptureEvent)
        {
            localCaptureEvent = clip.Data.CustomerEvent?.CloneJson();
            if (localCaptureEvent != null)
            {
                localCaptureEvent.Id = null;
                localCaptureEvent.Iid = 0;
                clip.Data.CustomerEvent = localCaptureEvent;
            }

            return clip;
        }

        /// <summary>
        /// The out list starts empty and stays empty when the clip has no event. Otherwise the tags
        /// are replaced by clones that each point at the clip's current event, and the clip is
        /// pointed at that event too.
        /// </summary>
        public static CustomerClipState CloneEventTags(this CustomerClipState clip, out List<EventTag> createdEventTags)
        {
            createdEventTags = new List<EventTag>();

            if (clip.Data.CustomerEvent != null)
            {
                // When Tags is null, the null-conditional makes both the out list and Tags null.
                // Any SportEventTag makes CloneEventTag throw partway through.
                createdEventTags = clip.Data.Tags?.Select(eventTag => eventTag.CloneEventTag()).Tap(clonedTag => clonedTag.UseEvent(clip.Data.CustomerEvent)).ToList();
                clip.Data.Tags = createdEventTags;
                clip.Data.CustomerClip.UseEvent(clip.Data.CustomerEvent);
            }

            return clip;
        }

        /// <summary>
        /// Sport event tags are refused. Any other tag is JSON-copied with its ids cleared, so it
        /// can be stored as a new tag.
        /// </summary>
        public static EventTag CloneEventTag(this EventTag eventTag)
        {
            if (eventTag is SportEventTag)
            {
                throw new ArgumentException("Can't clone SportEventTag");
            }

            // Clone the tag to our new event
            var cloned = eventTag.CloneJson();
            cloned.Id = null;
            cloned.Iid = 0;
            return cloned;
        }

        /// <summary>
        /// An angle counts as clip video only when its name is exactly "Clips".
        /// </summary>
        public static bool IsClip(this VideoAngle angle) => angle.Angle.Name == "Clips";

        public static IEnumerable<VideoSource> GetVideoSources(this CustomerClipState clip, Func<VideoAngle, bool> filterAngle = null)
            => clip.Data.GetVideoSources(filterAngle);

        /// <summary>
        /// True when every clip-angle media file has Game 0, including when there are none, because
        /// All over an empty sequence is true.
        /// </summary>
        public static bool IsHlsVideoAvailable(this CustomerClipState clip)
        {
            var mediaFiles = clip.Data.GetVideoSources(a => a.IsClip()).OfType<MediaFile>();
            return mediaFiles.All(src => src.Game == 0);
        }

        public static bool IsMediaFilesAvailable(this CustomerClipState clip)
        {
            var mediaFiles = clip.Data.GetVideoSources(a => a.IsClip()).OfType<MediaFile>();
            return mediaFiles.Any();
        }

        public static bool HasHyperAssetClipVideoAngle(this CustomerClipState clip)
        {
            var mediaFiles = clip.Data.GetVideoSources(a => a.IsClip()).OfType<HyperAsset>();
            return mediaFiles.Any();
        }

        /// <summary>
        /// Compares counts: 3 sources in total, all on the clip angle, gives true; a clip with no
        /// angles gives 0 == 0 and also true.
        /// </summary>
        public static bool HasClipOnlyVideoSources(this CustomerClipState clip)
        {
            var allSources = clip.GetVideoSources().ToArray();
            var clipSources = clip.GetVideoSources(a => a.IsClip()).ToArray();
            return allSources.Length == clipSources.Length;
        }

        public static bool HasVideoSource(this EditorClip clip)
        {
            // The EditorClip overload never returns null, so only Any decides the result.
            var sources = clip.GetVideoSources();
            return sources != null && sources.Any();
        }

        /// <summary>
        /// A null filter keeps every angle, and a null clip or null angle list gives an empty
        /// sequence.
        /// </summary>
        public static IEnumerable<VideoSource> GetVideoSources(this EditorClip clip, Func<VideoAngle, bool> filterAngle = null)
        {
            if (clip?.Angles == null)
            {
                return Enumerable.Empty<VideoSource>();
            }

            return clip.Angles
                .Where(angle => filterAngle?.Invoke(angle) ?? true)
                .SelectMany(angle => angle.VideoSources);
        }

        /// <summary>
        /// Gets a sorted collection of VideoSource objects from a CustomerClipState object, with the best quality source first.
        /// </summary>
        /// <param name="clip">The CustomerClipState object containing the video sources.</param>
        /// <param name="videoDeliveryHost">The host URL for the video delivery service.</param>
        /// <param name="hasHighQualityAccess">A boolean value indicating whether the user has access to high-quality video.</param>
        /// <param name="useClipVideo">A boolean value indicating whether to take the sources of the clip angle or of the other angles.</param>
        /// <returns>A sorted collection of VideoSource objects, with the best quality source first.</returns>
        public static IEnumerable<VideoSource> GetVideoSources(this CustomerClipState clip, string videoDeliveryHost, bool hasHighQualityAccess, bool useClipVideo)
        {
            // A missing or empty angle list returns empty before any server rewriting happens.
            if (clip.Data.Angles?.IsEmpty() ?? true) return Enumerable.Empty<VideoSource>();

            // useClipVideo selects the clip angle; otherwise every other angle is used.
            var orderList = clip.GetVideoSources(a => useClipVideo ? a.IsClip() : !a.IsClip()).ToArray();
            // This projection is lazy, so SetRemoteServer runs on each MediaFile only when the
            // ToArray below enumerates it.
            var mediaFiles = orderList.OfType<MediaFile>().Select(mf =>
            {
                mf.SetRemoteServer(videoDeliveryHost);
                return (VideoSource: (VideoSource)mf, mf.Quality);
            });

            // Each hyper asset gives one entry per quality it lists; an asset with two qualities
            // appears twice, once per quality.
            var hyperAssetQualities = orderList.OfType<HyperAsset>().Where(src => src.Qualities != null).SelectMany(src => src.Qualities.Select(q => (VideoSource: (VideoSource)src, Quality: q)));

            // Union drops repeated pairs, and the descending sort puts the best quality first,
            // with entries that have no quality after those that have one.
            var orderedMediaFiles = mediaFiles.Union(hyperAssetQualities).OrderByDescending(mf => mf.Quality?.Quality).ToArray();

            var videoQuality = clip.GetSportsData("videoQuality")?.ToString();
            // Leave out the highest quality variant
            if (!hasHighQualityAccess || videoQuality == "standard")
            {
                if (orderedMediaFiles.Count() > 1)
                {
                    // The top entry is dropped only when every entry is above 10, with a missing
                    // quality counting as 100. For example, qualities 50, 30, 20 lose 50, but 50,
                    // 5 keep both.
                    if (orderedMediaFiles.All(s => (s.Quality?.Quality ?? 100) > 10))
                    {
                        return orderedMediaFiles.Skip(1).Select(s => s.VideoSource);
                    }
                }
            }

            return orderedMediaFiles.Select(s => s.VideoSource);
        }

        /// <summary>
        /// Builds two angles from the first HyperAsset source. The "Clips" angle gets one rendering
        /// timing from StartIn to StartOut in milliseconds, so 5000 and 12000 give 5 to 12 seconds;
        /// the "Broadcast" angle gets no timings. With no hyper asset, the list is empty.
        /// </summary>
        public static List<VideoAngle> GetAnglesFromMediaSources(this CustomerClip c)
        {
            var assetId = c.MediaSources?.FirstOrDefault(ms => ms.SourceType == MediaSourceType.HyperAsset)?.MediaIdentifier;
            if (assetId == null) return new List<VideoAngle>();

            var timings = c.Timings;
            var clipsVideoAngle = new VideoAngle()
            {
                Angle = new BasicMonikerRef() { Name = "Clips" },
                VideoSources = new List<VideoSource>()
                {
                    new HyperAsset()
                    {
                        Asset = new AssetRef()
                        {
                            AssetId = assetId
                        },
                        EventTimings = new List<EventTiming>()
                        {
                            new EventTiming()
                            {
                                EventTimingType = EventAssetType.EventRendering,
                                StartTime = TimeSpan.FromMilliseconds(timings.StartIn),
                                EndTime = TimeSpan.FromMilliseconds(timings.StartOut),
                            }
                        }
                    }
                }
            };

            var broadcastVideoAngle = new VideoAngle()
            {
                Angle = new BasicMonikerRef() { Name = "Broadcast" },
                VideoSources = new List<VideoSource>()
                    {
                        new HyperAsset()
                        {
                            Asset = new AssetRef()
                            {
                                AssetId = assetId
                            },
                            EventTimings = new List<EventTiming>()
                        }
                    }
            };

            return new List<VideoAngle>() { clipsVideoAngle, broadcastVideoAngle };
        }

        /// <summary>
        /// For each given source, List.Remove takes out at most one equal occurrence from every
        /// angle.
        /// </summary>
        public static void RemoveVideoSources(this CustomerClipState clip, IEnumerable<VideoSource> sourcesToRemove)
        {
            foreach (var sourceToRemove in sourcesToRemove)
            {
                foreach (var videoAngle in clip.Data.Angles)
                {
                    videoAngle.VideoSources.Remove(sourceToRemove);
                }
            }
        }

        /// <summary>
        /// Returns null when the Clips angle has no HyperAsset, and uses that asset's first timing;
        /// an empty timing list makes First throw InvalidOperationException.
        /// </summary>
        public static EventTiming GetClipEventTiming(this CustomerClipState clip) =>
            clip.GetVideoSources(angle => angle.Angle.Name == "Clips")
                .OfType<HyperAsset>()
                .FirstOrDefault()?
                .EventTimings
                .First();

        /// <summary>
        /// The broadcast timing comes from the first MediaFile's single EventTiming, unlike the
        /// clip timing, which reads a HyperAsset's timing list.
        /// </summary>
        public static EventTiming GetBroadcastEventTiming(this CustomerClipState clip) =>
            clip.GetVideoSources(angle => angle.Angle.Name == "Broadcast")
                .OfType<MediaFile>()
                .FirstOrDefault()?.EventTiming;

        public static void UseEvent(this EventTag tag, LocalCaptureEvent ev)
        {
            tag.Event = GetEventRef(ev);
        }

        public static void UseEvent(this CustomerClip clip, LocalCaptureEvent ev)
        {
            clip.Event = GetEventRef(ev);
        }

        /// <summary>
        /// The reference carries the event's Id, the LocalCaptureEvent type name and the sport id,
        /// so ev.Sport must be set. An event cloned by CloneLocalCaptureEvent gives a reference
        /// with a null Id.
        /// </summary>
        private static SportEventRef GetEventRef(LocalCaptureEvent ev)
        {
            return new SportEventRef { Id = ev.Id, Type = nameof(LocalCaptureEvent), Sport = new DocumentRef(ev.Sport.Id) };
        }

        public static bool IsCompletedDurationEvent(this EventTiming timing)
        {
            // A duration event counts as completed only once both times are set and the end is not
            // zero: start 3s with end 0 is still open.
            var isCompletedDurationEvent = timing.DurationType == EventTimingDurationType.DurationEvent && timing.StartTime is not null && timing.EndTime is not null && timing.EndTime != TimeSpan.Zero;
            return isCompletedDurationEvent;
        }
    }
}
