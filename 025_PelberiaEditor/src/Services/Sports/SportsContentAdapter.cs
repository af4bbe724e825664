/*
 * Serves as the base for per-sport clip adapters. Process(clip) corrects a missing start-out
 * timing, unwraps event data that came back wrapped from serialization, copies each entry into the
 * clip's event-data cache, sets video quality and then hands over to the sport's ProcessInner. Any
 * exception along the way is logged with the sport name and swallowed. Process(edit) trims each
 * media source identifier, and GetField and the recovery helpers are shared with subclasses.
 */
using Newtonsoft.Json;
using Serilog;
using Pelberia.Data;
using static Pelberia.Editor.Model.Constants;
using LanvaLix.Editor;
using LanvaLix.Sport;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.Services.Sports
{
    /// <summary>
    /// Handles specific requirements for content types that are sport specific
    /// </summary>
    public abstract class SportsContentAdapter : ISportsContentAdapter
    {
        /// <inheritdoc/>
        public abstract string Sport { get; }

        /// <inheritdoc/>
        public void Process(CustomerEditState edit)
        {
            if (edit == null)
            {
                return;
            }

            if (edit.Data?.MediaSources == null)
            {
                return;
            }

            foreach (var source in edit.Data.MediaSources)
            {
                // Keeps only the text before the first ';', so "a;b;c" becomes "a". A null
                // MediaIdentifier is left as null.
                source.MediaIdentifier= source.MediaIdentifier?.Split(';').FirstOrDefault();
            }
        }

        /// <inheritdoc/>
        public void Process(CustomerClipState clip)
        {
            if (clip == null || clip.Data.CustomerClip == null)
            {
                return;
            }

            // The try covers timing correction, recovery and ProcessInner, so a failure in any
            // sport-specific step leaves the clip partly enriched instead of throwing.
            try
            {
                CorrectInvalidTimings(clip);

                var eventData = clip.Data.CustomerClip?.EventData;
                var cacheData = clip.EventDataCache;
                // Unwraps the whole dictionary and then each value, so the cache receives plain
                // values instead of single-key or "_t"/"_v" wrappers.
                eventData = RecoverFromSerialization(eventData, "eventData");
                if (eventData != null)
                {
                    // Event values overwrite cache entries with the same key on each call, while
                    // the builders that follow only fill keys that are still missing.
                    eventData
                        .ToList()
                        .ForEach(kvp => { cacheData[kvp.Key] = kvp.Value; });
                }

                ResolveVideoQuality(cacheData, eventData);
                ProcessInner(clip, eventData);
            }
            catch (Exception e)
            {
                Log.Error(e, "{Sport} Content Adapter failed to process data for {CustomerClip}", Sport, clip.Data);
            }
        }

        /// <inheritdoc/>
        public virtual void Refresh(CustomerClipState clip)
        {
        }

        private void CorrectInvalidTimings(CustomerClipState clip)
        {
            var timings = clip.Data.CustomerClip.Timings;
            // Clips that are still being created keep their timings as they are.
            if (timings == null || clip.IsGettingCreated)
            {
                return;
            }

            if (timings.StartIn != 0 && timings.StartOut == 0)
            {
                // With StartIn 1200 and StartOut 0, StartOut becomes 1200 plus CutMinimumDuration
                // cast to int.
                timings.StartOut = timings.StartIn + (int)Playback.CutMinimumDuration;
            }
        }

        /// <summary>
        /// Inner process of the clip to enrich the data
        /// </summary>
        /// <param name="clip">the clip to enrich</param>
        /// <param name="eventData">the event data</param>
        public virtual void ProcessInner(CustomerClipState clip, IDictionary<string, object> eventData)
        {
        }

        /// <summary>
        /// Get a field from the event data dictionary
        /// </summary>
        protected string GetField(string key, IDictionary<string, object> eventData)
        {
            // Returns null for a null dictionary, a missing key or a null value, and otherwise the
            // value's ToString, so callers can chain lookups with ??.
            if (eventData == null)
            {
                return null;
            }

            if (!eventData.TryGetValue(key, out var val))
            {
                return null;
            }

            if (val == null)
            {
                return null;
            }

            return val.ToString();
        }

        protected static IDictionary<string, object> RecoverFromSerialization(IDictionary<string, object> data, string name)
        {
            if (data == null)
            {
                return null;
            }

            data = RecoverFromSerializationInner(data, name) as IDictionary<string, object>;
            // The keys are copied to a list first because values are replaced during the loop.
            foreach (var key in data.Keys.ToList())
            {
                data[key] = RecoverFromSerializationInner(data[key], key);
            }

            return data;
        }

        /// <summary>
        /// Workaround for CDP incorrectly serializing mixed data
        /// </summary>
        protected static object RecoverFromSerializationInner(object data, string name = null)
        {
            // Non-dictionary values pass through unchanged.
            if (!(data is IDictionary<string, object> objDict))
            {
                return data;
            }


            var ret = data;

            // A dictionary whose only key equals the given name is unwrapped: { "eventData": {...}
            // } with the name "eventData" yields the inner value, and a dictionary inner value is
            // then checked for the typed wrapper below.
            if (objDict.Keys.Count == 1
                && !string.IsNullOrEmpty(name)
                && objDict.ContainsKey(name)
                && objDict.TryGetValue(name, out var val) && val != null)
            {
                if (val is IDictionary<string, object> valDict)
                {
                    objDict = valDict;
                }
                ret = val;
            }

            // A two-key wrapper { "_t": ..., "_v": 5 } yields 5; a null "_v" leaves the earlier
            // result.
            if (objDict.Keys.Count == 2
                && objDict.ContainsKey("_t")
                && objDict.ContainsKey("_v")
                && objDict.TryGetValue("_v", out var val2) && val2 != null)
            {
                ret = val2;
            }

            return ret;
        }

        private void ResolveVideoQuality(IDictionary<string, object> cacheData, IDictionary<string, object> eventData)
        {
            // Copies VideoQuality from the event data only when the cache lacks it and the value
            // is non-empty.
            if (eventData == null || cacheData.ContainsKey(ClipMetaDataKeys.Common.VideoQuality))
            {
                return;
            }

            var videoQuality = GetField(ClipMetaDataKeys.Common.VideoQuality, eventData);
            if (string.IsNullOrEmpty(videoQuality))
            {
                return;
            }

            cacheData[ClipMetaDataKeys.Common.VideoQuality] = videoQuality;
        }
    }
}
