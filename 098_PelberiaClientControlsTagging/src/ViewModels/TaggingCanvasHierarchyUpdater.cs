/*
 * Holds fixed string labels for hierarchy filters and for the offense and defense tag definitions,
 * all as static read-only values.
 */
namespace Pelberia.Client.Controls.Tagging.ViewModels
{
    /// <summary>
    /// TeamKey and TeamsSelectionGroup share the value "Team", as PlayTypesKey and PlayTypeKey
    /// share "Play Type", so string comparisons cannot tell either pair apart.
    /// </summary>
    public class TaggingCanvasHierarchyUpdater
    {
        /// <summary>
        /// Sets nothing; the labels are static and need no instance.
        /// </summary>
        public TaggingCanvasHierarchyUpdater()
        {

        }

        /// <summary>
        /// A label used for filtering in the hierarchy
        /// </summary>
        public static readonly string PlayerKey = "Player",
            TeamKey = "Team",
            TeamsSelectionGroup = "Team",
            PracticeTeamsKey = "Practice Teams",
            PlayTypesKey = "Play Type",
            BoxScorePerspectiveKey = "Box Score",
            PlayCallKey = "Play Call",
            TeamAKey = "Team A",
            TeamBKey = "Team B",
            TeamCKey = "Team C",
            TeamDKey = "Team D",
            OtherKey = "User Tags",
            OutcomeKey = "Outcome",
            StatsKey = "Stats",
            PlayTypeKey = "Play Type",
            OffenseCategoryKey = "Offense Category",
            PossessionKey = "Possession";

        /// <summary>
        /// The key for a defensive category
        /// </summary>
        public static readonly string DefenseHierarchyName = "Defense Category";

        /// <summary>
        /// Tag definition names, kept apart from the filter labels above.
        /// </summary>
        public static readonly string OffenseTagDefinitionKey = "Offense",
            DefenseTagDefinitionKey = "Defense";
    }
}
