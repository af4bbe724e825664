using System;
using Serilog;
using Serilog.Configuration;

namespace TelvaRia.Core.Logging
{
    public static class LoggerEnrichmentConfigurationExtensions
    {
        /// <summary>
        /// Enrichment with properties whose values are produced by an invocation of a <see cref="Func{TResult}"/>.
        /// </summary>
        public static LoggerConfiguration WithProperty<T>(this LoggerEnrichmentConfiguration enrich, string propertyName, Func<T> func, bool destructureObjects = false)
        {
            // Lets the logger configuration attach a property computed per event, e.g.
            // enrich.WithProperty("User", () => currentUser).
            return enrich.With(new DynamicEnricher<T>(propertyName, func, destructureObjects));
        }
    }
}
