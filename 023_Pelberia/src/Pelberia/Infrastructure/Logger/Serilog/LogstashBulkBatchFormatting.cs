using System.Collections.Generic;
using System.IO;
using System.Text;
using Serilog.Sinks.Http;

namespace Pelberia.Infrastructure.Logger.Serilog
{
    /// <summary>
    /// Joins a batch of Logstash JSON events into one body, one event a line, as the logging proxy
    /// reads them. An event longer than the limit, when one is given, is left out of the batch.
    /// </summary>
    public class LogstashBulkBatchFormatting : IBatchFormatter
    {
        private readonly long? _eventBodyLimitBytes;

        public LogstashBulkBatchFormatting(long? eventBodyLimitBytes = null)
        {
            _eventBodyLimitBytes = eventBodyLimitBytes;
        }

        public void Format(IEnumerable<string> logEvents, TextWriter output)
        {
            foreach (var logEvent in logEvents)
            {
                if (string.IsNullOrWhiteSpace(logEvent))
                    continue;
                if (_eventBodyLimitBytes.HasValue && Encoding.UTF8.GetByteCount(logEvent) > _eventBodyLimitBytes.Value)
                    continue;
                output.Write(logEvent.Trim());
                output.Write('\n');
            }
        }
    }
}
