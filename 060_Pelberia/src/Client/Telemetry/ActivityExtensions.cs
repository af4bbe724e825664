using System.Diagnostics;

namespace Pelberia.Client.Telemetry;

/// <summary>
/// Provides extension methods for enhancing <see cref="Activity"/> instances with additional telemetry metadata.
/// </summary>
/// <remarks>These extensions simplify the process of enriching activities with exception details, which is
/// useful for diagnostics and tracing in distributed systems. All methods are safe to call with a null <see
/// cref="Activity"/> instance; in such cases, the method returns null. The returned activity supports method chaining
/// for convenient integration with existing tracing code.</remarks>
public static class ActivityExtensions
{
    /// <summary>
    /// Enriches the specified activity with information from the provided exception, including recording the exception
    /// and setting the activity status to an error state if requested.
    /// </summary>
    /// <remarks>This method is typically used in distributed tracing scenarios to capture error details in
    /// activity spans. The returned activity can be used for further instrumentation or method chaining. If the input
    /// activity is null, the method returns null and no enrichment is performed.</remarks>
    /// <param name="activity">The activity to enrich with exception data. If null, the method returns null.</param>
    /// <param name="ex">The exception whose details will be recorded in the activity.</param>
    /// <param name="errorDescription">An optional description of the error to set on the activity status. Used only if <paramref
    /// name="setErrorStatus"/> is true.</param>
    /// <param name="setErrorStatus">A value indicating whether the activity status should be set to error. If true, the status is updated using
    /// the provided error description.</param>
    /// <returns>The enriched activity if <paramref name="activity"/> is not null; otherwise, null.</returns>
    public static Activity? EnrichFromException(this Activity? activity, Exception ex, string? errorDescription = null, bool setErrorStatus = true)
    {
        // Every call is null-conditional, so a null activity (e.g. no listener sampled it) passes
        // through untouched and null is returned for chaining.
        activity?.AddException(ex);
        if (setErrorStatus)
        {
            // The exception is always recorded; only the status change depends on setErrorStatus,
            // and a null description leaves the status without text.
            activity?.SetStatus(ActivityStatusCode.Error, errorDescription);
        }
        return activity;
    }
}
