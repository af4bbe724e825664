/*
 * Maps the four timeline-step action keys to their direction, amount and unit, and builds the
 * user-facing label for a step. Lookups search a fixed static list, and the label text is built
 * from the operation's fields.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.Model.Configuration
{
    public class BackForwardOperationMappings
    {
        /// <summary>
        /// One entry per step action: back 5 seconds, back 1 frame, ahead 1 frame, ahead 5 seconds.
        /// The boolean argument is the forward flag.
        /// </summary>
        private static readonly List<BackForwardOperation> BackForwardSecondsOperations = new List<BackForwardOperation> {
            new BackForwardOperation(ActionKeys.AdvanceTimelineBackFiveSec, false, 5, BackForwardUnit.Seconds),
            new BackForwardOperation(ActionKeys.AdvanceTimelineBackOneFrame, false, 1, BackForwardUnit.Frames),
            new BackForwardOperation(ActionKeys.AdvanceTimelineAheadOneFrame, true, 1, BackForwardUnit.Frames),
            new BackForwardOperation(ActionKeys.AdvanceTimelineAheadFiveSec, true, 5, BackForwardUnit.Seconds) };

        public static BackForwardOperation GetBackForwardSecondsOperation(ActionKeys actionKey)
        {
            // Returns the first entry whose ActionKey matches, or the type's default value when
            // the key is not among the four.
            return BackForwardSecondsOperations.FirstOrDefault(x => x.ActionKey == actionKey);
        }

        public static string GetDefaultDescription(ActionKeys actionKey)
        {
            // Composes the lookup with GetDescription, so the label always reflects this static
            // list rather than any user-edited operation.
            return GetDescription(GetBackForwardSecondsOperation(actionKey));
        }
        
        public static string GetDescription(BackForwardOperation backForwardOperation)
        {
            // For example, AdvanceTimelineBackFiveSec yields "Jump back 5 seconds". Any unit other
            // than Frames is labelled seconds, and the unit word is always plural.
            return $"Jump{(backForwardOperation.IsForwardOperation ? " forward " : " back ")}{backForwardOperation.OperationAmount}{(backForwardOperation.Unit == BackForwardUnit.Frames ? " frames" : " seconds")}";
        }
    }
}
