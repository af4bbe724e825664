namespace TelvaRia.Model.Games;

/// <summary>
/// One entry of the play catalogue (088's PlayDescriptors): a feed play code's kind and outcome,
/// or a play type of the filtration tree with its query, its titles and its parent's name.
/// </summary>
public class PlayDescriptor
{
    public PlayDescriptor()
    {
    }

    public PlayDescriptor(object? source, int id, int parentId, string name, string? query, string title,
        string parentName, object? tag, string? description, string displayPath)
    {
        Id = id;
        ParentId = parentId;
        Name = name;
        Query = query;
        Title = title;
        ParentName = parentName;
        Description = description;
        DisplayPath = displayPath;
    }

    public PlayType Type { get; set; }

    public PlayOutcome Outcome { get; set; }

    public int Id { get; }

    public int ParentId { get; }

    /// <summary>The play type's name (a FiltrationPlayType member's name).</summary>
    public string Name { get; } = "";

    public string? Query { get; }

    public string Title { get; } = "";

    /// <summary>The parent's Name; "None" at the top of the tree.</summary>
    public string ParentName { get; } = "";

    public string? Description { get; }

    /// <summary>The levels of the play type joined by " &gt; ".</summary>
    public string DisplayPath { get; } = "";
}

/// <summary>The kind of a feed play.</summary>
public enum PlayType
{
    ThreePointShot,
    TwoPointShot,
    FoulOverride,
    Timeout,
    Foul
}

/// <summary>The outcome of a feed play.</summary>
public enum PlayOutcome
{
    Made,
    Missed,
    Technical,
    No30Seconds,
    Official,
    Placeholder,
    Regular,
    Bench,
    Flagrant,
    AttemptedFight
}
