/*
 * Phases numbered as the single bits 1, 2, 4 and 8, with None as zero.
 */
namespace TelvaRia.Model.Games;

public enum LoggingPhase
{
    None = 0,
    ZeroDone = 1 << 0,
    OneDone = 1 << 1,
    TwoDone = 1 << 2,
    ThreeDone = 1 << 3
}
