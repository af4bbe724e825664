// Stand-in for Serilog.Sinks.LogstashHttp's formatter (not served on NuGet): one event as a
// Logstash JSON object (@timestamp, level, messageTemplate, message, exception, fields).
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Json;

namespace Serilog.Sinks.LogstashHttp
{
    /// <summary>
    /// Writes one log event as a single JSON object (timestamp, level, template, optional rendered
    /// message, exception and properties, nested under "fields" unless inlined), passing one
    /// delimiter by reference so a comma precedes every property but the first, then appends the
    /// closing delimiter, a newline by default.
    /// </summary>
    public class LogstashHttpJsonFormatter : ITextFormatter
    {
        private static readonly JsonValueFormatter ValueFormatter = new JsonValueFormatter("$type");
        private readonly bool _omitEnclosingObject;
        private readonly string _closingDelimiter;
        private readonly bool _renderMessage;
        private readonly IFormatProvider _formatProvider;
        private readonly bool _inlineFields;

        public LogstashHttpJsonFormatter(bool omitEnclosingObject = false, string closingDelimiter = null,
            bool renderMessage = false, IFormatProvider formatProvider = null, bool inlineFields = false)
        {
            _omitEnclosingObject = omitEnclosingObject;
            _closingDelimiter = closingDelimiter ?? Environment.NewLine;
            _renderMessage = renderMessage;
            _formatProvider = formatProvider;
            _inlineFields = inlineFields;
        }

        public void Format(LogEvent logEvent, TextWriter output)
        {
            if (!_omitEnclosingObject)
            {
                output.Write("{");
            }
            var delim = string.Empty;
            WriteJsonProperty("@timestamp", logEvent.Timestamp.ToString("o"), ref delim, output);
            WriteJsonProperty("level", logEvent.Level.ToString(), ref delim, output);
            WriteMessageTemplate(logEvent.MessageTemplate.Text, ref delim, output);
            if (_renderMessage)
            {
                WriteJsonProperty("message", logEvent.RenderMessage(_formatProvider), ref delim, output);
            }
            if (logEvent.Exception != null)
            {
                WriteJsonProperty("exception", logEvent.Exception.ToString(), ref delim, output);
            }
            if (logEvent.Properties.Count > 0)
            {
                if (!_inlineFields)
                {
                    output.Write(delim);
                    output.Write("\"fields\":{");
                    delim = string.Empty;
                }
                foreach (var property in logEvent.Properties)
                {
                    output.Write(delim);
                    JsonValueFormatter.WriteQuotedJsonString(property.Key, output);
                    output.Write(":");
                    ValueFormatter.Format(property.Value, output);
                    delim = ",";
                }
                if (!_inlineFields)
                {
                    output.Write("}");
                }
            }
            if (!_omitEnclosingObject)
            {
                output.Write("}");
                output.Write(_closingDelimiter);
            }
        }

        protected virtual void WriteMessageTemplate(string template, ref string delim, TextWriter output)
            => WriteJsonProperty("messageTemplate", template, ref delim, output);

        protected static void WriteJsonProperty(string name, string value, ref string delim, TextWriter output)
        {
            output.Write(delim);
            JsonValueFormatter.WriteQuotedJsonString(name, output);
            output.Write(":");
            JsonValueFormatter.WriteQuotedJsonString(value ?? string.Empty, output);
            delim = ",";
        }
    }
}
