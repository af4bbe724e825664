
/*
 * Names a practice swing's outcome; Unknown is the zero default value.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum PracticeSwingResult
    {
        Unknown,
        InPlay,
        Foul,
        Miss,
        Take
    }
}
