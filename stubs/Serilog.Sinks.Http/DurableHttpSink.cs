// Stand-in for Serilog.Sinks.Http (not served on NuGet): the durable HTTP sink. Each event is
// formatted and appended as one line to a buffer file; a timer posts the buffered lines in
// batches through the IHttpClient and drops them from the buffer once the server took them.
using System.Text;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Json;
using Serilog.Sinks.Http;

namespace Serilog
{
    public static class LoggerSinkConfigurationExtensions
    {
        /// <summary>
        /// Buffers events in a file under <paramref name="bufferBaseFileName"/> (at most
        /// <paramref name="bufferFileSizeLimitBytes"/>; events past it are dropped) and posts them
        /// to <paramref name="requestUri"/> every <paramref name="period"/> (2 s by default).
        /// </summary>
        public static LoggerConfiguration DurableHttpUsingFileSizeRolledBuffers(
            this LoggerSinkConfiguration sinkConfiguration,
            string requestUri,
            string bufferBaseFileName = "Buffer",
            long? bufferFileSizeLimitBytes = 1024L * 1024 * 1024,
            int? logEventsInBatchLimit = 1000,
            TimeSpan? period = null,
            ITextFormatter textFormatter = null,
            IBatchFormatter batchFormatter = null,
            LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose,
            IHttpClient httpClient = null)
        {
            // The defaults here differ from the library's: this stub formats each event with
            // JsonFormatter and writes a batch as plain lines. Serilog.Sinks.Http defaults to
            // NormalRenderedTextFormatter and to ArrayBatchFormatter, which sends the batch as one
            // JSON array.
            var sink = new DurableHttpSink(
                requestUri,
                bufferBaseFileName + "-buffer.json",
                bufferFileSizeLimitBytes,
                logEventsInBatchLimit ?? 1000,
                period ?? TimeSpan.FromSeconds(2),
                textFormatter ?? new JsonFormatter(),
                batchFormatter ?? new LineBatchFormatter(),
                httpClient ?? new PlainHttpClient());
            return sinkConfiguration.Sink(sink, restrictedToMinimumLevel);
        }

        /// <summary>
        /// Buffers events in <paramref name="bufferPathFormat"/> with {Date} set to the day the sink
        /// starts (yyyyMMdd); an event whose body passes <paramref name="eventBodyLimitBytes"/> is
        /// dropped; batches go to <paramref name="requestUri"/> every <paramref name="period"/>.
        /// </summary>
        public static LoggerConfiguration DurableHttpUsingTimeRolledBuffers(
            this LoggerSinkConfiguration sinkConfiguration,
            string requestUri,
            string bufferPathFormat = "Buffer-{Date}.json",
            int? retainedBufferFileCountLimit = 31,
            long? eventBodyLimitBytes = 256 * 1024,
            int? logEventsInBatchLimit = 1000,
            TimeSpan? period = null,
            ITextFormatter formatter = null,
            IBatchFormatter batchFormatter = null,
            LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose,
            IHttpClient httpClient = null)
        {
            // This stub ignores retainedBufferFileCountLimit and fixes {Date} once, when the sink
            // is built, so it keeps writing to that one day's file. The library rolls to a new
            // buffer file each day and deletes the oldest files beyond the retained count.
            var sink = new DurableHttpSink(
                requestUri,
                bufferPathFormat.Replace("{Date}", DateTime.Now.ToString("yyyyMMdd")),
                null,
                logEventsInBatchLimit ?? 1000,
                period ?? TimeSpan.FromSeconds(2),
                formatter ?? new JsonFormatter(),
                batchFormatter ?? new LineBatchFormatter(),
                httpClient ?? new PlainHttpClient(),
                eventBodyLimitBytes);
            return sinkConfiguration.Sink(sink, restrictedToMinimumLevel);
        }

        /// <summary>
        /// The older form: the buffer file is <paramref name="bufferPathFormat"/> with {Date} set to
        /// the day the sink starts (yyyyMMdd); batches of at most <paramref name="batchPostingLimit"/>
        /// events go to <paramref name="requestUri"/> every <paramref name="period"/>.
        /// </summary>
        public static LoggerConfiguration DurableHttp(
            this LoggerSinkConfiguration sinkConfiguration,
            string requestUri,
            string bufferPathFormat = "Buffer-{Date}.json",
            long? bufferFileSizeLimitBytes = null,
            int? retainedBufferFileCountLimit = 31,
            int batchPostingLimit = 1000,
            TimeSpan? period = null,
            ITextFormatter textFormatter = null,
            IBatchFormatter batchFormatter = null,
            LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose,
            IHttpClient httpClient = null)
        {
            // As in the time-rolled form, this stub ignores retainedBufferFileCountLimit and sets
            // {Date} only at start. The library rolls buffer files by day and keeps at most the
            // retained count.
            var sink = new DurableHttpSink(
                requestUri,
                bufferPathFormat.Replace("{Date}", DateTime.Now.ToString("yyyyMMdd")),
                bufferFileSizeLimitBytes,
                batchPostingLimit,
                period ?? TimeSpan.FromSeconds(2),
                textFormatter ?? new JsonFormatter(),
                batchFormatter ?? new LineBatchFormatter(),
                httpClient ?? new PlainHttpClient());
            return sinkConfiguration.Sink(sink, restrictedToMinimumLevel);
        }

        private sealed class LineBatchFormatter : IBatchFormatter
        {
            public void Format(IEnumerable<string> logEvents, TextWriter output)
            {
                foreach (var e in logEvents)
                {
                    output.WriteLine(e);
                }
            }
        }

        private sealed class PlainHttpClient : IHttpClient
        {
            private readonly HttpClient _client = new HttpClient();

            public void Configure(Microsoft.Extensions.Configuration.IConfiguration configuration)
            {
            }

            public Task<HttpResponseMessage> PostAsync(string requestUri, Stream contentStream, CancellationToken cancellationToken)
                => _client.PostAsync(requestUri, new StreamContent(contentStream), cancellationToken);

            public void Dispose() => _client.Dispose();
        }
    }

    internal sealed class DurableHttpSink : ILogEventSink, IDisposable
    {
        private readonly string _requestUri;
        private readonly string _bufferFile;
        private readonly long? _bufferLimit;
        private readonly long? _eventBodyLimit;
        private readonly int _batchLimit;
        private readonly ITextFormatter _textFormatter;
        private readonly IBatchFormatter _batchFormatter;
        private readonly IHttpClient _httpClient;
        private readonly Timer _timer;
        private readonly object _fileLock = new object();
        private int _sending;

        public DurableHttpSink(string requestUri, string bufferFile, long? bufferLimit, int batchLimit, TimeSpan period,
            ITextFormatter textFormatter, IBatchFormatter batchFormatter, IHttpClient httpClient, long? eventBodyLimit = null)
        {
            _eventBodyLimit = eventBodyLimit;
            _requestUri = requestUri;
            _bufferFile = bufferFile;
            _bufferLimit = bufferLimit;
            _batchLimit = batchLimit;
            _textFormatter = textFormatter;
            _batchFormatter = batchFormatter;
            _httpClient = httpClient;
            var dir = Path.GetDirectoryName(Path.GetFullPath(bufferFile));
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            _timer = new Timer(_ => Send(), null, period, period);
        }

        public void Emit(LogEvent logEvent)
        {
            var writer = new StringWriter();
            _textFormatter.Format(logEvent, writer);
            // One event a line: line breaks inside the formatted event are escaped by JSON.
            var line = writer.ToString().Replace("\r", string.Empty).Replace("\n", string.Empty);
            if (_eventBodyLimit.HasValue && Encoding.UTF8.GetByteCount(line) > _eventBodyLimit.Value)
            {
                return;
            }
            lock (_fileLock)
            {
                var info = new FileInfo(_bufferFile);
                if (_bufferLimit.HasValue && info.Exists && info.Length + line.Length > _bufferLimit.Value)
                {
                    return;
                }
                File.AppendAllText(_bufferFile, line + Environment.NewLine, Encoding.UTF8);
            }
        }

        private void Send()
        {
            if (Interlocked.Exchange(ref _sending, 1) == 1)
            {
                return;
            }
            try
            {
                string[] lines;
                lock (_fileLock)
                {
                    lines = File.Exists(_bufferFile) ? File.ReadAllLines(_bufferFile) : Array.Empty<string>();
                }
                var batch = lines.Where(l => l.Length > 0).Take(_batchLimit).ToList();
                if (batch.Count == 0)
                {
                    return;
                }
                var body = new MemoryStream();
                using (var writer = new StreamWriter(body, new UTF8Encoding(false), 4096, leaveOpen: true))
                {
                    _batchFormatter.Format(batch, writer);
                }
                body.Position = 0;
                using var response = _httpClient.PostAsync(_requestUri, body, CancellationToken.None).GetAwaiter().GetResult();
                // On a failed post, this stub leaves the batch in the buffer and simply tries
                // again on the next timer tick. The library instead waits longer between attempts
                // after each failure.
                if (!response.IsSuccessStatusCode)
                {
                    return;
                }
                lock (_fileLock)
                {
                    // Events written while the batch was on its way stay behind the sent ones.
                    var now = File.ReadAllLines(_bufferFile).Where(l => l.Length > 0).ToList();
                    File.WriteAllLines(_bufferFile, now.Skip(batch.Count), Encoding.UTF8);
                }
            }
            catch (Exception ex)
            {
                Serilog.Debugging.SelfLog.WriteLine("Durable HTTP sink: {0}", ex);
            }
            finally
            {
                Interlocked.Exchange(ref _sending, 0);
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
            Send();
            _httpClient.Dispose();
        }
    }
}
