/*
 * Converts objects between the LanvaLix API model and the Pelberia.Baseball DataContracts model
 * through a single AutoMapper instance, and also converts some API types into other API types. The
 * first read of Instance runs the private constructor, which builds a MapperConfiguration from
 * Configure, validates it and keeps the resulting IMapper; every later Map<T> call reuses that
 * IMapper. Configure registers each type pair, mostly with ReverseMap so both directions exist. It
 * uses Include to route derived source types to their own maps. Destination members with no source
 * counterpart are marked Ignore or given MapFrom, which the validation step in the constructor
 * requires.
 */
using AutoMapper;
using AutoMapper.Internal;

using Pelberia.Common;

using AApiEntity = LanvaLix.ApiEntity;
using AAssetsVideoComponent = LanvaLix.Assets.VideoComponent;
using AAnnotationAnnotation = LanvaLix.Annotation.Annotation;
using AAnnotationBaseballAnnotation = LanvaLix.Annotation.BaseballAnnotation;
using AAnnotationPracticeSessionAnnotation = LanvaLix.Annotation.PracticeSessionAnnotation;
using AAnnotationSportAnnotation = LanvaLix.Annotation.SportAnnotation;
using AAnnotationBaseballTeamLoggerBaseballGameAnnotation = LanvaLix.Annotation.BaseballTeamLoggerBaseballGameAnnotation;
using ABaseball = LanvaLix.Sport.Baseball;
using AConfigCountry = LanvaLix.Config.Country;
using Annotations = Pelberia.Baseball.DataContracts.Annotations;
using AOperationsWorkflowConfigurationsBatballLoggerGameLoggingConfiguration = LanvaLix.Operations.WorkflowConfigurations.BatballLoggerGameLoggingConfiguration;
using AOperationsWorkflowConfigurationsBatballLoggerTeamConfiguration = LanvaLix.Operations.WorkflowConfigurations.BatballLoggerTeamConfiguration;
using AOperationsEncoderFile = LanvaLix.Operations.EncoderFile;
using APitchEvent = LanvaLix.Baseball.PitchEvent;
using APitchReportId = LanvaLix.Baseball.PitchReportId;
using APlayerSearchResult = LanvaLix.Baseball.PlayerSearchResult;
using APracticeEventBoxScoreId = LanvaLix.Baseball.PracticeEventBoxScoreId;
using ASecurityUser = LanvaLix.Security.User;
using ASharedGame = LanvaLix.Baseball.SharedGame;
using ASharedPracticeSession = LanvaLix.Baseball.SharedPracticeSession;
using ASportBaseballBaseballBoxscore = LanvaLix.Baseball.BaseballBoxscore;
using ASportBaseballBaseballGamePlayer = LanvaLix.Sport.BaseballGamePlayer;
using ASportBaseballBaseballGameRef = LanvaLix.Sport.Baseball.BaseballGameRef;
using ASportBaseballBaseballGameUmpire = LanvaLix.Sport.BaseballGameUmpire;
using ASportBaseballBaseballPlayer = LanvaLix.Sport.BaseballPlayer;
using ASportBaseballBaseballPlayerGameBoxscore = LanvaLix.Baseball.BaseballPlayerGameBoxscore;
using ASportBaseballLineScore = LanvaLix.Sport.Baseball.LineScore;
using ASportBaseballLineScoreItem = LanvaLix.Sport.Baseball.LineScoreItem;
using ASportCompetition = LanvaLix.Sport.Competition;
using ASportConference = LanvaLix.Sport.Conference;
using ASportDivision = LanvaLix.Sport.Division;
using ASportExternalSourceId = LanvaLix.Sport.ExternalSourceId;
using ASportGame = LanvaLix.Sport.Game;
using ASportGamePlayer = LanvaLix.Sport.GamePlayer;
using ASportLeague = LanvaLix.Sport.League;
using ASportPlayer = LanvaLix.Sport.Player;
using ASportPlayerRef = LanvaLix.Sport.PlayerRef;
using ASportPosition = LanvaLix.Sport.Position;
using ASportReferee = LanvaLix.Sport.Referee;
using ASportSeason = LanvaLix.Sport.Season;
using ASportSourceInfo = LanvaLix.Sport.SourceInfo;
using ASportTeam = LanvaLix.Sport.Team;
using ASportVenue = LanvaLix.Sport.Venue;
using ATicketingTicket = LanvaLix.Ticketing.Ticket;
using ATouch = LanvaLix.Baseball.Consolidated.Source.Touch;
using AVideoEntity = LanvaLix.Baseball.Consolidated.VideoEntity;

namespace Pelberia.Baseball.Data.Mapper
{
    /// <summary>
    /// Callers reach the mapper through Instance, since the constructor is private, or through
    /// IDataMapper. The set of maps is fixed once the constructor returns, so a pair not registered
    /// in Configure cannot be added later, and mapping such a pair fails at call time.
    /// </summary>
    public class DataMapper : IDataMapper
    {
        /// <summary>
        /// Holds the one instance after the first read of Instance and is null until then.
        /// </summary>
        private static DataMapper _instance;

        /// <summary>
        /// Built once from the validated configuration and shared by all Map&lt;T&gt; calls.
        /// </summary>
        private readonly IMapper _mapper;

        /// <summary>
        /// The ?? fallback builds the mapper only when the field is still null and returns the
        /// stored one afterwards, so the cost of configuring and validating is paid on first use
        /// rather than on each call.
        /// </summary>
        public static DataMapper Instance => _instance ?? (_instance = new DataMapper());

        /// <summary>
        /// Initializes a new instance of the <see cref="DataMapper"/> class.
        /// </summary>
        private DataMapper()
        {
            // MapperConfiguration calls Configure with its configuration expression while it is
            // being built, so every CreateMap below is registered before validation runs.
            MapperConfiguration config = new MapperConfiguration(Configure);

            // Throws if any map leaves a destination member that neither matches a source member
            // by name nor is ignored or given MapFrom. The exception surfaces from the first read
            // of Instance, so a new contract property with no API counterpart needs an entry in
            // Configure before the mapper can be built at all.
            config.AssertConfigurationIsValid();
            // Created only after validation has passed, so Map<T> never runs against a
            // configuration that failed the check.
            _mapper = config.CreateMapper();
        }

        /// <summary>
        /// Maps the specified object
        /// </summary>
        public T Map<T>(object o)
        {
            // The source type comes from the runtime type of o, not from a compile-time type, and
            // T picks the destination. For example, passing a LanvaLix.Sport.Team with T =
            // DataContracts.Sport.Team uses the Team map, and passing the contract Team with T =
            // LanvaLix.Sport.Team uses its reverse. A pair with no registered map throws
            // AutoMapperMappingException.
            return _mapper.Map<T>(o);
        }

        /// <summary>
        /// Configures the specified configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        protected virtual void Configure(IMapperConfigurationExpression configuration)
        {
            // Stops AutoMapper from filling a destination member from a source method with a
            // matching name, such as GetX() for X, so only properties and fields are matched. A
            // member that could be reached only through such a method therefore counts as unmapped
            // during validation.
            configuration.Internal().MethodMappingEnabled = false;
            
            // ReverseMap registers the inverse pair with the same name matching, so each line like
            // this serves both Map<contract>(api) and Map<api>(contract).
            configuration.CreateMap<AApiEntity, DataContracts.ApiEntity>().ReverseMap();
            configuration.CreateMap<LanvaLix.DocumentRef, DataContracts.DocumentRef>().ReverseMap();
            configuration.CreateMap<LanvaLix.MonikerRef, DataContracts.MonikerRef>().ReverseMap();
            configuration.CreateMap<LanvaLix.BasicMonikerRef, DataContracts.BasicMonikerRef>().ReverseMap();
            configuration.CreateMap<LanvaLix.OwnerRef, DataContracts.OwnerRef>().ReverseMap();
            configuration.CreateMap<ASportCompetition, DataContracts.Sport.Competition>().ReverseMap();
            configuration.CreateMap<ASportLeague, DataContracts.Sport.League>().ReverseMap();
            // Include makes the Player map hand over to the BaseballPlayer or Referee map when the
            // runtime source is one of those derived types, so a BaseballPlayer held in a
            // Player-typed member comes out as a BatballPlayer. The included pairs still need
            // their own CreateMap, which the Referee line and the later BaseballPlayer line
            // provide.
            configuration.CreateMap<ASportPlayer, DataContracts.Sport.Player>().Include<ASportBaseballBaseballPlayer, DataContracts.Sport.BatballPlayer>().Include<ASportReferee, DataContracts.Sport.Referee>().ReverseMap();
            configuration.CreateMap<ASportReferee, DataContracts.Sport.Referee>().ReverseMap();
            // The two type names differ (Baseball against Batball), so this pair is registered
            // explicitly. It is also the derived map that the Game map's Include refers to further
            // down.
            configuration.CreateMap<ABaseball.BaseballGame, DataContracts.Baseball.BatballGame>().ReverseMap();
            configuration.CreateMap<ASportBaseballLineScore, DataContracts.Baseball.LineScore>().ReverseMap();
            configuration.CreateMap<ASportBaseballLineScoreItem, DataContracts.Baseball.LineScoreItem>().ReverseMap();
            configuration.CreateMap<ASportVenue, DataContracts.Sport.Venue>().ReverseMap();
            configuration.CreateMap<ASportDivision, DataContracts.Sport.Division>().ReverseMap();
            configuration.CreateMap<ASportPosition, DataContracts.Sport.Position>().ReverseMap();
            configuration.CreateMap<ASportSourceInfo, DataContracts.Sport.SourceInfo>().ReverseMap();
            configuration.CreateMap<ASportConference, DataContracts.Sport.Conference>().ReverseMap();
            configuration.CreateMap<ASportSeason, DataContracts.Sport.Season>().ReverseMap();
            configuration.CreateMap<ASportExternalSourceId, DataContracts.Sport.ExternalSourceId>().ReverseMap();
            configuration.CreateMap<ASportTeam, DataContracts.Sport.Team>().ReverseMap();
            configuration.CreateMap<ASportGamePlayer, DataContracts.Sport.GamePlayer>().ReverseMap();
            // Each closed generic GamePlayer needs its own pair. A GamePlayer with a type argument
            // not registered in Configure has no map, because registering one argument does not
            // cover the others.
            configuration.CreateMap<LanvaLix.Sport.GamePlayer<ASportPlayer>, DataContracts.Sport.GamePlayer<DataContracts.Sport.Player>>().ReverseMap();
            configuration.CreateMap<LanvaLix.Sport.GamePlayer<ASportPlayerRef>, DataContracts.Sport.GamePlayer<DataContracts.Sport.PlayerRef>>().ReverseMap();
            configuration.CreateMap<LanvaLix.Sport.GamePlayer<ASportReferee>, DataContracts.Sport.GamePlayer<DataContracts.Sport.Referee>>().ReverseMap();
            // As with Player, a PlayerGameBoxscore whose runtime type is the baseball subtype is
            // handed to the baseball box score map on the next line.
            configuration.CreateMap<LanvaLix.Sport.PlayerGameBoxscore, DataContracts.Sport.PlayerGameBoxscore>().Include<ASportBaseballBaseballPlayerGameBoxscore, DataContracts.Baseball.BaseballPlayerGameBoxscore>().ReverseMap();
            configuration.CreateMap<ASportBaseballBaseballPlayerGameBoxscore, DataContracts.Baseball.BaseballPlayerGameBoxscore>().ReverseMap();
            configuration.CreateMap<LanvaLix.Sport.Boxscore<LanvaLix.Sport.PlayerGameBoxscore>, DataContracts.Sport.Boxscore<DataContracts.Sport.PlayerGameBoxscore>>().ReverseMap();
            configuration.CreateMap<ASportBaseballBaseballBoxscore, DataContracts.Baseball.BaseballBoxscore>().ReverseMap();
            // A Boxscore whose runtime type is BaseballBoxscore goes to the baseball map
            // registered just above. Include refers to a map by its type pair, so the order of
            // these lines does not matter, as the Player line's reference to the later
            // BaseballPlayer map shows.
            configuration.CreateMap<LanvaLix.Sport.Boxscore, DataContracts.Sport.Boxscore>().Include<ASportBaseballBaseballBoxscore, DataContracts.Baseball.BaseballBoxscore>().ReverseMap();
            configuration.CreateMap<LanvaLix.Sport.BaseballEventPlayer, DataContracts.Sport.BaseballEventPlayer>().ReverseMap();

            // The contract names use Batball where the API names use Baseball, so name-based
            // lookup cannot pair these types and each pair is listed explicitly.
            configuration.CreateMap<LanvaLix.Sport.BaseballGamePlayer, DataContracts.Sport.BatballGamePlayer>().ReverseMap();
            configuration.CreateMap<LanvaLix.Sport.BaseballGameUmpire, DataContracts.Sport.BaseballGameUmpire>().ReverseMap();
            configuration.CreateMap<LanvaLix.Sport.BaseballPlayer, DataContracts.Sport.BatballPlayer>().ReverseMap();
            // A GamePlayer<BaseballPlayer> whose runtime type is BaseballGamePlayer is mapped with
            // the BatballGamePlayer pair registered above instead of this base pair.
            configuration.CreateMap<LanvaLix.Sport.GamePlayer<LanvaLix.Sport.BaseballPlayer>, DataContracts.Sport.GamePlayer<DataContracts.Sport.BatballPlayer>>().Include<LanvaLix.Sport.BaseballGamePlayer, DataContracts.Sport.BatballGamePlayer>().ReverseMap();
            // A Game whose runtime type is BaseballGame becomes a BatballGame rather than a plain
            // contract Game.
            configuration.CreateMap<LanvaLix.Sport.Game, DataContracts.Sport.Game>().Include<ABaseball.BaseballGame, DataContracts.Baseball.BatballGame>().ReverseMap();
            configuration.CreateMap<LanvaLix.Sport.PlayerRef, DataContracts.Sport.PlayerRef>().ReverseMap();
            configuration.CreateMap<LanvaLix.Sport.TeamRoster<ASportPlayer>, DataContracts.Sport.TeamRoster<DataContracts.Sport.Player>>().ReverseMap();
            configuration.CreateMap<LanvaLix.Sport.BaseballTeamRoster, DataContracts.Sport.BatballTeamRoster>().ReverseMap();
            // A roster whose runtime type is BaseballTeamRoster is routed to the BatballTeamRoster
            // map registered two lines above.
            configuration.CreateMap<LanvaLix.Sport.TeamRoster<ASportBaseballBaseballPlayer>, DataContracts.Sport.TeamRoster<DataContracts.Sport.BatballPlayer>>().Include<LanvaLix.Sport.BaseballTeamRoster, DataContracts.Sport.BatballTeamRoster>().ReverseMap();

            // Session and TrainingWorkoutGroupId on the contract entity have no source here and
            // keep their defaults after a forward map. Without the Ignore calls, the constructor's
            // validation would throw.
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.BaseballEventEntity, DataContracts.BatballEventEntity>()
                .ForMember(dest => dest.Session, opt => opt.Ignore())
                .ForMember(dest => dest.TrainingWorkoutGroupId, opt => opt.Ignore())
                .ReverseMap();
            // These Consolidated reference types map to DataContracts types at the top level,
            // while the LanvaLix.Sport GameRef and TeamRef further down map to
            // DataContracts.Sport. The two families are separate pairs and are not
            // interchangeable.
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.GameRef, DataContracts.GameRef>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.TeamRef, DataContracts.TeamRef>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.DivisionRef, DataContracts.DivisionRef>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.ConferenceRef, DataContracts.ConferenceRef>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.LeagueRef, DataContracts.LeagueRef>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.CompetitionRef, DataContracts.CompetitionRef>().ReverseMap();
            // Each Consolidated.Source type maps to the DataContracts.Source type of the same
            // name. A member whose type differs between the two sides is converted only through a
            // registered pair, so a nested type without its own line here makes validation fail
            // for the map that holds it.
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.LineupEntry, DataContracts.Source.LineupEntry>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.BatterInfo, DataContracts.Source.BatterInfo>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.PitcherInfo, DataContracts.Source.PitcherInfo>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.CatcherInfo, DataContracts.Source.CatcherInfo>().ReverseMap();
            // These three contract members have no counterpart on the API Pitch, so they are
            // ignored rather than filled. They stay at their defaults after mapping; a practice
            // pitch held as a Pitch goes through its own map (below), which fills them.
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.Pitch, DataContracts.Source.Pitch>()
                .Include<LanvaLix.Baseball.Consolidated.Source.PracticePitch, DataContracts.Source.Pitch>()
                .ForMember(dest => dest.PitchExecution, opt => opt.Ignore())
                .ForMember(dest => dest.IntendedPitchZone, opt => opt.Ignore())
                .ForMember(dest => dest.SwingResult, opt => opt.Ignore())
                .ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.Defense, DataContracts.Source.Defense>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.DefensiveLineup, DataContracts.Source.DefensiveLineup>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.Runners, DataContracts.Source.Runners>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.RunnerAdvancedTags, DataContracts.Source.RunnerAdvancedTags>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.RunnerConfiguration, DataContracts.Source.RunnerConfiguration>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.Contact, DataContracts.Source.Contact>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.Count, DataContracts.Source.Count>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.VideoGroup, DataContracts.Source.VideoGroup>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.VideoTrack, DataContracts.Source.VideoTrack>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.VideoTrackSegment, DataContracts.Source.VideoTrackSegment>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.VideoVariant, DataContracts.Source.VideoVariant>().ReverseMap();
            // AVideoEntity is the Consolidated VideoEntity and maps to the contract VideoEntity of
            // the same name.
            configuration.CreateMap<AVideoEntity, DataContracts.VideoEntity>().ReverseMap();
            configuration.CreateMap<AAssetsVideoComponent, DataContracts.Assets.VideoComponent>().ReverseMap();
            // ATouch aliases Consolidated.Source.Touch; TouchRef, which refers to a touch, has its
            // own separate pair below.
            configuration.CreateMap<ATouch, DataContracts.Source.Touch>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.Fielded, DataContracts.Source.Fielded>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.FieldedMovement, DataContracts.Source.FieldedMovement>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.Challenge, DataContracts.Source.Challenge>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.Interruption, DataContracts.Source.Interruption>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.Received, DataContracts.Source.Received>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.Tagged, DataContracts.Source.Tagged>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.Thrown, DataContracts.Source.Thrown>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.FieldedExtraEffort, DataContracts.Source.FieldedExtraEffort>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.ThrowAccuracy, DataContracts.Source.ThrowAccuracy>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.PickoffAttempt, DataContracts.Source.PickoffAttempt>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.VideoAnalysisInfo, DataContracts.Source.VideoAnalysisInfo>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.RunnerMovement, DataContracts.Source.RunnerMovement>().ReverseMap();
            // Reference types are mapped as their own pairs, so a reference stays a reference on
            // the contract side.
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.TouchRef, DataContracts.Source.TouchRef>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.LineupEntryRef, DataContracts.Source.LineupEntryRef>().ReverseMap();
            // The contract's game reference holds the season as SeasonRef; its GameNumber, Status
            // and Labels have no member in the service's reference and stay unset.
            configuration.CreateMap<ASportBaseballBaseballGameRef, DataContracts.Baseball.BatballGameRef>()
                .ForMember(dest => dest.SeasonRef, opt => opt.MapFrom(src => src.Season))
                .ForMember(dest => dest.GameNumber, opt => opt.Ignore())
                .ForMember(dest => dest.Status, opt => opt.Ignore())
                .ForMember(dest => dest.Labels, opt => opt.Ignore())
                .ReverseMap();
            // PitchEvent and PitchReportId come from the LanvaLix.Baseball namespace and map to
            // DataContracts.Baseball.
            configuration.CreateMap<APitchEvent, DataContracts.Baseball.PitchEvent>().ReverseMap();
            configuration.CreateMap<APitchReportId, DataContracts.Baseball.PitchReportId>().ReverseMap();
            configuration.CreateMap<LanvaLix.Sport.GameRef, DataContracts.Sport.GameRef>().ReverseMap();
            configuration.CreateMap<LanvaLix.Sport.TeamRef, DataContracts.Sport.TeamRef>().ReverseMap();
            // The API logger configuration types spell Batball while the contract types spell
            // BatBall, so these pairs are given explicitly rather than matched by name.
            configuration.CreateMap<AOperationsEncoderFile, DataContracts.Operations.EncoderFile>().ReverseMap();
            configuration.CreateMap<AOperationsWorkflowConfigurationsBatballLoggerGameLoggingConfiguration, DataContracts.Operations.BatBallLoggerGameLoggingConfiguration>().ReverseMap();
            configuration.CreateMap<AOperationsWorkflowConfigurationsBatballLoggerTeamConfiguration, DataContracts.Operations.BatBallLoggerTeamConfiguration>().ReverseMap();

            configuration.CreateMap<AAnnotationAnnotation, Annotations.Annotation>().ReverseMap();
            // A SportAnnotation whose runtime type is the team logger game annotation is routed to
            // that type's own map on the next line.
            configuration.CreateMap<AAnnotationSportAnnotation, Annotations.SportAnnotation>().Include<AAnnotationBaseballTeamLoggerBaseballGameAnnotation, Annotations.BaseballTeamLoggerBaseballGameAnnotation>().ReverseMap();
            configuration.CreateMap<AAnnotationBaseballTeamLoggerBaseballGameAnnotation, Annotations.BaseballTeamLoggerBaseballGameAnnotation>().ReverseMap();

            // The destination is the IApiEntity interface, so only the members declared on that
            // interface take part in the forward map from a user.
            configuration.CreateMap<ASecurityUser, DataContracts.IApiEntity>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.TeamSearchResult, DataContracts.Baseball.TeamSearchResult>().ReverseMap();
            configuration.CreateMap<APlayerSearchResult, DataContracts.Baseball.PlayerSearchResult>().ReverseMap();
            configuration.CreateMap<ATicketingTicket, DataContracts.Ticketing.Ticket>().ReverseMap();

            // These maps have no ReverseMap, so they only run from the base API type to its Phase2
            // or Phase3 type. Each Phase member must match a base member by name, or validation
            // throws when the mapper is built.
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.PitcherInfo, LanvaLix.Baseball.Consolidated.Source.PitcherInfoPhase2>();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.PitcherInfo, LanvaLix.Baseball.Consolidated.Source.PitcherInfoPhase3>();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.Pitch, LanvaLix.Baseball.Consolidated.Source.PitchPhase2>();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.Pitch, LanvaLix.Baseball.Consolidated.Source.PitchPhase3>();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.Contact, LanvaLix.Baseball.Consolidated.Source.ContactPhase3>();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.CatcherInfo, LanvaLix.Baseball.Consolidated.Source.CatcherInfoPhase3>();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.BaseballEventEntity, LanvaLix.Baseball.Consolidated.BaseballEventEntityPhase2>();
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.BaseballEventEntity, LanvaLix.Baseball.Consolidated.BaseballEventEntityPhase3>();
            // Country is the only Config type mapped here and works in both directions.
            configuration.CreateMap<AConfigCountry, DataContracts.Config.Country>().ReverseMap();

            // These maps run one way only, from the API practice types to the contracts. Mapping a
            // contract coach or machine back to the API type has no registered pair and throws.
            configuration.CreateMap<LanvaLix.Sport.PracticeCoach, DataContracts.Sport.PracticeCoach>();
            configuration.CreateMap<LanvaLix.Sport.PracticeMachine, DataContracts.Sport.PracticeMachine>();
            
            // The contract ghost runner types drop the Practice prefix, so each pair is named
            // explicitly. As with the coach and machine, there is no reverse direction.
            configuration.CreateMap<LanvaLix.Sport.PracticeGhostRunnerA, DataContracts.Sport.GhostRunnerA>();
            configuration.CreateMap<LanvaLix.Sport.PracticeGhostRunnerB, DataContracts.Sport.GhostRunnerB>();
            configuration.CreateMap<LanvaLix.Sport.PracticeGhostRunnerC, DataContracts.Sport.GhostRunnerC>();
            // The practice session types share names on both sides and map in both directions.
            configuration.CreateMap<LanvaLix.Baseball.Practice.PracticeSession, DataContracts.Baseball.Practice.PracticeSession>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Practice.PracticeSessionPlayer, DataContracts.Baseball.Practice.PracticeSessionPlayer>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Practice.TrainingWorkoutGroup, DataContracts.Baseball.Practice.TrainingWorkoutGroup>().ReverseMap();
            configuration.CreateMap<LanvaLix.Baseball.Practice.TrainingWorkoutLabel, DataContracts.Baseball.Practice.TrainingWorkoutLabel>().ReverseMap();

            // A BaseballAnnotation whose runtime type is PracticeSessionAnnotation is sent to the
            // practice session annotation map on the next line.
            configuration.CreateMap<AAnnotationBaseballAnnotation, DataContracts.Annotations.BaseballAnnotation>().Include<AAnnotationPracticeSessionAnnotation, DataContracts.Annotations.PracticeSessionAnnotation>().ReverseMap();
            configuration.CreateMap<AAnnotationPracticeSessionAnnotation, DataContracts.Annotations.PracticeSessionAnnotation>().ReverseMap();

            // The contract practice entity carries Game, ExternalIdMlbam, PitchComHomeTeam and
            // PitchComAwayTeam, which have no practice source. They keep their defaults after a
            // forward map, and the Ignore calls keep validation from rejecting them.
            configuration.CreateMap<LanvaLix.Baseball.Practice.PracticeEventEntity, DataContracts.Baseball.Practice.PracticeEventEntity>()
                .ForMember(dest => dest.Game, opt => opt.Ignore())
                .ForMember(dest => dest.ExternalIdMlbam, opt => opt.Ignore())
                .ForMember(dest => dest.PitchComHomeTeam, opt => opt.Ignore())
                .ForMember(dest => dest.PitchComAwayTeam, opt => opt.Ignore())
                .ReverseMap();

            // DataContracts.Source.Pitch is the destination of two maps, from Pitch and from
            // PracticePitch. The runtime type of the source picks which map is used. In reverse,
            // the caller's T picks the API type.
            // Named here, as the base map's ignores reach this map through its Include.
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Source.PracticePitch, DataContracts.Source.Pitch>()
                .ForMember(dest => dest.PitchExecution, opt => opt.MapFrom(src => src.PitchExecution))
                .ForMember(dest => dest.IntendedPitchZone, opt => opt.MapFrom(src => src.IntendedPitchZone))
                .ForMember(dest => dest.SwingResult, opt => opt.MapFrom(src => src.SwingResult))
                .ReverseMap();

            // The shared game and shared practice session types map in both directions, the latter
            // into the contract's Practice namespace.
            configuration.CreateMap<ASharedGame, DataContracts.Baseball.SharedGame>().ReverseMap();
            configuration.CreateMap<ASharedPracticeSession, DataContracts.Baseball.Practice.SharedPracticeSession>().ReverseMap();

            // Turns a practice box score id into the general event box score id. Gameid,
            // Competitionid, Trajectory and Type have no source here, so they stay at their defaults.
            configuration.CreateMap<APracticeEventBoxScoreId, LanvaLix.Baseball.EventBoxscoreId>()
                .ForMember(dest => dest.Gameid, opt => opt.Ignore())
                .ForMember(dest => dest.Competitionid, opt => opt.Ignore())
                .ForMember(dest => dest.Trajectory, opt => opt.Ignore())
                .ForMember(dest => dest.Type, opt => opt.Ignore());

            // Converts a practice box score report result into the general event box score report
            // result, one way only. Game and Competition have no practice source and stay at their
            // defaults.
            configuration.CreateMap<LanvaLix.Baseball.Consolidated.Reports.PracticeEventBoxScoreReportResult, LanvaLix.Baseball.Consolidated.Reports.EventBoxscoreReportResult>()
                .ForMember(dest => dest.Game, opt => opt.Ignore())
                .ForMember(dest => dest.Competition, opt => opt.Ignore());
        }
    }
}
