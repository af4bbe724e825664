/*
 * Grades quality in five ordered steps, Poor to Excellent, after Unknown at zero.
 */
namespace LanvaLix.Basketball.Statements;

public enum QualityBucket
{
    Unknown,
    Poor,
    Limited,
    Average,
    Strong,
    Excellent
}
