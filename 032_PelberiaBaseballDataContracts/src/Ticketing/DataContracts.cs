using System;
using System.Collections.Generic;
using System.Linq;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Sport;
using LanvaLix.Operations;
using LoggingPhase = LanvaLix.Sport.LoggingPhase;
using VideoSource = LanvaLix.Sport.VideoSource;

namespace Pelberia.Baseball.DataContracts.Ticketing
{
    public class Ticket : ApiEntity
    {
        #region Public Properties

        public string Title { get; set; }

        public string Description { get; set; }

        public JobType JobType { get; set; }

        #endregion
    }
}
namespace Pelberia.Baseball.DataContracts
{
    public static class Extensions
    {
        #region Public Methods

        /// <summary>
        /// A reference counts as empty when it is null or carries neither an Id nor a nonzero Iid;
        /// a reference with only one of the two set is not empty.
        /// </summary>
        public static bool IsEmpty(this DocumentRef value)
        {
            if (value == null) return true;
            return String.IsNullOrEmpty(value.Id) && value.Iid == 0;
        }

        #region PickOffType
        /// <summary>
        /// Maps a pickoff type to the base it targets, 1 to 3, for successful picks, errors and
        /// plain attempts alike; any other value returns 0, meaning no base.
        /// </summary>
        public static int GetPickOffEventBase(this LanvaLix.Baseball.PickoffType value)
        {
            switch (value)
            {
                case LanvaLix.Baseball.PickoffType._1BPick:
                case LanvaLix.Baseball.PickoffType._1BPickError:
                case LanvaLix.Baseball.PickoffType._1BAttempt:
                    return 1;
                case LanvaLix.Baseball.PickoffType._2BPick:
                case LanvaLix.Baseball.PickoffType._2BPickError:
                case LanvaLix.Baseball.PickoffType._2BAttempt:
                    return 2;
                case LanvaLix.Baseball.PickoffType._3BPick:
                case LanvaLix.Baseball.PickoffType._3BPickError:
                case LanvaLix.Baseball.PickoffType._3BAttempt:
                    return 3;
            }
            return 0;
        }
        /// <summary>
        /// Only the plain attempt variants count here; successful picks and pick errors are
        /// reported by IsPickOff and IsPickOffError, so the three tests never overlap.
        /// </summary>
        public static bool IsPickOffAttempt(this LanvaLix.Baseball.PickoffType value)
        {
            switch (value)
            {
                case LanvaLix.Baseball.PickoffType._1BAttempt:
                case LanvaLix.Baseball.PickoffType._2BAttempt:
                case LanvaLix.Baseball.PickoffType._3BAttempt:
                    return true;
            }
            return false;             
        }
        public static bool IsPickOff(this LanvaLix.Baseball.PickoffType value)
        {   
            switch (value)
            {
                case LanvaLix.Baseball.PickoffType._1BPick:
                case LanvaLix.Baseball.PickoffType._2BPick:
                case LanvaLix.Baseball.PickoffType._3BPick:
                    return true;
            }
            return false;
        }
        public static bool IsPickOffError(this LanvaLix.Baseball.PickoffType value)
        {
            switch (value)
            {
                case LanvaLix.Baseball.PickoffType._1BPickError:
                case LanvaLix.Baseball.PickoffType._2BPickError:
                case LanvaLix.Baseball.PickoffType._3BPickError:
                    return true;
            }
            return false;
        }
        #endregion

        #region ActionType

        /// <summary>
        /// Pinch hitters, pinch runners, substitutions and defensive switches all change who
        /// occupies a lineup slot; every other action type returns false.
        /// </summary>
        public static bool IsLineupChange(this ActionType value)
        {
            switch (value)
            {
                case ActionType.PinchHitterIn:
                case ActionType.PinchRunner:
                case ActionType.Substitution:
                case ActionType.DefensiveSwitch:
                    return true;
            }
            return false;
        }

        #endregion

        #region RunType
        /// <summary>
        /// For a plain strikeout the result is true whichever side is asked about. A strikeout on a
        /// wild pitch or passed ball counts only for the batter, so runners moving on that play are
        /// not treated as struck out.
        /// </summary>
        public static bool IsStrikeOut(this RunType value, bool batter)
        {
            switch (value)
            {
                case RunType.Strikeout: // batter
                    return true;
                case RunType.StrikeoutWildPitchPassedBall: // batter and maybe runners
                    return batter;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Returns the base (1, 2 or 3) where the player stands, or 0 when absent or when either
        /// argument is null. Bases are checked from first to third and the first match wins.
        /// </summary>
        public static int FindRunnerOnBase(this Source.RunnerConfiguration runners, Source.LineupEntry player, bool matchByBatOrder = true)
        {
            if (runners == null) return 0;
            if (player == null) return 0;

            // Index 0 is left null so that the array index equals the base number and can be
            // returned as is.
            Source.LineupEntry[] boxes = new Source.LineupEntry[] { null, runners.RunnerOn1b, runners.RunnerOn2b, runners.RunnerOn3b };
            for (int i = 1; i < 4; ++i)
            {
                if (boxes[i] == null) continue;

                // Identity is tried before batting order, so an exact player match on a base is
                // found before a teammate who shares the batting slot.
                if (boxes[i].EqualsTo(player, false))
                {
                    return i;
                }

                // A different entry in the same batting slot, such as a pinch runner, still counts
                // as that player unless matchByBatOrder is false. Two entries whose BattingOrder
                // are both 0 also match here.
                if (matchByBatOrder && boxes[i].BattingOrder == player.BattingOrder)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Uses the default batting order matching, so a runner in the player's batting slot also
        /// counts as a match.
        /// </summary>
        public static bool HasRunnerOnBase(this Source.RunnerConfiguration runners, Source.LineupEntry player)
        {
            return runners.FindRunnerOnBase(player) > 0;
        }

        /// <summary>
        /// Two entries are equal when their document Ids match or their game player Ids match. With
        /// considerNullsAsEqual, two null entries are equal; a null and a non-null entry never are.
        /// </summary>
        public static bool EqualsTo(this Source.LineupEntry player, Source.LineupEntry other, bool considerNullsAsEqual)
        {
            if (player == null) return considerNullsAsEqual && other == null;

            // The game player comparison passes false, so two entries that both lack a
            // GamePlayerRef are not equal on that ground alone.
            return player.EqualsAsDocument(other, considerNullsAsEqual) ||
                player.GamePlayerRef.EqualsAsDocument(other?.GamePlayerRef, false);
        }
        /// <summary>
        /// Only Id is compared; Iid is ignored, and two references with null Ids are treated as
        /// equal.
        /// </summary>
        private static bool EqualsAsDocument(this DocumentRef player, DocumentRef other, bool considerNullsAsEqual)
        {
            if (player == null) return considerNullsAsEqual && other == null;

            if (other == null) return false;

            return player.Id == other.Id;
        }

        public static string GetDebugData(this Object dbEntity)
        {
            if (dbEntity is BatballEventEntity entity)
            {
                return $"{entity.GetType().Name} (EventNum {entity.EventNumInGame})";
            }

            return dbEntity.ToString();
        }

        /// <summary>
        /// Returns the nine fielding positions in a fixed order from pitcher to right field,
        /// skipping empty positions, so the result may hold fewer than nine entries.
        /// </summary>
        public static IEnumerable<Source.LineupEntry> AsEnumerable(this Source.DefensiveLineup source)
        {
            return new Source.LineupEntry[] {
                source.Pitcher, source.Catcher, source.FirstBase, source.SecondBase, source.ThirdBase,
                source.ShortStop,source.LeftField, source.CenterField, source.RightField }
                .Where(v => v != null);
        }

        #region ToGameRef
        /// <summary>
        /// Dereferences the teams, competition and league without null checks, so the game must
        /// have all four set. GameNumber, InningsNumber and Labels are left at their defaults.
        /// </summary>
        public static GameRef ToGameRef(this Sport.Game game)
        {
            return new GameRef()
            {
                Id = game.Id,
                Iid = game.Iid,
                AwayTeam = game.AwayTeam.ToTeamRef(),
                HomeTeam = game.HomeTeam.ToTeamRef(),
                Date = game.Date,
                Competition = game.Competition.ToCompetitionRef(),
                League = game.League.ToLeagueRef(),
                SeasonRef = game.Season,
                Phase = game.Phase,
                OpsPhase = game.OpsPhase,
                Status = game.Status
            };
        }
        /// <summary>
        /// The team's full name becomes Name and its short name becomes LegacyName. Conference and
        /// division must not be null.
        /// </summary>
        private static TeamRef ToTeamRef(this Sport.TeamRef team)
        {
            return new TeamRef()
            {
                Id = team.Id,
                Iid = team.Iid,
                Name = team.FullName,
                LegacyName = team.Name,
                NameAbbr = team.Abbr,
                Conference = team.Conference.ToConferenceRef(),
                Division = team.Division.ToDivisionRef()
            };
        }
        private static ConferenceRef ToConferenceRef(this MonikerRef conference)
        {
            return new ConferenceRef()
            {
                Id = conference.Id,
                Iid = conference.Iid,
                Name = conference.Name,
                NameAbbrev = conference.Abbr
            };
        }
        private static DivisionRef ToDivisionRef(this MonikerRef division)
        {
            return new DivisionRef()
            {
                Id = division.Id,
                Iid = division.Iid,
                Name = division.Name,
                NameAbbrev = division.Abbr
            };
        }
        private static CompetitionRef ToCompetitionRef(this BasicMonikerRef competition)
        {
            return new CompetitionRef()
            {
                Id = competition.Id,
                Iid = competition.Iid,
                Name = competition.Name
            };
        }
        private static LeagueRef ToLeagueRef(this MonikerRef league)
        {
            return new LeagueRef()
            {
                Id = league.Id,
                Iid = league.Iid,
                Name = league.Name,
                NameAbbrev = league.Abbr
            };
        }
        #endregion

        public static Source.LineupEntry ToLineupEntry(this Sport.BatballGamePlayer player)
        {
            return new Source.LineupEntry()
            {
                Id = player.Player.Id,
                Iid = player.Player.Iid,
                NameFirst = player.Player.FirstName,
                NameLast = player.Player.LastName,
                Name = player.Player.Name,
                Position = player.Position.ToPosition(player.Sport),
                GamePlayerRef = player.ToGamePlayerRef(),
                Bats = player.Player.Bats,
                Throws = player.Player.Throws,
                JerseyNumber = player.Number,
                BattingOrder = player.BatOrder,
                PositionRef = player.Position
            };
        }

        private static DocumentRef ToGamePlayerRef(this Sport.BatballGamePlayer player)
        {
            return new DocumentRef()
            {
                Id = player.Id,
                Iid = player.Iid
            };
        }

        /// <summary>
        /// A null position maps to DefaultPosition. The sport and Iid checks are applied in order,
        /// and any other Iid is cast directly to the enum. Any exception, for example a null sport,
        /// also falls back to DefaultPosition.
        /// </summary>
        public static LanvaLix.Baseball.Consolidated.Source.Position ToPosition(this MonikerRef position, DocumentRef sport)
        {
            try
            {
                if (position == null)
                {
                    return LanvaLix.Baseball.Consolidated.Source.Position.DefaultPosition;
                }
                if (sport.Id == "570aaedc46c5d11de0f8c0bd" && position.Iid == 0)
                {
                    return LanvaLix.Baseball.Consolidated.Source.Position.None;
                }
                if (sport.Id == "5e1fac20b57e1521c892accb" && position.Iid == 100)
                {
                    return LanvaLix.Baseball.Consolidated.Source.Position.HorseRider;
                }
                // Iid 200 maps to GhostRunner_A for every sport, because this check does not look
                // at the sport.
                if (position.Iid == 200)
                {
                    return LanvaLix.Baseball.Consolidated.Source.Position.GhostRunner_A;
                }

                // A plain cast does not validate the value, so an Iid with no matching member
                // still yields an undefined enum value rather than an exception.
                return (LanvaLix.Baseball.Consolidated.Source.Position)position.Iid;
            }
            catch
            {
                return LanvaLix.Baseball.Consolidated.Source.Position.DefaultPosition;
            }
        }
        #endregion

        #region Video
        /// <summary>
        /// Uses only the first track with the given angle and the first segment of that track.
        /// Returns null when either is missing.
        /// </summary>
        internal static IEnumerable<Pelberia.Baseball.DataContracts.Assets.VideoComponent> GetComponents(this IEnumerable<Source.VideoTrack> videoTracks, LanvaLix.Baseball.Consolidated.Source.VideoCameraAngle angle)
        {
            return videoTracks.FirstOrDefault(t => t.VideoCameraAngle == angle)?.Segments.FirstOrDefault()?.Video.VideoComponents;
        }
        /// <summary>
        /// Takes the first track with the angle, then the first segment whose asset type matches,
        /// then the first variant. Null is returned whenever one of those is absent.
        /// </summary>
        internal static string GetVideoUrl(this IEnumerable<Source.VideoTrack> videoTracks, LanvaLix.Baseball.Consolidated.Source.VideoCameraAngle angle, LanvaLix.Sport.EventAssetType assetType)
        {
            return videoTracks.FirstOrDefault(t => t.VideoCameraAngle == angle)?
                .Segments.FirstOrDefault(s => s.Video.EventAssetType == assetType)?
                .Video.VideoVariants?
                .FirstOrDefault()?.EndpointRelativePath;
        }
        #endregion

        #region IApiEntity
        /// <summary>
        /// True for a null session or a missing sport as well, because only a sport equal to the
        /// compared Id returns false.
        /// </summary>
        public static bool IsBaseball(this Baseball.Practice.PracticeSession session)
        {
            return session?.Sport?.Id != "5e1fac20b57e1521c892accb";
        }
        public static bool IsBaseball(this Sport.Player player)
        {
            return player?.Sport?.Id != "5e1fac20b57e1521c892accb";
        }
        public static bool IsBaseball(this Sport.BatballPlayer player)
        {
            return player?.Sport?.Id != "5e1fac20b57e1521c892accb";
        }
        public static bool IsBaseball(this Sport.BatballTeamRoster roster)
        {
            return roster?.Sport?.Id != "5e1fac20b57e1521c892accb";
        }
        #endregion
        #region Touch
        /// <summary>
        /// A touch is empty only when it has no error and the tagged, received, thrown and fielded
        /// parts are all empty. The touch itself must not be null.
        /// </summary>
        public static bool IsEmpty(this Source.Touch touch)
        {
            if (touch.Error != FieldingError.None) return false;
            if (!touch.Tagged.IsEmpty()) return false;
            if (!touch.Received.IsEmpty()) return false;
            if (!touch.Thrown.IsEmpty()) return false;
            if (!touch.Fielded.IsEmpty()) return false;
            return true;
        }
        private static bool IsEmpty(this Source.Tagged tagged)
        {
            return (tagged == null || tagged.Type == TaggedType.None);
        }
        private static bool IsEmpty(this Source.Received received)
        {
            // A null receive list, an empty list, or a list that holds only None counts as empty.
            return (received?.ReceiveTypes == null || received.ReceiveTypes.All(rt => rt == ReceiveType.None));
        }
        private static bool IsEmpty(this Source.Thrown thrown)
        {
            if (thrown == null) return true;
            // The comparison with true treats a null list the same as a list that holds only
            // default values.
            if (thrown.ThrowTypes?.Any(tt => tt != ThrowType.Unknown) == true) return false;
            if (thrown.LegacyThrowAccuracies?.Any(lta => lta != ThrowAccuracy.Unknown) == true) return false;
            if (thrown.PickOffAttemptThrowType != PickOffAttemptThrowType.None) return false;
            return true;
        }
        private static bool IsEmpty(this Source.Fielded fielded)
        {
            if (fielded == null) return true;
            // A null movement or extra effort counts as empty. Cutoff counts only when it is
            // explicitly true.
            if (fielded.Movement != null && !fielded.Movement.IsEmpty()) return false;
            if (fielded.ExtraEffort != null && !fielded.ExtraEffort.IsEmpty()) return false;
            if (fielded.Type != FieldingType.Unknown) return false;
            if (fielded.Cutoff.HasValue && fielded.Cutoff.Value) return false;
            return true;
        }
        private static bool IsEmpty(this Source.FieldedMovement fm)
        {
            return (!fm.Comebacker && !fm.MovingIn && !fm.MovingBack && !fm.MovingLeft && !fm.MovingRight);
        }
        private static bool IsEmpty(this Source.FieldedExtraEffort fee)
        {
            return (!fee.Barehanded && !fee.Diving && !fee.Jumping && !fee.Lunging && !fee.Sliding);
        }
        #endregion
    }

    public class GameRef : DocumentRef
    {
        public TeamRef AwayTeam { get; set; }
        public TeamRef HomeTeam { get; set; }
        public DateTime Date { get; set; }
        public int GameNumber { get; set; }
        public LeagueRef League { get; set; }
        public CompetitionRef Competition { get; set; }
        public BasicMonikerRef SeasonRef { get; set; }
        public LoggingPhase Phase { get; set; }
        public OpsPhase OpsPhase { get; set; }
        public int InningsNumber { get; set; }
        public GameStatus Status { get; set; }
        public List<Baseball.Practice.TrainingWorkoutLabel> Labels { get; set; }
    }

    public class LeagueRef : DocumentRef
    {
        public string Name { get; set; }
        public string NameAbbrev { get; set; }
    }

    public class MonikerRef : DocumentRef
    {
        public string Name { get; set; }
        public string Abbr { get; set; }
    }

    public class OwnerRef : DocumentRef
    {
        public DocumentRef Team { get; set; }
    }

    public class TeamRef : DocumentRef
    {
        public string Name { get; set; }
        public DivisionRef Division { get; set; }
        public ConferenceRef Conference { get; set; }
        public string NameAbbr { get; set; }
        public string LegacyName { get; set; }
    }
}
namespace Pelberia.Baseball.DataContracts.Sport
{
    public class PracticeCoach : Player { }
    public class PracticeMachine : Player { }

    /// <summary>
    /// Player entry for a single game event. It holds its own batting order, number and frozen
    /// position, separate from the roster.
    /// </summary>
    public class BaseballEventPlayer : DocumentRef
    {
        /// <summary>
        /// Reference to the player in the team roster
        /// </summary>
        public PlayerRef Player { get; set; }

        /// <summary>
        /// Batting Order of the player in the lineup
        /// </summary>
        public int BatOrder { get; set; }

        /// <summary>
        /// Frozen position of the player (derived from roster at time of game add) 
        /// </summary>
        public MonikerRef Position { get; set; }

        /// <summary>
        /// The number the player has for this game in the lineup
        /// </summary>
        public int? Number { get; set; }
        public bool PinchHitter { get; set; }
        public bool PinchRunner { get; set; }
        public bool CourtesyRunner { get; set; }
    }

    public class BatballGamePlayer : GamePlayer<BatballPlayer>
    {
        /// <summary>
        /// Starting lineup, Defensive or Offensive
        /// </summary>
        public BaseballLineupType Lineup { get; set; }

        /// <summary>
        /// The number the player had for this game in this lineup
        /// </summary>
        public int? Number { get; set; }

        /// <summary>
        /// Batting Order of the player in the lineup
        /// </summary>
        public int BatOrder { get; set; }

        /// <summary>
        /// Actual position of the player in the lineup (this could be different from the default player position)
        /// </summary>
        public MonikerRef Position { get; set; }

        /// <summary>
        /// Non-standard position in the lineup, such as "Runner, Designated"
        /// </summary>
        public MonikerRef CustomPosition { get; set; }

        /// <summary>
        /// if this player is a Runner created by the logger and therefore only valid for this game.
        /// </summary>
        public bool LoggerCreated { get; set; }
    }

    public class BaseballGameUmpire : GamePlayer<Referee>
    {
        /// <summary>
        /// The umpire's role for this game, there can only be 1 home plate umpire, but the other three can be "Field x" without restriction on how may we have of each.
        /// </summary>
        public Position Position { get; set; }
    }

    public class BatballPlayer : Player
    {
        public LeftRight Bats { get; set; }
        public LeftRight Throws { get; set; }
        public SourceInfo SourceInfo { get; set; }
    }

    public class BatballTeamRoster : TeamRoster<BatballPlayer>
    {
        public Boolean IsTemp { get; set; }

    }

    public class Boxscore : ApiEntity
    {
        public int AwayScore { get; set; }
        public int HomeScore { get; set; }
    }

    public class Boxscore<T> : Boxscore where T : PlayerGameBoxscore
    {
        #region Public Properties

        public List<T> Players { get; set; }

        #endregion
    }

    public class Competition : ApiEntity
    {
        public String Name { get; set; }
    }

    public class Conference : ApiEntity
    {
        public String Abbreviation { get; set; }
        public String Name { get; set; }
        public MonikerRef League { get; set; }
    }

    public class Division : ApiEntity
    {
        public String Name { get; set; }
        public String Abbreviation { get; set; }
        public MonikerRef Conference { get; set; }
        public MonikerRef League { get; set; }
    }

    public class ExternalSourceId
    {
        public ExternalSourceType Type { get; set; }

        public String Value { get; set; }
        public DateTime Updated { get; set; }
    }

    public class Game : ApiEntity
    {
        public UInt32 Ids { get; set; }
        public TeamRef AwayTeam { get; set; }
        public Int32 AwayScore { get; set; }
        public BasicMonikerRef Competition { get; set; }
        public TeamRef HomeTeam { get; set; }
        public Int32 HomeScore { get; set; }
        public DateTime Date { get; set; }
        public DateTime Utc { get; set; }
        public MonikerRef League { get; set; }
        public String Name { get; set; }
        public BasicMonikerRef Season { get; set; }
        public String TimeZone { get; set; }
        public BasicMonikerRef Venue { get; set; }
        public GameStatus Status { get; set; }
        public DocumentRef LinkedGame { get; set; }
        public DateTime? LogDate { get; set; }
        public LoggingPhase Phase { get; set; }
        public OpsPhase OpsPhase { get; set; }

		public Boolean IsTrainingGame { get; set; }
		public DocumentRef Sport { get; set; }

		/// <summary>
		/// Denotes where the source video is located for a given game.
		/// </summary>
		public VideoSource VideoSource { get; set; }
		public String Comment { get; set; }

    }

    public class GamePlayer : ApiEntity
    {
        public GameRef Game { get; set; }
        public Boolean? IsHome { get; set; }
        public DocumentRef Sport { get; set; }
    }

    public class GamePlayer<T> : GamePlayer
        where T : IPlayer
    {
        public T Player { get; set; }
    }

    public class GameRef : DocumentRef
    {
        public TeamRef AwayTeam { get; set; }
        public BasicMonikerRef Competition { get; set; }
        public DateTime Date { get; set; }
        public TeamRef HomeTeam { get; set; }
        public MonikerRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public LoggingPhase Phase { get; set; }
        public OpsPhase OpsPhase { get; set; }
    }

    public class League : ApiEntity
    {
        public String Name { get; set; }
        public String Abbreviation { get; set; }
    }

    public class Player : ApiEntity, IPlayer, IDocument
    {
        public String Name { get; set; }
        public DateTime BirthDate { get; set; }
        public String FirstName { get; set; }
        public Int32 Height { get; set; }
        public String LastName { get; set; }
        public DocumentRef Sport { get; set; }
        public Int32 Weight { get; set; }
        public MonikerRef DefaultPosition { get; set; }
        public String BirthPlace { get; set; }
        public String HomeTown { get; set; }
        public String HomeState { get; set; }
        public BasicMonikerRef CountryOfOrigin { get; set; }
        public List<ExternalSourceId> ExternalSourceIds { get; set; }

        /// <summary>
        /// Number given to the player independent of the team (if applicable)
        /// </summary>
        public int? Number { get; set; }
    }

    public class PlayerGameBoxscore
    {
        public Player Player { get; set; }
        public bool IsHome { get; set; }
    }

    public class PlayerRef : BasicMonikerRef, IPlayer, IDocument
    {
        public String FirstName { get; set; }
        public String LastName { get; set; }
    }

    public class Position : ApiEntity { }
    public class Referee : Player { }

    public class Season : ApiEntity
    {
        public String Name { get; set; }
        public MonikerRef League { get; set; }

    }

    public class SourceInfo
    {
        public String SourceTeamId{ get; set; }
        public String SourceTeamName { get; set; }
        public String SourceId { get; set; }
    }

    public class TeamRef : MonikerRef
    {
        public string FullName { get; set; }
        public MonikerRef Conference { get; set; }
        public MonikerRef Division { get; set; }

        /// <summary>
        /// Converts a full team document into a reference and maps Abbreviation to Abbr. A null
        /// document gives a null reference.
        /// </summary>
        public static implicit operator TeamRef(Team document)
        {
            if (document == null) return null;
            return new TeamRef()
            {
                Id = document.Id,
                Iid = document.Iid,
                Name = document.Name,
                FullName = document.FullName,
                Abbr = document.Abbreviation,
                Conference = document.Conference,
                Division = document.Division
            };
        }
    }
    public class Team : ApiEntity
    {
        public String Name { get; set; }
        public String Abbreviation { get; set; }
        public String FullName { get; set; }
        public MonikerRef Division { get; set; }
        public MonikerRef Conference { get; set; }
        public MonikerRef League { get; set; }
        public DocumentRef Sport { get; set; }

        public List<ExternalSourceId> ExternalSourceIds { get; set; }

        public SourceInfo SourceInfo { get; set; }
    }

    public class TeamRoster : ApiEntity
    {
        public TeamRef Team { get; set; }
        public MonikerRef Position { get; set; }
        public int? Number { get; set; }
        public MonikerRef League { get; set; }
        public DocumentRef Sport { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public Boolean IsLatest { get; set; }
    }

    public class TeamRoster<T> : TeamRoster
        where T : Player
    {
        public T Player { get; set; }
    }

    public class Venue : ApiEntity
    {
        public String Name { get; set; }
        public String Location { get; set; }
    }

}

namespace Pelberia.Baseball.DataContracts.Source
{
    public class BatterInfo
    {
        public LeftRight BattingSide { get; set; }
        public HandPosition Hands { get; set; }
        public BatterLegKick Step { get; set; }
        public SwingType SwingType { get; set; }
        public Boolean Stride { get; set; }
        public Stride LegacyStride { get; set; }
        public BuntType BuntType { get; set; }
        [Obsolete("Set SwingType.CheckSwing instead.")]
        public Boolean CheckSwing { get; set; }
    }
}
