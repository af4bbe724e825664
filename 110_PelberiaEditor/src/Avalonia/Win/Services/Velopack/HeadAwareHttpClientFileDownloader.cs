using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Velopack.Sources;

namespace Pelberia.Editor.Avalonia.Win.Services.Velopack;

internal sealed class HeadAwareHttpClientFileDownloader : HttpClientFileDownloader
{
    protected override async Task DownloadToStreamInternal(HttpClient client, string requestUri, Stream destination, Action<int>? progress = null, CancellationToken cancelToken = default)
    {
        // Fetch content-length up-front via HEAD/range so progress has a bounded denominator even
        // when the server streams with chunked transfer and no advertised length.
        var headLength = await TryGetContentLengthAsync(client, requestUri, cancelToken).ConfigureAwait(false);
        long? contentLength = headLength;

        using var response = await client.GetAsync(requestUri, HttpCompletionOption.ResponseHeadersRead, cancelToken).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        // The HEAD or range probe wins over the GET's own Content-Length, which is only used when
        // the probe found nothing or a non-positive length.
        contentLength ??= response.Content.Headers.ContentLength;

        await using var download = await response.Content.ReadAsStreamAsync(cancelToken).ConfigureAwait(false);

        // no progress wanted or no known length, so simple download from here
        if (progress is null || contentLength is not > 0)
        {
            await download.CopyToAsync(destination, 81920, cancelToken).ConfigureAwait(false);
            return;
        }

        var totalBytesRead = 0L;
        var buffer = new byte[81920];
        var lastProgress = 0;
        int bytesRead;

        // Each read is written before progress is computed, so the reported percentage never runs
        // ahead of the bytes written to the destination.
        while ((bytesRead = await download.ReadAsync(buffer.AsMemory(0, buffer.Length), cancelToken).ConfigureAwait(false)) != 0)
        {
            await destination.WriteAsync(buffer.AsMemory(0, bytesRead), cancelToken).ConfigureAwait(false);
            totalBytesRead += bytesRead;
            cancelToken.ThrowIfCancellationRequested();

            // Capped at 100 because the probed length can be smaller than the body actually sent;
            // 900 of 1000 bytes gives 90.
            var percentProgress = (int) Math.Min(100, totalBytesRead * 100d / contentLength.Value);
            // Reports only in steps of at least 3 points, so a 1000-chunk download raises roughly
            // 33 callbacks instead of 1000.
            if (percentProgress - lastProgress >= 3)
            {
                lastProgress = percentProgress;
                progress(percentProgress);
            }
        }

        // even if we're unable to properly track progress, if download completes, finish at 100%
        if (lastProgress < 100)
        {
            progress(100);
        }
    }

    // Tries HEAD first (standard, but some static hosts reject it), then falls back to a Range
    // GET of 1 byte and reads Content-Range to extract the total length. Range GET carries very
    // little payload — the server still reports the whole file length in Content-Range even
    // though it sends back a single byte — so it's safe to run before the actual download.
    private static async Task<long?> TryGetContentLengthAsync(HttpClient client, string requestUri, CancellationToken cancelToken)
    {
        try
        {
            // Identity encoding is requested so the reported length is the byte count of the body
            // that will actually be streamed.
            using var headRequest = new HttpRequestMessage(HttpMethod.Head, requestUri);
            headRequest.Headers.AcceptEncoding.Clear();
            headRequest.Headers.TryAddWithoutValidation("Accept-Encoding", "identity");
            using var headResponse = await client.SendAsync(headRequest, HttpCompletionOption.ResponseHeadersRead, cancelToken).ConfigureAwait(false);
            if (headResponse.IsSuccessStatusCode && headResponse.Content.Headers.ContentLength is > 0)
            {
                return headResponse.Content.Headers.ContentLength;
            }
        }
        catch (Exception ex)
        {
            // Probe failures are logged at debug level and swallowed, because a missing length
            // only degrades progress reporting.
            Log.Logger.Debug(ex, "Failed to read content length via HEAD for {RequestUri}", requestUri);
        }

        try
        {
            using var rangeRequest = new HttpRequestMessage(HttpMethod.Get, requestUri);
            rangeRequest.Headers.AcceptEncoding.Clear();
            rangeRequest.Headers.TryAddWithoutValidation("Accept-Encoding", "identity");
            // Asks for the single byte at offset 0; a 206 reply carries the full size in
            // Content-Range, for example "bytes 0-0/52428800".
            rangeRequest.Headers.Range = new RangeHeaderValue(0, 0);
            using var rangeResponse = await client.SendAsync(rangeRequest, HttpCompletionOption.ResponseHeadersRead, cancelToken).ConfigureAwait(false);
            if (rangeResponse.StatusCode == HttpStatusCode.PartialContent &&
                rangeResponse.Content.Headers.ContentRange?.Length is > 0)
            {
                return rangeResponse.Content.Headers.ContentRange!.Length;
            }

            // Some servers ignore Range and reply 200 with the full body — in that case the
            // Content-Length on that response is the full file size.
            if (rangeResponse.IsSuccessStatusCode && rangeResponse.Content.Headers.ContentLength is > 0)
            {
                return rangeResponse.Content.Headers.ContentLength;
            }
        }
        catch (Exception ex)
        {
            Log.Logger.Debug(ex, "Failed to read content length via range probe for {RequestUri}", requestUri);
        }

        // Null tells the caller to fall back to the GET response's own length or to an unbounded
        // copy.
        return null;
    }
}
