// Stand-in for Serilog.Sinks.Http (not served on NuGet): the contracts the project implements,
// the HTTP client that posts a batch and the formatter that joins formatted events into one body.
using Microsoft.Extensions.Configuration;

namespace Serilog.Sinks.Http
{
    /// <summary>Posts one batch body to the log server.</summary>
    public interface IHttpClient : IDisposable
    {
        void Configure(IConfiguration configuration);

        Task<HttpResponseMessage> PostAsync(string requestUri, Stream contentStream, CancellationToken cancellationToken);
    }

    /// <summary>Writes the formatted events of one batch as one request body.</summary>
    public interface IBatchFormatter
    {
        void Format(IEnumerable<string> logEvents, TextWriter output);
    }
}
