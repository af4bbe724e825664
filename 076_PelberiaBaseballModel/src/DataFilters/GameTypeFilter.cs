/*
 * Builds the game-type facets of a data filter from at-bat events and decides which events each
 * facet excludes. BuildDistinctValues makes one facet per distinct competition, then
 * GetAggregatedGameTypes appends up to three group facets (regular season, postseason, spring
 * training) and records each group's member competition ids in a shared dictionary. IsFiltered
 * reads that dictionary, so a group facet matches only competitions recorded by the latest build.
 * Selection is saved to and restored from the GameTypes of a selection state, and GameTypeInfo
 * supplies the group ids and name-to-group mapping.
 */
using ReactiveUI;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Model.MultiGame;
using Pelberia.Filtering;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class GameTypeFilter : DataFilterValueFacetGroup<EntityRefFilterInfo>
{
    public DataFilter DataFilter { get; }

    #region Properties

    /// <summary>
    /// Number of per-competition facets from the latest build, not counting group facets; three
    /// competitions with one regular season among them give 3 here and 4 facets in all.
    /// </summary>
    private int _gameTypesCount = 0;

    /// <summary>
    /// Group facet id to member competition ids; the lists are cleared and refilled on each build,
    /// never replaced, so AggregatedGameTypes hands out the live lists.
    /// </summary>
    private readonly Dictionary<EntityId, List<EntityId>> _aggregatedGameTypes = new Dictionary<EntityId, List<EntityId>>
    {
        {GameTypeInfo.AllRegularSeasonEntityId, new List<EntityId>()},
        {GameTypeInfo.AllPostseasonEntityId, new List<EntityId>()},
        {GameTypeInfo.AllSpringTrainingEntityId, new List<EntityId>()}
    };

    #endregion

    #region Constructors

    internal GameTypeFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter, nameof(dataFilter));
        DataFilter = dataFilter;
        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, EntityRefFilterInfo>(IsFiltered));
        // ShortSummary comes from the base class, so listeners are told it changed whenever the
        // selection changes.
        Selected.Changed.Subscribe(_ =>
        {
            this.RaisePropertyChanged(nameof(ShortSummary));
        });
    }
    #endregion

    #region Public

    public override string Summary => $"\n{DataFilterResources.GameType}: {base.Summary}";
    /// <summary>
    /// A null base short summary becomes an empty string.
    /// </summary>
    public override string ShortSummary => base.ShortSummary ?? "";
    public int GameTypesCount => _gameTypesCount;
    public Dictionary<EntityId,List<EntityId>> AggregatedGameTypes => _aggregatedGameTypes;

    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent>? items, bool preserveSelection = false)
    {
        var facets = BuildDistinctValues(items);
        base.CreateFacets(facets, preserveSelection);
    }
    #endregion

    #region Protected

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState is not null, nameof(selectionState));
        selectionState.GameTypes = Selected.ToArray();
    }
    /// <summary>
    /// A null state or null GameTypes leaves the facets and selection as they are.
    /// </summary>
    protected override void LoadSelection(IDataFilterSelectionSource? source)
    {
        ModelContract.RequiresArgumentNotNull(source is not null, nameof(source));
        if (source?.State is null || source.State.GameTypes is null) return;
        // Facets are made from the saved values themselves so they exist to be selected even with
        // no event data; this bypasses BuildDistinctValues, so the count and group lists keep
        // their earlier contents.
        base.CreateFacets(source.State.GameTypes);
        SelectFrom(source.State.GameTypes);
    }
    #endregion

    protected override IEnumerable<EntityRefFilterInfo> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent>? items)
    {
        // Print mode yields no facets and leaves the count and group lists from the previous
        // build.
        if (DataFilter.Mode == DataFilterMode.Print) return Array.Empty<EntityRefFilterInfo>();
        if (items is null || !items.Any()) return Array.Empty<EntityRefFilterInfo>();
        // Keyed by competition id only, so if one competition appears under two leagues, the first
        // league abbreviation met is the one shown. A practice session has no competition and gives no game type.
        var competitions = items.Select(p => new Tuple<Competition, string>(p.AtBat.InningHalf.Inning.Game.Competition, p.AtBat.InningHalf.Inning.Game.Season.League.Abbreviation))
            .Where(c => c.Item1 is not null)
            .DistinctBy(c => c.Item1.Id)
            .ToArray();
        // Sorted by league abbreviation with ordinal comparison, then by competition rank; e.g. AL
        // World Series (6) precedes NL Regular Season (1), and labels read like "World Series
        // (AL)".
        var facets= (from v in competitions.OrderBy(c => c.Item2, new FuncComparer<string>((l1, l2) => string.Compare(l1, l2, StringComparison.Ordinal)))
                    .ThenBy(c => OrderByCompetition(c.Item1))
                     select new EntityRefFilterInfo(v.Item1.Id, $"{v.Item1.Name} ({v.Item2})")).ToList();
        // Counted before group facets are appended, so it covers single competitions only.
        _gameTypesCount = facets.Count;
        var aggregatedGameTypes = GetAggregatedGameTypes(competitions);
        if (aggregatedGameTypes?.Length>0) facets.AddRange(aggregatedGameTypes);
        return facets;
    }
    /// <summary>
    /// Classifies each competition by name and adds a group facet only when that group's list is
    /// still empty, so each group appears once however many members it has. Example: Regular
    /// Season, World Series and Wild Card Playoff give the regular season facet with one member and
    /// the postseason facet with two. The group facets are returned sorted by Id.Iid.
    /// </summary>
    private EntityRefFilterInfo[] GetAggregatedGameTypes(IEnumerable<Tuple<Competition, string>> gameTypeInfo)
    {
        var aggregatedFilters = new List<EntityRefFilterInfo>();
        // Without clearing, ids from earlier data would linger and the empty-list check would stop
        // a group facet from being added again.
        foreach (var gameTypeId in _aggregatedGameTypes.Values) gameTypeId.Clear();
        foreach (var gameType in gameTypeInfo)
        {
            var aggregatedGametype = GameTypeInfo.GetAggregatedGameType(gameType.Item1.Name);
            if (aggregatedGametype == AggregatedGameType.None) continue;
            if (aggregatedGametype == AggregatedGameType.AllRegularSeason)
            {
                if (_aggregatedGameTypes[GameTypeInfo.AllRegularSeasonEntityId].Count==0)
                    aggregatedFilters.Add(new EntityRefFilterInfo(GameTypeInfo.AllRegularSeasonEntityId, DataFilterResources.AllRegularSeason));
                _aggregatedGameTypes[GameTypeInfo.AllRegularSeasonEntityId].Add(gameType.Item1.Id);
            }
            else if (aggregatedGametype == AggregatedGameType.AllPostseason)
            {
                if (_aggregatedGameTypes[GameTypeInfo.AllPostseasonEntityId].Count == 0)
                    aggregatedFilters.Add(new EntityRefFilterInfo(GameTypeInfo.AllPostseasonEntityId, DataFilterResources.AllPostseason));
                _aggregatedGameTypes[GameTypeInfo.AllPostseasonEntityId].Add(gameType.Item1.Id);
            }
            else if (aggregatedGametype == AggregatedGameType.AllSpringTraining)
            {
                if (_aggregatedGameTypes[GameTypeInfo.AllSpringTrainingEntityId].Count == 0)
                    aggregatedFilters.Add(new EntityRefFilterInfo(GameTypeInfo.AllSpringTrainingEntityId, DataFilterResources.AllSpringTraining));
                _aggregatedGameTypes[GameTypeInfo.AllSpringTrainingEntityId].Add(gameType.Item1.Id);
            }
        }
        return aggregatedFilters.OrderBy(r => r.Id.Iid).ToArray();
    }
    /// <summary>
    /// Fixed rank for known competition names; any other name gets 50, after Extended Spring
    /// Training (11) and before Exhibition (100).
    /// </summary>
    internal static int OrderByCompetition(Competition competition)
    {
        return competition.Name switch
        {
            "Regular Season" => 1,
            "First Round" => 2,
            "League Division Series" => 3,
            "League Championship Series" => 4,
            "Wild Card Playoff" => 5,
            "World Series" => 6,
            "Regionals" => 7,
            "Super Regionals" => 8,
            "All Star Game" => 9,
            "Spring Training" => 10,
            "Extended Spring Training" => 11,
            "Exhibition" => 100,
            "Instructional League" => 101,
            "Unofficial" => 102,
            _ => 50,
        };
    }
    /// <summary>
    /// Returns true when the event does not match the facet: for a group id, when the event's
    /// competition id is not among that group's recorded members; for any other id, when it differs
    /// from the facet id. Before any build fills the lists, a group facet returns true for every
    /// event.
    /// </summary>
    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, EntityRefFilterInfo value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent, nameof(atBatEvent));
        if (_aggregatedGameTypes.TryGetValue(value.Id, out var gameTypeEntityId))
        {
            return !gameTypeEntityId.Any(gt => gt.Id.Equals(atBatEvent.AtBat.InningHalf.Inning.Game.Competition.Id));
        }
        else
        {
            return !atBatEvent.AtBat.InningHalf.Inning.Game.Competition.Id.Equals(value.Id);
        }
    }
}

/// <summary>
/// Fixed ids for the three group facets, the competition names that GameTypeFilter ranks, and the
/// mapping from a competition name to its group.
/// </summary>
public static class GameTypeInfo
{
    private const string AllRegularSeasonName = "AllRegularSeason";
    private const int AllRegularSeasonId = 111;

    private const string AllPostseasonName = "AllPostseason";
    private const int AllPostseasonId = 222;

    private const string AllSpringTrainingName = "AllSpringTraining";
    private const int AllSpringTrainingId = 333;

    public static EntityId AllRegularSeasonEntityId = new(AllRegularSeasonName, AllRegularSeasonId);

    public static EntityId AllPostseasonEntityId = new(AllPostseasonName, AllPostseasonId);

    public static EntityId AllSpringTrainingEntityId = new(AllSpringTrainingName, AllSpringTrainingId);

    public const string RegularSeason = "Regular Season";
    public const string FirstRound = "First Round";
    public const string LeagueDivisionSeries = "League Division Series";
    public const string LeagueChampionshipSeries = "League Championship Series";
    public const string WildCardPlayoff = "Wild Card Playoff";
    public const string WorldSeries = "World Series";
    public const string Regionals = "Regionals";
    public const string SuperRegionals = "Super Regionals";
    public const string AllStarGame = "All Star Game";
    public const string SpringTraining = "Spring Training";
    public const string ExtendedSpringTraining = "Extended Spring Training";
    public const string Exhibition = "Exhibition";
    public const string InstructionalLeague = "Instructional League";
    public const string Unofficial = "Unofficial";
    /// <summary>
    /// Exact names are matched first; any other name containing "Playoff" or "Championship"
    /// (case-sensitive) counts as postseason, so "Division Championship" is postseason while All
    /// Star Game, Exhibition, Instructional League and Unofficial map to None.
    /// </summary>
    public static AggregatedGameType GetAggregatedGameType(this string gameType)
    {
        return gameType switch
        {
            RegularSeason => AggregatedGameType.AllRegularSeason,
            FirstRound => AggregatedGameType.AllPostseason,
            LeagueDivisionSeries => AggregatedGameType.AllPostseason,
            LeagueChampionshipSeries => AggregatedGameType.AllPostseason,
            WildCardPlayoff => AggregatedGameType.AllPostseason,
            WorldSeries => AggregatedGameType.AllPostseason,
            Regionals => AggregatedGameType.AllPostseason,
            SuperRegionals => AggregatedGameType.AllPostseason,
            SpringTraining => AggregatedGameType.AllSpringTraining,
            ExtendedSpringTraining => AggregatedGameType.AllSpringTraining,
            _ => gameType.Contains("Playoff") || gameType.Contains("Championship") ? AggregatedGameType.AllPostseason : AggregatedGameType.None,
        };
    }
}
