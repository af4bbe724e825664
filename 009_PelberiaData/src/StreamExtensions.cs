namespace Pelberia.Data;

public static class StreamExtensions
{
    /// <summary>
    /// Reads the rest of the stream into an array.
    /// </summary>
    public static async Task<byte[]> ReadBytes(this Stream stream)
    {
        using var buffer = new MemoryStream();
        await stream.CopyToAsync(buffer).ConfigureAwait(false);
        return buffer.ToArray();
    }
}
