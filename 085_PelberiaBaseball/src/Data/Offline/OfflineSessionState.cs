/*
 * Stores the last logged-in user's id and name and the offline data mode as App.Offline.json in a
 * given folder. Reads are retried and return null when they fail.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Polly;
using Pelberia.Baseball.Data;
using Pelberia.Common;
using Pelberia.Infrastructure.Telemetry;

namespace Pelberia.Baseball.Data.Offline
{
    public sealed class OfflineSessionState
    {
        public const string AppDataFileName = "App.Offline.json";

        public string LastLoggedInUserName { get; set; } = string.Empty;
        public string LastLoggedInUserId { get; set; } = string.Empty;

        /// <summary>
        /// Exists only for the JSON deserializer. Because of error: true, any code that calls it
        /// does not compile.
        /// </summary>
        [Obsolete("Deserialization only.", error: true)]
        public OfflineSessionState() { }

        /// <summary>
        /// If either the id or the name is null or empty, nothing is set: both stay empty strings
        /// and Mode keeps its default.
        /// </summary>
        public OfflineSessionState(string userId, string username, OfflineDataMode mode)
        {
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(username))
                return;

            LastLoggedInUserId = userId;
            LastLoggedInUserName = username;

            Mode = mode;
        }

        public OfflineDataMode Mode { get; set; }

        internal static string GetAppDataFilePath(string rootFolder) => Path.Combine(rootFolder, AppDataFileName);
        private static OfflineSessionState Read(string rootFolder)
        {
            var fileName = GetAppDataFilePath(rootFolder);
            // A missing file yields null instead of an exception.
            if (!File.Exists(fileName))
                return null;

            return JsonStorage.Read<OfflineSessionState>(fileName);
        }

        public void Save(string rootFolder)
        {
            var fileName = GetAppDataFilePath(rootFolder);
            JsonStorage.Save(fileName, this);
        }

        public static void Delete(string rootFolder)
        {
            var fileName = GetAppDataFilePath(rootFolder);
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// Retries any exception up to maxRetries times, one second apart. With the default of 10,
        /// that is 11 attempts and about 10 seconds of waiting. ExecuteAndCaptureAsync captures the
        /// last failure, so the method returns null instead of throwing.
        /// </summary>
        public static async Task<OfflineSessionState> TryReadOfflineSessionState(string appOfflineStateFolder, int maxRetries = 10, CancellationToken cancellation = default)
        {
            var policy = Policy.Handle<Exception>()
                .WaitAndRetryAsync(maxRetries, _ => TimeSpan.FromSeconds(1));

            var result = await policy.ExecuteAndCaptureAsync(cancellation =>
            {
                return Task.Run(() => Read(appOfflineStateFolder), cancellation);
            }, cancellation);

            return result.Result;
        }
    }
}
