using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.Practice;

public static class PracticeSessionPlayers
{
	/// <summary>
	/// Because one shared instance comes back on every call, callers can compare the result by
	/// reference to tell this player apart from real ones.
	/// </summary>
	public static PracticeCoach PracticeCoach(bool isBaseball) =>
		isBaseball
			? BaseballPracticeSessionPlayers.PracticeCoach
			: SoftballPracticeSessionPlayers.PracticeCoach;

	public static PracticeMachine PracticeMachine(bool isBaseball) =>
		isBaseball
			? BaseballPracticeSessionPlayers.PracticeMachine
			: SoftballPracticeSessionPlayers.PracticeMachine;

	public static GhostRunnerA GhostRunnerA(bool isBaseball) =>
		isBaseball
			? BaseballPracticeSessionPlayers._GhostRunnerA
			: SoftballPracticeSessionPlayers._GhostRunnerA;

	public static GhostRunnerB GhostRunnerB(bool isBaseball) =>
		isBaseball
			? BaseballPracticeSessionPlayers._GhostRunnerB
			: SoftballPracticeSessionPlayers._GhostRunnerB;

	public static GhostRunnerC GhostRunnerC(bool isBaseball) =>
		isBaseball
			? BaseballPracticeSessionPlayers._GhostRunnerC
			: SoftballPracticeSessionPlayers._GhostRunnerC;

	/// <summary>
	/// Each call receives a newly built two-element array from the selected class.
	/// </summary>
	public static IEnumerable<Player> Pitchers(bool isBaseball) =>
		isBaseball
			? BaseballPracticeSessionPlayers.Pitchers
			: SoftballPracticeSessionPlayers.Pitchers;

	public static IEnumerable<Player> GhostRunners(bool isBaseball) =>
		isBaseball
			? BaseballPracticeSessionPlayers.GhostRunners
			: SoftballPracticeSessionPlayers.GhostRunners;

	/// <summary>
	/// Union yields the pitchers first and then the ghost runners, skipping any item equal to one
	/// already yielded. It runs lazily, when the result is enumerated.
	/// </summary>
	public static IEnumerable<Player> AllFakePlayers(bool isBaseball) => Pitchers(isBaseball).Union(GhostRunners(isBaseball));
}
