/*
 * Serves a fixed, in-memory baseball data set in place of a real data service. The constructor
 * builds leagues, seasons for the last eleven years, four teams and a player list. The query
 * methods either return those lists, return empty results, or build model objects through
 * ModelBuilder after the base class Delay. Several queries cache their result in the _last*
 * fields, and later calls read them: seasons from a GetSeasons-family call feed the season-based
 * team queries and the player-history loaders, so one of those must run first. One seeded Random
 * is shared with FakeDataProviderExtensions, so generated statistics depend on the order of calls.
 */
using System.Data;
using System.Text.Json;
using Pelberia.Baseball.Data.Fake;
using Pelberia.Baseball.Data.Mapper;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts.Baseball;
using Pelberia.Baseball.Video.EditorApp;
using LanvaLix;
using DocumentRef = LanvaLix.DocumentRef;
using Pelberia.Baseball.Model.DataPanel;

namespace Pelberia.Baseball.Data.Service
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Pelberia.Baseball.Model;
    using Pelberia.Baseball.Model.DataFilters;
    using Pelberia.Baseball.Model.DataPanel;
    using Pelberia.Baseball.Model.Games;
    using Pelberia.Baseball.Model.Practice;
    using LanvaLix.Editor;
    using System.Threading.Tasks;
    using LanvaLix;
    using LanvaLix.Baseball.Practice;
    using LanvaLix.Sport;
    using LanvaLix.Sport.Baseball;
    using Pelberia.Baseball.DataContracts;
    using Pelberia.Common;
    using LanvaLix.Security;
    using System;
    using PracticeSession = Pelberia.Baseball.Model.Practice.PracticeSession;
    using Player = Pelberia.Baseball.Model.Games.Player;
    using Team = Pelberia.Baseball.Model.Games.Team;
    using Season = Pelberia.Baseball.Model.Games.Season;
    using League = Pelberia.Baseball.Model.Games.League;
    using Division = Pelberia.Baseball.Model.Games.Division;
    using Game = Pelberia.Baseball.Model.Games.Game;
    using PracticeSessionType = Pelberia.Baseball.Model.Practice.PracticeSessionType;

    /// <summary>
    /// Implements IDataService and IManageClipEdits over data held in memory, and takes Delay,
    /// Logger and Offline from FakeDataServiceBase. An instance keeps mutable state between calls:
    /// the _last* caches, the shared Random and _lastPlayerTeam. No locking guards that state.
    /// </summary>
    public sealed class FakeDataService : FakeDataServiceBase, IDataService, IManageClipEdits
    {
        /// <summary>
        /// The fixed seed 1 makes the number sequence repeat from run to run, so random statistics
        /// come out the same when the same calls happen in the same order. The constructor also
        /// hands this instance to FakeDataProviderExtensions, so draws made there advance the same
        /// sequence and shift the values that LoadPlayerSeasonsInternal gets later.
        /// </summary>
        private readonly Random _randomizer = new Random(1);

        /// <summary>
        /// Result of the latest GetSeasons, GetScopedSeasons or GetSeasonsForUserTeam call. It
        /// stays null until one of them completes. GetTeamsBySeason, GetScopedTeamsBySeason,
        /// GetTeamsBySeasonForUserTeam and LoadPlayerSeasonsInternal all read it, so they throw if
        /// called first.
        /// </summary>
        private IEnumerable<Season> _lastSeasons;
        /// <summary>
        /// Team attached to every generated player season. It is set on first use to the second
        /// entry of _teams and never reset, so all players share it for the life of the instance.
        /// </summary>
        private Team _lastPlayerTeam;
        /// <summary>
        /// These hold the latest league, team and player query results. Each query overwrites its
        /// field, so the last call wins.
        /// </summary>
        private IEnumerable<League> _lastLeagues;
        private IEnumerable<Team> _lastTeams;
        private IEnumerable<Player> _lastPitchers;

        /// <summary>
        /// Seed lists filled once by the constructor. Seasons hold one entry per league per year,
        /// added year by year in league order within each year, and LoadPlayerSeasonsInternal
        /// relies on that order when it takes the first season of a year.
        /// </summary>
        private readonly List<League> _leagues = new List<League>();
        private readonly List<Season> _seasons = new List<Season>();
        private readonly List<Player> _players = new List<Player>();
        private readonly List<Team> _teams = new List<Team>();

        /// <summary>
        /// Builds all in-memory data up front, and the steps run in a set order. The randomizer is
        /// shared before anything can draw from it, Games exists before Reports takes it, and
        /// leagues exist before seasons refer to them.
        /// </summary>
        public FakeDataService()
        {
            // Takes the mapper from DataMapper.Instance. The static BuildPracticeSessionDetails
            // also reads DataMapper.Instance directly, because a static method cannot reach this
            // property.
            DataMapper = DataMapper.Instance;

            // Assigned before any data is created, so every later draw, here or in those extension
            // methods, comes from the seed-1 sequence. The reference is static, so creating a
            // second FakeDataService points it at the new instance's Random.
            FakeDataProviderExtensions.Randomizer = _randomizer;

            // Counter for the numeric part of generated league ids. With pre-increment from 0, the
            // four generated leagues get 1, 2, 3 and 4 in the order they are added.
            uint id = 0;

            // Games must be assigned before the next line, because the reports service is built
            // around this same games instance.
            Games = new FakeGamesDataService();
            Reports = new FakeReportsDataService(Games);
            Assets = new FakeAssetsDataService();

            // Three leagues get fixed id strings and numbers that stay the same across runs. The
            // four between them get a fresh Guid string on every run and the counter numbers.
            _leagues.Add(new League(new EntityId("573d688d080cc2cbe8aecba2", 64), "Major League Baseball", "MLB"));
            _leagues.Add(new League(new EntityId(Guid.NewGuid().ToString(), ++id), "Minor League Baseball - AAA", "MiLB AAA"));
            _leagues.Add(new League(new EntityId(Guid.NewGuid().ToString(), ++id), "Minor League Baseball - AA", "MiLB AA"));
            _leagues.Add(new League(new EntityId(Guid.NewGuid().ToString(), ++id), "Minor League Baseball - A", "MiLB A"));
            _leagues.Add(new League(new EntityId(Guid.NewGuid().ToString(), ++id), "College", "CLG"));
            _leagues.Add(new League(new EntityId("581ce39b8e614e21fcc68fdc", 93), "International Baseball", "INTL"));
            _leagues.Add(new League(new EntityId("58248a3d35be47a927412839", 90), "National Collegiate Athletic Association", "NCAA"));

            // Seasons run from ten years before the current year through the current year, 11
            // years in all, so seven leagues give 77 seasons. Which years appear depends on the
            // clock when the service is created.
            var year = DateTime.Now.Year - 10;
            while (year <= DateTime.Now.Year)
            {
                foreach (var league in _leagues)
                {
                    // Only the years 2015, 2016 and 2017 get fixed id strings, and for each of
                    // those years all seven leagues share that one string. Every other year gets a
                    // new Guid per league per run. The numeric part is always the year itself, so
                    // 2016 gives number 2016 in every league.
                    switch (year)
                    {
                        case 2017:
                            _seasons.Add(new Season(new EntityId("573d688d080cc2cbe8aecbb3", (uint)year), year.ToString("0000"), league));
                            break;
                        case 2016:
                            _seasons.Add(new Season(new EntityId("573d688d080cc2cbe8aecbb2", (uint)year), year.ToString("0000"), league));
                            break;
                        case 2015:
                            _seasons.Add(new Season(new EntityId("573d688d080cc2cbe8aecbb1", (uint)year), year.ToString("0000"), league));
                            break;
                        default:
                            _seasons.Add(new Season(new EntityId(Guid.NewGuid().ToString(), (uint)year), year.ToString("0000"), league));
                            break;
                    }
                }

                ++year;
            }

            // The first team has a fresh Guid string with number 1, and the other three keep fixed
            // ids. Order matters, because LoadPlayerSeasonsInternal takes the entry at index 1 as
            // its default team.
            _teams.Add(new Team(new EntityId(Guid.NewGuid().ToString(), 1), "San Francisco Giants", "Giants", "SFG"));
            _teams.Add(new Team(new EntityId("573d7055080cc2cbe8bf2c85", 5439), "Los Angeles Dogders", "Dodgers", "LAD"));
            _teams.Add(new Team(new EntityId("573d7055080cc2cbe8bf2c82", 5442), "Chicago Cubs", "Cubs", "CHC"));
            _teams.Add(new Team(new EntityId("573d7055080cc2cbe8bf2c75", 5437), "Cleveland Indians", "Indians", "CLE"));

            // Reset so generated player numbers restart at 1. Players with fixed ids do not
            // advance the counter, so the 31 generated players get 1 to 31 in list order.
            id = 0;
            // Every player uses the default Hand for both hand arguments, zeros for the two
            // numeric arguments, the default FieldPosition and null everywhere else. Only the id,
            // sport and names vary from entry to entry.
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Chase", "Utley", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Corey", "Seager", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Justin", "Turner", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Joe", "Blanton", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Adrian", "Gonzalez", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Yasiel", "Puig", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Joc", "Pederson", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Scott", "Van Slyke", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "A.J.", "Ellis", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7590080cc2cbe8c2cbc9", 193807), DbConstants.Sports.Baseball, "Ross", "Stripling", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Chris", "Hatcher", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Carl", "Crawford", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Enrique", "Hernandez", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Pedro", "Baez", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Charlie", "Culberson", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Denard", "Span", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Joe", "Panik", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Hunter", "Pence", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Brandon", "Belt", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Santiago", "Casilla", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Matt", "Duffy", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Brandon", "Crawford", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Angel", "Pagan", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Trevor", "Brown", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Matt", "Cain", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Gregor", "Blanco", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "George", "Kontos", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Josh", "Osich", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Ehire", "Adrianza", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Corry", "Gearrin", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Javier", "Lopez", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId(Guid.NewGuid().ToString(), ++id), DbConstants.Sports.Baseball, "Buster", "Posey", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            // From here to the end of the list, every entry carries a fixed id string and number
            // instead of a generated one.
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2c9b", 192218), DbConstants.Sports.Baseball, "Hector", "Rondon", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2f44", 192936), DbConstants.Sports.Baseball, "Bryan", "Shaw", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("5829387c35be47a9274892bd", 226940), DbConstants.Sports.Baseball, "Carl", "Edwards", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7590080cc2cbe8c2cb74", 193725), DbConstants.Sports.Baseball, "Wilson", "Contreras", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2f28", 192906), DbConstants.Sports.Baseball, "Tim", "Federowicz", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2cba", 192247), DbConstants.Sports.Baseball, "Miguel", "Montero", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2cb4", 192252), DbConstants.Sports.Baseball, "David", "Ross", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2c9e", 192221), DbConstants.Sports.Baseball, "Travis", "Wood", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2e24", 192636), DbConstants.Sports.Baseball, "Trevor", "Cahill", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2c9d", 192220), DbConstants.Sports.Baseball, "Jake", "Arrieta", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d70be080cc2cbe8bf31d2", 193600), DbConstants.Sports.Baseball, "Javier", "Baez", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2ca3", 192226), DbConstants.Sports.Baseball, "Kyle", "Hendricks", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2fa7", 193032), DbConstants.Sports.Baseball, "Ben", "Zobrist", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2c8c", 192204), DbConstants.Sports.Baseball, "John", "Lackey", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d708a080cc2cbe8bf3114", 193411), DbConstants.Sports.Baseball, "Kyle", "Schwarber", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2cbc", 192251), DbConstants.Sports.Baseball, "Anthony", "Rizzo", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7060080cc2cbe8bf3035", 193179), DbConstants.Sports.Baseball, "Addison", "Russell", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2caf", 192238), DbConstants.Sports.Baseball, "Jason", "Heyward", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2cb5", 192246), DbConstants.Sports.Baseball, "Dexter", "Fowler", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2f3e", 192929), DbConstants.Sports.Baseball, "Josh", "Tomlin", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d705e080cc2cbe8bf302c", 193170), DbConstants.Sports.Baseball, "Danny", "Salazar", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2cd2", 192273), DbConstants.Sports.Baseball, "Andrew", "Miller", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2f41", 192932), DbConstants.Sports.Baseball, "Zach", "McAllister", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2f48", 192939), DbConstants.Sports.Baseball, "Cody", "Allen", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2f8c", 193007), DbConstants.Sports.Baseball, "Dan", "Otero", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2f46", 192937), DbConstants.Sports.Baseball, "Trevor", "Bauer", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2f61", 192964), DbConstants.Sports.Baseball, "Yan", "Gomes", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d70c0080cc2cbe8bf31e7", 193622), DbConstants.Sports.Baseball, "Michael", "Martinez", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2f60", 192963), DbConstants.Sports.Baseball, "Lonnie", "Chisenhall", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2fa6", 193057), DbConstants.Sports.Baseball, "Coco", "Crisp", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2f62", 192965), DbConstants.Sports.Baseball, "Francisco", "Lindor", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2dd5", 192559), DbConstants.Sports.Baseball, "Brandon", "Guyer", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2f65", 192968), DbConstants.Sports.Baseball, "Jose", "Ramirez", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2f63", 192966), DbConstants.Sports.Baseball, "Roberto", "Perez", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7591080cc2cbe8c2cbd6", 193822), DbConstants.Sports.Baseball, "Tyler", "Naquin", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2d23", 192356), DbConstants.Sports.Baseball, "Rajai", "Davis", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2f62", 192965), DbConstants.Sports.Baseball, "Jason", "Kipnis", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2d88", 92455), DbConstants.Sports.Baseball, "Mike", "Napoli", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2f3d", 92928), DbConstants.Sports.Baseball, "Corey", "Kluber", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2f5e", 9296), DbConstants.Sports.Baseball, "Carlos", "Santana", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d70d2080cc2cbe8bf320d", 93658), DbConstants.Sports.Baseball, "Adam", "Moore", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
            _players.Add(new Player(new EntityId("573d7056080cc2cbe8bf2f61", 92964), DbConstants.Sports.Baseball, "Yan", "Gomes", default(Hand), default(Hand), null, 0, 0, null, null, null, null, default(FieldPosition), null));
        }

        /// <summary>
        /// Ignores every filter argument and returns all seed players at once, with no delay and no
        /// cancellation check. The returned task is already completed.
        /// </summary>
        public Task<IEnumerable<Player>> GetPlayers(
            EntityId season,
            EntityId leagueId,
            EntityId team,
            DataSourceType datasource,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // AsEnumerable only changes the static type, so callers enumerate the live _players
            // list itself.
            return Task.FromResult(_players.AsEnumerable());
        }

        /// <summary>
        /// This synchronous overload does nothing, so the asset objects and the file map stay as
        /// they were passed.
        /// </summary>
        public void UpdateLocalRawVideoFileAssets(IEnumerable<VideoAsset> videoAssets,
            IReadOnlyDictionary<string, string> localRawVideoFiles)
        {
        }
        
        /// <summary>
        /// Returns an already completed task. It does not touch the assets or ids, and it never
        /// reads the token.
        /// </summary>
        public Task UpdateLocalRawVideoFileAssets(IEnumerable<VideoAsset> eventAssets, IEnumerable<string> assetIds,
            CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Completes immediately and sends nothing.
        /// </summary>
        public Task SendFingerprint()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns an empty result for any id list, null included, because the ids are never read.
        /// </summary>
        public Task<IEnumerable<PracticeSession>> GetPracticeSessionsById(IEnumerable<string> practiceSessionIds,
            CancellationToken cancellation = default(CancellationToken))
        {
            return Task.FromResult(Enumerable.Empty<PracticeSession>());
        }

        /// <summary>
        /// sessionId is not used. Every call loads the Baseball session at index 0 through
        /// LoadFullPracticeSession and passes only the token along.
        /// </summary>
        public Task<PracticeSession> LoadPracticeSessionWithDetails(string sessionId, 
            CancellationToken cancellation = default(CancellationToken))
        {
            return LoadFullPracticeSession(cancellation: cancellation);
        }

        /// <summary>
        /// Marked async but contains no await, so it runs to the end on the caller's thread before
        /// returning. Any exception from the loader, mapper or builders is stored in the returned
        /// task rather than thrown at the call. The token is accepted but never checked.
        /// </summary>
        public async Task<PracticeSession> LoadFullPracticeSession(PracticeSessionType sessionType = PracticeSessionType.Baseball, 
            int sessionIndex = 0,
            CancellationToken cancellation = default(CancellationToken))
        {
            // sessionIndex selects only the base session. The players and events loaded below are
            // chosen without regard to it.
            var session = FakeDataLoader.GetPracticeSession(sessionIndex);
            session.Type = sessionType;
            // Non-Baseball sessions drop the away team and line score before mapping, so neither
            // the mapped contract nor the rebuilt model has them.
            if (sessionType != PracticeSessionType.Baseball)
            {
                session.AwayTeam = null;
                session.LineScore = null;
            }
            // Maps the loaded session to the data-contract type that
            // ModelBuilder.BuildPracticeSession accepts, then builds a new model from it with a
            // new TimeZonesProvider. The caller receives this rebuilt object, not the session the
            // loader returned.
            var dbSession = DataMapper.Map<DataContracts.Baseball.Practice.PracticeSession>(session);
            var practiceSession = ModelBuilder.BuildPracticeSession(dbSession, new TimeZonesProvider());

            // An already completed task holding an empty sequence. Reading Result below returns at
            // once without blocking, and the session groups are always empty.
            var sessionGroupsData = Task.FromResult(Enumerable.Empty<TrainingWorkoutGroup>());

            // Players always come from loader index 0 for the given session type, whatever
            // sessionIndex was.
            var sessionPlayers = FakeDataLoader.GetPracticeSessionPlayers(0, sessionType);
            var sessionGroups = sessionGroupsData.Result;
            // The event set is picked by session type: BattingPractice uses 1, BullpenPractice
            // uses 2, and every other type, Baseball included, uses 0.
            var sessionEvents = FakeDataLoader.GetConsolidatedPracticeSessionEvents(
                sessionType == PracticeSessionType.BattingPractice
                    ? 1
                    : sessionType == PracticeSessionType.BullpenPractice
                        ? 2
                        : 0);

            // dbSession is passed so the events builder also gets the contract form. Events are
            // built only when the loader returned a non-null event sequence.
            BuildPracticeSessionDetails(practiceSession, sessionPlayers, sessionGroups, dbSession, sessionEvents);
            return practiceSession;
        }

        /// <summary>
        /// Fills players, groups and events into an already built session. Players and groups are
        /// required, because Select on a null source throws ArgumentNullException. dbSession and
        /// sessionEvents are optional, and both must be non-null for events to be built.
        /// </summary>
        static void BuildPracticeSessionDetails(PracticeSession session,
            IEnumerable<PracticeSessionPlayer> sessionPlayers,
            IEnumerable<TrainingWorkoutGroup> sessionGroups,
            DataContracts.Baseball.Practice.PracticeSession dbSession = null,
            IEnumerable<PracticeEventEntity> sessionEvents = null)
        {
            // Players first, then groups, then events, each builder working on the same session
            // object. The Select projections are lazy, so mapping happens only as each builder
            // enumerates them. The return values of the first two calls are not used.
            new PracticeSessionPlayersBuilder(
                    session,
                    sessionPlayers.Select(
                        sp => DataMapper.Instance.Map<DataContracts.Baseball.Practice.PracticeSessionPlayer>(sp)))
                .TryToBuildPracticeSessionPlayers();

            new PracticeSessionGroupsBuilder(
                    session,
                    sessionGroups.Select(
                        g => DataMapper.Instance.Map<DataContracts.Baseball.Practice.TrainingWorkoutGroup>(g)))
                .TryToBuildPracticeSessionGroups();

            if (sessionEvents != null && dbSession != null)
            {
                // Events are turned into an array before building, so each mapping runs once up
                // front, unlike the lazy projections given to the other two builders.
                new PracticeSessionEventsBuilder(
                        session,
                        dbSession,
                        sessionEvents.Select(
                            g => 
                                DataMapper.Instance.Map<DataContracts.Baseball.Practice.PracticeEventEntity>(g)).ToArray())
                    .BuildEvents();
            }
        }

        /// <summary>
        /// Returns an empty result whatever isBaseball is.
        /// </summary>
        public Task<IEnumerable<PracticeSession>> LoadPracticeSessionsWithDetails(bool isBaseball,
            CancellationToken cancellation = default(CancellationToken))
        {
            return Task.FromResult(Enumerable.Empty<PracticeSession>());
        }

        /// <summary>
        /// All three league queries have the same shape. They wait for Delay with the token, check
        /// the token again, build leagues with ModelBuilder.BuildLeagues from the local dbLeagues
        /// value, and store the result in _lastLeagues before returning it. isBaseball is not read.
        /// </summary>
        public async Task<IEnumerable<League>> GetLeagues(bool isBaseball, CancellationToken cancellationToken = default(CancellationToken))
        {
            IEnumerable<DataContracts.Sport.League> dbLeagues = null;
            await Task.Delay(Delay, cancellationToken);
            // Handles a cancel that arrives after the wait finishes. A cancel during the wait
            // already ends Task.Delay with TaskCanceledException.
            cancellationToken.ThrowIfCancellationRequested();
            // Assignment and return happen in one expression, so the cached value and the returned
            // value are the same object.
            return _lastLeagues = ModelBuilder.BuildLeagues(dbLeagues);
        }

        /// <summary>
        /// Same steps as GetLeagues, including the cache write.
        /// </summary>
        public async Task<IEnumerable<League>> GetScopedLeagues(bool isBaseball, CancellationToken cancellationToken = default(CancellationToken))
        {
            IEnumerable<DataContracts.Sport.League> dbLeagues = null;
            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            return _lastLeagues = ModelBuilder.BuildLeagues(dbLeagues);
        }

        /// <summary>
        /// Same steps as GetLeagues, including the cache write.
        /// </summary>
        public async Task<IEnumerable<League>> GetLeaguesForUserTeam(bool isBaseball, CancellationToken cancellationToken = default(CancellationToken))
        {
            IEnumerable<DataContracts.Sport.League> dbLeagues = null;
            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            return _lastLeagues = ModelBuilder.BuildLeagues(dbLeagues);
        }

        /// <summary>
        /// Honors the delay and the token, then returns no divisions for any league.
        /// </summary>
        public async Task<IEnumerable<Division>> GetDivisions(League league, CancellationToken cancellationToken = default(CancellationToken))
        {
            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            return Enumerable.Empty<Division>();
        }

        /// <summary>
        /// Each season query first resolves the league: it searches the built league list with
        /// Single for the id, then builds seasons for that league and caches them in _lastSeasons
        /// for the team and history methods. ignoreUserScopes is not read.
        /// </summary>
        public async Task<IEnumerable<Season>> GetSeasons(
            bool ignoreUserScopes,
            EntityId league, 
            CancellationToken cancellationToken = default(CancellationToken))
        {
            IEnumerable<DataContracts.Sport.League> dbLeagues = null;
            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            // Single throws InvalidOperationException when no league, or more than one, has this
            // id, so an unknown id fails the call after the delay has already passed.
            var selectedLeague = ModelBuilder.BuildLeagues(dbLeagues).Single(league1 => league1.Id == league);
            IEnumerable<DataContracts.Sport.Season> dbSeasons = null;
            // Overwrites _lastSeasons, so later season-based team queries look up season ids only
            // among this league's seasons.
            return _lastSeasons = ModelBuilder.BuildSeasons(dbSeasons, selectedLeague);
        }

        /// <summary>
        /// Same steps as GetSeasons, and it also overwrites _lastSeasons.
        /// </summary>
        public async Task<IEnumerable<Season>> GetScopedSeasons(
            EntityId league, 
            CancellationToken cancellationToken = default(CancellationToken))
        {
            IEnumerable<DataContracts.Sport.League> dbLeagues = null;
            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            var selectedLeague = ModelBuilder.BuildLeagues(dbLeagues).Single(league1 => league1.Id == league);
            IEnumerable<DataContracts.Sport.Season> dbSeasons = null;
            return _lastSeasons = ModelBuilder.BuildSeasons(dbSeasons, selectedLeague);
        }

        /// <summary>
        /// Same steps as GetSeasons, and it also overwrites _lastSeasons.
        /// </summary>
        public async Task<IEnumerable<Season>> GetSeasonsForUserTeam(EntityId league, CancellationToken cancellationToken = default(CancellationToken))
        {
            IEnumerable<DataContracts.Sport.League> dbLeagues = null;
            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            var selectedLeague = ModelBuilder.BuildLeagues(dbLeagues).Single(league1 => league1.Id == league);
            IEnumerable<DataContracts.Sport.Season> dbSeasons = null;
            return _lastSeasons = ModelBuilder.BuildSeasons(dbSeasons, selectedLeague);
        }

        /// <summary>
        /// leagueId and ignoreUserScopes are not read. Teams come from ModelBuilder.BuildTeams and
        /// are cached in _lastTeams.
        /// </summary>
        public async Task<IEnumerable<Team>> GetTeamsByLeague(
            bool ignoreUserScopes,
            EntityId leagueId, 
            CancellationToken cancellationToken = default(CancellationToken))
        {
            IEnumerable<DataContracts.Sport.Team> dbTeams = null;
            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            return _lastTeams = ModelBuilder.BuildTeams(dbTeams);
        }

        /// <summary>
        /// Needs an earlier season query, because the id is looked up in _lastSeasons. Single
        /// throws ArgumentNullException if no season query has run yet, and
        /// InvalidOperationException if the id is missing or appears more than once. isBaseball is
        /// not read.
        /// </summary>
        public async Task<IEnumerable<Team>> GetTeamsBySeason(
            bool isBaseball,
            EntityId seasonId, 
            CancellationToken cancellationToken = default(CancellationToken))
        {
            IEnumerable<DataContracts.Sport.Team> dbTeams = null;
            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            var selectedSeason = _lastSeasons.Single(season => season.Id == seasonId);
            return _lastTeams = ModelBuilder.BuildTeams(dbTeams);
        }

        /// <summary>
        /// Depends on _lastSeasons in the same way as GetTeamsBySeason, and also overwrites
        /// _lastTeams.
        /// </summary>
        public async Task<IEnumerable<Team>> GetScopedTeamsBySeason(
            bool isBaseball,
            EntityId seasonId, 
            CancellationToken cancellationToken = default(CancellationToken))
        {
            IEnumerable<DataContracts.Sport.Team> dbTeams = null;
            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            var selectedSeason = _lastSeasons.Single(season => season.Id == seasonId);
            return _lastTeams = ModelBuilder.BuildTeams(dbTeams);
        }

        /// <summary>
        /// Depends on _lastSeasons in the same way as GetTeamsBySeason, and also overwrites
        /// _lastTeams.
        /// </summary>
        public async Task<IEnumerable<Team>> GetTeamsBySeasonForUserTeam(
            EntityId seasonId,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            IEnumerable<DataContracts.Sport.Team> dbTeams = null;
            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            var selectedSeason = _lastSeasons.Single(season => season.Id == seasonId);
            return _lastTeams = ModelBuilder.BuildTeams(dbTeams);
        }

        /// <summary>
        /// Ignores the division and, after the delay, returns the _teams list itself with the
        /// constructor's four teams.
        /// </summary>
        public async Task<IEnumerable<Team>> GetTeams(
            Division division,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            return _teams;
        }

        /// <summary>
        /// The filter arguments are not read. Players come from ModelBuilder.BuildPlayers and
        /// replace _lastPitchers.
        /// </summary>
        public async Task<IEnumerable<Player>> GetPitchers(
            EntityId seasonId, 
            EntityId leagueId, 
            EntityId teamId,
            DataSourceType datasource,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            IEnumerable<BatballPlayer> dbPitchers = null;
            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            return _lastPitchers = ModelBuilder.BuildPlayers(dbPitchers);
        }

        /// <summary>
        /// All five Search methods behave the same. A null or empty term throws before any wait.
        /// Otherwise, after the delay, they return every player whose first or last name starts
        /// with the term, ignoring case under the current culture, so "ca" matches a first or last
        /// name beginning "Ca" or "CA". No role filter is applied.
        /// </summary>
        public async Task<IEnumerable<Player>> SearchPitchers(
            string term,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // An empty string also lands here and throws ArgumentNullException, not
            // ArgumentException.
            if (string.IsNullOrEmpty(term))
            {
                throw new ArgumentNullException(nameof(term));
            }

            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            // Where is lazy. The filter runs only when the caller enumerates the result, so it
            // sees _players as it is at that moment, and each new enumeration repeats the scan.
            return _players.Where(p =>
                    p.FirstName.StartsWith(term, StringComparison.CurrentCultureIgnoreCase) ||
                    p.LastName.StartsWith(term, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Same matching as SearchPitchers, with no check of batting role.
        /// </summary>
        public async Task<IEnumerable<Player>> SearchBatters(
            string term,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (string.IsNullOrEmpty(term))
            {
                throw new ArgumentNullException(nameof(term));
            }

            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            return _players.Where(p =>
                    p.FirstName.StartsWith(term, StringComparison.CurrentCultureIgnoreCase) ||
                    p.LastName.StartsWith(term, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Same matching as SearchPitchers, with no check of fielding position.
        /// </summary>
        public async Task<IEnumerable<Player>> SearchFielders(
            string term,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (string.IsNullOrEmpty(term))
            {
                throw new ArgumentNullException(nameof(term));
            }

            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            return _players.Where(p =>
                    p.FirstName.StartsWith(term, StringComparison.CurrentCultureIgnoreCase) ||
                    p.LastName.StartsWith(term, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Same matching as SearchPitchers, with nothing specific to base running.
        /// </summary>
        public async Task<IEnumerable<Player>> SearchBaserunners(
            string term,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (string.IsNullOrEmpty(term))
            {
                throw new ArgumentNullException(nameof(term));
            }

            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            return _players.Where(p =>
                    p.FirstName.StartsWith(term, StringComparison.CurrentCultureIgnoreCase) ||
                    p.LastName.StartsWith(term, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Same matching as SearchPitchers, with no check that the player is a catcher.
        /// </summary>
        public async Task<IEnumerable<Player>> SearchCatchers(
            string term,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (string.IsNullOrEmpty(term))
            {
                throw new ArgumentNullException(nameof(term));
            }

            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            return _players.Where(p =>
                    p.FirstName.StartsWith(term, StringComparison.CurrentCultureIgnoreCase) ||
                    p.LastName.StartsWith(term, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// playerType and datasource are ignored. Once the wait ends, the history is filled by
        /// LoadPlayerSeasonsInternal, which does nothing for a player that already has seasons.
        /// </summary>
        public async Task LoadPlayerHistory(Player player, PlayerFilterType playerType, DataSourceType datasource, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The token is passed to the delay, so a cancel also stops the wait.
            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            // Needs _lastSeasons to have been set by an earlier season query.
            LoadPlayerSeasonsInternal(player);
        }

        /// <summary>
        /// Waits once for the whole set, not once per player, and ignores playerType and
        /// datasource.
        /// </summary>
        public async Task LoadPlayersHistory(IEnumerable<Player> players, PlayerFilterType playerType, DataSourceType datasource, CancellationToken cancellationToken = default(CancellationToken))
        {
            // As above, a cancel stops the wait, and all players are filled only after the
            // single check.
            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            foreach (var player in players)
            {
                LoadPlayerSeasonsInternal(player);
            }
        }

        /// <summary>
        /// Same as LoadPlayersHistory without the filter arguments. A null players sequence throws
        /// only when the foreach starts, after the delay.
        /// </summary>
        public async Task LoadPlayersSeasons(IEnumerable<Player> players,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            foreach (var player in players)
            {
                LoadPlayerSeasonsInternal(player);
            }
        }

        /// <summary>
        /// Each Count call enumerates pitches again, so a lazy sequence is evaluated many times.
        /// Each Percentage is count divided by total times 100, rounded to a whole number. For
        /// example, 3 of 8 gives 37.5, which rounds to 38. With no pitches, 0/0 in double gives NaN, and
        /// Math.Round keeps it NaN.
        /// </summary>
        private static void FillAveragesReportResult(AveragesReportResult result, IEnumerable<Pitch> pitches)
        {
            if (result == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            // AllPitches is the base row. Its percentage is fixed at 100 rather than computed.
            result.AllPitches.Count = pitches.Count();
            result.AllPitches.Percentage = 100;
            // The predicate keeps pitches thrown with equal balls and strikes before them, such as
            // 0-0, 1-1 or 2-2, and leaves out a 2-1 count. Every statistic below uses this same
            // predicate, so each gets the same count and percentage: 10 pitches with 4 at even
            // counts give 4 and 40 on every row.
            result.OnBasePercentage.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
            result.OnBasePercentage.Percentage =
                Math.Round(100.0 * result.OnBasePercentage.Count / pitches.Count());
            result.OPS.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
            result.OPS.Percentage =
                Math.Round(100.0 * result.OPS.Count / pitches.Count());
            result.Walks.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
            result.Walks.Percentage =
                Math.Round(100.0 * result.Walks.Count / pitches.Count());
            result.HBP.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
            result.HBP.Percentage =
                Math.Round(100.0 * result.HBP.Count / pitches.Count());
            result.Sacrifice.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
            result.Sacrifice.Percentage =
                Math.Round(100.0 * result.Sacrifice.Count / pitches.Count());
            result.AtBat.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
            result.AtBat.Percentage =
                Math.Round(100.0 * result.AtBat.Count / pitches.Count());
            result.BattingAverage.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
            result.BattingAverage.Percentage =
                Math.Round(100.0 * result.BattingAverage.Count / pitches.Count());
            result.StrikeOuts.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
            result.StrikeOuts.Percentage =
                Math.Round(100.0 * result.StrikeOuts.Count / pitches.Count());
            result.Hits.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
            result.Hits.Percentage =
                Math.Round(100.0 * result.Hits.Count / pitches.Count());
            result.FirstBase.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
            result.FirstBase.Percentage =
                Math.Round(100.0 * result.FirstBase.Count / pitches.Count());
            result.SecondBase.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
            result.SecondBase.Percentage =
                Math.Round(100.0 * result.SecondBase.Count / pitches.Count());
            result.ThirdBase.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
            result.ThirdBase.Percentage =
                Math.Round(100.0 * result.ThirdBase.Count / pitches.Count());
            result.HomeRun.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
            result.HomeRun.Percentage =
                Math.Round(100.0 * result.HomeRun.Count / pitches.Count());
            result.SluggingAverage.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
            result.SluggingAverage.Percentage =
                Math.Round(100.0 * result.SluggingAverage.Count / pitches.Count());
            result.RBI.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
            result.RBI.Percentage =
                Math.Round(100.0 * result.RBI.Count / pitches.Count());
            result.DoublePlay.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
            result.DoublePlay.Percentage =
                Math.Round(100.0 * result.DoublePlay.Count / pitches.Count());
        }

        /// <summary>
        /// Builds a report for the filter in four layers: one overall result, one per pitch type,
        /// one per opponent picked by opponentSelector, and one per opponent and pitch type. For
        /// example, two pitch types against three opponents who each saw both types give 1 + 2 + 3
        /// + 6 = 12 results.
        /// </summary>
        public static AveragesReport FillAveragesReport(DataFilter filter, Pitch[] pitches, Func<Pitch, Player> opponentSelector)
        {
            var report = new AveragesReport(filter);
            // The overall row gets a newly constructed PitchReportId, while the other rows are
            // keyed by pitch type, by opponent, or by both.
            var overallResult = new AveragesReportResult(new DataContracts.Baseball.PitchReportId());
            // With an empty array, only this overall row is added, because the grouped loops find
            // no groups.
            FillAveragesReportResult(overallResult, pitches);
            report.Results.Add(overallResult);

            // GroupBy followed by ToDictionary turns each group into an array keyed by pitch type.
            // FillAveragesReportResult then counts over a fixed array instead of running the
            // grouping again for each of its many Count calls.
            foreach (var ptstats in pitches.GroupBy(p => p.PitchType).ToDictionary(g => g.Key, g => g.ToArray()))
            {
                var result = new AveragesReportResult(ptstats.Key);
                FillAveragesReportResult(result, ptstats.Value);
                report.Results.Add(result);
            }

            // opponentSelector runs once per pitch during grouping. A null opponent becomes a null
            // dictionary key, which ToDictionary rejects with ArgumentNullException.
            foreach (var opponentStats in pitches.GroupBy(opponentSelector).ToDictionary(g => g.Key, g => g.ToArray()))
            {
                var result = new AveragesReportResult(opponentStats.Key);
                FillAveragesReportResult(result, opponentStats.Value);
                report.Results.Add(result);

                // This nested grouping runs over this opponent's pitches only, so the
                // opponent-and-type rows are added right after that opponent's own row.
                foreach (var ptstats in opponentStats.Value.GroupBy(p => p.PitchType)
                    .ToDictionary(g => g.Key, g => g.ToArray()))
                {
                    var result1 = new AveragesReportResult(opponentStats.Key, ptstats.Key);
                    FillAveragesReportResult(result1, ptstats.Value);
                    report.Results.Add(result1);
                }
            }

            return report;
        }

        /// <summary>
        /// Fills a player's season history with random numbers, on the first call only. The year
        /// range comes from _lastSeasons, but each season object comes from the constructor's
        /// _seasons. A year in that range missing from _seasons makes First throw
        /// InvalidOperationException, and an empty _lastSeasons makes Min throw.
        /// </summary>
        void LoadPlayerSeasonsInternal(Player player)
        {
            // The early return keeps the first generated values on repeated loads and draws
            // nothing from the Random for this player.
            if (player.History.Seasons.Any())
            {
                return;
            }

            // Must have been set by an earlier season query. If it is null, Min below throws
            // ArgumentNullException.
            var seasons = _lastSeasons;

            // Index 1 is the second seed team, and the choice sticks for every later player.
            if (_lastPlayerTeam == null) _lastPlayerTeam = _teams[1];
            // Min and Max are computed again on each loop test, so seasons is enumerated each
            // time. For seasons from 2015 to 2017 the loop runs three times, one per year, and it
            // also covers any year inside the range that has no season in _lastSeasons.
            for (
                int year = seasons.Min(s => s.Year);
                year <= seasons.Max(s => s.Year);
                year++)
            {
                // First picks the earliest-added season for the year. Because the constructor adds
                // leagues in order within each year, that is the first league's season.
                var playerSeason = player.History.Seasons
                    .Add(_seasons.First(s => s.Year == year), _lastPlayerTeam);
                // W and L are whole numbers from 0 to 99. ERA is Next(100) / 100f, so it runs from
                // 0.00 to 0.99; a draw of 37 gives 0.37. The draws happen per season in the order
                // W, L, ERA.
                playerSeason.Statistics.W = _randomizer.Next(100);
                playerSeason.Statistics.L = _randomizer.Next(100);
                playerSeason.Statistics.ERA = _randomizer.Next(100) / 100f;
            }

            // Every league entry that History.Leagues holds at this point then gets its own random
            // values, drawn after all the season draws.
            foreach (var league in player.History.Leagues)
            {
                league.Statistics.W = _randomizer.Next(100);
                league.Statistics.L = _randomizer.Next(100);
                league.Statistics.ERA = _randomizer.Next(100) / 100f;
                league.Statistics.G = _randomizer.Next(100);
                league.Statistics.GS = _randomizer.Next(100);
                league.Statistics.R = _randomizer.Next(100);
                // H9 is Next(10) / 10f, giving 0.0 to 0.9 in tenths. SO runs from 0 to 199.
                league.Statistics.H9 = _randomizer.Next(10) / 10f;
                league.Statistics.SO = _randomizer.Next(200);
            }
        }

        /// <summary>
        /// Next(1, 13) returns 1 through 12 because the upper bound is exclusive, and each value is
        /// cast directly to PitchType. Every read draws a new value and advances the shared
        /// sequence.
        /// </summary>
        private PitchType RandomPitchType => (PitchType)_randomizer.Next(1, 13);

        /// <summary>
        /// Returns all seed players in a completed task. The string filters and playerType are not
        /// read.
        /// </summary>
        public Task<IEnumerable<Player>> GetPlayers(
            string season,
            string team,
            PlayerFilterType playerType,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            IEnumerable<Player> players = _players;
            return Task.FromResult(players);
        }

        /// <summary>
        /// Get-only, with no initializer and no assignment in the constructor, so it stays null.
        /// The same holds for Teams, PracticeSessions, Historical, Sport, Events,
        /// PracticeSessionEvents, ColumnsConfiguration and VelocityUnitsConfiguration.
        /// </summary>
        public IPlayersDataService Players { get; }

        public ITeamsDataService Teams { get; }

        public IGamesDataService Games { get; }
        /// <summary>
        /// Through IDataService, PracticeSessions throws NotImplementedException on every read. The
        /// public PracticeSessions below has a different type and is reached only through the class
        /// type.
        /// </summary>
        IPracticeSessionsDataService IDataService.PracticeSessions => throw new NotImplementedException();

        public IPracticeSessionsDataServiceBase PracticeSessions { get; }

        public IHistoricalDataService Historical { get; }

        public IReportsDataService Reports { get; }

        /// <summary>
        /// new hides the base class Assets. The constructor sets this one, so code holding this
        /// class sees the fake assets service, while code typed as the base class reaches the base
        /// member.
        /// </summary>
        public new IAssetsDataService Assets { get; }

        public ISportDataService Sport { get; }

        public IEventsDataService Events { get; }

        public IPracticeSessionEventsDataService PracticeSessionEvents { get; }

        public IColumnsConfigurationDataService ColumnsConfiguration { get; }

        public IVelocityUnitsConfigurationDataService VelocityUnitsConfiguration { get; }
        
        /// <summary>
        /// The clip and edit members from here through BuildCustomerEdit all throw
        /// NotImplementedException, so any clip-editing path fails at its first call.
        /// </summary>
        public Task AddClipToEdit(CustomerClip customerClip, DocumentRef edit)
        {
            throw new NotImplementedException();
        }

        public Task<string> CreateEdit(CustomerEdit customerEdit)
        {
            throw new NotImplementedException();
        }
        
        public Dictionary<string, object> BuildEventData(VideoAsset asset, bool? isPitcher = null)
        {
            throw new NotImplementedException();
        }

        public CustomerClip BuildCustomerClip(VideoAsset asset, string editId, string angleName, bool? isPitcher = null)
        {
            throw new NotImplementedException();
        }

        public CustomerEdit BuildCustomerEdit(string title)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns no assets for any filter, report, result or column, since none of the arguments
        /// are read.
        /// </summary>
        public async Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter,
            DataPanelReports reportType, object result, object column)
        {
            // Task.Delay with a zero span returns a completed task, so the method carries on at
            // once.
            await Task.Delay(TimeSpan.FromSeconds(0));
            return Enumerable.Empty<VideoAsset>();
        }

        /// <summary>
        /// Throws NotImplementedException for every set of arguments.
        /// </summary>
        public Task<IEnumerable<Player>> GetSecondaryPlayers(
            DataFilter filter,
            PlayerFilterType playerType,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Like GetPitchers, this writes _lastPitchers, so whichever of the two ran last decides
        /// what the field holds. The filter arguments are not read.
        /// </summary>
        public async Task<IEnumerable<Player>> GetPlayers(
            EntityId seasonId, 
            EntityId leagueId, 
            EntityId teamId, 
            DataSourceType datasource,
            PlayerFilterType playerType,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            IEnumerable<BatballPlayer> dbPlayers = null;
            await Task.Delay(Delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            return _lastPitchers = ModelBuilder.BuildPlayers(dbPlayers);
        }

        /// <summary>
        /// Team and player suggestions are not supported, and every call throws
        /// NotImplementedException.
        /// </summary>
        public Task<IEnumerable<TeamOrPlayerSearchResult>> SuggestTeamsAndPlayers(
            DataSourceType dataSource,
            PlayerFilterType playerType,
            string leagueId,
            string seasonId,
            string teamId,
            string searchText,
            int takePlayers,
            int takeTeams,
            CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Completes at once and leaves the _last* caches and _lastPlayerTeam as they were.
        /// </summary>
        public Task ClearCache()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// This overload without ignoreUserScopes throws NotImplementedException, unlike the
        /// three-argument GetSeasons above.
        /// </summary>
        public Task<IEnumerable<Season>> GetSeasons(EntityId league, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This overload without ignoreUserScopes throws NotImplementedException, unlike the
        /// GetTeamsByLeague above.
        /// </summary>
        public Task<IEnumerable<Team>> GetTeamsByLeague(
            EntityId leagueId,
            CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws NotImplementedException on every call.
        /// </summary>
        public Task<IEnumerable<UserRef>> LoadTeamUsers(CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws NotImplementedException for any game.
        /// </summary>
        public Task<IReadOnlyList<VideoAsset>> GetAssetsByGame(
            Game game,
            CancellationToken cancellation = default(CancellationToken))
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// These explicit implementations forward to the base class Logger and Offline, so the
        /// members come from FakeDataServiceBase.
        /// </summary>
        ILoggerDataService IDataService.Logger => base.Logger;

        IOfflineDataService IDataService.Offline => base.Offline;
    }
}
