/*
 * Defensive alignment with one LineupEntry for each of the nine fielding positions.
 */
namespace Pelberia.Baseball.DataContracts.Source
{
    public class DefensiveLineup
    {
        /// <summary>
        /// Each slot is a reference, so an unfilled position is null, and readers should check for
        /// that.
        /// </summary>
        public LineupEntry Pitcher {
            get;
            set;
        }
        public LineupEntry Catcher {
            get;
            set;
        }

        /// <summary>
        /// The slot sets the position; the entry's own Position field is not checked against the
        /// slot here.
        /// </summary>
        public LineupEntry FirstBase {
            get;
            set;
        }

        public LineupEntry SecondBase {
            get;
            set;
        }

        public LineupEntry ThirdBase {
            get;
            set;
        }

        public LineupEntry ShortStop {
            get;
            set;
        }

        public LineupEntry LeftField {
            get;
            set;
        }
        public LineupEntry CenterField {
            get;
            set;
        }

        public LineupEntry RightField {
            get;
            set;
        }
    }
}
