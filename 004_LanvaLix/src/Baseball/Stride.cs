namespace LanvaLix.Baseball;

/// <summary>
/// Unknown = 0 is kept apart from the explicit NoStride.
/// </summary>
public enum Stride
{
    Unknown = 0,
    Stride = 1,
    NoStride = 2
}
