/*
 * Serilog enricher that adds one named property whose value comes from calling the supplied
 * function, so it reflects state at the moment each event is logged.
 */
using System;
using Serilog.Core;
using Serilog.Events;

namespace TelvaRia.Core.Logging
{
    public class DynamicEnricher<T> : ILogEventEnricher
    {
        private readonly string _propertyName;
        private readonly Func<T> _func;
        private readonly bool _destructureObjects;

        public DynamicEnricher(string propertyName, Func<T> func, bool destructureObjects = false)
        {
            _propertyName = propertyName ?? throw new ArgumentNullException(nameof(propertyName));
            _func = func ?? throw new ArgumentNullException(nameof(func));
            _destructureObjects = destructureObjects;
        }

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            // The function runs for every event, but a property of the same name already on the
            // event is kept and the new value is discarded.
            logEvent.AddPropertyIfAbsent(
                propertyFactory.CreateProperty(_propertyName, _func(), _destructureObjects));
        }
    }
}
