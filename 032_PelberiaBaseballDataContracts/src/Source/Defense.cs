using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Baseball.DataContracts.Source
{
    /// <summary>
    /// Fielders on a play, with the infield alignment kept apart from each player's position.
    /// </summary>
    public class Defense
    {
        public DefensiveAlignmentInfield AlignmentInfield
        {
            get;
            set;
        }

        //Many instances of this tag will be embedded in order
        //to communicate ALL defensive players and their positions
        //no matter how the play ends. Ex: A shifted 3B still gets recorded as 3B, not SS or 2B.
        public DefensiveLineup Lineup
        {
            get;
            set;
        }
    }
}
