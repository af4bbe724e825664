/*
 * Builds lightweight reference objects from model entities: games, teams, competitions, seasons,
 * leagues, conferences, divisions and users. Each carries the Id/Iid pair and a few display
 * fields. CreateGameRef composes the team, competition, league and season creators into one game
 * reference. Most creators return null for null input, but CreateTeamRef does not check. The two
 * ToGameRef overloads copy reference fields from game objects, and the generic one hands baseball
 * games to the baseball overload so their extra fields are kept.
 */
#region Using Directives
using System;

using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using LanvaLix;
using LanvaLix.Baseball.Source;
using LanvaLix.Games;
using LanvaLix.Practice;
using LanvaLix.Sport.Baseball;
using LanvaLix.Sport.Git;
using LanvaLix.Sport.Templates;
using LanvaLix.Sport.Trainings;
using LanvaLix.Stats;
using LanvaLix.Stats.Batting;
using LanvaLix.Stats.Pitching;
using LanvaLix.Stats.Source;
using LanvaLix.Pdb;
using Pelberia.Common;
using LanvaLix.Common.Rules;
using Pelberia.Common.Security;
using Pelberia.Logger;
using Pelberia.Model;
using LanvaLix.Assets.Consolidated;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Source.Video;
using LanvaLix.Baseball.Consolidated.Source.Video;
using LanvaLix.Baseball.Practice;
using LanvaLix.Indexers;
using LanvaLix.Sport.Consolidated;
using LanvaLix.Sport.Consolidated.Team;
using LanvaLix.Sport.Templates.Consolidated;
using LanvaLix.Stats.Batting.Consolidated;
using LanvaLix.Stats.Consolidated;
using LanvaLix.Stats.Fielding.Consolidated;
using LanvaLix.Stats.Fielding;
using LanvaLix.Stats.Pitching.Consolidated;
using LanvaLix.Sport.Emails;
using LanvaLix.Sport.Documents.Reports;
using LanvaLix.Sport.Documents;
using LanvaLix.Sport.Templates.Saint4;
using LanvaLix.Baseball.Stats.Source;
using LanvaLix.Baseball.Stats.Consolidated;
using LanvaLix.Research.Notes;
using LanvaLix.Baseball.Game.Github;
using Pelberia.Infrastructure.DataAccess.Validation;
using Pelberia.Protocol.Model;
using Pelberia.Model.Emails;
#endregion
namespace Pelberia.Baseball.Data
{
    public static class ModelToDbRefConverter
    {
        /// <summary>
        /// AwayTeam is filled unless the game is a GameRecord that is not an External practice
        /// session; the whole || expression is the ternary's condition. The home team and
        /// game.Season are dereferenced before any null check, so both must be present.
        /// </summary>
        public static BaseballGameRef CreateGameRef(this IReadOnlyGame game)
        {
            if (game == null)
                return null;

            var result = new BaseballGameRef
            {
                Id = game.Id.Id,
                Iid = game.Id.Iid,
                DoubleHeader = (int)game.DoubleHeader,
                InningsNumber = game.ScheduledInningsCount,
                Date = ConvertDate(game.Date),
                AwayTeam = game.AggregateRootType != AggregateRootType.GameRecord || game.IsPracticeSessionOfType(PracticeSessionType.External) ? CreateTeamRef(game.AwayTeam.Team) : null,
                Competition = CreateCompetitionRef(game.Competition),
                HomeTeam = CreateTeamRef(game.HomeTeam.Team),
                League = CreateLeagueRef(game.Season.League),
                Season = CreateSeasonRef(game.Season)
            };

            return result;
        }

        /// <summary>
        /// Keeps only the calendar date and marks it UTC without converting time zones. An 18:30
        /// local time becomes 00:00 UTC on the same day.
        /// </summary>
        public static DateTime ConvertDate(DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, 0, 0, 0, DateTimeKind.Utc);
        }

        /// <summary>
        /// There is no null check here: team and team.Division must both be non-null, while a null
        /// Conference gives a null Conference reference. Name takes the short name, and FullName
        /// takes the full one.
        /// </summary>
        public static LanvaLix.Sport.TeamRef CreateTeamRef(Team team)
        {
            var result = new LanvaLix.Sport.TeamRef
            {
                Id = team.Id.Id,
                Iid = team.Id.Iid,
                Name = team.ShortName,
                FullName = team.FullName,
                Abbr = team.Abbreviation,
                Conference = CreateConferenceRef(team.Division.Conference),
                Division = CreateDivisionRef(team.Division),
            };
            return result;
        }

        /// <summary>
        /// Competition and season references carry no abbreviation, so they use BasicMonikerRef
        /// rather than MonikerRef.
        /// </summary>
        public static BasicMonikerRef CreateCompetitionRef(Competition competition)
        {
            if (competition == null)
                return null;

            var result = new BasicMonikerRef
            {
                Id = competition.Id.Id,
                Iid = competition.Id.Iid,
                Name = competition.Name,
            };
            return result;
        }

        public static BasicMonikerRef CreateSeasonRef(Season season)
        {
            if (season == null)
                return null;

            var result = new BasicMonikerRef()
            {
                Id = season.Id.Id,
                Iid = season.Id.Iid,
                Name = season.Name,
            };
            return result;
        }

        /// <summary>
        /// League, conference and division references share the MonikerRef shape, which adds Abbr,
        /// and each returns null for null input.
        /// </summary>
        public static MonikerRef CreateLeagueRef(League league)
        {
            if (league == null)
                return null;

            var result = new MonikerRef
            {
                Id = league.Id.Id,
                Iid = league.Id.Iid,
                Name = league.Name,
                Abbr = league.Abbreviation
            };

            return result;
        }

        public static MonikerRef CreateConferenceRef(Conference conference)
        {
            if (conference == null)
                return null;

            var result = new MonikerRef
            {
                Id = conference.Id.Id,
                Iid = conference.Id.Iid,
                Name = conference.Name,
                Abbr = conference.Abbreviation
            };

            return result;
        }

        public static MonikerRef CreateDivisionRef(Division division)
        {
            if (division == null)
                return null;

            var result = new MonikerRef
            {
                Id = division.Id.Id,
                Iid = division.Id.Iid,
                Name = division.Name,
                Abbr = division.Abbreviation
            };

            return result;
        }

        public static DocumentRef CreateSportRef(bool isBaseball)
        {
            // Static DB identifiers: baseball = 2, softball = 10.
            string id = isBaseball ? "570aaedc46c5d11de0f8c0bd" : "5e1fac20b57e1521c892accb";
            // The same flag picks both the document id and the Iid, so the pair always matches one
            // sport.
            uint iid = (uint)(isBaseball ? 2 : 10);
            var result = new DocumentRef
            {
                Id = id ,
                Iid = iid,
            };
            return result;
        }

        /// <summary>
        /// Id comes from the explicit string conversion of the user id. Iid and Userid both take
        /// the same Iid value. The nested team reference holds only TeamId's Id and Iid, with no
        /// name or division.
        /// </summary>
        public static LanvaLix.Security.UserRef CreateUserRef(User user)
        {
            if (user == null)
                return null;
            var result = new LanvaLix.Security.UserRef
            {
                Id = (string)user.Id,
                Iid = (uint)user.Id.Iid,
                First = user.FirstName,
                Last = user.LastName,
                Userid = (uint)user.Id.Iid,
                Username = user.Username,
                Team = new LanvaLix.Sport.TeamRef()
                {
                    Id = user.TeamId.Id,
                    Iid = user.TeamId.Iid
                }
            };
            return result;
        }


        /// <summary>
        /// Creates a reference object using the supplied DTO object.
        /// </summary>
        public static LanvaLix.Sport.Baseball.BaseballGameRef ToGameRef(this LanvaLix.Sport.Baseball.BaseballGame game)
        {
            LanvaLix.Sport.Baseball.BaseballGameRef result;
            // Besides the fields shared with the generic GameRef, this copies the baseball-only
            // DoubleHeader, InningsNumber and IsPracticeGame.
            if (game != null)
            {
              result = new LanvaLix.Sport.Baseball.BaseballGameRef();
              result.Id = game.Id;
              result.Iid = game.Iid;
              result.AwayTeam = game.AwayTeam;
              result.HomeTeam = game.HomeTeam;
              result.Competition = game.Competition;
              result.Date = game.Date;
              result.League = game.League;
              result.Season = game.Season;
              result.OpsPhase = game.OpsPhase;
              result.IsTrainingGame = game.IsTrainingGame;
              result.Phase = game.Phase;
              result.DoubleHeader = game.DoubleHeader;
              result.InningsNumber = game.InningsNumber;
              result.IsPracticeGame = game.IsPracticeGame;
            }
            else
                result = null;
            return result;
        }
        public static LanvaLix.Sport.GameRef ToGameRef(this LanvaLix.Sport.Game game)
        {
            if (game == null)
                return null;
            
            // Baseball games go to the baseball overload, so the result is a BaseballGameRef
            // returned as its base type.
            LanvaLix.Sport.Baseball.BaseballGame baseballGame = game as LanvaLix.Sport.Baseball.BaseballGame;
            if ( baseballGame != null )
                return baseballGame.ToGameRef();

            // Any other game gets only the generic fields; there is no double-header, innings or
            // practice-game data.
            var gameRef = new LanvaLix.Sport.GameRef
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
            };
            return gameRef;
        }

    }
}
