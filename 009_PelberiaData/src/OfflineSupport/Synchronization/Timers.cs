using System;

namespace Pelberia.Data.OfflineSupport.Synchronization
{
    /// <summary>
    /// Shared timing values. The 4s ping timeout fits inside the 20s service timeout. Disabled is
    /// -1 ms, which System.Threading.Timer treats as infinite, so using it as a due time or period
    /// stops firing. Pushing changes starts after 5s and repeats every 10 minutes. Fetching starts
    /// after 5s and repeats every 30 minutes, so about three pushes run per fetch.
    /// </summary>
    public static class Timers
    {
        /// <summary>
        /// Respons time for checking if a service is available when using local storage
        /// </summary>
        public static TimeSpan ServicePingTimeout { get; } = TimeSpan.FromSeconds(4);

        /// <summary>
        /// Max time for checking if a service is available or making a sync call to service
        /// </summary>
        public static TimeSpan ServiceTimeout { get; } = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Retry interval for local storage service connection availability
        /// </summary>
        public static TimeSpan RetryLocalServiceAvailability { get; } = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Retry interval for remote storage service connection availability
        /// </summary>
        public static TimeSpan RetryRemoteServiceAvailability { get; } = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Retry interval for remote storage service availability when user is offline
        /// </summary>
        public static TimeSpan RetryServicePingAvailabilityWhenOffline { get; } = TimeSpan.FromSeconds(5);

		/// <summary>
		/// Used to disable timers
		/// </summary>
		public static TimeSpan Disabled { get; } = TimeSpan.FromMilliseconds(-1);

        /// <summary>
        /// Wait after starting sync changes to Remote service manager
        /// </summary>
        public static TimeSpan SyncChangesStart { get; } = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Period to run sync changes to Remote service manager
        /// </summary>
        public static TimeSpan SyncChangesPeriod { get; } = TimeSpan.FromMinutes(10);

        /// <summary>
        /// Wait after starting synchronization data fetcher service from Remote to Local service manager
        /// </summary>
        public static TimeSpan SyncFetcherStart { get; } = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Period to run synchronization data fetcher service from Remote to Local service manager
        /// </summary>
        public static TimeSpan SyncFetcherPeriod { get; } = TimeSpan.FromMinutes(30);
    }
}
