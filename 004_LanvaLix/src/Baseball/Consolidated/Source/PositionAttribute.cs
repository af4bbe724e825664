namespace LanvaLix.Baseball.Consolidated.Source;

/// <summary>
/// Values are implicit. CourtesyRunner = 10 was appended at the end.
/// </summary>
public enum PositionAttribute
{
    None = 0,
    Unknown,
    PinchRunner,
    PinchHitter,
    StartingPitcher,
    ClosingPitcher,
    ReliefPitcher,
    Infield,
    Outfield,
    Utility,
    CourtesyRunner,

    // Named by the data builders and converters of 077.
    FieldingPosition,
    PitcherOrDh,
    Substitute
}
