/*
 * Serilog enricher that adds details to any event carrying an exception: the exception's short
 * type name, the FusionLog of the first FileLoadException in the sequence from ToExceptionsChain,
 * and the direct inner exception's type name when there is one.
 */
using System.IO;
using System.Linq;

using Serilog.Core;
using Serilog.Events;

using Pelberia.Editor.Infrastructure.Extensions;

namespace Pelberia.Infrastructure.Editor.Utilities;

public class ExceptionPropertiesEnricher : ILogEventEnricher
{
    private static readonly string LogField_ExceptionType = "ExceptionTypeName";

    private static readonly string LogField_InnerExceptionType = "Inner.ExceptionTypeName";

    private static readonly string LogField_ExceptionFusionLog = "ExceptionFusionLog";

    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        if (logEvent.Exception is not null)
        {
            // GetType().Name gives the type name without its namespace; AddPropertyIfAbsent keeps
            // any value already set under this name.
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(LogField_ExceptionType, logEvent.Exception.GetType().Name));

            var fileLoadException = logEvent.Exception.ToExceptionsChain().OfType<FileLoadException>().FirstOrDefault();
            if (fileLoadException != null)
            {
                logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(LogField_ExceptionFusionLog, fileLoadException.FusionLog));
            }
        }

        // Only the direct inner exception is reported, not deeper levels; the ?. lets this test
        // run when the event has no exception.
        if (logEvent.Exception?.InnerException is not null)
        {
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(LogField_InnerExceptionType, logEvent.Exception.InnerException.GetType().Name));
        }
    }
}
