
/*
 * Names how deep the outfield plays; None is the zero default.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum OutfieldDepth
    {
        None,
        Normal,
        NoDoubles,
        Shallow
    }
}
