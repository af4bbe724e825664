/*
 * Holds one shared pitching-machine player per sport, a right-handed pitcher named Machine, and
 * resolves it by sport or by player id.
 */
#region Using Directives

using System;

using Pelberia.Baseball.Model.Games;

#endregion

namespace Pelberia.Baseball.Model.Practice;

public static class PracticeMachine
{
    #region Constants

    private static readonly Player Baseball = new PracticeMachinePlayer("64e711296c76300b443ae1a1", "57a58b51415159ec9e420311");
    private static readonly Player Softball = new PracticeMachinePlayer("64e7388a4685390dbd966282", "5ef8bc447efc0e2ce6eb5f99");

    #endregion

    #region Nested Types

    /// <summary>
    /// The nested type is private, so the two static instances are the only machines. ToString
    /// shows the last name.
    /// </summary>
    private sealed class PracticeMachinePlayer(String playerId, String sportId)
        : Player((EntityId)playerId, (EntityId)sportId, firstName: "Machine", lastName: "Machine", leftRight: Hand.Right, throwingHand: Hand.None, new DateTime(), null, null, null, null, null, null, FieldPosition.Pitcher)
    {
        public override String ToString() => LastName;
    }

    #endregion

    #region Static Methods

    public static Player ForSport(Boolean isBaseball) => isBaseball ? Baseball : Softball;

    /// <summary>
    /// Converts the id and checks the baseball machine before the softball one. An id matching
    /// neither returns null.
    /// </summary>
    public static Player? ByPlayerId(String? playerId) => (EntityId)playerId == Baseball.Id ? Baseball : (EntityId)playerId == Softball.Id ? Softball : null;

    /// <summary>
    /// The machine appears only in SimGame and BattingPractice sessions.
    /// </summary>
    public static Boolean IsForPractice(PracticeSessionType practiceType) => practiceType == PracticeSessionType.SimGame || practiceType == PracticeSessionType.BattingPractice;

    #endregion
}
