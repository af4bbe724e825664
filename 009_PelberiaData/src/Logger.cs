using System;
using Serilog;

namespace Pelberia.Data;

/// <summary>
/// The data layer's log: writes to the logger the client registered through
/// Configuration.SetupLogger, and to Serilog's Log where none is registered or the registered
/// one has no such overload (an exception with template values).
/// </summary>
public static class Logger
{
    private static ILogger? Instance => LoggerConfiguration.LoggerInstance;

    public static void Error(string messageTemplate, params object[] propertyValues)
    {
        if (Instance is { } logger) logger.Error(messageTemplate, propertyValues);
        else Log.Error(messageTemplate, propertyValues);
    }

    public static void Error(Exception ex, string messageTemplate, params object[] propertyValues)
    {
        if (Instance is { } logger && propertyValues.Length == 0) logger.Error(ex, messageTemplate);
        else Log.Error(ex, messageTemplate, propertyValues);
    }

    public static void Warning(string messageTemplate, params object[] propertyValues)
    {
        if (Instance is { } logger) logger.Warning(messageTemplate, propertyValues);
        else Log.Warning(messageTemplate, propertyValues);
    }

    public static void Warning(Exception ex, string messageTemplate, params object[] propertyValues)
    {
        if (Instance is { } logger && propertyValues.Length == 0) logger.Warning(ex, messageTemplate);
        else Log.Warning(ex, messageTemplate, propertyValues);
    }

    public static void Information(string messageTemplate, params object[] propertyValues)
    {
        if (Instance is { } logger) logger.Information(messageTemplate, propertyValues);
        else Log.Information(messageTemplate, propertyValues);
    }

    public static void Verbose(string messageTemplate, params object[] propertyValues)
    {
        if (Instance is { } logger) logger.Verbose(messageTemplate, propertyValues);
        else Log.Verbose(messageTemplate, propertyValues);
    }
}
