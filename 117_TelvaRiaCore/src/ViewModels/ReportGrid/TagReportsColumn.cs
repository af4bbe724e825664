/*
 * Names the statistic columns of a tag report, each with its short header text. The Display
 * attribute here comes from the model's utilities and takes the header as a positional string, not
 * the DataAnnotations form with Name. The columns cover possessions, scoring, shooting by kind,
 * free throws, assists, steals, blocks, rebounds and fouls, then who a row is about.
 */
using TelvaRia.Model.Utils;

namespace TelvaRia.Core.ViewModels.ReportGrid
{
    /// <summary>
    /// No member has an explicit value, so each takes its position from zero: Possessions is 0 and
    /// FGMA, the last, is 41. Inserting a member shifts the value of every member after it.
    /// </summary>
    public enum TagReportsColumn
    {
        [Display("Poss")]
        Possessions,

        [Display("Points")]
        PointsMade,

        [Display("PPP")]
        Ppp,

        [Display("TO")]
        Turnover,

        [Display("%TO")]
        TurnoverPercentage,

        [Display("FGA")]
        ShotAttempt,

        [Display("FGM")]
        ShotMade,

        /// <summary>
        /// The miss headers differ from the made ones only by a lowercase m, as FGm against FGM, so
        /// any lookup of a column by its header text has to be case-sensitive.
        /// </summary>
        [Display("FGm")]
        ShotMiss,

        [Display("FG%")]
        FieldGoalPercentage,

        [Display("eFG%")]
        AdjustedFieldGoalPercentage,

        [Display("2FGA")]
        Shot2Attempt,

        [Display("2FGM")]
        Shot2Made,

        [Display("2FGm")]
        Shot2Miss,

        [Display("2FG%")]
        Shot2Percentage,

        [Display("3FGA")]
        Shot3Attempt,

        [Display("3FGM")]
        Shot3Made,

        [Display("3FGm")]
        Shot3Miss,

        [Display("3FG%")]
        Shot3Percentage,

        [Display("FTA")]
        FtAttempt,

        [Display("FTM")]
        FtMade,

        [Display("FTm")]
        FtMiss,

        [Display("FT%")]
        FtPercentage,

        [Display("Ast")]
        Assist,

        [Display("Ast/TO")]
        AssistToTurnovers,

        [Display("Stl")]
        Steal,

        [Display("Stl Pos")]
        Stolen,

        [Display("Stl%")]
        StealPercentage,

        [Display("Blk")]
        Block,

        [Display("Blk Pos")]
        Blocked,

        [Display("Blk%")]
        BlockPercentage,

        [Display("Def Reb")]
        DefensiveRebound,

        [Display("Off Reb")]
        OffensiveRebound,

        [Display("Ttl Reb")]
        TotalRebound,

        [Display("PF")]
        Foul,

        [Display("%SF")]
        ShootingFoulPercentage,

        [Display("%Score")]
        ScorePercentage,

        [Display("+1")]
        PlusOne,

        [Display("%+1")]
        PlusOnePercentage,

        /// <summary>
        /// Team and Player name who a row is about rather than a statistic, and come after all the
        /// statistics in the order.
        /// </summary>
        [Display("Team")]
        Team,

        [Display("Player")]
        Player,

        [Display("GP")]
        GamesPlayed,

        // Made and attempted field goals in one column, as the game link columns show them.
        [Display("FGM-A")]
        FGMA
    }
}
