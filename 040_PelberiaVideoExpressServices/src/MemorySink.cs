/*
 * Serilog sink that appends each event's message, rendered with the invariant culture, as one line
 * to a StringBuilder supplied by the caller.
 */
using Serilog.Core;
using Serilog.Events;
using System.Globalization;
using System.Text;

namespace Pelberia.VideoExpress.Services
{
    public class MemorySink : ILogEventSink
    {
        private StringBuilder _target;
        
        public MemorySink(StringBuilder target)
        {
            _target = target;
        }
        public void Emit(LogEvent logEvent)
        {
            _target.AppendLine(logEvent.RenderMessage(CultureInfo.InvariantCulture));
        }
    }
}
