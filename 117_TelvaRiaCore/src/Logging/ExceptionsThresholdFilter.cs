/*
 * Serilog filter that throttles repeated exceptions per runtime exception type. Events without an
 * exception always pass. For the rest, a per-type counter is bumped under a lock, the first
 * registry entry whose IsFor matches supplies thresholds, and EventSampling decides whether the
 * event passes. Only the default entry is registered, which matches every exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog.Core;
using Serilog.Events;

namespace TelvaRia.Core.Logging
{
    public class ExceptionsThresholdFilter : ILogEventFilter
    {
        /// <summary>
        /// Keyed by the concrete runtime type, so subclasses are counted separately; counts are
        /// never reset.
        /// </summary>
        private readonly Dictionary<Type, uint> _exceptionsCounter = new Dictionary<Type, uint>();
        private readonly object _locker = new object();
        private readonly IList<IExceptionTypeEventFilter> _typeRegistry = new List<IExceptionTypeEventFilter>();

        public ExceptionsThresholdFilter()
        {
            _typeRegistry.Add(new DefaultExceptionTypeEventFilter());
        }

        public bool IsEnabled(LogEvent logEvent)
        {
            var exception = logEvent.Exception;

            if (exception == null) 
            { 
                return true; 
            }

            var type = exception.GetType();
            uint counter = 0;

            // Increments under the lock so concurrent logging threads each receive a distinct
            // count.
            lock (_locker)
            {
                if (_exceptionsCounter.ContainsKey(type))
                {
                    counter = _exceptionsCounter[type];
                }

                _exceptionsCounter[type] = ++counter;
            }

            var configuration = _typeRegistry.FirstOrDefault(r => r.IsFor(exception));

            return EventSampling(counter, configuration);
        }

        private bool EventSampling(uint counter, IExceptionTypeEventFilter configuration)
        {
            // With the defaults, counts 1 to 100 pass, 101 to 199 are dropped, then 200, 300 and
            // so on pass.
            return 
                counter <= configuration.AllowFirstCount 
                || (counter % configuration.SampleEachCount) == 0;
        }

        class DefaultExceptionTypeEventFilter : IExceptionTypeEventFilter
        {
            public uint AllowFirstCount => 100;
            public uint SampleEachCount => 100;
            public bool IsFor(Exception type) => true;
        }

        internal interface IExceptionTypeEventFilter
        {
            uint AllowFirstCount { get; }
            uint SampleEachCount { get; }
            bool IsFor(Exception ex);
        }
    }
}
