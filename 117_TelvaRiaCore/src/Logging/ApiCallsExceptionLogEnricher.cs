/*
 * Tags Serilog events that carry an exception with whether it came from an HTTP, web,
 * retry-exhaustion or data-layer timeout failure, and attaches the currently selected team
 * context. Enrich returns early for events without an exception. Otherwise it always adds the
 * IsApiCallError flag, and adds TeamContext only when a non-empty team filter is present.
 * IsApiCallError calls itself to walk wrapped exceptions, so a matching failure is found however
 * deeply it is nested.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Serilog.Core;
using Serilog.Events;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.Utilities;
using TelvaRia.Model.DataFilters.Team;

namespace TelvaRia.Core.Logging
{
    public class ApiCallsExceptionLogEnricher : ILogEventEnricher
    {
        private readonly ITagReportsStateProvider _tagReportsStateProvider;

        public ApiCallsExceptionLogEnricher(ITagReportsStateProvider tagReportsStateProvider)
        {
            _tagReportsStateProvider = tagReportsStateProvider;
        }

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            if (logEvent.Exception == null)
            {
                return;
            }

            // The flag is written as true or false for every exception event, so queries can
            // separate API failures from all other errors.
            var isApiCallError = propertyFactory.CreateProperty("IsApiCallError", IsApiCallError(logEvent.Exception));
            logEvent.AddOrUpdateProperty(isApiCallError);

            var teamContext = GetTeamContext();

            if (teamContext != null)
            {
                var teamContextProperty =
                    propertyFactory.CreateProperty("TeamContext", teamContext, destructureObjects: true);
                logEvent.AddOrUpdateProperty(teamContextProperty);
            }
        }

        private bool IsApiCallError(Exception exception)
        {
            if (exception is
                    HttpRequestException or
                    WebException or
                    AttemptsExhaustedException ||
                IsSynergyDataTimeout(exception))
            {
                return true;
            }

            if (exception is AggregateException aggregateException)
            {
                // Flatten unwraps nested AggregateExceptions so every leaf exception is tested,
                // not just the first level.
                aggregateException = aggregateException.Flatten();

                if (aggregateException.InnerExceptions
                    .Any(ex => IsApiCallError(ex)))
                {
                    return true;
                }
            }
            else if (exception.InnerException != null)
            {
                // Follows the InnerException chain one level per call; e.g. an
                // InvalidOperationException wrapping an HttpRequestException yields true.
                return IsApiCallError(exception.InnerException);
            }

            return false;
        }

        private bool IsSynergyDataTimeout(Exception exception)
        {
            // Only timeouts raised from the TelvaRia.Data assembly count; a TimeoutException from
            // any other source is not an API error.
            return exception is TimeoutException timeoutException &&
                   timeoutException.Source == "TelvaRia.Data";
        }

        private TeamContextForLogs GetTeamContext()
        {
            var compositeFilter = _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault();

            if (compositeFilter == null)
            {
                return null;
            }

            var teamFilter = compositeFilter.GetChildFilter<TeamFilter>();

            // An empty team filter is treated like no filter, so no TeamContext property is
            // logged.
            if (teamFilter == null || teamFilter.IsEmpty)
            {
                return null;
            }

            return new TeamContextForLogs(teamFilter);
        }
    }
}
