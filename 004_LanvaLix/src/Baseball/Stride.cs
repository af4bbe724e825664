namespace LanvaLix.Baseball;

/// <summary>
/// Unknown = 0 is kept apart from the explicit NoStride.
/// </summary>
public enum Stride
{
    Unknown = 0,
    Stride = 1,
    NoStride = 2,

    // Named by the data builders and converters of 077.
    BIG = 3,
    No = 4,
    SMALL = 5,
    Yes = 6
}
