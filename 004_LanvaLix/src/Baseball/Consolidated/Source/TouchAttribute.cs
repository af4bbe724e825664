namespace LanvaLix.Baseball.Consolidated.Source;

/// <summary>
/// Values are implicit. These differ from the Baseball.TouchAttribute numbers, where Assist is 1.
/// </summary>
public enum TouchAttribute
{
    None = 0,
    Cutoff,
    Assist,
    Pickoff,
    Putout,

    // Named by the data builders of 077.
    Caught,
    Dropped,
}
