/*
 * Foldable that adds a thumbnail row at the top position to its extra trackers, after whatever the
 * base foldable returns.
 */
using System.Collections.Generic;
using Pelberia.Common.Procedures;

namespace Pelberia.Common.JsonEditor
{
    public class DisplayMisc : DisplayFoldable
    {
        public override List<(object, AdditionalTrackerPosition)> GetAdditionalTrackers(TypeInstanceTracker tracker)
        {
            List<(object, AdditionalTrackerPosition)> trackers = base.GetAdditionalTrackers(tracker);
            // The base returns null when it has no extra rows, so a new list is made here and the
            // result is never null.
            trackers = trackers ?? new List<(object, AdditionalTrackerPosition)>();
            trackers.AddRange(new List<(object, AdditionalTrackerPosition)>()
            {
                (new DisplayThumbnail.DummyThumbnailClass(), AdditionalTrackerPosition.Top)
            });
            
            return trackers;
        }
    }
}
