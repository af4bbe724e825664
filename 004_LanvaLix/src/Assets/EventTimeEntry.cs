using System;

namespace LanvaLix.Assets
{
    /// <summary>
    /// One event's start and end in UTC, with the positions in the assets that it was synchronized
    /// against.
    /// </summary>
    public class EventTimeEntry : DocumentRef
    {
        public DateTime StartTimeUtc { get; set; }
        public DateTime EndTimeUtc { get; set; }
        public LanvaLix.Sport.SportEventRef Event { get; set; }
        
        /// <summary>
        /// If PrimaryTime of HyperAsset is not UTC, the UTC Origin is obtained by syncing:
        /// video PrimaryTime position in startSyncedToPosition, time of asset startSyncedToAssetID 
        /// and 00 start time of PrimaryTime particle
        /// </summary>
        public string StartSyncedToAssetID { get; set; }
        public TimeSpan StartSyncedToPosition { get; set; }
        /// <summary>
        /// If PrimaryTime of HyperAsset is not UTC, the UTC Origin is obtained by syncing:
        /// video PrimaryTime position in endSyncedToPosition, time of asset endSyncedToAssetID 
        /// and 00 end time of PrimaryTime particle
        /// </summary>
        public string EndSyncedToAssetID { get; set; }
        public TimeSpan EndSyncedToPosition { get; set; }
        /// <summary>
        /// Marks timing that was synced by hand rather than derived.
        /// </summary>
        public bool IsUserSynced { get; set; }
        /// <summary>
        /// Nullable source times keep the values before syncing; null means none were recorded.
        /// </summary>
        public DateTime? SourceStartTimeUtc { get; set; }
        public DateTime? SourceEndTimeUtc { get; set; } 
    }
}
