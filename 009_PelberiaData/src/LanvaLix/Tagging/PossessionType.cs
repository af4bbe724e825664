/*
 * Four possession values, numbered from zero in declaration order, so Participant is 3.
 */
namespace LanvaLix.Tagging;

public enum PossessionType
{
    Offense,
    Defense,
    Unknown,
    Participant
}
