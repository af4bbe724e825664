/*
 * Lists outfield depth settings, numbered implicitly from None at 0 to Shallow at 3.
 */
namespace LanvaLix.Baseball.Consolidated.Source;

public enum DefensiveDepthOutfield
{
    None = 0,
    Normal,
    NoDoubles,
    Shallow
}
