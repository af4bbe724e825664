/*
 * Grades shot quality as Low, Medium or High; Unknown is the zero default.
 */
namespace LanvaLix.Basketball;

public enum ShotQualityLevelType
{
    Unknown,
    Low,
    Medium,
    High
}
