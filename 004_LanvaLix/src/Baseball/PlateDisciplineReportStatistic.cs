/*
 * Lists plate discipline report counts, numbered implicitly from None 0 to Bip 8.
 */
namespace LanvaLix.Baseball;

public enum PlateDisciplineReportStatistic
{
    None = 0,
    Pitches,
    NoSwing,
    Ball,
    Strike,
    Swing,
    SwingAndMiss,
    Foul,
    Bip
}
