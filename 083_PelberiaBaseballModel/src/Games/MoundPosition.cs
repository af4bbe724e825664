/*
 * Names where on the rubber the pitcher stands; Unknown is the zero default.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum MoundPosition
    {
        Unknown,
        FirstBaseSide,
        CenterOfRubber,
        ThirdBaseSide
    }
}
