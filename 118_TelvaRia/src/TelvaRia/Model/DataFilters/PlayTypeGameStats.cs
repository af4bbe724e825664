/*
 * Read-only holder for one game's play-type statistics: one GameValuePlayTypeStat for each of ten
 * play types, fixed at construction.
 */
using ReactiveUI;
using TelvaRia.Model.DataFilters.Games;

namespace TelvaRia.Model.DataFilters;

public class PlayTypeGameStats : ReactiveObject
{
    /// <summary>
    /// All ten parameters share one type, so swapping two arguments compiles but attaches stats to
    /// the wrong play type; callers must follow this parameter order.
    /// </summary>
    public PlayTypeGameStats(
        GameValuePlayTypeStat transition,
        GameValuePlayTypeStat spotUp,
        GameValuePlayTypeStat prBallHandler,
        GameValuePlayTypeStat prBRollMan,
        GameValuePlayTypeStat postUp,
        GameValuePlayTypeStat isolation,
        GameValuePlayTypeStat handOff,
        GameValuePlayTypeStat offScreen,
        GameValuePlayTypeStat cut,
        GameValuePlayTypeStat miscellaneous)
    {
        Transition = transition;
        SpotUp = spotUp;
        PRBallHandler = prBallHandler;
        PRBRollMan = prBRollMan;
        PostUp = postUp;
        Isolation = isolation;
        HandOff = handOff;
        OffScreen = offScreen;
        Cut = cut;
        Miscellaneous = miscellaneous;
    }

    /// <summary>
    /// Get-only properties, so these values never change or notify after construction despite the
    /// ReactiveObject base.
    /// </summary>
    public GameValuePlayTypeStat Transition { get; }
    public GameValuePlayTypeStat SpotUp { get; }
    public GameValuePlayTypeStat PRBallHandler { get; }
    public GameValuePlayTypeStat PRBRollMan { get; }
    public GameValuePlayTypeStat PostUp { get; }
    public GameValuePlayTypeStat Isolation { get; }
    public GameValuePlayTypeStat HandOff { get; }
    
    public GameValuePlayTypeStat OffScreen { get; }
    public GameValuePlayTypeStat Cut { get; }
    public GameValuePlayTypeStat Miscellaneous { get; }
}
