using System;
using Serilog;

namespace Pelberia.Data;

/// <summary>
/// The data layer's log: writes through Serilog's static Log.
/// </summary>
public static class Logger
{
    public static void Error(string messageTemplate, params object[] propertyValues) => Log.Error(messageTemplate, propertyValues);

    public static void Error(Exception ex, string messageTemplate, params object[] propertyValues) => Log.Error(ex, messageTemplate, propertyValues);

    public static void Warning(string messageTemplate, params object[] propertyValues) => Log.Warning(messageTemplate, propertyValues);

    public static void Warning(Exception ex, string messageTemplate, params object[] propertyValues) => Log.Warning(ex, messageTemplate, propertyValues);

    public static void Information(string messageTemplate, params object[] propertyValues) => Log.Information(messageTemplate, propertyValues);

    public static void Information(Exception ex, string messageTemplate, params object[] propertyValues) => Log.Information(ex, messageTemplate, propertyValues);

    public static void Verbose(string messageTemplate, params object[] propertyValues) => Log.Verbose(messageTemplate, propertyValues);

    public static void Verbose(Exception ex, string messageTemplate, params object[] propertyValues) => Log.Verbose(ex, messageTemplate, propertyValues);
}
