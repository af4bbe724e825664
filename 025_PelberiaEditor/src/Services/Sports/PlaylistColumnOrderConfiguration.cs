/*
 * Maps a sport name and an edit type to a fixed ordered list of playlist column header ids. Each
 * sport has two arrays: one for ordinary edits and one for team source edits. The team-source
 * variant inserts a "Segment" column and moves the team or player identity columns up front, right
 * after "Order". The single public method picks one of these static arrays with a switch
 * expression, and any unrecognised sport falls back to the default pair.
 */
using LanvaLix.Editor;

namespace Pelberia.Editor.Services.Sports
{
    internal static class PlaylistColumnOrderConfiguration
    {
        /// <summary>
        /// Baseball and softball share this list. It has no InPoint/OutPoint or media point
        /// columns; the pitch and at-bat fields take their place.
        /// </summary>
        private static readonly string[] BaseballAndSoftballColumnOrder = new[]
        {
            "Order",
            "Title",
            "Notes",
            "Chat",
            "Tags",
            "TextOverlay",
            "Duration",
            "Date",
            "Pitcher",
            "Hitter",
            "Inning",
            "Score",
            "RunnersOnBase",
            "Outs",
            "Count",
            "PitchResult",
            "PitchType",
            "Velocity",
            "BIPType",
            "BIPResult",
            "NonBIPResult",
            "Group"
        };

        /// <summary>
        /// Pitcher and Hitter move up next to Order, Segment is added, and Title and Tags move down
        /// after Duration.
        /// </summary>
        private static readonly string[] BaseballAndSoftballTeamSourceEditColumnOrder = new[]
        {
            "Order",
            "Pitcher",
            "Hitter",
            "Notes",
            "Chat",
            "TextOverlay",
            "Segment",
            "Duration",
            "Title",
            "Tags",
            "Date",
            "Inning",
            "Score",
            "RunnersOnBase",
            "Outs",
            "Count",
            "PitchResult",
            "PitchType",
            "Velocity",
            "BIPType",
            "BIPResult",
            "NonBIPResult",
            "Group"
        };

        /// <summary>
        /// Basketball replaces the single "Tags" column with "UserTags" and "SynergyTags". It is
        /// the only sport whose list ends with a column after "Group" ("SynergyString").
        /// </summary>
        private static readonly string[] BasketballColumnOrder = new[]
        {
            "Order",
            "Title",
            "Notes",
            "Chat",
            "TextOverlay",
            "UserTags",
            "SynergyTags",
            "Result",
            "Duration",
            "InPoint",
            "OutPoint",
            "MediaInPoint",
            "MediaOutPoint",
            "Team",
            "Game",
            "Date",
            "Period",
            "Clock",
            "Player",
            "PlayType",
            "PlayCall",
            "Group",
            "SynergyString"
        };

        /// <summary>
        /// Team, Player and PlayType lead after Order. UserTags moves ahead of Notes, while
        /// SynergyTags stays after Title.
        /// </summary>
        private static readonly string[] BasketballTeamSourceEditColumnOrder = new[]
        {
            "Order",
            "Team",
            "Player",
            "PlayType",
            "UserTags",
            "Notes",
            "Chat",
            "TextOverlay",
            "Segment",
            "Duration",
            "Title",
            "SynergyTags",
            "Result",
            "InPoint",
            "OutPoint",
            "MediaInPoint",
            "MediaOutPoint",
            "Game",
            "Date",
            "Period",
            "Clock",
            "PlayCall",
            "Group",
            "SynergyString",
        };

        private static readonly string[] HockeyColumnOrder = new[]
        {
            "Order",
            "Title",
            "Notes",
            "Chat",
            "Tags",
            "TextOverlay",
            "Result",
            "Duration",
            "InPoint",
            "OutPoint",
            "MediaInPoint",
            "MediaOutPoint",
            "Team",
            "Game",
            "Date",
            "Period",
            "Clock",
            "Player",
            "Group"
        };

        /// <summary>
        /// Team and Player lead after Order. Title, Tags and Result follow the media point columns
        /// instead of preceding them.
        /// </summary>
        private static readonly string[] HockeyTeamSourceEditColumnOrder = new[]
        {
            "Order",
            "Team",
            "Player",
            "Notes",
            "Chat",
            "TextOverlay",
            "Segment",
            "Duration",
            "InPoint",
            "OutPoint",
            "MediaInPoint",
            "MediaOutPoint",
            "Title",
            "Tags",
            "Result",
            "Game",
            "Date",
            "Period",
            "Clock",
            "Group"
        };

        private static readonly string[] FootballColumnOrder = new[]
        {
            "Order",
            "Title",
            "Notes",
            "Chat",
            "Tags",
            "TextOverlay",
            "Duration",
            "InPoint",
            "OutPoint",
            "MediaInPoint",
            "MediaOutPoint",
            "Date",
            "Season",
            "Score",
            "ScoreDifferential",
            "OffTeam",
            "OffScore",
            "DefTeam",
            "DefScore",
            "Quarter",
            "Clock",
            "DriveStartEvent",
            "DriveEndEvent",
            "DriveEndPlayNumber",
            "Down",
            "Distance",
            "FieldPosition",
            "GainLoss",
            "GainLossNet",
            "PlayEndFieldPosition",
            "RunPass",
            "PassResult",
            "Penalty",
            "PenaltyYards",
            "BallCarrier",
            "Tackle",
            "TackleAssist",
            "Kicker",
            "KickYards",
            "Returner",
            "ReturnYards",
            "OperationTime",
            "HangTime",
            "Group"
        };

        /// <summary>
        /// OffTeam and DefTeam move up beside Order. The remaining football columns keep their
        /// ordinary relative order after Title and Tags.
        /// </summary>
        private static readonly string[] FootballTeamSourceEditColumnOrder = new[]
        {
            "Order",
            "OffTeam",
            "DefTeam",
            "Notes",
            "Chat",
            "TextOverlay",
            "Segment",
            "Duration",
            "InPoint",
            "OutPoint",
            "MediaInPoint",
            "MediaOutPoint",
            "Title",
            "Tags",
            "Date",
            "Season",
            "Score",
            "ScoreDifferential",
            "OffScore",
            "DefScore",
            "Quarter",
            "Clock",
            "DriveStartEvent",
            "DriveEndEvent",
            "DriveEndPlayNumber",
            "Down",
            "Distance",
            "FieldPosition",
            "GainLoss",
            "GainLossNet",
            "PlayEndFieldPosition",
            "RunPass",
            "PassResult",
            "Penalty",
            "PenaltyYards",
            "BallCarrier",
            "Tackle",
            "TackleAssist",
            "Kicker",
            "KickYards",
            "Returner",
            "ReturnYards",
            "OperationTime",
            "HangTime",
            "Group"
        };

        /// <summary>
        /// Used for any sport name not matched in the switch, including null. It holds only the
        /// generic clip columns, 12 in all.
        /// </summary>
        private static readonly string[] DefaultColumnOrder = new[]
        {
            "Order",
            "Title",
            "Notes",
            "Chat",
            "Tags",
            "TextOverlay",
            "Duration",
            "InPoint",
            "OutPoint",
            "MediaInPoint",
            "MediaOutPoint",
            "Group"
        };

        /// <summary>
        /// Same columns as the default list plus "Segment", with Title and Tags moved after
        /// Duration, 13 in all.
        /// </summary>
        private static readonly string[] DefaultTeamSourceEditColumnOrder = new[]
        {
            "Order",
            "Notes",
            "Chat",
            "TextOverlay",
            "Segment",
            "Duration",
            "Title",
            "Tags",
            "InPoint",
            "OutPoint",
            "MediaInPoint",
            "MediaOutPoint",
            "Group"
        };

        /// <summary>
        /// Returns the shared static array itself, not a copy, so a caller that writes into it
        /// changes the order every later call returns.
        /// </summary>
        public static string[] GetOrderedHeaderIdsFor(string defaultSportName, EditType? editType)
        {
            // A null editType compares unequal to TeamSourceEdit, so a missing edit type gets the
            // ordinary column order.
            var isTeamSourceEdit = editType == EditType.TeamSourceEdit;

            // Arms are tried top to bottom and the first match wins, so each guarded arm must sit
            // above the unguarded arm for the same name. Matching is exact and case-sensitive. For
            // example, "Softball" with TeamSourceEdit hits the third arm and returns the
            // baseball/softball team-source list, "Hockey" with null gets HockeyColumnOrder, and
            // "hockey" or null falls through to a default list.
            return defaultSportName switch
            {
                "Baseball" when !isTeamSourceEdit => BaseballAndSoftballColumnOrder,
                "Baseball" => BaseballAndSoftballTeamSourceEditColumnOrder,
                "Softball" when isTeamSourceEdit => BaseballAndSoftballTeamSourceEditColumnOrder,
                "Softball" => BaseballAndSoftballColumnOrder,
                "Basketball" when isTeamSourceEdit => BasketballTeamSourceEditColumnOrder,
                "Basketball" => BasketballColumnOrder,
                "Hockey" when isTeamSourceEdit => HockeyTeamSourceEditColumnOrder,
                "Hockey" => HockeyColumnOrder,
                "Football" when isTeamSourceEdit => FootballTeamSourceEditColumnOrder,
                "Football" => FootballColumnOrder,
                _ when isTeamSourceEdit => DefaultTeamSourceEditColumnOrder,
                _ => DefaultColumnOrder
            };
        }
    }
}
