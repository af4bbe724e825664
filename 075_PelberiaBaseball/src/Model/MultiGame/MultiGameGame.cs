/*
 * Forms the root of a multi-game tree: one game or practice session holding innings keyed by
 * number, each holding two halves and their at bats. Events flattens every event in the tree. Two
 * constructors copy fields from a Game or a PracticeSession through the full constructor, which
 * replaces null collections with empty ones and wraps the teams and score. Innings are created on
 * demand through GetOrAddInning. Equality and hashing go by Id alone.
 */
#region Usings

using Newtonsoft.Json;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Baseball.Practice;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PracticeSession = Pelberia.Baseball.Model.Practice.PracticeSession;
using TrainingWorkoutLabel = Pelberia.Baseball.Model.Practice.TrainingWorkoutLabel;

#endregion

namespace Pelberia.Baseball.Model.MultiGame
{
    #region Usings

	#endregion

    /// <summary>
    /// The debugger shows the date and both teams through ToString.
    /// </summary>
    [DebuggerDisplay("{" + nameof(ToString) + "()}")]
    internal sealed class MultiGameGame : IMultiGameGame
    {
        #region Locals

        /// <summary>
        /// Keyed by inning number. Events reads Values without sorting, so the order follows the
        /// dictionary, not the inning numbers.
        /// </summary>
        private readonly Dictionary<int, MultiGameInning> _innings = new Dictionary<int, MultiGameInning>();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The full constructor already picks Game when sessionType is Unknown, which it is here;
        /// the body sets the same value explicitly.
        /// </summary>
        internal MultiGameGame(Game source)
        : this(source.Id, source.SportId, source.Date,
                     source.AwayTeam.Team, source.HomeTeam.Team,
                     source.Season, source.Competition,
                     source.Owner, source.Score.Away, source.Score.Home, source.Labels, source.PitchComAwayTeam, source.PitchComHomeTeam)
        {
            AggregateRootType = AggregateRootType.Game;
        }

        /// <summary>
        /// The away team is read with a null-conditional, but the home team is not, so a session
        /// must have a home team.
        /// </summary>
        internal MultiGameGame(PracticeSession source)
            : this(source.Id, source.SportId,
                         source.Date, source.AwayTeam?.Team, source.HomeTeam.Team,
                         source.Season, source.Competition,
                         source.Owner, source.Score.Away, source.Score.Home,
                         source.Labels, source.PitchComAwayTeam, source.PitchComHomeTeam,
                         source.PracticeType, source.Groups)
        {
            // Overrides the full constructor's choice, so a session whose PracticeType is Unknown
            // still counts as a PracticeSession.
            AggregateRootType = AggregateRootType.PracticeSession;
        }

        internal MultiGameGame(EntityId id, EntityId sportId, DateTime date,
                         Team awayTeam, Team homeTeam, Season season, Competition competition, OwnerInfo owner, int awayScore,
                         int homeScore, List<TrainingWorkoutLabel> labels, IEnumerable<string> pitchComAwayTeam = null, IEnumerable<string> pitchComHomeTeam = null, 
                         PracticeSessionType sessionType = PracticeSessionType.Unknown, IEnumerable<PracticeSessionGroup> sessionGroups = null)
        {
            this.Id = id;
            this.SportId = sportId;
            this.Date = date;
            this.Competition = competition;
            this.Season = season;
            this.Owner = owner;
            // Null labels become a new empty list and null PitchCom lists become empty arrays.
            // SessionGroups stays null when no groups are given.
            this.Labels = labels ?? new List<TrainingWorkoutLabel>();
            this.PitchComAwayTeam = pitchComAwayTeam ?? Array.Empty<string>();
            this.PitchComHomeTeam = pitchComHomeTeam ?? Array.Empty<string>();
            this.SessionGroups = sessionGroups?.ToArray();

            // AwayTeam stays null when there is no away team; bottom halves then resolve their
            // defense team to null.
            if (awayTeam != null)
            {
                this.AwayTeam = new ReadOnlyGameTeam(this, awayTeam);
            }

            this.HomeTeam = new ReadOnlyGameTeam(this, homeTeam);
            this.Score = new ReadOnlyScore(awayScore, homeScore);
            this.SessionType = sessionType;
            // Unknown means a game and any other session type means a practice session; the
            // calling constructors may overwrite this.
            this.AggregateRootType = sessionType == PracticeSessionType.Unknown ? AggregateRootType.Game : AggregateRootType.PracticeSession;
        }

        /// <summary>
        /// Game scheduled innings
        /// </summary>
        public int ScheduledInningsCount { get; internal set; } = 9;

        public GameErrorInfo Errors { get; } = new GameErrorInfo();
        #endregion
        #region Properties

        internal ReadOnlyGameTeam AwayTeam { get; }

        internal ReadOnlyGameTeam HomeTeam { get; }
        #endregion

        #region IReadOnlyGame Properties

        public EntityId Id { get; }

        IReadOnlyGameTeam IReadOnlyGame.AwayTeam => AwayTeam;

        IReadOnlyGameTeam IReadOnlyGame.HomeTeam => HomeTeam;

        public DateTime Date { get; }

        public DoubleHeader DoubleHeader { get; internal set; }

        public LoggingPhase LogPhase { get; internal set; }

        public OpsPhase OpsPhase { get; internal set; }

        public Competition Competition { get; }

        public Season Season { get; }

        public IReadOnlyScore Score { get; }
        #endregion

        #region interface IMultiGameGame
        public AggregateRootType AggregateRootType { get; }

        public EntityId SportId { get; }

        public List<TrainingWorkoutLabel> Labels { get; }

        public IEnumerable<string> PitchComAwayTeam { get; }

        public IEnumerable<string> PitchComHomeTeam { get; }

        public OwnerInfo Owner { get; }
        #endregion

        /// <summary>
        /// Lazily flattens inning by inning, each inning yielding top before bottom, and is
        /// re-evaluated on every enumeration.
        /// </summary>
        public IEnumerable<IMultiGameAtBatEvent> Events => from i in _innings.Values from e in i.Events select e;

        public PracticeSessionType SessionType { get; }

        public PracticeSessionGroup[] SessionGroups { get; internal set; }
        #region Methods

        /// <summary>
        /// Compares identity only, ignoring every other field.
        /// </summary>
        public bool Equals(IMultiGameGame other)
        {
            return this.Id == other.Id;
        }

        public override int GetHashCode() { return this.Id.GetHashCode(); }

        /// <summary>
        /// Repeated calls with the same number return the same instance; a new inning is bound to
        /// this game.
        /// </summary>
        internal MultiGameInning GetOrAddInning(int number)
        {
            if (!_innings.TryGetValue(number, out var inn))
            {
                inn = new MultiGameInning(this, number);
                _innings.Add(number, inn);
            }

            return inn;
        }

        public override string ToString()
        {
            // Prints the date in short form. A null AwayTeam prints as empty text.
            return $"{Date:d} {AwayTeam} vs {HomeTeam}";
        }


        #endregion
    }
}
