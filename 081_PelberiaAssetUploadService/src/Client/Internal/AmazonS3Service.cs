/*
 * Sends a byte slice to S3 with an HTTP PUT to a presigned URL, attaching the caller's CRC32C as a
 * base64 checksum header. It accepts the upload only if the response reports success, carries an
 * ETag, and echoes a checksum that equals the one sent, and it returns those two values.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Asset.UploadService.Client.Internal.Utils;

namespace Pelberia.Asset.UploadService.Client.Internal;

internal sealed class AmazonS3Service : IAmazonS3Service
{
    private const string AmzChecksumCrc32CHeaderKey = "x-amz-checksum-crc32c";
    private readonly HttpClient _httpClient;

    public AmazonS3Service(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<PutObjectResponse> PutObjectAsync(
        string presignedUrl,
        ArraySegment<byte> bytes,
        uint crc32C,
        CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(HttpMethod.Put, presignedUrl)
        {
            Content = new ByteArrayContent(bytes.Array!, bytes.Offset, bytes.Count)
        };

        request.Headers.Add(AmzChecksumCrc32CHeaderKey, Crc32Converter.ToBase64(crc32C));

        using var response = await _httpClient.SendAsync(request, cancellationToken);

        if (!response.IsSuccessStatusCode)
        {
            throw new HttpRequestException($"S3 PUT request failed with StatusCode {response.StatusCode}");
        }

        // The ETag arrives quoted, so a tag of "\"abc\"" is stored as abc.
        var eTag = response.Headers.ETag?.Tag?.Trim('"');
        if (eTag == null)
        {
            throw new Exception("S3 ETag not received");
        }

        if (!response.Headers.TryGetValues(AmzChecksumCrc32CHeaderKey, out var values))
        {
            throw new Exception("S3 CRC32C checksum not received");
        }

        // Only the first value of the checksum header is decoded, and it must match the uint that
        // was sent.
        var receivedCrc32C = Crc32Converter.FromBase64(values.First());
        if (receivedCrc32C != crc32C)
        {
            throw new Exception("S3 PutObject CRC32C checksum mismatch");
        }

        return new PutObjectResponse(eTag, receivedCrc32C);
    }
}
