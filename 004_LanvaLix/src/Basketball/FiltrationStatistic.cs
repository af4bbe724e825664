/*
 * Lists the statistics a filtered result can be counted by. Each value carries an explicit number
 * from 0 to 40 and a Display name that supplies the readable label, so the member spelling, such
 * as Fgattempt, never needs to be shown.
 */
using System.ComponentModel.DataAnnotations;

namespace LanvaLix.Basketball
{
    /// <summary>
    /// Statistic that can be filtered by FiltrationResult.
    /// </summary>
    public enum FiltrationStatistic
    {
        [Display(Name = "None")]
        None = 0,

        [Display(Name = "Possessions")]
        Possessions = 1,

        [Display(Name = "Points Made")]
        PointMade = 2,

        [Display(Name = "Shot Made")]
        ShotMade = 3,

        [Display(Name = "Shot Attempt")]
        ShotAttempt = 4,

        [Display(Name = "Shot 2 Made")]
        Shot2Made = 5,

        [Display(Name = "Shot 2 Attempt")]
        Shot2Attempt = 6,

        [Display(Name = "Shot 3 Made")]
        Shot3Made = 7,

        [Display(Name = "Shot 3 Attempt")]
        Shot3Attempt = 8,

        /// <summary>
        /// Member names here use lower-case letters after the first, as in Fgattempt, but the
        /// Display names read "FG Attempt" and "FG Made".
        /// </summary>
        [Display(Name = "FG Attempt")]
        Fgattempt = 9,

        [Display(Name = "FG Made")]
        Fgmade = 10,

        /// <summary>
        /// Fttimes is a value of its own, distinct from Ftattempt at 12.
        /// </summary>
        [Display(Name = "FT Times")]
        Fttimes = 11,

        [Display(Name = "FT Attempt")]
        Ftattempt = 12,

        [Display(Name = "FT Made")]
        Ftmade = 13,

        [Display(Name = "FT Miss")]
        Ftmiss = 14,

        [Display(Name = "Turnover")]
        Turnover = 15,

        [Display(Name = "Shot Foul")]
        ShotFoul = 16,

        [Display(Name = "Plus One")]
        PlusOne = 17,

        [Display(Name = "Score")]
        Score = 18,

        [Display(Name = "Shot Miss")]
        ShotMiss = 19,

        [Display(Name = "Shot 2 Miss")]
        Shot2Miss = 20,

        [Display(Name = "Shot 3 Miss")]
        Shot3Miss = 21,

        [Display(Name = "Assist")]
        Assist = 22,

        [Display(Name = "Steal")]
        Steal = 23,

        [Display(Name = "Block")]
        Block = 24,

        [Display(Name = "Rebound")]
        Rebound = 25,

        [Display(Name = "Offensive Rebound")]
        OffensiveRebound = 26,

        [Display(Name = "Defensive Rebound")]
        DefensiveRebound = 27,

        [Display(Name = "Foul")]
        Foul = 28,

        /// <summary>
        /// A single value that covers either event, shown as "Assist or Turnover".
        /// </summary>
        [Display(Name = "Assist or Turnover")]
        AssistTurnover = 29,

        [Display(Name = "Charge")]
        Charge = 30,

        [Display(Name = "Blocked FG Attempt")]
        BlockedFGAttempt = 31,

        /// <summary>
        /// Stolen and Charged are separate from Steal (23) and Charge (30), so each pair gives two
        /// distinct filter choices.
        /// </summary>
        [Display(Name = "Stolen")]
        Stolen = 32,

        [Display(Name = "Charged")]
        Charged = 33,

        /// <summary>
        /// The Actual FT values 34 to 36 are distinct from Ftattempt, Ftmade and Ftmiss at 12 to
        /// 14.
        /// </summary>
        [Display(Name = "Actual FT Attempt")]
        ActualFtAttempt = 34,

        [Display(Name = "Actual FT Made")]
        ActualFtMade = 35,

        [Display(Name = "Actual FT Miss")]
        ActualFtMiss = 36,

        [Display(Name = "Events")]
        Events = 37,

        [Display(Name = "Fouled")]
        Fouled = 38,

        [Display(Name = "Points Created")]
        PointsCreated = 39,

        /// <summary>
        /// Numbers run from 0 to 40 without gaps. A new member needs the next unused number,
        /// because reusing one would give two names the same value.
        /// </summary>
        [Display(Name = "Stock")]
        Stock = 40
    }
}
