/*
 * Rewrites the stack trace of a logged exception in place with Demystify, making async and lambda
 * frames readable; events without exceptions are untouched.
 */
using System.Diagnostics;
using Serilog.Core;
using Serilog.Events;

namespace TelvaRia.Core.Logging
{
    public class ExceptionAsyncStackLogEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            if (logEvent.Exception == null)
            {
                return;
            }

            logEvent.Exception.Demystify();
        }
    }
}
