/*
 * Holds a tag's text, its possession ids and its latest update time. An instance is built from
 * same-level tag records, from a saved state, or as a copy of another instance. Usage percentage,
 * Ppp and the game counts raise ReactiveUI change notifications so bound views refresh.
 */
using ReactiveUI;
using TelvaRia.Model.DataFilters.Persistance.Tags;

namespace TelvaRia.Model.DataFilters.CustomerTag;

/// <summary>
/// Represents detailed user tag
/// </summary>
public class CustomerTag : ReactiveObject, ICustomerTag
{
    private double _usagePercentage;
    private double? _ppp;
    private int? _gamesPerFilter;
    private int? _gamesPerSeason;
    
    public CustomerTag(string text, IReadOnlyCollection<Model.Games.CustomerTag> allSameLevelTags)
    {
        Text = text;
        AllSameLevelTags = allSameLevelTags;
        // Possessions keeps one id per record, duplicates included, and Updated is the latest
        // record time; Max throws on an empty collection.
        Possessions      = allSameLevelTags.Select(p => p.PossessionId).ToArray();
        Updated          = AllSameLevelTags.Max(p => p.Updated);
    }

    /// <summary>
    /// A tag restored from saved state has no possessions or records until UpdatePossessions is
    /// called, and its Ppp and game counts stay null.
    /// </summary>
    public CustomerTag(CustomerTagDataState tagState)
    {
        Text            = tagState.Text;
        UsagePercentage = tagState.UsagePercentage;
        Possessions     = [];
        Updated         = tagState.Updated;
        AllSameLevelTags = [];
    }

    public CustomerTag(CustomerTag sourceTag)
    {
        Text            = sourceTag.Text;
        UsagePercentage = sourceTag.UsagePercentage;
        // Both collections are copied into new arrays, so the clone shares no collection with its
        // source.
        AllSameLevelTags = sourceTag.AllSameLevelTags.ToArray();
        Possessions     = sourceTag.Possessions.ToArray();
        Updated         = sourceTag.Updated;
        Ppp             = sourceTag.Ppp;
        GamesPerFilter  = sourceTag.GamesPerFilter;
        GamesPerSeason  = sourceTag.GamesPerSeason;
    }

    public string Text { get; }
    public double UsagePercentage
    {
        get => _usagePercentage;
        set => this.RaiseAndSetIfChanged(ref _usagePercentage, value);
    }
    
    public IReadOnlyCollection<Model.Games.CustomerTag> AllSameLevelTags { get; } 
    public IReadOnlyCollection<uint> Possessions { get; private set; }
    public DateTime Updated { get; }
    /// <summary>
    /// PossessionsCount always reflects the collection currently assigned.
    /// </summary>
    public int PossessionsCount => Possessions.Count;
    public string Summary => Text;
    public double? Ppp
    {
        get => _ppp;
        set => this.RaiseAndSetIfChanged(ref _ppp, value);
    }

    public int? GamesPerFilter
    {
        get => _gamesPerFilter;
        set => this.RaiseAndSetIfChanged(ref _gamesPerFilter, value);
    }

    public int? GamesPerSeason
    {
        get => _gamesPerSeason;
        set => this.RaiseAndSetIfChanged(ref _gamesPerSeason, value);
    }

    public bool LeaderboardsDisabled => false;


    public void UpdatePossessions(IReadOnlyCollection<uint> possessions)
    {
        // A null argument becomes an empty array, so PossessionsCount never has a null to read.
        Possessions = possessions ?? Array.Empty<uint>();
    }

    /// <summary>
    /// Only text, usage percentage and update time are written, the same values the state
    /// constructor reads back; possessions and statistics are not saved.
    /// </summary>
    public void Save(CustomerTagDataState state)
    {
        state.Text = Text;
        state.UsagePercentage = UsagePercentage;
        state.Updated = Updated;

        state.UsagePercentage = UsagePercentage;
    }

    /// <summary>
    /// Cloning goes through the copy constructor, so statistics and collections carry over.
    /// </summary>
    public CustomerTag CloneFilter()
    {
        return new CustomerTag(this);
    }
}
