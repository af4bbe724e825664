/*
 * Lists infield depth settings, numbered implicitly from None at 0 to DoublePlayDepth at 9.
 */
namespace LanvaLix.Baseball.Consolidated.Source;

public enum DefensiveDepthInfield
{
    None = 0,
    Normal,
    BuntDefense,
    InfieldIn,
    HalfwayIn,
    CornersIn,
    ThirdBaseIn,
    FirstBaseIn,
    GuardingTheLines,
    DoublePlayDepth
}
