/*
 * Extension helpers for the baseball model: humanizing and abbreviating enums through shared
 * localized resources, describing runners on base and player shifts, and telling special practice
 * players (coach, machine, ghost runner) apart from humans. They also trim and order
 * practice-session search results and number same-day duplicate sessions. Baseball is told from
 * softball by comparing a sport id with one fixed softball id.
 */
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Humanizer;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.Base.Localization;
using Pelberia.Baseball.Model.Base.Utils;
using Pelberia.Common;

namespace Pelberia.Baseball.Model {
	public static partial class Extensions {
		/// <summary>
		/// The IsBaseball overloads treat any sport id that differs from this value as baseball,
		/// including a missing one.
		/// </summary>
		private const string SoftballSportId = "5e1fac20b57e1521c892accb";

		/// <summary>
		/// PracticeSession gets the fixed word "practice" in the requested casing, and every other
		/// value falls back to Humanizer's enum text.
		/// </summary>
		public static string Humanize(this AggregateRootType value, LetterCasing casing) {
			return value switch {
				AggregateRootType.PracticeSession => "practice".Humanize(casing),
				_ => EnumHumanizeExtensions.Humanize(value, casing),
			};
		}
		/// <summary>
		/// Only the five defined location values map back to the enum; any other integer throws
		/// ArgumentException instead of yielding an undefined enum value.
		/// </summary>
		public static RunnerLocation ToRunnerLocation(this int source) {
			return source switch {
				(int)RunnerLocation.Batting => RunnerLocation.Batting,
				(int)RunnerLocation.FirstBase => RunnerLocation.FirstBase,
				(int)RunnerLocation.SecondBase => RunnerLocation.SecondBase,
				(int)RunnerLocation.ThirdBase => RunnerLocation.ThirdBase,
				(int)RunnerLocation.Home => RunnerLocation.Home,
				_ => throw new ArgumentException($"Value {source} cannot be mapped to any of RunnerLocation enum values.")
			};
		}

		public static bool IsAdmin(this UserRole role) => role is UserRole.SuperUser or UserRole.SystemAdmin;

		public static string? GetAbbreviation(this BaseRunningType value) => SharedResourcesManager.BaseRunningTypeAbbr?.GetString(value.ToString());

		/// <summary>
		/// Checks indexes 1 to 3 and appends each occupied base's abbreviation in order, with the
		/// localized separator between them. Runners on first and third give the first-base
		/// abbreviation, then the separator, then the third-base abbreviation. With no runners it
		/// returns the localized hyphen, not an empty string.
		/// </summary>
		public static string? GetDescription(this IReadOnlyRunnersOnBases playersOnBases) {
			var description = new StringBuilder();
			for (var i = 1; i < 4; i++) {
				if (playersOnBases[i] != null) {
					if (description.Length > 0) {
						description.Append(SharedResourcesManager.Symbols?.GetString(SharedResourcesManager.BaseRunnerSeparator));
					}

					switch (i) {
						case 1:
							description.Append(FieldPosition.FirstBase.GetAbbreviation());
							break;
						case 2:
							description.Append(FieldPosition.SecondBase.GetAbbreviation());
							break;
						case 3:
							description.Append(FieldPosition.ThirdBase.GetAbbreviation());
							break;
					}
				}
			}

			return description.Length > 0 ? description.ToString() : SharedResourcesManager.Symbols?.GetString(SharedResourcesManager.Hyphen);
		}

		public static string? GetAbbreviation(this Hand value) => SharedResourcesManager.HandAbbr.SafeGetString(value.ToString());

		/// <summary>
		/// Each shift is cast to GamePlayerShiftEx, so a shift of another type makes the cast
		/// throw. A shift that did not start in the starting lineup contributes its inning-half
		/// abbreviation; every shift contributes its position abbreviation.
		/// </summary>
		public static string GenerateShiftsDescription(this GamePlayer gamePlayer) {
			var shiftDescription = new StringBuilder();
			foreach (var ptbp in gamePlayer.Shifts.Cast<GamePlayerShiftEx>()) {
				if (shiftDescription.Length > 0) {
					shiftDescription.Append(", ");
				}

				if (!ptbp.IsStartingLineupShift) {
					shiftDescription.Append(ptbp.Start.AtBat.InningHalf.Abbreviation);
				}

				if (shiftDescription.Length > 0) {
					shiftDescription.Append(", ");
				}

				shiftDescription.Append(ptbp.Position.GetAbbreviation());
			}

			return shiftDescription.ToString();
		}

		public static bool IsFakePitcher(this Player player) => player.IsPracticeCoach() || player.IsPracticeMachine();

		public static bool IsFakePlayer(this Player player) => player.IsFakePitcher() || player.IsGhostRunner();

		/// <summary>
		/// A null player counts as Human. Coach and machine checks run before the ghost-runner
		/// lookup by id, and an id with no match is Human.
		/// </summary>
		public static PracticeSessionPlayerType GetPracticeSessionPlayerType(this Player player) {
			if (player == null) {
				return PracticeSessionPlayerType.Human;
			}

			if (player.IsPracticeCoach()) {
				return PracticeSessionPlayerType.Coach;
			}
			if (player.IsPracticeMachine()) {
				return PracticeSessionPlayerType.Machine;
			}

			var gr = GhostRunner.ByPlayerId(player.Id);
			if (gr != null) {
				return gr.PracticePlayerType;
			}

			return PracticeSessionPlayerType.Human;
		}

		public static IEnumerable<Player> OrderByLastFirstName(this IEnumerable<Player> players) => players.OrderBy(p => p.FullName);

		public static IEnumerable<Player> FilterHumanPlayersOnly(this IEnumerable<Player> players) => players.Where(p => !p.IsFakePlayer());

		private static IEnumerable<PracticeSessionSearchItem> RemoveDuplicates(this IEnumerable<PracticeSessionSearchItem> items) => items.Distinct();

		/// <summary>
		/// Keeps one item per team full name, the one with the highest season year; ties keep the
		/// earliest item because OrderByDescending is stable. The kept items are ordered by team
		/// name.
		/// </summary>
		private static IEnumerable<PracticeSessionSearchItem> GetTeamForLatestSeason(this IEnumerable<PracticeSessionSearchItem> items) =>
			items
				.GroupBy(x => x.Team.FullName)
				.Select(x => x.OrderByDescending(y => y.Season.Year).First())
				.OrderBy(x => x.Team.FullName);

		/// <summary>
		/// A null session type disables filtering.
		/// </summary>
		private static IEnumerable<PracticeSessionSearchItem> FilterBySessionType(this IEnumerable<PracticeSessionSearchItem> items, PracticeSessionType? sessionType) => sessionType == null ? items : items.Where(i => i.SessionType == sessionType);

		private static IEnumerable<PracticeSessionSearchItem> ConvertToTeamResult(this IEnumerable<PracticeSessionSearchItem> items, bool convertToTeamResult) =>
			convertToTeamResult ?
				items.Select(i => i.ToTeamResult())
				: items;

		/// <summary>
		/// In team mode the items are converted and deduplicated, then cut to the count in
		/// descending season-name order before being sorted by team name. Otherwise each player's
		/// items become one GroupedSearchItem, and a non-group is replaced by its first team item.
		/// The cut again happens before the sort by player name.
		/// </summary>
		public static PracticeSessionSearchItem[] NormalizeResults(this IEnumerable<PracticeSessionSearchItem> items, PracticeSessionType? sessionType, int numberOfItemsToReturn, bool convertToTeamResult = false) {
			if (convertToTeamResult) {
				return ConvertToTeamResult(FilterBySessionType(items, sessionType), convertToTeamResult)
					.OrderByDescending(r => r.Season.Name)
					.RemoveDuplicates()
					.Take(numberOfItemsToReturn)
					.OrderBy(r => convertToTeamResult ? r.Team.FullName : r.Player?.FullName)
					.ToArray();
			} else {
				return
					FilterBySessionType(items, sessionType)
					.GroupBy(g => g.Player)
					.Select(g => new GroupedSearchItem(GetTeamForLatestSeason(g).ToArray()))
					.Select(x => x.IsGroup ? x : x.Teams.First())
					.Take(numberOfItemsToReturn)
					.OrderBy(r => r.Player?.FullName)
					.ToArray();
			}
		}

		/// <summary>
		/// Distinct labels are cut to the requested count in source order, and only that subset is
		/// sorted.
		/// </summary>
		public static string[] NormalizeLabelsResults(this IEnumerable<PracticeSessionSearchItem> items, PracticeSessionType? sessionType, int numberOfItemsToReturn) =>
			FilterBySessionType(items, sessionType)
				.Select(l => l.Label)
				.Distinct()
				.Take(numberOfItemsToReturn)
				.OrderBy(l => l)
				.ToArray();

		/// <summary>
		/// Within a duplicate group, sessions are ordered by PracticeSession.CompareTo with these
		/// fixed options, and that order decides their numbers.
		/// </summary>
		private static readonly IComparer<PracticeSession> DuplicatePracticesComparer = new FuncComparer<PracticeSession>((a, b) => a.CompareTo(b,
			SortOrder.None, SortOrder.None, SortOrder.Ascending, false));

		/// <summary>
		/// Sim games, default-typed sessions and training workouts without group asset ids are
		/// ignored. The rest are grouped by type, calendar day and home team id. Each session in a
		/// group of two or more maps its id to its 1-based sorted position, so three workouts for
		/// one team on one day get 1, 2 and 3. An id numbered twice makes the dictionary
		/// constructor throw.
		/// </summary>
		public static Dictionary<string, int> GetDuplicatePracticeSessions(this IEnumerable<PracticeSession> sessions) =>
			new Dictionary<string, int>(
				sessions
					.Where(s => s.PracticeType != PracticeSessionType.SimGame && s.PracticeType != default &&
						(s.PracticeType != PracticeSessionType.TrainingWorkout || (s.PracticeType == PracticeSessionType.TrainingWorkout && s.Groups.Any(g => g.AssetIds.Any())))
					)
					.GroupBy(s => new { s.PracticeType, day = s.Date.Date, teamId = s.HomeTeam.Team.Id.Id })
					.Where(g => g.Count() > 1)
					.Select(g => g
						.OrderBy(s => s, DuplicatePracticesComparer)
						.ToArray()
					)
					.SelectMany(g => g.Select(s => new KeyValuePair<string, int>(s.Id.Id, g.IndexOf(s) + 1))
					)
			);

		public static bool IsBaseball(this Game? game) => game?.SportId != (EntityId)SoftballSportId;

		/// <summary>
		/// A missing at-bat, inning half, inning or game yields true.
		/// </summary>
		public static bool IsBaseball(this AtBat atBat) => atBat?.InningHalf?.Inning?.Game?.IsBaseball() ?? true;

		public static bool IsBaseball(this IReadOnlyGame game) => game?.SportId != (EntityId)SoftballSportId;

		public static bool IsBaseball(this Player? player) => player?.Sport != (EntityId)SoftballSportId;

		public static bool IsCopiable(this EntityShareState shareState) => shareState is EntityShareState.Shared or EntityShareState.SharedByMe or EntityShareState.Failed;

		/// <summary>
		/// -1 encodes "00", null gives an empty string, and other values print in invariant
		/// culture, so 7 gives "7".
		/// </summary>
		public static string ToJerseyNumberString(this int? jerseyNumber) => jerseyNumber switch {
			null => string.Empty,
			-1 => "00",
			_ => jerseyNumber.Value.ToString(CultureInfo.InvariantCulture)
		};

		/// <summary>
		/// With the default prefix, 7 gives "#7" and -1 gives "#00"; null gives an empty string
		/// without the prefix.
		/// </summary>
		public static string ToJerseyNumberLabel(this int? jerseyNumber, string prefix = "#") {
			var numberValue = jerseyNumber.ToJerseyNumberString();

			return string.IsNullOrEmpty(numberValue) ? string.Empty : prefix + numberValue;
		}

		/// <summary>
		/// Human maps to null. Each other supported type resolves to its sport-specific special
		/// player, and unknown values throw.
		/// </summary>
		public static Player? GetSpecialPlayer(this PracticeSessionPlayerType playerType, bool isBaseball) {
			return playerType switch {
				PracticeSessionPlayerType.Human => null,
				PracticeSessionPlayerType.Coach => PracticeCoach.ForSport(isBaseball),
				PracticeSessionPlayerType.Machine => PracticeMachine.ForSport(isBaseball),
				PracticeSessionPlayerType.GhostRunnerA => GhostRunner.A(isBaseball),
				PracticeSessionPlayerType.GhostRunnerB => GhostRunner.B(isBaseball),
				PracticeSessionPlayerType.GhostRunnerC => GhostRunner.C(isBaseball),
				_ => throw new NotSupportedException<PracticeSessionPlayerType>(playerType)
			};
		}

		/// <summary>
		/// The id is tried as coach, then machine, then ghost runner. A match is valid only if its
		/// sport matches and it is allowed for the practice type. An id matching none of them
		/// counts as valid.
		/// </summary>
		public static bool IsValidPlayer(this PracticeSessionType practiceType, string playerId, bool isBaseball) =>
			PracticeCoach.ByPlayerId(playerId) is Player coach
				? coach.IsBaseball() == isBaseball && PracticeCoach.IsForPractice(practiceType)
				: PracticeMachine.ByPlayerId(playerId) is Player machine
					? machine.IsBaseball() == isBaseball && PracticeMachine.IsForPractice(practiceType)
					: GhostRunner.ByPlayerId(playerId) is GhostRunner gr
						? gr.IsBaseball() == isBaseball && GhostRunner.ForPractice(practiceType, isBaseball).Contains(gr)
						: true;
	}
}
