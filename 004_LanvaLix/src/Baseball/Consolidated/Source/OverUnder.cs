/*
 * Lists over or under; Under takes the implicit value 2, and no member is zero.
 */
namespace LanvaLix.Baseball.Consolidated.Source;

public enum OverUnder
{
    Over = 1,
    Under
}
