/*
 * Adapts the logger interface to extension logging methods brought in by the usings, tagging every
 * entry with one fixed area name. Each interface overload forwards its template, plus any property
 * values, to the extension method of the same level.
 */
using Pelberia.Api;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Data;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Assets;

namespace Pelberia.Baseball.Data;

internal sealed class OfflineDataLogger : ILogger
{
   /// <summary>
   /// Area tag passed as the first argument of every forwarded call, so all output from this logger
   /// is grouped under one name.
   /// </summary>
   private const string Area = "OfflineData";

   public void Debug(string messageTemplate) => this.LogDebug(Area, messageTemplate);
   /// <summary>
   /// The property values array is forwarded unchanged, so the template is filled in by the
   /// extension method.
   /// </summary>
   public void Debug(string messageTemplate, params object[] propertyValues) => this.LogDebug(Area, messageTemplate, propertyValues);
   public void Error(Exception ex, string messageTemplate) => this.LogError(Area, messageTemplate);
   public void Error(string messageTemplate) => this.LogError(Area, messageTemplate);
   public void Error(string messageTemplate, params object[] propertyValues) => this.LogError(Area, messageTemplate, propertyValues);
   public void Fatal(Exception ex, string messageTemplate) => this.LogFatal(Area, messageTemplate);
   public void Fatal(string messageTemplate) => this.LogFatal(Area, messageTemplate);
   public void Fatal(string messageTemplate, params object[] propertyValues) => this.LogFatal(Area, messageTemplate, propertyValues);
   public void Information(string messageTemplate) => this.LogInformation(Area, messageTemplate);
   public void Information(string messageTemplate, params object[] propertyValues) => this.LogInformation(Area, messageTemplate, propertyValues);
   public void Verbose(string messageTemplate) => this.LogVerbose(Area, messageTemplate);
   public void Verbose(string messageTemplate, params object[] propertyValues) => this.LogVerbose(Area, messageTemplate, propertyValues);
   public void Warning(Exception ex, string messageTemplate) => this.LogWarning(Area, messageTemplate);
   public void Warning(string messageTemplate) => this.LogWarning(Area, messageTemplate);
   public void Warning(string messageTemplate, params object[] propertyValues) => this.LogWarning(Area, messageTemplate, propertyValues);
}
