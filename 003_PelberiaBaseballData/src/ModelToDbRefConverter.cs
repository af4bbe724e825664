/*
 * Builds lightweight reference objects from the domain models of games, teams, leagues, seasons,
 * competitions and users, and also turns full API game objects into game references. CreateGameRef
 * is the main entry point: it calls the smaller helpers, and CreateTeamRef in turn nests
 * conference and division references. The helpers are pure static functions with no shared state,
 * so they can be called in any order. The Api-to-ref overloads copy fields straight across, and
 * the general overload hands baseball games to the baseball-specific one.
 */
using System;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using _BaseballGameRefModel = LanvaLix.Sport.Baseball.BaseballGameRef;
using _BasicMonikerRefModel = LanvaLix.BasicMonikerRef;
using _MonikerRefModel = LanvaLix.MonikerRef;
using _TeamRefModel = LanvaLix.Sport.TeamRef;
using _SportRefDb = LanvaLix.DocumentRef;
using _UserRefModel = LanvaLix.Security.UserRef;

namespace Pelberia.Baseball.Data
{
    public static class ModelToDbRefConverter
    {
        #region Model => Api Game Ref Conversion Methods

        /// <summary>
        /// The game's composite id is split into its Id and Iid parts. HomeTeam.Team and
        /// Season.League are always dereferenced, so the game must have a home team and a season,
        /// even though CreateSeasonRef itself accepts null. AwayTeam.Team is read only when the
        /// away team is kept.
        /// </summary>
        public static _BaseballGameRefModel CreateGameRef(this IReadOnlyGame game)
        {
            // A null game gives a null ref rather than an exception, so callers can pass optional
            // games through.
            if (game == null) return null;

            // We will not save the AwayTeamRef in our practice games for right now to avoid issues with teamroster retrieval when new Practices are created, or teamroster is being changed.
            var isPracticeGameWithNoAwayTeam = game is PracticeSession && !game.IsPracticeSessionOfType(PracticeSessionType.SimGame);

            // Away team is left null only for practice sessions whose type is not SimGame;
            // ordinary games and simulated games between two teams always carry both teams.
            return new _BaseballGameRefModel
            {
                Id = game.Id.Id,
                Iid = game.Id.Iid,
                DoubleHeader = (int)game.DoubleHeader,
                InningsNumber = game.ScheduledInningsCount,
                // Base Game Properties
                Date = ConvertDate(game.Date),
                AwayTeam = isPracticeGameWithNoAwayTeam ? null : CreateTeamRef(game.AwayTeam.Team),
                Competition = CreateCompetitionRef(game.Competition),
                HomeTeam = CreateTeamRef(game.HomeTeam.Team),
                League = CreateLeagueRef(game.Season.League),
                Season = CreateSeasonRef(game.Season),
            };
        }

        #endregion

        #region Model => Api Ref Conversion Methods

        /// <summary>
        /// Keeps only the calendar day and labels it UTC without shifting the clock. For example,
        /// 23:30 local time on the 5th becomes 00:00 UTC on the 5th, not the 6th.
        /// </summary>
        public static DateTime ConvertDate(DateTime date) => new DateTime(date.Year, date.Month, date.Day, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Unlike the other helpers, this one has no null check. It reads team.Division.Conference,
        /// so the team and its Division must be non-null, while a null Conference just yields a
        /// null Conference ref. Name is filled from ShortName, and FullName is stored separately.
        /// </summary>
        public static _TeamRefModel CreateTeamRef(Team team) => new _TeamRefModel
        {
            Id = team.Id.Id,
            Iid = team.Id.Iid,
            Name = team.ShortName,
            FullName = team.FullName,
            Abbr = team.Abbreviation,
            Conference = CreateConferenceRef(team.Division.Conference),
            Division = CreateDivisionRef(team.Division),
        };

        /// <summary>
        /// Competitions and seasons use the basic moniker shape, which has no abbreviation.
        /// Leagues, conferences and divisions use the fuller moniker shape with Abbr.
        /// </summary>
        public static _BasicMonikerRefModel CreateCompetitionRef(Competition competition)
            => competition == null
                ? null
                : new _BasicMonikerRefModel
                {
                    Id = competition.Id.Id,
                    Iid = competition.Id.Iid,
                    Name = competition.Name,
                };

        public static _BasicMonikerRefModel CreateSeasonRef(Season season)
            => season == null
                ? null
                : new _BasicMonikerRefModel
                {
                    Id = season.Id.Id,
                    Iid = season.Id.Iid,
                    Name = season.Name,
                };

        public static _MonikerRefModel CreateLeagueRef(League league)
            => league == null
                ? null
                : new _MonikerRefModel
                {
                    Id = league.Id.Id,
                    Iid = league.Id.Iid,
                    Name = league.Name,
                    Abbr = league.Abbreviation
                };

        public static _MonikerRefModel CreateConferenceRef(Conference conference)
            => conference == null
                ? null
                : new _MonikerRefModel
                {
                    Id = conference.Id.Id,
                    Iid = conference.Id.Iid,
                    Name = conference.Name,
                    Abbr = conference.Abbreviation
                };

        public static _MonikerRefModel CreateDivisionRef(Division division)
            => division == null
               ? null
                : new _MonikerRefModel
                {
                    Id = division.Id.Id,
                    Iid = division.Id.Iid,
                    Name = division.Name,
                    Abbr = division.Abbreviation
                };

        /// <summary>
        /// Returns a DocumentRef class for Game's Sport.
        /// </summary>
        /// <param name="isBaseball">Flag which determines whether game is associated with baseball or softball.</param>
        public static _SportRefDb CreateSportRef(bool isBaseball)
        {
            // The id string and the numeric Iid are picked from the same flag, so the two halves
            // of the sport reference always match.
            string sportId = isBaseball ? "570aaedc46c5d11de0f8c0bd" : "5e1fac20b57e1521c892accb";
            uint sportIid = isBaseball ? 2u : 10u;

            return new _SportRefDb { Id = sportId, Iid = sportIid };
        }

        #endregion

        #region User Ref Conversion Methods

        /// <summary>
        /// The user's Id is set through a string conversion of the whole id value, while Iid and
        /// Userid both take the same Iid. The nested team ref carries only identifiers, so no team,
        /// division or conference lookup is needed.
        /// </summary>
        public static _UserRefModel CreateUserRef(User user)
            => user == null
                ? null
                : new _UserRefModel
                {
                    Id = (string)user.Id,
                    Iid = user.Id.Iid,

                    // Name
                    First = user.FirstName,
                    Last = user.LastName,
                    Userid = user.Id.Iid,
                    Username = user.Username,

                    // Team
                    Team = new _TeamRefModel
                    {
                        Id = user.TeamId.Id,
                        Iid = user.TeamId.Iid,
                    },
                };

        #endregion

        #region Api => Read-Only Ref Conversion Methods

        /// <summary>
        /// Copies every field one for one, including the baseball-only DoubleHeader, InningsNumber
        /// and IsPracticeGame. No date normalisation is applied here, unlike CreateGameRef.
        /// </summary>
        public static LanvaLix.Sport.Baseball.BaseballGameRef ToGameRef(this LanvaLix.Sport.Baseball.BaseballGame game)
            => game == null
                ? null
                : new LanvaLix.Sport.Baseball.BaseballGameRef
                {
                    Id = game.Id,
                    Iid = game.Iid,
                    AwayTeam = game.AwayTeam,
                    HomeTeam = game.HomeTeam,
                    Competition = game.Competition,
                    Date = game.Date,
                    League = game.League,
                    Season = game.Season,
                    OpsPhase = game.OpsPhase,
                    IsTrainingGame = game.IsTrainingGame,
                    Phase = game.Phase,
                    DoubleHeader = game.DoubleHeader,
                    InningsNumber = game.InningsNumber,
                    IsPracticeGame = game.IsPracticeGame,
                };

        /// <summary>
        /// The runtime type check sends baseball games to the overload above so that their
        /// baseball-only fields are kept. The explicit cast matters: without it, overload
        /// resolution would pick this same method again and it would call itself forever. Any other
        /// game gets a plain GameRef with only the common fields.
        /// </summary>
        public static LanvaLix.Sport.GameRef ToGameRef(this LanvaLix.Sport.Game game)
            => game == null
                ? null
                : (game is LanvaLix.Sport.Baseball.BaseballGame
                    ? ToGameRef((LanvaLix.Sport.Baseball.BaseballGame)game)
                    : new LanvaLix.Sport.GameRef
                    {
                        Id = game.Id,
                        Iid = game.Iid,
                        AwayTeam = game.AwayTeam,
                        HomeTeam = game.HomeTeam,
                        Competition = game.Competition,
                        Date = game.Date,
                        League = game.League,
                        Season = game.Season,
                        OpsPhase = game.OpsPhase,
                        IsTrainingGame = game.IsTrainingGame,
                        Phase = game.Phase
                    });

        #endregion
    }
}
