/*
 * Mirrors the baseball set for softball, with separate player ids and a different common sport id,
 * so both sets can exist side by side.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.Practice;

internal static class SoftballPracticeSessionPlayers
{
	/// <summary>
	/// Like the baseball version, these properties build a new array on every read from the
	/// readonly fields below.
	/// </summary>
	internal static Player[] Pitchers => new Player[] { PracticeCoach, PracticeMachine };
	internal static Player[] GhostRunners => new Player[] { _GhostRunnerA, _GhostRunnerB, _GhostRunnerC };
	/// <summary>
	/// All five instances here share this sport id, which differs from the baseball one.
	/// </summary>
	internal static readonly PracticeCoach PracticeCoach = new (new ("64e738664685390dbd966280"), new ("5e1fac20b57e1521c892accb"));
	internal static readonly PracticeMachine PracticeMachine = new (new ("64e7388a4685390dbd966282"), new ("5e1fac20b57e1521c892accb"));
	internal static readonly GhostRunnerA _GhostRunnerA = new (new ("64e738994685390dbd966284"), new ("5e1fac20b57e1521c892accb"));
	internal static readonly GhostRunnerB _GhostRunnerB = new (new ("64e738a94685390dbd966286"), new ("5e1fac20b57e1521c892accb"));
	internal static readonly GhostRunnerC _GhostRunnerC = new (new ("64e748886107550dcc5c211a"), new ("5e1fac20b57e1521c892accb"));
}
