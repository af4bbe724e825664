/*
 * Turns stored data-contract records (teams, players, games, practice sessions, labels, tickets,
 * search results) into the app's model objects, and maps source enum values onto model enums and
 * flag sets. Small builders for ids, owners, leagues, seasons, divisions and teams feed the larger
 * game and practice-session builders, which join them into one object and then set dates, time
 * zones, scores and labels. Game and session builders need an ITimeZonesProvider to turn a stored
 * UTC time into local game time. BuildLineScore and the annotation builders change a game that was
 * already built. They read its logging configuration and add innings to it, so they run after the
 * game exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Humanizer;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Annotations;
using Pelberia.Baseball.DataContracts.Baseball;
using Pelberia.Baseball.DataContracts.Baseball.Practice;
using Pelberia.Baseball.DataContracts.Operations;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.DataContracts.Sport;
using Pelberia.Baseball.DataContracts.Ticketing;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using LanvaLix.Baseball;
using LanvaLix.Operations;
using LanvaLix.Sport;
using Competition = Pelberia.Baseball.Model.Games.Competition;
using Conference = Pelberia.Baseball.Model.Games.Conference;
using Division = Pelberia.Baseball.Model.Games.Division;
using ExternalSourceId = Pelberia.Baseball.Model.Games.ExternalSourceId;
using Game = Pelberia.Baseball.Model.Games.Game;
using GameStatus = LanvaLix.Sport.GameStatus;
using Hand = Pelberia.Baseball.Model.Games.Hand;
using HoldingRunner = Pelberia.Baseball.Model.Games.HoldingRunner;
using League = Pelberia.Baseball.Model.Games.League;
using Player = Pelberia.Baseball.Model.Games.Player;
using PracticeSession = Pelberia.Baseball.Model.Practice.PracticeSession;
using ReceiveType = Pelberia.Baseball.Model.Games.ReceiveType;
using Referee = Pelberia.Baseball.Model.Games.Umpire;
using Season = Pelberia.Baseball.Model.Games.Season;
using SharedGame = Pelberia.Baseball.Model.Games.SharedGame;
using SharedPracticeSession = Pelberia.Baseball.Model.Practice.SharedPracticeSession;
using SourceInfo = Pelberia.Baseball.Model.Games.SourceInfo;
using Stadium = Pelberia.Baseball.Model.Games.Stadium;
using Team = Pelberia.Baseball.Model.Games.Team;
using ThrowAccuracy = Pelberia.Baseball.Model.Games.ThrowAccuracy;
using ThrowType = Pelberia.Baseball.Model.Games.ThrowType;
using Ticket = Pelberia.Baseball.Model.Games.Ticket;
using TrainingWorkoutLabel = Pelberia.Baseball.Model.Practice.TrainingWorkoutLabel;
using BaseballEventPlayer = Pelberia.Baseball.DataContracts.Sport.BaseballEventPlayer;
using BaseballGameUmpire = Pelberia.Baseball.DataContracts.Sport.BaseballGameUmpire;
using FieldPosition = Pelberia.Baseball.Model.Games.FieldPosition;
using FieldingError = Pelberia.Baseball.Model.Games.FieldingError;
using LoggingPhase = Pelberia.Baseball.Model.Games.LoggingPhase;
using PlayerRef = Pelberia.Baseball.DataContracts.Sport.PlayerRef;
using Venue = Pelberia.Baseball.DataContracts.Sport.Venue;

namespace Pelberia.Baseball.DataBuilders {

	/// <summary>
	/// Stateless extension and helper methods. Each call builds new model objects from its input
	/// and keeps nothing between calls.
	/// </summary>
	public static class ModelBuilder {
		// Factories

		public static EntityId BuildEntityId(this IApiEntity entity) {
			if (entity == null || entity.Id == null)
				return EntityId.Empty;
			return new EntityId(entity.Id, entity.Iid);
		}

		/// <summary>
		/// Same rule as the IApiEntity overload, for document references: null or id-less gives
		/// EntityId.Empty.
		/// </summary>
		public static EntityId BuildEntityId(this DocumentRef entity) {
			if (entity == null || entity.Id == null)
				return EntityId.Empty;
			return new EntityId(entity.Id, entity.Iid);
		}

		// Owners

		public static OwnerInfo BuildOwner(OwnerRef entity) {
			if (entity?.Id == null)
				return OwnerInfo.Empty;
			return new OwnerInfo(BuildEntityId(entity), BuildEntityId(entity.Team));
		}

		/// <summary>
		/// Returns null for missing source info, unlike the owner builder, which returns an empty
		/// value.
		/// </summary>
		internal static SourceInfo BuildSourceInfo(DataContracts.Sport.SourceInfo dbGameSourceInfo) {
			if (dbGameSourceInfo == null)
				return null;
			return new SourceInfo(dbGameSourceInfo.SourceTeamId, dbGameSourceInfo.SourceTeamName, dbGameSourceInfo.SourceId);
		}

		/// <summary>
		/// The three BuildLeague overloads differ only in which abbreviation field they read. All
		/// of them throw on null, so any chain that reaches them with a null league (conference,
		/// division, team, season) throws too.
		/// </summary>
		public static League BuildLeague(DataContracts.Sport.League league) {
			if (league == null) {
				throw new ArgumentNullException("league");
			}

			return new League(BuildEntityId(league), league.Name, league.Abbreviation);
		}

		public static League BuildLeague(MonikerRef league) {
			if (league == null) {
				throw new ArgumentNullException("league");
			}

			return new League(BuildEntityId(league), league.Name, league.Abbr);
		}

		public static League BuildLeague(LeagueRef league) {
			if (league == null) {
				throw new ArgumentNullException("league");
			}

			return new League(BuildEntityId(league), league.Name, league.NameAbbrev);
		}

		/// <summary>
		/// Materialized with ToArray, so the mapping runs once and a null element throws at once.
		/// </summary>
		public static IEnumerable<League> BuildLeagues(IEnumerable<DataContracts.Sport.League> leagues) {
			if (leagues == null) {
				throw new ArgumentNullException("leagues");
			}

			return leagues.Select(BuildLeague).ToArray();
		}

		/// <summary>
		/// Lenient overload: a null season gives null. The one-argument overload below throws on
		/// null instead.
		/// </summary>
		public static Season BuildSeason(DataContracts.Sport.Season season, League league) {
			if (season == null)
				return null;
			return new Season(BuildEntityId(season), season.Name, league);
		}

		/// <summary>
		/// Builds the league from the season's own League, so that League must not be null.
		/// </summary>
		public static Season BuildSeason(DataContracts.Sport.Season dbSeason) {
			if (dbSeason == null) {
				throw new ArgumentNullException("dbSeason");
			}

			return BuildSeason(dbSeason, BuildLeague(dbSeason.League));
		}

		/// <summary>
		/// Both references are required here, unlike BuildSeason(season, league), which lets the
		/// season be null.
		/// </summary>
		public static Season BuildSeason(BasicMonikerRef dbSeason, MonikerRef dbLeague) {
			if (dbSeason == null) {
				throw new ArgumentNullException("dbSeason");
			}
			if (dbLeague == null) {
				throw new ArgumentNullException("dbLeague");
			}

			return new Season(BuildEntityId(dbSeason), dbSeason.Name, BuildLeague(dbLeague));
		}

		public static Season BuildSeason(BasicMonikerRef dbSeason, LeagueRef dbLeague) {
			if (dbSeason == null) {
				throw new ArgumentNullException("dbSeason");
			}
			if (dbLeague == null) {
				throw new ArgumentNullException("dbLeague");
			}

			return new Season(BuildEntityId(dbSeason), dbSeason.Name, BuildLeague(dbLeague));
		}

		/// <summary>
		/// Uses the one-argument BuildSeason, so a null element throws. The next overload attaches
		/// one shared league instead.
		/// </summary>
		public static IEnumerable<Season> BuildSeasons(IEnumerable<DataContracts.Sport.Season> seasons) {
			if (seasons == null) {
				throw new ArgumentNullException("seasons");
			}

			return seasons.Select(BuildSeason).ToArray();
		}

		public static IEnumerable<Season> BuildSeasons(IEnumerable<DataContracts.Sport.Season> seasons, League league) {
			if (seasons == null) {
				throw new ArgumentNullException("seasons");
			}
			if (league == null) {
				throw new ArgumentNullException("league");
			}

			return seasons.Select(s => BuildSeason(s, league)).ToArray();
		}

		public static IEnumerable<Team> BuildTeams(IEnumerable<DataContracts.Sport.Team> dbTeams) {
			if (dbTeams == null) {
				throw new ArgumentNullException("dbTeams");
			}

			return dbTeams.Select(BuildTeam).ToArray();
		}

		/// <summary>
		/// The display names fall back on each other: FullName ?? Name for the first and Name ??
		/// FullName for the second. If only one name is set, both fields get it. Owner, external
		/// ids and source info are set only by this overload.
		/// </summary>
		public static Team BuildTeam(DataContracts.Sport.Team dbTeam) {
			if (dbTeam == null) {
				throw new ArgumentNullException("dbTeam");
			}

			var result = new Team(
				BuildEntityId(dbTeam), 
				dbTeam.FullName ?? dbTeam.Name,
				dbTeam.Name ?? dbTeam.FullName,
				dbTeam.Abbreviation,
				BuildDivision(dbTeam.Division, dbTeam.Conference, dbTeam.League)) {
				Owner = BuildOwner(dbTeam.Owner), 
				ExternalSourceIds = BuildExternalSourceIds(dbTeam.ExternalSourceIds),
				SourceInfo = BuildSourceInfo(dbTeam.SourceInfo)
		};
		return result;
		}

		/// <summary>
		/// Lenient: a missing team or league gives null instead of throwing. The division chain
		/// takes the given league, not one from the team.
		/// </summary>
		public static Team BuildTeam(DataContracts.Sport.TeamRef team, MonikerRef league) {
			if (team == null || league == null)
				return null;

			return new Team(BuildEntityId(team), team.FullName ?? team.Name, team.Name ?? team.FullName, team.Abbr, BuildDivision(team.Division, team.Conference, league));
		}

		/// <summary>
		/// The same fallback pattern over Name and LegacyName, so both name fields are filled when
		/// either one is present.
		/// </summary>
		public static Team BuildTeam(DataContracts.TeamRef team, LeagueRef league) {
			if (team == null || league == null)
				return null;

			return new Team(
			BuildEntityId(team), 
			team.Name ?? team.LegacyName,
			team.LegacyName ?? team.Name,
			team.NameAbbr, 
			BuildDivision(team.Division, team.Conference, league));
		}

		/// <summary>
		/// Minimal team for share records: only id and name. Short name, abbreviation and division
		/// stay null.
		/// </summary>
		private static Team BuildTeam(BasicMonikerRef team) {
			if (team == null)
				return null;

			return new Team(BuildEntityId(team), team.Name, null, null, null);
		}

		/// <summary>
		/// A null input gives an empty list, not null. Entries with a blank Value are dropped, and
		/// Type is converted by numeric cast, so the two enums have to keep matching numbers.
		/// </summary>
		private static List<ExternalSourceId> BuildExternalSourceIds(IEnumerable<DataContracts.Sport.ExternalSourceId> sourceIds) {
			if (sourceIds == null)
				return new List<ExternalSourceId>();
			return sourceIds.Where(s => !String.IsNullOrWhiteSpace(s.Value)).Select(id => new ExternalSourceId((Model.Games.ExternalSourceType)id.Type, id.Value, id.Updated)).ToList();
		}

		/// <summary>
		/// Lineup entries have only names and a jersey number, so hands, birth data, body size,
		/// places and country are left at Unknown, null or zero. The caller picks the sport.
		/// </summary>
		public static Player BuildPlayer(LineupEntry player, bool isBaseball) {
			CommonContract.RequiresArgumentNotNull(player != null, "player");

			return new Player(
				BuildEntityId(player),
				isBaseball
				? DbConstants.Sports.Baseball
				: DbConstants.Sports.Softball,
				player.NameFirst,
				player.NameLast,
				Hand.Unknown,
				Hand.Unknown,
				null,
				0,
				0,
				null,
				null,
				null,
				null,
				FieldPosition.Unknown,
				player.JerseyNumber);
		}

		/// <summary>
		/// The sport comes from the record itself, and the default position goes through
		/// ToFieldPosition so the sport-specific ids are mapped.
		/// </summary>
		public static Player BuildPlayer(DataContracts.Sport.Player player) {
			CommonContract.RequiresArgumentNotNull(player != null, "player");

			return new Player(BuildEntityId(player),
				player.IsBaseball()
				? DbConstants.Sports.Baseball
				: DbConstants.Sports.Softball,
				player.FirstName,
				player.LastName,
				Hand.Unknown,
				Hand.Unknown,
				null,
				0,
				0,
				null,
				null,
				null,
				null,
				FieldPosition.Unknown,
				player.Number) {
				Owner = BuildOwner(player.Owner), 
				Position = ToFieldPosition(player.DefaultPosition, player.IsBaseball()),
				ExternalSourceIds = BuildExternalSourceIds(player.ExternalSourceIds)
		};
		}

		/// <summary>
		/// GetSpecialPlayer is tried first. When it returns a player, that object is returned as it
		/// is, and none of the owner, position, external id or source fields below are applied.
		/// </summary>
		public static Player BuildPlayer(this DataContracts.Sport.BatballPlayer dbPlayer) {
			CommonContract.RequiresArgumentNotNull(dbPlayer != null, "dbPlayer");

			// A birth date equal to DbConstants.Players.MinBirthDate means none is stored, so the
			// model gets null.
			DateTime? birthDate = null;
			if (dbPlayer.BirthDate != DbConstants.Players.MinBirthDate)
				birthDate = dbPlayer.BirthDate;

			// A stored weight or height of 1 is read as not set and becomes 0, the same value the
			// reference-based builders use.
			int weight = 0, height = 0;
			if (dbPlayer.Weight != 1)
				weight = dbPlayer.Weight;
			if (dbPlayer.Height != 1)
				height = dbPlayer.Height;

			var result = PracticeSession.GetSpecialPlayer(dbPlayer.Id) ?? new Player(
				BuildEntityId(dbPlayer),
				dbPlayer.IsBaseball()
					? DbConstants.Sports.Baseball
					: DbConstants.Sports.Softball,
				dbPlayer.FirstName,
				dbPlayer.LastName,
				ConvertHand(dbPlayer.Throws),
				ConvertHand(dbPlayer.Bats),
				birthDate,
				weight,
				height,
				dbPlayer.BirthPlace,
				dbPlayer.HomeTown,
				dbPlayer.HomeState,
				ConvertCountry(dbPlayer.CountryOfOrigin),
				FieldPosition.Unknown,
				dbPlayer.Number) {
					Owner = BuildOwner(dbPlayer.Owner), 
					ExternalSourceIds = BuildExternalSourceIds(dbPlayer.ExternalSourceIds),
					Position = ToFieldPosition(dbPlayer.DefaultPosition, dbPlayer.IsBaseball()),
					SourceInfo = BuildSourceInfo(dbPlayer.SourceInfo)
			};

			return result;
		}

		/// <summary>
		/// References have no jersey number, so null is passed for it. The caller chooses the
		/// sport.
		/// </summary>
		public static Player BuildPlayer(PlayerRef player, bool isBaseball) {
			CommonContract.RequiresArgumentNotNull(player != null, "player");

			return new Player(
				BuildEntityId(player),
					isBaseball
					? DbConstants.Sports.Baseball
					: DbConstants.Sports.Softball,
				player.FirstName,
				player.LastName,
				Hand.Unknown,
				Hand.Unknown,
				null,
				0,
				0,
				null,
				null,
				null,
				null,
				FieldPosition.Unknown,
				null);
		}

		/// <summary>
		/// The IEnumerable overloads below all materialize with ToArray, so every element is built
		/// right away.
		/// </summary>
		public static IEnumerable<Player> BuildPlayers(IEnumerable<DataContracts.Sport.Player> players) {

			CommonContract.RequiresArgumentNotNull(players != null, "players");

			return players.Select(BuildPlayer).ToArray();
		}

		public static IEnumerable<Player> BuildPlayers(IEnumerable<DataContracts.Sport.BatballPlayer> players) {
			CommonContract.RequiresArgumentNotNull(players != null, "players");

			return players.Select(BuildPlayer).ToArray();
		}

		public static IEnumerable<Player> BuildPlayers(IEnumerable<PlayerRef> players, bool isBaseball) {
			CommonContract.RequiresArgumentNotNull(players != null, "players");

			return players.Select(p => BuildPlayer(p, isBaseball)).ToArray();
		}

		[Obsolete("Use BuildGame(BaseballGameRef) instead when GameRef is replaced everywhere in data entities.")]
		public static Game BuildGameByRef(DataContracts.Sport.GameRef dbGame) {
			if (dbGame == null) {
				throw new ArgumentNullException("dbGame");
			}
			var result = new Game(
				BuildEntityId(dbGame),
				new DateTime(dbGame.Date.Ticks, DateTimeKind.Unspecified),
				BuildTeam(dbGame.AwayTeam, dbGame.League),
				BuildTeam(dbGame.HomeTeam, dbGame.League),
				BuildSeason(dbGame.Season, dbGame.League),
				BuildCompetition(dbGame.Competition),
				DoubleHeader.None);
			return result;
		}

		/// <summary>
		/// The constructor gets DoubleHeader.None, and the initializer then replaces it with the
		/// cast of GameNumber. The number is cast straight to the DoubleHeader enum.
		/// </summary>
		public static Game BuildGameByRef(DataContracts.GameRef dbGame) {
			if (dbGame == null) {
				throw new ArgumentNullException("dbGame");
			}

			var result = new Game(
				BuildEntityId(dbGame),
				new DateTime(dbGame.Date.Ticks, DateTimeKind.Unspecified),
				BuildTeam(dbGame.AwayTeam, dbGame.League),
				BuildTeam(dbGame.HomeTeam, dbGame.League),
				BuildSeason(dbGame.SeasonRef, dbGame.League),
				BuildCompetition(dbGame.Competition),
				DoubleHeader.None) {
					LogStatus = BuildLogStatus(dbGame.Status), LogPhase = (LoggingPhase)dbGame.Phase, OpsPhase = (Model.Games.OpsPhase)dbGame.OpsPhase,
					DoubleHeader = (DoubleHeader)dbGame.GameNumber
			};
			return result;
		}

		/// <summary>
		/// Like the previous overload but without log status. The double-header value comes from
		/// the record's DoubleHeader field.
		/// </summary>
		public static Game BuildGameByRef(DataContracts.Baseball.BatballGameRef dbGame) {
			if (dbGame == null) {
				throw new ArgumentNullException("dbGame");
			}

			var result = new Game(
				BuildEntityId(dbGame), 
				new DateTime(dbGame.Date.Ticks, DateTimeKind.Unspecified),
				BuildTeam(dbGame.AwayTeam, dbGame.League),
				BuildTeam(dbGame.HomeTeam, dbGame.League),
				BuildSeason(dbGame.SeasonRef, dbGame.League),
				BuildCompetition(dbGame.Competition),
				DoubleHeader.None) {DoubleHeader = (DoubleHeader)dbGame.DoubleHeader, LogPhase = (LoggingPhase)dbGame.Phase, OpsPhase = (Model.Games.OpsPhase)dbGame.OpsPhase};
			return result;
		}

		/// <summary>
		/// Keeps the clock ticks but sets the kind to Unspecified, so later time-zone handling does
		/// not treat the value as local or UTC.
		/// </summary>
		public static DateTime BuildGameDate(DateTime dbGameDate) {
			return new DateTime(dbGameDate.Ticks, DateTimeKind.Unspecified);
		}

		/// <summary>
		/// Full game build. The core game comes from the shared team, season and competition
		/// builders. Scores are written both to Score and to each side's RunsCount. Name, date,
		/// time zone, sport, source and creation time are then set in a fixed order, because the
		/// date step reads the time zone set just before it.
		/// </summary>
		public static Game BuildGame(BatballGame dbGame, ITimeZonesProvider timeZonesProvider) {
			if (dbGame == null) {
				throw new ArgumentNullException("dbGame");
			}
			if (timeZonesProvider == null) {
				throw new ArgumentNullException("timeZonesProvider");
			}

			var result = new Game(BuildEntityId(dbGame), BuildGameDate(dbGame.Date), BuildTeam(dbGame.AwayTeam, dbGame.League), BuildTeam(dbGame.HomeTeam, dbGame.League), BuildSeason(dbGame.Season, dbGame.League), BuildCompetition(dbGame.Competition), DoubleHeader.None){
				Ids = dbGame.Ids, DoubleHeader = (DoubleHeader)dbGame.DoubleHeader, Score = { Home = dbGame.HomeScore, Away = dbGame.AwayScore }, AwayTeam = { RunsCount = dbGame.AwayScore }, HomeTeam = { RunsCount = dbGame.HomeScore }, Owner = BuildOwner(dbGame.Owner), LinkedGameId = BuildEntityId(dbGame.LinkedGame), Stadium = BuildStadium(dbGame.Venue), LogStatus = BuildLogStatus(dbGame.Status), LogPhase = (LoggingPhase)dbGame.Phase, OpsPhase = (Model.Games.OpsPhase)dbGame.OpsPhase, IsTrainingGame = dbGame.IsTrainingGame, IsPracticeGame = dbGame.IsPracticeGame, VideoSource = (Model.Games.VideoSource)dbGame.VideoSource, Comment = dbGame.Comment, Labels = BuildTrainingWorkoutLabelsFlat(dbGame.Labels).ToList(), PitchComAwayTeam = dbGame.PitchComAwayTeam, PitchComHomeTeam = dbGame.PitchComHomeTeam
			};
			// With no stored name, the name is the two short names joined by " @ ", for example
			// "Hawks @ Owls". This reads result.AwayTeam.Team and result.HomeTeam.Team, so both
			// teams must have been built.
			result.Name = dbGame.Name == null ? result.AwayTeam.Team.ShortName + " @ " + result.HomeTeam.Team.ShortName : dbGame.Name.AdjustGameName();

			if (dbGame.LogDate.HasValue) {
				result.LogDate = dbGame.LogDate.Value;
			}
			// The time zone is set only for a non-empty key. Otherwise it stays as the constructor
			// left it, which drives the branch below.
			if (!String.IsNullOrEmpty(dbGame.TimeZone)) {
				result.TimeZone = timeZonesProvider.GetTimeZoneByKey(dbGame.TimeZone);
			}
			// Without a time zone, or with no UTC value, the stored calendar day gets the time of
			// day of Utc. For example, a day at midnight with Utc at 18:30 gives that day at 18:30
			// with no offset applied.
			if (result.TimeZone == null || dbGame.Utc == default(DateTime)) {
				// pre 2.0.11 data
				result.Date = new DateTime(dbGame.Date.Ticks, DateTimeKind.Unspecified) + dbGame.Utc.TimeOfDay;
			}
			else {
				// Otherwise the UTC instant is converted into the game's zone and stored with
				// Unspecified kind, so it reads as local stadium time.
				var gameDateWithValidTime = timeZonesProvider.ConvertFromUtc(dbGame.Utc, result.TimeZone);
				result.Date = new DateTime(gameDateWithValidTime.Ticks, DateTimeKind.Unspecified);
			}

			result.SportId = BuildEntityId(dbGame.Sport);
			result.SourceInfo = BuildSourceInfo(dbGame.SourceInfo);

			// Creation times from year 1900 or earlier are treated as unset, and the model keeps
			// its own default.
			if (dbGame.Created.Year > 1900) {
				result.Created = dbGame.Created;
			}
			return result;
		}

		/// <summary>
		/// Every game shares one time-zone provider, and the result is materialized.
		/// </summary>
		public static IEnumerable<Game> BuildGames(this IEnumerable<BatballGame> dbGames, ITimeZonesProvider timeZonesProvider) {
			if (dbGames == null) {
				throw new ArgumentNullException("dbGames");
			}
			if (timeZonesProvider == null) {
				throw new ArgumentNullException("timeZonesProvider");
			}

			return dbGames.Select(g => BuildGame(g, timeZonesProvider)).ToArray();
		}

		/// <summary>
		/// Copies the share record into the model. Teams, season and competition come from the
		/// lenient builders. BuildLeague throws when the record's League is null.
		/// </summary>
		public static SharedGame BuildSharedGame(DataContracts.Baseball.SharedGame dbGame) {
			var result = new SharedGame{Id = new EntityId(dbGame.Id, dbGame.Iid), 
				Owner = BuildOwner(dbGame.Owner), 
				GameId = dbGame.GameId, 
				SharedBy = BuildTeam(dbGame.SharedBy), 
				SharedToTeamIds = dbGame.SharedToTeamIds, 
				ShareDate = dbGame.ShareDate, 
				CopiedByTeamIds = dbGame.CopiedByTeamIds, 
				GameDate = dbGame.GameDate, 
				AwayTeam = BuildTeam(dbGame.AwayTeam, dbGame.League),
				HomeTeam = BuildTeam(dbGame.HomeTeam, dbGame.League),
				DoubleHeader = dbGame.DoubleHeader, 
				AwayTeamScore = dbGame.AwayTeamScore, 
				HomeTeamScore = dbGame.HomeTeamScore, 
				League = BuildLeague(dbGame.League),
				Season = BuildSeason(dbGame.Season, dbGame.League),
				Competition = BuildCompetition(dbGame.Competition),
				Status = BuildLogStatus(dbGame.Status), 
				NumberOfAngles = dbGame.NumberOfAngles, 
				IsLinked = dbGame.IsLinked, 
				Sport = BuildEntityId(dbGame.Sport), 
				SharedAngles = dbGame.SharedAngles, 
				Version = dbGame.Version, 
				VersionByTeamIds = dbGame.VersionByTeamIds, 
				SharedToLeagueIds = dbGame.SharedToLeagueIds, 
				TotalAnglesCount = dbGame.TotalAnglesCount};			
			return result;
		}

		/// <summary>
		/// Fills hits, errors and per-inning runs into an existing game. It does nothing when the
		/// game's logging configuration allows an incomplete lineup or no line score, or when no
		/// line score is given.
		/// </summary>
		public static void BuildLineScore(Game game, LineScore lineScore) {
			CommonContract.RequiresArgumentNotNull(game != null, "game");

			if (game.LoggingConfiguration.AllowsIncompleteLineupOrNoLineScore || lineScore == null)
				return;

			if (lineScore.Hits != null) {
				game.AwayTeam.HitsCount = lineScore.Hits.Away;
				game.HomeTeam.HitsCount = lineScore.Hits.Home;
			}
			if (lineScore.Errors != null) {
				game.AwayTeam.ErrorsCount = lineScore.Errors.Away;
				game.HomeTeam.ErrorsCount = lineScore.Errors.Home;
			}
			if (lineScore.Innings != null) {
				// List position i holds inning i + 1, so index 0 fills inning 1. Innings not yet
				// on the game are created first, so a nine-entry list makes sure innings 1 to 9
				// exist.
				for (var i = 0; i < lineScore.Innings.Count; i++) {
					var inning = game[i + 1];
					if (inning == null) {
						inning = game.GetOrAddInning(i + 1);
					}
					// Away runs go to the top half and home runs to the bottom half.
					inning.Top.Score = lineScore.Innings[i].Away;
					inning.Bottom.Score = lineScore.Innings[i].Home;
				}
			}
		}

		/// <summary>
		/// Private overload for bare references: id and name only, with no location or owner.
		/// </summary>
		private static Stadium BuildStadium(BasicMonikerRef monkeyRef) {
			if (monkeyRef == null)
				return null;

			return new Stadium(BuildEntityId(monkeyRef), monkeyRef.Name);
		}

		/// <summary>
		/// A venue also carries its location and owner. A null venue gives null.
		/// </summary>
		public static Stadium BuildStadium(Venue venue) {
			if (venue == null)
				return null;

			return new Stadium(BuildEntityId(venue), venue.Name) {Location = venue.Location, Owner = BuildOwner(venue.Owner)};
		}

		/// <summary>
		/// Each venue is mapped through the public overload, so null elements become null stadiums.
		/// </summary>
		public static IEnumerable<Stadium> BuildStadiums(IEnumerable<Venue> result) {
			return result.Select(BuildStadium).ToArray();
		}

		/// <summary>
		/// The three BuildCompetition overloads build the same id-and-name object from different
		/// reference types, and each returns null for null input.
		/// </summary>
		public static Competition BuildCompetition(BasicMonikerRef competition) {
			if (competition == null)
				return null;

			return new Competition(new EntityId(competition.Id, competition.Iid), competition.Name);
		}

		public static Competition BuildCompetition(CompetitionRef competition) {
			if (competition == null)
				return null;

			return new Competition(new EntityId(competition.Id, competition.Iid), competition.Name);
		}

		public static Competition BuildCompetition(DataContracts.Sport.Competition competition) {
			if (competition == null)
				return null;

			return new Competition(new EntityId(competition.Id, competition.Iid), competition.Name);
		}

		/// <summary>
		/// No ToArray here, so the mapping is deferred and runs again each time the result is
		/// enumerated.
		/// </summary>
		public static IEnumerable<Competition> BuildCompetitions(IEnumerable<DataContracts.Sport.Competition> competitions) {
			if (competitions == null) {
				throw new ArgumentNullException("competitions");
			}

			return competitions.Select(BuildCompetition);
		}

		/// <summary>
		/// The conference's league goes through BuildLeague, so a conference with a null League
		/// throws.
		/// </summary>
		public static Conference BuildConference(DataContracts.Sport.Conference conference) {
			if (conference == null)
				return null;
			return new Conference(new EntityId(conference.Id, conference.Iid), conference.Name, conference.Abbreviation, BuildLeague(conference.League));
		}

		/// <summary>
		/// Used by the team and division chains. A null conference gives null, but a non-null
		/// conference with a null league throws in BuildLeague.
		/// </summary>
		private static Conference BuildConference(MonikerRef conference, MonikerRef league) {
			if (conference == null)
				return null;
			return new Conference(new EntityId(conference.Id, conference.Iid), conference.Name, conference.Abbr, BuildLeague(league));
		}

		private static Conference BuildConference(ConferenceRef conference, LeagueRef league) {
			if (conference == null)
				return null;
			return new Conference(new EntityId(conference.Id, conference.Iid), conference.Name, conference.NameAbbrev, BuildLeague(league));
		}

		/// <summary>
		/// Deferred like BuildCompetitions. Elements are built when the result is enumerated.
		/// </summary>
		public static IEnumerable<Conference> BuildConferences(IEnumerable<DataContracts.Sport.Conference> conferences) {
			if (conferences == null) {
				throw new ArgumentNullException("conferences");
			}

			return conferences.Select(BuildConference);
		}

		/// <summary>
		/// Chains division, then conference, then league. A missing conference gives a division
		/// with a null conference.
		/// </summary>
		public static Division BuildDivision(DataContracts.Sport.Division division) {
			if (division == null)
				return null;

			return new Division(new EntityId(division.Id, division.Iid), division.Name, division.Abbreviation, BuildConference(division.Conference, division.League));
		}

		private static Division BuildDivision(MonikerRef division, MonikerRef conference, MonikerRef league) {
			if (division == null)
				return null;

			return new Division(new EntityId(division.Id, division.Iid), division.Name, division.Abbr, BuildConference(conference, league));
		}

		private static Division BuildDivision(DivisionRef division, ConferenceRef conference, LeagueRef league) {
			if (division == null)
				return null;

			return new Division(new EntityId(division.Id, division.Iid), division.Name, division.NameAbbrev, BuildConference(conference, league));
		}

		/// <summary>
		/// Also deferred, with no materialization.
		/// </summary>
		public static IEnumerable<Division> BuildDivisions(IEnumerable<DataContracts.Sport.Division> divisions) {
			if (divisions == null) {
				throw new ArgumentNullException("divisions");
			}

			return divisions.Select(BuildDivision);
		}

		/// <summary>
		/// An umpire takes its name from the linked player. Without a player no umpire is built,
		/// and the method returns null.
		/// </summary>
		public static Referee BuildUmpire(BaseballGameUmpire dbUmpire) {
			if (dbUmpire == null)
				return null;
			if (dbUmpire.Player == null)
				return null;

			return new Referee(BuildEntityId(dbUmpire), dbUmpire.Player.FirstName, dbUmpire.Player.LastName) {Owner = BuildOwner(dbUmpire.Owner)};
		}

		public static Referee BuildUmpire(this DataContracts.Sport.Referee referee) {
			if (referee == null)
				return null;

			return new Referee(BuildEntityId(referee), referee.FirstName, referee.LastName) {Owner = BuildOwner(referee.Owner)};
		}

		public static IEnumerable<Referee> BuildUmpires(IEnumerable<DataContracts.Sport.Referee> result) {
			return result.Select(BuildUmpire).ToArray();
		}

		/// <summary>
		/// Returns the first entry with no home or away side whose position id equals the fixed id
		/// marked in the inline comment, or null if none matches.
		/// </summary>
		public static BaseballGameUmpire FindGameUmpire(this IEnumerable<BaseballGameUmpire> response) {
			if (response == null) {
				throw new ArgumentNullException("response");
			}

			return response.FirstOrDefault(p => p.IsHome == null && p.Position?.Id == "573d688d080cc2cbe8aecbb6" /* HP */);
		}

		/// <summary>
		/// Position comes first. Only when it maps to Unknown are the pinch flags checked, in the
		/// order pinch hitter, pinch runner, courtesy runner. A null player gives Unknown.
		/// </summary>
		public static FieldPosition ConvertFieldPosition(BaseballEventPlayer player, bool isBaseball) {
			var position = FieldPosition.Unknown;
			if (player != null) {
				position = ToFieldPosition(player.Position, isBaseball);
				if (position == FieldPosition.Unknown) {
					if (player.PinchHitter)
						position = FieldPosition.PinchHitter;
					else if (player.PinchRunner)
						position = FieldPosition.PinchRunner;
					else if (player.CourtesyRunner)
						position = FieldPosition.CourtesyRunner;
				}
			}
			return position;
		}

		// Shared

		public static FieldPosition ToFieldPosition(this MonikerRef position, bool isBaseball) {
			if (position == null)
				return FieldPosition.Unknown;
			if (isBaseball && position.Iid == 0)
				return FieldPosition.DesignatedHitter; // our DH uses 'artificial' iid 0
			if (!isBaseball && position.Iid == 100)
				return FieldPosition.SoftballPinchHitter; // softball PH
			if (position.Iid == 200)
				return FieldPosition.GenericPinchRunner; // PR, is the same for both sports, using 'artificial' iid 200
			return (FieldPosition)position.Iid;
		}

		/// <summary>
		/// Every listed status maps to a log status. Any other value throws NotSupportedException,
		/// so a new source status needs a case here before such games can be built.
		/// </summary>
		private static GameLogStatus BuildLogStatus(GameStatus status) {
			switch (status) {
				case GameStatus.Recorded:
					return GameLogStatus.NotLogged;
				case GameStatus.Scheduled:
				case GameStatus.InProgress:
				case GameStatus.NotScored:
				case GameStatus.Exhibition:
				case GameStatus.Suspended:
				case GameStatus.Rescheduled:
				case GameStatus.Temporary:
				case GameStatus.Deleted:
				case GameStatus.ReplayReview:
					return GameLogStatus.NotScored;
				case GameStatus.Logged:
					return GameLogStatus.Logged;
				case GameStatus.Legacy:
					return GameLogStatus.Verified;
				case GameStatus.Cancelled:
				case GameStatus.Canceled:
					return GameLogStatus.Cancelled;
				// The play states of a game read as the game lists read them (003's HasLogStatus):
				// a finished game is logged, a game not yet played is upcoming.
				case GameStatus.Final:
				case GameStatus.CompletedEarly:
				case GameStatus.GameOver:
					return GameLogStatus.Logged;
				case GameStatus.None:
				case GameStatus.Unknown:
				case GameStatus.Postponed:
				case GameStatus.PreGame:
				case GameStatus.Preview:
				case GameStatus.Warmup:
				case GameStatus.DelayedStart:
				case GameStatus.Delayed:
				case GameStatus.RainDelay:
					return GameLogStatus.UpComing;
				default:
					throw new NotSupportedException<GameStatus>(status);
			}
		}

		/// <summary>
		/// An extension method. Any value other than Left, Right or Switch, including one that is
		/// not defined, gives Unknown.
		/// </summary>
		public static Hand ConvertHand(this LeftRight value) {
			switch (value) {
				case LeftRight.Left:
					return Hand.Left;
				case LeftRight.Right:
					return Hand.Right;
				case LeftRight.Switch:
					return Hand.Switch;
				default:
					return Hand.Unknown;
			}
		}

		/// <summary>
		/// A missing country gives null, not an empty value.
		/// </summary>
		private static Country ConvertCountry(BasicMonikerRef dbCountry) {
			return dbCountry == null ? null : new Country(new EntityId(dbCountry.Id, dbCountry.Iid), dbCountry.Name);
		}

		internal static FieldingErrors Convert(this LanvaLix.Baseball.FieldingError value) {
			switch (value) {
				// The source value Both becomes the general Error flag, and Fielding becomes Glove.
				// Unlisted values become None.
				case LanvaLix.Baseball.FieldingError.Both:
					return FieldingErrors.Error;
				case LanvaLix.Baseball.FieldingError.Throwing:
					return FieldingErrors.Throw;
				case LanvaLix.Baseball.FieldingError.Fielding:
					return FieldingErrors.Glove;
				case LanvaLix.Baseball.FieldingError.MissedCatch:
					return FieldingErrors.Missed;
				case LanvaLix.Baseball.FieldingError.Dropped:
					return FieldingErrors.Dropped;
				default:
					return FieldingErrors.None;
			}
		}

		/// <summary>
		/// The source Yes maps to OnTheBase. Every other value, including unlisted ones, gives
		/// None.
		/// </summary>
		internal static HoldingRunner ConvertHoldingRunnerOn(LanvaLix.Baseball.HoldingRunner holdingRunnerOn1B) {
			switch (holdingRunnerOn1B) {
				case LanvaLix.Baseball.HoldingRunner.Yes:
					return HoldingRunner.OnTheBase;
				case LanvaLix.Baseball.HoldingRunner.LeadOff:
					return HoldingRunner.LeadOff;
				case LanvaLix.Baseball.HoldingRunner.Pickoff:
					return HoldingRunner.Pickoff;
				default:
					return HoldingRunner.None;
			}
		}

		/// <summary>
		/// Joins a list of source values into one flag set. Duplicates change nothing, unlisted
		/// values are skipped, and null or empty input gives Unknown. For example, [Low, Inside,
		/// Low] gives Low | Inside.
		/// </summary>
		public static ThrowAccuracy Convert(this IEnumerable<LanvaLix.Baseball.ThrowAccuracy> values) {
			if (values == null)
				return ThrowAccuracy.Unknown;

			var result = ThrowAccuracy.Unknown;
			foreach (var value in values) {
				switch (value) {
					case LanvaLix.Baseball.ThrowAccuracy.Low:
						result |= ThrowAccuracy.Low;
						break;
					case LanvaLix.Baseball.ThrowAccuracy.High:
						result |= ThrowAccuracy.High;
						break;
					case LanvaLix.Baseball.ThrowAccuracy.Inside:
						result |= ThrowAccuracy.Inside;
						break;
					case LanvaLix.Baseball.ThrowAccuracy.Outside:
						result |= ThrowAccuracy.Outside;
						break;
					case LanvaLix.Baseball.ThrowAccuracy.Wide:
						result |= ThrowAccuracy.Wide;
						break;
					case LanvaLix.Baseball.ThrowAccuracy.Backhand:
						result |= ThrowAccuracy.Backhand;
						break;
					case LanvaLix.Baseball.ThrowAccuracy.Forehand:
						result |= ThrowAccuracy.Forehand;
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Assist is set as a flag. Putout values are counted rather than set, and the count is
		/// turned into a flag after the loop.
		/// </summary>
		internal static TouchAttributes Convert(this IEnumerable<TouchAttribute> values) {
			var result = TouchAttributes.None;
			var touchCount = 0;
			foreach (var value in values) {
				switch (value) {
					case TouchAttribute.Assist:
						result |= TouchAttributes.Assist;
						break;
					case TouchAttribute.Putout:
						touchCount++;
						break;
				}
			}

			// Each Putout value counts as one touch. One to three set Putout, DoublePutout or
			// TriplePutout. Zero, or more than three, add no count flag. For example, [Putout,
			// Assist, Putout] gives Assist | DoublePutout.
			switch (touchCount) {
				case 1:
					result |= TouchAttributes.Putout;
					break;
				case 2:
					result |= TouchAttributes.DoublePutout;
					break;
				case 3:
					result |= TouchAttributes.TriplePutout;
					break;
			}

			return result;
		}

		/// <summary>
		/// Same flag-joining pattern as the throw-accuracy converter. Null or empty input gives
		/// None.
		/// </summary>
		internal static ReceiveType Convert(this IEnumerable<LanvaLix.Baseball.ReceiveType> values) {
			if (values == null)
				return ReceiveType.None;

			var result = ReceiveType.None;
			foreach (var value in values) {
				switch (value) {
					case LanvaLix.Baseball.ReceiveType.Chest:
						result |= ReceiveType.Chest;
						break;
					case LanvaLix.Baseball.ReceiveType.Face:
						result |= ReceiveType.Face;
						break;
					case LanvaLix.Baseball.ReceiveType.Head:
						result |= ReceiveType.Head;
						break;
					case LanvaLix.Baseball.ReceiveType.Left:
						result |= ReceiveType.Left;
						break;
					// The source value Proper maps to the model's Standard flag.
					case LanvaLix.Baseball.ReceiveType.Proper:
						result |= ReceiveType.Standard;
						break;
					case LanvaLix.Baseball.ReceiveType.Right:
						result |= ReceiveType.Right;
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Source Overhand and Underhand map to the model's OverhandToss and UnderhandToss. All
		/// other listed names map to the flag with the same name, and unlisted values are skipped.
		/// </summary>
		public static ThrowType Convert(this IEnumerable<LanvaLix.Baseball.ThrowType> values) {
			if (values == null)
				return ThrowType.Unknown;

			var result = ThrowType.Unknown;
			foreach (var value in values) {
				switch (value) {
					case LanvaLix.Baseball.ThrowType.IGrabbed:
						result |= ThrowType.IGrabbed;
						break;
					case LanvaLix.Baseball.ThrowType.Bare:
						result |= ThrowType.Bare;
						break;
					case LanvaLix.Baseball.ThrowType.Bounce:
						result |= ThrowType.Bounce;
						break;
					case LanvaLix.Baseball.ThrowType.Knuckle:
						result |= ThrowType.Knuckle;
						break;
					case LanvaLix.Baseball.ThrowType.No:
						result |= ThrowType.No;
						break;
					case LanvaLix.Baseball.ThrowType.Overhand:
						result |= ThrowType.OverhandToss;
						break;
					case LanvaLix.Baseball.ThrowType.Upper:
						result |= ThrowType.Upper;
						break;
					case LanvaLix.Baseball.ThrowType.Underhand:
						result |= ThrowType.UnderhandToss;
						break;
					case LanvaLix.Baseball.ThrowType.Low:
						result |= ThrowType.Low;
						break;
					case LanvaLix.Baseball.ThrowType.Medium:
						result |= ThrowType.Medium;
						break;
					case LanvaLix.Baseball.ThrowType.Gloved:
						result |= ThrowType.Gloved;
						break;
					case LanvaLix.Baseball.ThrowType.Above:
						result |= ThrowType.Above;
						break;
					case LanvaLix.Baseball.ThrowType.Below:
						result |= ThrowType.Below;
						break;
					case LanvaLix.Baseball.ThrowType.Behind:
						result |= ThrowType.Behind;
						break;
					case LanvaLix.Baseball.ThrowType.InFront:
						result |= ThrowType.InFront;
						break;
					case LanvaLix.Baseball.ThrowType.Sidearm:
						result |= ThrowType.Sidearm;
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Joins timeout reasons and mound-visit reasons into one flag set. Either array may be
		/// null. For example, timeouts [Injury] with mound visits [Substitution] give InjuryTimeout
		/// | SubstitutionMoundVisit.
		/// </summary>
		internal static InterruptionOfPlayReason Convert(this LanvaLix.Baseball.InterruptionOfPlayTimeout[] timeouts, LanvaLix.Baseball.InterruptionOfPlayMoundVisit[] moundVisits) {
			var reason = InterruptionOfPlayReason.None;
			if (timeouts != null) {
				foreach (var timeout in timeouts) {
					switch (timeout) {
						case LanvaLix.Baseball.InterruptionOfPlayTimeout.EquipmentProblem:
							reason |= InterruptionOfPlayReason.EquipmentTimeout;
							break;
						case LanvaLix.Baseball.InterruptionOfPlayTimeout.Injury:
							reason |= InterruptionOfPlayReason.InjuryTimeout;
							break;
						case LanvaLix.Baseball.InterruptionOfPlayTimeout.Other:
							reason |= InterruptionOfPlayReason.OtherTimeout;
							break;
					}
				}
			}
			if (moundVisits != null) {
				foreach (var moundVisit in moundVisits) {
					switch (moundVisit) {
						case LanvaLix.Baseball.InterruptionOfPlayMoundVisit.EquipmentProblem:
							reason |= InterruptionOfPlayReason.EquipmentMoundVisit;
							break;
						case LanvaLix.Baseball.InterruptionOfPlayMoundVisit.Injury:
							reason |= InterruptionOfPlayReason.InjuryMoundVisit;
							break;
						case LanvaLix.Baseball.InterruptionOfPlayMoundVisit.Substitution:
							reason |= InterruptionOfPlayReason.SubstitutionMoundVisit;
							break;
						case LanvaLix.Baseball.InterruptionOfPlayMoundVisit.Other:
							reason |= InterruptionOfPlayReason.OtherMoundVisit;
							break;
					}
				}
			}
			return reason;
		}

		// Annotations

		public static void BuildGameAnnotation(Game game, BaseballTeamLoggerBaseballGameAnnotation annotation) {
			if (annotation == null)
				return;
			if (game == null) {
				throw new ArgumentNullException("game");
			}

			game.AnnotationId = BuildEntityId(annotation);
			game.FlagsCount = annotation.FlagsCount;
			game.NotesCount = annotation.NotesCount;
			// A positive last-logged inning is created if missing before the indexer reads it,
			// because the indexer returns null for an inning that does not exist. The top or
			// bottom half is then picked by LastLoggedInningTop.
			if (annotation.LastLoggedInning > 0) {
				if (game[annotation.LastLoggedInning] == null) {
					game.GetOrAddInning(annotation.LastLoggedInning);
				}
				game.LastLoggedInningHalf = annotation.LastLoggedInningTop ? game[annotation.LastLoggedInning].Top : game[annotation.LastLoggedInning].Bottom;
			}
			game.ExternalGameId = annotation.ExternalGameId;
			game.ExternalStadium = annotation.ExternalStadium;
			game.NonBipClipLength = annotation.NonBipClipLength;
			game.BipClipLength = annotation.BipClipLength;
			// The file type is parsed by enum name into FileTypeVersion.
			game.CopiedExternalDataFields = annotation.CopiedDataFields.ToModel();
			game.ExternalFileType = annotation.FileType.ToEnumByName<FileTypeVersion>();
		}

		/// <summary>
		/// Mirrors BuildGameAnnotation for practice sessions: the same no-op on a null annotation
		/// and the same create-then-pick handling of the last logged inning.
		/// </summary>
		public static void BuildPracticeSessionAnnotation(PracticeSession session, PracticeSessionAnnotation annotation) {
			if (annotation == null)
				return;
			if (session == null) {
				throw new ArgumentNullException("session");
			}

			session.AnnotationId = BuildEntityId(annotation);
			session.FlagsCount = annotation.FlagsCount;
			session.NotesCount = annotation.NotesCount;
			if (annotation.LastLoggedInning > 0) {
				if (session[annotation.LastLoggedInning] == null) {
					session.GetOrAddInning(annotation.LastLoggedInning);
				}
				session.LastLoggedInningHalf = annotation.LastLoggedInningTop ? session[annotation.LastLoggedInning].Top : session[annotation.LastLoggedInning].Bottom;
			}
			session.ExternalStadium = annotation.ExternalStadium;
			session.NonBipClipLength = annotation.NonBipClipLength;
			session.BipClipLength = annotation.BipClipLength;
			session.CopiedExternalDataFields = annotation.CopiedDataFields.ToModel();
			session.ExternalFileType = annotation.FileType.ToEnumByName<FileTypeVersion>();
			session.ExternalGameId = annotation.ExternalGameId;
		}

		/// <summary>
		/// Null tickets inside the sequence become null entries and do not throw.
		/// </summary>
		public static IEnumerable<Ticket> BuildTickets(IEnumerable<DataContracts.Ticketing.Ticket> tickets) {
			if (tickets == null) {
				throw new ArgumentNullException("tickets");
			}

			return tickets.Select(BuildTicket).ToArray();
		}

		private static Ticket BuildTicket(DataContracts.Ticketing.Ticket ticket) {
			if (ticket == null)
				return null;
			// The job type is stored as its enum name text.
			return new Ticket(ticket.Title, ticket.Description, ticket.JobType.ToString());
		}

		/// <summary>
		/// Without stored configuration the shared default is used. Otherwise the workflow is the
		/// smaller of the home and away team values, for example home 2 and away 1 give 1. Every
		/// other setting comes from the home team only.
		/// </summary>
		internal static IGameLoggingConfiguration BuildGameLoggingConfiguration(BatBallLoggerGameLoggingConfiguration dbGameLoggingConfiguration) {
			if (dbGameLoggingConfiguration == null)
				return GameLoggingConfiguration.Default;
			
			var loggingWorkflow = dbGameLoggingConfiguration.HomeTeam.LoggingWorkflow;
			var loggingWorkflowAwayTeam = dbGameLoggingConfiguration.AwayTeam.LoggingWorkflow;
			var config = loggingWorkflow < loggingWorkflowAwayTeam ? loggingWorkflow : loggingWorkflowAwayTeam;

			return new GameLoggingConfiguration(
				(LoggingWorkflow)config, 
				dbGameLoggingConfiguration.HomeTeam.SupportsAdvancedTags, 
				dbGameLoggingConfiguration.HomeTeam.AllowsIncompleteLineupOrNoLineScore, 
				dbGameLoggingConfiguration.HomeTeam.AllowsDuplicateBatters, 
				dbGameLoggingConfiguration.HomeTeam.ShouldAddExtraInningHalf2ndBaseRunner,
				dbGameLoggingConfiguration.HomeTeam.VelocityUnit.ToMeasureVelocity(),
				dbGameLoggingConfiguration.HomeTeam.PermitPracticeMode,
				dbGameLoggingConfiguration.HomeTeam.AllowsDHBatsInsteadPositionChange);
		}

		/// <summary>
		/// Maps tagging job types to logging phases. Both the level-2 and unified job types give
		/// phase two, and any other job type gives None.
		/// </summary>
		public static LoggingPhase GetLogPhase(JobType status) {
			switch (status) {
				case JobType.TaggingService4:
					return LoggingPhase.PhaseOne;
				case JobType.TaggingService4Level2:
				case JobType.UnifiedTagging:
					return LoggingPhase.PhaseTwo;
				case JobType.TaggingService4Level3:
					return LoggingPhase.PhaseThree;
				default:
					return LoggingPhase.None;
			}
		}

		/// <summary>
		/// Each element goes through the private builder, which throws on a null element.
		/// </summary>
		public static IEnumerable<TeamOrPlayerSearchResult> BuildTeamSearchResults(IEnumerable<DataContracts.Baseball.TeamSearchResult> dbTeams) {
			if (dbTeams == null) {
				throw new ArgumentNullException("dbTeams");
			}

			return dbTeams.Select(BuildTeamSearchResults).ToArray();
		}

		/// <summary>
		/// Reads TeamRef, LeagueRef and LastPlayedSeasonRef without null checks, so each one must
		/// be present.
		/// </summary>
		private static TeamOrPlayerSearchResult BuildTeamSearchResults(DataContracts.Baseball.TeamSearchResult dbTeam) {
			if (dbTeam == null) {
				throw new ArgumentNullException("dbTeam");
			}

			return new TeamOrPlayerSearchResult(
				dbTeam.TeamRef.Id,
				dbTeam.LeagueRef.Id,
				dbTeam.LeagueRef.NameAbbrev,
				dbTeam.LastPlayedSeasonRef.Id,
				dbTeam.TeamRef.Id,
				dbTeam.TeamRef.Name);
		}

		public static IEnumerable<TeamOrPlayerSearchResult> BuildPlayerSearchResults(IEnumerable<DataContracts.Baseball.PlayerSearchResult> dbPlayers) {
			if (dbPlayers == null) {
				throw new ArgumentNullException("dbPlayers");
			}

			return dbPlayers.Select(BuildPlayerSearchResults).ToArray();
		}

		/// <summary>
		/// Position, bats and throws are turned into abbreviation text. Position is resolved
		/// through GameEventsBuilder's GetFieldPosition, and the hands through ConvertHand.
		/// </summary>
		private static TeamOrPlayerSearchResult BuildPlayerSearchResults(DataContracts.Baseball.PlayerSearchResult dbPlayer) {
			if (dbPlayer == null) {
				throw new ArgumentNullException("dbPlayer");
			}

			return new TeamOrPlayerSearchResult(
				dbPlayer.PlayerId,
				dbPlayer.FirstName,
				dbPlayer.LastName,
				GameEventsBuilder<Game, BatballEventEntity>.GetFieldPosition(dbPlayer.Position).GetAbbreviation(),
				ConvertHand(dbPlayer.Bats).GetAbbreviation(),
				ConvertHand(dbPlayer.Throws).GetAbbreviation(),
				dbPlayer.JerseyNumber,
				dbPlayer.LeagueRef.Id,
				dbPlayer.LeagueRef.NameAbbrev,
				dbPlayer.LastPlayedSeasonRef.Id,
				dbPlayer.LastPlayedSeasonRef.Iid,
				dbPlayer.TeamRef.Id,
				dbPlayer.TeamRef.Name);
		}

		/// <summary>
		/// Builds a practice session in the same steps as BuildGame: name, log date, time zone,
		/// then date. The date handling works the same way, so the time zone must be set before the
		/// date branch runs.
		/// </summary>
		public static PracticeSession BuildPracticeSession(DataContracts.Baseball.Practice.PracticeSession dbSession, ITimeZonesProvider timeZonesProvider) {
			if (dbSession == null) {
				throw new ArgumentNullException("dbSession");
			}
			if (timeZonesProvider == null) {
				throw new ArgumentNullException("timeZonesProvider");
			}

			var result = new PracticeSession(BuildEntityId(dbSession), BuildGameDate(dbSession.Date), BuildTeam(dbSession.AwayTeam, dbSession.League), BuildTeam(dbSession.HomeTeam, dbSession.League), dbSession.Type.ToEnumByName<Model.Practice.PracticeSessionType>(), BuildSeason(dbSession.Season, dbSession.League), (DoubleHeader)dbSession.DoubleHeader){ Owner = BuildOwner(dbSession.Owner) };
			result.Name = dbSession.Name == null ? result.AwayTeam.Team.ShortName + " @ " + result.HomeTeam.Team.ShortName : dbSession.Name.AdjustGameName();
			if (dbSession.LogDate.HasValue) {
				result.LogDate = dbSession.LogDate.Value;
			}
			if (!String.IsNullOrEmpty(dbSession.TimeZone)) {
				result.TimeZone = timeZonesProvider.GetTimeZoneByKey(dbSession.TimeZone);
                    }
			if (result.TimeZone == null || dbSession.Utc == default(DateTime)) {
				// pre 2.0.11 data
				result.Date = new DateTime(dbSession.Date.Ticks, DateTimeKind.Unspecified) + dbSession.Utc.TimeOfDay;
			}
			else {
				var gameDateWithValidTime = timeZonesProvider.ConvertFromUtc(dbSession.Utc, result.TimeZone);
				result.Date = new DateTime(gameDateWithValidTime.Ticks, DateTimeKind.Unspecified);
            }
			result.SportId = BuildEntityId(dbSession.Sport);

			// Only batting practice copies runs, and a missing line score gives 0 for both sides.
			// Each value is written to both the score and the team's run count.
			if (result.PracticeType == PracticeSessionType.BattingPractice) {
				result.Score.Away = result.AwayTeam.RunsCount = dbSession.LineScore?.Runs.Away ?? 0;
				result.Score.Home = result.HomeTeam.RunsCount = dbSession.LineScore?.Runs.Home ?? 0;
			}

			result.SourceInfo = BuildSourceInfo(dbSession.SourceInfo);

			result.Labels = BuildTrainingWorkoutLabelsFlat(dbSession.Labels).ToList();

			result.PitchComAwayTeam = dbSession.PitchComAwayTeam;
			result.PitchComHomeTeam = dbSession.PitchComHomeTeam;

			// Uses the same rule as games: a creation time from year 1900 or earlier leaves the
			// model default in place.
			if (dbSession.Created.Year > 1900) {
				result.Created = dbSession.Created;
			}
			return result;
		}

		/// <summary>
		/// Builds a two-level tree: one parent per label group, with that group's labels as
		/// children sorted by name. Every group in TrainingWorkoutLabelGroup appears, even one with
		/// no labels, because placeholders are added first and then filtered out as children.
		/// </summary>
		public static IEnumerable<TrainingWorkoutLabel> BuildTrainingWorkoutLabels(IEnumerable<DataContracts.Baseball.Practice.TrainingWorkoutLabel> dbLabels) {
			dbLabels = EnsureAllLabelGroupsExist(dbLabels.ToArray());

			// ToDictionary throws if two stored group names resolve to the same group value. The
			// final OrderBy sorts parents by enum value.
			var groups = dbLabels
				.GroupBy(l => l.GroupName)
				.ToDictionary(g => g.Key.GetTrainingWorkoutLabelGroup(), g => g.OrderBy(l => l.Name))
				.OrderBy(g => g.Key);

			var modelLabels = new List<TrainingWorkoutLabel>();
			foreach (var group in groups) {
				var modelGroup = new TrainingWorkoutLabel(group.Key.ToString(), (User)null);
				// Placeholder entries have no name, so this filter keeps them out of the children,
				// and an empty group becomes a parent with no children.
				modelGroup.Children.AddRange(group.Value.Where(l => !String.IsNullOrWhiteSpace(l.Name)).Select(BuildTrainingWorkoutLabel));
				modelLabels.Add(modelGroup);
			}

			return modelLabels;
		}

		/// <summary>
		/// Flat list with no grouping or placeholders. Labels with blank names are dropped, and the
		/// result is deferred until enumerated.
		/// </summary>
		public static IEnumerable<TrainingWorkoutLabel> BuildTrainingWorkoutLabelsFlat(IEnumerable<DataContracts.Baseball.Practice.TrainingWorkoutLabel> dbLabels) {
			return dbLabels.Where(l => !String.IsNullOrWhiteSpace(l.Name)).Select(BuildTrainingWorkoutLabel);
		}

		/// <summary>
		/// Adds a nameless placeholder label for each enum group name that no stored label uses. A
		/// group name must equal the enum member name exactly to count as present.
		/// </summary>
		private static IEnumerable<DataContracts.Baseball.Practice.TrainingWorkoutLabel> EnsureAllLabelGroupsExist(DataContracts.Baseball.Practice.TrainingWorkoutLabel[] dbLabels) {
			var dbLabelList = dbLabels.ToList();

			var allGroups = Enum.GetNames(typeof(TrainingWorkoutLabelGroup));
			foreach (var group in allGroups) {
				if (dbLabels.All(l => l.GroupName != group)) {
					dbLabelList.Add(new DataContracts.Baseball.Practice.TrainingWorkoutLabel {
						Id = EntityId.Empty,
						GroupName = group
					});
				}
			}

			return dbLabelList;
		}

		private static TrainingWorkoutLabel BuildTrainingWorkoutLabel(DataContracts.Baseball.Practice.TrainingWorkoutLabel dbLabel) {
			// A blank stored id becomes EntityId.Empty, so placeholder labels get no real id.
			var id = String.IsNullOrWhiteSpace(dbLabel.Id) ? EntityId.Empty : new EntityId(dbLabel.Id, dbLabel.Iid);
			return new TrainingWorkoutLabel(id, dbLabel.Name, dbLabel.GroupName, BuildOwner(dbLabel.Owner));
		}

		/// <summary>
		/// A blank id gives EntityId.Empty. The session is built in full through
		/// BuildPracticeSession, which throws if the group's Session is null.
		/// </summary>
		public static PracticeSessionGroup BuildTrainingWorkoutGroup(DataContracts.Baseball.Practice.TrainingWorkoutGroup dbTrainingWorkoutGroup, ITimeZonesProvider timeZonesProvider) {
			var id = String.IsNullOrWhiteSpace(dbTrainingWorkoutGroup.Id) ? EntityId.Empty : new EntityId(dbTrainingWorkoutGroup.Id, dbTrainingWorkoutGroup.Iid);
			return new PracticeSessionGroup(id, BuildPracticeSession(dbTrainingWorkoutGroup.Session, timeZonesProvider), dbTrainingWorkoutGroup.Index);
		}

		/// <summary>
		/// Copies the share record like BuildSharedGame. Each player's sport is set by comparing
		/// the record's sport id with one fixed id. A match builds the player as baseball, anything
		/// else as softball.
		/// </summary>
		public static SharedPracticeSession BuildSharedPracticeSession(DataContracts.Baseball.Practice.SharedPracticeSession dbPractice) {
			var result = new SharedPracticeSession{Id = new EntityId(dbPractice.Id, dbPractice.Iid), 
				Owner = BuildOwner(dbPractice.Owner), 
				PracticeSessionId = dbPractice.PracticeSessionId, 
				SharedBy = BuildTeam(dbPractice.SharedBy), 
				SharedToTeamIds = dbPractice.SharedToTeamIds, 
				ShareDate = dbPractice.ShareDate, 
				CopiedByTeamIds = dbPractice.CopiedByTeamIds, 
				Type = dbPractice.Type.ToEnumByName<Model.Practice.PracticeSessionType>(), 
				GameDate = dbPractice.GameDate, 
				AwayTeam = BuildTeam(dbPractice.AwayTeam, dbPractice.League), 
				HomeTeam = BuildTeam(dbPractice.HomeTeam, dbPractice.League), 
				DoubleHeader = dbPractice.DoubleHeader, 
				League = BuildLeague(dbPractice.League), 
				Season = BuildSeason(dbPractice.Season, dbPractice.League), 
				NumberOfAngles = dbPractice.NumberOfAngles, 
				Players = dbPractice.Players.Select(p => BuildPlayer(p, dbPractice.Sport.Id == "570aaedc46c5d11de0f8c0bd")).ToList(), 
				Sport = BuildEntityId(dbPractice.Sport), 
				SharedAngles = dbPractice.SharedAngles, 
				Version = dbPractice.Version, 
				VersionByTeamIds = dbPractice.VersionByTeamIds, 
				SharedToLeagueIds = dbPractice.SharedToLeagueIds, 
				TotalAnglesCount = dbPractice.TotalAnglesCount};
			return result;
		}
	}
}
