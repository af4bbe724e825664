/*
 * Presents a Game through the IMultiGameGame interface, mostly by forwarding members to Source.
 * Innings, the indexer and Events wrap child objects in new MultiGame wrappers when they are read.
 * Practice data is read only when Source is a PracticeSession, and other games get defaults.
 */
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
namespace Pelberia.Baseball.Model.MultiGame;

public sealed class MultiGameGameWrapper : IMultiGameGame
{
    public MultiGameGameWrapper(Game game)
    {
        // Checked before game is stored or captured by the collection lambdas below.
        CommonContract.RequiresArgumentNotNull(game is not null, nameof(game));
        Source = game;
        // The positional lambda adds one to the zero-based list position before calling the game's
        // indexer, so position 0 asks for inning 1; the implicit conversion then wraps the result.
        Innings = new MultiGameCollectionWrapper<Inning, MultiGameInningWrapper>(
            game.Innings,
            i => (MultiGameInningWrapper)game[i + 1],
            inning => new MultiGameInningWrapper(inning));
    }

    public Game Source { get; }

    /// <summary>
    /// Each call builds a new wrapper around the inning that Source returns for that number.
    /// </summary>
    public MultiGameInningWrapper this[int inningNumber] => new(Source[inningNumber]);

    [Obsolete("Use indexer instead.")]
    public IReadOnlyList<MultiGameInningWrapper> Innings { get; }

    private PracticeSessionGroup[] GetSessionGroups()
    {
        // Regular games and practice sessions with null Groups both yield an empty array.
        if (Source is not PracticeSession practiceSession || practiceSession.Groups is null)
        {
            return [];
        }

        // Copies the groups, so each read of SessionGroups returns a new array.
        return practiceSession.Groups.ToArray();
    }


    /// <summary>
    /// Wrapping is lazy, so each enumeration creates new event wrappers over the pitches.
    /// </summary>
    public IEnumerable<IMultiGameAtBatEvent> Events => Source.Pitches.Select(p => new MultiGameAtBatEventBaseWrapper(p));


    public EntityId Id => Source.Id;
    public IReadOnlyGameTeam AwayTeam => Source.AwayTeam;
    public IReadOnlyGameTeam HomeTeam => Source.HomeTeam;
    public DateTime Date => Source.Date;
    public DoubleHeader DoubleHeader => Source.DoubleHeader;
    public EntityId SportId => Source.SportId;
    public LoggingPhase LogPhase => Source.LogPhase;
    public OpsPhase OpsPhase => Source.OpsPhase;
    public Competition Competition => Source.Competition;
    public Season Season => Source.Season;
    public IReadOnlyScore Score => Source.Score;
    public int ScheduledInningsCount => Source.ScheduledInningsCount;
    public GameErrorInfo Errors => Source.Errors;
    public AggregateRootType AggregateRootType => Source.AggregateRootType;
    public List<TrainingWorkoutLabel> Labels => Source.Labels;
    public IEnumerable<string> PitchComAwayTeam => Source.PitchComAwayTeam;
    public IEnumerable<string> PitchComHomeTeam => Source.PitchComHomeTeam;
    public OwnerInfo Owner => Source.Owner;
    /// <summary>
    /// Equality uses Id alone, so two wrappers around the same game are equal; null is never equal.
    /// </summary>
    public bool Equals(IMultiGameGame? other) => other is not null && Id == other.Id;

    /// <summary>
    /// Non-practice games report the enum's default value.
    /// </summary>
    public PracticeSessionType SessionType => Source is PracticeSession practiceSession
        ? practiceSession.PracticeType
        : default;

    public PracticeSessionGroup[] SessionGroups => GetSessionGroups();

    public static implicit operator MultiGameGameWrapper(Game game) => new(game);
}
