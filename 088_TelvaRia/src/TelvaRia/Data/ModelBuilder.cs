/*
 * Converts API entities (leagues, seasons, divisions, teams, games, users, tags, possession events
 * and possession reports) into the application's model types, and turns finished reports into tag
 * reports. Collection builders throw BadDataException on a null collection and convert every
 * element at once with ToList or ToArray. Single-item builders either throw or return null or
 * Empty on missing input, depending on whether the item is required. Nested references are built
 * by calling sibling builders: a team builds its league, division and conference, and a conference
 * builds its league. Reports are built in two steps: BuildCustomReport computes rates through the
 * shared static _calculator, and GetTagReport copies the resulting CustomReport into a TagReport,
 * deriving play-type fields from the report id.
 */
using OwnerInfo = Pelberia.Baseball.Model.Games.OwnerInfo;
using Pelberia;
using TelvaRia.Data.Reporting;
using TelvaRia.Model;
using TelvaRia.Model.AppStorage;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;
using LanvaLix;
using LanvaLix.Basketball;
using LanvaLix.Config;
using LanvaLix.Security;
using LanvaLix.Tagging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.Data
{
    using Api = LanvaLix;
    using BasicMoniker = TelvaRia.Model.BasicMoniker;
    using CustomerTag = TelvaRia.Model.Games.CustomerTag;
    using User = TelvaRia.Model.User;

    /// <summary>
    /// Holds no state apart from the shared _calculator field at the bottom, and every member is
    /// static.
    /// </summary>
    public static class ModelBuilder
    {
        /// <summary>
        /// Returns EntityId.Empty when the entity or its Id is null, so callers such as BuildGame
        /// can pass references like LinkedGame and Venue straight through without their own checks.
        /// </summary>
        public static EntityId BuildEntityId(IApiEntity entity)
        {
            if (entity == null || entity.Id == null)
            {
                return EntityId.Empty;
            }
            return new EntityId(entity.Id, entity.Iid);
        }

        /// <summary>
        /// Applies the same Empty rule to DocumentRef values; the overload is chosen at compile
        /// time from the argument's static type.
        /// </summary>
        public static EntityId BuildEntityId(DocumentRef entity)
        {
            if (entity == null || entity.Id == null)
            {
                return EntityId.Empty;
            }
            return new EntityId(entity.Id, entity.Iid);
        }

        /// <summary>
        /// Returns null rather than an empty moniker when the reference or its Id is missing, so a
        /// game built without a competition carries a null competition.
        /// </summary>
        public static BasicMoniker BuildBasicMoniker(BasicMonikerRef entity)
        {
            if (entity == null || entity.Id == null)
            {
                return null;
            }
            return new BasicMoniker(BuildEntityId(entity), entity.Name);
        }

        /// <summary>
        /// Sorts by Order, using Name only to break ties: two leagues that both have Order 1 come
        /// out alphabetically. ToList runs the conversion immediately, so a null element throws
        /// BadDataException from BuildLeague during this call rather than on later enumeration.
        /// </summary>
        public static IEnumerable<League> BuildLeagues(IEnumerable<Api.Sport.League> leagues)
        {
            if (leagues == null)
            {
                throw new BadDataException(nameof(leagues));
            }
            return leagues.OrderBy(x => x.Order).ThenBy(x => x.Name).Select(BuildLeague).ToList();
        }

        /// <summary>
        /// The league itself is required; its Settings are optional.
        /// </summary>
        public static League BuildLeague(Api.Sport.League league)
        {
            if (league == null)
            {
                throw new BadDataException(nameof(league));
            }
            // A league without Settings gets null periods, not an empty collection.
            var periods = league.Settings != null ? BuildPeriods(league.Settings) : null;
            return new League(BuildEntityId(league), league.Name, league.Abbreviation, periods);
        }

        /// <summary>
        /// Only the tag itself is null-checked. Event, Game and the game's Season, League, AwayTeam
        /// and HomeTeam are dereferenced directly, so each must be present. A tag without a User
        /// gets a null user.
        /// </summary>
        static CustomerTag BuildEventTag(IEventTag eventTag)
        {
            if (eventTag == null)
            {
                return null;
            }
            return new CustomerTag(
                new EntityId(eventTag.Id, eventTag.Iid),
                eventTag.Text,
                eventTag.Event.Iid,
                eventTag.Game.Season.Id,
                eventTag.Game.League.Id,
                eventTag.Game.AwayTeam.Id,
                eventTag.Game.HomeTeam.Id,
                BuildEntityId(eventTag.Game),
                eventTag.Game.Date,
                eventTag.User != null ? BuildUser(eventTag.User) : null,
                eventTag.Updated
            );
        }

        /// <summary>
        /// Offense, Defense and Bplayer go through BuildEntityId, so missing ones become
        /// EntityId.Empty. Game is passed to BuildGame, which dereferences it, so it must be
        /// present.
        /// </summary>
        static Model.Games.PossessionEvent BuildPossessionEvent(PossessionEntity possessionEvent)
        {
            if (possessionEvent == null)
            {
                return null;
            }
            return new Model.Games.PossessionEvent(
                BuildEntityId(possessionEvent),
                possessionEvent.EventNum,
                BuildGame(possessionEvent.Game),
                BuildEntityId(possessionEvent.Offense),
                BuildEntityId(possessionEvent.Defense),
                possessionEvent.Ftmade,
                possessionEvent.Bdidx,
                possessionEvent.Plays,
                BuildEntityId(possessionEvent.Bplayer)
                );
        }

        /// <summary>
        /// Maps each entry of settings.perinf one-to-one, in source order. perinf must be non-null
        /// for Select to run.
        /// </summary>
        static IReadOnlyCollection<LeaguePeriodInfo> BuildPeriods(Api.Sport.Settings settings)
        {
            return settings.perinf.Select(periodInfo =>
                new LeaguePeriodInfo(
                    periodInfo.minperet,
                    periodInfo.minperrp,
                    periodInfo.numperrp,
                    periodInfo.season
                    )
             ).ToList();
        }

        /// <summary>
        /// The reference form carries only id, name and abbreviation, so the league has no period
        /// settings. Teams and conferences build their nested leagues from references like this.
        /// </summary>
        public static League BuildLeague(MonikerRef league)
        {
            if (league == null)
            {
                throw new BadDataException(nameof(league));
            }
            return new League(BuildEntityId(league), league.Name, league.Abbr);
        }

        /// <summary>
        /// Each season builds a new League from its own League reference, so seasons in the same
        /// league do not share one League object.
        /// </summary>
        public static IEnumerable<Season> BuildSeasons(IEnumerable<Api.Sport.Season> seasons)
        {
            if (seasons == null)
            {
                throw new BadDataException(nameof(seasons));
            }
            return seasons.Select(BuildSeason).ToList();
        }

        /// <summary>
        /// Unlike the single-argument overload, a null season returns null here. The caller
        /// supplies the league, so no league is built.
        /// </summary>
        public static Season BuildSeason(Api.Sport.Season season, League league)
        {
            if (season == null)
            {
                return null;
            }
            return new Season(BuildEntityId(season), season.Name, league);
        }

        public static Season BuildSeason(Api.Sport.Season season)
        {
            if (season == null)
            {
                throw new BadDataException(nameof(season));
            }
            // The season's League must be present, because BuildLeague throws BadDataException on
            // null.
            var league = BuildLeague(season.League);
            return BuildSeason(season, league);
        }

        /// <summary>
        /// A null element becomes a null entry, because BuildDivision returns null for it.
        /// </summary>
        public static IEnumerable<Division> BuildDivisions(IEnumerable<Api.Sport.Division> divisions)
        {
            if (divisions == null)
            {
                throw new BadDataException(nameof(divisions));
            }
            return divisions.Select(BuildDivision).ToList();
        }

        /// <summary>
        /// The conference and league come from the division's own references; a missing Conference
        /// yields a null conference.
        /// </summary>
        public static Division BuildDivision(Api.Sport.Division division)
        {
            if (division == null)
            {
                return null;
            }
            return new Division(new EntityId(division.Id, division.Iid), division.Name, division.Abbreviation, BuildConference(division.Conference, division.League));
        }

        /// <summary>
        /// Used when division, conference and league arrive as separate references on a team.
        /// BuildGameTeam passes a null league, so the resulting conference has no league.
        /// </summary>
        private static Division BuildDivision(MonikerRef division, MonikerRef conference, MonikerRef league)
        {
            if (division == null)
            {
                return null;
            }
            return new Division(new EntityId(division.Id, division.Iid), division.Name, division.Abbr, BuildConference(conference, league));
        }

        public static IEnumerable<Team> BuildTeams(IEnumerable<Api.Sport.Team> dbTeams)
        {
            if (dbTeams == null)
            {
                throw new BadDataException(nameof(dbTeams));
            }
            return dbTeams.Select(BuildTeam).ToList();
        }

        /// <summary>
        /// The team itself and its League are required, because both paths throw BadDataException;
        /// division, conference and owner may be missing.
        /// </summary>
        public static Team BuildTeam(Api.Sport.Team dbTeam)
        {
            if (dbTeam == null)
            {
                throw new BadDataException(nameof(dbTeam));
            }
            // Each name falls back to the other: a team with only Name "Hawks" gets "Hawks" as
            // both full and short name. The conference reference is built twice, once inside the
            // division and once for the team, giving two separate Conference objects.
            return new Team(BuildEntityId(dbTeam), dbTeam.FullName ?? dbTeam.Name, dbTeam.Name ?? dbTeam.FullName, dbTeam.Abbreviation, BuildLeague(dbTeam.League), BuildDivision(dbTeam.Division, dbTeam.Conference, dbTeam.League), BuildConference(dbTeam.Conference, dbTeam.League))
            {
                Owner = BuildOwner(dbTeam.Owner)
            };
        }

        /// <summary>
        /// Only id, name and abbreviation are known, so the name fills both name slots, and league,
        /// division and conference are null. BuildPlayer uses this overload, so a player without a
        /// Team throws BadDataException.
        /// </summary>
        public static Team BuildTeam(MonikerRef team)
        {
            if (team == null)
            {
                throw new BadDataException(nameof(team));
            }
            return new Team(BuildEntityId(team), team.Name, team.Name, team.Abbr, null, null, null);
        }

        private static GameTeam BuildGameTeam(Api.Sport.TeamRef team)
        {
            if (team == null)
            {
                throw new BadDataException(nameof(team));
            }
            // Game teams carry no league: null is passed as the league, so the division and
            // conference are built without one.
            return new GameTeam(BuildEntityId(team), team.FullName ?? team.Name, BuildDivision(team.Division, team.Conference, null), BuildConference(team.Conference, null));
        }

        /// <summary>
        /// Null tags in the sequence become null entries, not errors.
        /// </summary>
        public static IEnumerable<CustomerTag> BuildTags(IEnumerable<IEventTag> eventTags)
        {
            if (eventTags == null)
            {
                throw new BadDataException(nameof(eventTags));
            }
            return eventTags.Select(BuildEventTag).ToList();
        }

        /// <summary>
        /// Null events in the sequence become null entries, because BuildPossessionEvent returns
        /// null for them.
        /// </summary>
        public static IEnumerable<Model.Games.PossessionEvent> BuildPossessionEvents(IEnumerable<PossessionEntity> possessionEvents)
        {
            if (possessionEvents == null)
            {
                throw new BadDataException(nameof(possessionEvents));
            }
            return possessionEvents.Select(BuildPossessionEvent).ToList();
        }

        public static IEnumerable<Competition> BuildCompetitions(IEnumerable<Api.Sport.Competition> competitions)
        {
            if (competitions == null)
            {
                throw new BadDataException(nameof(competitions));
            }
            // Null competitions become null entries, not errors.
            return competitions.Select(BuildCompetition).ToList();
        }

        static Competition BuildCompetition(Api.Sport.Competition competition)
        {
            if (competition == null)
            {
                return null;
            }
            return new Competition(new EntityId(competition.Id, competition.Iid), competition.Name);
        }

        /// <summary>
        /// The league is optional here, whereas BuildLeague would throw on a null league.
        /// </summary>
        static Conference BuildConference(MonikerRef conference, MonikerRef league)
        {
            if (conference == null)
            {
                return null;
            }
            return new Conference(new EntityId(conference.Id, conference.Iid), conference.Name, conference.Abbr, league != null ? BuildLeague(league) : null);
        }

        public static IEnumerable<Conference> BuildConferences(IEnumerable<Api.Sport.Conference> conferences)
        {
            if (conferences == null)
            {
                throw new BadDataException(nameof(conferences));
            }
            return conferences.Select(BuildConference).ToList();
        }

        /// <summary>
        /// Every element must be non-null, because BuildUser(Api.Security.User) dereferences it
        /// without a check. A user whose type is not mapped fails the whole call.
        /// </summary>
        public static IEnumerable<User> BuildUsers(IEnumerable<Api.Security.User> users)
        {
            if (users == null)
            {
                throw new BadDataException(nameof(users));
            }
            return users.Select(BuildUser).ToList();
        }

        /// <summary>
        /// Unlike the MonikerRef overload, this one requires the conference's League, because
        /// BuildLeague throws on null.
        /// </summary>
        static Conference BuildConference(Api.Sport.Conference conference)
        {
            if (conference == null)
            {
                return null;
            }
            return new Conference(new EntityId(conference.Id, conference.Iid), conference.Name, conference.Abbreviation, BuildLeague(conference.League));
        }

        /// <summary>
        /// Returns OwnerInfo.Empty rather than null, so Team.Owner is never null when BuildTeam
        /// sets it.
        /// </summary>
        public static OwnerInfo BuildOwner(OwnerRef entity)
        {
            if (entity == null || entity.Id == null)
            {
                return OwnerInfo.Empty;
            }
            // The owner's team goes through BuildEntityId, so a missing Team becomes
            // EntityId.Empty.
            return new OwnerInfo(BuildEntityId(entity), BuildEntityId(entity.Team));
        }

        public static User BuildUser(Api.Security.User user)
        {
            // user must be non-null, because Username is read without a check.
            var result = new User(BuildEntityId(user), user.Username, BuildEntityId(user.Team))
            {
                FirstName = user.First,
                LastName = user.Last,
                Role = ConvertToUserRole(user.Type),
                IsAdmin = user.Admin
            };

            // Scopes are appended to the collection the constructor created only when the source
            // has any; otherwise that collection is left as constructed.
            if (user.Scope != null)
            {
                Pelberia.Helpers.AddRange(result.Scopes, user.Scope);
            }
            return result;
        }

        /// <summary>
        /// Maps exactly two user types and rejects every other one.
        /// </summary>
        static UserRole ConvertToUserRole(UserType type)
        {
            switch (type)
            {
                case UserType.Jtr: return UserRole.PLAYER;
                case UserType.Sta: return UserRole.COACH;
                // Any other UserType throws, so BuildUser fails for users of that type instead of
                // assigning a default role.
                default: throw new NotSupportedException<UserType>(type);
            }
        }

        /// <summary>
        /// The reference form sets no role, admin flag or scopes, and user must be non-null.
        /// </summary>
        public static User BuildUser(UserRef user)
        {
            return new User(BuildEntityId(user), user.Username, BuildEntityId(user.Team))
            {
                FirstName = user.First,
                LastName = user.Last
            };
        }

        /// <summary>
        /// report must be non-null, because its fields are read before any null check. The returned
        /// report holds the raw counters copied as they are, plus rates derived by _calculator.
        /// </summary>
        public static CustomReport BuildCustomReport(PossessionReport report)
        {
            // Joins the lineup's last names in alphabetical order: a lineup of Smith and Adams
            // gives "Adams, Smith". A missing or empty lineup gives null.
            string BuildLineupName(PossessionReport r) =>
                r.Lineup != null && Helpers.Any(r.Lineup) ? string.Join(", ", r.Lineup.OrderBy(p => p.LastName).Select(p => p.LastName)) : null;

            // Computed before the initializer so the NaN check below can replace it. If the
            // calculator returns NaN, ppp is stored as 0, while the percentage fields keep
            // whatever the calculator returns.
            var pointsPerPossession = _calculator.PointsPerPossession(report.PointMade, report.Possessions);

            // The season and game numbers fall back to 0 when their references are missing, and
            // Player falls back to "All". id stays null when the report has no Id.
            return new CustomReport
            {
                id = report.Id == null ? null : BuildPossessionReportId(report.Id),
                league = BuildEntityId(report.League),
                season = (int)(report.Season?.Iid ?? 0),
                team = BuildEntityId(report.Team),
                games = (int)(report.Game?.Iid ?? 0),
                gamesPlayed = report.Gp,
                Player = report?.Player?.Name ?? "All",
                Lineup = BuildLineupName(report),
                possessions = report.Possessions,
                pointsMade = report.PointMade,
                shotMade = report.ShotMade,
                shotAttempt = report.ShotAttempt,
                shot2Made = report.Shot2Made,
                shot2Attempt = report.Shot2Attempt,
                shot3Made = report.Shot3Made,
                shot3Attempt = report.Shot3Attempt,
                fgattempt = report.FgAttempt,
                fgmade = report.FgMade,
                fttimes = report.FtTimes,
                ftattempt = report.FtAttempt,
                ftmade = report.FtMade,
                ftmiss = report.Ftmiss,
                turnover = report.Turnover,
                shotFoul = report.ShotFoul,
                plusOne = report.PlusOne,
                score = report.Score,
                ppp = double.IsNaN(pointsPerPossession) ? 0 : pointsPerPossession,
                shotMiss = report.ShotMiss,
                shot2Miss = report.Shot2Miss,
                shot3Miss = report.Shot3Miss,
                assist = report.Assist,
                steal = report.Steal,
                stolen = report.Stolen,
                block = report.Block,
                blocked = report.Blocked,
                defReb = report.DefReb,
                offReb = report.Offreb,
                totReb = report.TotReb,
                foul = report.Foul,
                FieldGoalPercentage = _calculator.FieldGoalsPercentage(report.ShotMade, report.ShotAttempt),
                Shot2Percentage = _calculator.Shot2Percentage(report.Shot2Made, report.Shot2Attempt),
                Shot3Percentage = _calculator.Shot3Percentage(report.Shot3Made, report.Shot3Attempt),
                FtPercentage = _calculator.FreeThrowsPercentage(report.FtMade, report.FtAttempt),
                TurnoverPercentage = _calculator.TurnoverPercentage(report.Turnover, report.Possessions),
                AdjustedFieldGoalPercentage = _calculator.AdjustedFieldGoalsAttemptedPercentage(report.PointMade, report.FtMade, report.ShotAttempt),
                ShootingFoulPercentage = _calculator.ShootingFoulPercentage(report.ShotFoul, report.Possessions),
                ScorePercentage = _calculator.ScorePercentage(report.Score, report.Possessions),
                AndOnePercentage = _calculator.PlusOnePercentage(report.PlusOne, report.Possessions),
                AssistToTurnovers = _calculator.AssistToTurnovers(report),
                StealPercentage = _calculator.StealPercentage(report),
                BlockPercentage = _calculator.BlockPercentage(report)
            };
        }

        /// <summary>
        /// Each player's Team must be present, because BuildTeam(MonikerRef) throws on null. A
        /// player with no Number gets 0.
        /// </summary>
        internal static List<Player> BuildPlayers(IEnumerable<Api.Basketball.BasketballPlayer> result)
        {
            if (result == null)
            {
                throw new BadDataException(nameof(result));
            }
            return result.Select(BuildPlayer).ToList();
        }

        static Player BuildPlayer(Api.Basketball.BasketballPlayer player)
        {
            return new Player(BuildEntityId(player))
            {
                FirstName = player.FirstName,
                LastName = player.LastName,
                Name = player.Name,
                Number = player.Number.GetValueOrDefault(),
                Team = BuildTeam(player.Team)
            };
        }

        /// <summary>
        /// Each game must be non-null, and its HomeTeam and AwayTeam must be present, because
        /// BuildGameTeam throws BadDataException on a missing team.
        /// </summary>
        public static List<Game> BuildGames(IEnumerable<Api.Sport.Game> games)
        {
            if (games == null)
            {
                throw new BadDataException(nameof(games));
            }
            return games.Select(BuildGame).ToList();
        }

        private static Game BuildGame(Api.Sport.Game game)
        {
            // Status and Phase are cast straight to GameStatus and LoggingPhase, so their numeric
            // values must match those enums; the cast does not reject undefined values. Linked
            // game, venue, sport, season and league become Empty when missing.
            return new Model.Games.Game(
                id: BuildEntityId(game),
                linkedGameId: BuildEntityId(game.LinkedGame),
                status: (GameStatus)game.Status,
                venueId: BuildEntityId(game.Venue),
                timeZone: game.TimeZone,
                sportId: BuildEntityId(game.Sport),
                seasonId: BuildEntityId(game.Season),
                name: game.Name,
                logDate: game.LogDate,
                leagueId: BuildEntityId(game.League),
                date: game.Date,
                homeScore: game.HomeScore,
                homeGameTeam: BuildGameTeam(game.HomeTeam),
                competition: BuildBasicMoniker(game.Competition),
                awayScore: game.AwayScore,
                awayGameTeam: BuildGameTeam(game.AwayTeam),
                utc: game.Utc,
                phase: (LoggingPhase)game.Phase);
        }

        /// <summary>
        /// The reference form fills only id, season, league, date, both teams, competition and
        /// phase; the other constructor parameters are omitted.
        /// </summary>
        private static Game BuildGame(Api.Sport.GameRef game)
        {
            return new Game(
                id: BuildEntityId(game),
                seasonId: BuildEntityId(game.Season),
                leagueId: BuildEntityId(game.League),
                date: game.Date,
                homeGameTeam: BuildGameTeam(game.HomeTeam),
                competition: BuildBasicMoniker(game.Competition),
                awayGameTeam: BuildGameTeam(game.AwayTeam),
                phase: (LoggingPhase)game.Phase);
        }

        /// <summary>
        /// Every counter is 0, so the rates are computed from zeros, and ppp becomes 0 if the
        /// calculator returns NaN. Game gets an Iid of 0 so games is 0. An empty PossessionReportId
        /// is supplied so that id is built rather than null, which GetTagReport needs because it
        /// reads sourceReport.id directly. Season, League and Team are unset, so the season is 0
        /// and league and team are Empty.
        /// </summary>
        public static CustomReport BuildEmptyCustomReport()
        {
            return BuildCustomReport(new PossessionReport
            {
                Possessions = 0,
                PointMade = 0,
                Shot2Attempt = 0,
                Shot2Made = 0,
                Shot2Miss = 0,
                Shot3Attempt = 0,
                Shot3Made = 0,
                Shot3Miss = 0,
                ShotAttempt = 0,
                ShotMade = 0,
                ShotMiss = 0,
                Assist = 0,
                FgAttempt = 0,
                FgMade = 0,
                FtAttempt = 0,
                FtMade = 0,
                Ftmiss = 0,
                FtTimes = 0,
                Game = new Api.Sport.GameRef() { Iid = 0 },
                PlusOne = 0,
                Score = 0,
                ShotFoul = 0,
                Turnover = 0,
                Id = new Api.Basketball.PossessionReportId()
            });
        }

        /// <summary>
        /// sourceReport and its id must be non-null. PlayTypeLevel casts Idd to int before halving
        /// with integer division, so Idd 5 gives 2. Plays lists the five play slots in order. A
        /// Playerid of 0 marks a multi-player report with PlayerLevel 0; any other id gives
        /// PlayerLevel 1. HasDefaultData is set to true only in this overload.
        /// </summary>
        public static TagReport GetTagReport(CustomReport sourceReport)
        {
            var report = new TagReport
            {
                HasDefaultData = true,
                GenerationStageTypes = sourceReport.GenerationStageTypes,
                Id = sourceReport.id,
                PlayerId = sourceReport.id.Playerid,
                LineupId = sourceReport.id.LineupId,
                PlayTypeLevel = (int)sourceReport.id.Idd / 2,
                Plays = new[]
                {
                    sourceReport.id.Plays0,
                    sourceReport.id.Plays1,
                    sourceReport.id.Plays2,
                    sourceReport.id.Plays3,
                    sourceReport.id.Plays4
                },
                HasMultiplePlayers = sourceReport.id.Playerid == 0,
                PlayerLevel = sourceReport.id.Playerid == 0 ? 0 : 1,
                AdjustedFieldGoalPercentage = sourceReport.AdjustedFieldGoalPercentage,
                AndOnePercentage = sourceReport.AndOnePercentage,
                PlayType = GetPlayType(sourceReport),
                FieldGoalPercentage = sourceReport.FieldGoalPercentage,
                FtPercentage = sourceReport.FtPercentage,
                LinksEnabled = sourceReport.LinksEnabled,
                Player = sourceReport.Player,
                IsPartial = sourceReport.IsPartial,
                ScorePercentage = sourceReport.ScorePercentage,
                ShootingFoulPercentage = sourceReport.ShootingFoulPercentage,
                Shot2Percentage = sourceReport.Shot2Percentage,
                Shot3Percentage = sourceReport.Shot3Percentage,
                TurnoverPercentage = sourceReport.TurnoverPercentage,
                Assist = sourceReport.assist,
                AssistToTurnovers = sourceReport.AssistToTurnovers,
                Steal = sourceReport.steal,
                Stolen = sourceReport.stolen,
                StealPercentage = sourceReport.StealPercentage,
                Block = sourceReport.block,
                Blocked = sourceReport.blocked,
                BlockPercentage = sourceReport.BlockPercentage,
                DefReb = sourceReport.defReb,
                OffReb = sourceReport.offReb,
                TotReb = sourceReport.totReb,
                Foul = sourceReport.foul,
                Fgattempt = sourceReport.fgattempt,
                Fgmade = sourceReport.fgmade,
                Ftattempt = sourceReport.ftattempt,
                Ftmade = sourceReport.ftmade,
                Ftmiss = sourceReport.ftmiss,
                Fttimes = sourceReport.fttimes,
                Games = sourceReport.games,
                GamesPlayed = sourceReport.gamesPlayed,
                League = (int)sourceReport.league,
                PlusOne = sourceReport.plusOne,
                PointsMade = sourceReport.pointsMade,
                Possessions = sourceReport.possessions,
                Ppp = sourceReport.ppp,
                Score = sourceReport.score,
                Season = sourceReport.season,
                Shot2Attempt = sourceReport.shot2Attempt,
                Shot2Made = sourceReport.shot2Made,
                Shot2Miss = sourceReport.shot2Miss,
                Shot3Attempt = sourceReport.shot3Attempt,
                Shot3Made = sourceReport.shot3Made,
                Shot3Miss = sourceReport.shot3Miss,
                ShotAttempt = sourceReport.shotAttempt,
                ShotFoul = sourceReport.shotFoul,
                ShotMade = sourceReport.shotMade,
                ShotMiss = sourceReport.shotMiss,
                Team = sourceReport.team.Iid,
                Turnover = sourceReport.turnover,
            };

            // Every counter and rate has been copied, so the tag report repeats the custom
            // report's figures rather than computing its own.
            return report;
        }

        /// <summary>
        /// The shot-breakdown variant carries the supplied shot-type and distance stats plus only
        /// the identifying fields; counters and rates keep their defaults and HasDefaultData stays
        /// unset. Its Id comes from CloneReportIdWithoutShotAndDistance rather than being the
        /// source id itself.
        /// </summary>
        public static TagReport GetTagReport(ShotTypeStats shotTypeStats, ShotDistanceStats shotDistanceStats, CustomReport sourceReport)
        {
            var report = new TagReport
            {
                ShotTypeStats = shotTypeStats,
                ShotDistanceStats = shotDistanceStats,
                GenerationStageTypes = sourceReport.GenerationStageTypes,
                Id = sourceReport.id.CloneReportIdWithoutShotAndDistance(),
                PlayerId = sourceReport.id.Playerid,
                LineupId = sourceReport.id.LineupId,
                Games = sourceReport.games,
                PlayTypeLevel = (int)sourceReport.id.Idd / 2,
                Plays = new[]
                {
                    sourceReport.id.Plays0,
                    sourceReport.id.Plays1,
                    sourceReport.id.Plays2,
                    sourceReport.id.Plays3,
                    sourceReport.id.Plays4
                },
                HasMultiplePlayers = sourceReport.id.Playerid == 0,
                PlayerLevel = sourceReport.id.Playerid == 0 ? 0 : 1,
                PlayType = GetPlayType(sourceReport),
                Player = sourceReport.Player,
                IsPartial = sourceReport.IsPartial
            };
            return report;
        }

        /// <summary>
        /// Rates start as NaN while counters keep their default values, so an empty report's rates
        /// read as not-a-number rather than as a computed 0.
        /// </summary>
        public static TagReport GetEmptyTagReport()
        {
            return new TagReport
            {
                AdjustedFieldGoalPercentage = double.NaN,
                AndOnePercentage = double.NaN,
                FieldGoalPercentage = double.NaN,
                FtPercentage = double.NaN,
                ScorePercentage = double.NaN,
                ShootingFoulPercentage = double.NaN,
                Shot2Percentage = double.NaN,
                Shot3Percentage = double.NaN,
                TurnoverPercentage = double.NaN,
                AssistToTurnovers = double.NaN,
                StealPercentage = double.NaN,
                BlockPercentage = double.NaN
            };
        }

        /// <summary>
        /// A null input gives an empty array, not null. Each entry copies Id, Data and Updated from
        /// its file.
        /// </summary>
        public static IReadOnlyCollection<AppStorageEntry> BuildAppStorageEntries(IEnumerable<AppStorage> files)
        {
            return files?.Select(file => new AppStorageEntry(file.Id, file.Data, file.Updated)).ToArray() ?? Array.Empty<AppStorageEntry>();
        }

        /// <summary>
        /// Names the deepest play slot that is set by checking Plays4 down to Plays0 and taking the
        /// first positive one. For example, Plays0 3 and Plays1 7 with the other slots 0 gives the
        /// name for 7.
        /// </summary>
        private static string GetPlayType(CustomReport item)
        {
            if (item.id.Plays4 > 0)
            {
                return ((FiltrationPlayid)item.id.Plays4).GetApiEnumName();
            }

            if (item.id.Plays3 > 0)
            {
                return ((FiltrationPlayid)item.id.Plays3).GetApiEnumName();
            }

            if (item.id.Plays2 > 0)
            {
                return ((FiltrationPlayid)item.id.Plays2).GetApiEnumName();
            }

            if (item.id.Plays1 > 0)
            {
                return ((FiltrationPlayid)item.id.Plays1).GetApiEnumName();
            }

            if (item.id.Plays0 > 0)
            {
                return ((FiltrationPlayid)item.id.Plays0).GetApiEnumName();
            }

            // Reached only when no slot is positive; Idd 0 or 1 then means the report covers all
            // play types.
            if (item.id.Idd == 0 || item.id.Idd == 1)
            {
                return "All";
            }

            // A negative Plays0 gives no play type at all.
            if (item.id.Plays0 < 0)
            {
                return null;
            }

            // Here Plays0 is neither positive nor negative, so the name returned is the one for
            // value 0.
            return ((FiltrationPlayid)item.id.Plays0).GetApiEnumName();
        }

        /// <summary>
        /// Copies the API id field by field in constructor order. LineupIds becomes a new array, or
        /// null when absent.
        /// </summary>
        private static Model.Reporting.PossessionReportId BuildPossessionReportId(Api.Basketball.PossessionReportId reportId)
        {
            return new Model.Reporting.PossessionReportId(
                reportId.Idd,
                reportId.Leagueid,
                reportId.Seasonid,
                reportId.Compid,
                reportId.Teamid,
                reportId.Gameid,
                reportId.Playerid,
                reportId.Plays0,
                reportId.Plays1,
                reportId.Plays2,
                reportId.Plays3,
                reportId.Plays4,
                reportId.Period,
                reportId.Shot,
                reportId.JumperDistance,
                reportId.LineupIds?.ToArray());
        }

        /// <summary>
        /// The single shared calculator instance, created once when the type is initialized;
        /// BuildCustomReport derives all its rates from it.
        /// </summary>
        private static readonly IStatsCalculator _calculator = new StatsCalculator();
    }
}
