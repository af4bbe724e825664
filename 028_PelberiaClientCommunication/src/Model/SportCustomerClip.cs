/*
 * Base for all sport clips. It fills in event data, media sources, the edit reference and the game
 * at construction. It offers two storage pairs over the string-keyed event data: plain values kept
 * as their ToString text and converted back by type, and model values kept as JSON text.
 */
using Newtonsoft.Json;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Sport;
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace Pelberia.Client.Communication.Model
{
    public abstract class SportCustomerClip : CustomerClip
    {
        /// <summary>
        /// An edit reference and a media source are created only for non-empty ids, so a
        /// default-constructed clip has neither and an empty media source list.
        /// </summary>
        public SportCustomerClip(string editId = null, GameRef game = null, string assetId = null)
        {
            EventData = new Dictionary<string, object>();
            MediaSources = new List<MediaSource>();
            if (!string.IsNullOrEmpty(editId))
            {
                Edit = new DocumentRef { Id = editId };
            }

            if (!string.IsNullOrEmpty(assetId))
            {
                MediaSources.Add(new MediaSource { MediaIdentifier = assetId ?? "" });
            }

            Game = game;
        }

        /// <summary>
        /// Nullable targets are converted to their underlying type, since Convert.ChangeType
        /// rejects Nullable&lt;T&gt;. For example, "3" with T = uint? becomes 3u and then boxes
        /// back as the nullable.
        /// </summary>
        protected T GetEventData<T>(string key)
        {
            if (EventData.TryGetValue(key, out var value))
            {
                var targetType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                return (T)Convert.ChangeType(value, targetType);
            }
            return default;
        }

        /// <summary>
        /// Null is ignored, not stored, so a property cannot be cleared through this setter; every
        /// other value is saved as value.ToString().
        /// </summary>
        protected void SetEventData(string key, object value)
        {
            if (value == null)
                return;
            if (EventData.ContainsKey(key))
            {
                EventData[key] = value.ToString();
                return;
            }
            EventData.Add(key, value.ToString());
        }

        /// <summary>
        /// Calls ToString on the stored value, so it accepts JSON text written by the model setter
        /// and the "15" or "true" text some plain values give.
        /// </summary>
        protected T GetEventDataModel<T>(string key)
        {
            if (EventData.TryGetValue(key, out var value))
            {
                return JsonConvert.DeserializeObject<T>(value.ToString(), new JsonSerializerSettings { NullValueHandling =NullValueHandling.Ignore });
            }
            return default;
        }
        /// <summary>
        /// Serializes with nulls omitted, so for a reference like PlayerRef only its non-null
        /// members are kept.
        /// </summary>
        protected void SetEventDataModel<T>(string key, T value)
        {
            if (value == null)
                return;

            var serializedValue = JsonConvert.SerializeObject(value, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            if (EventData.ContainsKey(key))
            {
                EventData[key] = serializedValue;
                return;
            }
            EventData.Add(key, serializedValue);
        }
    }
}
