/*
 * Compression choices; None is zero, so it is the default value.
 */
namespace Pelberia.Client.Web.Compression
{
    public enum CompressionType
    {
        None = 0,
        Gzip = 1,
        Deflate = 2,
    }
}
