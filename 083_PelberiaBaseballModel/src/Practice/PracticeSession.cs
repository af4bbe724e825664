/*
 * Builds a practice session on top of a game, where the practice type (sim game, bullpen, batting
 * practice or training workout) decides who takes part. Player lists are drawn from the teams'
 * starting lineups, from session groups held in index order, and from extra players taken from
 * lineup-change events. Each list is deduplicated, passed through FilterHumanPlayersOnly and
 * ordered by name. Setting the extra players raises PlayersUpdated. The class also adds roster and
 * ghost-runner special players, builds display names, and compares sessions for sorting.
 */
using Humanizer;
using Newtonsoft.Json;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;

namespace Pelberia.Baseball.Model.Practice;

public class PracticeSession : Game
{
    /// <summary>
    /// AddGroup keeps this list in ascending ComparerByIndex order, and GetBullpenPlayers treats
    /// the first entry as the pitching group.
    /// </summary>
    private readonly List<PracticeSessionGroup> _groups = new List<PracticeSessionGroup>();
    /// <summary>
    /// UpdateAdditionalSessionPlayers stores a deferred LINQ query here, so it reads Events again
    /// each time players are listed.
    /// </summary>
    private IEnumerable<Player> _additionalSessionPlayers = Array.Empty<Player>();

    /// <summary>
    /// Emits once per SetAdditionalSessionPlayers call.
    /// </summary>
    public ISubject<Unit> PlayersUpdated { get; } = new Subject<Unit>();

    public PracticeSession(PracticeSessionType practiceType) : base(practiceType)
    {
        PracticeType = practiceType;
    }

    public PracticeSession(EntityId id, DateTime date, Team awayTeam, Team homeTeam, PracticeSessionType practiceType,
        Season season, DoubleHeader doubleHeader = DoubleHeader.None) : base(id, date, awayTeam, homeTeam, season,
        doubleHeader)
    {
        PracticeType = practiceType;

        // Only this constructor seeds a bullpen with a group at index 0, so GetBullpenPlayers has
        // a pitching group to read.
        if (PracticeType == PracticeSessionType.Bullpen)
            AddGroup(new PracticeSessionGroup(this, 0));
    }

    public override AggregateRootType AggregateRootType => AggregateRootType.PracticeSession;

    public PracticeSessionType PracticeType { get; }

    /// <summary>
    /// Recomputed on every read. Any other practice type yields no players.
    /// </summary>
    public IEnumerable<Player> Players => PracticeType switch
    {
        PracticeSessionType.SimGame => GetSimGamePlayers(),
        PracticeSessionType.Bullpen => GetBullpenPlayers(),
        PracticeSessionType.BattingPractice => GetBattingPracticePlayers(),
        PracticeSessionType.TrainingWorkout => GetTrainingWorkoutPlayers(),
        _ => Array.Empty<Player>()
    };

    /// <summary>
    /// GetOrAddSpecialPlayers and CompareTo use this to decide whether the away team counts.
    /// </summary>
    public bool HasAwayTeam => PracticeType == PracticeSessionType.SimGame;

    public bool HasGroups => PracticeType is PracticeSessionType.BattingPractice or PracticeSessionType.Bullpen
        or PracticeSessionType.TrainingWorkout;

    public IReadOnlyList<PracticeSessionGroup> Groups => _groups;

    public int Index { get; set; }

    public SharedPracticeSession Shared { get; set; }

    private IEnumerable<Player> GetBullpenPlayers()
    {
        // Only the lowest-index group is read. With no groups the result is empty, and no catcher
        // or extra players are added.
        List<Player> pitchingGroup = Groups.FirstOrDefault()?.Players;
        if (pitchingGroup == null)
            return Enumerable.Empty<Player>();

        var players = pitchingGroup.Distinct().ToList();

        // The home catcher is added after the first Distinct, so the later Distinct drops him if
        // he was already in the group.
        IGamePlayerShift catcher = HomeTeam.StartingLineup.FirstOrDefault(l => l.Position == FieldPosition.Catcher);
        if (catcher != null)
            players.Add(catcher.Player);

        return players.Concat(_additionalSessionPlayers).Distinct().FilterHumanPlayersOnly().OrderByLastFirstName();
    }
   
    public string GetFullName(string dh1, string dh2)
    {
        var sessionName = GetSessionName(dh1, dh2);
        // Short date, session name and the humanized, title-cased practice type, separated by
        // bars.
        return
            $"{(Date):d} | {(sessionName)} | {(PracticeType.Humanize().Titleize())}";
    }
    
    public string GetSessionName(string dh1, string dh2)
    {
        // Non-sim sessions are named after the home team, with Index applied by
        // ExtendNameWithIndexIfNotZero.
        if (PracticeType != PracticeSessionType.SimGame)
            return HomeTeam.ExtendNameWithIndexIfNotZero(Index);

        if (DoubleHeader == DoubleHeader.None)
            return $"{(AwayTeam)} @ {(HomeTeam)}";

        // Any double-header value other than Game1 uses the dh2 label.
        string gameNumber = DoubleHeader == DoubleHeader.Game1 ? dh1 : dh2;
        return $"{(AwayTeam)} @ {(HomeTeam)} / {(gameNumber)}";
    }

    public void AddGroup(PracticeSessionGroup sessionGroup)
    {
        // A negative result is the complement of the insertion point. For group indexes [0, 2],
        // adding index 1 returns ~1 = -2, which becomes 1, giving [0, 1, 2]. This depends on the
        // list already being sorted.
        int i = _groups.BinarySearch(sessionGroup, PracticeSessionGroup.ComparerByIndex);
        if (i < 0)
            i = ~i;

        _groups.Insert(i, sessionGroup);
    }

    public void RemoveGroup(PracticeSessionGroup sessionGroup)
    {
        _groups.Remove(sessionGroup);
    }

    public void ClearGroups()
    {
        _groups.Clear();
    }

    public void RefreshGroups()
    {
        // Drops groups flagged IsRemoved and keeps the rest in their order.
        _groups.RemoveAll(g => g.IsRemoved);
    }
    
    private IEnumerable<Player> GetSimGamePlayers()
    {
        return AwayTeam.StartingLineup.Select(l => l.Player)
            .Concat(HomeTeam.StartingLineup.Select(l => l.Player))
            .Concat(_additionalSessionPlayers)
            .Distinct()
            .FilterHumanPlayersOnly()
            .OrderByLastFirstName();
    }

    public IEnumerable<Player> GetBattingPracticePlayers(string groupId = null)
    {
        // A null groupId gathers every group. An unknown id gives null, so the result is empty.
        IEnumerable<Player> groups = groupId == null
            ? Groups.SelectMany(g => g.Players)
            : Groups.FirstOrDefault(g => g.Id.Id == groupId)?.Players;

        if (groups == null)
            return Enumerable.Empty<Player>();

        var players = groups.Distinct().ToList();

        // The home starting pitcher is always included alongside the chosen group(s).
        IGamePlayerShift pitcher = HomeTeam.StartingLineup.FirstOrDefault(l => l.Position == FieldPosition.Pitcher);
        if (pitcher != null)
            players.Add(pitcher.Player);

        return players.Concat(_additionalSessionPlayers).Distinct().FilterHumanPlayersOnly().OrderByLastFirstName();
    }

    public IEnumerable<Player> GetTrainingWorkoutPlayers(string groupId = null)
    {
        // When a groupId is given, that group's players are not deduplicated, and no additional
        // session players are added in either branch.
        return groupId == null
            ? Groups.SelectMany(g => g.Players).Distinct().FilterHumanPlayersOnly().OrderByLastFirstName()
            : Groups.FirstOrDefault(g => g.Id.Id == groupId)?.Players.FilterHumanPlayersOnly().OrderByLastFirstName()
              ?? Enumerable.Empty<Player>();
    }
    
    public IEnumerable<TrainingWorkoutLabel> GetTrainingWorkoutLabels(string groupId = null)
    {
        // A null or blank id yields no labels rather than the labels of all groups.
        return !string.IsNullOrWhiteSpace(groupId)
            ? Groups.Where(g => g.Id.Id == groupId).SelectMany(g => g.Labels)
            : Enumerable.Empty<TrainingWorkoutLabel>();
    }

    public void SetAdditionalSessionPlayers(IEnumerable<Player> additionalPlayers)
    {
        _additionalSessionPlayers = additionalPlayers;
        PlayersUpdated.OnNext(Unit.Default);
    }

    public void UpdateAdditionalSessionPlayers()
    {
        // Cast expects every LineupChange event to be a CompositeLineupChange, or enumeration
        // throws. Only pairs whose second item carries a player are kept.
        var players = Events.Where(e => e.AtBatEventType == AtBatEventType.LineupChange)
            .Cast<CompositeLineupChange>().SelectMany(c => c.LineupChanges)
            .Where(c => c.Item2?.Player != null)
            .Select(c => c.Item2.Player);
        SetAdditionalSessionPlayers(players);
    }
        
    public IReadOnlyCollection<GamePlayer> GetOrAddSpecialPlayers(Func<EntityId> idGenerator = null)
    {
        // Without a generator, newly added special players get EntityId.Empty.
        idGenerator ??= () => EntityId.Empty;

        GameTeam[] gameTeams = HasAwayTeam
            ? new[] {AwayTeam, HomeTeam}
            : new[] {HomeTeam};
        GamePlayer[] players = gameTeams
            .SelectMany(team => team.GetOrAddSpecialPlayersInRoster(idGenerator))
            .ToArray();

        var ghostRunners = GhostRunner.ForPractice(PracticeType, this.IsBaseball());

        // Each team gets a shift for every ghost runner not already in its starting lineup, so
        // repeat calls add nothing twice.
        IGamePlayerShiftInfo[] lineup = gameTeams
            .SelectMany(team => ghostRunners
                .Where(ghost => !team.StartingLineup.HasPlayer((string)ghost.Id))
                .Select(ghost => ghost.ToGamePlayerShiftInfo(team.GameTeamType))
            )
            .ToArray();
        // Lineups are replaced only when at least one ghost shift is new.
        if (lineup.Any())
            ChangeStartingLineups(StartingLineups.Concat(lineup));
        
        return players;
    }

    public static Player GetSpecialPlayer(string playerId)
    {
        // Lookup order is coach, then machine, then ghost runner, and the first match wins.
        return PracticeCoach.ByPlayerId(playerId) ??
               PracticeMachine.ByPlayerId(playerId) as Player ??
               GhostRunner.ByPlayerId(playerId) as Player;
    }

    public static bool IsSpecialPlayer(string playerId)
    {
        return GetSpecialPlayer(playerId) != null;
    }

    /// <summary>
    /// The default key order is date, teams, creation time, then id. With byTeamFirst and a team
    /// sort, date moves after teams. The final Id comparison breaks any remaining ties.
    /// </summary>
    public int CompareTo(PracticeSession other, SortOrder byDate, SortOrder byTeams, SortOrder byCreated,
        bool byTeamFirst = false)
    {
        if (other == null) throw new ArgumentNullException(nameof(other));

        int result;
        if (!(byTeamFirst && byTeams != SortOrder.None))
        {
            if (byDate != SortOrder.None)
            {
                // Only the calendar day is compared, so sessions on the same day fall through to
                // the later keys.
                result = Date.Date.CompareTo(other.Date.Date);
                if (result != 0)
                    return ResultWithSortOrder(byDate);
            }
        }

        if (byTeams != SortOrder.None)
        {
            // For mixed types, the side facing a sim game is compared using the sim game's away
            // team. A bullpen with home "Bears" against a sim game "Aces @ Bears" compares "Bears"
            // with "Aces".
            if (PracticeType != PracticeSessionType.SimGame)
                result = CompareTeams(HomeTeam, other.PracticeType == PracticeSessionType.SimGame
                    ? other.AwayTeam
                    : other.HomeTeam);
            else if (other.PracticeType != PracticeSessionType.SimGame)
                result = CompareTeams(AwayTeam, other.HomeTeam);
            else
            {
                result = CompareTeams(AwayTeam, other.AwayTeam);
                // CompareTeams already applies the team sort direction, so the result is returned
                // as is.
                if (result != 0)
                    return result;

                result = CompareTeams(HomeTeam, other.HomeTeam);
                if (result != 0)
                    return result;

                // Double-header order follows the date direction, not the team direction.
                result = DoubleHeader.CompareTo(other.DoubleHeader) * (byDate == SortOrder.Descending ? -1 : 1);
            }

            if (result != 0)
                return result;

            if (byTeamFirst && byDate != SortOrder.None)
            {
                result = Date.Date.CompareTo(other.Date.Date);
                if (result != 0)
                    return ResultWithSortOrder(byDate);
            }
        }

        if (byCreated != SortOrder.None)
        {
            // A missing Created is treated as the default value, so it sorts before any set value
            // when ascending.
            result = (Created ?? default).CompareTo(other.Created ?? default);
            if (result != 0)
                return ResultWithSortOrder(byCreated);
        }

        return Id.CompareTo(other.Id);

        int CompareTeams(GameTeam a, GameTeam b)
        {
            return string.Compare(a.Team.Name, b.Team.Name, StringComparison.InvariantCultureIgnoreCase) *
                   (byTeams == SortOrder.Descending ? -1 : 1);
        }

        int ResultWithSortOrder(SortOrder sortOrder)
        {
            // Reads the enclosing result variable, so it is called only right after result is
            // assigned.
            return sortOrder == SortOrder.Descending ? -result : result;
        }
    }
}
