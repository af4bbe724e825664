namespace Pelberia.Baseball.Model.MultiGame.VisualFilters;

/// <summary>
/// Represents the options that the user can choose to filter the at-bat on.
/// </summary>
/// <remarks>
/// No defined order since it's grouped depending on the type.
/// </remarks>
public enum AtBatResultFilterOption
{
    /// <summary>
    /// An undefined option that represents that the filter was never set or not selected.
    /// </summary>
    None,

    /// <summary>
    /// A single.
    /// </summary>
    Single,
    
    /// <summary>
    /// A double
    /// </summary>
    Double,

    /// <summary>
    /// A triple
    /// </summary>
    Triple,

    /// <summary>
    /// A home run.
    /// </summary>
    HomeRun,

    /// <summary>
    /// A fielders choice where safe was also the resulting outcome.
    /// </summary>
    FieldersChoiceSafe,

    /// <summary>
    /// An error
    /// </summary>
    Error,

    /// <summary>
    /// An out.
    /// </summary>
    Out,
    
    /// <summary>
    /// A fielders choice where out was also the resulting outcome.
    /// </summary>
    FieldersChoiceOut,
    
    /// <summary>
    /// Double play.
    /// </summary>
    DoublePlay,
    
    /// <summary>
    /// Triple play.
    /// </summary>
    TriplePlay,
    
    /// <summary>
    /// Sacrifice fly.
    /// </summary>
    SacrificeFly,

    /// <summary>
    /// Sacrifice bunt.
    /// </summary>
    SacrificeBunt,
    
    /// <summary>
    /// Other out.
    /// </summary>
    OtherOut,
}
