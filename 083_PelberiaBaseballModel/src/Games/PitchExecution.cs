
namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// Unknown is the zero default, used when the result was not graded.
    /// </summary>
    public enum PitchExecution
    {
        Unknown,
        Success,
        Miss,
        Location,

        // Named by the baseball app's converters (087).
        FieldsAPitch,
        // Named by the baseball view models (075): a pitch after the first of a sequence, left out of captions.
        Subsequent,
    }
}
