using System;
using System.Collections.Generic;

namespace LanvaLix.Assets
{
    /// <summary>
    /// Groups the asset tracks and event timings for one game or practice session.
    /// </summary>
    public class ContentGroup : ApiEntity
    {
        // Name is profile Key
        public string Name { get; set; }
        public string Description { get; set; }

        public DateTime Date { get; set; }


        public bool? IsPublished { get; set; }

        //if managed as game
        public DocumentRef Game { get; set; }
        // if not a game then a practice session
        public DocumentRef PracticeSession { get; set; }

        // Events not in ALT Events
        public AssetTimeEntry UTCOrigin { get; set; }

        //angles/Assets comprising the streams/View group and package
        public List<VideoTrack> Tracks { get; set; }

        /// <summary>
        /// Sync points that align the tracks with one another.
        /// </summary>
        public List<AssetSyncPointEntry> AssetTimeMap { get; set; }
        /// <summary>
        /// Event timings, grouped by name.
        /// </summary>
        public List<EventTimeGroup> EventTimeMap { get; set; }

        /// <summary>
        /// Used by BDA Core SPs to determine the start jump in seconds.
        /// If null, would default to 0, which means start at the begginning.
        /// </summary>
        public TimeSpan? DataStartTimeOffset { get; set; }
    }
}
