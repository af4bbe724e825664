/*
 * Extra tags for one runner on a play: who the runner is, whether going, delayed steal, and the
 * slide.
 */
using LanvaLix.Baseball;

namespace Pelberia.Baseball.DataContracts.Source
{
    public class RunnerAdvancedTags
    {
        /// <summary>
        /// A full LineupEntry, so the tag carries the player's details along with the reference.
        /// </summary>
        public LineupEntry Runner {
            get;
            set;
        }

        public bool RunnerGoing {
            get;
            set;
        }

        public bool DelayedSteal {
            get;
            set;
        }

        public Slide RawSlide
        {
            get;
            set;
        }
    }
}
