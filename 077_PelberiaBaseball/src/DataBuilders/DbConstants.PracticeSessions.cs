/*
 * Holds one label string, exposed as an expression-bodied static property that returns the same
 * literal on every read.
 */
namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class PracticeSessions
        {
            public static string TrainingWorkoutCustomLabel => "Custom";
        }
    }
}
