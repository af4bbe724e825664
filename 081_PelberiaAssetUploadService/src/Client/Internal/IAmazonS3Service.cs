/*
 * Declares the single call that puts one byte segment, with its CRC32C checksum, to a presigned
 * URL and returns a PutObjectResponse.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Pelberia.Asset.UploadService.Client.Internal
{
    internal interface IAmazonS3Service
    {
        Task<PutObjectResponse> PutObjectAsync(string presignedUrl, ArraySegment<byte> bytes, uint crc32C, CancellationToken cancellationToken);
    }

}
