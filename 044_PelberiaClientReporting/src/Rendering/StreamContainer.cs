using System.IO;

namespace Pelberia.Client.Reporting.Rendering;

/// <summary>
/// One rendered page of a report preview: the page's image as a stream.
/// </summary>
public class StreamContainer
{
    public StreamContainer(Stream stream)
    {
        Stream = stream;
    }

    public Stream Stream { get; }
}
