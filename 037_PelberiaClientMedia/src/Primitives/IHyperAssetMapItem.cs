/*
 * Declares the state of one asset map item: presence, completion, size on disk, length, last
 * update time, permanence and the original video's path.
 */
using System;

namespace Pelberia.Client.Media.Primitives {
    public interface IHyperAssetMapItem {
        float Presence { get; set; }
        bool IsComplete { get; set; }
        /// <summary>
        /// These four flags and sizes are get-only, while callers can set every other property.
        /// </summary>
        bool HasInstance { get; }
        bool IsFullInstance { get; }
        long SizeOnDisk { get; }
        TimeSpan Length { get; set; }
        /// <summary>
        /// Nullable, so an item can have no update time at all.
        /// </summary>
        DateTime? LastUpdated { get; set; }
        bool Permanent { get; set; }
        bool IsOriginalVideoPresent { get; }
        string OriginalVideoPath { get; set; }
    }
}
