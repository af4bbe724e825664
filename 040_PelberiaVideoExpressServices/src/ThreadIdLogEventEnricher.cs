/*
 * Adds a ThreadId property holding the current managed thread id padded to at least two digits
 * (thread 7 gives "07"), and leaves any ThreadId already on the event.
 */
using Serilog.Core;
using Serilog.Events;
using System.Threading;

namespace Pelberia.VideoExpress.Services
{
    public class ThreadIdLogEventEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            logEvent.AddPropertyIfAbsent(
                new LogEventProperty(
                    "ThreadId",
                    new ScalarValue(Thread.CurrentThread.ManagedThreadId.ToString().PadLeft(2, '0'))));
        }
    }
}
