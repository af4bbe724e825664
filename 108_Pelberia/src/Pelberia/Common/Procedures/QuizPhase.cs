/*
 * Quiz states; Undefined is zero, so it is the default value.
 */
namespace Pelberia.Common.Procedures
{
    public enum QuizPhase
    {
        Undefined,
        Asking,
        Confirmed,
        Completed
    }
}
