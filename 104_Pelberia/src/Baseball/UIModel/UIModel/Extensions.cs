using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.UIModel.UIModel
{
    /// <summary>
    /// Provides extension methods for the ui model collections
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Gets only pitches from the set of events
        /// </summary>
        /// <param name="events">Set of events</param>
        /// <returns>Pitches from the set of events</returns>
        public static IMultiGameAtBatEvent[] PitchesOnly(this IEnumerable<IMultiGameAtBatEvent> events)
        {
            // The array is a snapshot taken when the call runs, so it does not follow later
            // changes to the source, and repeated enumeration of it costs nothing extra.
            return events.Where(p => p.AtBatEventType == AtBatEventType.Pitch).ToArray();
        }

        /// <summary>
        /// Gets only pitches from the set of events
        /// </summary>
        /// <param name="events">Set of events</param>
        /// <returns>Pitches from the set of events</returns>
        public static IAtBatEventEx[] PitchesOnly(this IEnumerable<IAtBatEventEx> events)
        {
            // This filters on the wrapped AtBatEvent, so a null AtBatEvent on any element throws
            // here rather than being skipped.
            return events.Where(p => p.AtBatEvent.AtBatEventType == AtBatEventType.Pitch).ToArray();
        }

        /// <summary>
        /// Gets an indication if the provided atbat event is pitch type of event
        /// </summary>
        /// <param name="atBatEvent">Atbat event to test</param>
        /// <returns>True if the atbat is pitch event</returns>
        public static bool IsPitchPitch(this IAtBatEventEx atBatEvent)
        {
            // This is the single-event form of the PitchesOnly filter and uses the same pitch
            // test.
            return atBatEvent.AtBatEvent.AtBatEventType == AtBatEventType.Pitch;
        }
    }
}
