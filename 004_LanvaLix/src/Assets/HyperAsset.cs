using System.Collections.Generic;

namespace LanvaLix.Assets
{
    /// <summary>
    /// Video source built from an asset and its event timings.
    /// </summary>
    public class HyperAsset : VideoSource
    {
        public AssetRef Asset { get; set; }

        /// <summary>
        ///     Can be more than one per asset if the event redo the clip
        /// </summary>
        /// <remarks>
        ///     Logger tags only upsert, editor can update and delete only updates it's events (using the new IEvent types)
        /// </remarks>
        public List<EventTiming> EventTimings { get; set; }
        
        public List<VideoQuality> Qualities { get; set; } 
    }
}
