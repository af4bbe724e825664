/*
 * Serilog enricher that stamps every event with a SessionId Guid, created once per process, and
 * with UserName once the static property holds a non-empty value.
 */
using System;

using Serilog.Core;
using Serilog.Events;

namespace Pelberia.Infrastructure.Editor.Utilities;

public class SessionLogEnricher : ILogEventEnricher
{
    public static readonly Guid SessionId = Guid.NewGuid();

    public static string UserName { get; set; } = null;

    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("SessionId", SessionId));

        if (!string.IsNullOrEmpty(SessionLogEnricher.UserName))
        {
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("UserName", SessionLogEnricher.UserName));
        }
    }
}
