using LanvaLix.Baseball;

namespace Pelberia.Baseball.DataContracts.Source
{
    //This element is distinguished as the action of fielding a batted ball,
    //which had to move in order to be fielded (in other words, not missed or washed out or whatever).
    public class Fielded
    {
        /// <summary>
        /// The properties can be set independently; nothing here requires any of them to be set.
        /// </summary>
        public FieldedMovement Movement {
            get;
            set;
        }

        public FieldedExtraEffort ExtraEffort {
            get;
            set;
        }

        public FieldingType Type {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so "not recorded" is distinct from false.
        /// </summary>
        public bool? Cutoff {
            get;
            set;
        }
    }
}
