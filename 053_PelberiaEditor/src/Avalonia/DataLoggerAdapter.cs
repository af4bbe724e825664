/*
 * Forwards each log level and overload of the data layer's logger to Serilog's global logger. The
 * message template and values pass through unchanged, so Serilog does the formatting.
 */
using System;

using Serilog;

namespace Pelberia.Editor.Avalonia;

/// <summary>
/// Hands the data layer's log calls to the application's Serilog logger.
/// </summary>
public class DataLoggerAdapter : Pelberia.Data.ILogger
{
    /// <summary>
    /// This property is read on every call, so a Log.Logger that is configured after the adapter
    /// was created is still used. Each event is tagged with SourceContext "Pelberia.Data", which
    /// lets sinks and filters pick out data-layer events.
    /// </summary>
    private static ILogger Logger => Log.Logger.ForContext("SourceContext", "Pelberia.Data");

    public void Error(string messageTemplate) => Logger.Error(messageTemplate);
    public void Error(string messageTemplate, params object[] propertyValues) => Logger.Error(messageTemplate, propertyValues);
    /// <summary>
    /// The exception is passed to Serilog as its own argument, so sinks keep its type and stack
    /// trace apart from the message.
    /// </summary>
    public void Error(Exception ex, string messageTemplate) => Logger.Error(ex, messageTemplate);

    public void Fatal(string messageTemplate) => Logger.Fatal(messageTemplate);
    public void Fatal(string messageTemplate, params object[] propertyValues) => Logger.Fatal(messageTemplate, propertyValues);
    public void Fatal(Exception ex, string messageTemplate) => Logger.Fatal(ex, messageTemplate);

    public void Information(string messageTemplate) => Logger.Information(messageTemplate);
    public void Information(string messageTemplate, params object[] propertyValues) => Logger.Information(messageTemplate, propertyValues);

    public void Debug(string messageTemplate) => Logger.Debug(messageTemplate);
    public void Debug(string messageTemplate, params object[] propertyValues) => Logger.Debug(messageTemplate, propertyValues);

    public void Verbose(string messageTemplate) => Logger.Verbose(messageTemplate);
    public void Verbose(string messageTemplate, params object[] propertyValues) => Logger.Verbose(messageTemplate, propertyValues);

    public void Warning(string messageTemplate) => Logger.Warning(messageTemplate);
    public void Warning(string messageTemplate, params object[] propertyValues) => Logger.Warning(messageTemplate, propertyValues);
    public void Warning(Exception ex, string messageTemplate) => Logger.Warning(ex, messageTemplate);
}
