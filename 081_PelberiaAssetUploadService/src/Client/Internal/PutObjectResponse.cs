namespace Pelberia.Asset.UploadService.Client.Internal;

/// <summary>
/// What storage answered to one part: its ETag and the CRC32C it computed.
/// </summary>
internal sealed record PutObjectResponse(string ETag, uint Crc32C);
