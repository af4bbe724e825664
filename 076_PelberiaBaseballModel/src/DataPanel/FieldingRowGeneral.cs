/*
 * Gathers the enums that name fielding report rows and ball-in-play quality, the resource-backed
 * labels for those rows, and the sort keys that put fielding results in display order. A
 * FieldingReportResult carries one FieldingRow, at most one subrow value and a BIPQuality.
 * GetTypeSortIndex turns the row and subrow into a position and GetBipQualitySortOrder ranks the
 * quality, so callers can order rows without relying on raw enum numbers.
 */
namespace Pelberia.Baseball.Model.DataPanel;

public class FieldingRowGeneral
{
    public enum FieldingRow
    {
        /// <summary>
        /// None (-1) marks a result without a major row; GetTypeSortIndex returns it unchanged
        /// through its default branch.
        /// </summary>
        None = -1,
        OVERALL = 0,
        FIELDINGTYPE = 1,
        FIELDINGDIRECTION = 6,
        FIELDINGEXTRAEFFORT = 17
    }

    public enum FieldingTypeRow
    {
        None = -1,
        UnknownFieldingType = 0,
        Clean = 1,
        Deflected = 3,
        KnockedDown = 4,
        NotFieldedCleanly = 7
    }

    public enum FieldingDirection
    {
        Unknown = 0,
        ComingIn = 1,
        GoingBack = 2,
        GoingLeft = 3,
        GoingRight = 4,
        AtDefenderCombacker = 5
    }

    /// <summary>
    /// Shares the numbers 0–5 with FieldingDirection and adds None plus four combined directions
    /// numbered 6–9.
    /// </summary>
    public enum FieldingDirectionRow
    {
        None = -1,
        UnknownDirection = 0,
        MovingIn = 1,
        MovingBack = 2,
        MovingLeft = 3,
        MovingRight = 4,
        AtDefenderComebacker = 5,
        MovingInAndLeft = 6,
        MovingInAndRight = 7,
        MovingBackAndLeft = 8,
        MovingBackAndRight = 9
    }

    public enum FieldingExtraEffort
    {
        Diving = 0,
        Sliding = 1,
        Jumping = 2,
        Barehanded = 3,
        Lunging = 4
    }

    /// <summary>
    /// Has the same names and numbers as FieldingExtraEffort, with None (-1) added for results that
    /// have no extra-effort subrow.
    /// </summary>
    public enum FieldingExtraEffortRow
    {
        None = -1,
        Diving = 0,
        Sliding = 1,
        Jumping = 2,
        Barehanded = 3,
        Lunging = 4
    }

    public enum BIPQuality
    {
        /// <summary>
        /// Empty means no quality was given. None (0) is a separate value, which
        /// GetBipQualitySortOrder ranks after the named qualities.
        /// </summary>
        Empty = -1,
        None = 0,
        Hard = 1,
        Soft = 2,
        VeryHard = 3,
        Medium = 4,
        VerySoft = 5,

        // Named by the baseball app's converters (087).
        All_balls_Fly,
        MadeContact,
    }

    // Named by the baseball app's converters (087): the labels of the fielding and hitting rows.
    public static string HardHit => global::Pelberia.Baseball.Resources.Core.DataPanel.HardHit;
    public static string AllBallFly => global::Pelberia.Baseball.Resources.Core.DataPanel.AllBallFly;
    public static string Bunt_AllBallFly => global::Pelberia.Baseball.Resources.Core.DataPanel.Bunt_AllBallFly;
    public static string Bal => global::Pelberia.Baseball.Resources.Core.DataPanel.Bal;
    public static string StrikesText => global::Pelberia.Baseball.Resources.Core.DataPanel.StrikesText;
    public static string Pitches => global::Pelberia.Baseball.Resources.Core.DataPanel.Pitches;
    public static string InPlay => global::Pelberia.Baseball.Resources.Core.DataPanel.InPlay;
}

public static class FieldingRowExtensions
{
    /// <summary>
    /// Within each major group, the bare group row (subrow None) takes the group's small index of
    /// 1, 2 or 3. Subrows take fixed positions: fielding types 2–6, directions 7–16 and extra
    /// efforts 7–11. For example, FIELDINGTYPE with KnockedDown returns 3, ahead of Deflected at 4.
    /// The same number can appear in different groups, such as 7 for both AtDefenderComebacker and
    /// Diving.
    /// </summary>
    public static int GetTypeSortIndex(this FieldingReportResult model)
    {
        switch (model.FieldingRow)
        {
            case FieldingRowGeneral.FieldingRow.OVERALL:
                return 0;
            case FieldingRowGeneral.FieldingRow.FIELDINGTYPE:
                switch (model.FieldingTypeRow)
                {
                    case FieldingRowGeneral.FieldingTypeRow.UnknownFieldingType:
                        return 6;
                    case FieldingRowGeneral.FieldingTypeRow.Clean:
                        return 2;
                    case FieldingRowGeneral.FieldingTypeRow.Deflected:
                        return 4;
                    case FieldingRowGeneral.FieldingTypeRow.KnockedDown:
                        return 3;
                    case FieldingRowGeneral.FieldingTypeRow.NotFieldedCleanly:
                        return 5;
                    default:
                        // Reached for FieldingTypeRow.None, which is the group's own row, and for
                        // any value not listed.
                        return 1;
                }
            case FieldingRowGeneral.FieldingRow.FIELDINGDIRECTION:
                switch (model.FieldingDirectionRow)
                {
                    case FieldingRowGeneral.FieldingDirectionRow.AtDefenderComebacker:
                        return 7;
                    case FieldingRowGeneral.FieldingDirectionRow.MovingIn:
                        return 8;
                    case FieldingRowGeneral.FieldingDirectionRow.MovingInAndLeft:
                        return 9;
                    case FieldingRowGeneral.FieldingDirectionRow.MovingInAndRight:
                        return 10;
                    case FieldingRowGeneral.FieldingDirectionRow.MovingBack:
                        return 11;
                    case FieldingRowGeneral.FieldingDirectionRow.MovingBackAndLeft:
                        return 12;
                    case FieldingRowGeneral.FieldingDirectionRow.MovingBackAndRight:
                        return 13;
                    case FieldingRowGeneral.FieldingDirectionRow.MovingLeft:
                        return 14;
                    case FieldingRowGeneral.FieldingDirectionRow.MovingRight:
                        return 15;
                    case FieldingRowGeneral.FieldingDirectionRow.UnknownDirection:
                        return 16;
                    default:
                        return 2;
                }
            case FieldingRowGeneral.FieldingRow.FIELDINGEXTRAEFFORT:
                switch (model.FieldingExtraEffortRow)
                {
                    case FieldingRowGeneral.FieldingExtraEffortRow.Diving:
                        return 7;
                    case FieldingRowGeneral.FieldingExtraEffortRow.Sliding:
                        return 8;
                    case FieldingRowGeneral.FieldingExtraEffortRow.Jumping:
                        return 9;
                    case FieldingRowGeneral.FieldingExtraEffortRow.Barehanded:
                        return 10;
                    case FieldingRowGeneral.FieldingExtraEffortRow.Lunging:
                        return 11;
                    default:
                        return 3;
                }
            default:
                // Covers FieldingRow.None and any major row not listed by returning its raw
                // number, so None sorts at -1.
                return (int)model.FieldingRow;
        }
    }    
   
    /// <summary>
    /// Ranks Hard, Medium, Soft and VerySoft as 1–4 and None as 5. Every other value maps to its
    /// number plus 7, so Empty (-1) becomes 6, VeryHard (3) becomes 10, All_balls_Fly (6) becomes
    /// 13 and MadeContact (7) becomes 14.
    /// </summary>
    public static int GetBipQualitySortOrder(FieldingRowGeneral.BIPQuality bipQuality)
    {
        switch (bipQuality)
        {
            case FieldingRowGeneral.BIPQuality.None:
                return 5;
            case FieldingRowGeneral.BIPQuality.Hard:
                return 1;
            case FieldingRowGeneral.BIPQuality.Medium:
                return 2;
            case FieldingRowGeneral.BIPQuality.Soft:
                return 3;
            case FieldingRowGeneral.BIPQuality.VerySoft:
                return 4;
            default:
                return (int)bipQuality + 7;
        }
    }
}
