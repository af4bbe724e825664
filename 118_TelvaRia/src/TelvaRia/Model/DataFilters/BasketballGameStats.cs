/*
 * Wraps one game as seen from a target team against an opponent, deriving score, home/away, result
 * and conference flags from the game and team data. Up to four optional stat sets (default, play
 * type, shot type, shot distance) hang off each instance, and each setter raises ReactiveUI change
 * notifications. The per-category constructors each fill one set, and the PopulateFrom methods
 * copy sets from another instance of the same game, so separate results can be merged into one
 * object. All constructors chain to the three-argument one, which validates the game and teams and
 * fixes the score.
 */
using System;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Extensions;
using ReactiveUI;

namespace TelvaRia.Model.DataFilters
{
    public class BasketballGameStats : ReactiveObject
    {
        private DefaultGameStats? _defaultStats;
        private PlayTypeGameStats? _playTypeStats;
        private ShotTypeGameStats? _shotTypeStats;
        private ShotDistanceGameStats? _shotDistanceStats;

        /// <summary>
        /// Each possession id is taken from its own report even when the other report is null.
        /// Default stats are only built when both reports are present, so HasDefaultData stays
        /// false if either is missing.
        /// </summary>
        public BasketballGameStats(
            Game game, 
            Model.Games.Team targetTeam,
            Model.Games.Team opponentTeam,
            CustomReport? targetTeamStats,
            CustomReport? opponentTeamStats) :
            this(game, targetTeam, opponentTeam)
        {
            TargetPossessionId = targetTeamStats?.id;
            OpponentPossessionId = opponentTeamStats?.id;

            if (targetTeamStats != null && opponentTeamStats != null)
                DefaultStats = new DefaultGameStats(targetTeamStats, opponentTeamStats);
        }

        public BasketballGameStats(Game game, Model.Games.Team targetTeam, Model.Games.Team opponentTeam, PlayTypeGameStats playTypeStats) : 
            this(game, targetTeam, opponentTeam)
        {
            PlayTypeStats = playTypeStats;
        }

        public BasketballGameStats(Game game, Model.Games.Team targetTeam, Model.Games.Team opponentTeam, ShotTypeGameStats shotTypeStats) : 
            this(game, targetTeam, opponentTeam)
        {
            ShotTypeStats = shotTypeStats;
        }

        public BasketballGameStats(Game game, Model.Games.Team targetTeam, Model.Games.Team opponentTeam, ShotDistanceGameStats shotDistanceStats) : 
            this(game, targetTeam, opponentTeam)
        {
            ShotDistanceStats = shotDistanceStats;
        }

        /// <summary>
        /// The game and both teams must be non-null, or ArgumentNullException is thrown. Score is
        /// fixed here and later score changes on the game are not reflected. The conference flags
        /// are lazy, so the team divisions are read only on first access to Value.
        /// </summary>
        public BasketballGameStats(Game game, Model.Games.Team targetTeam, Model.Games.Team opponentTeam)
        {
            Game = game ?? throw new ArgumentNullException(nameof(game));
            TargetTeam = targetTeam ?? throw new ArgumentNullException(nameof(targetTeam));
            OpponentTeam = opponentTeam ?? throw new ArgumentNullException(nameof(opponentTeam));
            Score = new GameValueInt(GetTeamScore((string)TargetTeam.Id), GetTeamScore((string)OpponentTeam.Id));

            IsConference = new Lazy<bool>(() => MatchConferences(true));
            IsNonConference = new Lazy<bool>(() => MatchConferences(false));
        }

        public Model.Games.Team TargetTeam { get; }

        public string HomeAwayString
        {
            get => Home ? "Home" : "Away";
        }

        public string GameResultLabel
        {
            // Score is always set in the constructor, so this gives "Win" or "Loss".
            get => Score == null ? string.Empty : IsWin ? "Win" : "Loss";
        }

        public DateTime Date 
        { 
            get => Game.Date; 
        }

        public PossessionReportId? TargetPossessionId { get; private set; }

        public PossessionReportId? OpponentPossessionId { get; private set; }

        public bool HasDefaultData
        {
            get => DefaultStats != null;
        }

        public bool HasPlayTypeData
        {
            get => PlayTypeStats != null;
        }

        public bool HasShotTypeData
        {
            get => ShotTypeStats != null;
        }

        public bool HasShotDistanceData
        {
            get => ShotDistanceStats != null;
        }

        public bool IsWin
        {
            // The target team's own score must be strictly greater, so a tie makes IsWin false and
            // IsLoss true.
            get => Home ? Game.HomeScore > Game.AwayScore : Game.AwayScore > Game.HomeScore;
        }

        public bool IsLoss
        {
            get => !IsWin;
        }

        public Game Game { get; }

        public string Name
        {
            get => Game.Name;
        }

        public Model.Games.Team OpponentTeam { get; }

        public bool Home
        {
            // Any target team whose id differs from the home team id counts as away.
            get => Game.HomeTeam.Id == TargetTeam.Id;
        }

        public bool Away
        {
            get => !Home;
        }

        public uint GameId
        {
            get => Game.Id.Iid;
        }

        public uint OpponentTeamId
        {
            get => OpponentTeam.Id.Iid;
        }

        public GameValueInt Score { get; }

        public DefaultGameStats? DefaultStats
        {
            get => _defaultStats;
            private set => this.RaiseAndSetIfChanged(ref _defaultStats, value);
        }

        public PlayTypeGameStats? PlayTypeStats
        {
            get => _playTypeStats;
            private set => this.RaiseAndSetIfChanged(ref _playTypeStats, value);
        }

        public ShotTypeGameStats? ShotTypeStats
        {
            get => _shotTypeStats;
            private set => this.RaiseAndSetIfChanged(ref _shotTypeStats, value);
        }

        public ShotDistanceGameStats? ShotDistanceStats
        {
            get => _shotDistanceStats;
            private set => this.RaiseAndSetIfChanged(ref _shotDistanceStats, value);
        }

        public Lazy<bool> IsConference { get; }

        public Lazy<bool> IsNonConference { get; }

        /// <summary>
        /// Gives the short date without its year, a space, then the game name.
        /// </summary>
        public override string ToString()
        {
            return $"{Date.ToStringWithoutYear()} {Name}";
        }

        /// <summary>
        /// The possession ids travel with the default stats because both come from the same pair of
        /// reports.
        /// </summary>
        public void PopulateFromDefaultStat(BasketballGameStats sourceStat)
        {
            TargetPossessionId = sourceStat.TargetPossessionId;
            OpponentPossessionId = sourceStat.OpponentPossessionId;
            DefaultStats = sourceStat.DefaultStats;
        }

        public void PopulateFromPlayTypeStat(BasketballGameStats sourceStat)
        {
            PlayTypeStats = sourceStat.PlayTypeStats;
        }

        public void PopulateFromShotDistanceStat(BasketballGameStats sourceStat)
        {
            ShotDistanceStats = sourceStat.ShotDistanceStats;
        }

        /// <summary>
        /// Both sets are copied as they stand, so a null set on the source clears the set here.
        /// </summary>
        public void PopulateFromShotTypeAndDistanceStat(BasketballGameStats sourceStat)
        {
            ShotTypeStats = sourceStat.ShotTypeStats;
            ShotDistanceStats = sourceStat.ShotDistanceStats;
        }

        /// <summary>
        /// Any team id that is not the home team's gets the away score.
        /// </summary>
        private int GetTeamScore(string teamId)
        {
            return (string)Game.HomeTeam.Id == teamId ? Game.HomeScore : Game.AwayScore;
        }

        /// <summary>
        /// Returns false for both the conference and non-conference question when either team lacks
        /// a division. For NBA leagues the divisions' conferences are compared; otherwise the
        /// division ids themselves are compared. With matchConferenceGames false, the result is
        /// negated.
        /// </summary>
        private bool MatchConferences(bool matchConferenceGames)
        {
            var targetDivision = TargetTeam.Division;
            if (targetDivision == null)
                return false;

            var opponentDivision = OpponentTeam.Division;
            if (opponentDivision == null)
                return false;

            var isNbaTeams = TargetTeam.League!.IsNba();
            var targetConferenceId = isNbaTeams ? targetDivision.Conference!.Id : targetDivision.Id;
            var opponentConferenceId = isNbaTeams ? opponentDivision.Conference!.Id : opponentDivision.Id;
            var isConferenceGame = targetConferenceId == opponentConferenceId;

            return matchConferenceGames ? isConferenceGame : !isConferenceGame;
        }

        /// <summary>
        /// Builds an instance whose game carries only the given iid, with default ids, date, score
        /// and teams elsewhere, and the same empty team as target and opponent. It holds no stat
        /// sets.
        /// </summary>
        public static BasketballGameStats CreateWithIid(uint gameIid)
        {
            var game = new Game(new EntityId(Guid.Empty.ToString(), gameIid), default(EntityId), default(EntityId), default(DateTime), new GameTeam(default(EntityId), null, null, null), default(BasicMoniker), default(GameTeam), LoggingPhase.None);
            var team = new Model.Games.Team(default(EntityId), null, null, null, null, null, null);

            return new BasketballGameStats(game, team, team, (CustomReport?)null, (CustomReport?)null);
        }
    }
}
