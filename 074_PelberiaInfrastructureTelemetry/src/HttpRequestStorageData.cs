using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Pelberia.Infrastructure.Telemetry;

public sealed class HttpRequestStorageData
{
	[JsonConstructor]
	public HttpRequestStorageData()
	{
	}

	public static async Task<HttpRequestStorageData> CreateAsync(
		HttpRequestMessage request,
		CancellationToken cancellationToken = default)
	{
		ArgumentNullException.ThrowIfNull(request);

		// Reading the content consumes the stream, so it is replaced by a ByteArrayContent built
		// from the same bytes to keep the request sendable.
		byte[]? content = null;
		if (request.Content is not null)
		{
			// ConfigureAwait(false) prevents resume on the SynchronizationContext (e.g. UI thread)
			// so callers blocking with .GetAwaiter().GetResult() cannot deadlock.
			content = await request.Content.ReadAsByteArrayAsync(cancellationToken).ConfigureAwait(false);

			var contentType = request.Content.Headers.ContentType;
			request.Content = new ByteArrayContent(content);

			if (contentType is not null)
			{
				request.Content.Headers.ContentType = contentType;
			}
		}

		return new HttpRequestStorageData
		{
			Method = request.Method.Method,
			Path = request.RequestUri?.PathAndQuery ?? string.Empty,
			ContentType = request.Content?.Headers.ContentType?.MediaType ?? string.Empty,
			Content = content,
			Headers = string.Join(Environment.NewLine,
				request.Headers
					.Where(header => !string.Equals(header.Key, "Authorization", StringComparison.OrdinalIgnoreCase))
					.Select(header => header.Key + ":" + string.Join(",", header.Value)))
		};
	}

	public HttpRequestMessage ToHttpRequestMessage(string baseUri)
	{
		// Method and Headers come from CreateAsync; an entry missing them throws here and the loader
		// discards its file. A request stored without content is sent with an empty body.
		var request = new HttpRequestMessage(new HttpMethod(Method!), baseUri + Path)
		{
			Content = new ByteArrayContent(Content ?? [])
		};
		foreach (var header in Headers!.Split([Environment.NewLine], StringSplitOptions.RemoveEmptyEntries))
		{
			// Split at the first colon only, so values that contain colons stay whole.
			var headerValues = header.Split(':', 2);
			if (headerValues.Length < 2)
			{
				continue;
			}

			request.Headers.Add(headerValues[0], headerValues[1].Split(","));
		}

		// Requests stored without a content type, null or empty, are replayed as protobuf.
		request.Content.Headers.ContentType = new MediaTypeHeaderValue(string.IsNullOrEmpty(ContentType) ? "application/x-protobuf" : ContentType);
		return request;
	}

	public string? Method { get; set; }
	public string? Path { get; set; }
	public string? Headers { get; set; }
	public string? ContentType { get; set; }
	public byte[]? Content { get; set; }
}
