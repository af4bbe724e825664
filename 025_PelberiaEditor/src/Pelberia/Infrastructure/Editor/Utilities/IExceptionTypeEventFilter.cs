/*
 * Declares a filter that says whether it applies to an exception and exposes two unsigned counts.
 */
using Serilog.Events;

namespace Pelberia.Infrastructure.Editor.Utilities
{
    internal interface IExceptionTypeEventFilter
    {
        uint AllowFirstCount { get; }

        uint SampleEachCount { get; }

        bool IsFor(Exception type);
    }
}
