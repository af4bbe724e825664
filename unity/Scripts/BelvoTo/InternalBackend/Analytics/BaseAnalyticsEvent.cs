using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace BelvoTo.InternalBackend.Analytics
{
    /// <summary>
    /// An analytics event: its name, its data and the persistent entries (who is signed in, the
    /// workspace, the platform) that every event carries. Events are posted to the backend's
    /// analytics route once the version check has told the app where the backend is; until then,
    /// and again after a failed post, they wait in a queue. Offline, nothing is sent.
    /// </summary>
    public abstract class BaseAnalyticsEvent
    {
        private const string EventsPath = "/api/v3/analytics/events";

        private static readonly Dictionary<string, object> PersistentEntries = new Dictionary<string, object>();
        private static readonly List<BaseAnalyticsEvent> Pending = new List<BaseAnalyticsEvent>();
        private static readonly object Gate = new object();
        private static bool _sending;

        [JsonProperty("name")]
        public readonly string Name;
        [JsonProperty("category")]
        public readonly string Category;
        [JsonProperty("time")]
        public readonly DateTime TimeUtc = DateTime.UtcNow;
        [JsonProperty("data")]
        public readonly Dictionary<string, object> Data;
        [JsonProperty("entries")]
        public readonly Dictionary<string, object> Entries;

        private bool _queued;

        protected BaseAnalyticsEvent(string category, string name, Dictionary<string, object> data)
        {
            Category = category;
            Name = name;
            Data = data ?? new Dictionary<string, object>();
            lock (Gate)
            {
                Entries = new Dictionary<string, object>(PersistentEntries);
            }
        }

        public static void AddPersistentEntry(string key, object value)
        {
            lock (Gate)
            {
                PersistentEntries[key] = value;
            }
        }

        public static void RemovePersistentEntry(string key)
        {
            lock (Gate)
            {
                PersistentEntries.Remove(key);
            }
        }

        public static void RemovePersistentEntries(params string[] keys)
        {
            foreach (var key in keys)
            {
                RemovePersistentEntry(key);
            }
        }

        /// <summary>
        /// Queues the event for the backend; an event is queued once, however often this is called.
        /// </summary>
        public void Send()
        {
            lock (Gate)
            {
                if (_queued || AnalyticsManager.Offline)
                {
                    return;
                }
                _queued = true;
                Pending.Add(this);
            }
            Debug.Log($"[Analytics] {Category} {Name}");
            _ = Flush();
        }

        /// <summary>
        /// Posts the queued events in one request. Before the version check nothing is posted; the
        /// events stay queued for the next flush, as they do when the post fails.
        /// </summary>
        public static async Task Flush()
        {
            List<BaseAnalyticsEvent> batch;
            lock (Gate)
            {
                if (_sending || Pending.Count == 0 || !AnalyticsManager.DidCheckVersion || AnalyticsManager.Offline || !BackendEnvironmentSetup.IsInitialized())
                {
                    return;
                }
                _sending = true;
                batch = new List<BaseAnalyticsEvent>(Pending);
                Pending.Clear();
            }

            var sent = false;
            try
            {
                using (var client = SXRHTTP.NewHttpClient())
                using (var content = new StringContent(JsonConvert.SerializeObject(batch), Encoding.UTF8, "application/json"))
                {
                    var response = await client.PostAsync(BackendEnvironmentSetup.GetStorageUrl(EventsPath), content);
                    sent = response.IsSuccessStatusCode;
                    if (!sent)
                    {
                        Debug.LogWarning($"[Analytics] The backend refused {batch.Count} events: {(int)response.StatusCode}");
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("[Analytics] Could not send events: " + e.Message);
            }

            bool more;
            lock (Gate)
            {
                if (!sent)
                {
                    Pending.InsertRange(0, batch);
                }
                _sending = false;
                more = sent && Pending.Count > 0;
            }
            if (more)
            {
                await Flush();
            }
        }
    }
}
