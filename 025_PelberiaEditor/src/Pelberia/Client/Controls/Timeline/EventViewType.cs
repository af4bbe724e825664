/*
 * Flags enumeration of basketball box-score events, one bit per event, plus named unions that
 * group events into categories such as field-goal attempts, makes, misses and fouls. Categories
 * built from other categories, such as CategoryFieldGoalMade and CategoryScore, expand to the same
 * bits as their members.
 */
using System;

namespace Pelberia.Client.Controls.Timeline;

[Flags]
public enum EventViewType
{
    /// <summary>
    /// Each event occupies one distinct bit from 0 to 21, so events can be combined with OR.
    /// Unknown (bit 20) and BlockedAttempt (bit 21) are listed out of bit order.
    /// </summary>
    TwoPtScore = 0b0000000000000000000001,
    TwoPtScorePlus1 = 0b0000000000000000000010,
    TwoPtScoreAnd1 = 0b0000000000000000000100,
    TwoPtMiss = 0b0000000000000000001000,
    ThreePtScore = 0b0000000000000000010000,
    ThreePtScorePlus1 = 0b0000000000000000100000,
    ThreePtScoreAnd1 = 0b0000000000000001000000,
    ThreePtMiss = 0b0000000000000010000000,
    ChargeTaken = 0b0000000000000100000000,
    FreeThrowScore = 0b0000000000001000000000,
    FreeThrowMiss = 0b0000000000010000000000,
    Assist = 0b0000000000100000000000,
    Turnover = 0b0000000001000000000000,
    OffReb = 0b0000000010000000000000,
    DefReb = 0b0000000100000000000000,
    Steal = 0b0000001000000000000000,
    Block = 0b0000010000000000000000,
    Fouled = 0b0000100000000000000000,
    PersonalFoul = 0b0001000000000000000000,
    TechnicalFoul = 0b0010000000000000000000,
    BlockedAttempt = 0b1000000000000000000000,
    Unknown = 0b0100000000000000000000,

    /// <summary>
    /// Categories are masks: an event belongs to a category when (value &amp; category) != 0, while
    /// HasFlag(category) is true only if all of the category's bits are set. Fouled sits in both
    /// possession categories, and ChargeTaken sits in three categories.
    /// </summary>
    CategoryOffensivePossessions = TwoPtMiss | TwoPtScore | TwoPtScorePlus1 | TwoPtScoreAnd1 | ThreePtMiss | ThreePtScore | ThreePtScorePlus1 | ThreePtScoreAnd1 | FreeThrowScore | FreeThrowMiss | Assist | Turnover | OffReb | Fouled,
    CategoryDefensivePossessions = ChargeTaken | DefReb | Steal | Block | Fouled,
    CategoryThreePtFieldGoalAttempts = ThreePtMiss | ThreePtScore | ThreePtScorePlus1 | ThreePtScoreAnd1,
    CategoryFieldGoalAttempts = CategoryThreePtFieldGoalAttempts | TwoPtMiss | TwoPtScore | TwoPtScorePlus1 | TwoPtScoreAnd1,
    CategoryTwoPtFieldGoalMade = TwoPtScore | TwoPtScorePlus1 | TwoPtScoreAnd1,
    CategoryThreePtFieldGoalMade = ThreePtScore | ThreePtScorePlus1 | ThreePtScoreAnd1,
    CategoryFieldGoalMade = CategoryThreePtFieldGoalMade | CategoryTwoPtFieldGoalMade,
    CategoryScore = FreeThrowScore | CategoryFieldGoalMade,
    CategoryFreeThrowAttempts = FreeThrowScore | FreeThrowMiss,
    CategoryMiss = TwoPtMiss | ThreePtMiss | FreeThrowMiss,
    CategorySwitch = Assist | Turnover | OffReb | DefReb,
    CategoryChange = ChargeTaken | Steal | Block,
    CategoryFoulCommitted = PersonalFoul | ChargeTaken,
}
