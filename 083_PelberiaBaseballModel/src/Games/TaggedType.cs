/*
 * Names the tagging mode, Standard or Continuous; None is 0.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum TaggedType
    {
        None,
        Standard,
        Continuous
    }
}
