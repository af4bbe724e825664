
/*
 * Names how deep the infield plays; None comes first, so an unset value reads as None.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum InfieldDepth
    {
        None,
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
}
