/*
 * Maps integer play codes to descriptors, each pairing a play type with an outcome, in one static
 * lookup table. Callers look a code up to learn what kind of play it stands for and how it ended.
 * The class is partial, so other declarations of it may add members, but this table is its only
 * state here.
 */
using System.Collections.Generic;
using TelvaRia.Model.Games;

namespace TelvaRia.Data.DataSources
{
    public partial class PlayDescriptors
    {
        /// <summary>
        /// Keys are sparse, not a contiguous range, so a missing code makes the indexer throw
        /// KeyNotFoundException, while TryGetValue returns false. Distinct codes may share a
        /// meaning: 103 and 67096 both give Foul with Bench, and 104 and 67106 both give Foul with
        /// Flagrant. The field is not readonly, so any code can change the table.
        /// </summary>
        public static Dictionary<int, PlayDescriptor> Dict = new Dictionary<int, PlayDescriptor>()
        {
            {
                1, new PlayDescriptor {Type = PlayType.ThreePointShot, Outcome = PlayOutcome.Made}
            },
            {
                2, new PlayDescriptor {Type = PlayType.TwoPointShot, Outcome = PlayOutcome.Made}
            },
            {
                4, new PlayDescriptor {Type = PlayType.FoulOverride, Outcome = PlayOutcome.Missed}
            },
            {
                8, new PlayDescriptor {Type = PlayType.ThreePointShot, Outcome = PlayOutcome.Missed}
            },
            {
                9, new PlayDescriptor {Type = PlayType.TwoPointShot, Outcome = PlayOutcome.Missed}
            },
            {
                11, new PlayDescriptor {Type = PlayType.Timeout, Outcome = PlayOutcome.Technical}
            },
            {
                12, new PlayDescriptor {Type = PlayType.Timeout, Outcome = PlayOutcome.No30Seconds}
            },
            {
                13, new PlayDescriptor {Type = PlayType.Timeout, Outcome = PlayOutcome.Official}
            },
            {
                15, new PlayDescriptor {Type = PlayType.Timeout, Outcome = PlayOutcome.Placeholder}
            },
            {
                101, new PlayDescriptor {Type = PlayType.Foul, Outcome = PlayOutcome.Regular}
            },
            {
                102, new PlayDescriptor {Type = PlayType.Foul, Outcome = PlayOutcome.Technical}
            },
            {
                103, new PlayDescriptor {Type = PlayType.Foul, Outcome = PlayOutcome.Bench}
            },
            {
                104, new PlayDescriptor {Type = PlayType.Foul, Outcome = PlayOutcome.Flagrant}
            },
            {
                105, new PlayDescriptor {Type = PlayType.Foul, Outcome = PlayOutcome.AttemptedFight}
            },
            {
                67096, new PlayDescriptor {Type = PlayType.Foul, Outcome = PlayOutcome.Bench}
            },
            {
                67106, new PlayDescriptor {Type = PlayType.Foul, Outcome = PlayOutcome.Flagrant}
            }
        };
    }
}
