#region Using Directives

using System;

using Pelberia.Baseball.Model.Games;

#endregion

namespace Pelberia.Baseball.Model.Practice;

public static class Extensions
{
    #region Static Methods

    /// <summary>
    /// With no playerType, a ghost of either sport counts. With a type given, the ghost's own type
    /// must match, so Ghost B checked against GhostRunnerA gives false. A null player or an unknown
    /// id gives false.
    /// </summary>
    public static Boolean IsGhostRunner(this Player? player, PracticeSessionPlayerType? playerType = null)
    {
        if (player != null)
        {
            var ghost = GhostRunner.ByPlayerId((String)player.Id);
            if (ghost != null)
            {
                return playerType != null ? playerType == ghost.PracticePlayerType : true;
            }
        }
        return false;
    }

    /// <summary>
    /// A null ghost gives null. Otherwise the runner bats at its default order (31–33), with no
    /// field or roster position and no number.
    /// </summary>
    public static IGamePlayerShiftInfo? ToGamePlayerShiftInfo(this GhostRunner? ghost, GameTeamType teamType) => ghost != null
            ? new GamePlayerShiftInfo(teamType: teamType, batOrder: ghost.DefaultBatOrder,
                player: ghost, position: Games.FieldPosition.None,
                rosterPosition: Games.FieldPosition.None, number: null)
            : null;

    public static Boolean IsPracticeCoach(this Player? player) => player != null && PracticeCoach.ByPlayerId((String)player.Id) != null;

    public static Boolean IsPracticeMachine(this Player? player) => player != null && PracticeMachine.ByPlayerId((String)player.Id) != null;

    #endregion
}
