/*
 * Adds a Test extension method to Serilog's ILogger that takes a message template and property
 * values.
 */
using Serilog;

namespace Pelberia.Editor
{
    public static class ILoggerExtensions
    {
        public static void Test(this ILogger logger, string messageTemplate, params object[] propertyValues)
        {
        }
    }
}
