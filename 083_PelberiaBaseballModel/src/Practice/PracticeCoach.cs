/*
 * Holds one shared coach player per sport, a right-handed pitcher named Coach, and resolves it by
 * sport or by player id.
 */
#region Using Directives

using System;

using Pelberia.Baseball.Model.Games;

#endregion

namespace Pelberia.Baseball.Model.Practice;

public static class PracticeCoach
{
    #region Constants

    private static readonly Player Baseball = new PracticeCoachPlayer("64e70ef1af491a0b439e00a3", "57a58b51415159ec9e420311");
    private static readonly Player Softball = new PracticeCoachPlayer("64e738664685390dbd966280", "5ef8bc447efc0e2ce6eb5f99");

    #endregion

    #region Nested Types

    /// <summary>
    /// The nested type is private, so the two static instances are the only coaches. ToString shows
    /// the last name.
    /// </summary>
    private sealed class PracticeCoachPlayer(String playerId, String sportId)
        : Player((EntityId)playerId, (EntityId)sportId, firstName: "Coach", lastName: "Coach", leftRight: Hand.Right, throwingHand: Hand.None, new DateTime(), null, null, null, null, null, null, FieldPosition.Pitcher)
    {
        public override String ToString() => LastName;
    }

    #endregion

    #region Static Methods

    public static Player ForSport(Boolean isBaseball) => isBaseball ? Baseball : Softball;

    /// <summary>
    /// Converts the id and compares it with the baseball coach first, then the softball coach. Any
    /// other id returns null.
    /// </summary>
    public static Player? ByPlayerId(String? playerId) => (EntityId)playerId == Baseball.Id ? Baseball : (EntityId)playerId == Softball.Id ? Softball : null;

    /// <summary>
    /// The coach takes part only in SimGame and BattingPractice sessions.
    /// </summary>
    public static Boolean IsForPractice(PracticeSessionType practiceType) => practiceType == PracticeSessionType.SimGame || practiceType == PracticeSessionType.BattingPractice;

    #endregion
}
