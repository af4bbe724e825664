using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Practice;
using LanvaLix.Sport;
using LanvaLix.Sport.Baseball;
using PracticeSession = LanvaLix.Baseball.Practice.PracticeSession;
using PracticeSessionType = Pelberia.Baseball.Model.Practice.PracticeSessionType;

namespace Pelberia.Baseball.Data.Fake
{
    /// <summary>
    /// Loads sample entities from JSON files under a relative FakeData folder, resolved against the
    /// process working directory, and keeps deserialised results in a process-wide cache.
    /// </summary>
    public static class FakeDataLoader
    {
        /// <summary>
        /// Keyed by result type name, resource name and index, so the same file read as two
        /// different types is cached twice. Entries are never evicted, and a missing file caches
        /// null.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> Cache = new ConcurrentDictionary<string, object>();
        /// <summary>
        /// Each {0} is replaced by the resource name, plus ".index" for a nonzero index; for
        /// example "teams" with index 2 becomes FakeData/teams.2.json.
        /// </summary>
        private const string baseRes = @"FakeData/{0}.json";
        private const string baseCsvRes = @"FakeData/{0}.csv";
        private const string baseEcsRes = @"FakeData/{0}.ECS";

        public const string Teams = "teams";
        public const string Games = "games";
        public const string Game = "game";
        public const string PracticeSession = "practiceSession";
        public const string GamePlayers = "gameplayers";
        public const string PracticeSessionPlayers = "practiceSessionPlayers";
        public const string GameUmpires = "gameumpires";
        [Obsolete("Remove when consolidated data model finished ...")]
        public const string GameEvents = "gameevents";
        public const string Seasons = "seasons";
        public const string Leagues = "leagues";
        public const string Pitchers = "pitchers";
        public const string Batters = "batters";
        public const string Fielders = "fielders";
        public const string Catchers = "catchers";
        public const string Baserunners = "baserunners";
        public const string Competitions = "competitions";
        public const string Venues = "venues";
        public const string Conferences = "conferences";
        public const string Divisions = "divisions";
        public const string Referees = "referees";
        public const string Boxscore = "boxscore";
        public const string Consolidated = "consolidated";
        public const string ConsolidatedPracticeSession = "consolidatedPracticeSession";

        /// <summary>
        /// Expects the file to hold a paged response wrapper and returns only its Result list.
        /// Returns null, not an empty sequence, when the file is missing.
        /// </summary>
        public static IEnumerable<T> GetFromResource<T>(string name, int index = 0)
        {
            var response = GetFromResourceCached<PagedResponse<T>>(name, index);
            return response?.Result;
        }

        /// <summary>
        /// Pass cache = false to reread the file on every call, so each caller gets its own
        /// deserialised instance.
        /// </summary>
        public static T GetFromResourceSingle<T>(string name, int index = 0, bool cache = true) where T : class, IApiEntity
        {
            var response = cache ? GetFromResourceCached<Response<T>>(name, index) : GetFromResourceDirect<Response<T>>(name, index);
            return response?.Result;
        }

        private static T GetFromResourceCached<T>(string name, int index = 0)
        {
            // For example, a Response of Game named "game" at index 0 gives a key like
            // "...Response`1[...Game].game.0". The type string includes generic arguments, so
            // Response of two different types with the same name and index get separate keys.
            string cacheKey = string.Join(".", typeof(T).ToString(), name, index);
            // Lookup and store are not atomic, so two threads that miss at once may both read the
            // file. The last write wins.
            if (Cache.TryGetValue(cacheKey, out object cachedItem))
            {
                return (T)cachedItem;
            }

            T item = GetFromResourceDirect<T>(name, index);
            Cache[cacheKey] = item;
            return item;
        }

        private static T GetFromResourceDirect<T>(string name, int index = 0)
        {
            // Index 0 maps to the bare name with no suffix, so "name.0.json" is never read.
            string filePath = string.Format(baseRes, name + (index == 0 ? "" : "." + index));
            if (!File.Exists(filePath))
            {
                Trace.TraceError("FakeDataLoader.GetFromResourceDirect couldn't find resource " + filePath);
                // A missing file is only traced, and default(T) comes back, so callers see null
                // rather than an exception.
                return default(T);
            }

            using var fileStream = File.OpenRead(filePath);
            using var streamReader = new StreamReader(fileStream);
            var jsonSerializer = new JsonSerializer();
            // The whole file is read into one string before deserialising, so memory use grows
            // with file size.
            var item = jsonSerializer.Deserialize<T>(streamReader.ReadToEnd());
            return item;
        }

        /// <summary>
        /// Unlike the JSON readers, this returns an open stream and the caller must dispose it. It
        /// returns null when the file is absent, and an unknown extension throws.
        /// </summary>
        private static FileStream GetFromResourceAsStream(string fileName, FileExtension fileExtension)
        {
            string formatStr = fileExtension switch
            {
                FileExtension.Json => baseRes, FileExtension.Csv => baseCsvRes, FileExtension.Ecs => baseEcsRes,
                _ => throw new ArgumentOutOfRangeException(nameof(fileExtension), fileExtension, null)
            };

            // No index suffix applies here; fileName is used exactly as given.
            string filePath = string.Format(formatStr, fileName);
            if (!File.Exists(filePath))
            {
                Trace.TraceError("FakeDataLoader.GetFromResourceDirect couldn't find resource " + filePath);
                return null;
            }

            var fileStream = File.OpenRead(filePath);
            return fileStream;
        }

        /// <summary>
        /// Reads fake leagues and deserialises it to MAPI leagues
        /// </summary>
        /// <returns>League list from fake json data file</returns>
        public static IEnumerable<League> GetLeagues(int index = 0) => GetFromResource<League>(Leagues, index);

        /// <summary>
        /// Reads fake seasons and deserialises it to MAPI seasons
        /// </summary>
        /// <returns>Season list from fake json data file</returns>
        public static IEnumerable<Season> GetSeasons(int index = 0) => GetFromResource<Season>(Seasons, index);

        /// <summary>
        /// Reads fake teams and deserialises it to MAPI teams
        /// </summary>
        /// <returns>Team list from fake json data file</returns>
        public static IEnumerable<Team> GetTeams(int index = 0) => GetFromResource<Team>(Teams, index);

        /// <summary>
        /// Reads fake games and deserialises it to MAPI games
        /// </summary>
        /// <returns>Game list from fake json data file</returns>
        public static IEnumerable<Game> GetGames(int index = 0) => GetFromResource<Game>(Games, index);

        /// <summary>
        /// Reads fake game and deserialises it to MAPI game
        /// </summary>
        /// <returns>Game from fake json data file</returns>
        public static BaseballGame GetGame(int index = 0) => GetFromResourceSingle<BaseballGame>(Game, index, false);

        /// <summary>
        /// Reads fake practice session and deserialises it to MAPI practice session
        /// </summary>
        /// <returns>Practice session from fake json data file</returns>
        public static PracticeSession GetPracticeSession(int index = 0) => GetFromResourceSingle<PracticeSession>(PracticeSession, index, false);

        /// <summary>
        /// Loads a fake list of game players from a json file
        /// </summary>
        /// <param name="index">An index of the json file to load</param>
        /// <returns>MAPI game players</returns>
        public static IEnumerable<BaseballGamePlayer> GetGamePlayers(int index = 0) => GetFromResource<BaseballGamePlayer>(GamePlayers, index);

        /// <summary>
        /// A Match session returns every player. Any other session type keeps only players whose
        /// IsHome is true, and a null IsHome counts as away.
        /// </summary>
        public static IEnumerable<PracticeSessionPlayer> GetPracticeSessionPlayers(int index = 0, PracticeSessionType sessionType = PracticeSessionType.SimGame)
        {
            var practiceSessionPlayers = GetFromResource<PracticeSessionPlayer>(PracticeSessionPlayers, index);
            if (sessionType == PracticeSessionType.SimGame)
            {
                return practiceSessionPlayers;
            }
            // This throws ArgumentNullException when the players file is missing, because the null
            // result reaches Where.
            return practiceSessionPlayers.Where(p => p.IsHome.GetValueOrDefault());
        }

        /// <summary>
        /// Load a fake list of pitchers from a json file
        /// </summary>
        /// <param name="index">An index of the json file to load</param>
        /// <returns>MAPI pitchers</returns>
        public static IEnumerable<BaseballPlayer> GetPitchers(int index = 0) => GetFromResource<BaseballPlayer>(Pitchers, index);

        /// <summary>
        /// Loads a fake list of batters from a json file
        /// </summary>
        /// <param name="index">An index of the json file to load</param>
        /// <returns>MAPI batters</returns>
        public static IEnumerable<BaseballPlayer> GetBatters(int index = 0) => GetFromResource<BaseballPlayer>(Batters, index);

        /// <summary>
        /// Loads a fake list of fielders from a json file
        /// </summary>
        /// <param name="index">An index of the json file to load</param>
        /// <returns>MAPI fielders</returns>
        public static IEnumerable<BaseballPlayer> GetFielders(int index = 0) => GetFromResource<BaseballPlayer>(Fielders, index);

        /// <summary>
        /// Loads a fake list of baserunners from a json file
        /// </summary>
        /// <param name="index">An index of the json file to load</param>
        /// <returns>MAPI baserunners</returns>
        public static IEnumerable<BaseballPlayer> GetBaserunners(int index = 0) => GetFromResource<BaseballPlayer>(Baserunners, index);

        /// <summary>
        /// Loads a fake list of catchers from a json file
        /// </summary>
        /// <param name="index">An index of the json file to load</param>
        /// <returns>MAPI catchers</returns>
        public static IEnumerable<BaseballPlayer> GetCatchers(int index = 0) => GetFromResource<BaseballPlayer>(Catchers, index);

        /// <summary>
        /// Loads a fake list of game events from a json file
        /// </summary>
        /// <param name="index">An index of the json file to load</param>
        /// <returns>MAPI game events</returns>
        [Obsolete("Remove when consolidated data model finished ...")]
        public static IEnumerable<BaseballEntity> GetGameEvents(int index = 281272) => GetFromResource<BaseballEntity>(GameEvents, index);

        /// <summary>
        /// Reads fake competitions and deserialises it to MAPI competitions
        /// </summary>
        /// <returns>competition list from fake json data file</returns>
        public static IEnumerable<Competition> GetCompetitions(int index = 0) => GetFromResource<Competition>(Competitions, index);

        /// <summary>
        /// Loads a fake list of referees from a json file
        /// </summary>
        /// <param name="index">An index of the json file to load</param>
        /// <returns>MAPI referees</returns>
        public static IEnumerable<Referee> GetReferees(int index = 0) => GetFromResource<Referee>(Referees, index);

        /// <summary>
        /// Reads fake venues and deserialises it to MAPI venues
        /// </summary>
        /// <returns>Venue list from fake json data file</returns>
        public static IEnumerable<Venue> GetVenues(int index = 0) => GetFromResource<Venue>(Venues, index);

        /// <summary>
        /// Load a fake list of umpires from a json file
        /// </summary>
        /// <param name="index">An index of the json file to load</param>
        /// <returns>MAPI umpires</returns>
        public static IEnumerable<BaseballGameUmpire> GetGameUmpires(int index = 0) => GetFromResource<BaseballGameUmpire>(GameUmpires, index);

        /// <summary>
        /// Reads fake conferences and deserialises it to MAPI conferences
        /// </summary>
        /// <returns>Conference list from fake json data file</returns>
        public static IEnumerable<Conference> GetConferences(int index = 0) => GetFromResource<Conference>(Conferences, index);

        /// <summary>
        /// Reads fake divisions and deserialises it to MAPI divisions
        /// </summary>
        /// <returns>Division list from fake json data file</returns>
        public static IEnumerable<Division> GetDivisions(int index = 0) => GetFromResource<Division>(Divisions, index);

        /// <summary>
        /// Load a fake box score from a json file
        /// </summary>
        /// <param name="index">An index of the json file to load</param>
        /// <returns>MAPI box score</returns>
        public static BaseballBoxscore GetBoxScore(int index = 0) => GetFromResourceSingle<BaseballBoxscore>(Boxscore, index);

        /// <summary>
        /// Reads FakeData/consolidated[.index].json as a paged list of consolidated event entities.
        /// </summary>
        public static IEnumerable<LanvaLix.Baseball.Consolidated.BaseballEventEntity> GetConsolidatedEvents(int index = 0) =>
            GetFromResource<LanvaLix.Baseball.Consolidated.BaseballEventEntity>(Consolidated, index);

        public static IEnumerable<PracticeEventEntity> GetConsolidatedPracticeSessionEvents(int index = 0) =>
            GetFromResource<PracticeEventEntity>(ConsolidatedPracticeSession, index);
        
        /// <summary>
        /// The caller owns the returned stream and must dispose it. It is null when the file does
        /// not exist.
        /// </summary>
        public static FileStream LoadFromFile(string fileName, FileExtension extension)
        {
            var loadFromFile = GetFromResourceAsStream(fileName, extension);
            return loadFromFile;
        }
    }
}
