/*
 * Turns an HttpRequestMessage into a Json-serializable record of its method, path, headers,
 * content type and body, and rebuilds a request from that record against a given base URI.
 */
using Newtonsoft.Json;
using System.Net.Http.Headers;


namespace Pelberia.Client.Telemetry;

class HttpRequestStorageData
{
    /// <summary>
    /// Required parameter-less constructor for the Newtonsoft.Json serialization
    /// </summary>
    [JsonConstructor]
    public HttpRequestStorageData()
    {
    }

    public HttpRequestStorageData(HttpRequestMessage request)
    {
        Method = request.Method.Method;
        Path = request.RequestUri?.PathAndQuery ?? string.Empty;
        // This removes the Authorization header from the caller's own request before the headers
        // are captured, so it never reaches the stored record.
        request.Headers.Remove("Authorization");
        ContentType = request.Content?.Headers.ContentType?.MediaType ?? string.Empty;
        Content = request.Content?.ReadAsByteArrayAsync().Result;
        
        // Each header becomes a "Name:v1,v2" line. Content headers are not included; only the
        // media type kept above survives.
        Headers = string.Join(Environment.NewLine, request.Headers.Select(x => $"{x.Key}:{string.Join(",", x.Value)}"));
    }

    public HttpRequestMessage ToHttpRequestMessage(string baseUri)
    {
        var request = new HttpRequestMessage(
            new HttpMethod(Method),
            baseUri + Path)
        {
            Content = new ByteArrayContent(Content ?? Array.Empty<byte>()),
        };

        foreach (var header in Headers.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries))
        {
            // Splitting at the first colon keeps any colons inside values, and lines without a
            // colon are skipped. For example, "Accept:a,b" comes back as Accept with the values
            // "a" and "b".
            var tmp = header.Split(':', 2);
            if (tmp.Length >= 2)
                request.Headers.Add(tmp[0], tmp[1].Split(","));
        }

        request.Content.Headers.ContentType = new MediaTypeHeaderValue(string.IsNullOrEmpty(ContentType) ? "application/x-protobuf" : ContentType);
        return request;
    }

    public string Method { get; init; }
    public string Path { get; init; }
    public string Headers { get; init; }
    public string ContentType { get; init; }
    public byte[]? Content { get; init; }
}
