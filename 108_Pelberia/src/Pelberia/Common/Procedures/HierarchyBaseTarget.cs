using Pelberia.Common.JsonEditor;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class HierarchyBaseTarget
    {
        private List<string> _trackerAddress;
        public List<string> TempTrackerAddress;
        public JsonWindow TrackerWindow;

        public List<string> TrackerAddress
        {
            get
            {
                return _trackerAddress;
            }
            set
            {
                _trackerAddress = value;
            }
        }

        /// <summary>
        /// Tries to find the tracker for TargetReference in the window of the HierarchyTransformTarget
        /// </summary>
        public bool GetTargetReferences(out TypeInstanceTracker tracker)
        {
            // Index 1 of the tracker address is taken as the content configuration key, so
            // TrackerAddress must hold at least two entries or this throws.
            List<string> trackerAddress = new List<string>() { "ContentConfigurations", TrackerAddress[1], "TargetReferences" };

            return TryToFindTrackerByAddress(trackerAddress, out tracker, true);
        }

        /// <summary>
        /// Tries to find the tracker for ColliderDescriptions in the window of the HierarchyTransformTarget
        /// </summary>
        public bool GetColliderDescriptions(out TypeInstanceTracker tracker)
        {
            // Same address rule as GetTargetReferences: the second entry of TrackerAddress picks
            // the content configuration.
            List<string> trackerAddress = new List<string>() { "ContentConfigurations", TrackerAddress[1], "ColliderDescriptions" };

            return TryToFindTrackerByAddress(trackerAddress, out tracker, true);
        }

        /// <summary>
        /// A null TrackerAddress is not rejected here; it reaches the lookup, which returns false.
        /// </summary>
        public bool TryToFindTracker(out TypeInstanceTracker tracker, bool useLastIndex = true)
        {
            // A trailing "-1" marks a target with no stored tracker yet, so the lookup is skipped
            // instead of logging an error.
            if (useLastIndex && TrackerAddress != null && TrackerAddress[TrackerAddress.Count - 1] == "-1")
            {
                tracker = null;
                return false;
            }

            return TryToFindTrackerByAddress(TrackerAddress, out tracker, useLastIndex);
        }

        public bool TryToFindTempTracker(out TypeInstanceTracker tracker, bool useLastIndex = true)
        {
            return TryToFindTrackerByAddress(TempTrackerAddress, out tracker, useLastIndex);
        }

        /// <summary>
        /// Tries to find a tracker with the given target reference address
        /// </summary>
        /// <param name="tracker">The tracker of the item if found</param>
        /// <param name="useLastIndex">If a transform was removed, the tracker for the last deleted item is usually used for this purpose</param>
        /// <returns>Whether the tracker was found</returns>
        private bool TryToFindTrackerByAddress(List<string> trackerAddress, out TypeInstanceTracker tracker, bool useLastIndex)
        {
            tracker = null;

            if (trackerAddress == null || trackerAddress.Count == 0)
            {
                return false;
            }

            JsonWindow window = TrackerWindow;

            // If we shouldn't use the last index, we remove the last index from the address
            if (!useLastIndex)
            {
                // The list is copied so that trimming the index never changes the caller's stored
                // address.
                List<string> trackerAddressCopy = new List<string>(trackerAddress);

                // Only a numeric last segment is dropped, so ["A","B","3"] becomes ["A","B"] while
                // ["A","B","C"] stays whole.
                if (int.TryParse(trackerAddressCopy.Last(), out int result))
                {
                    trackerAddressCopy.RemoveAt(trackerAddressCopy.Count - 1);

                    trackerAddress = trackerAddressCopy;
                }
            }

            // TrackerWindow must be set before any lookup; a failed lookup logs the joined address
            // and returns false with a null tracker.
            if (!window.ActiveFrame.TryGetTrackerFromAddress(trackerAddress, out tracker, out float x, false, false, false))
            {
                Debug.LogError("TryToFindTracker: Could not find tracker with address '" + string.Join('.', trackerAddress) + "' in window '" + window.name + "'");
                return false;
            }

            return true;
        }
    }
}
