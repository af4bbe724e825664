/*
 * Holds one shared instance each of the coach, the machine and three ghost runners for baseball,
 * each created once with its own hard-coded id and a common sport id.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.Practice;

internal static class BaseballPracticeSessionPlayers
{
	/// <summary>
	/// These are properties rather than fields, so they read the readonly fields below only after
	/// those are set. Each read returns a new array, so changing one never affects another.
	/// </summary>
	internal static Player[] Pitchers => new Player[] { PracticeCoach, PracticeMachine };
	internal static Player[] GhostRunners => new Player[] { _GhostRunnerA, _GhostRunnerB, _GhostRunnerC };
	/// <summary>
	/// All five instances pass the same second id, so they all belong to one sport.
	/// </summary>
	internal static readonly PracticeCoach PracticeCoach = new (new ("64e70ef1af491a0b439e00a3"), new ("570aaedc46c5d11de0f8c0bd"));
	internal static readonly PracticeMachine PracticeMachine = new (new ("64e711296c76300b443ae1a1"), new ("570aaedc46c5d11de0f8c0bd"));
	internal static readonly GhostRunnerA _GhostRunnerA = new (new ("64e7124178d0a40e5c5d5f01"), new ("570aaedc46c5d11de0f8c0bd"));
	internal static readonly GhostRunnerB _GhostRunnerB = new (new ("64e7124c78d0a40e5c5d5f03"), new ("570aaedc46c5d11de0f8c0bd"));
	internal static readonly GhostRunnerC _GhostRunnerC = new (new ("64e7125478d0a40e5c5d5f05"), new ("570aaedc46c5d11de0f8c0bd"));
}
