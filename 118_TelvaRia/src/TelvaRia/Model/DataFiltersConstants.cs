/*
 * Holds the display labels for filters and filter groups, shown as text to users. Several members
 * share a label: BespokeShotDistancesName and ShotDistancesName are both "Shot Distances",
 * DefenseHalfCourtName matches its placeholder, and PlayTypesName matches
 * PlayTypesPlaceholderName. A label therefore cannot identify a filter on its own, and lookups
 * have to go through the member or the matching ContainerConstants key. These are const values, so
 * callers compiled against them keep the old text until they are rebuilt.
 */
namespace TelvaRia.Model
{
    public class DataFiltersConstants
    {
        /// <summary>
        /// Team and possession labels have no counterpart in ContainerConstants.
        /// </summary>
        public const string TeamName = "Team";
        public const string PossessionName = "Possession filter";
        public const string PlayersName = "Players";
        public const string AssistedByName = "Assisted By";
        public const string OffensiveLineupName = "Offensive Lineup";
        public const string DefensiveLineupName = "Defensive Lineup";
        public const string BallHandlersName = "Ball Handler";

        /// <summary>
        /// The combined play-type and drive-direction label, followed by its parts.
        /// </summary>
        public const string PlayTypesDriveDirectionsName = "Play Type / Drive Direction";
        public const string PlayTypesName = "Play Types";
        public const string DriveDirectionsName = "Drive Directions";
        public const string PostUpsName = "Post Up Drives";

        public const string ShotResultsName = "Possession Results";
        /// <summary>
        /// Shares its text with ShotDistancesName just below.
        /// </summary>
        public const string BespokeShotDistancesName = "Shot Distances";

        public const string ShotDistancesName = "Shot Distances";
        public const string ShotTypesName = "Shot Types";
        public const string GamesName = "Game";
        public const string GamesComparisonName = "Games Comparison";
        public const string OpponentsName = "Opponents";
        public const string PrimaryDefendersName = "Primary Defender";
        public const string DefenseHalfCourtName = "Defense - Half Court";
        /// <summary>
        /// Same text as DefenseHalfCourtName; the placeholder and the real entry differ only by
        /// member.
        /// </summary>
        public const string DefenseHalfCourtPlaceholderName = "Defense - Half Court";
        public const string DefenseName = "Defense";
        public const string DoubleTrapName = "Double / Trap";

        /// <summary>
        /// Same text as PlayTypesName; the per-play-type labels follow.
        /// </summary>
        public const string PlayTypesPlaceholderName = "Play Types";
        public const string PlayTypeCutName = "Cut Overall";
        public const string PlayTypeHalfCourtName = "Half Court Overall";
        public const string PlayTypeHandOffName = "Hand Off Overall";

        public const string PlayTypeIsoName = "Isolation Overall";
        public const string PlayTypeIsoDerivedOffenseName = "ISO Derived Offense";
        public const string PlayTypeIsoSingleCoveredName = "ISO Single Covered";

        public const string PlayTypeMiscellaneousName = "Miscellaneous Overall";
        public const string PlayTypeOffScreenName = "Off Screen Overall";
        public const string PlayTypeOffensiveReboundName = "Offensive Rebound Overall";
        /// <summary>
        /// Labelled as an overall ISO group, unlike the member name.
        /// </summary>
        public const string PlayTypeIsoDefenseCommitsName = "Overall ISO - Defense Commits";

        public const string PlayTypePAndRBallHandlerName = "P&R Ball Handler Overall";
        public const string PlayTypePAndRBallHandlerDerivedOffenseName = "P&R Ball Handler Derived Offense";
        public const string PlayTypePAndRBallHandlerSingleCoveredName = "P&R Ball Handler Single Covered";
        public const string PlayTypePAndRRollManName = "P&R Roll Man Overall";

        public const string PlayTypePostUpName = "Post Up Overall";
        public const string PlayTypePostUpDerivedOffenseName = "Post Up Derived Offense";
        public const string PlayTypePostUpSingleCoveredName = "Post Up Single Covered";

        public const string PlayTypeSpotUpName = "Spot-up Overall";
        public const string PlayTypeTransitionName = "Transition Overall";

        public const string PeriodTimeName = "Period / Time";
        public const string SpreadName = "Spread";
        public const string OutOfBoundsName = "Out Of Bounds";

        /// <summary>
        /// The combined group label; DerivedFrom and AfterPass below name its two parts and have no
        /// Name suffix.
        /// </summary>
        public const string DerivedFromAfterPassName = "Derived From / After Pass Play Types";

        public const string DerivedFrom = "Derived From";
        public const string AfterPass = "After Pass";

        public const string TagAuthorsName = "Tagged By";
    }
}
