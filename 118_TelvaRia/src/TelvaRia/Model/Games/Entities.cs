/*
 * Holds the game-data entities: leagues with their period lengths, seasons, conferences,
 * divisions, competitions, teams, players, games, customer tags and possession events, each built
 * on Entity with an id. Most values are set once in constructors; Player's fields and Team.Owner
 * are the settable exceptions. Some links are objects, as with Season.League and
 * Division.Conference, while Game holds only the ids of its season and league. Conference,
 * Division, Competition and Team keep shared "All" instances with EntityId.Empty, which the
 * filters use as the catch-all choice.
 */
using System;
using System.Collections.Generic;

namespace TelvaRia.Model.Games
{
    /// <summary>
    /// A league; LeaguePeriods holds its period lengths per season (Season 0 for any season).
    /// </summary>
    public class League : Entity
    {
        /// <summary>
        /// leaguePeriods is optional; a null is replaced by an empty array, so LeaguePeriods is
        /// never null for readers.
        /// </summary>
        public League(EntityId id, string name, string abbreviation, IReadOnlyCollection<LeaguePeriodInfo> leaguePeriods = null)
            : base(id)
        {
            Name = name;
            Abbreviation = abbreviation;
            LeaguePeriods = leaguePeriods ?? Array.Empty<LeaguePeriodInfo>();
        }

        public string Name { get; }
        public string Abbreviation { get; }
        public IReadOnlyCollection<LeaguePeriodInfo> LeaguePeriods { get; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// Period lengths of a league in one season: regular periods and overtime.
    /// </summary>
    public class LeaguePeriodInfo
    {
        /// <summary>
        /// The arguments come in the order overtime minutes, regular-period minutes, regular-period
        /// count, season; (5, 12, 4, 2023) is four 12-minute periods with 5-minute overtimes for
        /// season 2023.
        /// </summary>
        public LeaguePeriodInfo(int minPeriodEndTime, int minPeriodRp, int numberPeriodRp, int season)
        {
            MinPeriodEndTime = minPeriodEndTime;
            MinPeriodRp = minPeriodRp;
            NumberPeriodRp = numberPeriodRp;
            Season = season;
        }

        /// <summary>Minutes of an overtime period.</summary>
        public int MinPeriodEndTime { get; }
        /// <summary>Minutes of a regular period.</summary>
        public int MinPeriodRp { get; }
        /// <summary>Number of regular periods.</summary>
        public int NumberPeriodRp { get; }
        public int Season { get; }
    }

    public class Season : Entity
    {
        /// <summary>
        /// Unlike Game, a season keeps its League object, not just the league id.
        /// </summary>
        public Season(EntityId id, string name, League league) : base(id)
        {
            Name = name;
            League = league;
        }

        public string Name { get; }
        public League League { get; }

        /// <summary>The year the season starts in, read from its name ("2023-24" is 2023); 0 when the name holds none.</summary>
        public int Year => Name == null ? 0 : int.TryParse(System.Text.RegularExpressions.Regex.Match(Name, @"\d{4}").Value, out var year) ? year : 0;

        public override string ToString() => Name;
    }

    public class Conference : Entity
    {
        /// <summary>The "all conferences" choice of the filters.</summary>
        public static readonly Conference All = new Conference(EntityId.Empty, "All Conferences", null, null);

        /// <summary>
        /// Conference.All is built with null abbreviation and league, so code reading All.League
        /// gets null.
        /// </summary>
        public Conference(EntityId id, string name, string abbreviation, League league) : base(id)
        {
            Name = name;
            Abbreviation = abbreviation;
            League = league;
        }

        public string Name { get; }
        public string Abbreviation { get; }
        public League League { get; }

        public override string ToString() => Name;
    }

    public class Division : Entity
    {
        /// <summary>The "all divisions" choice of the filters.</summary>
        public static readonly Division All = new Division(EntityId.Empty, "All Divisions", null, null);

        /// <summary>
        /// Division.All has a null conference, which in turn makes its League null.
        /// </summary>
        public Division(EntityId id, string name, string abbreviation, Conference conference) : base(id)
        {
            Name = name;
            Abbreviation = abbreviation;
            Conference = conference;
        }

        public string Name { get; }
        public string Abbreviation { get; }
        public Conference Conference { get; }
        /// <summary>
        /// Derived through the conference rather than stored, so it is null whenever Conference is
        /// null, as for Division.All.
        /// </summary>
        public League League => Conference?.League;

        public override string ToString() => Name;
    }

    public class Competition : Entity
    {
        /// <summary>The "all competitions" choice of the filters.</summary>
        public static readonly Competition All = new Competition(EntityId.Empty, "All Competitions");

        /// <summary>Regular season and playoffs together (offered for NBA leagues).</summary>
        public static readonly Competition RegularPlusPlayoffs = new Competition(new EntityId("RegularPlusPlayoffs", 0), "Regular + Playoffs");

        /// <summary>
        /// Only an id and a name; the two shared instances above are made through this same
        /// constructor.
        /// </summary>
        public Competition(EntityId id, string name) : base(id)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The shared choices compare by reference: their ids are not server ids.
        /// </summary>
        public override bool Equals(Entity other) =>
            ReferenceEquals(this, All) || ReferenceEquals(this, RegularPlusPlayoffs) || ReferenceEquals(other, All) || ReferenceEquals(other, RegularPlusPlayoffs)
                ? ReferenceEquals(this, other)
                : base.Equals(other);

        /// <summary>
        /// Hashing stays with Entity. Two competitions Equals calls equal are either the same
        /// object or equal under base.Equals, so their hashes agree. A server competition that
        /// happens to carry EntityId.Empty is still not equal to All, because All only equals
        /// itself.
        /// </summary>
        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => Name;
    }

    public class Team : Entity
    {
        /// <summary>The "all teams" choice of the filters.</summary>
        public static readonly Team All = new Team(EntityId.Empty, "All Teams", "All Teams", null, null, null, null);

        /// <summary>
        /// Team.All passes "All Teams" as both full name and name and null for league, division and
        /// conference.
        /// </summary>
        public Team(EntityId id, string fullName, string name, string abbreviation, League league, Division division, Conference conference)
            : base(id)
        {
            FullName = fullName;
            Name = name;
            Abbreviation = abbreviation;
            League = league;
            Division = division;
            Conference = conference;
        }

        public string FullName { get; }
        public string Name { get; }
        public string Abbreviation { get; }
        public League League { get; }
        public Division Division { get; }
        public Conference Conference { get; }

        /// <summary>The user and team that own the team's record (empty when the API gives none).</summary>
        public Pelberia.Baseball.Model.Games.OwnerInfo Owner { get; set; }

        /// <summary>
        /// Team shows its full name, unlike most types here, which show Name.
        /// </summary>
        public override string ToString() => FullName;
    }

    /// <summary>
    /// A team as it played in one game.
    /// </summary>
    public class GameTeam : Entity
    {
        /// <summary>
        /// The game-level team carries no abbreviation or league, only the division and conference
        /// it played in.
        /// </summary>
        public GameTeam(EntityId id, string name, Division division, Conference conference) : base(id)
        {
            Name = name;
            Division = division;
            Conference = conference;
        }

        public string Name { get; }
        /// <summary>
        /// Lets GameTeam be read through FullName the same way as Team.
        /// </summary>
        public string FullName => Name;
        public Division Division { get; }
        public Conference Conference { get; }

        public override string ToString() => Name;
    }

    public class Player : Entity
    {
        /// <summary>
        /// Only the id is required; names, number and team are set afterwards through the
        /// properties.
        /// </summary>
        public Player(EntityId id) : base(id)
        {
        }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Number feeds PlayerNumberName, which adds an extra space after a one-digit number. 7
        /// gives "#7  Ann Lee", 23 gives "#23 Ann Lee", and with both names null the result is just
        /// "7".
        /// </summary>
        public int Number { get; set; }
        public Team Team { get; set; }

        /// <summary>"#7  Ann Lee": jersey number, then first and last name.</summary>
        public string PlayerNumberName => FirstName == null && LastName == null
            ? Number.ToString()
            : "#" + (Number > 9 ? Number.ToString() : Number + " ") + " " + (!string.IsNullOrEmpty(FirstName) ? FirstName + " " : "") + LastName;

        /// <summary>
        /// With Name null, the text falls back to "First Last"; if both parts are null too, it is a
        /// single space.
        /// </summary>
        public override string ToString() => Name ?? $"{FirstName} {LastName}";
    }

    public class Game : Entity
    {
        /// <summary>
        /// The home team comes before the competition and the away team after it, so positional
        /// callers must keep that order. Everything from linkedGameId onward is optional.
        /// </summary>
        public Game(EntityId id, EntityId seasonId, EntityId leagueId, DateTime date, GameTeam homeGameTeam, BasicMoniker competition,
            GameTeam awayGameTeam, LoggingPhase phase, EntityId linkedGameId = default, GameStatus status = GameStatus.None,
            EntityId venueId = default, string timeZone = null, EntityId sportId = default, string name = null, DateTime? logDate = null,
            int homeScore = 0, int awayScore = 0, DateTime utc = default)
            : base(id)
        {
            // Season and League are stored as ids; resolving them to Season or League objects is
            // left to the caller.
            Season = seasonId;
            League = leagueId;
            Date = date;
            HomeTeam = homeGameTeam;
            Competition = competition;
            AwayTeam = awayGameTeam;
            Phase = phase;
            LinkedGameId = linkedGameId;
            Status = status;
            VenueId = venueId;
            TimeZone = timeZone;
            SportId = sportId;
            Name = name;
            LogDate = logDate;
            HomeScore = homeScore;
            AwayScore = awayScore;
            Utc = utc;
        }

        public EntityId Season { get; }
        public EntityId League { get; }
        public DateTime Date { get; }
        public GameTeam HomeTeam { get; }
        public GameTeam AwayTeam { get; }
        public BasicMoniker Competition { get; }
        public LoggingPhase Phase { get; }
        public EntityId LinkedGameId { get; }
        public GameStatus Status { get; }
        public EntityId VenueId { get; }
        public string TimeZone { get; }
        public EntityId SportId { get; }
        public string Name { get; }
        public DateTime? LogDate { get; }
        public int HomeScore { get; }
        public int AwayScore { get; }
        public DateTime Utc { get; }

        /// <summary>
        /// With no Name, it writes "Away @ Home"; a null team leaves its side empty, for example "
        /// @ Lakers".
        /// </summary>
        public override string ToString() => Name ?? $"{AwayTeam?.Name} @ {HomeTeam?.Name}";
    }

    /// <summary>
    /// A user's tag on one possession event of a game.
    /// </summary>
    public class CustomerTag : Entity
    {
        /// <summary>
        /// eventIid is stored as PossessionId, and the season, league and team ids arrive as
        /// strings, not EntityId like gameId.
        /// </summary>
        public CustomerTag(EntityId id, string text, uint eventIid, string seasonId, string leagueId, string awayTeamId, string homeTeamId,
            EntityId gameId, DateTime gameDate, User user, DateTime updated)
            : base(id)
        {
            Text = text;
            PossessionId = eventIid;
            SeasonId = seasonId;
            LeagueId = leagueId;
            AwayTeamId = awayTeamId;
            HomeTeamId = homeTeamId;
            GameId = gameId;
            GameDate = gameDate;
            User = user;
            Updated = updated;
        }

        public string Text { get; }
        public uint PossessionId { get; }
        public string SeasonId { get; }
        public string LeagueId { get; }
        public string AwayTeamId { get; }
        public string HomeTeamId { get; }
        public EntityId GameId { get; }
        public DateTime GameDate { get; }
        public User User { get; }
        public DateTime Updated { get; }

        public override string ToString() => Text;
    }

    /// <summary>
    /// One possession of a game: its event number, the offense and defense teams, free throws
    /// made, the index of the block it descends from (Bdidx), its plays and the ball handler.
    /// </summary>
    public class PossessionEvent : Entity
    {
        /// <summary>
        /// Offense, defense and ball handler are ids, not team or player objects, while the game is
        /// kept as an object.
        /// </summary>
        public PossessionEvent(EntityId id, int eventNum, Game game, EntityId offense, EntityId defense, int ftMade, int bdidx,
            IReadOnlyList<int> plays, EntityId bPlayer)
            : base(id)
        {
            EventNum = eventNum;
            Game = game;
            Offense = offense;
            Defense = defense;
            FtMade = ftMade;
            Bdidx = bdidx;
            // A null plays list becomes an empty array, so Plays can be enumerated without a null
            // check.
            Plays = plays ?? Array.Empty<int>();
            BPlayer = bPlayer;
        }

        public int EventNum { get; }
        public Game Game { get; }
        public EntityId Offense { get; }
        public EntityId Defense { get; }
        public int FtMade { get; }
        public int Bdidx { get; }
        public IReadOnlyList<int> Plays { get; }
        public EntityId BPlayer { get; }
    }
}
