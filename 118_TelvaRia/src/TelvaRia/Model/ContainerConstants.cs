/*
 * Holds string keys that name filter and report containers, as opposed to the user-facing labels
 * kept in DataFiltersConstants. The keys pair with those labels by member name, but not every
 * member exists in both classes. Filter keys end in "Filter" and report keys end in "Report", with
 * ShotDistancesName as the one filter key without the suffix. Because these are const fields,
 * their values are compiled into the assemblies that use them, so changing one means rebuilding
 * those callers as well. Each key has to stay unique, since two containers with the same key could
 * not be told apart.
 */
namespace TelvaRia.Model
{
    public class ContainerConstants
    {
        /// <summary>
        /// Keys for player, lineup and ball-handler selections.
        /// </summary>
        public const string PlayersName = "PlayersFilter";
        public const string AssistedByName = "AssistedByFilter";
        public const string OffensiveLineupName = "OffensiveLineupFilter";
        public const string DefensiveLineupName = "DefensiveLineupFilter";
        public const string BallHandlersName = "BallHandlersFilter";
        public const string PlayTypesDriveDirectionsName = "PlayTypesDriveDirectionsFilter";
        public const string ShotResultsName = "ShotResultsFilter";
        public const string BespokeShotDistancesName = "BespokeShotDistancesFilter";
        /// <summary>
        /// Its value has no "Filter" suffix and differs from both BespokeShotDistancesName and
        /// RangeShotDistancesName, so these are three separate keys.
        /// </summary>
        public const string ShotDistancesName = "ShotDistances";
        public const string RangeShotDistancesName = "RangeShotDistancesFilter";
        public const string ShotTypesName = "ShotTypesFilter";
        public const string OutOfBoundsName = "OutOfBoundsFilter";
        public const string DerivedFromAfterPassName = "DerivedFromAfterPassFilter";
        public const string GamesName = "GamesFilter";
        public const string OpponentsName = "OpponentsFilter";
        public const string PrimaryDefendersName = "PrimaryDefendersFilter";

        /// <summary>
        /// The half-court defense group key, then its defense and double-trap sub-keys.
        /// </summary>
        public const string DefenseHalfCourtName = "DefenseHalfCourtFilter";
        public const string DefenseHalfCourtDefenseName = "DefenseHalfCourtDefenseFilter";
        public const string DefenseHalfCourtDoubleTrapName = "DefenseHalfCourtDoubleTrapFilter";

        /// <summary>
        /// Play-type keys follow; the ISO, P&amp;R ball handler and post-up families each have a
        /// group key plus derived-offense and single-covered keys.
        /// </summary>
        public const string PlayTypeCutName = "PlayTypeCutFilter";
        public const string PlayTypeHalfCourtName = "PlayTypeHalfCourtFilter";
        public const string PlayTypeHandOffName = "PlayTypeHandOffFilter";

        public const string PlayTypeIsoGroupName = "PlayTypeIsoGroupFilter";
        public const string PlayTypeIsoDerivedOffenseName = "PlayTypeIsoDerivedOffenseFilter";
        public const string PlayTypeIsoSingleCoveredName = "PlayTypeIsoSingleCoveredFilter";

        public const string PlayTypeMiscellaneousName = "PlayTypeMiscellaneousFilter";
        public const string PlayTypeOffScreenName = "PlayTypeOffScreenFilter";
        public const string PlayTypeOffensiveReboundName = "PlayTypeOffensiveReboundFilter";
        public const string PlayTypeIsoDefenseCommitsName = "PlayTypeIsoDefenseCommitsFilter";

        /// <summary>
        /// The roll-man key sits beside the ball-handler family but is not part of its group,
        /// derived or single-covered trio.
        /// </summary>
        public const string PlayTypePAndRBallHandlerGroupName = "PlayTypePAndRBallHandlerGroupFilter";
        public const string PlayTypePAndRBallHandlerDerivedOffenseName = "PlayTypePAndRBallHandlerDerivedOffenseFilter";
        public const string PlayTypePAndRBallHandlerSingleCoveredName = "PlayTypePAndRBallHandlerSingleCoveredFilter";
        public const string PlayTypePAndRRollManName = "PlayTypePAndRRollManFilter";

        public const string PlayTypePostUpGroupName = "PlayTypePostUpGroupFilter";
        public const string PlayTypePostUpDerivedOffenseName = "PlayTypePostUpDerivedOffenseFilter";
        public const string PlayTypePostUpSingleCoveredName = "PlayTypePostUpSingleCoveredFilter";

        public const string PlayTypeSpotUpName = "PlayTypeSpotUpFilter";
        public const string PlayTypeTransitionName = "PlayTypeTransitionFilter";

        /// <summary>
        /// Keys for period and time, spread, and tag-author filters.
        /// </summary>
        public const string PeriodTimeName = "PeriodTimeFilter";
        public const string SpreadName = "SpreadFilter";
        public const string TagAuthorsName = "TagAuthorsFilter";

        /// <summary>
        /// Generic key, listed apart from the named filters.
        /// </summary>
        public const string GenericName = "GenericFilter";

        /// <summary>
        /// Overall Report Summary
        /// </summary>
        public const string OverallReportName = "OverallReport";

        /// <summary>
        /// Overall Report Play Types Summary
        /// </summary>
        public const string PlayTypesSummaryReportName = "PlayTypesSummaryReport";


        /// <summary>
        /// Overall Report Bespoke Summary
        /// </summary>
        public const string HalfCourtSmmaryReportName = "HalfCourtSummaryReport";
        
        /// <summary>
        /// Play Types Extended Report
        /// </summary>
        public const string PlayTypesExtendedName = "PlayTypesExtendedReport";
    }
}
